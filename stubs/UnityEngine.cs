// Stand-in for the Unity engine, which can't be had here: only the members that src/ calls,
// and the player loop that the start (example/) drives. Rotations are about y only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Unlike Unity's Quaternion, which holds x, y, z and w, this stub keeps only the three
        /// Euler angles, so eulerAngles gives back what Euler was given, wrapped into 0 to 360.
        /// </summary>
        Vector3 euler;

        // angles in degrees, kept from 0 to 360
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { euler = new Vector3(wrap(x), wrap(y), wrap(z)) };
        }

        public Vector3 eulerAngles { get { return euler; } }

        static float wrap(float angle) { return (angle % 360 + 360) % 360; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color yellow { get { return new Color(1, 1, 0, 1); } }
    }

    public class GameObject
    {
        // every object of the scene, in the order they were made
        internal static readonly List<GameObject> scene = new List<GameObject>();
        readonly List<Component> components = new List<Component>();

        public string name;
        public bool activeSelf { get; private set; }
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
                if (component is T) return (T)component;
            return null;
        }

        // the components of type T on the active objects
        internal static List<T> active<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject o in scene.ToArray())
                if (o.activeSelf)
                    foreach (Component component in o.components)
                        if (component is T) found.Add((T)component);
            return found;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;

        float yaw { get { return rotation.eulerAngles.y * Mathf.PI / 180; } }
        public Vector3 forward { get { return new Vector3(Mathf.Sin(yaw), 0, Mathf.Cos(yaw)); } }
        public Vector3 right { get { return new Vector3(Mathf.Cos(yaw), 0, -Mathf.Sin(yaw)); } }
        public Vector3 up { get { return new Vector3(0, 1, 0); } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        Vector3 force, torque;

        public void AddForce(float x, float y, float z) { force = force + new Vector3(x, y, z); }
        public void AddTorque(float x, float y, float z) { torque = torque + new Vector3(x, y, z); }

        // the forces since the last step into velocity (mass 1), the velocities into position and yaw
        internal void step(float seconds)
        {
            // Unlike Unity, there is no gravity, drag or collision, and the mass is 1: AddForce(0,
            // 0, -3) and then a 1 s step give velocity.z -3 and move the object -3 on z.
            velocity = velocity + force * seconds;
            angularVelocity = angularVelocity + torque * seconds;
            force = torque = Vector3.zero;
            transform.position = transform.position + velocity * seconds;
            float yaw = transform.rotation.eulerAngles.y + angularVelocity.y * 180 / Mathf.PI * seconds;
            transform.rotation = Quaternion.Euler(0, yaw, 0);
        }
    }

    // an axis-aligned box of the given size around its object
    public class BoxCollider : Component
    {
        public Vector3 size;
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        public static void Simulate(float step)
        {
            foreach (Rigidbody rb in GameObject.active<Rigidbody>()) rb.step(step);
        }

        // the nearest box that the ray enters ahead of its origin
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            float length = Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
            Vector3 d = direction * (1 / length);
            foreach (BoxCollider box in GameObject.active<BoxCollider>())
            {
                Vector3 low = box.transform.position - box.size * 0.5f, high = box.transform.position + box.size * 0.5f;
                float enter = float.MinValue, exit = float.MaxValue;
                if (slab(origin.x, d.x, low.x, high.x, ref enter, ref exit) && slab(origin.y, d.y, low.y, high.y, ref enter, ref exit)
                    && slab(origin.z, d.z, low.z, high.z, ref enter, ref exit) && enter <= exit && enter >= 0 && enter < hitInfo.distance)
                    hitInfo.distance = enter;
            }
            return hitInfo.distance < float.MaxValue;
        }

        // narrow [enter, exit] to where the ray lies between low and high on one axis
        static bool slab(float origin, float d, float low, float high, ref float enter, ref float exit)
        {
            if (d == 0) return origin >= low && origin <= high;
            float t1 = (low - origin) / d, t2 = (high - origin) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return true;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // max excluded
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    // keys are pressed by the host, each for one frame
    public static class Input
    {
        internal static string pressed;

        /// <summary>
        /// Only one key can be down in a frame, and GetKey answers like GetKeyDown, true just for
        /// that frame; in Unity GetKey stays true while a key is held, and several keys can be down
        /// at once.
        /// </summary>
        public static bool GetKey(string name) { return pressed == name; }
        public static bool GetKeyDown(string name) { return pressed == name; }

        // w a s d and the arrows, as Unity's default input settings
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal") return pressed == "d" || pressed == "right" ? 1 : pressed == "a" || pressed == "left" ? -1 : 0;
            if (axisName == "Vertical") return pressed == "w" || pressed == "up" ? 1 : pressed == "s" || pressed == "down" ? -1 : 0;
            return 0;
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }

        // nothing is drawn: there is no renderer
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        internal static bool quitting;

        /// <summary>
        /// Unity's Quit ends the player; here it only sets a flag for the host to read.
        /// </summary>
        public static void Quit() { quitting = true; }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public class CharacterController : Component
    {
        /// <summary>
        /// Unity's Move stops at colliders and returns CollisionFlags; this one moves by the whole
        /// motion and returns nothing.
        /// </summary>
        public void Move(Vector3 motion) { transform.position = transform.position + motion; }
    }

    public class AudioSource : Component
    {
        public bool mute;
    }

    // what the Unity player runs each frame, driven by the start
    public static class PlayerLoop
    {
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        // one frame of the given length with the key pressed: physics, then Start once and Update
        public static void Frame(float seconds, string key)
        {
            // Physics steps once a frame by the scaled frame length, so timeScale 0 freezes every
            // Rigidbody; Unity steps physics on its own fixed timestep.
            Time.deltaTime = seconds * Time.timeScale;
            Physics.Simulate(Time.deltaTime);
            Input.pressed = key;
            foreach (MonoBehaviour b in GameObject.active<MonoBehaviour>())
                if (started.Add(b)) call(b, "Start");
            foreach (MonoBehaviour b in GameObject.active<MonoBehaviour>())
                if (b.gameObject.activeSelf && started.Contains(b)) call(b, "Update");
            Input.pressed = null;
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in GameObject.active<MonoBehaviour>()) call(b, "OnApplicationQuit");
        }

        // the messages are private, so Unity calls them by reflection
        static void call(MonoBehaviour b, string message)
        {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(b, null);
        }
    }
}
