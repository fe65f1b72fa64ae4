// The host's part: the commands that stand for the player's keys and touches, the UI's buttons, the
// device, and a text print of the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns text commands into the input the engine reads and moves the game on by whole frames. Start
/// registers the scene builders, starts the "game" scene and runs one frame, so Start methods have
/// run before the first command. Run splits a line on spaces and acts on its first word. Keys and
/// touches go into the Input sets, a click calls a component's method by reflection, and a gui
/// command names the OnGUI button pressed. Most commands then run Frames. Show prints what is on
/// screen and counts objects by name prefix or by component.
/// </summary>
public static class Host
{
    public static void Start()
    {
        Scenes.Register();
        Engine.Begin("game");
        Engine.Frame();
    }

    public static void Run(string line)
    {
        // Runs of spaces collapse, so a line of only spaces gives no words and does nothing. After
        // the first word, rest holds the other words joined by single spaces.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string rest = string.Join(" ", w.Skip(1));
        switch (w[0])
        {
            case "wait":
                Frames(w[1]);
                break;
            case "hold":
            case "press":
                // The key is in down only for the first frame, since Frames clears down after each
                // frame, while held keeps it for the whole span. For example, "hold d 0.5" keeps D
                // held for 30 frames, and "press d" gives one frame.
                KeyCode key = Enum.Parse<KeyCode>(w[1], true);
                Input.held.Add(key);
                Input.down.Add(key);
                Frames(w[0] == "press" ? "0" : w[2]);
                Input.held.Remove(key);
                break;
            case "touch":
                // Every word but the last is an x position, each one a touch at half the screen
                // height, and the last word is the seconds: "touch 100 700 1" holds two touches
                // for 60 frames.
                foreach (string x in w.Skip(1).SkipLast(1))
                {
                    Input.touches.Add(new Touch { position = new Vector2(Number(x), Screen.height / 2) });
                }
                Frames(w.Last());
                Input.touches.Clear();
                break;
            case "click":
                // The words after the target form one argument, so "click A.B x y" passes "x y";
                // with no third word, a method with no parameters is looked up.
                Click(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
                Frames("0");
                break;
            case "gui":
                GUI.pressed = rest;
                Frames("0");
                break;
            case "orient":
                Input.deviceOrientation = Enum.Parse<DeviceOrientation>(rest, true);
                break;
            case "focus":
                Engine.Broadcast("OnApplicationFocus", bool.Parse(rest));
                break;
            case "activate":
                Engine.objects.Find(go => go.name == rest).SetActive(true);
                break;
            case "scene":
                SceneManager.LoadScene(rest);
                Frames("0");
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // S seconds of frames at 60 a second; at least one
    static void Frames(string seconds)
    {
        // Number parses with the invariant culture, so "0.5" means half a second in any locale and
        // gives 30 frames, while "0" or "0.005" rounds to 0 and becomes 1.
        int n = Math.Max(1, (int)Math.Round(Number(seconds) * 60));
        for (int i = 0; i < n; i++)
        {
            Engine.Frame();
            Input.down.Clear();
        }
    }

    // what a UI button's OnClick does
    static void Click(string target, string arg)
    {
        string[] parts = target.Split('.');
        // The target is "Component.Method": the first active object with that component is used.
        // On it, the first public method with that name and with zero or one parameter is called,
        // chosen by whether an argument was given. The argument text is converted to the
        // parameter's type, so "2" becomes an int.
        GameObject owner = Engine.objects.Find(go => go.activeInHierarchy && go.GetComponent(parts[0]) != null);
        if (owner == null)
        {
            Console.WriteLine("no active " + parts[0]);
            return;
        }
        Component c = owner.GetComponent(parts[0]);
        MethodInfo method = c.GetType().GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
        object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        method.Invoke(c, args);
    }

    public static void Show()
    {
        Console.WriteLine("--- screen, time scale " + Time.timeScale + " ---");
        int cops = 0, swat = 0, tiles = 0, props = 0, debris = 0, skidmarks = 0;
        foreach (GameObject go in Engine.objects.Where(go => go.activeInHierarchy))
        {
            Text text = go.GetComponent<Text>();
            if (text && text.enabled) Console.WriteLine("text " + go.name + ": \"" + text.text.Replace("\n", " / ") + "\" size " + text.fontSize + " " + text.color);
            Image image = go.GetComponent<Image>();
            if (image && image.enabled) Console.WriteLine("image " + go.name + ": " + image.color);
            if (go.transform.parent && go.transform.parent.gameObject.name == "Canvas") Console.WriteLine("panel " + go.name);
            Camera cam = go.GetComponent<Camera>();
            if (cam) Console.WriteLine("camera at " + cam.transform.position + ", size " + cam.orthographicSize.ToString("F1", CultureInfo.InvariantCulture));
            if (go.tag == "Player") Console.WriteLine("player at " + go.transform.position);
            cops += go.name.StartsWith("ENEMY_") ? 1 : 0;
            swat += go.name.StartsWith("SWAT_") ? 1 : 0;
            tiles += go.GetComponent<StagePopulate>() ? 1 : 0;
            RemoveAnim remove = go.GetComponent<RemoveAnim>();
            props += remove && !remove.destroy ? 1 : 0;
            debris += remove && remove.destroy ? 1 : 0;
            skidmarks += go.GetComponent<ObjectDestroyer>() ? 1 : 0;
        }
        foreach (string drawn in GUI.drawn) Console.WriteLine("gui " + drawn);
        Console.WriteLine("cops " + cops + ", swat " + swat + ", tiles " + tiles + ", props " + props + ", debris " + debris + ", skidmarks " + skidmarks);
        if (SoundManager.Instance) Console.WriteLine("music " + SoundManager.Instance.musicSource.clip?.name + (SoundManager.Instance.musicSource.isPlaying ? " playing" : " not playing"));
    }
}
