using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EntityStates;
using EntityStates.BrotherMonster;
using EntityStates.Missions.BrotherEncounter;
using Minorix2;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Example;

/// <summary>
/// The host's part: boots as the game does, loads the plug-in as the loader does, builds the fight
/// and plays the game's events on it.
/// </summary>
public class Host
{
    /// <summary>
    /// Both the constructor and the tests walk this path, so they stay in step only while it is the
    /// single source; if any bone along it is renamed, Transform.Find on it gives null.
    /// </summary>
    public const string HeadPath = "BrotherArmature/ROOT/base/stomach/chest/neck/head";

    /// <summary>
    /// These are factories rather than instances, so each event enters a new state object, and
    /// SetState sets that object's outer afresh.
    /// </summary>
    private static readonly Dictionary<string, Func<EntityState>> bossStates = new()
    {
        ["spawn"] = () => new SkySpawnState(),
        ["ult"] = () => new UltEnterState(),
        ["slam"] = () => new WeaponSlam(),
        ["fist"] = () => new FistSlam(),
        ["bash"] = () => new SprintBash(),
        ["leap"] = () => new EnterSkyLeap(),
        ["stagger"] = () => new StaggerEnter(),
        ["death"] = () => new TrueDeathState(),
    };

    private static readonly Dictionary<string, Func<EntityState>> encounterStates = new()
    {
        ["phase1"] = () => new Phase1(),
        ["phase2"] = () => new Phase2(),
        ["phase3"] = () => new Phase3(),
        ["phase4"] = () => new Phase4(),
    };

    public readonly GameObject Boss, Model, Encounter;
    public readonly CharacterBody BossBody;
    public readonly CharacterBody PlayerBody;

    public Host()
    {
        // RoR2Application's Update raises onUpdate on every engine frame, so per-frame subscribers
        // run only while a wait event is stepping the engine.
        new GameObject("RoR2Application").AddComponent<RoR2Application>();
        var pillar = new GameObject("BrotherFirePillarGhost");
        pillar.AddComponent<ProjectileGhostController>();
        pillar.AddComponent<AlignToNormal>();
        new GameObject("Fire").AddComponent<ParticleSystem>().transform.SetParent(pillar.transform, false);
        // Adding a GameObject takes it and its Fire child out of Engine.Objects, so the prefab
        // itself is never updated or listed by look; Instantiate makes live copies of it.
        Addressables.Add("RoR2/Base/Brother/BrotherFirePillarGhost.prefab", pillar);

        new GameObject("BepInEx_Manager").AddComponent<Minorix2Plugin>();

        Boss = new GameObject("BrotherBody");
        Model = new GameObject("mdlBrother");
        Boss.AddComponent<EntityStateMachine>();
        BossBody = Boss.AddComponent<CharacterBody>();
        // The boss's master carries the Inventory that the extralife event fills.
        BossBody.master = NewMaster("BrotherMaster");
        Boss.AddComponent<CharacterMotor>();
        // The model is also parented to the boss with worldPositionStays false, so it sits at the
        // boss's origin with no offset.
        Boss.AddComponent<ModelLocator>().modelTransform = Model.transform;
        Model.transform.SetParent(Boss.transform, false);
        Model.AddComponent<PrintController>();
        new GameObject("BrotherDeathEffects").transform.SetParent(Model.transform, false);
        Transform bone = Model.transform;
        // Each name becomes a child of the last one made, so head ends seven levels below the
        // model, while BrotherDeathEffects sits beside BrotherArmature as a direct child.
        foreach (string boneName in HeadPath.Split('/'))
        {
            var child = new GameObject(boneName).transform;
            child.SetParent(bone, false);
            bone = child;
        }
        // The encounter is an object apart from the boss, so phase events enter its own state
        // machine and never the boss's.
        Encounter = new GameObject("BrotherEncounter");
        Encounter.AddComponent<EntityStateMachine>();

        PlayerBody = new GameObject("CommandoBody").AddComponent<CharacterBody>();
        PlayerBody.isPlayerControlled = true;
        PlayerBody.master = NewMaster("PlayerMaster");
    }

    /// <summary>
    /// Each master gets an Inventory on its own object, reachable through the inventory field that
    /// the extralife event reads.
    /// </summary>
    private static CharacterMaster NewMaster(string name)
    {
        var master = new GameObject(name).AddComponent<CharacterMaster>();
        master.inventory = master.gameObject.AddComponent<Inventory>();
        return master;
    }

    /// <summary>Plays one event line as the game would; an empty line is passed over.</summary>
    public void Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // All-space lines also give no words because splitting drops empty entries; this guard
        // keeps words[0] below in range.
        if (words.Length == 0) return;
        // Words that pick a state are matched on the first word only, but playerdeath, extralife
        // and look must be the whole line, and wait needs exactly one number in invariant culture.
        // wait runs fixed 1/60 s frames, with the count rounded: wait 0.1 runs 6 frames and wait
        // 49 runs 2940. A negative count runs none, and an unparsable one ends as an unknown
        // event.
        if (bossStates.TryGetValue(words[0], out Func<EntityState> bossState))
            Boss.GetComponent<EntityStateMachine>().SetState(bossState());
        else if (encounterStates.TryGetValue(words[0], out Func<EntityState> encounterState))
            Encounter.GetComponent<EntityStateMachine>().SetState(encounterState());
        else if (line == "playerdeath")
            PlayerBody.master.OnBodyDeath(PlayerBody);
        else if (line == "extralife")
            BossBody.master.inventory.GiveItem(RoR2Content.Items.ExtraLife);
        else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            for (int frame = 0; frame < Math.Round(seconds * 60f); frame++) Engine.RunFrame(1f / 60f);
        else if (line == "look")
            foreach (GameObject obj in Engine.Objects.Where(obj => obj.transform.parent is null)) Console.WriteLine($"{obj.name} {obj.transform.position}");
        else
            Console.WriteLine($"unknown event: {line}");
    }
}
