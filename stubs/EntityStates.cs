// Stand-in of the game's entity states: the base state and the boss's and encounter's states, which
// do nothing of their own here.
using RoR2;
using UnityEngine;

namespace EntityStates
{
    public class EntityState
    {
        public EntityStateMachine outer;

        public GameObject gameObject => outer.gameObject;

        public T GetComponent<T>() where T : Component => outer.GetComponent<T>();

        public virtual void OnEnter()
        {
        }
    }
}

namespace EntityStates.BrotherMonster
{
    public class SkySpawnState : EntityState { }
    public class UltEnterState : EntityState { }
    public class WeaponSlam : EntityState { }
    public class FistSlam : EntityState { }
    public class SprintBash : EntityState { }
    public class EnterSkyLeap : EntityState { }
    public class StaggerEnter : EntityState { }

    public class TrueDeathState : EntityState
    {
        public static float durationBeforeDissolving;
        public static float dissolveDuration;
    }
}

namespace EntityStates.Missions.BrotherEncounter
{
    public class Phase1 : EntityState { }
    public class Phase2 : EntityState { }
    public class Phase3 : EntityState { }
    public class Phase4 : EntityState { }
}
