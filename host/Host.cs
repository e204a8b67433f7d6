// The command loop of the start: runs frames at a fixed 1/30 s and plays one typed command a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Reads one command per input line, turns it into simulated input or UI actions, and after each
/// action advances the engine by whole frames of FrameTime.
/// </summary>
public static class Host
{
    public const float FrameTime = 1f / 30f;
    /// <summary>
    /// Numbers are parsed with the invariant culture, so "0.5" reads the same on every machine
    /// locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// The scene defaults to "game" and the seed to 0. Exit code 2 means Start refused the scene
    /// name, and 0 means the input ran out. A seed that is not an integer throws from int.Parse.
    /// </summary>
    public static int Run(string[] args, TextReader input, TextWriter output)
    {
        string scene = args.Length > 0 ? args[0] : "game";
        int seed = args.Length > 1 ? int.Parse(args[1], Inv) : 0;
        if (!Start(scene, seed, output)) return 2;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            // Command returns false for an unknown verb, and also for a known verb that lacks its
            // required words: "key" alone fails its when guard and is echoed as "? key".
            if (!Command(line, output))
                output.WriteLine("? " + line.Trim());
        }
        return 0;
    }

    // Loads the first scene of that start: game (Main), credits or roombuilder.
    public static bool Start(string scene, int seed, TextWriter output)
    {
        Engine.Reset();
        // The game's static events keep no handlers from an earlier start in the same process.
        foreach (Type t in typeof(IEvent).Assembly.GetTypes().Where(t => typeof(IEvent).IsAssignableFrom(t) && t.IsValueType))
        {
            // For each value-type IEvent, this builds the closed GameEvents<T>, nulls its private
            // static OnEventRaised and clears its _noArgWrappers dictionary. If either field name
            // stops matching, GetField returns null and the call throws.
            Type events = typeof(GameEvents<>).MakeGenericType(t);
            events.GetField("OnEventRaised", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            ((System.Collections.IDictionary)events.GetField("_noArgWrappers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }
        // The seed is set before content and scenes are built and loaded, so random draws made
        // while building follow it.
        UnityEngine.Random.InitState(seed);
        Content.Layers();
        Scenes.Register();
        // An unknown name maps to null, which prints the usage line and makes Run return 2.
        string first = scene switch { "game" => "Main", "credits" => "Credits", "roombuilder" => "RoomBuilder", _ => null };
        if (first == null)
        {
            output.WriteLine("usage: game|credits|roombuilder [seed]");
            return false;
        }
        SceneManager.LoadScene(first);
        Frames(1);
        return true;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(FrameTime);
    }

    /// <summary>
    /// The time is rounded to the nearest frame count, with a minimum of one frame: "wait 0.5"
    /// gives 15 frames, while "wait", "wait 0" and "wait 0.01" (0.3 rounds to 0) each give 1.
    /// </summary>
    public static void Wait(float seconds) => Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));

    public static bool Command(string line, TextWriter output)
    {
        int hash = line.IndexOf('#');
        // Everything after '#' is a comment, so a blank or comment-only line counts as handled and
        // prints nothing.
        if (hash >= 0) line = line.Substring(0, hash);
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        // F returns word i as an invariant float, or 0 when the word is missing. A word that is
        // not a number throws FormatException, and Run does not catch it.
        float F(int i) => w.Length > i ? float.Parse(w[i], Inv) : 0f;
        switch (w[0])
        {
            case "wait": Wait(F(1)); return true;
            case "mouse":
                // "mouse x z" projects the world point (x, 0, z) through Camera.main and puts the
                // pointer there.
                Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(F(1), 0f, F(2)));
                Input.SetMousePosition(new Vector3(screen.x, screen.y, 0f));
                Frames(2);
                return true;
            case "click":
                // The press and the release fall on separate frames, with the mouse button and the
                // Building/Confirm action held together for the first one.
                Input.SetMouseButton(0, true);
                InputSimulator.Hold("Building/Confirm", Vector2.one);
                Frames(1);
                Input.SetMouseButton(0, false);
                InputSimulator.Release("Building/Confirm");
                Frames(1);
                return true;
            case "key" when w.Length > 1: InputSimulator.Perform(w[1]); Frames(1); return true;
            // The held value is (x, y); x defaults to 1 when absent and y to 0, so "hold Move"
            // gives (1,0) and "hold Move 0 -1" gives (0,-1).
            case "hold" when w.Length > 1: InputSimulator.Hold(w[1], new Vector2(w.Length > 2 ? F(2) : 1f, F(3))); Frames(1); return true;
            case "release" when w.Length > 1: InputSimulator.Release(w[1]); Frames(1); return true;
            case "ui" when w.Length > 1: return Ui(w[1], output);
            // The value is the remaining words joined by single spaces, so runs of spaces
            // collapse.
            case "set" when w.Length > 2: return SetValue(w[1], string.Join(" ", w.Skip(2)), output);
            case "state": StateReport.Print(output); return true;
        }
        return false;
    }

    static bool Ui(string name, TextWriter output)
    {
        // The name is tried first as an object name. If that finds nothing, it is matched against
        // the child label text (the part before '@'); either way only interactable buttons count.
        // A miss still returns true, so no "? " echo follows.
        Button button = Pick<Button>(name, b => b.interactable)
            ?? Pick<Button>(name, b => b.interactable && b.GetComponentInChildren<TMP_Text>()?.text == name.Split('@')[0], false);
        if (button == null)
        {
            output.WriteLine($"no active button {name}");
            return true;
        }
        button.onClick.Invoke();
        Frames(1);
        return true;
    }

    static bool SetValue(string name, string value, TextWriter output)
    {
        if (Pick<Component>(name, x => x is TMP_InputField || x is TMP_Dropdown || x is Slider) is Component c)
        {
            switch (c)
            {
                case TMP_InputField field: field.text = value; Frames(1); return true;
                case TMP_Dropdown dropdown:
                    int index = dropdown.options.FindIndex(o => o.text == value);
                    // An option whose text equals the value wins; otherwise the value is parsed as
                    // an index. So "set Level 2" chooses an option labelled "2" if there is one,
                    // and index 2 if not.
                    dropdown.value = index >= 0 ? index : int.Parse(value, Inv);
                    Frames(1);
                    return true;
                case Slider slider: slider.value = float.Parse(value, Inv); Frames(1); return true;
            }
        }
        output.WriteLine($"no active field {name}");
        return true;
    }

    // "Name" or "Name@k": the k-th (from 1, in hierarchy order) active one of that name (or, byName false, any that passes ok).
    static T Pick<T>(string name, Func<T, bool> ok, bool byName = true) where T : Component
    {
        string[] parts = name.Split('@');
        // k defaults to 1. k = 0 makes Skip(-1), which skips nothing and so acts like 1.
        int k = parts.Length > 1 ? int.Parse(parts[1], Inv) : 1;
        return Object.FindObjectsByType<T>(FindObjectsSortMode.None)
            .Where(c => (!byName || c.name == parts[0]) && c.gameObject.activeInHierarchy && ok(c))
            .OrderBy(c => Order(c.transform), StringComparer.Ordinal).Skip(k - 1).FirstOrDefault();
    }

    /// <summary>
    /// The key is the 4-digit sibling index of each ancestor from the root down, compared
    /// ordinally. "0001" sorts before its child "00010000", and that child sorts before the sibling
    /// "0002", which gives depth-first hierarchy order.
    /// </summary>
    static string Order(Transform t) => (t.parent != null ? Order(t.parent) : "") + t.GetSiblingIndex().ToString("D4", Inv);
}
