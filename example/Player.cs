// The host's part: a console player that runs the stand-in engine on Assets/, loads the Login scene, runs
// frames in real time and takes typed commands from standard input (see README). At the end of the input,
// or when the application quits, the player stops.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Lines from standard input. The reader thread started in Main adds them and the main loop
    /// takes them. CompleteAdding at the end of the input is what lets the loop see IsCompleted and
    /// stop.
    /// </summary>
    static readonly BlockingCollection<string> input = new BlockingCollection<string>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Clock reading in seconds at the last Frame. It starts at 0, so the first Frame steps by all
    /// the time since the clock started.
    /// </summary>
    static float lastFrame;

    public static void Main(string[] args)
    {
        // The first argument, if any, replaces the Assets folder beside the program.
        Engine.AssetsPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Assets");
        // Console.ReadLine blocks, so it runs on its own background thread. Frames keep running
        // while nothing is typed, and the thread does not keep the process alive after Main
        // returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                input.Add(line);
            }
            input.CompleteAdding();
        }) { IsBackground = true }.Start();
        SceneManager.LoadScene("Login");
        // The scene loads at the end of the first frame and its Start runs in the second.
        Frame();
        Frame();
        // Half a second of real-time frames lets the loaded scene run before the first command is
        // taken.
        Wait(0.5f);
        while (!Application.HasQuit)
        {
            // This waits up to 30 ms for a line, and with none it runs one frame, so an idle
            // player steps about every 30 ms.
            if (!input.TryTake(out string line, 30))
            {
                // IsCompleted is true only once CompleteAdding was called and every queued line
                // was taken, so lines read before the end of the input still run.
                if (input.IsCompleted)
                {
                    break;
                }
                Frame();
                continue;
            }
            Console.WriteLine("> " + line);
            // The ArgumentException catch covers Find's "no object" and, as a subclass,
            // ArgumentOutOfRangeException from a missing word or a bad Substring. These print
            // their message and the loop goes on; other exceptions are not caught here.
            try
            {
                Run(line.Trim());
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
            // A frame after each command lets handlers' effects land before the next line.
            Frame();
        }
        Console.WriteLine("[player] stopped");
    }

    /// <summary>Runs frames until the real time caught up.</summary>
    public static void Frame()
    {
        float now = (float)clock.Elapsed.TotalSeconds;
        // Step gets the real seconds since the previous Frame, but at least 1 ms. For calls at
        // 2.0000 s and 2.0004 s, the second step is 0.001, not 0.0004.
        Engine.Step(Math.Max(now - lastFrame, 0.001f));
        lastFrame = now;
    }

    public static void Wait(float seconds)
    {
        // Frames run about every 15 ms until the clock passes the end, and the wait returns early
        // if the application quits. A wait of 0 or less runs no frame.
        float end = (float)clock.Elapsed.TotalSeconds + seconds;
        while (clock.Elapsed.TotalSeconds < end && !Application.HasQuit)
        {
            Thread.Sleep(15);
            Frame();
        }
    }

    public static void Run(string line)
    {
        // Words are split on single spaces, so a double space yields an empty word. rest is
        // everything after the first word, trimmed. An empty line gives words[0] == "" and does
        // nothing.
        List<string> words = line.Split(' ').ToList();
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "":
                break;
            case "wait":
                Wait(Number(words[1]));
                break;
            case "click":
                Click(Find(rest));
                break;
            case "type":
                // The value is the text after the last space, so the path may hold spaces but the
                // value can't. For example, "type Canvas/Name Field bob" sets the field at
                // Canvas/Name Field to "bob". With no space, cut is -1 and Substring throws
                // ArgumentOutOfRangeException.
                int cut = rest.LastIndexOf(' ');
                GameObject field = Find(rest.Substring(0, cut));
                field.GetComponent<InputField>().text = rest.Substring(cut + 1);
                break;
            case "choose":
                int space = rest.LastIndexOf(' ');
                GameObject dropdown = Find(rest.Substring(0, space));
                Click(dropdown);
                // The first click opens the dropdown, and option n is then child n+1 of the list's
                // Content. For example, "choose Canvas/Shelf/BookDropdown 0" clicks Content's
                // child 1.
                Click(dropdown.transform.Find("Dropdown List/Viewport/Content").GetChild(int.Parse(rest.Substring(space + 1)) + 1).gameObject);
                break;
            case "enter":
                Send<IPointerEnterHandler>(Find(rest), (h, d) => h.OnPointerEnter(d));
                break;
            case "exit":
                Send<IPointerExitHandler>(Find(rest), (h, d) => h.OnPointerExit(d));
                break;
            case "drag":
                // The path is every word but the first and the last two, which are dx and dy. For
                // example, "drag Canvas/Map 30 -10" drags Canvas/Map by (30, -10).
                Drag(Find(string.Join(" ", words.Skip(1).Take(words.Count - 3))), Number(words[words.Count - 2]), Number(words[words.Count - 1]));
                break;
            case "scroll":
                // The wheel value holds for one frame only, then returns to 0.
                Input.MouseScrollWheel = Number(words[1]);
                Frame();
                Input.MouseScrollWheel = 0;
                break;
            case "pinch":
                Pinch(Number(words[1]), Number(words[2]));
                break;
            case "show":
                // A bare "show" prints every root.
                Show(rest == "" ? null : Find(rest));
                break;
            case "student":
                Student(words);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>An object by its path from a root, inactive ones included; a part #n is the n-th child (0-based).</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        // Several roots may share a name. Each is tried in turn, and the first one on which the
        // whole path resolves wins.
        foreach (GameObject root in Engine.Roots.Where(r => r.name == parts[0]))
        {
            Transform t = root.transform;
            foreach (string part in parts.Skip(1))
            {
                // Once a step fails, t stays null for the remaining parts. "#n" goes through
                // GetChild; other parts go through Transform.Find by child name.
                t = t == null ? null : part.StartsWith("#") ? t.GetChild(int.Parse(part.Substring(1))) : t.Find(part);
            }
            if (t != null)
            {
                return t.gameObject;
            }
        }
        throw new ArgumentException("no object " + path);
    }

    /// <summary>Sends a pointer event to the nearest object up the hierarchy that handles it, as Unity's event system does.</summary>
    static void Send<T>(GameObject target, Action<T, PointerEventData> handler, PointerEventData data = null) where T : IEventSystemHandler
    {
        // Without given data, the event's position is the target's world position.
        data = data ?? new PointerEventData { position = target.transform.position };
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            // Execute returns true when the object had a handler of T. The walk stops there, so
            // only the nearest handler gets the event.
            if (ExecuteEvents.Execute(t.gameObject, data, handler))
            {
                return;
            }
        }
    }

    static void Click(GameObject target)
    {
        // An inactive target gets no event at all; only the message is printed.
        if (!target.activeInHierarchy)
        {
            Console.WriteLine("not active: " + target.name);
            return;
        }
        // Down, up and click go in that order with no frame between them.
        Send<IPointerDownHandler>(target, (h, d) => h.OnPointerDown(d));
        Send<IPointerUpHandler>(target, (h, d) => h.OnPointerUp(d));
        Send<IPointerClickHandler>(target, (h, d) => h.OnPointerClick(d));
    }

    static void Drag(GameObject target, float dx, float dy)
    {
        // One PointerEventData is shared by every event of the drag. Over 5 frames, each step adds
        // a fifth of (dx, dy): with dx 50, x goes start+10, +20, … +50.
        Vector2 start = target.transform.position;
        var data = new PointerEventData { position = start };
        Send<IPointerDownHandler>(target, (h, d) => h.OnPointerDown(d), data);
        for (int i = 1; i <= 5; i++)
        {
            data.position = start + new Vector2(dx, dy) * (i / 5f);
            Send<IDragHandler>(target, (h, d) => h.OnDrag(d), data);
            Frame();
        }
        Send<IEndDragHandler>(target, (h, d) => h.OnEndDrag(d), data);
        Send<IPointerUpHandler>(target, (h, d) => h.OnPointerUp(d), data);
    }

    static void Pinch(float from, float to)
    {
        // Six frames of two touches on the x axis, mirrored around 0, with their distance going
        // linearly from "from" to "to". For "pinch 100 200", distances run 100, 120, … 200 and the
        // touches sit at ±50 … ±100. Frame 0 is Began and the rest are Moved.
        for (int i = 0; i <= 5; i++)
        {
            float half = (from + (to - from) * i / 5f) / 2;
            Input.touches = new[]
            {
                new Touch { position = new Vector2(-half, 0), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved },
                new Touch { position = new Vector2(half, 0), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved }
            };
            Frame();
        }
        // An empty touch array for one more frame ends the pinch.
        Input.touches = new Touch[0];
        Frame();
    }

    static void Student(List<string> words)
    {
        // The form is "student account name action …". words[2] is read only by join, but a word
        // must stand there so the action is words[3]. join makes or reuses a client; the other
        // actions need one that exists.
        string account = words[1];
        StudentClient client = PhotonStudents.Find(account);
        if (words[3] == "join")
        {
            PhotonStudents.Join(account, words[2]);
            return;
        }
        if (client == null)
        {
            Console.WriteLine("no student " + account);
            return;
        }
        switch (words[3])
        {
            case "leave":
                client.Leave();
                break;
            case "rpc":
                // Arguments after the method name are passed on as strings.
                client.Rpc(words[4], words.Skip(5).Cast<object>().ToArray());
                break;
        }
    }

    /// <summary>Prints the active objects (under one) with their texts and states.</summary>
    static void Show(GameObject under)
    {
        foreach (GameObject root in under == null ? Engine.Roots.ToList() : new List<GameObject> { under })
        {
            // The prefix is the path of the root's parent, so "show" on a nested object still
            // prints full paths.
            Print(root.transform, PathOf(root.transform.parent));
        }
    }

    /// <summary>
    /// Each name is followed by "/". For example, Canvas then Shelf gives "Canvas/Shelf/", and null
    /// gives "".
    /// </summary>
    static string PathOf(Transform t) => t == null ? "" : PathOf(t.parent) + t.name + "/";

    static void Print(Transform t, string prefix)
    {
        // An inactive object is skipped along with its whole subtree.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        var states = new List<string>();
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            switch (c)
            {
                case Text text:
                    Color color = text.color;
                    // Color is printed only when r+g+b isn't 3 (white), as hex; alpha is ignored.
                    // For example, (1, 0.5, 0) gives #FF8000, since 127.5 rounds to even 128.
                    states.Add("\"" + text.text + "\"" + (color.r + color.g + color.b == 3 ? "" : " color #" + string.Concat(new[] { color.r, color.g, color.b }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")))));
                    break;
                case InputField field:
                    states.Add("input \"" + field.text + "\"" + (field.interactable ? "" : " locked"));
                    break;
                case Toggle toggle:
                    states.Add((toggle.isOn ? "[x]" : "[ ]") + (toggle.interactable ? "" : " disabled"));
                    break;
                case Button button:
                    states.Add("button" + (button.interactable ? "" : " disabled"));
                    break;
                case Dropdown dropdown:
                    states.Add("dropdown " + dropdown.value + " of [" + string.Join(", ", dropdown.options.Select(o => o.text)) + "]");
                    break;
                case Slider slider:
                    states.Add("slider " + slider.value.ToString("0.00"));
                    break;
                // A plain enabled, fully filled image without a sprite adds nothing.
                case Image image when image.sprite != null || image.fillAmount < 1 || !image.enabled:
                    states.Add("image " + (image.sprite == null ? "" : image.sprite.name) + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00") : "") + (image.enabled ? "" : " hidden"));
                    break;
                case RawImage raw when raw.texture != null:
                    states.Add("picture " + raw.texture.width + "x" + raw.texture.height);
                    break;
            }
        }
        // Position and scale print only when not the default, and scale shows x only.
        if (t.localPosition != Vector3.zero)
        {
            states.Add("at (" + t.localPosition.x.ToString("0.#") + ", " + t.localPosition.y.ToString("0.#") + ")");
        }
        if (t.localScale != Vector3.one)
        {
            states.Add("scale " + t.localScale.x.ToString("0.##"));
        }
        Console.WriteLine(prefix + t.name + (states.Count > 0 ? "  " + string.Join("  ", states) : ""));
        // Children are printed depth first, each prefixed with its parent's path.
        foreach (Transform child in t)
        {
            Print(child, prefix + t.name + "/");
        }
    }
}
