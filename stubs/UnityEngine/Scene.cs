// Stand-in for the Unity engine: the frame loop, prefabs and scenes the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> doomed = new List<Object>();
        internal static bool inFrame;
        internal static string pendingScene;

        public static void RunFrame(float deltaTime)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.deltaTime = deltaTime;
                Time.time += deltaTime;
                Input.BeginFrame();
                for (int i = 0; i < behaviours.Count; i++)
                {
                    MonoBehaviour b = behaviours[i];
                    if (!b.started && Runs(b))
                    {
                        b.started = true;
                        Messages.Call(b, "Start");
                    }
                }
                // Only Start and Update are sent each frame; FixedUpdate, LateUpdate and OnEnable,
                // which Unity also calls, never run here.
                int count = behaviours.Count;
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour b = behaviours[i];
                    if (b.started && Runs(b))
                    {
                        Messages.Call(b, "Update");
                    }
                }
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (!c.endOfFrame && c.frame <= Time.frameCount && c.at <= Time.time)
                    {
                        Step(c);
                    }
                }
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (c.endOfFrame)
                    {
                        c.endOfFrame = false;
                        Step(c);
                    }
                }
                while (doomed.Count > 0)
                {
                    Object[] list = doomed.ToArray();
                    doomed.Clear();
                    foreach (Object o in list)
                    {
                        Object.DestroyNow(o);
                    }
                }
                if (pendingScene != null)
                {
                    string scene = pendingScene;
                    pendingScene = null;
                    SceneManager.Load(scene);
                }
                Sweep();
            }
            finally
            {
                Input.EndFrame();
                inFrame = false;
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if ((object)go.transform.parent == null && go.InScene)
                {
                    Object.DestroyNow(go);
                }
            }
            doomed.Clear();
            coroutines.Clear();
            pendingScene = null;
            Sweep();
            SceneManager.activeName = "";
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.BeginFrame();
            Input.EndFrame();
        }

        public static GameObject NewPrefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.asset = true;
            return prefab;
        }

        public static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Runs(b))
                {
                    Messages.Call(b, message, arg, arg != null);
                }
            }
        }

        static bool Runs(MonoBehaviour b)
        {
            return b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;
        }

        internal static void Awaken(GameObject go)
        {
            if (SceneManager.building || !go.InScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!b.awoken && !b.destroyed)
                {
                    b.awoken = true;
                    Messages.Call(b, "Awake");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        internal static void Step(Coroutine c)
        {
            if (c.done)
            {
                return;
            }
            if (!c.owner || (c.invoke == null && !c.owner.gameObject.activeInHierarchy))
            {
                c.done = true;
                return;
            }
            if (c.invoke != null)
            {
                c.done = true;
                Messages.Call(c.owner, c.invoke);
                return;
            }
            if (c.waitFor != null && !c.waitFor.done)
            {
                c.frame = Time.frameCount + 1;
                return;
            }
            c.waitFor = null;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                if (!top.MoveNext())
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    c.stack.Push((IEnumerator)current);
                    continue;
                }
                c.frame = Time.frameCount + 1;
                c.at = current is WaitForSeconds ? Time.time + ((WaitForSeconds)current).seconds : 0;
                c.endOfFrame = current is WaitForEndOfFrame;
                c.waitFor = current as Coroutine;
                return;
            }
            c.done = true;
        }

        internal static void Sweep()
        {
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeName = "";
        internal static bool building;

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered");
            }
            else if (PlayerLoop.inFrame)
            {
                PlayerLoop.pendingScene = sceneName;
            }
            else
            {
                // Called outside a frame, the scene loads at once, whereas Unity always completes
                // LoadScene in the next frame.
                Load(sceneName);
            }
        }

        internal static void Load(string sceneName)
        {
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if ((object)go.transform.parent == null && go.InScene && !go.kept)
                {
                    Object.DestroyNow(go);
                }
            }
            PlayerLoop.Sweep();
            activeName = sceneName;
            building = true;
            try
            {
                scenes[sceneName]();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if ((object)go.transform.parent == null)
                {
                    PlayerLoop.Awaken(go);
                }
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeName);
        }
    }
}
