// The host's commands (see README): each input command acts, then runs one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Unity player's part: registers the scenes, runs the player loop and turns the commands read
/// from standard input into clicks, touches, typing and keys.
/// </summary>
public class GameHost
{
    readonly TextWriter output;
    GameObject pressed;

    public GameHost(TextWriter output)
    {
        this.output = output;
    }

    public void Start(int scene)
    {
        PlayerLoop.Reset();
        Scenes.Register();
        SceneManager.Open(scene);
    }

    public void Quit() => PlayerLoop.Quit();

    /// <summary>Runs one command line; false once the program ends.</summary>
    public bool Execute(string line)
    {
        // The command is the first word and rest is everything after it, trimmed, so "wait  0.5 "
        // gives "wait" and "0.5"; a lone word gets an empty rest.
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        switch (command)
        {
            // A blank line does nothing and, unlike most commands, runs no frame.
            case "":
                break;
            case "wait":
                // Numbers are read with the invariant culture, so "0.5" takes a dot on any machine
                // locale.
                PlayerLoop.RunSeconds(Number(rest));
                break;
            case "frames":
                // The rest must be a whole number of frames.
                PlayerLoop.RunFrames(int.Parse(rest));
                break;
            case "click":
                Act(rest, Click);
                break;
            case "press":
                Act(rest, Press);
                break;
            case "touch":
                // Runs of spaces between X and Y are dropped, so "touch 10   20" gives two
                // numbers.
                string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Input.SetTouch(new Vector2(Number(xy[0]), Number(xy[1])));
                PlayerLoop.Frame();
                break;
            case "release":
                // Pointer up and OnPress(false) go only to the object the last press chose;
                // clearing it makes a second release only lift the touch.
                if (pressed != null)
                {
                    pressed.GetComponent<EventTrigger>()?.Fire(EventTriggerType.PointerUp, new PointerEventData());
                    pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                }
                pressed = null;
                Input.ReleaseTouch();
                PlayerLoop.Frame();
                break;
            case "type":
                // The path is the first word, so it cannot hold spaces; the text keeps its own:
                // "type Canvas/Name Bob Smith" types "Bob Smith".
                Act(First(rest), go => Type(go, Second(rest)));
                break;
            case "choose":
                Act(First(rest), go => Choose(go, int.Parse(Second(rest))));
                break;
            case "slide":
                Act(First(rest), go => Slide(go, Number(Second(rest))));
                break;
            case "gui":
                GUI.Click(rest);
                PlayerLoop.Frame();
                break;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(rest));
                PlayerLoop.Frame();
                break;
            case "focus":
                // Any argument but "off", none included, means focused; no frame is run here or
                // for pause.
                PlayerLoop.SendToAll("OnApplicationFocus", rest != "off");
                break;
            case "pause":
                PlayerLoop.SendToAll("OnApplicationPause", rest != "off");
                break;
            case "open":
                GameObject prefab = Resources.Load<GameObject>(rest);
                if (prefab == null) output.WriteLine("no prefab " + rest);
                else UnityEngine.Object.Instantiate(prefab).name = prefab.name;
                break;
            case "gizmos":
                Gizmos.DrawAll();
                foreach (var gizmo in Gizmos.Drawn)
                {
                    output.WriteLine("mesh " + gizmo.Value + ": " + string.Join(", ", gizmo.Key.vertices) + " triangles " + string.Join(",", gizmo.Key.triangles));
                }
                break;
            case "otherplayer":
                OtherPlayer(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                PlayerLoop.Frame();
                break;
            case "show":
                Show();
                break;
            case "prefs":
                // Values print with the invariant culture, so floats always show a dot.
                foreach (var pref in PlayerPrefs.All) output.WriteLine(pref.Key + " = " + Convert.ToString(pref.Value, CultureInfo.InvariantCulture));
                break;
            case "quit":
                // Quit returns at once and runs no frame.
                return false;
            default:
                output.WriteLine("unknown command: " + command);
                break;
        }
        // A quit that a script asked for during this command's frames ends the loop after this
        // line.
        return !PlayerLoop.QuitRequested;
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    static string First(string text) => text.Split(' ')[0];
    /// <summary>
    /// With no space the second part is empty, so "type Field" sets an empty text.
    /// </summary>
    static string Second(string text) => text.Contains(' ') ? text.Substring(text.IndexOf(' ') + 1) : string.Empty;

    /// <summary>NAME ROOM [PASSWORD] [KEY=VALUE ...]: another player makes or joins the room, with those parameters.</summary>
    void OtherPlayer(string[] args)
    {
        // ARGS[0] is the player name, ARGS[1] the room; the password is the first later word
        // without '='.
        string password = args.Skip(2).FirstOrDefault(a => !a.Contains('=')) ?? string.Empty;
        var other = MonobitEngine.MonobitNetwork.JoinAsOtherPlayer(args[1], password, args[0]);
        if (other == null) output.WriteLine("room " + args[1] + " refused " + args[0]);
        else foreach (string[] pair in args.Skip(2).Where(a => a.Contains('=')).Select(a => a.Split('=', 2))) other.customParameters[pair[0]] = pair[1];
    }

    void Act(string path, Func<GameObject, bool> action)
    {
        // GameObject.Find sees only active objects, hence the wording of the message below.
        GameObject go = GameObject.Find(path);
        try
        {
            if (go == null) output.WriteLine("no active object at " + path);
            else if (!action(go)) output.WriteLine("nothing to do at " + path);
        }
        catch (Exception e)
        {
            // As Unity's event system does, a script's exception in an input handler is logged.
            Debug.LogException(e);
        }
        // The frame runs even when no object was found or the action threw.
        PlayerLoop.Frame();
    }

    static bool Click(GameObject go)
    {
        bool handled = false;
        // Every matching component acts, so a Button and an EventTrigger on one object both fire.
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case Button button:
                    button.onClick.Invoke();
                    handled = true;
                    break;
                case Toggle toggle:
                    toggle.isOn = !toggle.isOn;
                    handled = true;
                    break;
                case EventTrigger trigger:
                    // Down, up, then click, in the order a real pointer sends them.
                    trigger.Fire(EventTriggerType.PointerDown, new PointerEventData());
                    trigger.Fire(EventTriggerType.PointerUp, new PointerEventData());
                    trigger.Fire(EventTriggerType.PointerClick, new PointerEventData());
                    handled = true;
                    break;
            }
        }
        // NGUI: the touched object gets the OnClick message.
        if (!handled) go.SendMessage("OnClick");
        // Click always reports handled, so "nothing to do" is never printed for it.
        return true;
    }

    bool Press(GameObject go)
    {
        // Kept for the release command, which sends the matching up.
        pressed = go;
        // The touch sits at the screen's centre, not over the object.
        Input.SetTouch(new Vector2(Screen.width / 2f, Screen.height / 2f));
        go.GetComponent<EventTrigger>()?.Fire(EventTriggerType.PointerDown, new PointerEventData());
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    static bool Type(GameObject go, string text)
    {
        InputField field = go.GetComponent<InputField>();
        // Otherwise the IMGUI text fields that the object's scripts draw take the text.
        if (field == null) return GUI.Type(go, text);
        field.text = text;
        // onEndEdit follows the new text, as when a user finishes editing.
        field.onEndEdit.Invoke(text);
        return true;
    }

    static bool Choose(GameObject go, int value)
    {
        Dropdown dropdown = go.GetComponent<Dropdown>();
        if (dropdown != null) dropdown.value = value;
        return dropdown != null;
    }

    static bool Slide(GameObject go, float value)
    {
        Slider slider = go.GetComponent<Slider>();
        if (slider != null) slider.value = value;
        UIScrollBar bar = go.GetComponent<UIScrollBar>();
        // A Slider and a UIScrollBar on one object both take the value; IMGUI is tried only when
        // neither exists.
        if (bar != null) bar.value = value;
        // Otherwise the IMGUI sliders that the object's scripts draw take the value.
        return slider != null || bar != null || GUI.Slide(go, value);
    }

    void Show()
    {
        Scene scene = SceneManager.GetActiveScene();
        output.WriteLine("scene " + scene.buildIndex + " " + scene.name);
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            // Without includeInactive this skips inactive objects and everything under an inactive
            // root.
            foreach (Transform t in root.GetComponentsInChildren<Transform>())
            {
                foreach (string text in VisibleTexts(t.gameObject)) Print(PathOf(t), text);
            }
        }
        foreach (var label in GUI.Shown) Print(PathOf(label.Key.transform) + " (IMGUI)", label.Value);
    }

    /// <summary>
    /// Later lines of a multi-line text are indented four spaces so they stay under their path.
    /// </summary>
    void Print(string path, string text) => output.WriteLine(path + ": " + text.Replace("\n", "\n    "));

    static IEnumerable<string> VisibleTexts(GameObject go)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            // Disabled components are skipped; TextMesh is not a Behaviour, so it shows whenever
            // its object is active.
            if (c is Behaviour b && !b.enabled) continue;
            if (c is Text text) yield return text.text;
            if (c is InputField field) yield return field.text;
            if (c is UILabel label) yield return label.text;
            if (c is TextMesh mesh) yield return mesh.text;
        }
    }

    /// <summary>
    /// Gives "Root/Child/Leaf", the same form that GameObject.Find takes.
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
}
