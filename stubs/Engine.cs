// Stand-in for the Unity engine, written for this project from what its scripts call: a scene of
// live GameObjects and their components, messages, coroutines and the frame loop. Unity itself
// can't run here; Host plays the frames in its place.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static void Destroy(Object obj)
        {
            if (obj is Component component) component.gameObject.components.Remove(component);
            else GameObject.live.Remove((GameObject)obj);
        }

        public static T FindObjectOfType<T>() where T : Object =>
            GameObject.live.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        /// <summary>Adds the component and runs its Awake at once.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Host.Send(component, "Awake", null);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Calls the method of that name, private ones too, on each MonoBehaviour that has one.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) Host.Send(behaviour, methodName, value);
        }

        public static GameObject FindGameObjectWithTag(string tag) => live.FirstOrDefault(g => g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public void SetParent(Transform parent) => parent.children.Add(this);

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(this, routine);
    }

    /// <summary>
    /// Runs to its first yield when started; then `yield return null` resumes it in the next frame
    /// and WaitForSeconds once that much scaled time has passed. It stops with its object.
    /// </summary>
    public class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private float wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            running.Add(this);
            Step();
        }

        private void Step()
        {
            if (routine.MoveNext()) wait = (routine.Current as WaitForSeconds)?.seconds ?? 0;
            else running.Remove(this);
        }

        internal void Resume()
        {
            if (!GameObject.live.Contains(owner.gameObject)) running.Remove(this);
            else if ((wait -= Time.deltaTime) <= 0) Step();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The host's side, not a Unity API: plays one frame as the engine would, and clears the scene.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Sets Time and the held keys and buttons, calls Start once on each MonoBehaviour not yet
        /// started, then Update on each, then resumes the coroutines that were waiting.
        /// </summary>
        public static void Frame(float unscaledSeconds, params string[] held)
        {
            Time.unscaledDeltaTime = unscaledSeconds;
            Time.deltaTime = unscaledSeconds * Time.timeScale;
            Input.Hold(held);
            var waiting = Coroutine.running.ToList();
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start", null);
            }
            foreach (var behaviour in Behaviours()) Send(behaviour, "Update", null);
            foreach (var coroutine in waiting) coroutine.Resume();
        }

        /// <summary>Clears the scene, the coroutines, Time and Input.</summary>
        public static void Reset()
        {
            GameObject.live.Clear();
            Coroutine.running.Clear();
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Input.held = Input.before = new HashSet<string>();
        }

        private static List<MonoBehaviour> Behaviours() =>
            GameObject.live.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        internal static void Send(Component target, string methodName, object value)
        {
            var method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }
}
