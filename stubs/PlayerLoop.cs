// Stand-in for the game engine's player loop: runs the game frame by frame, fed by commands typed
// on standard input in place of a touch screen, and prints the screen on `show`.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        const int framesPerSecond = 30;
        static Touch[] nextTouches = new Touch[0];

        // One frame: time, this frame's touches and keys, Start, Update, OnGUI, coroutines.
        public static void Frame()
        {
            if (Application.isQuitting) return;
            // Each frame adds a fixed timeScale / 30 s in this stub, unlike Unity, whose deltaTime
            // is the measured length of the last frame.
            Time.deltaTime = Time.timeScale / framesPerSecond;
            Time.time += Time.deltaTime;
            Input.touches = nextTouches;
            nextTouches = new Touch[0];
            for (int i = 0; i < Object.allComponents.Count; i++)
            {
                if (Object.allComponents[i] is MonoBehaviour m && !m.started && Runs(m))
                {
                    m.started = true;
                    m.SendMessage("Start");
                }
            }
            MonoBehaviour[] running = Object.allComponents.OfType<MonoBehaviour>().Where(m => m.started).ToArray();
            // Only Start, Update and OnGUI are sent here; Unity also calls FixedUpdate and
            // LateUpdate every frame.
            foreach (MonoBehaviour m in running) if (Runs(m)) m.SendMessage("Update");
            GUI.drawn = new System.Collections.Generic.List<string>();
            // OnGUI runs once per frame in this stub, while Unity calls it once for every GUI
            // event, at least a layout pass and a repaint pass.
            foreach (MonoBehaviour m in running) if (Runs(m)) m.SendMessage("OnGUI");
            GUI.lastPass = GUI.drawn;
            foreach (MonoBehaviour m in Object.allComponents.OfType<MonoBehaviour>().Where(m => m.coroutines.Count > 0).ToArray())
            {
                if (m.gameObject.activeInHierarchy) m.StepCoroutines();
            }
            Input.keysDown.Clear();
        }

        static bool Runs(MonoBehaviour m) { return m.enabled && m.gameObject.activeInHierarchy; }

        static void PacedFrame()
        {
            var watch = Stopwatch.StartNew();
            Frame();
            int left = 1000 / framesPerSecond - (int)watch.ElapsedMilliseconds;
            if (left > 0) Thread.Sleep(left);
        }

        // Reads commands until `quit` or the end of input, then quits the application.
        public static void Run()
        {
            Frame();
            string line;
            while (!Application.isQuitting && (line = Console.ReadLine()) != null)
            {
                Command(line);
            }
            Application.Quit();
        }

        // Does one command, then runs one frame so that the game reacts at once.
        public static void Command(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            try
            {
                switch (words[0])
                {
                    case "tap":
                        BoxCollider box = Collider(words[1]);
                        if (box == null) return;
                        Touches(box, TouchPhase.Began);
                        Frame();
                        Touches(box, TouchPhase.Ended);
                        break;
                    case "drag":
                        BoxCollider from = Collider(words[1]), to = Collider(words[2]);
                        if (from == null || to == null) return;
                        int frames = Mathf.RoundToInt(Number(words[3]) * framesPerSecond);
                        Touches(from, TouchPhase.Began);
                        Frame();
                        Touches(to, TouchPhase.Moved);
                        Frame();
                        for (int i = 0; i < frames; i++)
                        {
                            Touches(to, TouchPhase.Stationary);
                            PacedFrame();
                        }
                        Touches(to, TouchPhase.Ended);
                        break;
                    case "click":
                        int n = words.Length > 2 ? int.Parse(words[2]) : 0;
                        Button button = Hierarchy().Where(g => g.name == words[1]).Select(g => g.GetComponent<Button>())
                            .Where(b => b != null && b.enabled && Clickable(b)).ElementAtOrDefault(n);
                        if (button == null) { Console.WriteLine("no active, interactable button " + words[1] + " " + n); return; }
                        button.onClick.Invoke();
                        break;
                    case "slide":
                        Slider slider = Hierarchy().Where(g => g.name == words[1]).Select(g => g.GetComponent<Slider>()).FirstOrDefault(s => s != null);
                        if (slider == null) { Console.WriteLine("no active slider " + words[1]); return; }
                        slider.value = Number(words[2]);
                        break;
                    case "key":
                        Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                        break;
                    case "gui":
                        GUI.pressed = line.Trim().Substring(3).Trim();
                        Frame();
                        if (GUI.pressed != null) Console.WriteLine("no GUI button " + GUI.pressed);
                        GUI.pressed = null;
                        return;
                    case "wait":
                        int count = Mathf.RoundToInt(Number(words[1]) * framesPerSecond);
                        for (int i = 0; i < count; i++) PacedFrame();
                        break;
                    case "focus":
                        bool focus = words[1] == "on";
                        foreach (MonoBehaviour m in Object.allComponents.OfType<MonoBehaviour>().ToArray()) m.SendMessage("OnApplicationFocus", focus);
                        break;
                    case "show":
                        Show();
                        return;
                    case "quit":
                        Application.Quit();
                        return;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        return;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine("cannot read: " + line);
                return;
            }
            Frame();
        }

        static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

        static BoxCollider Collider(string name)
        {
            BoxCollider box = Hierarchy().Where(g => g.name == name).Select(g => g.GetComponent<BoxCollider>()).FirstOrDefault(b => b != null && b.enabled);
            if (box == null) Console.WriteLine("no active collider " + name);
            return box;
        }

        static void Touches(BoxCollider at, TouchPhase phase)
        {
            nextTouches = new[] { new Touch { fingerId = 0, position = at.transform.position, phase = phase } };
        }

        // A button is clickable when it and every canvas group above it are interactable.
        static bool Clickable(Button button)
        {
            if (!button.interactable) return false;
            for (Transform t = button.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }

        // Every active object, in hierarchy order.
        static System.Collections.Generic.IEnumerable<GameObject> Hierarchy()
        {
            return Object.allGameObjects.Where(g => g.transform.parent == null).SelectMany(g => Walk(g));
        }

        static System.Collections.Generic.IEnumerable<GameObject> Walk(GameObject go)
        {
            if (!go.activeSelf) yield break;
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject g in Walk(child.gameObject)) yield return g;
            }
        }

        static void Show()
        {
            foreach (GameObject go in Hierarchy())
            {
                string path = go.name;
                for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
                foreach (Component c in go.components)
                {
                    string what = Describe(c);
                    if (what != null) Console.WriteLine(path + ": " + what);
                }
            }
            foreach (string control in GUI.lastPass) Console.WriteLine("GUI " + control);
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case Text text:
                    if (text.text.Length == 0) return null;
                    string marks = (text.fontStyle == FontStyle.Bold || text.fontStyle == FontStyle.BoldAndItalic ? " [bold]" : "")
                        + (text.fontStyle == FontStyle.Italic || text.fontStyle == FontStyle.BoldAndItalic ? " [italic]" : "")
                        + (text.color.Equals(Color.red) ? " [red]" : "");
                    return "\"" + text.text.Replace("\n", "\\n") + "\"" + marks;
                case TextMesh mesh:
                    return "\"" + mesh.text + "\"";
                case Image image:
                    return Picture(image.sprite, image.fillAmount, image.color.a);
                case SpriteRenderer renderer:
                    return Picture(renderer.sprite, 1f, renderer.color.a);
                case Slider slider:
                    return "slider " + slider.value.ToString(CultureInfo.InvariantCulture);
                case Button button:
                    return Clickable(button) ? "button" : "button [locked]";
            }
            return null;
        }

        static string Picture(Sprite sprite, float fill, float alpha)
        {
            if (sprite == null) return null;
            return "<" + sprite.name + ">" + (fill < 1f ? " fill " + fill.ToString("0.00", CultureInfo.InvariantCulture) : "")
                + (alpha < 1f ? " alpha " + alpha.ToString("0.00", CultureInfo.InvariantCulture) : "");
        }

        // A fresh start of the player: no objects, time at zero, no input, no quit.
        public static void Reset()
        {
            Object.allGameObjects.Clear();
            Object.allComponents.Clear();
            Time.time = 0f;
            Time.timeScale = 1f;
            nextTouches = new Touch[0];
            Input.keysDown.Clear();
            GUI.pressed = null;
            GUI.lastPass.Clear();
            Application.Reset();
            Advertisements.Advertisement.Reset();
        }
    }
}
