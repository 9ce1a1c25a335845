// Stand-in for Unity's player loop (UnityEngine): the scene's objects, frames and fixed time steps, the scripts' messages
// called by name, coroutines, Time, Input and the console. Engine itself is the stand-in's own: the example and the
// tests build a scene, then Run it. Written from the callers; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float step = 0.02f;
        // The time a frame takes: a frame runs the fixed steps that fall due in it, none, one or several.
        public static float frameTime = step;
        public static readonly List<GameObject> objects = new List<GameObject>();
        // The physics' part of a frame, before FixedUpdate: the example sends its trigger contacts here.
        public static Action physics;
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static int frame;
        internal static double time, fixedTime;

        internal class Routine { public IEnumerator routine; public float until; }

        // An empty scene at time 0.
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            physics = null;
            frame = 0;
            time = fixedTime = 0;
            frameTime = step;
            Input.axes.Clear();
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / frameTime); n > 0; n--) { Frame(); }
            Debug.Flush();
        }

        // Objects made during a frame join from the next: Awake and Start, then each fixed step's physics and FixedUpdate,
        // then Update, then coroutines.
        static void Frame()
        {
            frame++;
            time += frameTime;
            Debug.frameLines = new List<string>();
            List<MonoBehaviour> scripts = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            Routine[] waiting = routines.ToArray();
            // Awake comes here, on the first frame the object is active. Unity calls it as soon as
            // the component is added to an active object.
            foreach (MonoBehaviour s in scripts.Where(s => !s.awoken)) { s.awoken = true; Call(s, "Awake"); }
            foreach (MonoBehaviour s in scripts.Where(s => !s.started)) { s.started = true; Call(s, "Start"); }
            for (; fixedTime + step <= time; fixedTime += step)
            {
                physics?.Invoke();
                foreach (MonoBehaviour s in scripts.Where(s => s.gameObject.activeInHierarchy)) { Call(s, "FixedUpdate"); }
            }
            foreach (MonoBehaviour s in scripts.Where(s => s.gameObject.activeInHierarchy)) { Call(s, "Update"); }
            foreach (Routine r in waiting.Where(r => Time.time >= r.until && routines.Contains(r))) { Step(r); }
            Debug.EndFrame();
        }

        internal static void StartCoroutine(IEnumerator routine)
        {
            Routine r = new Routine { routine = routine };
            routines.Add(r);
            Step(r);
        }

        static void Step(Routine r)
        {
            bool more = false;
            try { more = r.routine.MoveNext(); }
            catch (Exception e) { Debug.Log(e.GetType().Name + ": " + e.Message + " (coroutine)"); }
            if (!more) { routines.Remove(r); }
            else { r.until = r.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0; }
        }

        // Calls a script's method by name if it has one; an exception is printed, and the frame goes on.
        internal static void Call(MonoBehaviour script, string name, params object[] args)
        {
            MethodInfo m = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { m?.Invoke(script, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + script.GetType().Name + "." + name + " on " + script.name + ")");
            }
        }
    }

    // The console: a frame that prints just what the frame before it printed is counted, not printed again.
    public static class Debug
    {
        internal static List<string> frameLines;
        static string lastFrame;
        static int repeats;

        public static void Log(object message)
        {
            if (frameLines != null) { frameLines.Add(message + ""); return; }
            Flush();
            lastFrame = null;
            Console.WriteLine(message);
        }

        internal static void EndFrame()
        {
            string text = string.Join("\n", frameLines);
            frameLines = null;
            if (text == lastFrame) { repeats++; return; }
            Flush();
            if (text != "") { Console.WriteLine(text); }
            lastFrame = text;
        }

        internal static void Flush()
        {
            if (repeats > 0 && lastFrame != "") { Console.WriteLine("  (the same for " + repeats + " more frames)"); }
            repeats = 0;
        }
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        /// <summary>
        /// Inside FixedUpdate, time and deltaTime keep the frame's values. Unity gives fixedTime
        /// and fixedDeltaTime there.
        /// </summary>
        public static float deltaTime => Engine.frameTime;
        public static float fixedDeltaTime => Engine.step;
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static int clickFrame = -1;
        public static Vector3 mousePosition { get; private set; }
        // A mouse axis is the mouse's move in a frame; its value is held as the move in one fixed step's time.
        public static float GetAxis(string axisName) => (axes.TryGetValue(axisName, out float value) ? value : 0) * (axisName.StartsWith("Mouse") ? Engine.frameTime / Engine.step : 1);
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetMouseButtonDown(int button) => button == 0 && clickFrame == Engine.frame;

        // The devices' side: an axis is held at a value; a click at a screen point counts in the next frame.
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void Click(Vector3 position) { mousePosition = position; clickFrame = Engine.frame + 1; }
    }
}
