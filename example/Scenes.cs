/*
 * Builds every scene's objects in code. Register loads the level data, then maps each scene name
 * to a builder that SceneManager runs. Splash makes an AutomaticLoadScene aimed at Loading,
 * Loading creates the managers and a loading screen that leads to Menu, and Menu builds the main
 * menu from Levels. Game and Tutorial share the Level builder, with Tutorial adding its scripted
 * steps onto the canvas Level returns. The helpers build on one another: Go makes an object, Ui
 * adds a RectTransform, Image and Sprite add a blank sprite, Text can localize, and Button
 * combines Image, Text and a click listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MibeVo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    public static void Register()
    {
        // Level data has to be loaded before any builder runs, since Loading, Menu and Tutorial
        // all read Levels.
        Levels.Load();
        SceneManager.Register("Splash", () => Go("AutomaticLoadScene", null, typeof(AutomaticLoadScene)).GetComponent<AutomaticLoadScene>().SceneName = "Loading");
        SceneManager.Register("Loading", Loading);
        SceneManager.Register("Menu", Menu);
        // The lambda discards the canvas that Level returns.
        SceneManager.Register("Game", () => Level());
        SceneManager.Register("Tutorial", Tutorial);
    }

    static GameObject Go(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        // Passing false keeps the new object's local values as created; a null parent leaves it at
        // the scene root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent, params Type[] types)
    {
        return Go(name, parent, types.Prepend(typeof(RectTransform)).ToArray());
    }

    static T Ui<T>(string name, Transform parent, params Type[] types) where T : Component
    {
        // The generic form puts T right after the RectTransform, so Ui<Text>("A", p, typeof(X))
        // adds RectTransform, Text and X in that order, then returns the Text.
        return Ui(name, parent, types.Prepend(typeof(T)).ToArray()).GetComponent<T>();
    }

    static RectTransform Rect(string name, Transform parent, float width = 100, float height = 100, float x = 0, float y = 0)
    {
        // Size and position are relative to the parent's anchors; the defaults give a 100 by 100
        // box at the anchor point.
        var rect = Ui<RectTransform>(name, parent);
        rect.sizeDelta = new Vector2(width, height);
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    static Sprite Blank()
    {
        // Each call makes a new 1 by 1 texture, with the sprite pivot at its bottom-left corner.
        return UnityEngine.Sprite.Create(new Texture2D(1, 1), new UnityEngine.Rect(0, 0, 1, 1), Vector2.zero);
    }

    static Image Image(string name, Transform parent, params Type[] types)
    {
        var image = Ui<Image>(name, parent, types);
        image.sprite = Blank();
        return image;
    }

    static SpriteRenderer Sprite(string name, Transform parent, float x = 0)
    {
        var sprite = Go(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        sprite.sprite = Blank();
        // x is a local offset from the parent, used here to space the background bars.
        sprite.transform.localPosition = new Vector3(x, 0, 0);
        return sprite;
    }

    /// <summary>
    /// With a key, the text gets TextLocalization for that key plus ArabicText; without a key, it
    /// keeps the literal text, which is empty by default.
    /// </summary>
    static Text Text(string name, Transform parent, string key = null, string text = "")
    {
        var t = Ui<Text>(name, parent);
        t.text = text;
        if (key != null)
        {
            t.gameObject.AddComponent<TextLocalization>().key = key;
            t.gameObject.AddComponent<ArabicText>();
        }
        return t;
    }

    /// <summary>
    /// The Image carries Button and ButtonFeedback. A null action adds no listener, for buttons
    /// whose added component handles the click. A key adds a child label with the button's own
    /// name, from which Game.Tap climbs back up to the button.
    /// </summary>
    static Button Button(string name, Transform parent, UnityAction action, string key = null)
    {
        var button = Image(name, parent, typeof(Button), typeof(ButtonFeedback)).GetComponent<Button>();
        if (action != null)
        {
            button.onClick.AddListener(action);
        }
        if (key != null)
        {
            Text(name, button.transform, key);
        }
        return button;
    }

    static T Add<T>(Component c) where T : Component
    {
        return c.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// 4410 mono samples at 44100 Hz make a 0.1 second clip.
    /// </summary>
    static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 4410, 1, 44100, false);
    }

    static void Loading()
    {
        // Every manager is parented under ManagersHolder.
        var holder = Go("ManagersHolder", null, typeof(ManagersHolder)).transform;
        var game = Go("GameManager", holder, typeof(GameManager)).GetComponent<GameManager>();
        // GameManager.CurrentLifeLevel keeps the last index the money reaches, so 0 money gives
        // level 1, 1200 gives 2, and a negative balance gives 0.
        game.LifeLevels = new[] { float.NegativeInfinity, 0, 1000, 5000 }.Select(t => new GameManager.LifeLevel { thresholdMoney = t }).ToList();
        game.GameMoneyFormat = "$#,0";
        // One tutorial entry per non-filler family, in Families order.
        game.patterns = Levels.Families.Select(f => new MenuTextualTutorials.TextualTutoPatterns { patterns = Levels.Family(f) }).ToList();
        var colors = new[] { "#1B2A41", "#0C1821", "#CCC9DC", "#324A5F", "#F5B700" };
        // The five colors map by index onto the five MenuColor values, Background through Money.
        // The two lists come from separate Select calls, so they hold separate entry objects.
        game.menuColors = colors.Select((c, i) => new GameManager.MenuElementColor { menuElement = (MenuColor)i, elementColor = Html(c) }).ToList();
        game.initialMenuColors = colors.Select((c, i) => new GameManager.MenuElementColor { menuElement = (MenuColor)i, elementColor = Html(c) }).ToList();
        game.charactersParent = Go("Characters", holder).transform;
        game.charactersParent.gameObject.SetActive(false);
        game.useRemoteSettings = true;
        game.TradosaureVersion = false;
        game.versionName = "Max";
        Go("LocalizationManager", holder, typeof(LocalizationManager));
        Go("InputManager", holder, typeof(InputManager));
        var sounds = Go("SoundsManager", holder, typeof(AudioSource), typeof(SoundsManager)).GetComponent<SoundsManager>();
        sounds.menuIn = Clip("MenuIn");
        sounds.menuOut = Clip("MenuOut");
        sounds.swipe = Clip("Swipe");
        sounds.swiping = Clip("Swiping");
        sounds.goodBid = Clip("GoodBid");
        sounds.badBid = Clip("BadBid");
        Go("ScreenshakeManager", holder, typeof(ScreenshakeManager));

        var screen = Go("LoadingScreen", null, typeof(VideoPlayer), typeof(LoadingScreen));
        screen.GetComponent<VideoPlayer>().clip = new VideoClip(2);
        var loading = screen.GetComponent<LoadingScreen>();
        // The normal path and the skip path both lead to Menu, and the Skip button calls
        // PassLoading.
        loading.sceneToLoad = loading.passLoadingScene = "Menu";
        loading.canPassLoading = true;
        loading.background = Sprite("Background", screen.transform);
        var canvas = Ui("LoadingCanvas", null, typeof(Canvas)).transform;
        loading.fadePanel = Image("Fade", canvas);
        // The fade panel starts as fully transparent black.
        loading.fadePanel.color = new Color(0, 0, 0, 0);
        Button("Skip", canvas, loading.PassLoading, "Skip");
    }

    static Color Html(string html)
    {
        // Returns whatever TryParseHtmlString writes; every caller here passes a #RRGGBB literal.
        ColorUtility.TryParseHtmlString(html, out var color);
        return color;
    }

    static void Menu()
    {
        var camera = Go("Main Camera", null, typeof(Camera), typeof(CameraMovement));
        // The MainCamera tag lets Camera.main find this camera.
        camera.tag = "MainCamera";
        camera.GetComponent<CameraMovement>().FollowTime = 0.3f;
        Sprite("Background", camera.transform);
        var canvas = Ui("Canvas", null, typeof(Canvas), typeof(GetCameraCanvas)).transform;
        Add<MainColorChange>(Image("MenuBackground", canvas)).color = MenuColor.Background;

        var menu = Ui<MainMenu>("MainMenu", canvas);
        var ui = Rect("UI", menu.transform, 1080, 1920);
        // Game.Hidden treats a CanvasGroup at alpha 0 as hiding everything under it, so fading
        // this group removes the whole menu UI from Find and Screen.
        Add<CanvasGroup>(ui);
        menu.UITransform = ui;
        var banner = Image("Banner", menu.transform);
        Add<MainColorChange>(banner).color = MenuColor.Banner;
        var back = Button("Back", banner.transform, null, "Back");
        Add<BackButton>(back);
        Add<ScaleLocalization>(back);
        menu.backMenu = back.GetComponent<RectTransform>();
        menu.actionName = Text("ActionName", banner.transform, "Title").rectTransform;
        Add<MainColorChange>(menu.actionName).color = MenuColor.Text;
        var money = Text("Money", ui);
        Add<MoneyCounter>(money);
        Add<MainColorChange>(money).color = MenuColor.Money;
        var tuto = Add<LoadGameplayTuto>(Button("Tutorial", ui, null, "Tutorial"));
        Add<MainColorChange>(tuto).color = MenuColor.Button;
        // Levels.Tutorial throws if no level has LifeLevel 0.
        tuto.gameplayTutoLevelData = Levels.Tutorial;
        menu.loadGameplayTuto = tuto;

        var list = Rect("Levels", ui, 1000, 1200);
        Add<RectMask2D>(list);
        var content = Rect("Content", list, 1000, 1200);
        Add<VerticalLayoutGroup>(content);
        // Life level 0 is the tutorial and is left out. GroupBy keeps the first-appearance order
        // of stages and of the levels within each stage, so each Stage header is followed by its
        // own selectors.
        foreach (var stage in Levels.All.Where(l => l.LifeLevel > 0).GroupBy(l => l.LifeLevel))
        {
            Stage(content);
            foreach (var level in stage)
            {
                Selector(content, level);
            }
        }

        Settings(canvas);
        Tutorials(canvas);
        Ads(ui);
        Brokers(ui);

        // The image is looked up under the Menu_Image remote key.
        var image = Add<RemoteImage>(Image("RemoteImage", ui));
        image.remoteKey = "Menu_Image";
        var local = Add<EnableLocalization>(Text("FrenchNews", ui, "FrenchNews"));
        local.langages.Add(SystemLanguage.French);
        Add<OpenURL>(Button("Website", ui, null, "Website")).url = "http://localhost/trading-millionaire";
        var rate = Add<GoToURL>(Button("Rate", ui, null, "Rate"));
        rate.URL = "http://localhost/store";
        rate.GetComponent<Button>().onClick.AddListener(rate.Visit);

        var store = Rect("Store", ui, 800, 300);
        var viewport = Rect("Viewport", store, 800, 300);
        Add<RectMask2D>(viewport);
        // The offers sit in a horizontal row, clipped by the RectMask2D on the viewport.
        var items = Ui<StorePopupScrolling>("StoreItems", viewport, typeof(HorizontalLayoutGroup));
        items.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 300);
        items.layoutGroup = items.GetComponent<HorizontalLayoutGroup>();
        // Three offers, localized by the keys Offer1 to Offer3.
        for (int i = 1; i <= 3; i++)
        {
            Text("Offer " + i, items.transform, "Offer" + i);
        }
    }

    static void Stage(Transform content)
    {
        var stage = Rect("Stage", content, 1000, 120);
        // The title and stage number texts are kept as their TextLocalization components.
        var title = Text("StageTitle", stage, "Stage").GetComponent<TextLocalization>();
        var pallier = Text("StageNumber", stage, "StageNumber").GetComponent<TextLocalization>();
        var money = Text("StageMoney", stage);
        var unlocked = Add<LifeLevelEnable>(Image("StageOpen", stage));
        var locked = Add<LifeLevelEnable>(Text("StageLocked", stage, "Locked"));
        // Only the Locked label gets reversed set; the open image keeps the default, and
        // LevelStage receives both.
        locked.reversed = true;
        var s = Add<LevelStage>(stage);
        s._textLocalization = title;
        s.pallierText = pallier;
        s.moneyText = money;
        s._lifeLevelEnables = new[] { unlocked, locked };
    }

    static void Selector(Transform content, LevelData data)
    {
        var rect = Rect("Level", content, 1000, 200);
        // A button with no listener and no label, named "Play " plus the level name so that a
        // script can tap a level by name.
        var unlock = Button("Play " + data.name, rect, null).transform;
        // The lock overlay is the same size as the row and has its own Image.
        var lockRect = Rect("Lock", rect, 1000, 200);
        Add<Image>(lockRect);
        var s = Add<LevelSelector>(rect);
        s.Level = data;
        rect.gameObject.AddComponent<LevelSelectorBidTime>();
        rect.gameObject.AddComponent<LevelSelectorWinRef>();
        rect.gameObject.AddComponent<LevelSelectorLossRef>();
        s.actionName = Text(data.name, unlock);
        s.level = Text("LevelNumber", unlock, "Level");
        s.moneyTitle = Text("MoneyTitle", unlock, "UnlockAt").gameObject;
        s.money = Text("LevelMoney", unlock);
        s.moneyLock = Text("LockMoney", lockRect);
        s.difficulty = Rect("Difficulty", unlock);
        // Five star images go under Difficulty, and one logo image per family goes under
        // PatternLogos.
        for (int i = 0; i < 5; i++)
        {
            Image("Star", s.difficulty);
        }
        s.patternLogosParent = Rect("PatternLogos", unlock);
        foreach (var family in Levels.Families)
        {
            Image("Logo " + family, s.patternLogosParent);
        }
    }

    static void Settings(Transform canvas)
    {
        var button = Button("Settings", canvas, null, "Settings");
        // A 60 percent black backdrop that carries a Button component with no listener attached
        // here.
        var background = Image("SettingsBackground", canvas, typeof(Button));
        background.color = new Color(0, 0, 0, 0.6f);
        var settings = Ui<MenuSettings>("SettingsPanel", canvas);
        settings.background = background;
        settings.settingsButton = button.GetComponent<RectTransform>();
        settings.settingsButton.anchoredPosition = new Vector2(-300, 900);
        settings.settingsButtonPositions = new Vector2(900, 1100);
        settings.hiddenPosition = new Vector2(0, -2000);
        var panel = Rect("Panel", settings.transform, 900, 1400);
        settings.panel = panel;
        Text("SettingsTitle", panel, "Settings");
        settings.langagesDropdown = Ui<Dropdown>("Languages", panel);
        settings.languagesNames = new List<MenuSettings.LanguagesNames>
        {
            new MenuSettings.LanguagesNames { languageKey = "French", languageName = "Français" },
            new MenuSettings.LanguagesNames { languageKey = "Arabic", languageName = "العربية" }
        };
        settings.systemLanguage = Text("SystemLanguage", panel);
        // Reset calls EnableReset and Confirm calls Reset. Cancel is a child of Confirm, so it
        // shows and hides with it.
        settings.reset = Button("Reset", panel, settings.EnableReset, "Reset").gameObject;
        var confirm = Button("Confirm", panel, settings.Reset, "Confirm");
        Button("Cancel", confirm.transform, settings.CancelReset, "Cancel");
        settings.confirm = confirm.gameObject;
        Button("Contact", panel, settings.ContactsUs, "Contact");
        Button("Close", panel, settings.HideSettings, "Close");
        var debug2 = Button("OpenDebug", panel, settings.ShowDebug, "Debug");
        // The Debug button only activates OpenDebug, whose click then calls ShowDebug, so reaching
        // the debug panel takes two taps.
        settings.debugButton1 = Button("Debug", panel, () => debug2.gameObject.SetActive(true), "Debug").gameObject;
        settings.debugButton2 = debug2.gameObject;

        // The debug panel sits beside Panel under the settings object. Its content holds a money
        // reset, a life-level input with its SetLifeLevel button, an fps readout and Close.
        settings.debugPanel = Rect("DebugPanel", settings.transform, 900, 1400);
        var options = Ui<DebugOptions>("DebugContent", settings.debugPanel);
        Button("ResetMoney", options.transform, options.ResetMoney, "ResetMoney");
        settings.levelInput = Ui<InputField>("LifeLevelInput", options.transform);
        Button("SetLifeLevel", options.transform, settings.SetLifeLevel, "SetLifeLevel");
        settings.fpsText = Text("Fps", options.transform);
        Button("CloseDebug", options.transform, settings.HideDebug, "Close");
    }

    static void Tutorials(Transform canvas)
    {
        var info = Button("Info", canvas, null, "Patterns");
        var background = Image("TutorialsBackground", canvas, typeof(Button));
        background.color = new Color(0, 0, 0, 0.6f);
        var tutorials = Ui<MenuTextualTutorials>("Tutorials", canvas);
        tutorials.background = background;
        tutorials.infoButton = info.GetComponent<RectTransform>();
        tutorials.infoButton.anchoredPosition = new Vector2(300, 900);
        tutorials.infoButtonPositions = new Vector2(900, 1100);
        tutorials.hiddenPosition = new Vector2(0, -2000);
        tutorials.graphTimeModif = new Vector2(-0.2f, 0.2f);
        tutorials.graphDelay = new Vector2(0, 0.3f);
        tutorials.smallTutosPanel = Rect("SmallTutos", tutorials.transform, 900, 1400);
        tutorials.bigTutosPanel = Rect("BigTutos", tutorials.transform, 900, 1400);
        var families = Rect("Families", tutorials.smallTutosPanel);
        // Each non-filler family gets a small button keyed "Tuto" plus the family name, which
        // previews the family's first pattern, and an entry pairing that button with the family's
        // patterns.
        foreach (var family in Levels.Families)
        {
            var small = Add<TextualTutoSmall>(Button(family, families, null));
            small.tutoKey = "Tuto" + family;
            small.tutoTitle = Text(family, small.transform, small.tutoKey);
            small.graphTransform = Graph("Graph", small.transform, Levels.Family(family)[0]).transform;
            tutorials.textualTutoPatterns.Add(new MenuTextualTutorials.TextualTutoPatterns { textualTutoSmall = small, patterns = Levels.Family(family) });
        }

        // The big tutorial is built as a prefab and handed to MenuTextualTutorials as
        // bigTutoPrefab.
        var big = GameObject.CreatePrefab("BigTuto");
        Add<RectTransform>(big.transform).sizeDelta = new Vector2(800, 1200);
        var tuto = big.AddComponent<TextualTuto>();
        tuto.tutoTitle = Text("TutoTitle", big.transform);
        tuto.tutoDescription = Text("TutoDescription", big.transform);
        Add<ArabicText>(tuto.tutoDescription);
        tuto.curvesParent = Rect("Curves", big.transform);
        // For each family, the Ascending set graphs its pattern at index 0 and the Descending set
        // its pattern at index 1, so every family needs at least two patterns. All these graphs
        // start inactive.
        foreach (var side in new[] { "Ascending", "Descending" })
        {
            var curves = Rect(side, tuto.curvesParent);
            foreach (var family in Levels.Families)
            {
                Graph(family, curves, Levels.Family(family)[side == "Ascending" ? 0 : 1]).gameObject.SetActive(false);
            }
        }
        tuto.paginationParent = Rect("Pages", big.transform);
        // The pagination prefab holds one dot image.
        tuto.paginationPrefab = GameObject.CreatePrefab("Page");
        Add<RectTransform>(tuto.paginationPrefab.transform);
        Image("Dot", tuto.paginationPrefab.transform);
        tuto.arrowsParent = Rect("Arrows", big.transform);
        Button("Right", tuto.arrowsParent, null);
        Button("Left", tuto.arrowsParent, null);
        tutorials.bigTutoPrefab = big;
    }

    static GraphRenderer Graph(string name, Transform parent, PatternBase pattern)
    {
        var graph = Ui<GraphRenderer>(name, parent);
        // GraphData is a non-public instance field, so it is set by reflection to the pattern's
        // curve. The cast requires a Pattern rather than some other PatternBase.
        typeof(GraphRenderer).GetField("GraphData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(graph, ((Pattern)pattern).Curve);
        graph.SamplingFrequency = 10;
        graph.AnimateOnStart = true;
        Go("Line", graph.transform, typeof(LineRenderer));
        return graph;
    }

    static void Ads(Transform ui)
    {
        var ads = Ui<AdsManager>("Ads", ui);
        ads.adButtonsEnabled = true;
        ads.rewardButton = Button("Reward", ads.transform, ads.AdsReward, "Reward").gameObject;
        ads.resetButton = Button("AdReset", ads.transform, ads.AdsReward, "AdReset").gameObject;
        ads.FeedBackText = Text("AdFeedback", ads.transform);
        ads.FeedBackTargetUp = Rect("AdTarget", ads.transform, 100, 100, 0, 300);
        // Four rewards, as many as the life-level thresholds set in Loading.
        ads.LifeLevelsReward = new List<int> { 50, 100, 500, 1000 };
    }

    static void Brokers(Transform ui)
    {
        var display = Ui<AdBrokerDisplayRemote>("Brokers", ui);
        display.allLanguages = true;
        display.animationDuration = 0.3f;
        display.minimizeHeight = 150;
        display.expandHeight = 600;
        // A file URL pointing to the Brokers folder beside the application.
        display.simpleBrokersUrl = "file://" + Path.Combine(AppContext.BaseDirectory, "Brokers");
        // Two fixed brokers, with showing chances 2 and 1.
        Broker<AdBroker>("Goldline", display.transform, "http://localhost/goldline", 2);
        Broker<AdBroker>("Stockfield", display.transform, "http://localhost/stockfield", 1);
        display.expandMinimizeArrow = Button("Arrow", display.transform, display.ExpandMinimizedAd).GetComponent<RectTransform>();
        display.moreInfoButton = Button("MoreInfo", display.transform, display.ExpandMinimizedAd, "MoreInfo").gameObject;
        display.visitButton = Button("Visit", display.transform, display.ClickAd, "Visit").gameObject;

        var prefab = GameObject.CreatePrefab("RemoteBroker");
        Add<RectTransform>(prefab.transform);
        // A null name puts the broker on the prefab root itself, with the default title "Broker".
        var remote = Broker<AdBrokerSimpleRemote>(null, prefab.transform, "", 1);
        remote.logoBackground = Image("LogoBackground", prefab.transform);
        remote.logoRemoteImage = RemoteImage("Logo", remote.logoBackground.transform);
        // One inactive, local-only RemoteImage per language, placed inside the broker's Expanded
        // object.
        foreach (var language in new[] { "English", "French" })
        {
            remote.contents.Add(new AdBrokerSimpleRemote.LocalizedContent { language = language, remoteImage = RemoteImage("Content " + language, remote.expandedObject.transform) });
        }
        display.simpleBroker = prefab;
    }

    static T Broker<T>(string name, Transform parent, string website, int chance) where T : AdBroker
    {
        // A name makes a new Image child to hold the broker; null reuses the parent object.
        var go = name != null ? Image(name, parent).gameObject : parent.gameObject;
        var broker = go.AddComponent<T>();
        broker.showingChance = chance;
        broker.adWebsite = website;
        broker.title = Text("BrokerTitle", go.transform, null, name ?? "Broker");
        // The Expanded group holds the localized offer text and is given to the broker both as a
        // GameObject and as a CanvasGroup.
        var expanded = Ui<CanvasGroup>("Expanded", go.transform);
        Text("BrokerOffer", expanded.transform, "BrokerOffer");
        broker.expandedObject = expanded.gameObject;
        broker.expandedCanvasGroup = expanded;
        return broker;
    }

    static RemoteImage RemoteImage(string name, Transform parent)
    {
        var image = Add<RemoteImage>(Image(name, parent));
        // Images built here start inactive, with useRemote turned off.
        image.useRemote = false;
        image.gameObject.SetActive(false);
        return image;
    }

    /// <summary>
    /// Builds the play field and returns its canvas so that Tutorial can add its own UI to it.
    /// </summary>
    static Transform Level()
    {
        var drawer = Go("Curve", null, typeof(LineRenderer), typeof(Drawer)).GetComponent<Drawer>();
        // The curve object is stretched to twice its width on x.
        drawer.transform.localScale = new Vector3(2, 1, 1);
        drawer.PatternSmooth = 0.5f;
        drawer.PatternColor = Html("#F5B700");
        drawer.PatternNamePositions = new Vector2(-600, 0);
        var end = Sprite("EndPoint", drawer.transform);
        // The end point plus a glow sprite parented to it.
        drawer.EndPoints = new[] { end, Sprite("EndGlow", end.transform) };
        var data = Go("Data", null, typeof(DataPlayer)).GetComponent<DataPlayer>();
        // A single DataPlayer is shared by the Drawer and the BidManager.
        drawer.CurveData = data;

        var bid = Go("Bid", null, typeof(BidManager)).GetComponent<BidManager>();
        drawer.BidManager = bid;
        bid.CurveData = data;
        bid.Drawer = drawer.transform;
        // Both end point fields get the same transform.
        bid.EndPoint = bid.endPoint = end.transform;
        bid.endPointScaleForce = new Vector3(0.5f, 0.5f, 0);
        bid.endPointDuration = 0.3f;
        bid.BidBar = Go("BidBar", bid.transform).transform;
        Sprite("Down", bid.BidBar).color = Color.red;
        Sprite("Up", bid.BidBar).color = Color.green;
        bid.TimerBar = Sprite("TimerBar", bid.transform).transform;
        bid.circleFeedbackSprite = Sprite("Circle", bid.transform);
        bid.circleFeedbackScale = 3;
        bid.circleFeedbackDuration = 0.5f;
        var bars = Go("Bars", null, typeof(BackgroundScoller)).transform;
        // Three bars 65 units apart, at x 0, 65 and 130.
        for (int i = 0; i < 3; i++)
        {
            Sprite("Bar", bars, 65 * i);
        }

        var canvas = Ui("GameCanvas", null, typeof(Canvas)).transform;
        drawer.PatternName = Text("PatternName", canvas);
        Add<ArabicText>(drawer.PatternName);
        drawer.PatternName.gameObject.SetActive(false);
        bid.FeedBackText = Text("BidFeedback", canvas);
        // Bid feedback targets sit 800 units above and below the anchor point.
        bid.FeedBackTargetUp = Rect("TargetUp", canvas, 100, 100, 0, 800);
        bid.FeedBackTargetDown = Rect("TargetDown", canvas, 100, 100, 0, -800);
        Add<MoneyCounterInGame>(Text("GameMoney", canvas));
        return canvas;
    }

    static void Tutorial()
    {
        // Reuses the play field, then adds the tutorial manager and its UI to the returned canvas.
        var canvas = Level();
        var manager = Go("GameplayTutorial", null, typeof(GameplayTutorialManager)).GetComponent<GameplayTutorialManager>();
        manager.tutoCurve = Levels.Tutorial;
        manager.textSpeed = 40;
        manager.tradosaureNames.Add("Tradosaure");
        manager.tutoButton = Button("TutoButton", canvas, manager.Tap);
        manager.tutoText = Text("TutoText", canvas);
        Add<ArabicText>(manager.tutoText);
        var ghost = Ui<CanvasGroup>("Ghost", canvas);
        // Alpha 0 also makes Game.Hidden treat TutoGhost as hidden.
        ghost.alpha = 0;
        manager.tutoGhostText = Text("TutoGhost", ghost.transform);
        Add<ArabicText>(manager.tutoGhostText);
        manager.tapHand = Ui<TapHand>("TapHand", canvas, typeof(Image));
        var swipe = Ui<SwipeHand>("SwipeHand", canvas, typeof(Image));
        swipe.swipePositions = new Vector2(-300, 300);

        // Each pair is the movement type a step is tied to and the action run for it. Order
        // matters because the steps are stored in this order and indexed below.
        var steps = new (NextTutorial kind, UnityAction action)[]
        {
            (NextTutorial.Tap, manager.DontDrawPatterns),
            (NextTutorial.Tap, swipe.SwipeUp),
            (NextTutorial.SwipeUp, swipe.SwipeDown),
            (NextTutorial.SwipeDown, swipe.StopSwipe),
            (NextTutorial.SwipeCount, manager.ShowTutoButton),
            (NextTutorial.Tap, manager.ZeroMoney),
            (NextTutorial.Money, manager.tapHand.Tap),
            (NextTutorial.Tap, manager.ReturnToMainMenu)
        };
        foreach (var (kind, action) in steps)
        {
            // Every step gets swipeCount 3 and its own UnityEvent.
            var step = new GameplayTutorialManager.TutoInfos { movementType = kind, action = new UnityEvent(), swipeCount = 3 };
            step.action.AddListener(action);
            manager.tutoInfosList.Add(step);
        }
        // Index 2 is the SwipeUp step, index 3 the SwipeDown step, and index 5 the Tap step that
        // runs ZeroMoney.
        manager.tutoInfosList[2].action.AddListener(manager.tapHand.StopTap);
        manager.tutoInfosList[3].action.AddListener(manager.DrawPatterns);
        manager.tutoInfosList[5].action.AddListener(manager.DontDrawPatterns);
        manager.tutoInfosList[5].changePatterns = true;
        // Levels.Get throws if no pattern is named Rise.
        manager.tutoInfosList[5].patterns.Add(Levels.Get("Rise"));
    }
}
