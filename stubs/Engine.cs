// Stand-in of the Unity engine: a plain object model and player loop, written from what the game's
// scripts call so that they run as the engine runs them. It is not Unity; the game is played there.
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

        /// <summary>Copies the object with its children and components into the scene; a field that
        /// pointed into the original's hierarchy points at the copy.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<object, object>();
            GameObject copy = original.CopyInto(copies, null);
            foreach (Component component in copies.Values.OfType<Component>())
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(Engine.Members | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is object value && copies.TryGetValue(value, out object mapped))
                            field.SetValue(component, mapped);
            foreach (GameObject gameObject in copies.Values.OfType<GameObject>())
                gameObject.Enter();
            return copy;
        }

        /// <summary>
        /// Takes the object and its children out of the scene at once, unlike Unity, which delays
        /// the destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            gameObject.inScene = false;
            GameObject.scene.Remove(gameObject);
            foreach (Transform child in gameObject.transform.children.ToList())
                Destroy(child.gameObject);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public string tag = "Untagged";
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        /// <summary>Outside the scene (inScene false) an object is kept as Unity keeps a prefab.</summary>
        public GameObject(string name, bool inScene = true)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (inScene)
                Enter();
        }

        internal bool live => inScene && activeSelf && (transform.parent == null || transform.parent.gameObject.live);

        internal void Enter()
        {
            inScene = true;
            scene.Add(this);
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
                Engine.Send(behaviour, "Awake");
        }

        /// <summary>
        /// Only flips the flag; no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (inScene)
                Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(o => o.live && o.tag == tag).ToArray();

        internal GameObject CopyInto(Dictionary<object, object> copies, Transform parent)
        {
            var copy = new GameObject(name, false) { tag = tag, activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in transform.children)
                child.gameObject.CopyInto(copies, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>
        /// Copies every field shallowly, so a list stays shared with the original, while Unity's
        /// Instantiate gives the copy its own copy of each serialized field.
        /// </summary>
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPosition;

        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        Vector3 parentPosition => parentTransform == null ? default : parentTransform.position;

        public Vector3 position
        {
            // Adds the parent's position only; the parent's rotation and scale are ignored, unlike
            // Unity.
            get => parentPosition + localPosition;
            set => localPosition = value - parentPosition;
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => Engine.coroutines.Remove(coroutine);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        int yieldFrame;
        float resumeTime;

        internal bool due => Time.frameCount > yieldFrame && Engine.time >= resumeTime;

        internal void Resume()
        {
            if (!routine.MoveNext())
            {
                Engine.coroutines.Remove(this);
                return;
            }
            yieldFrame = Time.frameCount;
            resumeTime = routine.Current is WaitForSeconds wait ? Engine.time + wait.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>The host's side of the engine: one frame at a time, in the engine's order.</summary>
    public static class Engine
    {
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static float time;

        /// <summary>Empties the scene, as loading a new scene does.</summary>
        public static void Reset()
        {
            GameObject.scene.Clear();
            coroutines.Clear();
            started.Clear();
            touching.Clear();
            time = 0;
            Time.frameCount = 0;
            Input.Hold();
        }

        /// <summary>Runs one frame with the given keys held.</summary>
        public static void Frame(params KeyCode[] held)
        {
            Input.Hold(held);
            Time.frameCount++;
            time += Time.deltaTime;
            for (List<MonoBehaviour> fresh; (fresh = Live<MonoBehaviour>().Where(b => !started.Contains(b)).ToList()).Count > 0;)
                foreach (MonoBehaviour behaviour in fresh)
                    if (behaviour.gameObject.live && started.Add(behaviour))
                        Send(behaviour, "Start");
            Message("FixedUpdate");
            Physics();
            Message("Update");
            foreach (Coroutine coroutine in coroutines.ToList())
                if (coroutines.Contains(coroutine) && coroutine.due)
                {
                    if (coroutine.owner.gameObject.live)
                        coroutine.Resume();
                    else
                        coroutines.Remove(coroutine);
                }
        }

        static List<T> Live<T>() => GameObject.scene.Where(o => o.live).SelectMany(o => o.components.OfType<T>()).ToList();

        static void Message(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
                if (behaviour.gameObject.live && started.Contains(behaviour))
                    Send(behaviour, message);
        }

        internal static void Send(Component target, string message, params object[] args) =>
            target.GetType().GetMethod(message, Members)?.Invoke(target, args);

        static void Physics()
        {
            foreach (Rigidbody2D body in Live<Rigidbody2D>())
                body.Step();
            List<CircleCollider2D> colliders = Live<CircleCollider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Every overlap raises trigger messages even though no collider is marked as a
            // trigger, and bodies never push apart, unlike Unity.
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].Touches(colliders[j]))
                        now.Add((colliders[i], colliders[j]));
            foreach ((Collider2D a, Collider2D b) in touching.Except(now))
                Trigger("OnTriggerExit2D", a, b);
            foreach ((Collider2D a, Collider2D b) in now.Except(touching))
                Trigger("OnTriggerEnter2D", a, b);
            touching = now;
        }

        static void Trigger(string message, Collider2D a, Collider2D b)
        {
            foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) })
                if (self.gameObject.live)
                    foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Send(behaviour, message, other);
        }
    }
}
