// The example plays the engine's part: it holds the menu scene (build index 0) and the mission
// scene (1), turns typed lines into the player's taps and the car's physics events, runs a frame
// after each line and prints the screen.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Seconds of game time per frame. Every accepted command ends with one such frame, so timers
    /// read afterwards are 0.1 s further on than the command alone makes them.
    /// </summary>
    public const float Step = 0.1f;
    const string Usage = "menu: next prev buy back level 1-3 | mission: drive crash gear time T good|bad TEXT pause resume rescue load 0|1 | wait S";

    /// <summary>
    /// Set when the menu scene is built. Once the mission loads, the manager is destroyed and
    /// compares equal to null under the engine's Object equality, which is how Do and Print tell
    /// the scenes apart.
    /// </summary>
    static MenuManager menu;
    static GameObject wall;
    static GameObject[] windows;

    static void Main()
    {
        // The first print shows the scene right after Awake; the frame that follows runs Start,
        // and the second print shows its result.
        Open(0);
        Print();
        Engine.Frame(Step);
        Print();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (Do(line))
                Print();
            else
                Console.WriteLine(Usage);
        }
        // As Unity does when the game quits.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Registers the scene builders in build order, 0 for the menu and 1 for the mission, so
    /// Engine.Load and Application.LoadLevel find them by index.
    /// </summary>
    static Program() => Engine.scenes.AddRange(new Action[] { Menu, Mission });

    public static void Open(int scene) => Engine.Load(scene);

    /// <summary>Carries out one command and runs a frame; false for one it does not take here.</summary>
    public static bool Do(string line)
    {
        // At most four parts: the fourth keeps the rest of the line, spaces included, so "time 30
        // good Bonus points" gives the message "Bonus points". With no second word,
        // ElementAtOrDefault gives null and TryParse fails.
        string[] w = line.Trim().Split(' ', 4);
        bool isNumber = int.TryParse(w.ElementAtOrDefault(1), out int n);
        GameController gc = GameController.Instance;
        bool inMenu = menu != null, inMission = gc != null;
        // Each case is guarded by the scene it needs; a command given in the other scene reaches
        // default and returns false, so Main prints Usage.
        switch (w[0])
        {
            case "next" when inMenu: menu.ChangeCar(1); break;
            case "prev" when inMenu: menu.ChangeCar(-1); break;
            case "buy" when inMenu: menu.BuyCar(); break;
            case "back" when inMenu: menu.ExitShop(); break;
            case "level" when inMenu && isNumber && n >= 1 && n <= 3: menu.ChooseLevel(n); break;
            case "drive" when inMission: Drive(gc); break;
            case "crash" when inMission:
                // The car hits a wall at 15 m/s and ends on its side.
                gc.player.SendMessage("OnCollisionEnter", new Collision { gameObject = wall, relativeVelocity = new Vector3(15, 0, 0) });
                gc.player.transform.rotation = Quaternion.Euler(0, gc.player.transform.rotation.eulerAngles.y, 90);
                break;
            case "gear" when inMission: gc.ChangeDir(); break;
            // The amount may be negative: "time -75 bad Crash" calls ChangeTimer(-75, false,
            // "Crash").
            case "time" when inMission && isNumber && w.Length == 4 && (w[2] == "good" || w[2] == "bad"): gc.ChangeTimer(n, w[2] == "good", w[3]); break;
            case "pause" when inMission: gc.SetTimeScale(0); break;
            case "resume" when inMission: gc.SetTimeScaleWithoutAds(1); break;
            case "rescue" when inMission: gc.Rescue(); break;
            case "load" when inMission && isNumber && n >= 0 && n <= 1: gc.LoadLevel(n); break;
            // The loop runs one frame fewer than n / Step, and the frame after the switch adds the
            // last: for wait 2, i runs 1 to 19, and those 19 frames plus 1 make two seconds at
            // time scale 1.
            case "wait" when isNumber && n > 0:
                for (int i = 1; i < n / Step; i++)
                    Engine.Frame(Step);
                break;
            default: return false;
        }
        // Without this frame, Start, Update and any due destroys would not have run before the
        // next Print.
        Engine.Frame(Step);
        return true;
    }

    /// <summary>The car drives to the point its arrow aims at, unless time is frozen.</summary>
    static void Drive(GameController gc)
    {
        if (Time.timeScale == 0)
            return;
        GameObject point = gc.currentPointsTrack[gc.numPoint];
        // Turning before moving makes the heading point from the old position to the target, which
        // is where the arrow aims.
        gc.player.transform.LookAt(point.transform);
        gc.player.transform.position = point.transform.position;
        // A frame runs between enter and exit, so the car is inside the point for one frame, as
        // when it drives through.
        gc.player.SendMessage("OnTriggerEnter", point.GetComponent<Collider>());
        Engine.Frame(Step);
        gc.player.SendMessage("OnTriggerExit", point.GetComponent<Collider>());
    }

    static void Print()
    {
        // Per active object: each Text as name and text, with its colour marked unless black (any
        // colour but red prints as green), and, through the Transform every object has, its name
        // in brackets if it is a window.
        var shown = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Select(c =>
            c is Text t ? t.name + ": " + t.text + (t.color == Color.black ? "" : t.color == Color.red ? " (red)" : " (green)")
            : c is Transform && windows.Contains(c.gameObject) ? "[" + c.name + "]" : null);
        Console.WriteLine(string.Join(" | ", shown.Where(s => s != null)));
        GameController gc = GameController.Instance;
        if (menu != null)
            Console.WriteLine("car on display: " + menu.cars.First(c => c.activeSelf).name);
        else
            Console.WriteLine("arrow heading " + gc.player.GetComponent<CarManager>().arrow.rotation.eulerAngles.y.ToString("0")
                + " at " + gc.currentPointsTrack[gc.numPoint].name + ", car rotation " + gc.player.transform.rotation.eulerAngles);
    }

    /// <summary>
    /// Parenting makes activeInHierarchy follow the parent's, so a child of an inactive window is
    /// hidden from Print and skipped by Frame.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var o = new GameObject(name);
        o.transform.SetParent(parent);
        o.SetActive(active);
        return o;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Obj(name, parent).AddComponent<T>();
    }

    static void Menu()
    {
        menu = Obj("MenuManager").AddComponent<MenuManager>();
        menu.cars = new[] { Obj("Car 0"), Obj("Car 1"), Obj("Car 2") };
        menu.boughtCars = new bool[menu.cars.Length];
        menu.WindowLoading = Obj("WindowLoading");
        // The menu window starts hidden and the loading window shown; after the first frame the
        // menu has swapped them, as the first test checks.
        menu.WindowMenu = Obj("WindowMenu", active: false);
        menu.windowload = Obj("windowload", active: false);
        Transform ui = menu.WindowMenu.transform;
        menu.moneyText = Add<Text>("coins", ui);
        menu.priceText = Add<Text>("price", Obj("price panel", ui).transform);
        menu.buyButton = Add<Button>("buy button", ui);
        menu.buyButtonText = Add<Text>("button", menu.buyButton.transform);
        menu.updateSkills = Add<UpdateSkills>("skills", ui);
        menu.updateSkills.skillTexts = new[] { Add<Text>("speed", ui), Add<Text>("grip", ui), Add<Text>("brakes", ui) };
        menu.world = Obj("world");
        // As a prefab, world is out of the scene and appears only in copies made by Instantiate.
        Engine.Prefab(menu.world);
        menu.url = Obj("url", active: false);
        windows = new[] { menu.WindowLoading, menu.WindowMenu, menu.windowload, menu.url };
    }

    static void Mission()
    {
        var gc = Obj("GameController").AddComponent<GameController>();
        gc.startTransform = new[] { Obj("start").transform };
        gc.cars = new GameObject[3];
        for (int i = 0; i < gc.cars.Length; i++)
        {
            GameObject car = gc.cars[i] = Obj("Car " + i);
            car.AddComponent<CarManager>().arrow = Obj("arrow " + i, car.transform).transform;
            car.AddComponent<RCCCarControllerV2>();
            Engine.Prefab(car);
        }
        // Track t holds t + 3 points: checkpoints, then the finish.
        gc.tracks = new GameObject[4];
        var points = new GameObject[4][];
        for (int t = 0; t < 4; t++)
        {
            gc.tracks[t] = Obj("track " + (t + 1), active: false);
            points[t] = new GameObject[t + 3];
            for (int p = 0; p < points[t].Length; p++)
            {
                string tag = p == t + 2 ? "finish" : "checkpoint";
                GameObject point = points[t][p] = Obj(tag == "finish" ? tag : tag + " " + (p + 1), gc.tracks[t].transform, false);
                point.tag = tag;
                point.AddComponent<Collider>();
                // x alternates between 40 and -30 times the track number, and z steps 60 per point
                // plus 10 per track: track 1 gets (40, 0, 0), (-30, 0, 60) and (40, 0, 120).
                point.transform.position = new Vector3((p % 2 == 0 ? 40 : -30) * (t + 1), 0, 60 * p + 10 * t);
            }
        }
        gc.trackPoints1 = points[0];
        gc.trackPoints2 = points[1];
        gc.trackPoints3 = points[2];
        gc.trackPoints4 = points[3];
        // Sized for the longest track, six points, so any track's points fit.
        gc.currentPointsTrack = new GameObject[points[3].Length];

        gc.wndGame = Obj("wndGame");
        Transform hud = gc.wndGame.transform;
        gc.checkPointsCount = Add<Text>("checkpoints", hud);
        gc.missionTimerText = Add<Text>("timer", hud);
        // One label serves both fields, so both writes land on it.
        gc.moneyText = gc.missionAmountText = Add<Text>("coins", hud);
        gc.gasImage = Add<Image>("gas", hud);
        gc.breakImage = Add<Image>("brake", hud);
        // Forward gear to start: gas and D shown, brake and R hidden; the gear command swaps all
        // four.
        gc.breakImage.enabled = false;
        gc.armD = Obj("D", hud);
        gc.armR = Obj("R", hud, false);
        gc.wndWin = Obj("wndWin", active: false);
        gc.wndLose = Obj("wndLose", active: false);
        gc.missionAmountTextInLose = Add<Text>("coins earned", gc.wndLose.transform);
        wall = Obj("wall");

        var info = Obj("TimeInfo").AddComponent<TimeInfo>();
        info.timeText = Add<Text>("time", info.transform);
        info.icon = Add<Image>("icon", info.transform);
        info.timeIcons = new[] { new Sprite { name = "good" }, new Sprite { name = "bad" } };
        info.messageText = Add<Text>("message", info.transform);
        info.messageColor = new[] { Color.green, Color.red };
        // The popup exists only as copies from Instantiate.
        Engine.Prefab(info.gameObject);
        gc.timeInfo = info.gameObject;
        windows = new[] { gc.wndGame, gc.armD, gc.armR, gc.wndWin, gc.wndLose };
    }
}
