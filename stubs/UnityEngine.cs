// Stand-in for the Unity engine, which does not run here: only the members that the game's scripts and the
// start call. Engine does the engine's part in running scripts, a frame at a time. There is no audio device or
// screen: what a device would play or show is printed to standard output, a line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.1f;
        public static int Frames { get; private set; }
        static List<MonoBehaviour> born = new List<MonoBehaviour>(), living = new List<MonoBehaviour>();
        static List<Action> later = new List<Action>();
        static List<Coroutine> coroutines = new List<Coroutine>();

        // A frame: Awake then Start once on each new component, the answers other stand-ins left before this
        // frame, Update on enabled components, then the coroutines whose wait is over.
        public static void Frame()
        {
            Frames++;
            List<Action> answers = new List<Action>(later);
            later.Clear();
            List<MonoBehaviour> starting = new List<MonoBehaviour>(born);
            born.Clear();
            // Awake and Start both wait for the next Frame and run whether or not the component is
            // enabled or its object is active, unlike Unity, which calls Awake inside AddComponent
            // on an active object and skips Start for a disabled component.
            foreach (MonoBehaviour behaviour in starting) Call(behaviour, "Awake");
            foreach (MonoBehaviour behaviour in starting) Call(behaviour, "Start");
            living.AddRange(starting);
            foreach (Action answer in answers) answer();
            foreach (MonoBehaviour behaviour in living.ToArray())
                if (behaviour.enabled && behaviour.gameObject.activeSelf) Call(behaviour, "Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (coroutine.ResumeFrame <= Frames && !Step(coroutine)) coroutines.Remove(coroutine);
        }

        public static void Run(float seconds)
        {
            for (int frame = 0; frame < FramesIn(seconds); frame++) Frame();
        }

        public static void Later(Action answer)
        {
            later.Add(answer);
        }

        // A new scene: no components, answers or coroutines are left from the last one.
        public static void Reset()
        {
            Frames = 0;
            born.Clear();
            living.Clear();
            later.Clear();
            coroutines.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            born.Add(behaviour);
        }

        // As the engine does, a coroutine runs to its first yield at once.
        internal static Coroutine Start(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { Routine = routine };
            if (Step(coroutine)) coroutines.Add(coroutine);
            return coroutine;
        }

        static bool Step(Coroutine coroutine)
        {
            if (!coroutine.Routine.MoveNext()) return false;
            WaitForSeconds wait = coroutine.Routine.Current as WaitForSeconds;
            coroutine.ResumeFrame = Frames + (wait == null ? 1 : Math.Max(1, FramesIn(wait.seconds)));
            return true;
        }

        static int FramesIn(float seconds)
        {
            // Waits are counted in whole 0.1 s frames, rounded up: 0.25 s gives ceil(2.499) = 3
            // frames, that is 0.3 s.
            return (int)Math.Ceiling(seconds / FrameTime - 0.001);
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null) method.Invoke(behaviour, null);
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only null counts as false here; Unity also treats a destroyed object as false.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null);
        }
    }

    public class GameObject : Object
    {
        public GameObject(string name)
        {
            this.name = name;
        }

        public Transform transform { get; } = new Transform();
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        // The component is made as the engine makes it, through a private constructor too.
        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            // The name is copied once, unlike Unity, where a component's name is its GameObject's
            // name, so renaming one renames both.
            component.name = name;
            component.gameObject = this;
            if (component is MonoBehaviour behaviour) Engine.Add(behaviour);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Here a coroutine belongs to no component and keeps running after its object is
            // deactivated, unlike Unity, which stops it then.
            return Engine.Start(routine);
        }
    }

    public class Coroutine
    {
        internal IEnumerator Routine;
        internal int ResumeFrame;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform
    {
        public Vector3 localScale = Vector3.one;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 operator *(Vector3 vector, float factor)
        {
            return new Vector3(vector.x * factor, vector.y * factor, vector.z * factor);
        }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// This is a writable field here, whereas in Unity it is a read-only property.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            Console.WriteLine("[url] open " + url);
        }
    }

    // The engine's settings store, kept in memory.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object value) ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        /// <summary>
        /// Writes nothing: values last only as long as this process, unlike Unity, which saves them
        /// to disk.
        /// </summary>
        public static void Save() { }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class AudioListener
    {
        static bool paused;

        public static bool pause
        {
            get { return paused; }
            set
            {
                paused = value;
                Console.WriteLine(paused ? "[audio] all paused" : "[audio] all resumed");
            }
        }
    }

    // A blank named placeholder: no audio data.
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public enum FFTWindow { Rectangular, BlackmanHarris }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool muted;

        public bool isPlaying { get; private set; }

        public bool mute
        {
            get { return muted; }
            set
            {
                muted = value;
                Print(muted ? "mute on" : "mute off");
            }
        }

        public void Play()
        {
            isPlaying = true;
            Print("play " + (clip ? clip.name : "no clip") + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            isPlaying = false;
            Print("stop");
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Print("one-shot " + oneShot.name);
        }

        // No audio device plays here: the spectrum is silence.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
        }

        void Print(string what)
        {
            Console.WriteLine("[audio] " + name + ": " + what);
        }
    }
}
