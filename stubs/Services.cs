// Stand-in for the Unity engine (not Unity's code): time, input, the log, gizmos, the camera and the
// plain components whose state the scripts set and the host reads back (no rendering or sound).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at one sixtieth of a second here, where Unity gives the real length of the last
        /// frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
    }

    public static class Input
    {
        static readonly HashSet<string> held = new(), heldBefore = new();

        /// <summary>Set by the host: the mouse in screen pixels.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host side: holds or releases a key ("w", "space") or a mouse button ("mouse0").</summary>
        public static void Hold(string key, bool down)
        {
            if (down) held.Add(key);
            else held.Remove(key);
        }

        /// <summary>
        /// An unknown name just gives false here, while Unity throws an ArgumentException for a key
        /// name it does not know.
        /// </summary>
        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => held.Contains(name) && !heldBefore.Contains(name);
        public static bool GetMouseButton(int button) => GetKey("mouse" + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse" + button);

        internal static void EndFrame()
        {
            heldBefore.Clear();
            heldBefore.UnionWith(held);
        }
    }

    public static class Debug
    {
        public static void Log(object message) =>
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,6:F2}] {1}", Time.time, message));

        public static void LogError(object message) => Log("Error: " + message);

        public static void LogException(Exception e) =>
            Log($"{e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");

        /// <summary>
        /// These draw nothing here, while Unity shows such lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Host.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        // A plain fixed mapping: one screen pixel is one world unit.
        public Vector3 ScreenToWorldPoint(Vector3 position) => new(position.x, position.y, 0);
        public Vector3 WorldToScreenPoint(Vector3 position) => new(position.x, position.y, 0);
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new();
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying { get; private set; }
        /// <summary>Host side: the clip the last PlayOneShot played.</summary>
        public AudioClip lastOneShot { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public bool flipX;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public void SetPositions(Vector3[] positions) => this.positions = (Vector3[])positions.Clone();
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Grid : Behaviour
    {
        public Vector3 cellSize = new(1, 1, 0);

        /// <summary>
        /// Ignores the grid's own transform and cell gap and always gives z 0, while Unity converts
        /// through the grid's transform first.
        /// </summary>
        public Vector3Int WorldToCell(Vector3 position) =>
            new(Mathf.FloorToInt(position.x / cellSize.x), Mathf.FloorToInt(position.y / cellSize.y), 0);
    }
}
