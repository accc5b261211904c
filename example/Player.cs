/*
 * Runs the scene from text commands read line by line until input ends or Application.Quit sets
 * Engine.quit. Each line becomes space-separated words dispatched by the first word: keys held for
 * frames, pointer moves, button clicks, field edits, or a dump of what is visible. Objects are
 * addressed by labels from Labelled, which numbers duplicate names among active objects only.
 * After every command one more frame runs, unless quitting or the command was mouse. The same
 * reader is given to StandaloneFileBrowser, so lines it consumes are not seen as commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The player loop: reads one command a line and runs at least one frame after each. An object
/// whose name several active objects share is named NAME#N, the N-th of them.
/// </summary>
public class Player
{
    private const string Help = "Commands: press KEY[,KEY...] [FRAMES] | mouse X Y [KEY[,KEY...]] | click NAME | type NAME TEXT | show";

    private readonly TextReader input;

    public Player(TextReader input)
    {
        this.input = input;
        StandaloneFileBrowser.input = input;
    }

    public void Run()
    {
        string line;
        while (!Engine.quit && (line = input.ReadLine()) != null)
            Do(line);
    }

    public void Do(string line)
    {
        // Splitting on single spaces means two spaces in a row produce an empty word.
        string[] words = line.Trim().Split(' ');
        try
        {
            switch (words[0])
            {
                case "press":
                    KeyCode[] keys = Keys(words[1]);
                    // "press W 3" holds W for three frames. Only the first of those reports W as
                    // just pressed, and the extra frame after the switch releases it, so four
                    // frames run in all.
                    for (int i = words.Length > 2 ? int.Parse(words[2]) : 1; i > 0; i--) Engine.Frame(keys);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                    Engine.Frame(words.Length > 3 ? Keys(words[3]) : new KeyCode[0]);
                    // Returns without the trailing frame. "mouse 640 360 Mouse0" therefore moves
                    // the pointer and presses the button in the same single frame.
                    return;
                case "click":
                    Button button = Find<Button>(words[1]);
                    // Find has already printed a message when nothing matches; a null button then
                    // does nothing.
                    if (button != null && !button.interactable) Console.WriteLine(words[1] + " can't be clicked");
                    else button?.onClick.Invoke();
                    break;
                case "type":
                    TMP_InputField field = Find<TMP_InputField>(words[1]);
                    // Everything after the name is rejoined, so the text may contain spaces.
                    // onEndEdit gets it just as if a user had finished editing.
                    string text = string.Join(" ", words.Skip(2));
                    if (field != null)
                    {
                        field.text = text;
                        field.onEndEdit.Invoke(text);
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine(Help);
        }
        if (!Engine.quit) Engine.Frame();
    }

    private static KeyCode[] Keys(string names) => names.Split(',').Select(Enum.Parse<KeyCode>).ToArray();

    /// <summary>The active object of that name with a T on it.</summary>
    public static T Find<T>(string label)
    {
        // With no match, FirstOrDefault gives a default tuple whose go is null.
        GameObject go = Labelled().FirstOrDefault(e => e.label == label).go;
        T found = go == null ? default : go.GetComponent<T>();
        if (found == null) Console.WriteLine($"No {typeof(T).Name} named {label}");
        return found;
    }

    private static IEnumerable<(string label, GameObject go)> Labelled()
    {
        List<GameObject> active = Object.FindObjectsOfType<Transform>(false).Select(t => t.gameObject).ToList();
        foreach (GameObject go in active)
        {
            List<GameObject> same = active.Where(o => o.name == go.name).ToList();
            // Labels follow the order FindObjectsOfType returns. Two active objects named Id
            // become Id#1 and Id#2, while a unique name stays as it is.
            yield return (same.Count > 1 ? $"{go.name}#{same.IndexOf(go) + 1}" : go.name, go);
        }
    }

    private static void Show()
    {
        Camera camera = Object.FindObjectsOfType<Camera>(false).FirstOrDefault();
        if (camera != null)
            Console.WriteLine($"{camera.name} [camera] at {camera.transform.position} rotation {camera.transform.eulerAngles}");
        foreach (var (label, go) in Labelled())
        {
            TMP_InputField field = go.GetComponent<TMP_InputField>();
            TMP_Text text = go.GetComponent<TMP_Text>();
            Slider slider = go.GetComponent<Slider>();
            Button button = go.GetComponent<Button>();
            // An input field's object also holds its TextMeshProUGUI, so the else keeps that
            // object from printing a second, plain text line.
            if (field != null) Console.WriteLine($"{label} [field]: {field.text} {field.textComponent?.color}");
            else if (text != null) Console.WriteLine($"{label}: {text.text.Replace("\n", " | ")}");
            if (slider != null) Console.WriteLine($"{label} [bar]: {slider.value.ToString("F2", CultureInfo.InvariantCulture)} of {slider.minValue}..{slider.maxValue}");
            if (button != null) Console.WriteLine($"{label} [button]" + (button.interactable ? "" : " (can't be clicked)"));
            if (go.GetComponent<Renderer>() != null) Console.WriteLine($"{label} [object] at {go.transform.position}");
        }
    }
}
