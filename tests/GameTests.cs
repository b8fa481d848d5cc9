/*
 * End-to-end tests that run the game as a separate process, feed it one command per line and check
 * the text screens it prints. Play starts the host with the test's PlayerPrefs path, so two Play
 * calls in one test share saved state: the second run shows what the first one kept. Screens
 * splits the output at each "scene: " header. Shown and Car read single lines out of a screen.
 * Expected values follow from a fresh file: 25,000 cash, car 0, map 1.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test starts the game as a player does, with its own empty PlayerPrefs file, types the
/// commands and reads the screens that `show` printed.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Text colours appear at the end of a line after the value, so tests match them with Contains
    /// rather than Shown.
    /// </summary>
    private const string Green = "RGBA(0, 1, 0, 1)";
    private const string Grey = "RGBA(0.5, 0.5, 0.5, 1)";
    /// <summary>
    /// xUnit builds a new instance per test, so every test gets its own unused path, while calls
    /// inside one test reuse it.
    /// </summary>
    private readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

    private string Play(params string[] commands)
    {
        // Both pipes are redirected so the test can script input and capture every screen.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        start.ArgumentList.Add(prefs);
        using var process = Process.Start(start);
        // Reading starts before any command is written. Otherwise a run with thousands of shows
        // could fill the output pipe and block the host while the test blocks on writing.
        var output = process.StandardOutput.ReadToEndAsync();
        foreach (var command in commands)
        {
            process.StandardInput.WriteLine(command);
        }
        // Closing input marks the end of the script; the host is expected to exit then, or
        // WaitForExit would hang.
        process.StandardInput.Close();
        process.WaitForExit();
        return output.Result;
    }

    /// <summary>
    /// The chunk before the first header holds only log lines, so it is skipped. Each remaining
    /// screen begins with its scene name, such as "Map2" or "Menu".
    /// </summary>
    private static string[] Screens(string output) => output.Split("scene: ").Skip(1).ToArray();

    /// <summary>What a screen shows for a name; a Text's colour is cut off.</summary>
    private static string Shown(string screen, string name) =>
        Regex.Match(screen, "^" + Regex.Escape(name) + ": (.*?)( RGBA\\(.*)?$", RegexOptions.Multiline).Groups[1].Value;

    /// <summary>
    /// Takes every number on the "car" line in order. Tests compare element 0 with the max speed
    /// and measure traffic z against element 3. If the line is missing, the array is empty.
    /// </summary>
    private static float[] Car(string screen) =>
        Regex.Matches(Shown(screen, "car"), @"-?[\d.]+").Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();

    /// <summary>
    /// Shown returns "" when no line matches, as well as for an empty value.
    /// </summary>
    [Fact]
    public void FirstStartSeedsTheCarsAndGrantsCashOnce()
    {
        var first = Play("show", "SelectColor 1", "wait 1", "show");
        var screens = Screens(first);
        Assert.Equal("25,000", Shown(screens[0], "textCash"));
        Assert.Equal("220", Shown(screens[0], "sliderMaxSpeed"));
        Assert.Equal("off", Shown(screens[0], "imageColorLock[0]"));
        // The two spaces mean an empty value followed by the colour, which Shown would cut off.
        Assert.Contains("textSensor:  " + Green, screens[0]);
        Assert.Single(Regex.Matches(first, "Login Sucess"));
        Assert.Equal("24,000", Shown(screens[1], "textCash"));

        // A second start on the same file must not grant cash again, and must keep the 1,000 paid
        // for colour 1.
        Assert.Equal("24,000", Shown(Screens(Play("show"))[0], "textCash"));
    }

    [Fact]
    public void BrowsingWrapsThroughTheCarsAndShowsWhatEachNeeds()
    {
        // From car 0, LoadLeftCar wraps to cars[9]. Two rights then land on car 1, whose BuyCar is
        // refused. One more right shows car 2 as buyable. A right and three lefts then return to
        // car 0.
        var output = Play("LoadLeftCar", "show", "LoadRightCar", "LoadRightCar", "BuyCar", "show", "LoadRightCar", "show", "LoadRightCar", "LoadLeftCar", "LoadLeftCar", "LoadLeftCar", "show");
        var screens = Screens(output);
        Assert.Equal("on", Shown(screens[0], "cars[9]"));
        Assert.Equal("-589,000", Shown(screens[0], "textCarPrice"));
        Assert.Equal("444", Shown(screens[0], "sliderMaxSpeed"));
        Assert.Equal("on", Shown(screens[0], "buttonCarLocked"));
        Assert.Equal("off", Shown(screens[1], "cars[9]"));
        Assert.Equal("-26,400", Shown(screens[1], "textCarPrice"));
        Assert.Contains("refused", output);
        Assert.Equal("materialColors0", Shown(screens[1], "body1"));
        Assert.Equal("on", Shown(screens[2], "buttonBuyCar"));
        Assert.Equal("off", Shown(screens[2], "buttonCarLocked"));
        Assert.Equal("on", Shown(screens[3], "cars[0]"));
        Assert.Equal("on", Shown(screens[3], "buttonGameModes"));
        // The owned start car shows no price.
        Assert.Equal("", Shown(screens[3], "textCarPrice"));
    }

    [Fact]
    public void BuyingACarTakesItsPriceOnceAndSelectsIt()
    {
        // The first BuyCar pays 24,700 of 25,000; the second is refused.
        var output = Play("LoadRightCar", "LoadRightCar", "BuyCar", "wait 1", "BuyCar", "wait 1", "show");
        var screen = Screens(output)[0];
        Assert.Contains("refused", output);
        // The "0,000" format pads small sums, so 300 shows as "0,300".
        Assert.Equal("0,300", Shown(screen, "textCash"));
        Assert.Equal("off", Shown(screen, "buttonBuyCar"));
        Assert.Equal("on", Shown(screen, "buttonGameModes"));

        var next = Screens(Play("show"))[0];
        Assert.Equal("on", Shown(next, "cars[2]"));
        Assert.Equal("0,300", Shown(next, "textCash"));
    }

    [Fact]
    public void PaintPreviewsOnAnyCarAndIsBoughtOnlyForAnOwnedOne()
    {
        // Colour 3 on the owned car 0 costs 1,000. SelectColor 2 on car 1 only previews: the lock
        // stays on and cash stays 24,000. Car 0 keeps colour 0 from the SelectColor 0 issued
        // before moving right.
        var screens = Screens(Play("SelectColor 3", "wait 1", "show", "SelectColor 0", "LoadRightCar", "SelectColor 2", "wait 1", "show", "LoadLeftCar", "show"));
        Assert.Equal("materialColors3", Shown(screens[0], "body0"));
        Assert.Equal("off", Shown(screens[0], "imageColorLock[3]"));
        Assert.Equal("24,000", Shown(screens[0], "textCash"));
        Assert.Equal("materialColors2", Shown(screens[1], "body1"));
        Assert.Equal("on", Shown(screens[1], "imageColorLock[2]"));
        Assert.Equal("24,000", Shown(screens[1], "textCash"));
        Assert.Equal("materialColors0", Shown(screens[2], "body0"));
    }

    [Fact]
    public void UpgradesCostTheirLevelAndStopAtFive()
    {
        // Speed levels cost 1,000 to 5,000, 15,000 in all, and the sixth try is refused. The first
        // torque level adds 1,000, so 25,000 - 16,000 = 9,000. Five speed levels raise 220 by 35
        // each to 395.
        var commands = Enumerable.Repeat("BuyUpgrade 0", 6).Append("BuyUpgrade 1").Append("wait 1").Append("show");
        var screen = Screens(Play(commands.ToArray()))[0];
        Assert.Equal("9,000", Shown(screen, "textCash"));
        Assert.Equal("395", Shown(screen, "sliderMaxSpeed"));
        Assert.Equal("MAX", Shown(screen, "textSpeedUCash"));
        Assert.Equal("2700", Shown(screen, "sliderMaxTorque"));
        Assert.Equal("2000", Shown(screen, "textTorqueUCash"));
    }

    [Fact]
    public void MapsAreBoughtWhenAffordableAndStartTheirRace()
    {
        // One map command is refused, and a purchase takes 10,000. The second screen is the race
        // scene SelectMap 2 loads.
        var output = Play("ButtonGameModes", "BuyMap 2", "BuyMap 1", "wait 1", "show", "SelectMap 3", "SelectMap 2", "show");
        var screens = Screens(output);
        Assert.Equal("on", Shown(screens[0], "panelGameModes"));
        Assert.Equal("off", Shown(screens[0], "panelMain"));
        Assert.Equal("off", Shown(screens[0], "mapLocks[0]"));
        Assert.Equal("on", Shown(screens[0], "mapLocks[1]"));
        Assert.Equal("15,000", Shown(screens[0], "textCash"));
        Assert.Contains("refused", output);
        Assert.StartsWith("Map2", screens[1]);
    }

    [Fact]
    public void OptionsSwitchPanelsAndKeepControlAndAutoAcceleration()
    {
        // The second OpenClosePanelOptions, sent from the licences panel, goes back to options.
        // Speed above zero with no gas command shows auto acceleration at work.
        var screens = Screens(Play("OpenClosePanelOptions", "OpenLincenses", "OpenClosePanelOptions", "show",
            "SelectControl 1", "sensitivity 0.7", "AccelerationAutoOnOff true", "show", "SelectMap 1", "wait 3", "show"));
        Assert.Equal("on", Shown(screens[0], "panelOptions"));
        Assert.Equal("off", Shown(screens[0], "panelLicenses"));
        Assert.Equal("off", Shown(screens[0], "objectCash"));
        // The host prints 0.7 without a leading zero.
        Assert.Equal(".7", Shown(screens[1], "textSliderSensitivityRate"));
        Assert.Contains("textButton:  " + Green, screens[1]);
        Assert.Contains("textSensor:  " + Grey, screens[1]);
        Assert.Contains("textAutoAccelerationOn:  " + Green, screens[1]);
        Assert.True(Car(screens[2])[0] > 0f);

        // The new run on the same file keeps the control choice and auto acceleration.
        var next = Screens(Play("show"))[0];
        Assert.Contains("textButton:  " + Green, next);
        Assert.Contains("textAutoAccelerationOn:  " + Green, next);
    }

    [Fact]
    public void LeaderboardsSignInAndShowTheBoards()
    {
        var output = Play("GPSLeaderboards");
        Assert.Contains("Login Sucess", output);
        Assert.Contains("leaderboards", output);
    }

    [Fact]
    public void StoreLinksOpenTheGamesMarketPage()
    {
        var output = Play("RateUs", "ButtonSuggestion");
        // Each command opens the page once, so two matches are expected.
        Assert.Equal(2, Regex.Matches(output, "open market://details\\?id=com.example.highway.racers").Count);
    }

    [Fact]
    public void RaceStartsWithTheSavedCarTuningAndPaintAndSpawnsTraffic()
    {
        // The same two-command array is repeated, giving 4000 screens about 0.01 s apart.
        var frames = Enumerable.Repeat(new[] { "wait 0.01", "show" }, 4000).SelectMany(frame => frame);
        var screens = Screens(Play(new[] { "SelectColor 2", "BuyUpgrade 0", "wait 1", "SelectMap 1", "show", "gas 1", "wait 15", "show" }.Concat(frames).ToArray()));
        Assert.Equal("materialColors2", Shown(screens[0], "body0"));
        Assert.Equal(new[] { 0f, 0f, 1.2f, 20f }, Car(screens[0]));
        Assert.Equal(255f, Car(screens[1])[0]);
        Assert.Contains("traffic ", screens[1]);

        // Frame by frame, a traffic car on the road only moves on: new rows take free cars alone,
        // even when the pool runs out.
        var ahead = screens.Skip(1).Select(screen => Regex.Matches(screen, @"^traffic (\d+): lane \d+, z ([-\d.]+)", RegexOptions.Multiline)
            .ToDictionary(m => m.Groups[1].Value, m => float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) - Car(screen)[3])).ToArray();
        for (int i = 1; i < ahead.Length; i++)
        {
            Assert.All(ahead[i].Where(car => ahead[i - 1].ContainsKey(car.Key)), car => Assert.True(car.Value - ahead[i - 1][car.Key] < 10f, "traffic " + car.Key + " jumped ahead"));
        }
    }

    [Fact]
    public void SpeedScoresDistanceCountsAndTheWorldShiftsBack()
    {
        // Steering off to the side keeps the car away from traffic, so only speed scores.
        var screens = Screens(Play("SelectMap 1", "gas 1", "steer 1", "wait 5", "steer 0", "wait 5", "show", "wait 10", "show", "wait 15", "show"));
        // Both values are whole numbers on the HUD; the gain must be a positive multiple of 44.
        int before = int.Parse(Shown(screens[0], "textTotalScore")), after = int.Parse(Shown(screens[1], "textTotalScore"));
        Assert.Equal(220f, Car(screens[0])[0]);
        Assert.True(after > before && (after - before) % 44 == 0);
        // After 35 s at 220, z below 1220 means the world was shifted back while distance kept
        // counting.
        Assert.True(Car(screens[2])[3] < 1220f);
        Assert.True(float.Parse(Shown(screens[2], "textDistance"), CultureInfo.InvariantCulture) > 1.2f);
    }

    [Fact]
    public void PassingTrafficInTheNextLaneScoresANearMiss()
    {
        var screen = Screens(Play("SelectMap 1", "gas 1", "wait 7", "gas 0", "wait 30", "show"))[0];
        Assert.Equal("on +150", Shown(screen, "textAddedScore"));
    }

    [Fact]
    public void CollisionsWearTheCarDownUntilTheRunEndsAndPays()
    {
        // The same run is played twice. The first ends in a screen, a sign-in and a menu screen;
        // the second comes after the menu.
        string[] run = { "SelectMap 1", "gas 1", "wait 7", "gas 0", "steer -1", "wait 0.2", "steer 0", "wait 120" };
        var output = Play(run.Concat(new[] { "show", "GPSLeaderboards", "MainMenu", "show" }).Concat(run).ToArray());
        var screens = Screens(output);
        int score = int.Parse(Shown(screens[0], "textEndScore"));
        Assert.Equal("on", Shown(screens[0], "endGame"));
        Assert.Equal("off", Shown(screens[0], "uiControls"));
        Assert.True(float.Parse(Shown(screens[0], "sliderDamage"), CultureInfo.InvariantCulture) <= 0f);
        Assert.Equal(0f, Car(screens[0])[0]);
        // The reward is half the score with integer division, so 301 pays 150.
        Assert.Equal((score / 2).ToString(), Shown(screens[0], "textEndMoney"));
        Assert.Contains("LEADERBOARD_MAP_I_ID: " + score, output);
        Assert.Equal((25000 + score / 2).ToString("0,000"), Shown(screens[1], "textCash"));
        Assert.Equal(score.ToString(), Shown(screens[1], "textScores[0]"));
        // runs[0] covers the first run up to the menu screen; runs[1] covers everything after it,
        // including the second run.
        var runs = output.Split("scene: Menu");
        Assert.DoesNotContain("ad shown", runs[0]);
        Assert.Contains("ad shown", runs[1]);
    }

    [Fact]
    public void PauseHoldsTheRaceUntilResumedAndRestartAndMenuLeaveIt()
    {
        var output = Play("SelectMap 1", "gas 1", "wait 2", "PauseResumeGame", "show", "gas 1", "wait 5", "show", "PauseResumeGame", "show",
            "Restart", "show", "GPSLeaderboards", "RateUs", "MainMenu", "show");
        var screens = Screens(output);
        Assert.Equal("on", Shown(screens[0], "pauseGame"));
        Assert.Equal("off", Shown(screens[0], "uiControls"));
        Assert.Contains("refused", output);
        // Position is compared to one decimal place. The gas sent while paused is refused, and z
        // does not change across the 5 s wait.
        Assert.Equal(Car(screens[0])[3], Car(screens[1])[3], 1);
        Assert.Equal("off", Shown(screens[2], "pauseGame"));
        Assert.Equal("on", Shown(screens[2], "uiControls"));
        // Restart puts the car back at the values a new race starts with.
        Assert.Equal(new[] { 0f, 0f, 1.2f, 20f }, Car(screens[3]));
        Assert.Contains("leaderboards", output);
        Assert.Contains("open market://details?id=", output);
        Assert.StartsWith("Menu", screens[4]);
    }

    [Fact]
    public void BrakeLightsFollowTheBrake()
    {
        var screens = Screens(Play("SelectMap 1", "gas 1", "wait 3", "gas 0", "brake 1", "wait 0.3", "show", "brake 0", "wait 0.3", "show"));
        // The brake state is printed as text at the end of the car line.
        Assert.EndsWith("brake lights on", Shown(screens[0], "car"));
        Assert.EndsWith("brake lights off", Shown(screens[1], "car"));
    }
}
