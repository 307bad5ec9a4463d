/*
 * Exercises the menu and the mission through the same typed commands as the example, then reads
 * MenuManager, GameController and PlayerPrefs directly. Each case starts from cleared prefs and a
 * freshly loaded scene. Start seeds the prefs before loading, so the scripts read them on
 * start-up, and it runs one frame so Start has run before any assertion. Do fails the case when a
 * command is not taken in the current scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, since the engine stand-in's state is static.
public class GameTests
{
    /// <summary>
    /// Looked up on each use, so after a scene load it gives the new manager, or null in the
    /// mission.
    /// </summary>
    static MenuManager Menu => Object.FindObjectOfType<MenuManager>();
    static GameController Gc => GameController.Instance;

    static void Start(int scene, params (string key, int value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var p in prefs)
            PlayerPrefs.SetInt(p.key, p.value);
        Program.Open(scene);
        Engine.Frame(Program.Step);
    }

    static void Do(params string[] lines)
    {
        foreach (string line in lines)
            Assert.True(Program.Do(line));
    }

    [Fact]
    public void MenuStartLoadsSavedCoinsCarAndOwnedCars()
    {
        // Car 0 reads as owned though boughtCar_0 is stored as 0, while car 1, never stored, reads
        // as not owned; carId 2 puts that car on display.
        Start(0, ("money", 700), ("carId", 2), ("boughtCar_0", 0), ("boughtCar_2", 1));
        Assert.Equal("700", Menu.moneyText.text);
        Assert.Equal(new[] { true, false, true }, Menu.boughtCars);
        Assert.Equal(new[] { false, false, true }, Menu.cars.Select(c => c.activeSelf));
        Assert.True(Menu.WindowMenu.activeSelf && !Menu.WindowLoading.activeSelf);
    }

    [Fact]
    public void BrowsingWrapsAndShowsPriceAndSkills()
    {
        // prev from car 0 wraps to car 2; its stored level 4 fills the second skill slot, and its
        // price is 2000.
        Start(0, ("skill_2_1", 4));
        Do("prev");
        Assert.True(Menu.cars[2].activeSelf);
        Assert.Equal(new[] { "0", "4", "0" }, Menu.updateSkills.skillTexts.Select(t => t.text));
        Assert.Equal("2000", Menu.priceText.text);
        Do("next");
        Assert.True(Menu.selectedCarId == 0 && Menu.cars[0].activeSelf);
    }

    [Fact]
    public void BuyingTakesThePriceOnlyWhenCoinsSuffice()
    {
        Start(0, ("money", 1600));
        // Car 1 costs 1500: 1600 coins leave 100, so car 2 at 2000 is out of reach and the second
        // buy changes nothing.
        Do("next", "buy");
        Assert.Equal(new[] { 100, 1, 1 }, new[] { "money", "carId", "boughtCar_1" }.Select(k => PlayerPrefs.GetInt(k)));
        Do("next", "buy");
        Assert.True(Menu.money == 100 && !Menu.boughtCars[2] && Menu.carId == 1);
    }

    [Fact]
    public void OwnedCarIsSelectedThenPlayLoadsTheMissionNextFrame()
    {
        Start(0, ("boughtCar_1", 1));
        Do("next");
        Assert.Equal("SELECT", Menu.buyButtonText.text);
        Do("buy");
        Assert.Equal("PLAY", Menu.buyButtonText.text);
        // The load is only requested; the mission replaces the menu at the start of the next
        // frame.
        Menu.BuyCar();
        Assert.True(Menu.windowload.activeSelf && Gc == null);
        Engine.Frame(Program.Step);
        Assert.Equal(1, Gc.carId);
    }

    [Fact]
    public void ExitShopShowsTheChosenCarAndChooseLevelStoresComplexity()
    {
        Start(0);
        Do("next", "back", "level 3");
        Assert.Equal(new[] { true, false, false }, Menu.cars.Select(c => c.activeSelf));
        Assert.Equal(0, Menu.selectedCarId);
        Assert.Equal(3, PlayerPrefs.GetInt("complexity"));
    }

    [Fact]
    public void MissionSpawnsTheSavedCarOnTheTrackOfTheComplexity()
    {
        // With no complexity stored, the mission uses track 1 and a 180 s timer.
        Start(1, ("carId", 2));
        Assert.Equal("arrow 2", Gc.player.GetComponent<CarManager>().arrow.name);
        Assert.Equal(Gc.startTransform[0].position, Gc.player.transform.position);
        Assert.True(Gc.missionTimerMax == 180 && Gc.tracks[0].activeSelf && Gc.trackPoints1[0].activeSelf);
        Assert.Equal(Gc.trackPoints1, Gc.currentPointsTrack.Take(3));

        var seen = new HashSet<int>();
        // Complexity 2 picks track 2 or 3 at random; twenty loads are taken to see both.
        for (int i = 0; i < 20; i++)
        {
            Start(1, ("complexity", 2));
            seen.Add(Gc.numTrack);
            GameObject[] points = Gc.numTrack == 1 ? Gc.trackPoints2 : Gc.trackPoints3;
            Assert.True(Gc.missionTimerMax == 240 && Gc.tracks[Gc.numTrack].activeSelf);
            Assert.Equal(points, Gc.currentPointsTrack.Take(points.Length));
            Assert.Equal("0 / " + points.Length, Gc.checkPointsCount.text);
        }
        Assert.Equal(2, seen.Count);

        Start(1, ("complexity", 3));
        Assert.True(Gc.missionTimerMax == 360 && Gc.tracks[3].activeSelf);
        Assert.Equal(Gc.trackPoints4, Gc.currentPointsTrack);
    }

    [Fact]
    public void CheckpointHidesItselfShowsTheNextAndPays()
    {
        Start(1);
        Transform arrow = Gc.player.GetComponent<CarManager>().arrow;
        GameObject[] p = Gc.trackPoints1;
        // Each drive reaches the next checkpoint at 5 coins apiece, so two give 10 and the counter
        // reads 2 / 3.
        for (int i = 0; i < 2; i++)
        {
            // The car turns to face the point to reach as it drives there.
            float aim = arrow.rotation.eulerAngles.y;
            Do("drive");
            Assert.Equal(aim, Gc.player.transform.rotation.eulerAngles.y, 2);
        }
        Assert.True(p[2].activeSelf && !p[1].activeSelf);
        Assert.Equal(10, Gc.money);
        Assert.Equal("2 / 3", Gc.checkPointsCount.text);
    }

    [Fact]
    public void FinishWinsOncePaysAndSavesAndFreezes()
    {
        Start(1, ("money", 10));
        // Two checkpoints and the finish: 10 starting coins plus 5 + 5 plus 100 for the win make
        // the 120 saved; two more seconds change neither coins nor timer.
        Do("drive", "drive", "drive");
        Assert.True(Gc.wndWin.activeSelf);
        Assert.Equal(120, PlayerPrefs.GetInt("money"));
        float timer = Gc.missionTimer;
        Do("wait 2");
        Assert.True(Gc.money == 120 && Gc.missionTimer == timer);
    }

    [Fact]
    public void TimerBlinksInTheLastThirdAndLosesOnceAtZero()
    {
        Start(1);
        // About 118 s of the 180 have passed, leaving a little over 61 s, shown as 01:01 and still
        // black; two more seconds go into the last 60 s, where it turns red.
        Do("drive", "wait 118");
        Assert.Equal("01:01", Gc.missionTimerText.text);
        Assert.Equal(Color.black, Gc.missionTimerText.color);
        Do("wait 2");
        Assert.Equal(Color.red, Gc.missionTimerText.color);
        Do("wait 1");
        // Over seven frames, 0.7 s, the colour returns to black at least once, since the timer
        // blinks.
        Assert.Contains(Color.black, Enumerable.Range(0, 7).Select(_ => { Engine.Frame(Program.Step); return Gc.missionTimerText.color; }).ToList());

        var log = new StringWriter();
        System.Console.SetOut(log);
        // The extra second carries the timer past zero; the lose window pays the 5 coins of the
        // one checkpoint, and a single ad line shows the loss was handled once.
        Do("wait 60", "wait 1");
        Assert.True(Gc.wndLose.activeSelf);
        Assert.Equal("5", Gc.missionAmountTextInLose.text);
        Assert.Equal(5, PlayerPrefs.GetInt("money"));
        Assert.Single(log.ToString().Split('\n'), l => l == "Ad: lose");
    }

    [Fact]
    public void ControlsSwapGearChangeTimePauseAndRescue()
    {
        Start(1);
        Do("gear");
        Assert.True(Gc.armR.activeSelf && Gc.breakImage.enabled && !Gc.armD.activeSelf && !Gc.gasImage.enabled);

        float timer = Gc.missionTimer;
        Do("time -75 bad Crash");
        TimeInfo info = Object.FindObjectOfType<TimeInfo>();
        // The 75 s taken plus the 0.1 s frame that ends the command.
        Assert.Equal(timer - 75 - Program.Step, Gc.missionTimer, 3);
        Assert.Equal(new[] { "01:15", "Crash" }, new[] { info.timeText.text, info.messageText.text });
        Assert.True(info.messageText.color == Color.red && info.icon.sprite == info.timeIcons[1]);
        Do("wait 2");
        // The popup is destroyed within two seconds and then compares equal to null.
        Assert.True(info == null);
        Do("time 30 good Bonus");
        info = Object.FindObjectOfType<TimeInfo>();
        Assert.True(info.messageText.color == Color.green && info.icon.sprite == info.timeIcons[0]);

        Do("pause");
        timer = Gc.missionTimer;
        Do("wait 1");
        Assert.Equal(timer, Gc.missionTimer);
        Do("resume", "drive");
        float heading = Gc.player.transform.rotation.eulerAngles.y;
        // crash tips the car onto its side; rescue stands it up with the heading it had.
        Do("crash", "rescue");
        Assert.Equal(new Vector3(0, heading, 0), Gc.player.transform.rotation.eulerAngles);
    }

    [Fact]
    public void LoadLevelGoesToTheMenuAndASecondMissionCountsItsOwnCheckpoints()
    {
        Start(1);
        GameController first = Gc;
        Do("drive", "load 0");
        Assert.True(Menu != null && Gc == null);
        Do("buy");
        Assert.NotSame(first, Gc);
        // The new mission counts from zero, not from the first mission's checkpoint, so three
        // drives again give 2 / 3 and a win.
        Do("drive", "drive", "drive");
        Assert.Equal("2 / 3", Gc.checkPointsCount.text);
        Assert.True(Gc.wndWin.activeSelf);
    }
}
