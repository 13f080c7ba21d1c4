// The start's console host: the commands of the start (README), each acting on the running scene and then stepping a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using RalraRix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for a player: clicks, typed text, sliders, keys, the pointer on the touch
/// ground, frames, and what is on screen. Every command answers with one line.
/// </summary>
public class Host
{
    /// <summary>
    /// Each command that acts on the scene steps the engine by this one sixtieth of a second, once,
    /// after acting.
    /// </summary>
    private const float Frame = 1f / 60f;
    /// <summary>
    /// World point of the last pointer command. Drag measures its screen delta from here; it starts
    /// at the origin, so a drag with no earlier pointer command measures from (0, 0, 0).
    /// </summary>
    private Vector3 _pointer;

    /// <summary>Registers the menu and the game scene builders.</summary>
    public static void RegisterScenes()
    {
        Engine.RegisterScene("NavigationScene", NavigationScene.Build);
        Engine.RegisterScene("GameScene", GameScene.Build);
    }

    /// <summary>Runs one command line and answers with one line.</summary>
    public string Execute(string command)
    {
        // At most three words: the verb, a first argument, and the remainder kept whole so typed
        // text keeps its spaces. For example, "type NameField Big Blob" gives rest "Big Blob".
        string[] words = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        // Missing words become empty strings; Number("") then throws a FormatException, which is
        // answered below.
        string name = words.Length > 1 ? words[1] : "";
        string rest = words.Length > 2 ? words[2] : "";
        string answer;
        try
        {
            answer = Run(words[0], name, rest);
        }
        catch (FormatException)
        {
            answer = "can't read '" + command.Trim() + "'";
        }
        // Checked after every command, so any command whose effect quits the application says so.
        if (Engine.QuitRequested)
            answer += "; the application quit";
        return answer;
    }

    private string Run(string verb, string name, string rest)
    {
        float x, z;
        switch (verb)
        {
            case "wait":
                return Wait(Number(name));
            case "click":
                // The two words are rejoined so a button name may contain spaces.
                return Click((name + " " + rest).Trim());
            case "type":
                return Type(name, rest);
            case "slide":
                return Slide(name, Number(rest));
            case "key":
                KeyCode key;
                if (!Enum.TryParse(name, out key))
                    return "no key " + name;
                Input.PressKey(key);
                Engine.Step(Frame);
                return "pressed " + key;
            case "down":
            case "drag":
            case "up":
            case "tap":
                // A tap whose second argument reads as a number is a pointer tap at (x, z);
                // otherwise the whole text is an object name. For example, "tap 3 4" touches the
                // ground at (3, 0, 4), and "tap Coin" clicks Coin.
                if (verb == "tap" && !float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out z))
                    return Tap((name + " " + rest).Trim());
                x = Number(name);
                z = Number(rest);
                // Height is always 0, the top of the touch ground.
                return Pointer(verb, new Vector3(x, 0f, z));
            case "show":
                return Show();
            case "menu":
                return Menu((name + " " + rest).Trim());
            case "quit":
                // Only answers; the loop in Program stops on a "quit" line.
                return "bye";
            default:
                return "unknown command " + verb;
        }
    }

    private static float Number(string text)
    {
        // Invariant culture, so "0.5" reads the same whatever the machine's locale.
        return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    /// <summary>Steps the seconds of frames; before each, an HTTP answer still on its way is waited for (up to 5 s in all), so the next frame takes it in.</summary>
    private static string Wait(float seconds)
    {
        bool waited = false;
        // 500 sleeps of 10 ms give the 5 s budget, shared by all frames of this wait; once it is
        // spent, frames step without waiting.
        int budget = 500;
        // Frames are the seconds rounded to whole frames: 1 s gives 60, 0.01 s gives round(0.6) =
        // 1, and 0.005 s gives 0, so nothing steps.
        for (int frame = (int)Math.Round(seconds / Frame); frame > 0; frame--)
        {
            for (; budget > 0 && WWW.inFlight > 0; budget--)
            {
                Thread.Sleep(10);
                waited = true;
            }
            Engine.Step(Frame);
        }
        return "waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s" + (waited ? " and for the server" : "");
    }

    private static string Click(string name)
    {
        GameObject go = Find(name, typeof(Button));
        if (go == null)
            return "no button " + name + " on screen";
        // A button that can't be clicked is reported, and no frame is stepped.
        if (!go.GetComponent<Button>().interactable)
            return name + " is not interactable";
        EventSystem.Click(go);
        Engine.Step(Frame);
        return "clicked " + name;
    }

    private static string Type(string name, string text)
    {
        GameObject go = Find(name, typeof(InputField));
        if (go == null)
            return "no input field " + name + " on screen";
        InputField field = go.GetComponent<InputField>();
        field.text = text;
        Engine.Step(Frame);
        // The text is read back after the frame, so the answer shows what the field holds once it
        // and its listeners have run.
        return "typed \"" + field.text + "\" into " + name;
    }

    private static string Slide(string name, float value)
    {
        GameObject go = Find(name, typeof(Slider));
        if (go == null)
            return "no slider " + name + " on screen";
        Slider slider = go.GetComponent<Slider>();
        slider.value = value;
        Engine.Step(Frame);
        // Read back from the slider, so a value outside its range shows as the clamped value it
        // kept.
        return name + " set to " + Format(slider.value);
    }

    /// <summary>Clicks a scene object that takes clicks (a pick-up).</summary>
    private static string Tap(string name)
    {
        GameObject go = Find(name, null);
        if (go == null)
            return "no " + name + " on screen";
        bool taken = EventSystem.Click(go);
        Engine.Step(Frame);
        // A frame is stepped whether or not the click was taken; only the answer differs.
        return taken ? "tapped " + name : name + " takes no click";
    }

    /// <summary>Pointer 0 on the touch ground (or the dragged preview) under the world point.</summary>
    private string Pointer(string verb, Vector3 point)
    {
        GameObject target = TouchTarget(point);
        if (target == null)
            return "nothing to touch";
        // A tap sends down and then up at the same point, with a single frame stepped after both.
        if (verb == "down" || verb == "tap")
            EventSystem.PointerDown(target, point);
        if (verb == "drag")
            EventSystem.Drag(target, point, ScreenPoint(point) - ScreenPoint(_pointer));
        if (verb == "up" || verb == "tap")
            EventSystem.PointerUp(target, point);
        // Updated after every pointer verb, up included, so the next drag measures from here.
        _pointer = point;
        Engine.Step(Frame);
        return verb + " at " + Format(point) + " on " + Name(target);
    }

    /// <summary>The active collider with a pointer handler whose bounds hold the point (seen from above), else the first one.</summary>
    private static GameObject TouchTarget(Vector3 point)
    {
        GameObject first = null;
        foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
        {
            // Only enabled colliders on objects with a behaviour that handles pointer down or drag
            // are candidates.
            if (!c.enabled || !c.GetComponents<MonoBehaviour>().Any(b => b is IPointerDownHandler || b is IDragHandler))
                continue;
            Bounds b = c.bounds;
            // Only x and z are compared, so height never matters. The first match in
            // FindObjectsOfType order wins; for example, a 200 by 200 ground centred at the origin
            // has extents of 100 and takes (150, 0, 0) only as the fallback.
            if (Mathf.Abs(point.x - b.center.x) <= b.extents.x && Mathf.Abs(point.z - b.center.z) <= b.extents.z)
                return c.gameObject;
            if (first == null)
                first = c.gameObject;
        }
        // A point outside every candidate still goes to the first candidate found.
        return first;
    }

    private static Vector2 ScreenPoint(Vector3 world)
    {
        Camera camera = Camera.main;
        if (camera == null)
            return new Vector2(world.x, world.z);
        Vector3 v = camera.WorldToViewportPoint(world);
        // The viewport runs from 0 to 1, scaled here to pixels.
        return new Vector2(v.x * Screen.width, v.y * Screen.height);
    }

    /// <summary>Runs the [ContextMenu(item)] methods of the active objects.</summary>
    private static string Menu(string item)
    {
        var ran = new List<string>();
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            // Instance methods of any visibility are searched; static ones are not.
            foreach (MethodInfo method in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // The attribute's first constructor argument must equal the item exactly.
                bool marked = method.GetCustomAttributesData().Any(a => a.AttributeType == typeof(ContextMenu)
                    && (string)a.ConstructorArguments[0].Value == item);
                // Only methods without parameters are invoked.
                if (marked && method.GetParameters().Length == 0)
                {
                    method.Invoke(mb, null);
                    ran.Add(mb.GetType().Name + "." + method.Name);
                }
            }
        }
        // When nothing ran, no frame is stepped.
        if (ran.Count == 0)
            return "no " + item + " on screen";
        Engine.Step(Frame);
        return "ran " + string.Join(", ", ran);
    }

    /// <summary>The active objects on screen, with their position (when not at the origin) and what they show.</summary>
    private static string Show()
    {
        var shown = new List<string>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (!OnScreen(t.gameObject))
                continue;
            string line = Name(t.gameObject);
            // Objects exactly at the origin leave their position out.
            if (t.position.magnitude > 0f)
                line += " " + Format(t.position);
            Text text = t.GetComponent<Text>();
            if (text != null && text.text != "")
                line += " \"" + text.text + "\"";
            Slider slider = t.GetComponent<Slider>();
            if (slider != null)
                line += " =" + Format(slider.value);
            InputField field = t.GetComponent<InputField>();
            if (field != null)
                line += " [" + field.text + "]";
            AudioSource source = t.GetComponent<AudioSource>();
            if (source != null && source.isPlaying)
                line += " playing" + (source.clip != null ? " " + source.clip.name : "");
            shown.Add(line);
        }
        // The result is empty when nothing is on screen.
        return string.Join("; ", shown);
    }

    /// <summary>The last object on screen of that name (or path end, e.g. NoticeDialog/OKButton) with the component.</summary>
    private static GameObject Find(string name, Type component)
    {
        GameObject found = null;
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if ((Name(t.gameObject) == name || Path(t).EndsWith("/" + name)) && OnScreen(t.gameObject)
                && (component == null || t.gameObject.GetComponent(component) != null))
                found = t.gameObject;
        return found;
    }

    /// <summary>Active, and not in a closed window (its closing animation would have hidden it).</summary>
    private static bool OnScreen(GameObject go)
    {
        if (!go.activeInHierarchy)
            return false;
        // Walks from the object itself up to the root; any WindowBase that is not open hides
        // everything below it, even objects still active.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            WindowBase window = t.GetComponent<WindowBase>();
            if (window != null && !window.IsOpen)
                return false;
        }
        return true;
    }

    private static string Name(GameObject go)
    {
        // Drops the "(Clone)" suffix Unity adds to instantiated copies, so copies match by their
        // source name.
        return go.name.Replace("(Clone)", "");
    }

    private static string Path(Transform t)
    {
        // Built recursively from the root, with "(Clone)" removed at every level.
        return t.parent == null ? Name(t.gameObject) : Path(t.parent) + "/" + Name(t.gameObject);
    }

    private static string Format(float value)
    {
        // Up to two decimals and no trailing zeros: 3 gives "3", 2.5 gives "2.5", and 1/3 gives
        // "0.33".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    private static string Format(Vector3 v)
    {
        return "(" + Format(v.x) + ", " + Format(v.y) + ", " + Format(v.z) + ")";
    }
}
