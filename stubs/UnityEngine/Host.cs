// Not part of Unity: the host's side of the engine stand-in, for example/ and the tests. It does
// what the Unity player does around the scripts: loads the built scene, runs frames, feeds the
// mouse and keeps prefabs out of the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static bool loaded;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>What the scripts threw; as in Unity, a frame goes on after a script's exception.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Empties the scene, input and time scale, and reads PlayerPrefs anew at their next use.</summary>
        public static void Reset()
        {
            scene.Clear();
            loaded = false;
            errors.Clear();
            Time.timeScale = 1;
            Input.held = Input.down = Input.up = false;
            PlayerPrefs.Reload();
        }

        internal static void Add(GameObject go)
        {
            go.inScene = true;
            scene.Add(go);
        }

        internal static void Remove(GameObject go)
        {
            go.inScene = false;
            scene.Remove(go);
        }

        /// <summary>Takes the object and its children out of the scene, so that only copies of it take part.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            foreach (GameObject g in prefab.Tree())
                Remove(g);
        }

        /// <summary>Calls Awake on every script in the scene; from now on new scripts wake at once.</summary>
        public static void Load()
        {
            loaded = true;
            foreach (MonoBehaviour b in Running())
                Call(b, "Awake");
        }

        /// <summary>
        /// One frame: Start once for new scripts (also those that a Start makes), then Update on all,
        /// then LateUpdate on all.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = Time.smoothDeltaTime = seconds * Time.timeScale;
            List<MonoBehaviour> fresh;
            while ((fresh = Running().Where(b => !b.started && Runs(b)).ToList()).Count > 0)
                foreach (MonoBehaviour b in fresh)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (string phase in new[] { "Update", "LateUpdate" })
                foreach (MonoBehaviour b in Running())
                    if (b.started && Runs(b))
                        Call(b, phase);
            Input.down = Input.up = false;
        }

        public static void Press(float x, float y)
        {
            Move(x, y);
            Input.held = Input.down = true;
        }

        public static void Move(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);

        public static void Release()
        {
            Input.held = false;
            Input.up = true;
        }

        static List<MonoBehaviour> Running() => scene.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();

        static bool Runs(MonoBehaviour b) => b.gameObject.inScene && b.gameObject.activeInHierarchy && b.enabled;

        internal static void Call(MonoBehaviour b, string name)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                methods[(type, name)] = method;
            }
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                errors.Add(e.InnerException);
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}
