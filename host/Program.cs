// The start: plays Unity's part for the game's scripts. It registers scene 0 (the menu) and scenes
// 1-4 (the maps, each the race scene with blank map art), the car prefabs, runs the frames and
// presses the buttons that a player types, one command a line on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>The scene controller's public methods that a button or slider of its scene calls.</summary>
    private static readonly string[] MenuButtons = { "LoadRightCar", "LoadLeftCar", "BuyCar", "SelectColor", "BuyUpgrade", "ButtonGameModes", "CloseGameModes", "BuyMap", "SelectMap", "OpenClosePanelOptions", "OpenLincenses", "SelectControl", "AccelerationAutoOnOff", "GPSLeaderboards", "RateUs", "ButtonSuggestion", "OpenSuggestion" };
    /// <summary>
    /// Press accepts only names in the list for the current controller, so a public method outside
    /// these lists is refused even when the controller has it. For example, Menu's
    /// ChangeGyroSensitivity is reached only through the sensitivity command.
    /// </summary>
    private static readonly string[] RaceButtons = { "PauseResumeGame", "Restart", "MainMenu", "GPSLeaderboards", "RateUs", "Leaderboards" };
    /// <summary>The lengths of the controllers' placeholder arrays.</summary>
    private static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int> { ["imageColorLock"] = 7, ["materialColors"] = 7, ["mapLocks"] = 3, ["textScores"] = 4 };

    /// <summary>
    /// The active scene's controller, set by BuildMenu or BuildRace when Runtime.Frame builds a
    /// scene. Execute, Press, Hidden and Show all read it, so it changes only after the frame that
    /// loads a new scene.
    /// </summary>
    private static MonoBehaviour controller;

    public static void Main(string[] args)
    {
        // An optional first argument names the PlayerPrefs file; without one, prefs.txt in the
        // working directory is used.
        Runtime.PrefsFile = args.Length > 0 ? args[0] : "prefs.txt";
        // Registration order sets the scene indices: Menu is 0 and Map1 to Map4 are 1 to 4, which
        // is why LoadScene(0) below opens the menu.
        Runtime.AddScene("Menu", BuildMenu);
        for (int map = 1; map <= 4; map++)
        {
            Runtime.AddScene("Map" + map, BuildRace);
        }
        for (int n = 0; n < 10; n++)
        {
            // The loop variable is copied because lambdas capture the variable itself; without the
            // copy, every prefab would see the final value of n. The prefabs are built only when
            // Resources.Load first asks for them.
            int car = n;
            Runtime.AddPrefab("MenuCars/MenuCar" + car, () => Car("MenuCar", car));
            Runtime.AddPrefab("GameCars/GameCar" + car, () => GameCar(car));
        }
        // LoadScene only marks the scene as pending. The Frame call then builds the menu and runs
        // its Awake, Start and first Update before the first command is read.
        SceneManager.LoadScene(0);
        Runtime.Frame();
        Console.WriteLine("commands: show, wait S, gas V, brake V, steer V, sensitivity V, or a button's method and its argument");
        // Reading stops at the end of input. Only wait and button presses advance frames; gas,
        // brake, steer and sensitivity just set values.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    private static void Execute(string[] words)
    {
        if (words.Length == 0)
        {
            return;
        }
        // A missing or unparsable second word gives 0, so "gas" alone releases the pedal and
        // "wait" alone runs no frames. Press parses its own words rather than using this value.
        float value = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0f;
        var engine = controller as Engine;
        switch (words[0])
        {
            case "show":
                Show();
                return;
            case "wait":
                // Seconds become frames at the runtime's rate: "wait 2" at the default 60 fps runs
                // 120 frames, while "wait 0.001" rounds to 0 frames and runs none.
                for (int frames = (int)Math.Round(value * Runtime.FrameRate); frames > 0; frames--)
                {
                    Runtime.Frame();
                }
                return;
            case "gas":
            case "brake":
            case "steer":
                // Pedals and steering are refused in the menu, where engine is null, and whenever
                // engine.uiControls is inactive.
                if (engine == null || !engine.uiControls.activeSelf)
                {
                    Console.WriteLine("refused: the race controls are not on screen");
                    return;
                }
                var car = engine.playerCar.GetComponent<RCC_CarControllerV3>();
                // The input stays on the car controller until a later command changes it, so it
                // keeps acting on every frame that wait runs.
                if (words[0] == "gas") { car.gasInput = value; }
                else if (words[0] == "brake") { car.brakeInput = value; }
                else { car.steerInput = value; }
                return;
            case "sensitivity":
                if (controller is Menu menu)
                {
                    // The slider gets the value first, then the handler is called directly; no
                    // frame runs.
                    menu.sliderSensitivity.value = value;
                    menu.ChangeGyroSensitivity();
                }
                else
                {
                    Console.WriteLine("refused: no options slider in a race");
                }
                return;
        }
        // Any other first word is treated as the name of a button's method.
        Press(words);
    }

    /// <summary>Presses the button wired to the controller's method, then runs one frame.</summary>
    private static void Press(string[] words)
    {
        // GetMethod matches only public methods, by exact case-sensitive name. The list check then
        // ties the command to the current scene, so Restart is refused in the menu.
        var method = controller.GetType().GetMethod(words[0]);
        if (method == null || !(controller is Menu ? MenuButtons : RaceButtons).Contains(words[0]))
        {
            Console.WriteLine("no such command or button: " + words[0]);
            return;
        }
        var parameters = method.GetParameters();
        // The word count must match the parameter count exactly. For example, a one-parameter
        // method given no argument prints that it takes 1 argument.
        if (parameters.Length != words.Length - 1)
        {
            Console.WriteLine(words[0] + " takes " + parameters.Length + " argument(s)");
            return;
        }
        object[] args;
        try
        {
            // Each word is converted to its parameter's type using the invariant culture, so "1.5"
            // parses the same on every machine.
            args = parameters.Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        }
        catch (FormatException)
        {
            Console.WriteLine("not a value for " + words[0] + ": " + words[1]);
            return;
        }
        // Hidden receives the first argument when it is an int, otherwise 0. For example,
        // "SelectMap 3" passes k = 3.
        if (Hidden(words[0], args.Length > 0 && args[0] is int k ? k : 0))
        {
            Console.WriteLine("refused: that button is not on screen");
            return;
        }
        try
        {
            // An exception thrown by the button's method is printed instead of ending the program,
            // and the frame below still runs.
            method.Invoke(controller, args);
        }
        catch (TargetInvocationException exception)
        {
            Console.WriteLine(exception.InnerException);
        }
        // Refused commands return before reaching this line. A press that ran, even one that
        // threw, gets one frame, so a scene it loads is built before the next command.
        Runtime.Frame();
    }

    /// <summary>True where the scene hides or covers the button that calls the method.</summary>
    private static bool Hidden(string method, int k)
    {
        // In a race, menu is null, but the four cases that read it name methods found only in
        // MenuButtons, so Press never reaches them there.
        var menu = controller as Menu;
        switch (method)
        {
            case "BuyCar": return !menu.buttonBuyCar.activeSelf;
            case "ButtonGameModes": return !menu.buttonGameModes.activeSelf;
            // Map k from 1 to 3 can be bought only while its lock is shown. For example, "BuyMap
            // 2" checks mapLocks[1], and "BuyMap 4" is refused.
            case "BuyMap": return k < 1 || k > 3 || !menu.mapLocks[k - 1].activeSelf;
            // Map 1 has no lock and can always be selected. Map k from 2 to 4 needs mapLocks[k-2]
            // to be inactive; for example, "SelectMap 4" checks mapLocks[2].
            case "SelectMap": return k < 1 || k > 4 || (k >= 2 && menu.mapLocks[k - 2].activeSelf);
            default: return false;
        }
    }

    /// <summary>
    /// Prints the controller's texts, panels, buttons and sliders, the paint of the shown car's body,
    /// and in a race the player's car and the traffic on the road.
    /// </summary>
    private static void Show()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        // DeclaredOnly leaves out inherited fields, so only fields declared by Menu or Engine are
        // listed.
        foreach (var field in controller.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            object value = field.GetValue(controller);
            // An array field prints one line per element, named like mapLocks[0]. A null field or
            // element matches no case below and prints nothing.
            var items = value is Array array ? array.Cast<object>().Select((item, i) => (field.Name + "[" + i + "]", item)) : new[] { (field.Name, value) };
            foreach (var (name, item) in items)
            {
                // A GameObject shows on or off by its own active flag, not its parents', followed
                // by the string of its Text if it has one.
                string text = item switch
                {
                    Text t => t.text + " " + t.color,
                    Slider s => s.value.ToString(CultureInfo.InvariantCulture),
                    GameObject g => (g.activeSelf ? "on" : "off") + (g.GetComponent<Text>() is Text t ? " " + t.text : ""),
                    _ => null
                };
                if (text != null)
                {
                    Console.WriteLine(name + ": " + text);
                }
            }
        }
        // The paint is read from the first of body0 to body9 that Find returns, so when several
        // cars are present only the lowest-numbered body prints.
        var body = Enumerable.Range(0, 10).Select(n => GameObject.Find("body" + n)).FirstOrDefault(b => b != null);
        if (body != null)
        {
            Console.WriteLine(body.name + ": " + string.Join(", ", body.GetComponent<Renderer>().materials.Select(m => m.name)));
        }
        if (controller is Engine engine)
        {
            var car = engine.playerCar.GetComponent<RCC_CarControllerV3>();
            var brakeLights = engine.playerCar.GetComponent<PlayerCar>().brakeLights;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "car: {0:F0} km/h at {1}, brake lights {2}", car.speed, engine.playerCar.position, brakeLights.activeSelf ? "on" : "off"));
            // Cars marked isFree are skipped; each remaining car prints its lane as CheckLane
            // reports it.
            foreach (var traffic in engine.trafficCar.Where(t => !t.isFree))
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "traffic {0}: lane {1}, z {2:F1}, speed {3:F1}", traffic.id, traffic.CheckLane(), traffic.tTrafficCar.position.z, traffic.speed));
            }
        }
    }

    /// <summary>Scene 0: the menu as it opens, main panel on, the other panels off.</summary>
    private static void BuildMenu()
    {
        var menu = new GameObject("Menu").AddComponent<Menu>();
        // Fill runs straight after AddComponent and before the frame that calls Awake and Start,
        // so those methods find the UI fields already set.
        Fill(menu);
        menu.packageName = "com.example.highway.racers";
        menu.colorGreen = new Color(0f, 1f, 0f, 1f);
        menu.colorGrey = new Color(0.5f, 0.5f, 0.5f, 1f);
        menu.cars = new GameObject[10];
        // Only slot 0 is made here, from the MenuCar0 prefab; the other nine slots stay null.
        menu.cars[0] = (GameObject)Object.Instantiate(Resources.Load("MenuCars/MenuCar0"), Vector3.zero, Quaternion.identity);
        foreach (var hidden in new[] { menu.cars[0], menu.panelOptions, menu.panelGameModes, menu.panelLicenses, menu.buttonBuyCar, menu.buttonCarLocked })
        {
            hidden.SetActive(false);
        }
        controller = menu;
    }

    /// <summary>Scenes 1-4: the race, with ten pooled traffic cars and the race's UI.</summary>
    private static void BuildRace()
    {
        var engine = new GameObject("Engine").AddComponent<Engine>();
        Fill(engine);
        // Fill gave these fields bare GameObjects. textAddedScore also gets a Text and is placed
        // under AddedScore, which gets a RectTransform.
        engine.textAddedScore.AddComponent<Text>();
        engine.textAddedScore.transform.SetParent(engine.AddedScore.transform);
        engine.AddedScore.AddComponent<RectTransform>();
        engine.sliderDamage.value = 100f;
        foreach (var hidden in new[] { engine.endGame, engine.pauseGame, engine.textAddedScore })
        {
            hidden.SetActive(false);
        }
        // Fill makes no trafficCar array because its name is not in ArrayLengths, so this length
        // is whatever Engine starts with. The ids run from 1 to that length.
        for (int i = 0; i < engine.trafficCar.Length; i++)
        {
            engine.trafficCar[i] = TrafficCar(i + 1);
        }
        controller = engine;
    }

    /// <summary>Gives each public UI, object, sound, camera and paint field a placeholder.</summary>
    private static void Fill(MonoBehaviour behaviour)
    {
        // All public instance fields are included here, inherited ones too, unlike Show's
        // DeclaredOnly listing.
        foreach (var field in behaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            // Only GameObject, Material and Component types, or arrays of them, get placeholders;
            // Transform fields and every other type are left untouched.
            if (!(type == typeof(GameObject) || type == typeof(Material) || typeof(Component).IsAssignableFrom(type)) || type == typeof(Transform))
            {
                continue;
            }
            if (!field.FieldType.IsArray)
            {
                // A single field always gets a new placeholder, replacing any value the field
                // already had.
                field.SetValue(behaviour, Placeholder(type, field.Name));
            }
            else if (ArrayLengths.TryGetValue(field.Name, out int length))
            {
                var array = Array.CreateInstance(type, length);
                for (int i = 0; i < length; i++)
                {
                    // Elements are named after the field plus their index, such as mapLocks0 and
                    // mapLocks1.
                    array.SetValue(Placeholder(type, field.Name + i), i);
                }
                field.SetValue(behaviour, array);
            }
        }
    }

    private static object Placeholder(Type type, string name)
    {
        if (type == typeof(Material))
        {
            return new Material { name = name };
        }
        var gameObject = new GameObject(name);
        // A GameObject field gets the new object itself; a component field gets a component of
        // that type added to a new object with the field's name.
        return type == typeof(GameObject) ? gameObject : gameObject.AddComponent(type);
    }

    private static TrafficCar TrafficCar(int id)
    {
        var body = new GameObject("TrafficCar" + id);
        // The body box is the same 1.6 x 1.4 x 4 as the player's car in Car. The trigger is a
        // child, so Runtime never tests it against its own body.
        body.transform.localScale = new Vector3(1.6f, 1.4f, 4f);
        body.AddComponent<Collider>();
        // The trigger reaches into the next lanes, so a close pass enters it.
        var trigger = Child(body, "trigger");
        trigger.transform.localScale = new Vector3(6f, 2f, 5f);
        trigger.tag = "TrafficCarTrigger";
        trigger.AddComponent<Collider>().isTrigger = true;
        // The trigger's TrafficCarInfo carries the same id as the TrafficCar entry returned below.
        trigger.AddComponent<TrafficCarInfo>().id = id;
        return new TrafficCar
        {
            tTrafficCar = body.transform,
            tTrafficCarTrigger = trigger.transform,
            signalLightLeft = Child(body, "signalLightLeft", false),
            signalLightRight = Child(body, "signalLightRight", false),
            brakeLight = Child(body, "brakeLight", false),
            id = id,
            defaultSpeed = 12f + id,
            lanePossibility = new[] { 1, 1, 1, 1 }
        };
    }

    /// <summary>A placeholder car: a box with its paintable "body{n}" and, for car 1, its "parts".</summary>
    private static GameObject Car(string prefix, int n)
    {
        var car = new GameObject(prefix + n);
        car.transform.localScale = new Vector3(1.6f, 1.4f, 4f);
        // The body gets Menu.carMaterialIndex[n] + 1 materials, all named Body, so the slot at
        // that index exists. For example, an index of 2 gives three materials.
        Child(car, "body" + n).AddComponent<Renderer>().materials = Enumerable.Range(0, Menu.carMaterialIndex[n] + 1).Select(_ => new Material { name = "Body" }).ToArray();
        // Only car 1 gets a separate parts renderer.
        if (n == 1)
        {
            Child(car, "parts").AddComponent<Renderer>().materials = new[] { new Material { name = "Parts" } };
        }
        return car;
    }

    private static GameObject GameCar(int n)
    {
        // A game car adds a solid Collider, the car controller, and a PlayerCar whose brakeLights
        // child starts inactive.
        var car = Car("GameCar", n);
        car.AddComponent<Collider>();
        car.AddComponent<RCC_CarControllerV3>();
        car.AddComponent<PlayerCar>().brakeLights = Child(car, "brakeLights", false);
        return car;
    }

    /// <summary>
    /// The child is parented before it is switched off. Passing false gives a child that starts
    /// hidden, as the signal and brake lights do.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(active);
        return child;
    }
}
