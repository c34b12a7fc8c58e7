// Stand-in of the Unity engine: objects, components, transforms and the frame loop (Engine), plainly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Equals is plain reference identity here; Unity's Equals follows ==, so there a destroyed
        /// object equals null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Carried out at the end of the frame in which t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Engine.pending.Add((obj, Engine.now + t));
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        private static GameObject Copy(GameObject original)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1))
            {
                // Clones get no Awake call here, unlike Unity's Instantiate, which runs Awake on
                // the new object's components when it is active.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal virtual void DestroyNow() => destroyed = true;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Awake runs at once.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            // Awake runs even on an inactive object here; Unity waits until the object becomes
            // active.
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return GetComponents<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            Engine.objects.Remove(this);
            transform.parent?.children.Remove(this.transform);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            // Components are only flagged as destroyed; unlike Unity, no OnDisable or OnDestroy is
            // called.
            foreach (Component component in components) component.destroyed = true;
        }

        /// <summary>Takes the object and its children out of the scene, as an asset.</summary>
        internal void MakeAsset()
        {
            Engine.objects.Remove(this);
            foreach (Transform child in transform.children) child.gameObject.MakeAsset();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() where T : Component => gameObject.GetComponents<T>();

        internal override void DestroyNow()
        {
            base.DestroyNow();
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Vector3 position
        {
            // Parent scale is left out here; Unity's position also scales the local position by
            // the parents' scale.
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);

        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 oldPosition = position;
            Quaternion oldRotation = rotation;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = oldPosition;
                rotation = oldRotation;
            }
        }

        /// <summary>Finds a descendant by a path of child names, such as "a/b/c".</summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string childName in path.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.gameObject.name == childName);
                if (found is null) return null;
            }
            return found;
        }
    }

    public class ParticleSystem : Component
    {
        private bool loop;

        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                system.isPlaying = true;
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public bool loop
            {
                get => system.loop;
                set => system.loop = value;
            }
        }
    }

    /// <summary>
    /// The engine's frame loop, which the host drives: each frame runs Start once and then Update on
    /// each enabled MonoBehaviour of each active object, then the destroys that are due.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float due)> pending = new List<(Object, float)>();
        internal static float now;

        /// <summary>The live objects of the scene.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            foreach (GameObject obj in objects.ToArray())
            {
                if (!obj.activeInHierarchy) continue;
                foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!behaviour.enabled) continue;
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        Call(behaviour, "Start");
                    }
                    Call(behaviour, "Update");
                }
            }
            foreach ((Object obj, float due) destroy in pending.ToArray())
            {
                if (destroy.due > now) continue;
                pending.Remove(destroy);
                destroy.obj.DestroyNow();
            }
        }

        internal static void Call(Component component, string method)
        {
            component.GetType()
                .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(component, null);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>The max is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Max(0f, Math.Min(1f, t));

        public static float Exp(float power) => (float)Math.Exp(power);
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public static class Addressables
    {
        private static readonly Dictionary<object, Object> content = new Dictionary<object, Object>();

        /// <summary>Fills the game's content, as the host does; a GameObject leaves the scene.</summary>
        public static void Add(object key, Object asset)
        {
            (asset as GameObject)?.MakeAsset();
            content[key] = asset;
        }

        /// <summary>An unknown key gives null.</summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            new AsyncOperationHandle<TObject>(content.TryGetValue(key, out Object asset) && asset is TObject found ? found : default);
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        private readonly TObject result;

        internal AsyncOperationHandle(TObject result) => this.result = result;

        public TObject WaitForCompletion() => result;
    }
}
