// Stand-in of the Unity engine (no Unity exists on these machines): the object model that the
// game's scripts call and the frame loop that runs them. Only the members the scripts use, plus
// Engine, the few calls with which the start (example/) does the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        [NonSerialized] internal bool destroyed;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Clone(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            clone.transform.parentTransform = parent;
            parent?.children.Add(clone.transform);
            Engine.Activated(clone);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            // Every clone keeps its source's name, unlike Unity, which adds "(Clone)" to the name
            // of the new root object.
            var clone = new GameObject(source.name) { active = source.active };
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                map[component] = clone.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (var child in source.transform.children)
            {
                var childClone = Clone(child.gameObject, map);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        // Field values are copied, and references into the original point into the clone.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            // Every instance field not marked NonSerialized is copied, private ones included, and
            // a non-Object value such as a list is shared with the original rather than copied;
            // Unity's Instantiate copies only the fields it serializes and gives the clone its own
            // copies of serialized lists.
            for (var type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        field.SetValue(to, Remap(field.GetValue(from), map));
                    }
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out var mapped))
            {
                return mapped;
            }
            if (value is Object[] array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array[i], map), i);
                }
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject is destroyed, and at once, with no OnDestroy call; Unity also
            // destroys a component passed in, waits until the end of the current frame to destroy
            // it, and calls OnDestroy.
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parentTransform?.children.Remove(gameObject.transform);
                foreach (var g in gameObject.Subtree())
                {
                    g.destroyed = true;
                    Engine.objects.Remove(g);
                    foreach (var c in g.components)
                    {
                        c.destroyed = true;
                        Engine.components.Remove(c);
                    }
                }
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // One scene only: nothing is unloaded.
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;

        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects outside a UI.
            transform = Attach(new RectTransform());
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is called here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            if (value)
            {
                Engine.Activated(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Engine.Awake(behaviour);
            }
            return component;
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.owner = this;
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        internal IEnumerable<GameObject> Subtree()
        {
            return new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Subtree()));
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;

        // Children follow their parent: a world position is the parent's plus the local one.
        public Vector3 position
        {
            // There is no rotation, and scale is left out, so a parent's localScale does not scale
            // its children's positions as it does in Unity.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get => localPosition;
            // Anchors are not modelled: anchoredPosition is only localPosition here, while in
            // Unity it is measured from the anchors.
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// The rect is always centred on the origin, which in Unity holds only for a pivot of (0.5,
        /// 0.5).
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled => !destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Engine.time + time, rate = -1 });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Engine.time + time, rate = repeatRate });
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => i.owner == this);
        }

        /// <summary>
        /// Returns nothing, where Unity's StartCoroutine returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Engine.Call(this, methodName));
        }

        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Engine.Coroutine { owner = this, routine = routine };
            if (coroutine.Step())
            {
                Engine.coroutines.Add(coroutine);
            }
        }
    }

    public class YieldInstruction
    {
        internal virtual bool keepWaiting => false;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        internal override bool keepWaiting => !predicate();
    }

    public static class Time
    {
        /// <summary>
        /// Always 1/60 s, however long a frame takes in real time; Unity measures its value for
        /// each frame.
        /// </summary>
        public static float deltaTime => Engine.deltaTime;
    }

    public enum KeyCode
    {
        Space,
        V,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> next = new HashSet<KeyCode>();
        internal static bool nextTouch;

        public static Touch[] touches { get; internal set; } = new Touch[0];

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    /// <summary>
    /// The engine's part: the frame loop in fixed frames of game time, input for the next frame,
    /// the application's focus, prefabs, and a reset of the whole scene.
    /// </summary>
    public static class Engine
    {
        public const float deltaTime = 1f / 60;
        internal static float time;
        internal static int frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> later = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public Action action;
            public float due;
            public float rate;
        }

        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            object current;
            int yieldFrame;
            float until;

            public bool Ready => current switch
            {
                null => frame > yieldFrame,
                WaitForSeconds _ => time >= until - 0.0001f,
                YieldInstruction instruction => !instruction.keepWaiting,
                _ => true,
            };

            public bool Step()
            {
                if (!routine.MoveNext())
                {
                    return false;
                }
                current = routine.Current;
                yieldFrame = frame;
                until = current is WaitForSeconds wait ? time + wait.seconds : 0;
                return true;
            }
        }

        /// <summary>Every object of the scene, prefabs included (they are never active).</summary>
        public static IEnumerable<GameObject> Objects => objects;

        /// <summary>Makes an object that stands for a prefab asset: never active, only cloned.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { isAsset = true };
        }

        /// <summary>The key is down in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.next.Add(key);
        }

        /// <summary>A touch begins in the next frame.</summary>
        public static void Touch()
        {
            Input.nextTouch = true;
        }

        /// <summary>OnApplicationFocus on every active behaviour that has it.</summary>
        public static void Focus(bool hasFocus)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToList())
            {
                var method = Find(behaviour.GetType(), "OnApplicationFocus");
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { hasFocus });
            }
        }

        /// <summary>Advances the game by that much game time, in frames of deltaTime.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, count = (int)Math.Ceiling(seconds / deltaTime - 0.001f); i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Empties the scene, as a new start would find it.</summary>
        public static void Reset()
        {
            objects.Clear();
            components.Clear();
            invokes.Clear();
            coroutines.Clear();
            later.Clear();
            time = 0;
            frame = 0;
            Input.next.Clear();
            Input.nextTouch = false;
            Application.reachability = null;
            Advertisements.Advertisement.isInitialized = false;
            Purchasing.UnityPurchasing.completePurchases = false;
        }

        internal static void Later(float delay, Action action)
        {
            later.Add(new Invocation { action = action, due = time + delay });
        }

        static void Frame()
        {
            frame++;
            time += deltaTime;
            Input.down = Input.next;
            Input.next = new HashSet<KeyCode>();
            Input.touches = Input.nextTouch ? new[] { new Touch { phase = TouchPhase.Began } } : new Touch[0];
            Input.nextTouch = false;

            var behaviours = components.OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.started && behaviour.awoken && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (var animator in components.OfType<Animator>().ToList())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.Advance(deltaTime);
                }
            }
            foreach (var invocation in invokes.OrderBy(i => i.due).ToList())
            {
                if (invocation.due <= time + 0.0001f && invokes.Contains(invocation))
                {
                    if (invocation.rate < 0 || invocation.owner.destroyed)
                    {
                        invokes.Remove(invocation);
                    }
                    else
                    {
                        invocation.due += invocation.rate;
                    }
                    if (!invocation.owner.destroyed)
                    {
                        Call(invocation.owner, invocation.method);
                    }
                }
            }
            // A deactivated object's coroutines stop.
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutines.Contains(coroutine))
                {
                    continue;
                }
                if (!coroutine.owner.isActiveAndEnabled || (coroutine.Ready && !coroutine.Step()))
                {
                    coroutines.Remove(coroutine);
                }
            }
            foreach (var invocation in later.Where(i => i.due <= time).ToList())
            {
                later.Remove(invocation);
                invocation.action();
            }
            Input.down.Clear();
            Input.touches = new Touch[0];
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Call(behaviour, "Awake");
        }

        // An object that becomes active wakes its behaviours and starts its animators again.
        internal static void Activated(GameObject gameObject)
        {
            foreach (var g in gameObject.Subtree().Where(g => g.activeInHierarchy).ToList())
            {
                foreach (var component in g.components.ToList())
                {
                    if (component is Animator animator)
                    {
                        animator.Restart();
                    }
                    else if (component is MonoBehaviour behaviour && !behaviour.awoken)
                    {
                        Awake(behaviour);
                    }
                }
            }
        }

        internal static object Call(object target, string methodName, params object[] args)
        {
            return Find(target.GetType(), methodName)?.Invoke(target, args.Length == 0 ? null : args);
        }

        static MethodInfo Find(Type type, string methodName)
        {
            if (!methods.TryGetValue((type, methodName), out var method))
            {
                for (var t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == methodName);
                }
                methods[(type, methodName)] = method;
            }
            return method;
        }
    }
}
