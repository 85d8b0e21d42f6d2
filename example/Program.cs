// The start: does the engine's part (the scene and the frame loop) and takes typed commands, one
// a line, until the end of input. See README.md for the commands and options.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Options are read in pairs, and the loop stops once no value follows a flag, so a
        // trailing lone option is ignored rather than rejected: for {"--screen", "720x1280",
        // "--prefs"} the screen pair is applied, then i = 2 fails 3 < 3 and the loop ends.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--screen":
                    // "720x1280" splits into {720, 1280}. A value without an x leaves one element,
                    // so size[1] throws. A part that is not a number throws in int.Parse. Neither
                    // is caught here, so a bad option stops the program before the scene exists.
                    var size = args[i + 1].Split('x').Select(int.Parse).ToArray();
                    Screen.SetResolution(size[0], size[1], true);
                    break;
                case "--prefs":
                    PlayerPrefs.path = args[i + 1];
                    break;
                case "--server":
                    ServerData.serverUrl = args[i + 1].TrimEnd('/') + "/";
                    break;
                default:
                    throw new ArgumentException("unknown option " + args[i]);
            }
        }
        // The scene is built only after every option is applied, so whatever it reads from Screen,
        // PlayerPrefs or ServerData.serverUrl while it is built already holds the chosen values.
        Scene.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Commands.Run(line);
            }
            catch (Exception e)
            {
                // A failing command prints one line starting with "!" and the loop reads the next
                // line. The inner exception is preferred because the reflected calls in
                // Commands.Call arrive wrapped in TargetInvocationException, whose own message
                // says nothing about the cause.
                Console.WriteLine("! " + (e.InnerException ?? e).Message);
            }
        }
    }
}

public static class Commands
{
    public static void Run(string line)
    {
        // A line splits into at most two parts, the command word and the rest, so "type Ann Lee"
        // keeps "Ann Lee" whole. A blank or all-space line gives no words.
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // Lines starting with # count as comments and do nothing.
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        var rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // The invariant culture makes "0.5" parse the same on any machine locale.
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "key":
                // Key names ignore case, so "space" and "Space" both give the same KeyCode.
                Engine.PressKey(Enum.Parse<KeyCode>(rest, true));
                break;
            case "touch":
                Engine.Touch();
                break;
            case "type":
                Find<CanvasNameCon>().inputName.text = rest;
                break;
            case "focus":
                Engine.Focus(true);
                break;
            case "click":
                // As the engine's Button: one that is not interactable does nothing.
                var button = Engine.Objects.First(g => g.activeInHierarchy && g.name == rest).GetComponent<Button>();
                if (button.interactable)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    Console.WriteLine(rest + " is disabled");
                }
                break;
            case "screen":
                Console.Write(Screen());
                break;
            default:
                Call(words[0], rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                break;
        }
    }

    /// <summary>
    /// This returns the first T in Engine.Objects order, including inactive objects, and throws
    /// when no object carries a T.
    /// </summary>
    public static T Find<T>() where T : Component => Engine.Objects.Select(g => g.GetComponent<T>()).First(c => c != null);

    // Type.Method args: what a button, toggle or animation event of the scene does.
    static void Call(string command, string[] args)
    {
        // "GameController.OnClickRename" splits into the type name and the method name. A command
        // with no dot leaves parts[1] out of range, so the call fails.
        var parts = command.Split('.');
        // The type name must be the full name inside the assembly that holds GameController.
        var type = typeof(GameController).Assembly.GetType(parts[0]) ?? throw new ArgumentException("no such command: " + command);
        var target = Engine.Objects.Select(g => g.GetComponent(type)).First(c => c != null);
        // Private handlers can be called as well as public ones. An overloaded name makes
        // GetMethod throw.
        var method = type.GetMethod(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var parameters = method.GetParameters();
        // Words are converted in order to each parameter's type. A parameter without a word takes
        // its declared default. Words beyond the parameter count are ignored.
        method.Invoke(target, parameters.Select((p, i) =>
            i < args.Length ? Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray());
    }

    /// <summary>What the screen shows: each active object that shows something.</summary>
    public static string Screen()
    {
        var text = new StringWriter();
        foreach (var g in Engine.Objects.Where(g => g.activeInHierarchy))
        {
            var food = g.GetComponent<MoveSpriteCon>();
            var animal = g.GetComponent<AnimalSpriteCon>();
            // Each active object prints at most one of the dish, animal, label, image or button
            // lines, whichever matches first. The canvas line below is added on top of it.
            if (food != null && g.transform.position.x < 50)
            {
                text.WriteLine($"dish {food.m_nType} at {(Vector2)g.transform.position}, scale {g.transform.localScale.x:0.00}");
            }
            else if (animal != null && animal.isActive)
            {
                text.WriteLine($"animal {animal.m_nType} at {(Vector2)g.transform.position}, scale {g.transform.localScale.x:0.00}");
            }
            else if (g.GetComponent<Text>() is Text label && label.text.Length > 0)
            {
                text.WriteLine($"{g.name}: {label.text}");
            }
            else if (g.GetComponent<Image>()?.sprite is Sprite sprite)
            {
                text.WriteLine($"{g.name}: [{sprite.name}]");
            }
            else if (g.GetComponent<Button>() is Button button)
            {
                text.WriteLine($"{g.name} (button{(button.interactable ? "" : ", disabled")})");
            }
            if (g.GetComponent<CanvasScaler>() is CanvasScaler scaler)
            {
                text.WriteLine($"{g.name} (canvas, match width or height {scaler.matchWidthOrHeight})");
            }
        }
        var music = AudioManager.instance.bgmSource;
        // The blur state comes from the first RapidBlurEffect found. The clip name is shown only
        // while the music is playing.
        text.WriteLine($"blur: {(Find<RapidBlurEffect>().enabled ? "on" : "off")}; music: {(music.isPlaying ? music.clip.name : "off")}");
        return text.ToString();
    }
}
