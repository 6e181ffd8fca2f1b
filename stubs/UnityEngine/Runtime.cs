// Stand-in for the Unity engine's Time, Input, Screen, Application, Debug, attributes and small asset/component types (not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t, rt;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            // Fixed at 1/60 s every frame, unlike Unity, which measures the real frame time.
            unscaledDeltaTime = 1f / 60f;
            deltaTime = unscaledDeltaTime * timeScale;
            t += deltaTime;
            // Advances 1/60 s per frame rather than by the wall clock as in Unity.
            rt += 1.0 / 60.0;
            time = (float)t;
            realtimeSinceStartup = (float)rt;
            frameCount++;
        }

        internal static void Reset()
        {
            t = rt = 0; time = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f;
            unscaledDeltaTime = deltaTime = 1f / 60f;
        }
    }

    public enum KeyCode { Escape = 27 }

    // Simulated pointer and keys: each Engine.Frame takes the next queued pointer event and the queued key releases.
    public static class Input
    {
        static readonly Queue<(bool down, Vector3 pos)> mouse = new Queue<(bool, Vector3)>();
        static readonly List<KeyCode> keys = new List<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static bool down, up;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static void SimulateMouse(bool down, Vector3 position) { mouse.Enqueue((down, position)); }
        public static void SimulateKeyUp(KeyCode key) { keys.Add(key); }

        internal static void Latch()
        {
            down = up = false;
            keysUp.Clear();
            keysUp.UnionWith(keys);
            keys.Clear();
            if (mouse.Count == 0) return;
            var e = mouse.Dequeue();
            mousePosition = e.pos;
            down = e.down; up = !e.down;
        }

        internal static void Reset()
        {
            mouse.Clear(); keys.Clear(); keysUp.Clear();
            down = up = false; mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size here, while Unity reports the actual screen.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, English, French, German, Italian, Japanese, Korean, Portuguese, Spanish }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath { get { return Engine.dataPath; } }
        public static NetworkReachability internetReachability
        {
            get { return Engine.offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        /// <summary>
        /// Always English here, while Unity reports the device language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// These three only print a line to Engine.output, while Unity opens the URL, quits or
        /// loads the level.
        /// </summary>
        public static void OpenURL(string url) { Engine.output.WriteLine("OpenURL " + url); }
        public static void Quit() { Engine.output.WriteLine("Quit"); }
        public static void LoadLevel(int index) { Engine.output.WriteLine("LoadLevel " + index); }
    }

    public static class Debug
    {
        /// <summary>
        /// Goes to Engine.log, a null writer unless replaced, with any context ignored, while Unity
        /// writes to its console.
        /// </summary>
        public static void Log(object message) { Engine.log.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Engine.log.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.log.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Engine.log.WriteLine("Exception: " + exception); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public enum TextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        internal byte[] data;
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider { }

    // Keeps its settings; no particles are simulated.
    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        public void Play() { }
        public void Stop() { }
        public void Clear() { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time, volume = 1f, pitch = 1f;
        public bool loop;
    }
}
