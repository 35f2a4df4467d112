// Stand-in of the Unity engine: the plain types, physics, input and time that the game's scripts
// use, written from their calls. It is not Unity; the game is played there.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public const float Epsilon = float.Epsilon;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }

    /// <summary>Art is a blank placeholder with a name.</summary>
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Camera : Component
    {
        public int cullingMask = -1;

        /// <summary>
        /// With no object tagged MainCamera this throws, where Unity's Camera.main gives null.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent<Camera>();
    }

    public class Rigidbody2D : Component
    {
        Vector2? target;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>Takes effect in the physics step.</summary>
        public void MovePosition(Vector2 position) => target = position;

        internal void Step()
        {
            if (target is Vector2 position)
                this.position = position;
            target = null;
        }
    }

    public class Collider2D : Component { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = .5f;

        /// <summary>Overlap counts where at least one side's object has a Rigidbody2D.</summary>
        internal bool Touches(CircleCollider2D other)
        {
            Vector3 apart = transform.position - other.transform.position;
            return (GetComponent<Rigidbody2D>() ?? other.GetComponent<Rigidbody2D>()) != null
                && apart.x * apart.x + apart.y * apart.y < (radius + other.radius) * (radius + other.radius);
        }
    }

    public enum KeyCode { Space, Escape, UpArrow, DownArrow, RightArrow, LeftArrow }

    /// <summary>The host says which keys are held in each frame.</summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = held;

        internal static void Hold(params KeyCode[] keys)
        {
            before = held;
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);

        public static float GetAxisRaw(string axis) => axis == "Horizontal"
            ? Axis(KeyCode.RightArrow, KeyCode.LeftArrow)
            : Axis(KeyCode.UpArrow, KeyCode.DownArrow);

        /// <summary>
        /// Any axis name other than Horizontal reads the up and down arrows, where Unity throws for
        /// an axis that is not set up.
        /// </summary>
        static float Axis(KeyCode positive, KeyCode negative) => (GetKey(positive) ? 1 : 0) - (GetKey(negative) ? 1 : 0);
    }

    /// <summary>One fixed step a frame, 50 frames a second.</summary>
    public static class Time
    {
        public static float deltaTime => .02f;
        public static float fixedDeltaTime => .02f;
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting, and play goes on, unlike a built Unity player, which then closes.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace UnityEngine.SceneManagement
{
    // Nothing of it is called; the type lets the scripts' using directive resolve.
    public static class SceneManager { }
}
