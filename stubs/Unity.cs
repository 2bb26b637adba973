// Stand-in for the Unity engine (UnityEngine): objects, components, a frame loop with coroutines,
// key input and an IMGUI that draws each control as one line of text. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        /// <summary>Every object made so far: the scene the frame loop runs.</summary>
        public static readonly List<GameObject> All = new List<GameObject>();
        public bool activeSelf = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) { this.name = name; All.Add(this); }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            component.Send("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        public void StartCoroutine(IEnumerator routine) => Resume(routine);

        internal void Resume(IEnumerator routine)
        {
            coroutines.Remove(routine);
            if (routine.MoveNext()) coroutines.Add(routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    /// <summary>Game time and the frame loop that the example and the tests drive.</summary>
    public static class Time
    {
        public const float deltaTime = 0.125f;
        public static float time;

        /// <summary>Runs frames of deltaTime until the given seconds have passed.</summary>
        public static void Run(float seconds)
        {
            for (float end = time + seconds; time < end;)
            {
                time += deltaTime;
                var behaviours = GameObject.All.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
                foreach (var b in behaviours.Where(b => !b.started)) { b.started = true; b.Send("Start"); }
                foreach (var b in behaviours) b.Send("Update");
                foreach (var b in behaviours)
                    foreach (var routine in b.coroutines.ToList())
                        if (!(routine.Current is WaitForSeconds wait) || wait.until <= time) b.Resume(routine);
                GUI.Drawn.Clear();
                foreach (var b in behaviours) b.Send("OnGUI");
                GUI.clicked = null;
                Input.down.Clear();
            }
        }
    }

    public enum KeyCode
    {
        None = 0,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        /// <summary>Holds the key down during the next frame.</summary>
        public static void Press(KeyCode key) => down.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public struct Vector2 { public float x, y; }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class GUIContent
    {
        public string text;
        public Texture2D image;
        public GUIContent(string text, Texture2D image = null) { this.text = text; this.image = image; }
        public override string ToString() => image == null ? text : $"<{image.name}> {text}";
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        /// <summary>The lines of the last frame's controls.</summary>
        public static readonly List<string> Drawn = new List<string>();
        internal static string clicked;

        /// <summary>Clicks the control with this text during the next frame.</summary>
        public static void Click(string text) => clicked = text;

        internal static bool Draw(string line, string text)
        {
            Drawn.Add(line);
            return text == clicked;
        }

        public static Rect Window(int id, Rect rect, WindowFunction function, string title)
        {
            Draw($"== {title} ==", null);
            function(id);
            return rect;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text) => GUI.Draw(text, null);
        public static bool Button(string text) => GUI.Draw($"[ {text} ]", text);
        public static bool Toggle(bool value, string text) => Toggle(value, new GUIContent(text));
        public static bool Toggle(bool value, GUIContent content) =>
            GUI.Draw($"[{(value ? "x" : " ")}] {content}", content.text) ? !value : value;
        public static Vector2 BeginScrollView(Vector2 position) => position;
        public static void EndScrollView() { }
    }
}
