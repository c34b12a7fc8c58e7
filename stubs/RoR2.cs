// Stand-in of the game's own types (RoR2): plain components, items and the sound helper.
using System;
using System.Collections.Generic;
using EntityStates;
using UnityEngine;

namespace RoR2
{
    /// <summary>Raises onUpdate once a frame.</summary>
    public class RoR2Application : MonoBehaviour
    {
        public static event Action onUpdate;

        private void Update() => onUpdate?.Invoke();
    }

    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);
    }

    /// <summary>Sets the state's outer and runs its OnEnter through that state type's hooks.</summary>
    public class EntityStateMachine : MonoBehaviour
    {
        internal static readonly Dictionary<Type, Action<EntityState>> enterHooks = new Dictionary<Type, Action<EntityState>>();

        /// <summary>
        /// The machine neither keeps the new state nor exits the old one here; the game's
        /// EntityStateMachine calls OnExit on the state being replaced.
        /// </summary>
        public void SetState(EntityState newState)
        {
            newState.outer = this;
            if (enterHooks.TryGetValue(newState.GetType(), out Action<EntityState> enter)) enter(newState);
            else newState.OnEnter();
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class CharacterBody : MonoBehaviour
    {
        public CharacterMaster master;
        public bool isPlayerControlled;
    }

    /// <summary>OnBodyDeath runs through its hooks; the game's own part does nothing here.</summary>
    public class CharacterMaster : MonoBehaviour
    {
        public Inventory inventory;

        public void OnBodyDeath(CharacterBody body) => On.RoR2.CharacterMaster.Run(this, body);
    }

    public class Inventory : MonoBehaviour
    {
        private readonly Dictionary<ItemDef, int> counts = new Dictionary<ItemDef, int>();

        public void GiveItem(ItemDef itemDef, int count = 1) => counts[itemDef] = GetItemCountEffective(itemDef) + count;

        public int GetItemCountEffective(ItemDef itemDef) => counts.TryGetValue(itemDef, out int count) ? count : 0;
    }

    public class ItemDef
    {
    }

    public static class RoR2Content
    {
        public static class Items
        {
            public static readonly ItemDef ExtraLife = new ItemDef();
        }
    }

    public static class DLC1Content
    {
        public static class Items
        {
            public static readonly ItemDef ExtraLifeVoid = new ItemDef();
        }
    }

    public class PrintController : MonoBehaviour
    {
    }

    public class CharacterMotor : MonoBehaviour
    {
    }

    public class AlignToNormal : MonoBehaviour
    {
    }
}

namespace RoR2.Projectile
{
    public class ProjectileGhostController : MonoBehaviour
    {
    }
}
