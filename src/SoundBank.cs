/*
 * Registers a SoundBanks folder next to the plugin file as a Wwise base path, then loads the bank
 * file by name, logging each result.
 */
using System.IO;

namespace Minorix2;

public static class SoundBank
{
    public const string soundBankFolder = "SoundBanks";
    public const string soundBankFileName = "minorix2.bnk";
    public const string soundBankName = "minorix2";

    public static uint _soundBankId;

    public static string SoundBankDirectory
    {
        get
        {
            // This reads PInfo, so it must be set before this runs.
            return Path.Combine(Path.GetDirectoryName(Minorix2Plugin.PInfo.Location), soundBankFolder);
        }
    }

    public static void Init()
    {
        AKRESULT result = AkSoundEngine.AddBasePath(SoundBankDirectory);
        if (result == AKRESULT.AK_Success)
        {
            Log.Info("Added bank base path : " + SoundBankDirectory);
        }
        else
        {
            Log.Error("Error adding base path : " + SoundBankDirectory + " " + $"Error code : {result}");
        }

        // The load is still attempted when adding the base path failed; the bank id comes back in
        // _soundBankId.
        result = AkSoundEngine.LoadBank(soundBankFileName, out _soundBankId);
        if (result == AKRESULT.AK_Success)
        {
            Log.Info("Added bank : " + soundBankFileName);
        }
        else
        {
            Log.Error("Error loading bank : " + soundBankFileName + " " + $"Error code : {result}");
        }
    }
}
