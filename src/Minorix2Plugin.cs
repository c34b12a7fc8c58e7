using BepInEx;
using RoR2;

namespace Minorix2;

[BepInDependency("com.bepis.r2api.sound", BepInDependency.DependencyFlags.HardDependency)]
[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
public class Minorix2Plugin : BaseUnityPlugin
{
    public const string PluginGUID = "Torvalix.Minorix2";
    public const string PluginVersion = "1.0.0";
    public const string PluginName = "Minorix2";
                
    /// <summary>
    /// Information about this plugin
    /// </summary>
    public static BepInEx.PluginInfo? PInfo { get; private set; }

    #region Awake

    /// <summary>
    /// Order matters: logging is set up first because the Init calls below log, and PInfo is set
    /// before anything reads the plugin's location.
    /// </summary>
    public void Awake()
    {
        // Setup the logging
        Log.Init(Logger);
        Log.Info("Minorix2 Entered Awake");

        // Setup the Plugin Information
        PInfo = Info;
        Log.Info("Minorix2 Info from DLL");

        Log.Info("Minorix2 Wwise SoundBank Loading Through R2API.Sound");
        SoundBank.Init();

        // Installs the state hooks once per game session. The Init that follows loads the pillar
        // prefab synchronously, blocking Awake until the load finishes.
        MithrixStateHooks.Init();
        MithrixPillarSpawner.Init();

        // Counts the intro timer down every application frame, whether or not a fight is running.
        RoR2Application.onUpdate += MithrixIntroManager.UpdateTimer;


        Log.Info($"Minorix2 loaded successfully. Prepare thyself!");
    }

    #endregion Awake
}
