/*
 * Drives the ad features through the game itself: StartGame or Game.Start boots it, Game.Tap,
 * Swipe, Wait and Step move it forward, and the assertions check the money, the shown objects,
 * PlayerPrefs and files under persistentDataPath. Console lines from the stubs, such as "OpenURL:
 * …" and "Analytics: …", end up in Log, and the tests search it for those lines. Some tests seed
 * PlayerPrefs and files before the game starts, so that what the game finds on startup can be
 * checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class AdsTests : Play
{
    /// <summary>
    /// Resolves a name under the stubbed persistentDataPath, where the prefs file, broker folders
    /// and cached images live.
    /// </summary>
    static string Saved(string path) => Path.Combine(Application.persistentDataPath, path);

    /// <summary>
    /// Single throws unless exactly one active AdBroker exists, so any test using it also proves
    /// that one broker is shown at a time.
    /// </summary>
    static AdBroker ShownBroker() => Object.FindObjectsOfType<AdBroker>().Single(b => b.gameObject.activeInHierarchy);

    /// <summary>
    /// Each trip back to the menu lets the menu choose a new broker and recheck the ad buttons; the
    /// optional swipe up and 4 s wait during the level are what change the money.
    /// </summary>
    static void PlayLevelAndReturn(bool bid = false)
    {
        Game.Tap("Play First Steps");
        Game.Wait(1);
        if (bid)
        {
            Game.Swipe("up");
            Game.Wait(4);
        }
        Game.Back();
        Game.Wait(1);
    }

    [Fact]
    public void RewardAdAddsTheStageRewardAfterItsFeedbackOnceADay()
    {
        // Right after the tap the money is still 2000, and the +$500 is added only after the
        // feedback and a 1 s wait.
        StartGame(money: 2000);
        Assert.Null(Game.Find("AdReset"));
        Assert.True(Game.Tap("Reward"));
        Assert.Equal(2000, Manager.Money.Value);
        Assert.Contains("AdFeedback: +$500", Game.Screen());
        Game.Wait(1);
        Assert.Equal(2500, Manager.Money.Value);
        Assert.Null(Game.Find("Reward"));
        Assert.Contains("Analytics: EarnMoneyReward", Log.ToString());
        // The day is stored as whole days since DateTime.MinValue, so moving it back one month
        // below makes the reward available again.
        Assert.Equal((DateTime.Today - DateTime.MinValue).Days, PlayerPrefs.GetInt("RewardAdDay"));

        Restart();
        Assert.Null(Game.Find("Reward"));
        Game.Quit();
        // Game.Quit has saved and dropped the store, so this write goes into a store reloaded from
        // the file, and the next start reads it.
        PlayerPrefs.SetInt("RewardAdDay", (DateTime.Today.AddMonths(-1) - DateTime.MinValue).Days);
        Game.Start();
        Game.Wait(8);
        Assert.NotNull(Game.Find("Reward"));
    }

    [Fact]
    public void ResetAdSetsMoneyToHalfTheFirstThresholdAfterItsFeedback()
    {
        // With money below zero only AdReset shows, and the money stays at -300 until the 1 s
        // feedback is over.
        StartGame(money: -300);
        Assert.Null(Game.Find("Reward"));
        Assert.True(Game.Tap("AdReset"));
        Assert.Equal(-300, Manager.Money.Value);
        Game.Wait(1);
        Assert.Equal(Manager.LifeLevels[1].thresholdMoney * 0.5f, Manager.Money.Value);
        Assert.Null(Game.Find("AdReset"));
        Assert.Contains("Analytics: ResetMoneyReward", Log.ToString());
    }

    [Fact]
    public void AdButtonsFollowTheSignOfMoneyOnReturnToTheMenu()
    {
        StartGame();
        Assert.Null(Game.Find("Reward"));
        Assert.Null(Game.Find("AdReset"));
        PlayLevelAndReturn(bid: true);
        float money = Manager.Money.Value;
        // The bid has to leave the money away from zero, because the two checks below tie Reward
        // to money above zero and AdReset to money below zero.
        Assert.NotEqual(0, money);
        Assert.Equal(money > 0, Game.Find("Reward") != null);
        Assert.Equal(money < 0, Game.Find("AdReset") != null);
    }

    [Fact]
    public void BrokerPicksFollowTheWeightsAndRepeatNoneBeforeAllAreSeen()
    {
        StartGame();
        // The names are sorted, and Goldline appears twice, so it weighs double; five picks that
        // sort to this same list show that no entry repeats before all have been shown.
        var weighted = new[] { "Broker - Bullwise", "Broker - Tradex", "Goldline", "Goldline", "Stockfield" };
        Assert.Equal(weighted, Game.Get<AdBrokerDisplay>("Brokers").brokers.Select(b => b.name).OrderBy(n => n));
        var picks = new List<string>();
        for (int i = 0; i < weighted.Length; i++)
        {
            picks.Add(ShownBroker().name);
            PlayLevelAndReturn();
        }
        Assert.Equal(weighted, picks.OrderBy(n => n));
    }

    [Fact]
    public void BrokerExpandsAndMinimizesAndVisitOpensItsSite()
    {
        StartGame();
        // The panel height goes from 150 when collapsed to 600 when expanded, each after a 0.5 s
        // transition.
        var size = Game.Get<RectTransform>("Brokers");
        var broker = ShownBroker();
        Assert.Null(Game.Find("Visit"));
        Assert.True(Game.Tap("MoreInfo"));
        Game.Wait(0.5f);
        Assert.Equal(600, size.sizeDelta.y);
        Assert.Equal(1, broker.expandedCanvasGroup.alpha);
        Assert.Null(Game.Find("MoreInfo"));

        Assert.True(Game.Tap("Visit"));
        // The trailing "\n" makes the address match a whole log line; the doubled braces produce
        // the literal braces of the stub's "Analytics: name {k=v, …}" format.
        Assert.Contains($"OpenURL: {broker.adWebsite}\n", Log.ToString());
        Assert.Contains($"Analytics: BrokerVisit {{Title={broker.title.text}, Website={broker.adWebsite}}}", Log.ToString());

        Assert.True(Game.Tap("Arrow"));
        Game.Wait(0.5f);
        Assert.Equal(150, size.sizeDelta.y);
        Assert.Null(Game.Find("Visit"));
        Assert.NotNull(Game.Find("MoreInfo"));
    }

    [Fact]
    public void RemoteBrokersAreBuiltFromTheListAndTheirFilesAndADroppedOneLosesItsFolder()
    {
        // A folder and a list entry for a broker that the remote list will no longer name, so the
        // test can check that both are removed.
        Directory.CreateDirectory(Saved("Oldbroker"));
        File.WriteAllText(Saved("Oldbroker/Logo.png.png"), "");
        PlayerPrefs.SetString("simpleBrokersList", "Tradex,Oldbroker,Bullwise");
        PlayerPrefs.SetString("complexBrokersList", "Oldcomplex");
        PlayerPrefs.SetInt("TutorialComplete", 1);
        string settings = Saved("RemoteSettings.txt");
        File.WriteAllText(settings, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "RemoteSettings.txt"))
            .Replace("Brokers_Complex=", "Brokers_Complex=Newcomplex").Replace("file://./", "file://" + AppContext.BaseDirectory));
        Game.Start();
        // Loading after the start raises Updated, so the game handles the settings as if they had
        // arrived remotely.
        RemoteSettings.Load(settings);
        Game.Wait(8);

        Assert.False(Directory.Exists(Saved("Oldbroker")));
        Assert.Equal("Tradex,Bullwise", PlayerPrefs.GetString("simpleBrokersList"));
        Assert.Equal("Newcomplex", PlayerPrefs.GetString("complexBrokersList"));
        var brokers = Game.Get<AdBrokerDisplay>("Brokers").brokers.OfType<AdBrokerSimpleRemote>().ToList();
        Assert.Equal(new[] { "Broker - Bullwise", "Broker - Tradex" }, brokers.Select(b => b.name).OrderBy(n => n));
        var tradex = brokers.Single(b => b.name == "Broker - Tradex");
        Assert.Equal("http://localhost/tradex", tradex.adWebsite);
        ColorUtility.TryParseHtmlString("#1E3A5F", out var background);
        ColorUtility.TryParseHtmlString("#F5B700", out var buttons);
        Assert.Equal(background, tradex.logoBackground.color);
        Assert.Equal(buttons, tradex.buttonsColor);
        Assert.Equal(Saved("Tradex"), tradex.folderPath);

        string edited = Saved("Edited");
        Directory.CreateDirectory(edited);
        // The entries take the form "Language,file;", so contents[1] is the French image and
        // resolves against the edited folder.
        File.WriteAllText(edited + "/Content_Localized.txt", "English,image_en.png;French,image_fr.png;");
        var errors = new StringWriter();
        var console = Console.Error;
        // Standard error is captured during Setup and one step, and then restored, to check that
        // nothing was written to it.
        Console.SetError(errors);
        tradex.Setup("file://" + edited, tradex.folderPath);
        Game.Step();
        Console.SetError(console);
        Assert.Empty(errors.ToString());
        Assert.Equal("file://" + edited + "/image_fr.png", tradex.contents[1].remoteImage.url);
        // Up to four trips to the menu, until a remote broker is the one shown.
        for (int i = 0; i < 4 && !(ShownBroker() is AdBrokerSimpleRemote); i++)
        {
            PlayLevelAndReturn();
        }
        var shown = (AdBrokerSimpleRemote)ShownBroker();
        foreach (var image in new[] { "Logo", "image_en", "image_fr" })
        {
            Assert.True(File.Exists($"{shown.folderPath}/{image}.png.png"), image);
        }
    }

    [Fact]
    public void RemoteImageIsDownloadedOnceThenLoadedFromItsFile()
    {
        string file = Saved("Menu.png.png");
        StartGame();
        Assert.Contains($"_filePath: {file}\nDownload\n", Log.ToString());
        Assert.True(File.Exists(file));

        int before = Log.ToString().Length;
        Restart();
        // Only the log after the restart is searched, so the first run's Download line cannot
        // satisfy this check.
        Assert.Contains($"_filePath: {file}\nLoad file at {file}\n", Log.ToString().Substring(before));

        var broken = new GameObject("BrokenImage", typeof(Image)).AddComponent<RemoteImage>();
        broken.useRemote = false;
        broken.url = "file://" + Saved("Missing");
        Game.Step(2);
        Assert.False(File.Exists(Saved("Missing.png")));
    }

    [Fact]
    public void LinkButtonsOpenTheirAddresses()
    {
        StartGame();
        Assert.True(Game.Tap("Website"));
        Assert.True(Game.Tap("Rate"));
        Assert.True(Game.Tap("Settings"));
        Game.Wait(1);
        Assert.True(Game.Tap("Contact"));
        var opened = Log.ToString().Split('\n').Where(l => l.StartsWith("OpenURL"));
        // The expected order is the order of the taps; Contact is reached only after Settings has
        // opened.
        Assert.Equal(new[] { "OpenURL: http://localhost/trading-millionaire", "OpenURL: http://localhost/store", "OpenURL: http://studio.example/" }, opened);
    }

    [Fact]
    public void NoInternetEmptyUrlsAndWrongRemoteKeysAreLoggedAndSkipped()
    {
        // Set before the start, so the brokers and the menu image are never fetched or cached.
        Application.internetReachability = NetworkReachability.NotReachable;
        StartGame();
        Assert.Null(Game.Find("Brokers"));
        Assert.Contains("No internet connection!", Log.ToString());
        Assert.False(Directory.Exists(Saved("Tradex")));
        Assert.False(File.Exists(Saved("Menu.png.png")));

        Game.Get<OpenURL>("Website").url = "";
        Assert.True(Game.Tap("Website"));
        var empty = new GameObject("EmptyImage", typeof(Image)).AddComponent<RemoteImage>();
        empty.useRemote = false;
        empty.url = "";
        var wrong = new GameObject("WrongImage", typeof(Image)).AddComponent<RemoteImage>();
        wrong.remoteKey = "Missing_Image";
        Game.Step();
        Assert.DoesNotContain("OpenURL", Log.ToString());
        // The empty OpenURL address and the empty image address each log "No URL!" once, which
        // gives two.
        Assert.Equal(2, Log.ToString().Split('\n').Count(l => l == "No URL!"));
        Assert.False(empty.gameObject.activeSelf);
        Assert.Contains("Wrong Remote Key!", Log.ToString());
    }
}
