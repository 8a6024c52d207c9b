// Stand-in for the Unity engine, written from the scripts' calls: objects, components, transforms,
// script messages, Invoke, coroutines, scenes, and the player loop that the host program drives.
// No rendering, physics or editor.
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
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        // A destroyed object, or one whose scene was unloaded, compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive, bNull = b is null || !b.Alive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.localPosition, Quaternion.identity);

        /// <summary>
        /// The rotation argument is ignored and the clone keeps the original's angles; Unity
        /// applies the given rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = original.Copy(null);
            clone.name = original.name + "(Clone)";
            clone.transform.localPosition = position;
            PlayerLoop.roots.Add(clone);
            PlayerLoop.Wake(clone);
            return clone;
        }

        /// <summary>
        /// Destruction happens at once, detaching the object and marking its whole tree; Unity
        /// defers it to the end of the frame.
        /// </summary>
        public static void Destroy(GameObject target)
        {
            target.transform.Detach();
            foreach (GameObject o in target.Tree(false)) o.destroyed = true;
            PlayerLoop.Prune();
        }

        public static void DontDestroyOnLoad(GameObject target) => target.keep = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal bool keep;
        internal List<Component> components = new List<Component>();

        // Made while no scene is loaded, it is an asset (a prefab); otherwise it is in the scene.
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            if (PlayerLoop.active >= 0) PlayerLoop.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        internal bool activeInHierarchy => activeSelf && (transform.parent == null
            ? PlayerLoop.roots.Contains(this) : transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnDisable is sent here, and OnEnable only through Wake; Unity sends OnDisable to each
        /// script that goes inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (!value) PlayerLoop.Prune();
            else if (activeInHierarchy) PlayerLoop.Wake(this);
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T[] GetComponentsInChildren<T>() where T : Component =>
            Tree(true).SelectMany(o => o.components.OfType<T>()).ToArray();

        public static GameObject Find(string name) => PlayerLoop.Objects().FirstOrDefault(o => o.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            PlayerLoop.Objects().Where(o => o.tag == tag).ToArray();

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        // This object and its descendants; with activeOnly, inactive ones and all below them are left out.
        internal IEnumerable<GameObject> Tree(bool activeOnly)
        {
            if (activeOnly && !activeSelf) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject o in child.gameObject.Tree(activeOnly)) yield return o;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.components = components.Select(c => c.Copy(copy)).ToList();
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            parent?.children.Add(copy.transform);
            foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override bool Alive => !gameObject.destroyed;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal virtual Component Copy(GameObject to)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = to;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Transform parent { get; internal set; }
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Vector3 eulerAngles;

        internal Vector3 worldScale => parent == null ? localScale : Vector3.Scale(parent.worldScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.worldScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 offset = value - parent.position, scale = parent.worldScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public void SetParent(Transform newParent)
        {
            Detach();
            parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (PlayerLoop.active >= 0) PlayerLoop.roots.Add(gameObject);
        }

        internal void Detach()
        {
            if (parent != null) parent.children.Remove(this);
            else PlayerLoop.roots.Remove(gameObject);
            parent = null;
        }

        /// <summary>
        /// Only a direct child with exactly that name; Unity also accepts a path such as a/b.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        /// <summary>
        /// Moves along world axes, ignoring rotation; Unity's Translate with three floats moves in
        /// the object's own space.
        /// </summary>
        public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);

        /// <summary>
        /// Angles are summed without wrapping, so they can pass 360 or go negative; Unity's
        /// eulerAngles stay within 0 to 360.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) => eulerAngles += axis * angle;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) =>
            PlayerLoop.invokes.Add(new Scheduled { owner = this, method = methodName, at = Time.time + time });

        public void StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Scheduled routine = new Scheduled { owner = this, routine = (IEnumerator)method.Invoke(this, null) };
            PlayerLoop.routines.Add(routine);
            PlayerLoop.Step(routine);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    internal class Scheduled
    {
        public MonoBehaviour owner;
        public string method;
        public IEnumerator routine;
        public float at;
    }

    /// <summary>
    /// The engine player's loop, for the host: scenes by build index, frames of 1/60 s, and input.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Scheduled> invokes = new List<Scheduled>(), routines = new List<Scheduled>();
        internal static int frame, active = -1, pending = -1;
        internal static string heldKey, lastKey;
        static GameObject pointer;

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        internal static IEnumerable<GameObject> Objects() => roots.ToList().SelectMany(r => r.Tree(true));

        /// <summary>Unloads every object not kept with DontDestroyOnLoad, builds the scene and wakes it.</summary>
        public static void Load(int index)
        {
            pending = -1;
            foreach (GameObject root in roots.Where(r => !r.keep).ToList()) Object.Destroy(root);
            active = index;
            int first = roots.Count;
            scenes[index].build();
            foreach (GameObject root in roots.Skip(first).ToList()) Wake(root);
        }

        /// <summary>Start, Update, due Invokes and coroutines, then a pending scene load.</summary>
        public static void Frame()
        {
            frame++;
            List<MonoBehaviour> scripts = Objects().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour script in scripts)
                if (!script.started && script.gameObject.activeInHierarchy)
                {
                    script.started = true;
                    Send(script, "Start");
                }
            // Update goes to every script on an active object; Unity skips scripts whose enabled
            // is off, a flag these scripts lack here.
            foreach (MonoBehaviour script in scripts)
                if (script.gameObject.activeInHierarchy) Send(script, "Update");
            foreach (Scheduled call in invokes.Where(c => c.at <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.owner.Alive) Send(call.owner, call.method);
            }
            foreach (Scheduled routine in routines.Where(r => r.at <= Time.time).ToList())
                if (routines.Contains(routine)) Step(routine);
            if (pending >= 0) Load(pending);
            lastKey = heldKey;
        }

        public static void Run(float seconds)
        {
            for (int end = frame + (int)Math.Round(seconds * 60); frame < end;) Frame();
        }

        /// <summary>The pointer moves onto the target: OnMouseExit to the one it leaves, OnMouseOver to it.</summary>
        public static void Hover(GameObject target)
        {
            if (pointer != null && pointer != target) Send(pointer, "OnMouseExit");
            pointer = target;
            Send(target, "OnMouseOver");
        }

        public static void Click(GameObject target)
        {
            UI.Button button = target.GetComponent<UI.Button>();
            if (button != null)
            {
                button.onClick.Invoke();
                return;
            }
            Hover(target);
            Send(target, "OnMouseDown");
        }

        public static void HoldKey(string name)
        {
            heldKey = name;
            Frame();
            heldKey = null;
        }

        /// <summary>Ends every object and scene of an earlier run, as a new start of the program would.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToList()) Object.Destroy(root);
            scenes.Clear();
            invokes.Clear();
            routines.Clear();
            PlayerPrefs.DeleteAll();
            frame = 0;
            active = pending = -1;
            pointer = null;
            Application.quitting = false;
            Screen.fullScreen = true;
        }

        // Awake the first time, then OnEnable, on each active script; an AudioSource set to play on awake plays.
        internal static void Wake(GameObject target)
        {
            foreach (GameObject o in target.Tree(true).ToList())
                foreach (Component component in o.components.ToList())
                {
                    if (component is AudioSource source && source.playOnAwake) source.Play();
                    if (!(component is MonoBehaviour script)) continue;
                    if (!script.awoken)
                    {
                        script.awoken = true;
                        Send(script, "Awake");
                    }
                    Send(script, "OnEnable");
                }
        }

        // Coroutines stop when their object is deactivated or destroyed; Invokes only when it is destroyed.
        internal static void Prune()
        {
            routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
            invokes.RemoveAll(c => !c.owner.Alive);
        }

        internal static void Step(Scheduled routine)
        {
            // Any yield other than WaitForSeconds waits one frame; Unity gives other yields, such
            // as WaitForEndOfFrame, their own timing.
            if (!routine.routine.MoveNext()) routines.Remove(routine);
            else if (routine.routine.Current is WaitForSeconds wait) routine.at = Time.time + wait.seconds;
            else routine.at = (frame + 1) / 60f;
        }

        static void Send(GameObject target, string message)
        {
            foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToList()) Send(script, message);
        }

        static void Send(MonoBehaviour script, string message)
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.CreateDelegate<Action>(script)();
        }
    }
}
