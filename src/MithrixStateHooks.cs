using EntityStates.BrotherMonster;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Minorix2;

/// <summary>
/// Hooks the boss's entity states and plays voice lines on entry. Each hook calls orig first, so
/// the game's own behaviour always runs before the sound.
/// </summary>
public class MithrixStateHooks
{
    /// <summary>
    /// Static flags that make each phase line play at most once an encounter. Phase 1 of a new
    /// encounter sets them back to false.
    /// </summary>
    public static bool Phase3Entered = false;
    public static bool Phase4Entered = false;

    /// <summary>
    /// The encounter that the last phase 1 started. It is gone once its stage is left.
    /// </summary>
    private static GameObject encounterObj;

    public static void Init()
    {
        On.EntityStates.BrotherMonster.UltEnterState.OnEnter += UltEnterState_OnEnter;
        On.EntityStates.BrotherMonster.WeaponSlam.OnEnter += WeaponSlam_OnEnter;
        On.EntityStates.BrotherMonster.FistSlam.OnEnter += FistSlam_OnEnter;
        On.EntityStates.BrotherMonster.SprintBash.OnEnter += Bash_OnEnter;
        On.EntityStates.BrotherMonster.EnterSkyLeap.OnEnter += Dive_OnEnter;
        // Intro entry point: the boss's sky spawn starts the intro on its body.
        On.EntityStates.BrotherMonster.SkySpawnState.OnEnter += (orig, self) =>
        {
            orig(self);
            if (self.outer.gameObject)
            {
                MithrixIntroManager.TriggerIntro(self.outer.gameObject);
            }
        };
        // A new encounter re-arms the intro and the phase lines.
        On.EntityStates.Missions.BrotherEncounter.Phase1.OnEnter += (orig, self) =>
        {
            orig(self);
            encounterObj = self.outer.gameObject;
            Phase3Entered = false;
            Phase4Entered = false;
            MithrixIntroManager.ResetEncounter();
        };
        On.EntityStates.Missions.BrotherEncounter.Phase2.OnEnter += (orig, self) =>
        {
            orig(self);
            // If phase 2 starts while the intro is still running, the intro is cut short and a
            // hurt line plays in its place.
            if (MithrixIntroManager.IsIntroActive)
            {
                MithrixIntroManager.EndIntro();
                Util.PlaySound("Play_Mp_hurt", self.outer.gameObject);
                Log.Info("Phase 1 Psuedoskipped");
            }
            Log.Info("Phase 2 Entered");
        };
        On.EntityStates.Missions.BrotherEncounter.Phase3.OnEnter += Phase3_OnEnter;
        On.EntityStates.Missions.BrotherEncounter.Phase4.OnEnter += Phase4_OnEnter;
        On.EntityStates.BrotherMonster.TrueDeathState.OnEnter += Mithrix_OnDeath;
        On.RoR2.CharacterMaster.OnBodyDeath += CharacterMaster_OnBodyDeath;


        On.EntityStates.BrotherMonster.StaggerEnter.OnEnter += Parry_OnEnter;

    }
    private void Update()
    {
        
    }

    /// <summary>
    /// Stagger entry: it ends the intro if it is still on, stops every sound on the boss, then
    /// plays the hurt line.
    /// </summary>
    private static void Parry_OnEnter(On.EntityStates.BrotherMonster.StaggerEnter.orig_OnEnter orig, StaggerEnter self)
    {
        // Ensure the original state's OnEnter method is called
        orig(self);

        // Check if the state is valid
        if (self.outer && self.outer.gameObject)
        {
            if (MithrixIntroManager.IsIntroActive)
            {
                MithrixIntroManager.EndIntro();
                Log.Info("Phase 1 Psuedoskipped");
            }
            // StopAll runs before the hurt line so the line is not layered over whatever was
            // playing.
            AkSoundEngine.StopAll(self.outer.gameObject);
            // Play your custom sound here
            Util.PlaySound("Play_Mp_hurt", self.outer.gameObject);
            Log.Info("Mithrix Rooted -> Minos Hurt");
            
        }
    }

    private static void UltEnterState_OnEnter(On.EntityStates.BrotherMonster.UltEnterState.orig_OnEnter orig, UltEnterState self)
    {
        // Ensure the original state's OnEnter method is called
        orig(self);

        // Check if the state is valid
        if (self.outer && self.outer.gameObject && !MithrixIntroManager.IsIntroActive)
        {
            Log.Info("Mithrix Ulted -> Judgement");

            // Range with int arguments excludes the max, so this picks 1 or 2 with equal odds.
            int randomNumber = UnityEngine.Random.Range(0, 2) + 1;

            switch (randomNumber)
            {
                case 1:
                    Util.PlaySound("Play_Mp_judgement", self.outer.gameObject);
                    break;
                case 2:
                    Util.PlaySound("Play_Mp_judgement2", self.outer.gameObject);
                    break;
                default:
                    break;
            }
        }
    }
    private static void WeaponSlam_OnEnter(On.EntityStates.BrotherMonster.WeaponSlam.orig_OnEnter orig, WeaponSlam self)
    {
        // Ensure the original state's OnEnter method is called
        orig(self);

        // Check if the state is valid
        if (self.outer && self.outer.gameObject && !MithrixIntroManager.IsIntroActive)
        {
            Log.Info("Mithrix Weapon Slam -> Die");

            int randomNumber = UnityEngine.Random.Range(0, 2) + 1;

            switch (randomNumber)
            {
                case 1:
                    Util.PlaySound("Play_Mp_die", self.outer.gameObject);
                    break;
                case 2:
                    Util.PlaySound("Play_Mp_die2", self.outer.gameObject);
                    break;
                default:
                    break;
            }
        }
    }

    private static void FistSlam_OnEnter(On.EntityStates.BrotherMonster.FistSlam.orig_OnEnter orig, FistSlam self)
    {
        // Ensure the original state's OnEnter method is called
        orig(self);

        // Check if the state is valid
        if (self.outer && self.outer.gameObject && !MithrixIntroManager.IsIntroActive)
        {
            // This roll only decides whether the log line is written. It has no effect on which
            // sound plays.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                Log.Info("Mithrix Fist Slam -> Prepare Thy End Is Self Now");
            }

            // This gives 1 to 4, one for each of the four fist-slam lines.
            int randomNumber = UnityEngine.Random.Range(0, 4) + 1;

            switch (randomNumber)
            {
                case 1:
                    Util.PlaySound("Play_Mp_prepare", self.outer.gameObject);
                    break;
                case 2:
                    Util.PlaySound("Play_Mp_prepare2", self.outer.gameObject);
                    break;
                case 3:
                    Util.PlaySound("Play_Mp_thyend", self.outer.gameObject);
                    break;
                case 4:
                    Util.PlaySound("Play_Mp_thyend2", self.outer.gameObject);
                    break;
                default:
                    break;
            }
        }
    }

    private static void Bash_OnEnter(On.EntityStates.BrotherMonster.SprintBash.orig_OnEnter orig, SprintBash self)
    {
        // Ensure the original state's OnEnter method is called
        orig(self);

        // Check if the state is valid
        if (self.outer && self.outer.gameObject && !MithrixIntroManager.IsIntroActive)
        {
            Log.Info("Mithrix Sprint Bash -> Judgement");

            int randomNumber = UnityEngine.Random.Range(0, 2) + 1;

            switch (randomNumber)
            {
                case 1:
                    Util.PlaySound("Play_Mp_judgement", self.outer.gameObject);
                    break;
                case 2:
                    Util.PlaySound("Play_Mp_judgement2", self.outer.gameObject);
                    break;
                default:
                    break;
            }
        }
    }
    private static void Dive_OnEnter(On.EntityStates.BrotherMonster.EnterSkyLeap.orig_OnEnter orig, EnterSkyLeap self)
    {
        // Ensure the original state's OnEnter method is called
        orig(self);

        // Check if the state is valid
        if (self.outer && self.outer.gameObject && !MithrixIntroManager.IsIntroActive)
        {
            Log.Info("Mithrix Dive -> Crush");
            Util.PlaySound("Play_Mp_crush", self.outer.gameObject);
        }
    }

    private static void Phase3_OnEnter(On.EntityStates.Missions.BrotherEncounter.Phase3.orig_OnEnter orig, EntityStates.Missions.BrotherEncounter.Phase3 self)
    {
        // Ensure the original state's OnEnter method is called
        orig(self);

        // Check if the state is valid
        if (self.outer && self.outer.gameObject && !MithrixIntroManager.IsIntroActive)
        {
            // Phase 3 is skipped while the intro runs, and it plays once an encounter.
            if (!Phase3Entered)
            {
                Log.Info("Mithrix Phase 3 Enter -> Useless");
                Util.PlaySound("Play_Mp_useless", self.outer.gameObject);
                Phase3Entered = true;
            }
        }
    }

    private static void Phase4_OnEnter(On.EntityStates.Missions.BrotherEncounter.Phase4.orig_OnEnter orig, EntityStates.Missions.BrotherEncounter.Phase4 self)
    {
        // Ensure the original state's OnEnter method is called
        orig(self);

        // Check if the state is valid
        if (self.outer && self.outer.gameObject)
        {
            if (!Phase4Entered)
            {
                Log.Info("Mithrix Phase 4 Enter -> Weak");

                // The component is added to the encounter state's object, not the boss body, and
                // with no delay it plays there on its first Update.
                var delayedTrigger = self.gameObject.AddComponent<Phase4WeakScript>();
                delayedTrigger.Initialize(0f, self.gameObject);

                Phase4Entered = true;
            }
        }
    }
    /// <summary>
    /// This fires for any master's body death. Only a player-controlled body's death while the
    /// encounter's stage lasts plays the line.
    /// </summary>
    private static void CharacterMaster_OnBodyDeath(On.RoR2.CharacterMaster.orig_OnBodyDeath orig, CharacterMaster self, CharacterBody body)
    {
        orig(self, body);
        if (self && body && body.isPlayerControlled && self.gameObject && encounterObj)
        {
            Log.Info("Player Died/Revived on Mithrix Fight -> Useless");
            Util.PlaySound("Play_Mp_useless", self.gameObject);
        }
    }
    /// <summary>
    /// Staged defeat. The outro plays now, and the death line, pillar and rising corpse follow 15.2
    /// s later.
    /// </summary>
    private static void Mithrix_OnDeath(On.EntityStates.BrotherMonster.TrueDeathState.orig_OnEnter orig, TrueDeathState self)
    {
        int lifeCount = 0;
        // These static durations are set before orig so the state reads them on this entry: the
        // body dissolves after 17 s and takes 8 s to do it. They stay set for later deaths.
        TrueDeathState.durationBeforeDissolving = 17f;
        TrueDeathState.dissolveDuration = 8f;
        orig(self);
        if (Phase4Entered && self.gameObject)
        {
            CharacterBody body = self.GetComponent<CharacterBody>();
            if (body && body.master && body.master.inventory)
            {
                // Both the normal and the void extra life are counted. If either is left, the
                // outro is skipped, since this death may not be the final one.
                lifeCount = body.master.inventory.GetItemCountEffective(RoR2Content.Items.ExtraLife) + body.master.inventory.GetItemCountEffective(DLC1Content.Items.ExtraLifeVoid);
                if (lifeCount != 0)
                {
                    Log.Info("Mithrix stole ur teddy, good luck");
                }
                else
                {
                    Log.Info("Mithrix Died -> Outro");
                    ModelLocator modelLocator = self.gameObject.GetComponent<ModelLocator>();
                    if (modelLocator && modelLocator.modelTransform)
                    {
                        // The print controllers and death effects are turned off so the body stays
                        // visible through the staged outro. The levitator turns them back on at 19
                        // s.
                        PrintController[] printControllers = modelLocator.modelTransform.GetComponents<PrintController>();
                        foreach (PrintController controller in printControllers)
                        {
                            controller.enabled = false;
                        }

                        Transform deathEffectsChild = modelLocator.modelTransform.Find("BrotherDeathEffects");
                        if (deathEffectsChild != null)
                        {
                            deathEffectsChild.gameObject.SetActive(false);
                        }

                        Util.PlaySound("Play_Mp_outro", self.gameObject);


                        var delayedTrigger = self.gameObject.AddComponent<MithrixDeathScript>();

                        // 15.2 s is the delay from the start of the outro to the death line, the
                        // pillar and the rise.
                        delayedTrigger.Initialize(15.2f, self.gameObject);
                    }
                }
            }
        }
    }
}

/// <summary>
/// A one-shot delayed sound. With delayTimer left at 0 it plays on the first Update.
/// </summary>
public class Phase4WeakScript : MonoBehaviour
{
    private bool hasFired = false;
    private float delayTimer;
    private GameObject emitterObj;

    public void Initialize(float delay, GameObject obj)
    {
        delayTimer = delay;
        emitterObj = obj;
    }

    private void Update()
    {
        // Run once, and stop if the object was destroyed or the script disabled mid-wait
        if (hasFired || emitterObj == null) return;

        delayTimer -= Time.deltaTime;

        if (delayTimer <= 0f)
        {
            // Play the phase 4 line once the delay has run out
            Util.PlaySound("Play_Mp_weak", emitterObj);

            hasFired = true;

            // Cleanup this script component to save CPU cycles
            Destroy(this);
        }
    }
}
/// <summary>
/// A one-shot that runs when the delay ends: it plays the death line, spawns the pillar at the body
/// and starts the corpse rise.
/// </summary>
public class MithrixDeathScript : MonoBehaviour
{
    private bool hasFired = false;
    private float delayTimer;
    private GameObject mithrixObj;

    public void Initialize(float delay, GameObject obj)
    {
        delayTimer = delay;
        mithrixObj = obj;
    }

    private void Update()
    {
        // Run once, and stop if the body was destroyed or the script disabled mid-wait
        if (hasFired || mithrixObj == null) return;

        delayTimer -= Time.deltaTime;

        if (delayTimer <= 0f)
        {
            // Trigger the aftermath sound once the delay has run out
            Util.PlaySound("Play_Mp_death", mithrixObj);

            MithrixPillarSpawner.SpawnPillarsAtPosition(mithrixObj.transform.position, mithrixObj.transform.rotation, mithrixObj);

            var levitator = mithrixObj.AddComponent<MinosCorpseLevitator>();
            // The corpse rises 30 units at 3.5 units/s, so it reaches the top after about 8.6 s.
            levitator.targetHeight = 30f;
            levitator.levitateSpeed = 3.5f;

            hasFired = true;

            // Cleanup this script component to save CPU cycles
            Destroy(this);
        }
    }
}

/// <summary>
/// Lifts the body straight up from where it started and tips it back around the model's right axis,
/// then restores the dissolve visuals at 19 s.
/// </summary>
public class MinosCorpseLevitator : MonoBehaviour
{
    private Vector3 startPosition;
    private Quaternion startRotation;
    private Quaternion targetRotation;
    private float timer = 0f;

    public float targetHeight = 1f;
    public float levitateSpeed = 1f;

    void Start()
    {
        startPosition = transform.position;
        startRotation = transform.rotation;
        // Throws if the object has no ModelLocator or modelTransform. The turn is about a
        // world-space axis taken once here, so it is applied after the start rotation.
        targetRotation = Quaternion.AngleAxis(-98f, GetComponent<ModelLocator>().modelTransform.right) * startRotation;

        CharacterMotor characterMotor = GetComponent<CharacterMotor>();
        // The motor is turned off so it does not pull the body back down while the position is
        // being set directly.
        if (characterMotor) characterMotor.enabled = false;
    }

    void Update()
    {
        timer += Time.deltaTime;
        // Lerp clamps t to 1. With height 30 and speed 3.5, t = timer*3.5/30 reaches 1 at about
        // 8.57 s. A targetHeight of 0 divides by zero.
        float targetY = Mathf.Lerp(startPosition.y, startPosition.y + targetHeight, timer * levitateSpeed / targetHeight);

        transform.position = new Vector3(startPosition.x, targetY, startPosition.z);

        // The rotation only updates for 2.2 s. At that point progress = 1 - e^(-2.2/0.7), about
        // 0.957, so the body stops near 94 of the 98 degrees.
        if (timer <= 2.2f)
        {
            float progress = 1.0f - Mathf.Exp(-timer / 0.7f);
            transform.rotation = Quaternion.Slerp(startRotation, targetRotation, progress);
        }

        // Once past 19 s this runs again every frame and re-enables the same components each time.
        if (timer >= 19f)
        {
            ModelLocator modelLocator = gameObject.GetComponent<ModelLocator>();
            if (modelLocator && modelLocator.modelTransform)
            {
                PrintController[] printControllers = modelLocator.modelTransform.GetComponents<PrintController>();
                foreach (PrintController controller in printControllers)
                {
                    controller.enabled = true;
                }

                Transform deathEffectsChild = modelLocator.modelTransform.Find("BrotherDeathEffects");
                if (deathEffectsChild != null)
                {
                    deathEffectsChild.gameObject.SetActive(true);
                }
            }
        }
    }
}


/// <summary>
/// Spawns a looping fire pillar in front of the dead boss for 10 s.
/// </summary>
public static class MithrixPillarSpawner
{
    private static bool spawned;

    /// <summary>
    /// The prefab for the fire pillar.
    /// </summary>
    public static GameObject FirePillarPrefab { get; private set; }

    public static void Init()
    {
        // Once a pillar has spawned, later Init calls keep the prefab they already hold.
        if (spawned)
        {
            // Skip loading once a pillar has been spawned
            return;
        }

        // WaitForCompletion blocks until the prefab has loaded, so it is ready before any death
        // can happen.
        FirePillarPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Brother/BrotherFirePillarGhost.prefab")
            .WaitForCompletion();

        Log.Info($"MithrixPillarSpawner Init Completed");
    }

    public static void SpawnPillarsAtPosition(Vector3 pos, Quaternion rot, GameObject owner)
    {
        Log.Info($"Beginning of Spawn Pillars");
        Vector3 forwardDirection = Vector3.zero;

        if (FirePillarPrefab != null)
        {
            ModelLocator modelLocator = owner.GetComponent<ModelLocator>();
            // Needs the owner's ModelLocator and modelTransform, or this throws.
            forwardDirection = modelLocator.modelTransform.forward.normalized;

            // The pillar goes 3 units in front of the model, so it does not sit inside the body.
            GameObject firePillar = Object.Instantiate(FirePillarPrefab, pos + 3f * forwardDirection, rot);

            // The projectile ghost and ground alignment components are removed so the pillar stays
            // exactly where it was placed.
            RoR2.Projectile.ProjectileGhostController controller = firePillar.GetComponent<RoR2.Projectile.ProjectileGhostController>();
            if (controller) Object.Destroy(controller);
            AlignToNormal normalAligner = firePillar.GetComponent<AlignToNormal>();
            if (normalAligner) Object.Destroy(normalAligner);

            spawned = true;

            foreach (var particleSystem in firePillar.GetComponentsInChildren<ParticleSystem>(true))
            {
                var mainModule = particleSystem.main;
                // Looping keeps the fire burning until the timed destroy below.
                mainModule.loop = true; // Enforce looping

                particleSystem.gameObject.SetActive(true);
                particleSystem.Play(true);
                Log.Info($"firePillar Success");
            }

            firePillar.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

            // The pillar lasts 10 s whatever its particle settings are.
            Object.Destroy(firePillar, 10f);
        }
        Log.Info($"End of Spawn Pillars");
    }
}
