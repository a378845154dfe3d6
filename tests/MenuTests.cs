/*
 * Checks the menu, settings, language and tutorial screens through the game: StartGame and Restart
 * boot it, and Game.Tap, Choose, Type, Swipe and Wait act on it. The helpers open settings, pick a
 * language by its shown name, start a level and check the paused state, and the assertions compare
 * screen text, Time.timeScale, Manager state and PlayerPrefs. The language tests rely on the
 * choice surviving Restart and on the saved "Langage" key outweighing the system language.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : Play
{
    static string Localized(string key) => LocalizationManager.Singleton.GetText(key);

    /// <summary>
    /// Used for Arabic, where the screen is expected to show the localized text in reversed
    /// character order.
    /// </summary>
    static string Reversed(string text) => new string(text.Reverse().ToArray());

    static void OpenSettings()
    {
        Assert.True(Game.Tap("Settings"));
        Game.Wait(1);
    }

    static void ChooseLanguage(string name)
    {
        OpenSettings();
        // The option index is found from its shown text, so the language is given as it appears in
        // the dropdown.
        Assert.True(Game.Choose("Languages", Game.Get<Dropdown>("Languages").options.FindIndex(o => o.text == name)));
        Game.Tap("Close");
        Game.Wait(1);
    }

    static void PlayLevel(string name)
    {
        Assert.True(Game.Tap("Play " + name));
        Game.Wait(2);
    }

    /// <summary>
    /// Paused means a timeScale of 0 together with Manager.Pause; running means a timeScale of 1.
    /// </summary>
    static void AssertPaused(bool paused)
    {
        Assert.Equal(paused ? 0 : 1, Time.timeScale);
        Assert.Equal(paused, Manager.Pause);
    }

    /// <summary>
    /// Builds a line such as "Bull Run: 2 stars, Logo Reversals Logo Continuations" from the active
    /// star children and the names of the active logos, and adds ", locked" when the second child
    /// is active and the button cannot be pressed.
    /// </summary>
    static string Describe(LevelSelector selector)
    {
        var stars = selector.difficulty.Cast<Transform>().Count(t => t.gameObject.activeSelf);
        var logos = selector.patternLogosParent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name);
        var locked = selector.transform.GetChild(1).gameObject.activeSelf && !selector.GetComponentInChildren<Button>().interactable;
        return selector.Level.name + ": " + stars + " stars, " + string.Join(" ", logos) + (locked ? ", locked" : "");
    }

    [Fact]
    public void TheMenuShowsTheStagesAndLevelsOfTheLifeLevelWithThresholdsDifficultyAndPatternLogos()
    {
        // $500 is under the $1,000 threshold, so only the first stage is open and Bear Trap shows
        // as locked.
        StartGame(money: 500);
        Assert.Equal("$500", Game.Get<Text>("Money").text);
        Assert.Equal(new[] { "$0", "$1,000", "$5,000" }, Object.FindObjectsOfType<LevelStage>().Select(s => s.moneyText.text));
        Assert.Equal(new[] { "StageOpen", "StageLocked", "StageLocked" }, Object.FindObjectsOfType<LifeLevelEnable>().Where(e => e.gameObject.activeSelf).Select(e => e.name));
        Assert.Equal(new[]
        {
            "First Steps: 1 stars, Logo Reversals",
            "Bull Run: 2 stars, Logo Reversals Logo Continuations",
            "Bear Trap: 3 stars, Logo Reversals Logo Continuations, locked"
        }, Object.FindObjectsOfType<LevelSelector>().Where(s => s.gameObject.activeSelf).Select(Describe));
        Assert.Contains("LockMoney: $1,000", Game.Screen());
    }

    [Fact]
    public void SettingsPauseARunningLevelAndResumeItOnClose()
    {
        StartGame();
        PlayLevel("First Steps");
        int points = 0;
        Object.FindObjectOfType<DataPlayer>().OnNewPoint += p => points++;
        OpenSettings();
        AssertPaused(true);
        // The count is reset after the settings open, so only points that arrive while paused are
        // counted.
        points = 0;
        Game.Wait(2);
        Assert.Equal(0, points);

        Game.Tap("Close");
        Game.Wait(2);
        AssertPaused(false);
        Assert.True(points > 0);
    }

    [Fact]
    public void ALanguageChoiceAppliesAndIsKept()
    {
        StartGame();
        ChooseLanguage("Français");
        Assert.Contains("Settings: Paramètres", Game.Screen());
        // The choice is stored under the key spelled "Langage", which the game reads back on
        // Restart.
        Assert.Equal("French", PlayerPrefs.GetString("Langage"));

        Restart();
        Assert.Equal("French", LocalizationManager.Singleton.CurrentLang);
        Assert.Contains("Settings: Paramètres", Game.Screen());
    }

    [Fact]
    public void ResetWaitsForItsConfirmThenStartsProgressAnew()
    {
        StartGame(money: 1500);
        OpenSettings();
        // Each step replaces the buttons: Reset is hidden while Confirm shows, Cancel hides
        // Confirm again, and the money stays at 1500 until Confirm is tapped.
        Game.Tap("Reset");
        Assert.Null(Game.Find("Reset"));
        Game.Tap("Cancel");
        Assert.Null(Game.Find("Confirm"));
        Game.Tap("Reset");
        Game.Wait(1);
        Assert.Equal(1500, Manager.Money.Value);

        Game.Tap("Confirm");
        Game.Wait(1);
        Assert.Equal(0, Manager.Money.Value);
        Assert.Equal(0, PlayerPrefs.GetFloat("Money"));
        Assert.Equal(1, PlayerPrefs.GetInt("LifeLevel"));
        Assert.False(Game.Get<Button>("Play Bear Trap").interactable);
        Assert.Null(Game.Find("Panel"));
    }

    [Fact]
    public void TheDebugPanelSetsTheMoneyToALifeLevelsThreshold()
    {
        StartGame();
        OpenSettings();
        Assert.Null(Game.Find("OpenDebug"));
        Game.Tap("Debug");
        Game.Tap("OpenDebug");
        Game.Wait(1);
        // Life level 2 sets the money to $1,000, the threshold the menu shows for the second
        // stage, which unlocks Bear Trap.
        Assert.True(Game.Type("LifeLevelInput", "2"));
        Game.Tap("SetLifeLevel");
        Assert.Equal(1000, Manager.Money.Value);
        Assert.Equal("$1,000", Game.Get<Text>("Money").text);
        Assert.True(Game.Get<Button>("Play Bear Trap").interactable);
    }

    [Fact]
    public void TextsFollowTheLanguageAndArabicIsMirroredAndFixed()
    {
        StartGame();
        Assert.DoesNotContain("FrenchNews", Game.Screen());
        ChooseLanguage("Français");
        Assert.Contains("FrenchNews: Nouveaux niveaux bientôt !", Game.Screen());

        ChooseLanguage("العربية");
        var screen = Game.Screen();
        Assert.DoesNotContain("FrenchNews", screen);
        Assert.Contains("Settings: " + Reversed(Localized("Settings")), screen);
        PlayLevel("First Steps");
        // Under Arabic the Back button is mirrored, with an x scale of -1.
        Assert.Equal(-1, Game.Find("Back").transform.localScale.x);
    }

    [Fact]
    public void PatternTutorialsListTheLevelsFamiliesAndPageThroughTheirTexts()
    {
        StartGame();
        Game.Tap("Info");
        Game.Wait(1);
        Assert.NotNull(Game.Find("Continuations"));
        var line = Game.Get<TextualTutoSmall>("Reversals").graphTransform.GetComponentInChildren<LineRenderer>();
        var last = line.GetPosition(line.positionCount - 1);
        var end = ((Pattern)Levels.Family("Reversals")[0]).Curve.keys.Last();
        // The tutorial line ends on the last key of the family's first pattern curve, to three
        // decimals.
        Assert.Equal(end.time, last.x, 3);
        Assert.Equal(end.value, last.y, 3);
        Game.Tap("TutorialsBackground");
        Game.Wait(1);

        PlayLevel("First Steps");
        Game.Tap("Info");
        Game.Wait(1);
        AssertPaused(true);
        // Inside a level, only that level's families are listed, and First Steps shows only
        // Reversals.
        Assert.Null(Game.Find("Continuations"));
        Game.Tap("Reversals");
        Game.Wait(1);
        Assert.Equal(3, Object.FindObjectOfType<MenuTextualTutorials>().createdTextualTuto.Count);
        string Page() => Game.Get<Text>("TutoDescription").text;
        Assert.Equal(Localized("TutoReversals1"), Page());
        // Right and a right swipe go forward, while a left swipe and Left go back: pages 1, 2, 3,
        // then 2, then 1.
        Game.Tap("Right");
        Game.Wait(1);
        Assert.Equal(Localized("TutoReversals2"), Page());
        Game.Swipe("right");
        Game.Wait(1);
        Assert.Equal(Localized("TutoReversals3"), Page());
        Game.Swipe("left");
        Game.Wait(1);
        Game.Tap("Left");
        Game.Wait(1);
        Assert.Equal(Localized("TutoReversals1"), Page());

        Game.Tap("TutorialsBackground");
        Game.Wait(1);
        AssertPaused(false);
    }

    [Fact]
    public void TheLanguageIsTheSavedChoiceElseTheSystemLanguageIfTheTableHasItElseEnglish()
    {
        // Each case quits, deletes the prefs file, optionally saves a language, sets the system
        // language and starts again: a saved Arabic beats a French system, German gives English,
        // and French gives French.
        string LanguageAtStart(SystemLanguage system, string saved)
        {
            Game.Quit();
            File.Delete(Path.Combine(Application.persistentDataPath, "prefs"));
            if (saved != null)
            {
                PlayerPrefs.SetString("Langage", saved);
            }
            Application.systemLanguage = system;
            StartGame();
            return LocalizationManager.Singleton.CurrentLang;
        }

        Assert.Equal("Arabic", LanguageAtStart(SystemLanguage.French, "Arabic"));
        Assert.Equal("English", LanguageAtStart(SystemLanguage.German, null));
        Assert.Equal("French", LanguageAtStart(SystemLanguage.French, null));
        Assert.Contains("Settings: Paramètres", Game.Screen());

        // A language name the table lacks falls back to English and updates the texts on screen.
        LocalizationManager.Singleton.ChangeLanguage("Klingon");
        Assert.Equal("English", LocalizationManager.Singleton.CurrentLang);
        Assert.Contains("Settings: Settings", Game.Screen());
    }
}
