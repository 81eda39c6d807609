// Stand-in for the Unity engine: Object (Instantiate, Destroy, "fake null") and the message calls by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }
        /// <summary>
        /// Compares references only, so a destroyed object is not Equal to null here, whereas
        /// Unity's Equals treats it as null as == does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                PlayerLoop.doomed.Add(obj);
            }
        }

        /// <summary>
        /// Unity honours this only for root objects and warns for others; this stub marks the root
        /// of whatever it is given.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.kept = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in PlayerLoop.objects)
            {
                if (go.InScene && go.activeInHierarchy)
                {
                    found.AddRange(go.GetComponents(type));
                }
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        static Object Clone(Object original)
        {
            // Only game objects and components can be cloned here; other assets fail the cast,
            // while Unity can instantiate them.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            PlayerLoop.Awaken(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.active;
            Transform from = source.transform;
            if (from is RectTransform)
            {
                copy.Add(typeof(RectTransform));
            }
            Transform to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.components.Skip(1))
            {
                map[c] = copy.Add(c.GetType());
            }
            foreach (Transform child in from.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(to, false);
            }
            return copy;
        }

        static Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            List<FieldInfo> fields;
            if (!fieldCache.TryGetValue(from.GetType(), out fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    if (t != typeof(MonoBehaviour) && t != typeof(Transform))
                    {
                        // Every instance field is copied, private and unserialized ones too, where
                        // Unity copies only serialized fields; lists are shared, and only arrays
                        // are copied and remapped.
                        fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                    }
                }
                fieldCache[from.GetType()] = fields;
            }
            foreach (FieldInfo f in fields)
            {
                f.SetValue(to, Map(f.GetValue(from), map));
            }
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                int[] index = new int[array.Rank];
                for (int n = 0; n < array.Length; n++)
                {
                    int rest = n;
                    for (int d = array.Rank - 1; d >= 0; d--)
                    {
                        index[d] = rest % array.GetLength(d);
                        rest /= array.GetLength(d);
                    }
                    copy.SetValue(Map(array.GetValue(index), map), index);
                }
                return copy;
            }
            return value;
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go == null)
            {
                Component c = (Component)obj;
                // Only OnDestroy is sent, without the OnDisable Unity calls first; destroying a
                // Transform is silently ignored, where Unity logs an error.
                if (!(c is Transform))
                {
                    Messages.Ending(c);
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                Messages.Ending(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyNow(child.gameObject);
            }
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            Transform parent = go.transform.parent;
            if ((object)parent != null)
            {
                parent.children.Remove(go.transform);
            }
        }
    }

    static class Messages
    {
        static Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            MethodInfo[] found;
            if (cache.TryGetValue((type, name), out found))
            {
                return found;
            }
            found = new MethodInfo[2];
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && count < 2 && found[count] == null)
                    {
                        found[count] = m;
                    }
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static bool Call(MonoBehaviour target, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo[] found = Find(target.GetType(), name);
            MethodInfo m = hasArg ? found[1] ?? found[0] : found[0] ?? found[1];
            if (m == null)
            {
                return false;
            }
            object[] args = m == found[0] ? null : new object[] { arg };
            // Exceptions propagate and abort the rest of the frame, while Unity logs them and
            // carries on.
            object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            if (result is IEnumerator)
            {
                target.StartCoroutine((IEnumerator)result);
            }
            return true;
        }

        internal static void Ending(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if ((object)b != null && b.awoken && !b.destroyed)
            {
                Call(b, "OnDestroy");
            }
        }
    }
}
