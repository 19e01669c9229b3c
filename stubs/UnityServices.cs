// Stand-in for Unity's services and plain components (UnityEngine): Time, Input, Screen, Camera, Application,
// PlayerPrefs, Debug, and the assets and media parts that have no renderer or audio device here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale = 1f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None, A, D, S, W, Escape }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    // The host sets one frame's input; a touch also acts as mouse button 0, as on a phone.
    public static class Input
    {
        static Touch? touch;
        static string key;

        public static void SetTouch(Vector2 position, TouchPhase phase)
        {
            touch = new Touch { position = position, phase = phase };
            mousePosition = position;
        }
        public static void SetKey(string name) { key = name.ToLowerInvariant(); }
        internal static void EndFrame() { touch = null; key = null; }

        public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
        /// <summary>
        /// This stub ignores the index and returns the one touch it holds, or throws when there is
        /// none, unlike Unity, which returns the touch at that index.
        /// </summary>
        public static Touch GetTouch(int i) { return touch.Value; }
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// This stub can report only button 0, and only from a touch in its Began phase, unlike
        /// Unity, which reads the mouse's buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int b) { return b == 0 && touch.HasValue && touch.Value.phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && touch.HasValue && touch.Value.phase == TouchPhase.Ended; }
        public static bool GetKeyDown(string name) { return key == name; }
        public static bool GetKeyDown(KeyCode k) { return key == k.ToString().ToLowerInvariant(); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed numbers in this stub, unlike Unity, where they report the current screen
        /// or window size.
        /// </summary>
        public static int width = 800;
        public static int height = 480;
    }

    public static class Debug
    {
        public static void Log(object msg) { Console.WriteLine(msg); }
        public static void LogWarning(object msg) { Console.WriteLine("warning: " + msg); }
        public static void LogError(object msg) { Console.WriteLine("error: " + msg); }
    }

    public static class Application
    {
        static string dataPath;
        internal static string levelToLoad;
        internal static bool quitting;

        // A setting: the folder of the save; the host's --data and the tests set it.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".redSurvive");
                return dataPath;
            }
            set { dataPath = value; Directory.CreateDirectory(value); }
        }

        // What the host does when a level is loaded: builds that scene.
        public static Action<string> sceneBuilder;
        public static bool isQuitting { get { return quitting; } }

        public static void Quit() { quitting = true; Console.WriteLine("quit"); }
        public static void LoadLevel(string name) { levelToLoad = name; }
        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
    }

    // Kept in a file in persistentDataPath, so that the save's key outlives the run.
    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Read()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) d[line.Substring(0, i)] = line.Substring(i + 1);
                }
            return d;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Read().TryGetValue(key, out v) ? v : defaultValue;
        }

        /// <summary>
        /// This stub rewrites the whole file on each call, unlike Unity, which writes changes to
        /// disk on PlayerPrefs.Save or on quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Dictionary<string, string> d = Read();
            d[key] = value;
            File.WriteAllLines(FilePath, d.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class TextAsset : Object
    {
        public string text;
        public override string ToString() { return text; }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Sprite : Object { }

    public class RuntimeAnimatorController : Object { }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material mat;
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] public Dictionary<string, int> integers = new Dictionary<string, int>();
        [NonSerialized] public string state;

        public void SetInteger(string name, int value) { integers[name] = value; }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        [NonSerialized] public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + (clip == null ? "" : clip.name));
        }
        public void Pause() { isPlaying = false; }
    }

    // Alive for a short fixed time after it starts.
    public class ParticleSystem : Component
    {
        [NonSerialized] float started = -1;
        /// <summary>
        /// This stub ignores withChildren and counts the second from the first call. Unity instead
        /// checks whether the system still has particles.
        /// </summary>
        public bool IsAlive(bool withChildren)
        {
            if (started < 0) started = Time.time;
            return Time.time - started < 1f;
        }
    }

    // A pinhole perspective camera from the object's world pose.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// This stub returns the first enabled camera on an active object, unlike Unity, which
        /// looks for a camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects.ToList())
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.activeInHierarchy) return c;
                }
                return null;
            }
        }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            Vector3 dir = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1) / 2, (l.y / (l.z * TanHalf) + 1) / 2, l.z);
        }
    }
}
