/*
 * Loads the Minorix2 plug-in once into a shared Host and checks which Wwise events each event
 * sequence leaves in AkSoundEngine.Playing, what gets logged, and where the boss, pillar and model
 * end up. The console is redirected into one StringWriter before the Host is built, so the
 * load-time log is kept whole; later output is cut out by position with Logged. Play clears the
 * playing list first and returns the names left afterwards, so sounds that a later event stops do
 * not show up. Parallel runs are turned off because every test shares the host, the console and
 * the engine's clock.
 */
using System;
using System.IO;
using System.Linq;
using EntityStates.Missions.BrotherEncounter;
using Example;
using Minorix2;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// The plug-in is loaded once, as the loader loads it, into the host's part; its static state is
/// shared, so each test starts from the state it needs.
/// </summary>
public class PluginTests
{
    private static readonly StringWriter output = new();
    private static readonly Host host = Load();
    /// <summary>
    /// Initialisers run in written order: output exists before Load points the console at it, and
    /// this snapshot is taken only after the whole Host, plug-in Awake included, has been built.
    /// </summary>
    private static readonly string loadOutput = output.ToString();

    private static Host Load()
    {
        Console.SetOut(output);
        return new Host();
    }

    /// <summary>Plays the events and answers what of theirs still plays afterwards.</summary>
    private static string[] Play(params string[] events)
    {
        AkSoundEngine.Playing.Clear();
        foreach (string line in events) host.Play(line);
        return AkSoundEngine.Playing.Select(sound => sound.eventName).ToArray();
    }

    private static string Logged(Action action)
    {
        // The builder's length marks where this action's output starts; output is never cleared,
        // so the substring holds exactly what the action wrote.
        int start = output.GetStringBuilder().Length;
        action();
        return output.ToString().Substring(start);
    }

    /// <summary>
    /// Gives null while the head bone is renamed, since Find stops at the first name it cannot
    /// match.
    /// </summary>
    private static Transform Head => host.Model.transform.Find(Host.HeadPath);

    [Fact]
    public void LoadRunsAwakeToItsEndAndHooksTheBossStates()
    {
        // The load log ending with this line means Awake reached its last log call.
        Assert.EndsWith("Minorix2 loaded successfully. Prepare thyself!", loadOutput.TrimEnd());
        Assert.Equal("BrotherFirePillarGhost", MithrixPillarSpawner.FirePillarPrefab.name);
        // Assert.Single demands exactly one line left and hands it to Contains, which accepts
        // either judgement line.
        Assert.Contains(Assert.Single(Play("phase1", "ult")), new[] { "Play_Mp_judgement", "Play_Mp_judgement2" });
    }

    [Fact]
    public void SoundBankIsLoadedFromTheFolderBesideTheDll()
    {
        // The expected folder is SoundBanks next to the plug-in assembly's own file.
        string folder = Path.Combine(Path.GetDirectoryName(typeof(Minorix2Plugin).Assembly.Location), "SoundBanks");
        Assert.Contains("Added bank base path : " + folder, loadOutput);
        Assert.Contains("Added bank : minorix2.bnk", loadOutput);
    }

    [Fact]
    public void MissingSoundBankFolderIsOnlyLoggedAsErrors()
    {
        // The real bank folder is moved away, and the finally block moves it back even if Init
        // throws, because the other tests share it.
        string folder = SoundBank.SoundBankDirectory;
        Directory.Move(folder, folder + ".away");
        string logged;
        try
        {
            // Init runs a second time by hand here, and Logged keeps only what this call writes.
            logged = Logged(SoundBank.Init);
        }
        finally
        {
            Directory.Move(folder + ".away", folder);
        }
        Assert.Contains("Error adding base path : " + folder, logged);
        Assert.Contains("Error loading bank : minorix2.bnk", logged);
    }

    [Fact]
    public void IntroPlaysOnceAnEncounterOnTheHeadMutesAttacksAndEndsAfter50Seconds()
    {
        // The five attack events after spawn add no lines of their own while the intro plays.
        Assert.Equal(new[] { "Play_Mp_intro2" }, Play("phase1", "spawn", "ult", "slam", "fist", "bash", "leap"));
        // The intro line was posted on an emitter object that is parented to the head bone.
        GameObject emitter = AkSoundEngine.Playing[0].gameObject;
        Assert.Same(Head, emitter.transform.parent);
        // wait 49 runs 2940 frames and the emitter is still alive; wait 2 adds 120 more (51 s in
        // all), after which the destroyed emitter converts to false.
        Play("wait 49");
        Assert.True(emitter);
        Play("wait 2");
        Assert.False(emitter);
        // Once the intro is over, attacks speak again; a second spawn in the same encounter plays
        // nothing, and a new phase1 allows the intro once more.
        Assert.Single(Play("ult"));
        Assert.Empty(Play("spawn"));
        Assert.Equal(new[] { "Play_Mp_intro2" }, Play("phase1", "spawn"));
    }

    [Fact]
    public void IntroEmitterFallsBackToTheBodyWithoutTheHeadBone()
    {
        Transform head = Head;
        // Renaming the head breaks the path lookup; the finally block restores the name for the
        // tests that follow.
        head.gameObject.name = "helmet";
        try
        {
            Play("phase1", "spawn");
        }
        finally
        {
            head.gameObject.name = "head";
        }
        // Without the head bone, the emitter is parented to the boss body instead.
        Assert.Same(host.Boss.transform, AkSoundEngine.Playing.Single().gameObject.transform.parent);
    }

    [Theory]
    [InlineData("phase2")]
    [InlineData("stagger")]
    public void IntroIsCutShortWithTheHurtLine(string cut)
    {
        Play("phase1", "spawn");
        GameObject emitter = AkSoundEngine.Playing.Single().gameObject;
        // Only the hurt line stays. The six frames of wait 0.1 let the emitter's destroy be
        // carried out, since destroys take effect only at the end of a frame.
        Assert.Equal(new[] { "Play_Mp_hurt" }, Play(cut, "wait 0.1"));
        Assert.False(emitter);
        // With the intro cut short, an ult plays its line again.
        Assert.Single(Play("ult"));
    }

    [Theory]
    [InlineData("ult", "Play_Mp_judgement Play_Mp_judgement2")]
    [InlineData("bash", "Play_Mp_judgement Play_Mp_judgement2")]
    [InlineData("slam", "Play_Mp_die Play_Mp_die2")]
    [InlineData("fist", "Play_Mp_prepare Play_Mp_prepare2 Play_Mp_thyend Play_Mp_thyend2")]
    [InlineData("leap", "Play_Mp_crush")]
    public void EachAttackPlaysOneOfItsOwnLines(string attack, string lines)
    {
        // lines holds the accepted names, split on spaces; exactly one of them must be left
        // playing.
        Assert.Contains(Assert.Single(Play("phase1", attack)), lines.Split(' '));
    }

    [Fact]
    public void StaggerStopsEverythingOnTheBossBeforeTheHurtLine()
    {
        // ult and leap would each leave a line playing; the stagger removes both before the hurt
        // line, so hurt is the only name left.
        Assert.Equal(new[] { "Play_Mp_hurt" }, Play("phase1", "ult", "leap", "stagger"));
    }

    [Fact]
    public void Phase3PlaysItsLineOnceAnEncounterAndNotDuringTheIntro()
    {
        // A phase3 during the intro adds nothing, and two phase3 events in one encounter give one
        // useless line; after a new phase1 the line plays again.
        Assert.Equal(new[] { "Play_Mp_intro2" }, Play("phase1", "spawn", "phase3"));
        Assert.Equal(new[] { "Play_Mp_useless" }, Play("phase1", "phase3", "phase3"));
        Assert.Equal(new[] { "Play_Mp_useless" }, Play("phase1", "phase3"));
    }

    [Fact]
    public void Phase4PlaysTheWeakLineOnceAnEncounter()
    {
        // Two phase4 events a second apart in one encounter give a single weak line, and the next
        // phase1 makes the line available again.
        Assert.Equal(new[] { "Play_Mp_weak" }, Play("phase1", "phase4", "wait 1", "phase4", "wait 1"));
        Assert.Equal(new[] { "Play_Mp_weak" }, Play("phase1", "phase4", "wait 1"));
    }

    [Fact]
    public void PlayerDeathPlaysItsLineOnTheMasterWhileTheEncounterLastsAndOtherDeathsNone()
    {
        Play("phase1", "playerdeath");
        // The line is posted on the player's master object, not on the body.
        Assert.Equal(("Play_Mp_useless", host.PlayerBody.master.gameObject), AkSoundEngine.Playing.Single());
        AkSoundEngine.Playing.Clear();
        // The boss's death is raised directly, since Play has no event for it, and it must post
        // nothing.
        host.BossBody.master.OnBodyDeath(host.BossBody);
        Assert.Empty(AkSoundEngine.Playing);

        // Phase1 is entered on a second encounter object, which is then destroyed. Once wait 0.1
        // has carried out the destroy, a player death plays nothing, even though the host's own
        // encounter object still exists.
        var leftStage = new GameObject("BrotherEncounter");
        leftStage.AddComponent<EntityStateMachine>().SetState(new Phase1());
        GameObject.Destroy(leftStage);
        Assert.Empty(Play("wait 0.1", "playerdeath"));
    }

    [Fact]
    public void FinalDeathStagesTheOutroThePillarAndTheRisingCorpse()
    {
        Play("phase1", "phase4", "wait 0.1");
        PrintController print = host.Model.GetComponent<PrintController>();
        GameObject effects = host.Model.transform.Find("BrotherDeathEffects").gameObject;
        Vector3 start = host.Boss.transform.position;
        // The pillar is expected three units along the model's forward axis from where the boss
        // stands before its death.
        Vector3 front = start + 3f * host.Model.transform.forward;

        // Death posts the outro at once and switches off both the print controller and the death
        // effects.
        Assert.Equal(new[] { "Play_Mp_outro" }, Play("death"));
        Assert.False(print.enabled);
        Assert.False(effects.activeSelf);
        // Nothing further plays in the first 15 s (900 frames); by 15.3 s (18 more frames) the
        // death line has played.
        Assert.Empty(Play("wait 15"));
        Assert.Equal(new[] { "Play_Mp_death" }, Play("wait 0.3"));

        GameObject pillar = Engine.Objects.Single(obj => obj.name == "BrotherFirePillarGhost(Clone)");
        // Positions are compared as text, which rounds each axis to two decimals, so small float
        // error is tolerated.
        Assert.Equal(front.ToString(), pillar.transform.position.ToString());
        // The clone must have lost the projectile ghost and align components that the prefab
        // carries, while its Fire child keeps a looping, playing particle system.
        Assert.Null(pillar.GetComponent<ProjectileGhostController>());
        Assert.Null(pillar.GetComponent<AlignToNormal>());
        ParticleSystem fire = pillar.GetComponentsInChildren<ParticleSystem>(true).Single();
        Assert.True(fire.main.loop && fire.isPlaying);
        Assert.Equal("(1.20, 1.20, 1.20)", pillar.transform.localScale.ToString());

        // By 25.3 s the pillar is destroyed, the boss has risen 30 units (checked to three
        // decimals), and the model's forward axis points almost straight up.
        Play("wait 10");
        Assert.False(pillar);
        Assert.Equal(start.y + 30f, host.Boss.transform.position.y, 3);
        Assert.True(host.Model.transform.forward.y > 0.9f, "tipped back");
        // At 33.8 s the print controller is still off; by 34.8 s it and the death effects are back
        // on.
        Play("wait 8.5");
        Assert.False(print.enabled);
        Play("wait 1");
        Assert.True(print.enabled);
        Assert.True(effects.activeSelf);
    }

    [Fact]
    public void DeathWithAnExtraLifeLeftOnlyLogs()
    {
        // The phase4 flag is set directly, so the death can be checked without replaying the
        // fight.
        MithrixStateHooks.Phase4Entered = true;
        Inventory inventory = host.BossBody.master.inventory;
        // Both the normal and the void extra life must hold back the final death in the same way.
        foreach (ItemDef life in new[] { RoR2Content.Items.ExtraLife, DLC1Content.Items.ExtraLifeVoid })
        {
            inventory.GiveItem(life);
            string logged = Logged(() => Play("death"));
            // Giving -1 takes the count from 1 back to 0, so the next item and later tests start
            // without a life.
            inventory.GiveItem(life, -1);
            Assert.Empty(AkSoundEngine.Playing);
            Assert.Contains("Mithrix stole ur teddy, good luck", logged);
        }
    }
}
