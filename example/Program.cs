// The host that does Unity's part for the game's scripts: builds the game's one scene in code,
// runs frames at 30 a second, reads typed commands from standard input, one a line, and prints
// the screen as text after each one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Frames are this long in game time, scaled by Time.timeScale, and the wait command turns
    /// seconds into frames by dividing by it.
    /// </summary>
    public const float FrameLength = 1f / 30f;

    static void Main(string[] args)
    {
        // Makes the invariant culture the default, so the numbers ScreenText formats, and any
        // parsing left to the current culture, use a dot as the decimal separator whatever the
        // machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        BuildScene(args.Contains("--fake-update-test"), args.Contains("--editor"));
        // One frame runs before the first screen, so it shows what the scripts set in Awake, Start
        // and their first Update.
        EngineLoop.Step(FrameLength);
        Console.Write(ScreenText());
        string line;
        // Stops at the end of input or once a script has called Application.Quit; the flag is
        // checked before reading, so no further line is read after a quitting command.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "")
                continue;
            Console.WriteLine("> " + line);
            Run(line);
            Console.Write(ScreenText());
        }
    }

    /// <summary>
    /// Builds the scene as Unity would load it; nothing in it runs before the first frame.
    /// </summary>
    public static void BuildScene(bool fakeUpdateTest, bool editor)
    {
        // Unloads any scene built before and zeroes the clock and the input, so a second build
        // starts from nothing.
        EngineLoop.Reset();
        Application.isEditor = editor;

        GlobalInfo config = new GlobalInfo();
        config.characters = new[] { Character("Kenji"), Character("Mara"), Character("Oleg") };
        config.stages = new[] { new StageOptions { prefab = new GameObject("Dojo") }, new StageOptions { prefab = new GameObject("Harbour") } };
        // A separate StageOptions that shares the first stage's prefab, so the engine reports the
        // match as played on Dojo.
        config.selectedStage = new StageOptions { prefab = config.stages[0].prefab };
        config.roundOptions.timer = 99;
        config.player1Buttons = Buttons("P1");
        config.player2Buttons = Buttons("P2");
        // The stored and the active choice both start as Kenji for player 1 and Mara for player 2;
        // NMenu.Play copies the stored ones over the active ones.
        config.p1CharStorage = config.player1Character = config.characters[0];
        config.p2CharStorage = config.player2Character = config.characters[1];
        // config is set before the engine object exists; the engine keeps itself as its instance
        // in Awake, on the first frame, and its static calls go through that instance.
        UFE.config = config;
        new GameObject("UFE").AddComponent<UFE>();

        NMenu menu = Add<NMenu>("Menu", null);
        menu.FakeUpdateTest = fakeUpdateTest;
        SoundPlayer sound = menu.gameObject.AddComponent<SoundPlayer>();
        sound.click = menu.gameObject.AddComponent<AudioSource>();
        sound.click.clip = new AudioClip { name = "click" };

        FakeUpdateLogics loading = Add<FakeUpdateLogics>("LoadingScreen", null);
        FakeUpdateInterface face = loading.gameObject.AddComponent<FakeUpdateInterface>();
        // Label, spinner and background are children of the loading screen, so hiding it removes
        // them from ScreenText and stops their updates.
        face.LoadingLabel = Add<UILabel>("LoadingLabel", loading.transform);
        face.Rotator = Add<LoadingRotate>("Spinner", loading.transform);
        face.back = Add<UITexture>("Background", loading.transform).gameObject.AddComponent<LoadingBackgroundColor>();
        face.colorize = true;
        loading.Interface = face;
        loading.Statuses = new[] { "Checking for updates", "Downloading update", "Installing update" };
        loading.TestTime = 1;
        menu.loadingScreen = loading.gameObject;

        // The exit window starts hidden, so FakeExitLogics on it is not awoken until the window is
        // shown.
        menu.exitWindow = Window("ExitWindow", "Exit the game?", null);
        menu.exitWindow.AddComponent<FakeExitLogics>();
        Add<UILabel>("BestScore", null).gameObject.AddComponent<BScore>();

        Selector selector = Add<Selector>("Selector", null);
        selector.globalInf = config;
        selector.point = new GameObject("PreviewPoint").transform;
        selector.anCtrlr = new RuntimeAnimatorController { name = "PreviewAnimator" };
        selector.allButtons = new GameObject("SelectorButtons");
        selector.locButton = Add<UISprite>("LocButton", selector.allButtons.transform);
        selector.charButton = Add<UISprite>("CharButton", selector.allButtons.transform);
        selector.nextButton = Add<UISprite>("NextButton", selector.allButtons.transform);
        selector.previousButton = Add<UISprite>("PreviousButton", selector.allButtons.transform);

        // Everything under this root stays inactive, with no Awake or Start, until NMenu.Play
        // activates gameRoot.
        GameObject match = new GameObject("Match");
        NGameMenu gameMenu = Add<NGameMenu>("GameMenu", match.transform);
        gameMenu.wonWindow = Window("WonWindow", "You won!", match.transform);
        gameMenu.lostWindow = Window("LostWindow", "You lost", match.transform);
        GUICtrl hud = Add<GUICtrl>("HUD", match.transform);
        hud.p1HPBar = Add<UISlider>("P1Life", match.transform);
        hud.p2HPBar = Add<UISlider>("P2Life", match.transform);
        // Win icons are sprites whose behaviour is disabled, which ScreenText prints as off.
        hud.p1win1Txtr = WinIcon("P1Win1", match.transform);
        hud.p1win2Txtr = WinIcon("P1Win2", match.transform);
        hud.p2win1Txtr = WinIcon("P2Win1", match.transform);
        hud.p2win2Txtr = WinIcon("P2Win2", match.transform);
        hud.tmr = Add<UILabel>("Timer", match.transform);
        hud.buttons = Add<UISprite>("AttackButtons", match.transform).gameObject;
        hud.buttons.SetActive(false);
        hud.guide = Add<UISprite>("Guide", match.transform);
        hud.guide.gameObject.SetActive(false);
        hud.showGuide = true;
        InputInterface input = Add<InputInterface>("Controls", match.transform);
        input.joystickThreshold = 0.3f;
        Joystick stick = input.gameObject.AddComponent<Joystick>();
        stick.backgroundTexture = new Texture2D { name = "StickBase" };
        stick.foregroundTexture = new Texture2D { name = "StickKnob" };
        stick.fireButtonTexture = new Texture2D { name = "FireButton" };
        Add<SimpleAI>("AI", match.transform).AIPlayers = Players.Player2;
        menu.gameRoot = match;
        // Deactivated last; no component has been awoken yet, so no OnDisable runs.
        match.SetActive(false);
    }

    /// <summary>
    /// Runs one command, then its frames: at least one.
    /// </summary>
    public static void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Seconds become frames at 30 a second: wait 1 gives 30 frames, and wait 0.01
                    // gives 0.3, which rounds to 0 and is raised to 1, as a negative time is.
                    frames = Math.Max(1, (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameLength));
                    break;
                case "click":
                    // For click NMenu.Play, the type is found by name in the game's assembly, its
                    // first instance on an active object is taken, enabled or not, and the method
                    // is called with no arguments.
                    string[] target = words[1].Split('.');
                    UnityEngine.Object component = UnityEngine.Object.FindObjectOfType(typeof(NMenu).Assembly.GetType(target[0]));
                    if (component == null)
                        throw new ArgumentException("no live " + target[0]);
                    component.GetType().GetMethod(target[1]).Invoke(component, null);
                    break;
                case "touch":
                    // The first touch begins; a touch while one is held moves, and each Step turns
                    // the phase to Stationary after its frame.
                    TouchPhase phase = Input.touchCount == 0 ? TouchPhase.Began : TouchPhase.Moved;
                    Input.touches = new[] { new Touch { fingerId = 0, position = Point(words), phase = phase } };
                    break;
                case "release":
                    Input.touches = new Touch[0];
                    break;
                case "mouse":
                    Input.mousePosition = Point(words);
                    // The button stays down until mouseup; GetMouseButtonDown is true only in the
                    // first frame after it goes down.
                    Input.mouseButton = true;
                    break;
                case "mouseup":
                    Input.mouseButton = false;
                    break;
                case "key":
                    // The name must be a KeyCode member, such as Escape; the key is down only for
                    // the first frame that follows.
                    Input.keyDown = Enum.Parse<KeyCode>(words[1]);
                    break;
                case "hit":
                    // hit 2 250 takes 250 of player 2's life if a round is running, never going
                    // below 0.
                    UFE.DealDamage(int.Parse(words[1]), float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            // An exception from a method called by reflection arrives wrapped, so the inner one's
            // message is printed; the frames still run afterwards.
            Console.WriteLine("Cannot run '" + command + "': " + (e.InnerException ?? e).Message);
        }
        for (int i = 0; i < frames; i++)
            EngineLoop.Step(FrameLength);
    }

    /// <summary>
    /// Each active widget and what it shows, the fighters' places, and what OnGUI drew.
    /// </summary>
    public static string ScreenText()
    {
        StringBuilder text = new StringBuilder();
        // The time is stepped time, FrameLength for each frame, not the wall clock.
        text.AppendLine(string.Format("-- {0:0.00} s", Time.realtimeSinceStartup));
        // Only objects active in the hierarchy, in the order they were created; an object whose
        // components show nothing is left out.
        foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            List<string> shown = new List<string>();
            if (g.GetComponent<UILabel>() is UILabel label)
                shown.Add("\"" + label.text + "\"");
            if (g.GetComponent<UISlider>() is UISlider slider)
                shown.Add(string.Format("value {0:0.00}", slider.value));
            if (g.GetComponent<UISprite>() is UISprite sprite)
                shown.Add("sprite " + Colour(sprite.color) + (sprite.enabled ? "" : " off"));
            if (g.GetComponent<UITexture>() is UITexture texture)
                shown.Add("texture " + Colour(texture.color));
            if (g.GetComponent<LoadingRotate>())
                shown.Add(string.Format("angle {0:0}", g.transform.eulerAngles.z));
            if (g.GetComponent<Joystick>() is Joystick stick)
                shown.Add(string.Format("stick hor {0:0.00} vert {1:0.00}", stick.hor, stick.vert));
            if (g.GetComponent<ControlsScript>())
                shown.Add(string.Format("x {0:0.00}", g.transform.position.x));
            if (g.name.EndsWith("(Clone)"))
                shown.Add("preview");
            if (shown.Count > 0)
                text.AppendLine("  " + g.name + ": " + string.Join(", ", shown));
        }
        // The list is cleared at the start of each Step, so only the last frame's OnGUI drawing
        // shows.
        foreach ((string texture, Rect rect) in GUI.drawn)
            text.AppendLine(string.Format("  drawn {0} at ({1:0}, {2:0}) size {3:0}x{4:0}", texture, rect.x, rect.y, rect.width, rect.height));
        return text.ToString();
    }

    /// <summary>
    /// Makes a named object under parent, or at the root when parent is null, and adds one
    /// component, whose Awake waits for the next Step.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        return g.AddComponent<T>();
    }

    static GameObject Window(string name, string text, Transform parent)
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        label.gameObject.SetActive(false);
        return label.gameObject;
    }

    static UISprite WinIcon(string name, Transform parent)
    {
        UISprite icon = Add<UISprite>(name, parent);
        icon.enabled = false;
        return icon;
    }

    static CharacterInfoUFE Character(string name)
    {
        GameObject prefab = new GameObject(name + "Model");
        prefab.AddComponent<Animator>();
        prefab.AddComponent<HitBoxesScript>();
        return new CharacterInfoUFE { name = name, characterPrefab = prefab, lifePoints = 1000, currentLifePoints = 1000 };
    }

    static string[] Buttons(string player)
    {
        return Enumerable.Range(1, 6).Select(i => player + "Button" + i).Append(player + "Start").ToArray();
    }

    static Vector3 Point(string[] words)
    {
        // x and y come from the second and third words, and z is 0; a missing or malformed word
        // throws, which Run reports.
        return new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
    }

    static string Colour(Color c)
    {
        return string.Format("({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", c.r, c.g, c.b, c.a);
    }
}
