/*
 * Runs a game session from text commands. It registers the scenes and starts the host at the named
 * scene or scene 0. A background thread reads standard input into a queue, and the frame loop
 * takes at most one command a frame unless a wait is pending, then steps the host by the real
 * elapsed time and sleeps to about sixty frames a second. Run splits a command and dispatches it
 * to helpers. These find controls among the scene objects by name, active state and their
 * CanvasGroup ancestors, so only shown, interactable controls can be used.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: `dotnet run --project example -- [SCENE]` starts at scene 0 or the named
/// scene, runs frames in real time and applies one command a line from standard input on the frame
/// loop. It ends when the application has quit, or a second after the input ends.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed for an unknown command word, and after a command fails with a format, argument or
    /// index error.
    /// </summary>
    const string Usage = "commands: key|hold|release KEY, type TEXT, click NAME, toggle NAME on|off, pick TEXT, "
        + "tile COL ROW, hover COL ROW, minimap COL ROW, mouse X Y, scroll N, wait SECONDS, show, quit";

    /// <summary>
    /// The reader thread fills this queue and the frame loop drains it; it is a concurrent queue
    /// because two threads use it.
    /// </summary>
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
    /// <summary>
    /// Volatile so that the frame loop sees the reader's write. It is set only after the last line
    /// is queued, so the loop also checks that the queue is empty.
    /// </summary>
    static volatile bool endOfInput;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// A clock time in seconds; until it passes, no further command is taken, though frames keep
    /// running.
    /// </summary>
    static double waitUntil;
    /// <summary>
    /// The tile that last got OnMouseEnter, so that moving to another tile first sends OnMouseExit
    /// here.
    /// </summary>
    static GameObject hovered;

    public static void Main(string[] args)
    {
        Scenes.Register();
        EngineHost.Start(args.Length > 0 ? args[0] : null);
        // Starts the mouse at the screen's centre; integer division, so a width of 1023 gives 511.
        EngineHost.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        // A background thread, so a ReadLine still blocked when the loop ends does not keep the
        // process alive.
        new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Enqueue(line);
            endOfInput = true;
        }) { IsBackground = true }.Start();

        // end stays at MaxValue until input is used up and no wait is pending; it then becomes one
        // second later, so the last command's effects still get frames.
        double last = 0, end = double.MaxValue;
        while (!EngineHost.HasQuit && last < end)
        {
            double now = clock.Elapsed.TotalSeconds;
            // One command a frame, so each command sees the frames its predecessor caused; a
            // pending wait holds back both dequeuing and the end check.
            if (now >= waitUntil && commands.TryDequeue(out string line))
                Run(line.Trim());
            else if (now >= waitUntil && endOfInput && commands.IsEmpty && end == double.MaxValue)
                end = now + 1;
            // last starts at 0, so the first frame's delta is the time since the clock started.
            EngineHost.Step((float)(now - last));
            last = now;
            // Sleeps the rest of a 1/60-second frame measured from now. If the frame took 5 ms, it
            // sleeps (int)(16.67 - 5) = 11 ms. Max keeps a slow frame from giving a negative
            // sleep.
            Thread.Sleep(Math.Max(0, (int)((now + 1 / 60.0 - clock.Elapsed.TotalSeconds) * 1000)));
        }
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // rest is everything after the first space, with inner spaces kept for names and text. For
        // "click  Start Game", the first space is at 5, Substring gives " Start Game", and Trim
        // leaves "Start Game".
        string rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
        try
        {
            // A blank line has no words and does nothing.
            switch (words.Length == 0 ? "" : words[0])
            {
                case "": break;
                case "key": EngineHost.Press(Key(rest)); break;
                case "hold": EngineHost.Hold(Key(rest)); break;
                case "release": EngineHost.Release(Key(rest)); break;
                case "type": Type(rest); break;
                case "click": Click(rest); break;
                // The name is everything before the last space, and only the word "on" turns the
                // toggle on. With no space in rest, Substring(0, -1) throws
                // ArgumentOutOfRangeException, which the argument handler below reports with the
                // usage.
                case "toggle": Toggle(rest.Substring(0, rest.LastIndexOf(' ')), words[words.Length - 1] == "on"); break;
                case "pick": Pick(rest); break;
                // The hover moves first, so the tile gets OnMouseEnter before OnMouseDown, as a
                // real pointer would.
                case "tile": Hover(Tile(words)).SendMessage("OnMouseDown"); break;
                case "hover": Hover(Tile(words)); break;
                case "minimap": Minimap(words); break;
                // Missing coordinates index past words and throw IndexOutOfRangeException, which
                // prints the usage.
                case "mouse": EngineHost.MousePosition = new Vector3(Number(words[1]), Number(words[2]), 0); break;
                case "scroll": EngineHost.Scroll(Number(rest)); break;
                // Relative to now: zero or a negative number lets the next command run on the next
                // frame.
                case "wait": waitUntil = clock.Elapsed.TotalSeconds + Number(rest); break;
                case "show": Console.Write(ScreenText()); break;
                case "quit": EngineHost.RequestQuit(); break;
                default: Console.WriteLine(Usage); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine(e.Message);
            Console.WriteLine(Usage);
        }
        catch (Exception e)
        {
            // As the engine does with a script's exception: logged, and the game goes on.
            UnityEngine.Debug.LogError(e);
        }
    }

    /// <summary>
    /// Case-insensitive, so "space" and "Space" parse alike; an unknown name throws
    /// ArgumentException.
    /// </summary>
    static KeyCode Key(string name) { return Enum.Parse<KeyCode>(name, true); }

    /// <summary>
    /// Invariant culture, so "0.5" parses on any machine and "0,5" throws FormatException.
    /// </summary>
    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Appends the text directly rather than sending keys. The field must be the event system's
    /// selected object.
    /// </summary>
    static void Type(string text)
    {
        GameObject focused = EventSystem.current.currentSelectedGameObject;
        InputField field = focused == null ? null : focused.GetComponent<InputField>();
        if (field == null)
            Console.WriteLine("no input field has focus");
        else
            field.text += text;
    }

    /// <summary>
    /// The active, interactable Button of that name (the last drawn when several match); an input
    /// field of that name takes the focus instead.
    /// </summary>
    static void Click(string name)
    {
        // Both lookups run first, so a Button wins over an input field of the same name.
        Button button = Usable<Button>(name);
        InputField field = Usable<InputField>(name);
        if (button != null)
            button.onClick.Invoke();
        else if (field != null)
            field.ActivateInputField();
        else
            Console.WriteLine("no button " + name);
    }

    static void Toggle(string name, bool isOn)
    {
        Toggle toggle = Usable<Toggle>(name);
        if (toggle == null)
            Console.WriteLine("no toggle " + name);
        else
            toggle.isOn = isOn;
    }

    /// <summary>
    /// Turns on the Toggle of the list item whose Text shows the text (off first, so that an item
    /// picked before is picked again).
    /// </summary>
    static void Pick(string text)
    {
        // Exact text match among visible objects in scene order, keeping the last. The Toggle is
        // sought under the label's parent, where List in Scenes puts it beside the item's Text.
        Text label = EngineHost.SceneObjects.Where(Visible).Select(go => go.GetComponent<Text>())
            .LastOrDefault(t => t != null && t.text == text);
        Toggle toggle = label == null ? null : label.transform.parent.GetComponentInChildren<Toggle>();
        if (toggle == null)
        {
            Console.WriteLine("no list item " + text);
            return;
        }
        toggle.isOn = false;
        toggle.isOn = true;
    }

    static GameObject Tile(string[] words)
    {
        // Non-numeric coordinates throw FormatException. The first tile matching both column and
        // row is used, whether or not it is visible.
        int column = int.Parse(words[1]), row = int.Parse(words[2]);
        TileView tile = EngineHost.SceneObjects.Select(go => go.GetComponent<TileView>())
            .FirstOrDefault(t => t != null && t.column == column && t.row == row);
        // An ArgumentException, so the message and usage are printed rather than logged.
        if (tile == null)
            throw new ArgumentException("no board tile at " + column + " " + row);
        return tile.gameObject;
    }

    static GameObject Hover(GameObject tile)
    {
        // Hovering the same tile again sends nothing, so repeated tile commands do not re-enter
        // it.
        if (hovered != tile)
        {
            if (hovered != null)
                hovered.SendMessage("OnMouseExit");
            tile.SendMessage("OnMouseEnter");
            hovered = tile;
        }
        return tile;
    }

    static void Minimap(string[] words)
    {
        var minimap = UnityEngine.Object.FindObjectOfType<Minimap>();
        if (minimap == null || minimap.Game == null)
            throw new ArgumentException("no minimap");
        // The minimap's children run in row-major order. With a board Size of 10, "minimap 3 2"
        // gives 2 * 10 + 3 = 23.
        int index = int.Parse(words[2]) * minimap.Game.Board.Size + int.Parse(words[1]);
        // Calls the tile's trigger directly with bare event data, so no pointer position comes
        // with it.
        minimap.transform.GetChild(index).GetComponent<EventTrigger>().OnPointerDown(new BaseEventData(EventSystem.current));
    }

    /// <summary>
    /// The screen: the scene's name, then every visible button, toggle, input field and text (a
    /// button's or toggle's own label is shown with it), one a line.
    /// </summary>
    public static string ScreenText()
    {
        var screen = new System.Text.StringBuilder();
        screen.AppendLine("scene: " + EngineHost.ActiveSceneName);
        // Each visible object gives at most one line, checked as button, toggle, input and text in
        // that order.
        foreach (GameObject go in EngineHost.SceneObjects.Where(Visible))
        {
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            var field = go.GetComponent<InputField>();
            var text = go.GetComponent<Text>();
            Transform parent = go.transform.parent;
            if (button != null)
                screen.AppendLine("button " + go.name + Label(go) + (button.interactable && !Blocked(go) ? "" : " (disabled)"));
            else if (toggle != null)
                screen.AppendLine("toggle " + go.name + Label(go) + ": " + (toggle.isOn ? "on" : "off"));
            else if (field != null)
                screen.AppendLine("input " + go.name + ": " + field.text);
            else if (text != null && text.text != "" && !(parent != null && (parent.GetComponent<Button>() != null || parent.GetComponent<Toggle>() != null)))
                screen.AppendLine("text: " + text.text.Replace("\n", "\\n"));
        }
        return screen.ToString();
    }

    /// <summary>
    /// A button's or toggle's label, in parentheses when it differs from the object's name.
    /// </summary>
    static string Label(GameObject go)
    {
        // GetComponentInChildren includes the object itself. A button named Cancel whose Text
        // reads "Cancelar" gives " (Cancelar)".
        Text label = go.GetComponentInChildren<Text>();
        return label == null || label.text == go.name ? "" : " (" + label.text + ")";
    }

    static T Usable<T>(string name) where T : Selectable
    {
        // The control must be active, have no non-interactable CanvasGroup above it, and be
        // interactable itself; alpha is not checked here. When several match, the last in scene
        // order wins.
        return EngineHost.SceneObjects.Where(go => go.name == name && go.activeInHierarchy && !Blocked(go))
            .Select(go => go.GetComponent<T>()).LastOrDefault(c => c != null && c.interactable);
    }

    /// <summary>
    /// The object counts as hidden when it or any ancestor has a CanvasGroup with alpha 0 or less.
    /// </summary>
    static bool Visible(GameObject go) { return go.activeInHierarchy && !Under(go, g => g.alpha <= 0); }

    static bool Blocked(GameObject go) { return Under(go, g => !g.interactable); }

    /// <summary>
    /// Walks from the object itself up to the root and returns true at the first CanvasGroup that
    /// passes the test.
    /// </summary>
    static bool Under(GameObject go, Func<CanvasGroup, bool> test)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && test(group))
                return true;
        }
        return false;
    }
}
