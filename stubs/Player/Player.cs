// Stand-in for the Unity player: starts the game in a console, builds its scenes (Scenes.cs), runs
// fixed-step frames and takes typed commands, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    public static bool stopped;

    /// <summary>Sets the data folder, seeds the random numbers and loads the first scene.</summary>
    public static void Start(string dataDir, int? seed = null)
    {
        var culture = CultureInfo.GetCultureInfo("en-US");
        Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = culture;
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = dataDir;
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        stopped = Engine.quitRequested = false;
        Engine.sceneBuilder = Scenes.Build;
        Engine.LoadScene("_0_ Splash", true);
    }

    /// <summary>Carries out one command and returns what it prints; one frame runs after it.</summary>
    public static string Run(string line)
    {
        var parts = line.Trim().Split(new[] { ' ' }, 2);
        var rest = parts.Length > 1 ? parts[1].Trim() : "";
        string output;
        switch (parts[0])
        {
            case "show": output = Show(rest); break;
            case "tap": output = Tap(rest); break;
            case "type": output = TypeInto(rest); break;
            case "drag": output = Drag(rest); break;
            case "wait":
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) return "wait needs a number of seconds";
                for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Engine.quitRequested; i++)
                {
                    Engine.Frame();
                    // Lets worker threads (the marketplace's list) make progress.
                    Thread.Sleep(i < 25 ? 1 : 0);
                }
                output = "";
                break;
            case "pause": Engine.Pause(true); output = ""; break;
            case "resume": Engine.Pause(false); output = ""; break;
            case "quit": Application.Quit(); output = ""; break;
            case "": return "";
            default: return "unknown command: " + parts[0];
        }
        if (!Engine.quitRequested) Engine.Frame();
        if (Engine.quitRequested && !stopped)
        {
            stopped = true;
            Engine.Quit();
        }
        return output;
    }

    /// <summary>The object at a path of names or child indexes from a root of the scene.</summary>
    public static GameObject Find(string path)
    {
        var children = Engine.Roots().Select(o => o.transform).ToList();
        Transform found = null;
        foreach (var step in path.Split('/'))
        {
            found = children.FirstOrDefault(t => t.name == step && t.gameObject.activeSelf) ?? children.FirstOrDefault(t => t.name == step);
            if (found == null && int.TryParse(step, out var i) && i >= 0 && i < children.Count) found = children[i];
            if (found == null) return null;
            children = Enumerable.Range(0, found.childCount).Select(found.GetChild).ToList();
        }
        return found?.gameObject;
    }

    static string Show(string path)
    {
        var sb = new StringBuilder();
        void Print(GameObject o, int depth)
        {
            if (!o.activeSelf) return;
            sb.Append(new string(' ', depth * 2)).Append(o.name);
            if (o.GetComponent<Text>() is Text text) sb.Append(" \"").Append(text.text?.Replace("\n", "\\n")).Append('"');
            if (o.GetComponent<Image>()?.sprite is Sprite sprite) sb.Append(" <").Append(sprite.name).Append('>');
            if (o.GetComponent<Button>() is Button button) sb.Append(button.IsInteractable() ? " [button]" : " [button, not interactable]");
            if (o.GetComponent<InputField>() is InputField field) sb.Append(" [input: ").Append(field.text).Append(']');
            sb.Append('\n');
            for (int i = 0; i < o.transform.childCount; i++) Print(o.transform.GetChild(i).gameObject, depth + 1);
        }
        if (path == "") foreach (var root in Engine.Roots().ToList()) Print(root, 0);
        else if (Find(path) is GameObject o && o.activeInHierarchy) Print(o, 0);
        else return "nothing shown at " + path;
        return sb.ToString().TrimEnd('\n');
    }

    static T Usable<T>(string path, out string refusal) where T : Selectable
    {
        var o = Find(path);
        var s = o?.GetComponent<T>();
        refusal = o == null ? "no object at " + path
            : s == null ? $"no {typeof(T).Name.ToLower()} at {path}"
            : !o.activeInHierarchy ? path + " is hidden"
            : !s.IsInteractable() ? path + " is not interactable" : null;
        return refusal == null ? s : null;
    }

    static string Tap(string path)
    {
        var button = Usable<Button>(path, out var refusal);
        if (button == null) return "refused: " + refusal;
        // The handlers are called directly, with no EventSystem raycast, so a button that another
        // object covers is still tapped here, unlike a real click in Unity.
        Guard(() => button.onClick.Invoke());
        return "";
    }

    static string TypeInto(string args)
    {
        var parts = args.Split(new[] { ' ' }, 2);
        var field = Usable<InputField>(parts[0], out var refusal);
        if (field == null) return "refused: " + refusal;
        Guard(() => field.Type(parts.Length > 1 ? parts[1] : ""));
        return "";
    }

    static string Drag(string args)
    {
        var parts = args.Split(' ');
        var from = parts.Length == 2 ? Find(parts[0]) : null;
        var to = parts.Length == 2 ? Find(parts[1]) : null;
        var trigger = from?.GetComponent<EventTrigger>();
        if (trigger == null || to == null || !from.activeInHierarchy) return "refused: drag needs a draggable object and a target";
        // Unity's Input.mousePosition is read-only and follows the real pointer; here it is set to
        // each object's position in turn, so handlers that read it see the drag move from the
        // source to the target.
        Input.mousePosition = from.transform.position;
        Guard(trigger.beginDrag.Invoke);
        Engine.Frame();
        Input.mousePosition = to.transform.position;
        Engine.Frame();
        Guard(trigger.endDrag.Invoke);
        return "";
    }

    /// <summary>A handler's exception goes to standard error and the game goes on, as in Unity.</summary>
    static void Guard(Action action)
    {
        try { action(); }
        catch (Exception e)
        {
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine(e);
        }
    }

    static void Main(string[] args)
    {
        var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".case-simulator");
        int? seed = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
        }
        Start(data, seed);
        string line;
        while (!stopped && (line = Console.ReadLine()) != null)
        {
            var output = Run(line);
            if (output != "") Console.WriteLine(output);
        }
        if (!stopped) Run("quit");
    }
}
