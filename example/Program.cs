// The host: it plays Unity's part. It builds the scene asked for (and each scene the game loads
// next), runs the frame loop, and turns typed lines on stdin into the player's input.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] _args)
    {
        // With the invariant culture, float.Parse in Run always reads "1.5" with a dot, and
        // printed numbers use dots too, whatever the machine's locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // The optional second argument must be a GameMode name such as "TimeTrial", and Enum.Parse
        // throws on any other word. Scenes applies it when it creates the first Blackboard.
        Scenes.gameMode = _args.Length > 1 ? (Blackboard.GameMode)Enum.Parse(typeof(Blackboard.GameMode), _args[1]) : (Blackboard.GameMode?)null;
        // Set before the first LoadScene, so that first load can already build its scene.
        Engine.sceneBuilder = Scenes.Build;
        // With no arguments the game starts at the splash screen. Any name that is not splash,
        // main_menu or point_converter is built as a race, for example track_F1_03.
        SceneManager.LoadScene(_args.Length > 0 ? _args[0] : "splash");
        // The first frame builds the scene, the second starts it: a touch comes no sooner.
        Engine.Frames(2);
        string _line;
        // Reads commands until stdin closes; each line is trimmed before it is run.
        while ((_line = Console.ReadLine()) != null)
        {
            Run(_line.Trim());
        }
    }

    /// <summary>
    /// Runs one command per line; the first word picks the action. A missing or malformed argument
    /// makes the parse or index throw out of Run.
    /// </summary>
    public static void Run(string _line)
    {
        string[] _words = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines that start with # are ignored, so script files can hold comments.
        if (_words.Length == 0 || _words[0].StartsWith("#"))
        {
            return;
        }
        switch (_words[0])
        {
            case "frames":
                Engine.Frames(int.Parse(_words[1]));
                break;
            case "seconds":
                // Converts at 30 frames per second and truncates. For example, "seconds 1.5" runs
                // 45 frames and "seconds 0.05" runs 1.
                Engine.Frames((int)(float.Parse(_words[1]) * 30));
                break;
            case "wait":
                // Lets the frame loop run in real time, for answers from a server.
                for (int i = 0; i < int.Parse(_words[1]) * 30; i++)
                {
                    // Runs 30 frames per second requested, each followed by a 33 ms sleep, so
                    // "wait 2" runs 60 frames over a little more than 2 seconds.
                    Engine.Frame();
                    Thread.Sleep(33);
                }
                break;
            case "tap":
                // Takes everything after "tap " as the name, so button names may contain spaces.
                Tap(_line.Substring(4).Trim());
                break;
            case "key":
                // Only the horizontal axis is set: left gives -1, right gives 1, and any other
                // word releases it to 0.
                Input.SetAxis("Horizontal", _words[1] == "left" ? -1 : _words[1] == "right" ? 1 : 0);
                break;
            case "move":
                // The target is the first active object with that name, moved to the x, y, z given
                // in world space.
                Find(_words[1]).transform.position = new Vector3(float.Parse(_words[2]), float.Parse(_words[3]), float.Parse(_words[4]));
                break;
            case "click":
            case "clickui":
                // The command word itself tells Click which converter method to use; z is always
                // 0.
                Click(_words[0], new Vector3(float.Parse(_words[1]), float.Parse(_words[2]), 0));
                break;
            case "set":
                // Every DebugMenuValue with that name is set and echoed. If none matches, nothing
                // is printed.
                foreach (DebugMenuValue _value in UnityEngine.Object.FindObjectsOfType(typeof(DebugMenuValue)))
                {
                    if (_value.name == _words[1])
                    {
                        _value.val = float.Parse(_words[2]);
                        Console.WriteLine(_value.name + " = " + _value.val);
                    }
                }
                break;
            case "save":
                Console.WriteLine(JsonFx.Json.JsonWriter.Serialize(Blackboard.Instance.saveGame));
                break;
            case "sprites":
                foreach (exSprite _sprite in UnityEngine.Object.FindObjectsOfType(typeof(exSprite)))
                {
                    Console.WriteLine("Sprite " + _sprite.name + ": " + _sprite.spriteName);
                }
                break;
            case "config":
                Console.WriteLine(JsonFx.Json.JsonWriter.Serialize(Blackboard.Instance.raceConfig));
                break;
            case "texts":
                foreach (BravoText _text in UnityEngine.Object.FindObjectsOfType(typeof(BravoText)))
                {
                    Console.WriteLine("Text " + _text.name + ": " + _text.GetText());
                }
                break;
            default:
                Console.WriteLine("Unknown command: " + _line);
                break;
        }
    }

    /// <summary>
    /// Returns the first object in Engine.All() order whose name matches and that is active in the
    /// hierarchy, or null if there is none.
    /// </summary>
    public static GameObject Find(string _name)
    {
        foreach (GameObject _go in Engine.All())
        {
            if (_go.name == _name && _go.activeInHierarchy)
            {
                return _go;
            }
        }
        return null;
    }

    /// <summary>
    /// Clicks the screen there for the scene's PointConverter and prints where its markers show.
    /// </summary>
    public static void Click(string _command, Vector3 _point)
    {
        // The mouse position is set before the converter's click method runs.
        Input.mousePosition = _point;
        PointConverter _converter = UnityEngine.Object.FindObjectOfType<PointConverter>();
        if (_command == "click")
        {
            _converter.ClickedPoint();
        }
        else
        {
            _converter.ClickedPointUICamera();
        }
        // Only active children of the converter's parent that share the pointer instance's name
        // are printed, as 2D positions.
        foreach (Transform _marker in _converter.parent)
        {
            if (_marker.name == _converter.pointer.instance.name && _marker.gameObject.activeSelf)
            {
                Console.WriteLine("Marker at " + (Vector2)_marker.position);
            }
        }
    }

    /// <summary>
    /// Touches the newest active button of that name, so a popup's button wins over older ones.
    /// </summary>
    public static void Tap(string _name)
    {
        // A match needs three things: the name, being active in the hierarchy, and a
        // BoundingBoxButton. Only the first match from the end is touched.
        GameObject[] _all = Engine.All();
        for (int i = _all.Length - 1; i >= 0; i--)
        {
            BoundingBoxButton _button = _all[i].GetComponent<BoundingBoxButton>();
            if (_all[i].name == _name && _all[i].activeInHierarchy && _button != null)
            {
                // A button with touching disabled is still passed to Touch; the output only marks
                // it as blocked.
                Console.WriteLine("Tap: " + _name + (_button.touchEnabled ? string.Empty : " (blocked)"));
                // An exception from the button's handler is logged instead of thrown, so the
                // command loop keeps reading.
                try
                {
                    _button.Touch();
                }
                catch (Exception _e)
                {
                    Debug.LogError(_e.GetType().Name + ": " + _e.Message);
                }
                return;
            }
        }
        Console.WriteLine("No button " + _name);
    }
}
