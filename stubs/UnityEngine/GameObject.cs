// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, asset, kept;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            PlayerLoop.objects.Add(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && ((object)transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool InScene { get { return !destroyed && !transform.root.gameObject.asset; } }

        /// <summary>
        /// Activating only runs Awake on behaviours that have not yet awoken; Unity also sends
        /// OnEnable and OnDisable, which this stub never calls.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                PlayerLoop.Awaken(this);
            }
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c)).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(components.OfType<T>());
                foreach (Transform child in transform.children)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = Add(componentType);
            PlayerLoop.Awaken(this);
            return c;
        }

        internal Component Add(Type type)
        {
            if (type.IsInstanceOfType(transform))
            {
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform)
            {
                ((Transform)c).TakeOver(transform);
                components[0] = c;
                c.go = this;
                return c;
            }
            if ((c is UI.Graphic || c is UI.Button || c is Canvas) && !(transform is RectTransform))
            {
                Add(typeof(RectTransform));
            }
            Attach(c);
            return c;
        }

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour)
            {
                PlayerLoop.behaviours.Add((MonoBehaviour)c);
            }
        }

        /// <summary>
        /// The name is compared whole, whereas Unity's Find also treats a slash as a path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return PlayerLoop.objects.FirstOrDefault(go => go.name == name && go.InScene && go.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return PlayerLoop.objects.Where(go => go.tag == tag && go.InScene && go.activeInHierarchy).ToArray();
        }

        public void SendMessage(string methodName) { Send(methodName, null, false); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true); }

        void Send(string methodName, object value, bool hasArg)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                received |= Messages.Call(b, methodName, value, hasArg);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: turning it on or off calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, null, 0);
            c.stack.Push(routine);
            PlayerLoop.Step(c);
            return c;
        }

        public void Invoke(string methodName, float time) { new Coroutine(this, methodName, time); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string invoke;
        internal int frame;
        internal float at;
        internal bool endOfFrame, done;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, string invoke, float delay)
        {
            this.owner = owner;
            this.invoke = invoke;
            at = Time.time + delay;
            frame = Time.frameCount + 1;
            PlayerLoop.coroutines.Add(this);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }
}
