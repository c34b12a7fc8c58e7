using RoR2;
using UnityEngine;

namespace Minorix2;

/// <summary>
/// Runs the intro voice line and mutes attack lines for introDuration seconds, or until EndIntro ends
/// it early.
/// </summary>
public static class MithrixIntroManager
{
    public static bool IsIntroActive = false;

    private static GameObject emitterObj;

    private static GameObject mithrixObj;

    private static bool hasPlayedThisEncounter = false;
    private static float introTimer = 0f;
    private static float introDuration = 50f;

    public static void TriggerIntro(GameObject mithrixBody)
    {
        // The intro plays only once per encounter, until ResetEncounter clears the flag.
        if (hasPlayedThisEncounter || mithrixBody == null) return;

        mithrixObj = mithrixBody;

        hasPlayedThisEncounter = true;
        IsIntroActive = true;
        introTimer = introDuration;

        // Parent the 3D audio emitter directly to Mithrix's body so it tracks his 3D model movements perfectly
        Transform t = mithrixObj.transform;

        // Safely find Mithrix's 3D model transform via his ModelLocator
        ModelLocator loc = mithrixObj.GetComponent<ModelLocator>();
        if (loc && loc.modelTransform)
        {
            // This is a bone path in the model hierarchy. If it is not found, the emitter falls
            // back to the body root.
            Transform head = loc.modelTransform.Find("BrotherArmature/ROOT/base/stomach/chest/neck/head");
            if (head != null)
            {
                t = head;
            }
        }

        emitterObj = new GameObject("MinosAudioEmitter");
        // Parented with worldPositionStays false and a zero local position, so the emitter sits
        // exactly on the head or root and moves with it.
        emitterObj.transform.SetParent(t, false);
        emitterObj.transform.localPosition = Vector3.zero;

        // Wwise needs an AkGameObj on the emitter before it can post events to it.
        emitterObj.AddComponent<AkGameObj>();

        Util.PlaySound("Play_Mp_intro2", emitterObj);

        Log.Info($"Mithrix Intro started on {emitterObj.name} Locking attack sounds for {introDuration} seconds.");
    }

    /// <summary>
    /// Hooked to the application update, so this runs every frame. It only does work while the
    /// intro is active.
    /// </summary>
    public static void UpdateTimer()
    {
        if (IsIntroActive)
        {
            introTimer -= Time.deltaTime;
            // Time is up, release the lock on all attack sounds
            if (introTimer <= 0f)
            {
                EndIntro();
                // The flag stays true, so the intro cannot start again this encounter.
                hasPlayedThisEncounter = true;

                Log.Info("Mithrix Intro finished. Restoring normal attack audio.");
            }
        }
    }

    /// <summary>
    /// Ends the intro early or on time: it unmutes the attack lines and stops and destroys the
    /// emitter, which cuts the intro voice off.
    /// </summary>
    public static void EndIntro()
    {
        IsIntroActive = false;
        introTimer = 0f;
        AkSoundEngine.StopAll(emitterObj);
        Object.Destroy(emitterObj);
        emitterObj = null;
    }

    /// <summary>
    /// Re-arms the intro for a new encounter. It does not touch the emitter or the phase flags.
    /// </summary>
    public static void ResetEncounter()
    {
        hasPlayedThisEncounter = false;
        IsIntroActive = false;
        introTimer = 0f;
    }
}
