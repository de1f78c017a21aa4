/*
 * Runs the example as a child process in a working directory of its own, writes commands to its
 * standard input and checks the show screens and log lines it prints. Play sends every command at
 * once and returns all output; Save seeds the PlayerPrefs.json the stub engine reads at startup,
 * so a run can begin from any points, purchase count, level and bought bars. Seen and Bar pull one
 * labelled value per show out of that output, and a test that calls Play twice sees the save its
 * first run left.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The game keeps its state in static fields, so each test plays it as its users do: it starts the
/// example in a working directory of its own (the save lives there), types commands and reads the
/// screens and log lines it prints.
/// </summary>
public class GameTests
{
  /// <summary>
  /// xUnit makes a new instance for each test, so each test gets its own directory and save file;
  /// the two Play calls inside one test share it.
  /// </summary>
  readonly string dir = Directory.CreateTempSubdirectory().FullName;

  string Play(params string[] commands)
  {
    ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
    {
      WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true
    };
    using Process game = Process.Start(start);
    // Input is closed right after the commands, so the example's read loop ends and ReadToEnd
    // returns once the process exits.
    game.StandardInput.Write(string.Join("\n", commands) + "\n");
    game.StandardInput.Close();
    string output = game.StandardOutput.ReadToEnd();
    game.WaitForExit();
    return output;
  }

  /// <summary>The value of one screen line in each `show`, in order.</summary>
  static string[] Seen(string output, string line) =>
    Regex.Matches(output, "^" + line + ": (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

  /// <summary>What bar n shows in each `show`.</summary>
  static char[] Bar(string output, int n) => Seen(output, "bars").Select(bars => bars.Replace(" ", "")[n]).ToArray();

  /// <summary>
  /// The save is a JSON string stored under the key userID; isBuyArr holds 100 flags, true at each
  /// index in bought, so Save(50, 5, 3, 2, 60) marks bars 2 and 60.
  /// </summary>
  void Save(int point, int buyCount, int level, params int[] bought)
  {
    string isBuyArr = string.Join(",", Enumerable.Range(0, 100).Select(i => bought.Contains(i) ? "true" : "false"));
    string save = $"{{\"point\":{point},\"buyCount\":{buyCount},\"isBuyArr\":[{isBuyArr}],\"level\":{level}}}";
    File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), JsonSerializer.Serialize(new Dictionary<string, string> { ["userID"] = save }));
  }

  /// <summary>
  /// Repeat(2, "a", "b") gives a, b, a, b.
  /// </summary>
  static string[] Repeat(int times, params string[] commands) => Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();

  [Fact]
  public void Launch_FirstRunShowsAnUnboughtGridLevelOneAndTheHint()
  {
    // The directory is new, so there is no PlayerPrefs.json to load.
    string output = Play("show");
    Assert.Equal(new[] { "1" }, Seen(output, "level"));
    Assert.Equal(new[] { "0" }, Seen(output, "points"));
    // show prints the ad effect line bare, so it is matched as a whole line.
    Assert.Contains("\nadEffect = 1\n", output);
    Assert.Equal(new[] { "on" }, Seen(output, "ad button"));
    // Four groups of 25 dots: no bar is bought.
    Assert.Equal(new[] { string.Join(" ", Enumerable.Repeat(new string('.', 25), 4)) }, Seen(output, "bars"));
    Assert.Equal(new[] { "on" }, Seen(output, "hint"));
  }

  [Fact]
  public void Launch_WithASaveBringsBackPointsPriceBarsAndLevel()
  {
    // tap runs no frame, so the second show already lists the window tap 0 opened, asking 15.
    Save(50, 5, 3, 2, 60);
    string output = Play("show", "tap 0", "show");
    Assert.Equal(new[] { "3", "3" }, Seen(output, "level"));
    Assert.Equal("50", Seen(output, "points")[0]);
    Assert.Equal(new[] { '.', '0', '0' }, new[] { Bar(output, 0)[0], Bar(output, 2)[0], Bar(output, 60)[0] });
    Assert.Equal(new[] { "none", "15" }, Seen(output, "buy window"));
    Assert.Equal("off", Seen(output, "hint")[0]);
  }

  [Fact]
  public void TapBar_OpensOneWindowAtATimeAndNoneOnABoughtBar()
  {
    // tap 5 comes while bar 0's window is open and opens none; buy acts on the newest window,
    // still bar 0's, so bar 0 is bought and bar 5 stays '.', and the last tap 0 on a bought bar
    // opens nothing.
    string output = Play("tap 0", "wait 0.1", "show", "tap 5", "buy", "wait 0.5", "tap 0", "show");
    Assert.Equal(new[] { "0", "none" }, Seen(output, "buy window"));
    Assert.Equal(new[] { "off", "off" }, Seen(output, "hint"));
    Assert.NotEqual('.', Bar(output, 0)[1]);
    Assert.Equal('.', Bar(output, 5)[1]);
  }

  [Fact]
  public void Buy_ChargesThePriceLightsTheBarAndClosesTheWindow()
  {
    // The second buy presses the button of the window that is fading out: it charges nothing.
    Save(10, 0, 1);
    // Points go from 10 to 7 with the first buy and stay at 7; after one purchase, tap 2's window
    // asks 6.
    string output = Play("tap 0", "buy", "tap 1", "show", "buy", "buy", "wait 0.5", "show", "tap 2", "show");
    Assert.Equal(new[] { "3", "none", "6" }, Seen(output, "buy window"));
    Assert.Equal(new[] { "10", "7", "7" }, Seen(output, "points"));
    Assert.Equal(new[] { '0', '2', '2' }, Bar(output, 0));
    Assert.Equal(new[] { '.', '2', '2' }, Bar(output, 1));
  }

  [Fact]
  public void Buy_WithTooFewPointsKeepsPointsPriceAndWindow()
  {
    // On a fresh start bar 0's window asks 0, so the first buy succeeds with no points; bar 1's
    // window then asks 3 and stays open.
    string output = Play("tap 0", "buy", "tap 1", "buy", "wait 0.5", "show");
    Assert.Equal(new[] { "3" }, Seen(output, "buy window"));
    Assert.Equal(new[] { "0" }, Seen(output, "points"));
    Assert.Equal(new[] { '.' }, Bar(output, 1));
  }

  [Fact]
  public void Close_FadesTheWindowAwayAndFreesTheLock()
  {
    // wait 0.1 and wait 0.2 are 6 and 12 frames: the closed window is still listed, asking 0,
    // after the first and gone after the second.
    string output = Play("tap 0", "close", "wait 0.1", "show", "wait 0.2", "show", "tap 1", "buy", "wait 0.3", "show");
    Assert.Equal(new[] { "0", "none", "none" }, Seen(output, "buy window"));
    Assert.Equal(new[] { '.', '.', '1' }, Bar(output, 1));
  }

  [Fact]
  public void Earn_BoughtBarsFillAndPayTwoPointsAndAJewelEach()
  {
    Save(3, 0, 1);
    // No frame runs before wait 1, so bars 0 and 1 fill in step and show the same digit at 1 s,
    // 2.3 s and 4.2 s.
    string output = Play("tap 0", "buy", "tap 1", "buy", "wait 1", "show", "wait 1.3", "show", "wait 1.9", "show");
    Assert.Equal(new[] { '4', '0', '9' }, Bar(output, 0));
    Assert.Equal(new[] { '4', '0', '9' }, Bar(output, 1));
    Assert.Equal(new[] { "0", "4", "4" }, Seen(output, "points"));
    Assert.Equal(new[] { "0", "2", "0" }, Seen(output, "jewels"));
  }

  [Fact]
  public void LevelIncome_IsTwentyFiveTimesLevelMinusOneTimesTheAdEffectEverySixteenSteps()
  {
    // wait 16 is 960 frames, which with the first frame's step makes 801 physics steps.
    Assert.Equal(new[] { "0" }, Seen(Play("wait 16", "show"), "points"));
    Save(0, 0, 2);
    Assert.Equal(new[] { "1219" }, Seen(Play("wait 16", "show"), "points"));
    Save(0, 0, 2);
    Assert.Equal(new[] { "2440" }, Seen(Play("ad", "wait 16", "show"), "points"));
  }

  [Fact]
  public void LevelUp_OnTheHundredthPurchaseRebuildsTheGridAndRaisesTheLevelTwoSecondsLater()
  {
    // Bar 5 is bought and the count is 99, so buying bar 0 is the hundredth purchase; points drop
    // from 1000 to 703, and the level reads 1 at 1.9 s and 2 at 2.1 s.
    Save(1000, 99, 1, 5);
    string output = Play("tap 0", "buy", "wait 1.9", "show", "wait 0.2", "show");
    Assert.Equal(new[] { "1", "2" }, Seen(output, "level"));
    Assert.Equal(new[] { "703", "703" }, Seen(output, "points"));
    Assert.All(Seen(output, "bars"), bars => Assert.Matches("^[. ]+$", bars));
  }

  [Fact]
  public void Autosave_OnUpArrowEveryThirtySecondsAndOnSpace_IsLoadedAtTheNextLaunch()
  {
    Save(0, 0, 2);
    // wait 0.02 is one frame, 29.9 is 1794 and 0.2 is 12; a Space frame follows, and the expected
    // notice counts are read after each.
    string output = Play("tap 0", "buy", "key UpArrow", "show", "wait 0.02", "show", "wait 29.9", "show", "wait 0.2", "show", "key Space", "show", "wait 0.1", "show");
    Assert.Equal(new[] { "0", "1", "0", "1", "2", "2" }, Seen(output, "save notices"));
    // The points are saved between the screen of the Space frame and the next one.
    int[] shown = Seen(output, "points").Select(int.Parse).ToArray();
    // This run starts from the save the first run left in the same directory.
    output = Play("show", "tap 1", "show");
    Assert.Equal(new[] { "2", "2" }, Seen(output, "level"));
    // The loaded points must lie between the first run's last two screens.
    Assert.InRange(int.Parse(Seen(output, "points")[0]), shown[^2], shown[^1]);
    Assert.NotEqual('.', Bar(output, 0)[0]);
    Assert.Equal(new[] { "none", "6" }, Seen(output, "buy window"));
    Assert.Equal("off", Seen(output, "hint")[0]);
  }

  [Fact]
  public void Reset_OverwritesTheSaveButNotTheGameInMemory()
  {
    Save(50, 5, 3);
    // key R holds R for one frame and wait 0.1 adds six; the second Play then loads what R wrote.
    string output = Play("key R", "wait 0.1", "show");
    Assert.Equal(new[] { "3" }, Seen(output, "level"));
    Assert.Equal(new[] { "50" }, Seen(output, "points"));
    output = Play("show", "tap 0", "show");
    Assert.Equal(new[] { "1", "1" }, Seen(output, "level"));
    Assert.Equal(new[] { "0", "0" }, Seen(output, "points"));
    Assert.Equal(new[] { "none", "0" }, Seen(output, "buy window"));
  }

  [Fact]
  public void RewardedAd_FinishedDoublesEarningsForSixtySecondsWithACountdown_SkippedChangesNothing()
  {
    // The second ad press comes 1 s after the first, with the button off, so it prints the
    // refusal; the countdown reads 0:09 50.3 s after the press and is gone by 60.3 s.
    string output = Play("ad skipped", "wait 0.1", "show", "tap 0", "buy", "ad", "wait 0.1", "show", "wait 0.9", "show", "ad",
      "wait 49.3", "show", "wait 10", "show");
    Assert.Equal(new[] { "adEffect = 1", "adEffect = 2", "adEffect = 2", "adEffect = 2", "adEffect = 1" },
      Regex.Matches(output, "^adEffect = .*$", RegexOptions.Multiline).Select(m => m.Value));
    Assert.Equal(new[] { "on", "off", "off", "off", "on" }, Seen(output, "ad button"));
    Assert.Equal(new[] { "", "0:59", "0:59", "0:09", "" }, Seen(output, "ad time"));
    Assert.Contains("the ad button is not shown", output);
    // Under the effect a slot fills every 0.1 s, twice as fast as in Earn_...
    Assert.Equal('9', Bar(output, 0)[2]);
  }

  [Fact]
  public void RewardedAd_AfterFourFailuresTheNextPressShowsNoAdAndClearsTheCount()
  {
    // No frame runs between the four failed presses; the fifth leaves the button on, and only the
    // sixth, Finished, turns it off.
    string output = Play(Repeat(4, "ad failed").Concat(new[] { "ad", "wait 0.1", "show", "ad", "wait 0.1", "show" }).ToArray());
    Assert.Equal(new[] { "on", "off" }, Seen(output, "ad button"));
  }

  [Fact]
  public void DebugPurchaseKey_RaisesTheCountEachFrameAndLevelsUpAtAHundred()
  {
    // UpArrow is held 3 frames, then 97: the lines made only of digits count 1 to 100, one per
    // frame, and wait 2.1 then lets the level rise.
    string output = Play("key UpArrow 3", "wait 0.1", "show", "key UpArrow 97", "wait 2.1", "show", "tap 0", "show");
    Assert.Equal(Enumerable.Range(1, 100).Select(n => n.ToString()), Regex.Matches(output, "^[0-9]+$", RegexOptions.Multiline).Select(m => m.Value));
    Assert.Equal(new[] { "1", "2", "2" }, Seen(output, "level"));
    Assert.Equal(new[] { "on", "off", "off" }, Seen(output, "hint"));
    Assert.Equal(new[] { "none", "none", "300" }, Seen(output, "buy window"));
  }

  [Fact]
  public void Pool_MovesATenthPerStepAndOnePointAtATimeAtTenOrLess()
  {
    Save(0, 0, 101);
    // wait 0.017 is one frame; frames are 5/300 s and steps 6/300 s, so one frame in six runs no
    // step and repeats a value, which Distinct drops; 250, 225 and 202 are a tenth of 2500, 2250
    // and 2025.
    string[] points = Seen(Play(Repeat(24, "wait 0.017", "show")), "points").Distinct().ToArray();
    Assert.Equal(new[] { "0", "250", "475", "677" }, points.Take(4));
    Save(0, 0, 1);
    points = Seen(Play(new[] { "tap 0", "buy", "wait 2" }.Concat(Repeat(15, "wait 0.017", "show")).ToArray()), "points");
    // Here the expected points climb by one: 0, 1, 2.
    Assert.Equal(new[] { "0", "1", "2" }, points.Distinct());
  }

  [Fact]
  public void Points_StopAt99999999()
  {
    Save(99999990, 0, 2);
    // The start is 9 below the cap, and wait 2 runs 120 frames at level 2.
    Assert.Equal(new[] { "99999999" }, Seen(Play("wait 2", "show"), "points"));
  }
}
