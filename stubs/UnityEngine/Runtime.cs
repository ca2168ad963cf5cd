// Stand-in for the Unity engine, not the engine: time, input, camera, saved preferences, logging,
// 2D physics queries and the components that only keep what is set, with only the members that
// the game's scripts, example/ and the tests call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The frame's step times timeScale.</summary>
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>Down and up are true only in the frame in which the host pressed or released.</summary>
    public static class Input
    {
        internal static bool held, down, up;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    /// <summary>Screen coordinates are world x and y, one to one.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            new Vector3(position.x, position.y, transform.position.z + position.z);
    }

    /// <summary>
    /// Kept in a file that Save writes and the next run reads: the path in the environment variable
    /// UNITY_PLAYERPREFS, else playerprefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string path => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "playerprefs.txt";

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(path))
                        foreach (string[] entry in File.ReadAllLines(path).Select(l => l.Split('\t')))
                            values[Uri.UnescapeDataString(entry[0])] = Uri.UnescapeDataString(entry[1]);
                }
                return values;
            }
        }

        internal static void Reload() => values = null;

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save() =>
            File.WriteAllLines(path, Values.Select(e => Uri.EscapeDataString(e.Key) + "\t" + Uri.EscapeDataString(e.Value)));
    }

    public class Collider2D : Behaviour { }

    /// <summary>The axis-aligned box of its object's position and lossy scale.</summary>
    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public static class Physics2D
    {
        /// <summary>The nearest box on a layer in the mask along the ray; a ray starting inside a box hits it at 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D nearest = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (BoxCollider2D box in Boxes())
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && Enter(box, origin, direction.normalized, distance, out float t) && t < nearest.distance)
                    nearest = new RaycastHit2D { collider = box, distance = t };
            return nearest;
        }

        /// <summary>The box under the ray's point: the ray looks along z onto the 2D world.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance)
        {
            return new RaycastHit2D { collider = Boxes().FirstOrDefault(b => Enter(b, ray.origin, new Vector2(0, 0), 0, out _)) };
        }

        static IEnumerable<BoxCollider2D> Boxes() =>
            Host.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider2D>()).Where(b => b.enabled).ToList();

        static bool Enter(BoxCollider2D box, Vector2 origin, Vector2 direction, float distance, out float enter)
        {
            Vector2 centre = box.transform.position;
            Vector2 size = box.transform.lossyScale;
            float near = 0, far = distance;
            for (int axis = 0; axis < 2; axis++)
            {
                float min = centre[axis] - MathF.Abs(size[axis]) / 2, max = centre[axis] + MathF.Abs(size[axis]) / 2;
                if (MathF.Abs(direction[axis]) < 1e-9f)
                {
                    if (origin[axis] < min || origin[axis] > max)
                        far = -1;
                }
                else
                {
                    float t1 = (min - origin[axis]) / direction[axis], t2 = (max - origin[axis]) / direction[axis];
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
            }
            enter = near;
            return near <= far;
        }
    }

    /// <summary>No simulation: forces add up in force, for the host to read.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 force;

        public void AddForceAtPosition(Vector2 force, Vector2 position) => this.force += force;
    }

    public class SpringJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 anchor;
        public Vector2 connectedAnchor;
    }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Color startColor, endColor;
        public float startWidth, endWidth;
        public Vector3[] positions = new Vector3[2];

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];

        internal Mesh Copy() => new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), colors = (Color[])colors.Clone() };
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}
