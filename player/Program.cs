// The start: does what Unity's player does for these scripts. It registers the scene and prefab builders, loads the
// first scene, runs the frame loop, feeds the input commands (standard input or a file) and prints the log and the
// screen text, and at the end of the input quits as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;

public static class Program
{
    static readonly Dictionary<int, Gamepad> s_Pads = new Dictionary<int, Gamepad>();

    public static int Main(string[] args)
    {
        string data = "player-data";
        TextReader input = Console.In;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                data = args[++i];
            }
            else
            {
                input = File.OpenText(args[i]);
            }
        }
        Application.persistentDataPath = Path.GetFullPath(data);
        Directory.CreateDirectory(Application.persistentDataPath);
        tk2dTextMesh.TextChanged += mesh => Console.WriteLine("[screen] " + mesh.name + ": " + mesh.FormattedText);
        Boot();
        string line;
        while (!EngineHost.HasQuit && (line = input.ReadLine()) != null)
        {
            Run(line.Trim());
        }
        EngineHost.Quit();
        return 0;
    }

    // Registers every scene and prefab and loads the first scene, as the player does when it starts.
    public static void Boot()
    {
        tk2dTextMesh.Localize = LocalizationHelper.Lookup;
        s_Pads.Clear();
        Scenes.Register();
        EngineHost.LoadSceneNow(Scenes.First);
    }

    public static void Run(string command)
    {
        string[] words = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        switch (words[0])
        {
            case "wait":
                EngineHost.RunFrames(int.Parse(words[1]));
                break;
            case "touch":
                Input.TouchDown(new Vector2(float.Parse(words[1]), float.Parse(words[2])), Finger(words, 3));
                break;
            case "move":
                Input.TouchMove(new Vector2(float.Parse(words[1]), float.Parse(words[2])), Finger(words, 3));
                break;
            case "release":
                Input.TouchRelease(Finger(words, 1));
                break;
            case "mouse":
                Input.SetMousePosition(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f));
                break;
            case "key":
                Input.PressKey(Key(words[1]));
                Input.ReleaseKey(Key(words[1]));
                break;
            case "keydown":
                Input.PressKey(Key(words[1]));
                break;
            case "keyup":
                Input.ReleaseKey(Key(words[1]));
                break;
            case "type":
                tk2dUITextInput field = UnityEngine.Object.FindObjectOfType<tk2dUITextInput>();
                if (field == null)
                {
                    Console.WriteLine("[player] nothing to type into");
                    break;
                }
                field.Text = string.Join(" ", words.Skip(1));
                break;
            case "click":
                Click(string.Join(" ", words.Skip(1)));
                break;
            case "camera":
                CameraManager camera = Camera.main ? Camera.main.GetComponent<CameraManager>() : null;
                if (camera == null || camera.current_behavior == null)
                {
                    Console.WriteLine("[player] no camera");
                    break;
                }
                Console.WriteLine("[camera] " + camera.current_behavior.GetType().Name + " at " + camera.transform.position);
                break;
            case "location":
                Input.SetLocationEnabled(words[1] != "off");
                if (words[1] != "off")
                {
                    Input.SetLocation(float.Parse(words[1]), float.Parse(words[2]));
                }
                break;
            case "pad":
                Pad(int.Parse(words[1]), words.Skip(2).ToArray());
                break;
            case "spiders":
                foreach (Spider spider in UnityEngine.Object.FindObjectsOfType<Spider>())
                {
                    Console.WriteLine("[spider] " + spider.PlayerNumber + " " + spider.GetCurrentBehavior().GetType().Name + " at "
                        + (Vector2)spider.transform.position + " silk " + spider.RemainingSilkThreads + (spider.InTopDownWaterPool ? " in the water" : ""));
                }
                break;
            case "device":
                SystemInfo.systemMemorySize = int.Parse(words[1]);
                if (words.Length > 2)
                {
                    SystemInfo.deviceModel = string.Join(" ", words.Skip(2));
                }
                break;
            case "look":
                Look(string.Join(" ", words.Skip(1)));
                break;
            case "sounds":
                foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
                {
                    Console.WriteLine("[sound] " + source.name + ": " + source.clip.name);
                }
                break;
            case "quit":
                EngineHost.Quit();
                break;
            default:
                Console.WriteLine("[player] unknown command: " + command);
                break;
        }
    }

    // The finger of a touch command: its last word when given, else the first finger.
    static int Finger(string[] words, int index)
    {
        return words.Length > index ? int.Parse(words[index]) : 0;
    }

    // The gamepad on joystick N, attached on first use: its left stick held at X Y (each -1 to 1, centred without them)
    // and the buttons named after them held (A jumps, B spins a thread), the others released.
    static void Pad(int joystick, string[] state)
    {
        Gamepad pad;
        if (!s_Pads.TryGetValue(joystick, out pad))
        {
            pad = s_Pads[joystick] = new Gamepad(joystick);
            InputManager.AttachDevice(new UnityInputDevice(pad, joystick));
        }
        pad.Stick = state.Length >= 2 ? new Vector2(float.Parse(state[0]), float.Parse(state[1])) : Vector2.zero;
        pad.Held = state.Skip(2).ToArray();
    }

    // A gamepad's profile whose controls read the state the pad command holds.
    sealed class Gamepad : UnityInputDeviceProfile
    {
        public Vector2 Stick;
        public string[] Held = new string[0];

        public Gamepad(int joystick)
        {
            Name = "Gamepad " + joystick;
            ButtonMappings = new[] { Map(InputControlType.Action1, () => Button("A")), Map(InputControlType.Action2, () => Button("B")) };
            AnalogMappings = new[] { Map(InputControlType.LeftStickX, () => Stick.x), Map(InputControlType.LeftStickY, () => Stick.y) };
        }

        float Button(string name)
        {
            return Held.Contains(name) ? 1f : 0f;
        }

        static InputControlMapping Map(InputControlType target, Func<float> value)
        {
            return new InputControlMapping { Handle = target.ToString(), Target = target, Source = new Source { Value = value } };
        }

        sealed class Source : InputControlSource
        {
            public Func<float> Value;

            public float GetValue(InputDevice inputDevice)
            {
                return Value();
            }
        }
    }

    static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    // Prints where the active object of that name is and how far it is turned, and its children.
    static void Look(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            Console.WriteLine("[player] nothing to look at: " + name);
            return;
        }
        Console.WriteLine("[look] " + name + " at " + go.transform.position + " turned " + go.transform.eulerAngles.z + ": "
            + string.Join(", ", go.transform.Cast<Transform>().Select(child => child.name + " " + child.position)));
    }

    // Clicks the tk2d UI item on the active object of that name.
    public static bool Click(string name)
    {
        tk2dUIItem item = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().FirstOrDefault(i => i.name == name);
        if (item == null || !item.SimulateClick())
        {
            Console.WriteLine("[player] nothing to click: " + name);
            return false;
        }
        return true;
    }
}
