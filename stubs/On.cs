// Stand-in of the hook classes that the game's hook generator makes (On.*): each hook gets the
// original as orig, and the last hook added runs outermost.
using System;
using EntityStates;

namespace On
{
    /// <summary>The one shape of every state's OnEnter hooks.</summary>
    public class OnEnterHooks<TState> where TState : EntityState
    {
        public delegate void orig_OnEnter(TState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, TState self);

        public static event hook_OnEnter OnEnter;

        /// <summary>
        /// The state type joins the hook table only when this class is first touched, for example
        /// by adding to OnEnter; until then SetState calls OnEnter directly. HookGen instead
        /// detours the method itself.
        /// </summary>
        static OnEnterHooks() => global::RoR2.EntityStateMachine.enterHooks[typeof(TState)] = state => Run((TState)state);

        private static void Run(TState self)
        {
            orig_OnEnter orig = state => state.OnEnter();
            foreach (hook_OnEnter hook in OnEnter?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                orig_OnEnter inner = orig;
                orig = state => hook(inner, state);
            }
            orig(self);
        }
    }
}

namespace On.EntityStates.BrotherMonster
{
    public class SkySpawnState : OnEnterHooks<global::EntityStates.BrotherMonster.SkySpawnState> { }
    public class UltEnterState : OnEnterHooks<global::EntityStates.BrotherMonster.UltEnterState> { }
    public class WeaponSlam : OnEnterHooks<global::EntityStates.BrotherMonster.WeaponSlam> { }
    public class FistSlam : OnEnterHooks<global::EntityStates.BrotherMonster.FistSlam> { }
    public class SprintBash : OnEnterHooks<global::EntityStates.BrotherMonster.SprintBash> { }
    public class EnterSkyLeap : OnEnterHooks<global::EntityStates.BrotherMonster.EnterSkyLeap> { }
    public class StaggerEnter : OnEnterHooks<global::EntityStates.BrotherMonster.StaggerEnter> { }
    public class TrueDeathState : OnEnterHooks<global::EntityStates.BrotherMonster.TrueDeathState> { }
}

namespace On.EntityStates.Missions.BrotherEncounter
{
    public class Phase1 : OnEnterHooks<global::EntityStates.Missions.BrotherEncounter.Phase1> { }
    public class Phase2 : OnEnterHooks<global::EntityStates.Missions.BrotherEncounter.Phase2> { }
    public class Phase3 : OnEnterHooks<global::EntityStates.Missions.BrotherEncounter.Phase3> { }
    public class Phase4 : OnEnterHooks<global::EntityStates.Missions.BrotherEncounter.Phase4> { }
}

namespace On.RoR2
{
    public static class CharacterMaster
    {
        public delegate void orig_OnBodyDeath(global::RoR2.CharacterMaster self, global::RoR2.CharacterBody body);
        public delegate void hook_OnBodyDeath(orig_OnBodyDeath orig, global::RoR2.CharacterMaster self, global::RoR2.CharacterBody body);

        public static event hook_OnBodyDeath OnBodyDeath;

        internal static void Run(global::RoR2.CharacterMaster self, global::RoR2.CharacterBody body)
        {
            // The innermost orig is empty here; in the game, orig is the game's own OnBodyDeath.
            orig_OnBodyDeath orig = (master, deadBody) => { };
            foreach (hook_OnBodyDeath hook in OnBodyDeath?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                orig_OnBodyDeath inner = orig;
                orig = (master, deadBody) => hook(inner, master, deadBody);
            }
            orig(self, body);
        }
    }
}
