/*
 * Forwards messages at each severity level to one BepInEx log source, which is held in a static
 * field.
 */
using BepInEx.Logging;

namespace Minorix2;

internal static class Log
{
    private static ManualLogSource _logSource = null!;

    /// <summary>
    /// Init must be called first, because the field holds null until then; a later call replaces
    /// the source for every method.
    /// </summary>
    internal static void Init(ManualLogSource logSource)
    {
        _logSource = logSource;
    }

    internal static void Debug(object data) =>
        _logSource.LogDebug(data);
    internal static void Error(object data) =>
        _logSource.LogError(data);
    internal static void Fatal(object data) =>
        _logSource.LogFatal(data);
    internal static void Info(object data) =>
        _logSource.LogInfo(data);
    internal static void Message(object data) =>
        _logSource.LogMessage(data);
    internal static void Warning(object data) =>
        _logSource.LogWarning(data);
}
