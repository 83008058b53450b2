// Stand-in for the Unity engine (UnityEngine), a plain replacement with only the members that the
// game's scripts and the example's host part use. It runs a player loop of its own, keeps
// PlayerPrefs in a file and prints what a device would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                PlayerLoop.behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        internal void Send(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    /// <summary>
    /// The stand-in's own player loop. As in Unity, each behaviour of the scene gets Awake, then Start
    /// once before its first Update, then Update every frame, in the order they were added.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        /// <summary>Drops the scene and sets the clock back to 0, as a new launch does.</summary>
        public static void Reset()
        {
            behaviours.Clear();
            Time.time = 0;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var scene = behaviours.ToArray();
            foreach (var behaviour in scene.Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            foreach (var behaviour in scene.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in scene)
            {
                behaviour.Send("Update");
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        /// <summary>Set by the host, where the pointer is in pixels.</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf
    {
        public static float Ceil(float f) => (float)Math.Ceiling(f);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class RectTransform : Component
    {
        public Vector3 eulerAngles;

        /// <summary>Turns by the given degrees; z stays within 0 to 360, as Unity reports it.</summary>
        public void Rotate(float x, float y, float z)
        {
            eulerAngles = new Vector3(eulerAngles.x + x, eulerAngles.y + y, ((eulerAngles.z + z) % 360 + 360) % 360);
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays its clip on the player loop: time runs while it plays, and it stops at the clip's end.</summary>
    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip;
        public float time;
        public bool isPlaying { get; private set; }
        private bool paused;

        /// <summary>Resumes a paused clip, else plays it from the beginning.</summary>
        public void Play()
        {
            if (!paused)
            {
                time = 0;
            }
            paused = false;
            isPlaying = true;
        }

        public void Pause()
        {
            paused |= isPlaying;
            isPlaying = false;
        }

        public void Stop()
        {
            paused = isPlaying = false;
            time = 0;
        }

        private void Update()
        {
            if (isPlaying && (time += Time.deltaTime) >= clip.length)
            {
                Stop();
            }
        }
    }

    public class Texture2D : Object
    {
        internal byte[] png;

        public byte[] EncodeToPNG() => png;
    }

    public static class Resources
    {
        /// <summary>Reads Resources/PATH.png beside the program; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            return File.Exists(file) ? new Texture2D { name = path, png = File.ReadAllBytes(file) } as T : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>A folder beside the program, made on first use.</summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "persistent")).FullName;

        /// <summary>The player settings' package name, the one in the game's store URL.</summary>
        public static string identifier => "com.valreren.fidgetspinnergame";

        /// <summary>Prints the URL that the device would open.</summary>
        public static void OpenURL(string url) => Console.WriteLine("Opens " + url);
    }

    /// <summary>
    /// Kept in a file under persistentDataPath, read and written on every call, so a value survives a
    /// restart of the program as on a device.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, int> Read()
        {
            return File.Exists(file)
                ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
                : new Dictionary<string, int>();
        }

        public static bool HasKey(string key) => Read().ContainsKey(key);

        public static int GetInt(string key, int defaultValue) => Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
}
