/*
 * Plays levels end to end through the Game helpers, with each test starting from the fresh install
 * that Play sets up. A test starts the game, taps named buttons and swipes to bid, then waits in
 * game seconds so the curve, the bids and the tutorial can move on. Only then does it check found
 * components, PlayerPrefs and on-screen text. The tests run one at a time, because they share
 * HOME, the console and static singletons such as GameManager.Instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests : Play
{
    /// <summary>
    /// Returns the first live object of that type, or null once its scene is unloaded; the
    /// back-button and tutorial tests rely on that null.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Single throws if the menu shows no selector, or more than one, for that level name, so a
    /// renamed level fails loudly.
    /// </summary>
    static LevelSelector Selector(string level) => Object.FindObjectsOfType<LevelSelector>().Single(s => s.Level.name == level);

    /// <summary>
    /// Swipes to place a bid, then waits 3.5 seconds so that the bid has ended before the caller
    /// checks money or tutorial progress.
    /// </summary>
    static void Bid(string direction)
    {
        Game.Swipe(direction);
        Game.Wait(3.5f);
    }

    [Fact]
    public void FirstRunTutorialGoesOnOnlyByEachStepsGestureAndEndsInTheMenuWithTheMoneyItHad()
    {
        // The 250 saved here must be hidden during the tutorial, which shows 0, and must come back
        // unchanged at the end.
        StartGame(tutorialDone: false, money: 250);
        var tutorial = Find<GameplayTutorialManager>();
        Assert.Equal(0, tutorial.currentTuto);
        Assert.Equal(0, Manager.Money.Value);
        Game.Wait(3);
        Game.Tap("TutoButton");
        Game.Wait(3);
        // In each pair, the wrong gesture must leave the step unchanged and only the right one
        // advances it by one.
        foreach (var (wrong, right) in new[] { ("down", "up"), ("up", "down") })
        {
            int step = tutorial.currentTuto;
            Bid(wrong);
            Assert.Equal(step, tutorial.currentTuto);
            Bid(right);
            Assert.Equal(step + 1, tutorial.currentTuto);
        }
        Bid("up");
        Assert.Equal(3, tutorial.currentTuto);
        // Step 3 is left only after three bids, so at most three swipes are tried, and _swipeCount
        // must end at exactly 3.
        for (int i = 0; i < 3 && tutorial.currentTuto == 3; i++)
        {
            Bid("up");
        }
        Assert.Equal(4, tutorial.currentTuto);
        Assert.Equal(3, tutorial._swipeCount);
        Game.Wait(3);
        Game.Tap("TutoButton");
        Game.Wait(10);
        Bid("down");
        Assert.True(Manager.Money.Value < 0);
        Assert.Equal(5, tutorial.currentTuto);
        // Up to four up-bids are allowed to turn the loss from the down-bid into a gain, which
        // moves the tutorial to step 6.
        for (int i = 0; i < 4 && tutorial.currentTuto == 5; i++)
        {
            Bid("up");
        }
        Assert.True(Manager.Money.Value > 0);
        Assert.Equal(6, tutorial.currentTuto);
        Game.Wait(3);
        Game.Tap("TutoButton");
        Game.Wait(2);
        Assert.Null(Find<GameplayTutorialManager>());
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialComplete"));
        Assert.Equal(250, Manager.Money.Value);
        Assert.NotNull(Game.Find("Play First Steps"));
    }

    [Fact]
    public void GesturesRepeatedWhileAStepsTextIsWrittenGoOnOneStepOnly()
    {
        StartGame(tutorialDone: false);
        var tutorial = Find<GameplayTutorialManager>();
        // Slows the text writing so that the two quick up-bids land while step 1's text is still
        // being written.
        tutorial.textSpeed = 2;
        Game.Tap("TutoButton");
        Assert.Equal(1, tutorial.currentTuto);
        Bid("up");
        Bid("up");
        // The extra taps and the wait show that the repeated gestures counted as only one step:
        // the step stays at 2.
        Game.Tap("TutoButton");
        Assert.Equal(2, tutorial.currentTuto);
        Game.Tap("TutoButton");
        Game.Wait(1);
        Assert.Equal(2, tutorial.currentTuto);
    }

    [Fact]
    public void ABidInALevelThatHidesPatternsShowsTheRunningPatternUntilTheBidEnds()
    {
        StartGame();
        Game.Tap("Play Bull Run");
        var data = Find<DataPlayer>();
        // Steps frame by frame, up to 1800 frames, until a named (non-filler) pattern is running,
        // so the bid overlaps it.
        for (int i = 0; i < 1800 && (data.ActivePattern == null || data.ActivePattern.IsFiller); i++)
        {
            Game.Step();
        }
        var drawer = Find<Drawer>();
        var endPoint = drawer.EndPoints[0];
        // Keeps the hidden colour so it can be checked that the end point returns to it after the
        // bid ends.
        var color = endPoint.color;
        Game.Swipe("up");
        Game.Wait(1);
        Assert.Equal(drawer.PatternColor, endPoint.color);
        Assert.True(drawer.PatternName.gameObject.activeSelf);
        Game.Wait(2);
        Assert.Equal(color, endPoint.color);
        Assert.False(drawer.PatternName.gameObject.activeSelf);
    }

    [Fact]
    public void LevelRunsTheCurveFromItsPatternsAndABidChangesTheShownMoneyByItsResult()
    {
        StartGame();
        Game.Tap("Play First Steps");
        Game.Wait(3);
        var line = Find<Drawer>().GetComponent<LineRenderer>();
        int points = line.positionCount;
        Assert.Contains(Find<DataPlayer>().ActivePattern, Manager.ActiveLevel.Patterns);
        Game.Swipe("up");
        Game.Wait(2);
        string result = Game.Get<Text>("BidFeedback").text;
        // Reads the third child of the scroller as the moving bar.
        var bar = Find<BackgroundScoller>().transform.GetChild(2);
        float barX = bar.position.x;
        Game.Wait(1.5f);
        Assert.True(line.positionCount > points);
        // The bar must move left by Speed × 10 per second over the 1.5 s wait; at Speed 1 that is
        // 15 units.
        Assert.Equal(barX - Manager.ActiveLevel.Speed * 10 * 1.5f, bar.position.x, 0.1);
        // The feedback text, such as "$1,250", is parsed as 1250 and must match the money within
        // 0.5.
        Assert.Equal(float.Parse(result.Replace("$", ""), NumberStyles.Any, CultureInfo.InvariantCulture), Manager.Money.Value, 0.5);
        Assert.Equal(Manager.Money.Value.ToString("$#,0", CultureInfo.InvariantCulture), Game.Get<Text>("GameMoney").text);
    }

    [Fact]
    public void BackButtonAndBackKeyUnloadTheLevelAndGiveTheMenuBack()
    {
        StartGame();
        var menu = Manager.menu.UITransform.GetComponent<CanvasGroup>();
        // Covers both ways back, the on-screen button and the back key, and reopens the level for
        // each.
        foreach (var back in new Action[] { () => Game.Tap("Back"), Game.Back })
        {
            Game.Tap("Play First Steps");
            Game.Wait(1);
            Assert.NotNull(Find<DataPlayer>());
            Assert.False(menu.interactable);
            back();
            Game.Wait(1);
            Assert.Null(Find<DataPlayer>());
            Assert.Null(Find<BidManager>());
            Assert.True(menu.interactable);
            Assert.NotNull(Game.Find("Play First Steps"));
        }
    }

    [Fact]
    public void MoneyCrossingAThresholdUnlocksTheNextStageAndBothSurviveARestart()
    {
        StartGame(money: 990);
        Assert.False(Selector("Bear Trap").GetComponentInChildren<Button>().interactable);
        Game.Tap("Play First Steps");
        // Up to 20 up-bids are placed until the money, which starts at 990, reaches the 1000
        // threshold.
        for (int i = 0; i < 20 && Manager.Money.Value < 1000; i++)
        {
            Bid("up");
        }
        Game.Back();
        Game.Wait(2);
        float money = Manager.Money.Value;
        Assert.True(money >= 1000);
        // Shared check run before and after the restart, so the unlock is seen both live and as
        // reloaded from PlayerPrefs.
        void NextStageOpenLastStillLocked()
        {
            var bearTrap = Selector("Bear Trap");
            Assert.True(bearTrap.GetComponentInChildren<Button>().interactable);
            Assert.False(bearTrap.transform.GetChild(1).gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("Bear Trap islock"));
            Assert.False(Selector("Wall Street").GetComponentInChildren<Button>().interactable);
        }
        NextStageOpenLastStillLocked();
        Restart();
        Assert.Equal(money, Manager.Money.Value);
        NextStageOpenLastStillLocked();
    }

    [Fact]
    public void BidWinsWhenTheCurveMovedItsWayAndPaysTheMoveTimesWinRefElseLosesItTimesLoosRef()
    {
        StartGame();
        Game.Tap("Play First Steps");
        var level = Manager.ActiveLevel;
        var bids = Find<BidManager>();
        float last = 0, start = 0, end = 0;
        // Tracks the latest curve y, so the start and end handlers can record the curve value when
        // each bid opens and closes.
        Find<DataPlayer>().OnNewPoint += p => last = p.y;
        bids.OnBidStart += () => start = last;
        bids.OnBidEnd += won => end = last;
        var outcomes = new HashSet<bool>();
        for (int i = 0; i < 8; i++)
        {
            int sign = i % 2 == 0 ? 1 : -1;
            float money = Manager.Money.Value;
            Bid(sign > 0 ? "up" : "down");
            // Example: start 2, end 5 on an up-bid gives a move of 3 and a win, so the money rises
            // by 3 × WinRef.
            float move = Math.Abs(end - start);
            bool win = sign * (end - start) > 0;
            Assert.Equal(money + (win ? move * level.WinRef : -move * level.LoosRef), Manager.Money.Value, 0.01);
            outcomes.Add(win);
        }
        // Alternating up and down over eight bids must give at least one win and one loss.
        Assert.Equal(2, outcomes.Count);
    }

    [Fact]
    public void CurvePlaysFillersUntilThePatternDelayThenANamedPatternThenFillersAgain()
    {
        StartGame();
        Game.Tap("Play First Steps");
        var played = new List<PatternBase>();
        var started = new List<PatternBase>();
        Find<DataPlayer>().OnPatternEnd += played.Add;
        Find<DataPlayer>().OnPatternStart += started.Add;
        Game.Wait(40);
        // Subscribing happens after the first pattern has begun, so each started pattern is the
        // next ended one, and one more is still running.
        Assert.Equal(played.Skip(1), started.Take(played.Count - 1));
        Assert.Equal(played.Count, started.Count);
        Assert.True(played[0].IsFiller);
        Assert.All(played, p => Assert.Contains(p, Manager.ActiveLevel.Patterns));
        Assert.Contains(played, p => !p.IsFiller);
        // Named patterns never come back to back: a filler always separates them.
        Assert.DoesNotContain(played.Zip(played.Skip(1)), pair => !pair.First.IsFiller && !pair.Second.IsFiller);
    }

    [Fact]
    public void LevelWithoutFillersLogsItAndStopsTheCurveWithoutBreakingTheGame()
    {
        StartGame();
        var level = ScriptableObject.CreateInstance<LevelData>();
        level.name = "99 Patterns Only";
        level.Speed = 1;
        level.BidTime = 2;
        level.Patterns = Levels.Patterns.Where(p => !p.IsFiller).Cast<PatternBase>().ToList();
        var errors = new StringWriter();
        var console = Console.Error;
        // Captures the error stream so the test can show that a level without fillers gives no
        // error output.
        Console.SetError(errors);
        Manager.menu.LoadLevel(level);
        Game.Wait(3);
        var line = Find<Drawer>().GetComponent<LineRenderer>();
        int points = line.positionCount;
        Game.Wait(5);
        Console.SetError(console);
        Assert.Empty(errors.ToString());
        // An unchanged point count means the curve stopped drawing.
        Assert.Equal(points, line.positionCount);
        Assert.Null(Find<DataPlayer>().ActivePattern);
        Assert.Contains("No filler!", Log.ToString());
        Assert.True(Game.Tap("Back"));
        Game.Wait(1);
        Assert.Null(Find<DataPlayer>());
    }
}
