using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Builds in code what the engine's scene would hold: the objects, their values and the UI events.
/// Everything is built under an inactive root, so that no Awake runs before the root is set active.
/// </summary>
public static class Scene {

    public static GameObject Build() {
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        Node("Main Camera", root).AddComponent<Camera>().tag = "MainCamera";

        // The scripts, in the order their Starts need.
        GameObject game = Node("Game", root);
        TextModel text = game.AddComponent<TextModel>();
        ViewController view = game.AddComponent<ViewController>();
        GameObject world = Node("World", root);
        GameObject unicat = Touchable("Unicat", world, 250, 1250, 250);
        UnicatController cat = unicat.AddComponent<UnicatController>();
        GameObject unicloud = Touchable("Unicloud", world, 800, 1300, 300);
        UnicloudController cloud = unicloud.AddComponent<UnicloudController>();
        TempGraphicsController graphics = game.AddComponent<TempGraphicsController>();
        MusicController music = game.AddComponent<MusicController>();
        InputController input = game.AddComponent<InputController>();
        AdvertController advert = game.AddComponent<AdvertController>();
        DevModeController dev = game.AddComponent<DevModeController>();
        game.AddComponent<DebugController>();
        game.AddComponent<MathController>();
        SkyController sky = game.AddComponent<SkyController>();
        game.AddComponent<DataController>();
        game.AddComponent<RepositoryController>();
        GameObject unicorn = Touchable("Unicorn", world, 540, 700, 400);
        unicorn.AddComponent<UnicornController>();
        Touchable("UnicornHead", unicorn, 0, 300, 200);
        GameObject home = Node("BubbleHome", world, 120, 1000);
        GameObject bubble = Touchable("Speechbubble", Node("Bubble", world, 120, 1000), 0, 0, 150);
        SpeechBubbleController speech = bubble.AddComponent<SpeechBubbleController>();
        MainController main = game.AddComponent<MainController>();
        ListEntryFactory lists = game.AddComponent<ListEntryFactory>();

        // World
        speech.anim = bubble.AddComponent<Animation>();
        speech.exclamationMark = Sprite("ExclamationMark", bubble, "exclamation-mark").gameObject;
        speech.moveHome = home.transform;
        speech.moveTarget = Node("BubbleTarget", world, 121, 1000).transform;
        speech.fullBackTimeLimit = 10;
        speech.disappearTimeLimit = 5;

        cloud.fairyFlossImageContainers = new GameObject[4];
        for (int i = 0; i < 4; i++) {
            GameObject slot = Node("Slot" + i, unicloud, -120 + i * 80, 100);
            cloud.fairyFlossImageContainers[i] = Sprite("FairyFloss", slot, "fairy-floss").gameObject;
            Sprite("Plane", slot, "plane");
        }
        cloud.draggedFairyFlossMaterial = cloud.fairyFlossImageContainers[0].GetComponent<SpriteRenderer>();
        cloud.maxFairyFloss = 3;
        cloud.currentFairyFlossCount = 3;
        cloud.fairyFlossRespawnDuration = 20;
        cloud.remainingTimesPercent = new float[] { 0.5f, 0.25f, 0.1f };
        cloud.boostAddLevels = new int[] { 2, 3, 5 };
        cloud.currentBoostAdd = 1;

        main.durationToAutosave = 30;
        main.playerBoostDuration = 20;
        main.playerFairyFlossLvl = 1;
        main.playerOfflineTimeStorage = 3600;
        input.maxAllowedTouches = 2;

        graphics.rainbowParticlePrefab = Node("RainbowParticle", prefabs);
        graphics.rainbowParticlePrefab.AddComponent<TextParticle>().text = graphics.rainbowParticlePrefab.AddComponent<TextMesh>();
        graphics.rainbowParticleCount = 10;
        graphics.rainbowParticleLifespan = 1;

        music.introTheme = AudioClip.Create("intro", 4 * 44100, 2, 44100, false);
        music.musicSource = game.AddComponent<AudioSource>();
        music.musicSource.clip = AudioClip.Create("theme", 60 * 44100, 2, 44100, false);

        // HUD
        GameObject canvas = Node("Canvas", root);
        sky.sky = Picture("Sky", canvas, "sky");
        sky.skyCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.25f, 1), new Keyframe(0.33f, 0), new Keyframe(0.67f, 0), new Keyframe(0.75f, 1), new Keyframe(1, 1));
        sky.sunrise = Picture("Sunrise", canvas, "sunrise");
        sky.sunriseCurve = new AnimationCurve(new Keyframe(0.2f, 0), new Keyframe(0.25f, 1), new Keyframe(0.3f, 0), new Keyframe(0.7f, 0), new Keyframe(0.75f, 1), new Keyframe(0.8f, 0));

        GameObject score = Node("Score", canvas, 0, 900);
        view.scoreText = Template<MenuTemplate>(score, string.Empty, Fitted("ScoreText", score));
        view.scoreText.rectTransform.sizeDelta = new Vector2(600, 100);
        view.boostText = Words("BoostText", canvas);
        view.boostBar = Picture("BoostBar", canvas, "boost-bar");
        view.fairyFlossInfoText = Words("FairyFlossInfoText", canvas);
        view.fairyFlossCountText = Words("FairyFlossCount", canvas);
        view.fairyFlossInfoImageContainer = Node("FairyFlossInfo", canvas);
        view.fairyFlossInfoImageBar = Picture("FairyFlossBar", view.fairyFlossInfoImageContainer, "fairy-floss-bar");
        view.rainbowIcon = new Sprite("rainbow");
        view.fairyFlossIcon = new Sprite("fairy-floss");
        view.catOpenMouth = new Sprite("cat-open-mouth");

        view.mainMenuButton = Button("MenuButton", canvas, view.TriggerMenu, "menu");
        view.mainMenuButton.subTemplates = new MenuTemplate[] { Icon("OpenIcon", view.mainMenuButton.gameObject, "menu-open"), Icon("CloseIcon", view.mainMenuButton.gameObject, "menu-close") };
        view.mainMenuButton.subTemplates[1].gameObject.SetActive(false);

        // Menu
        GameObject menu = Node("MainMenu", canvas, 1080, 0);
        menu.AddComponent<CanvasGroup>();
        MenuTemplate preferences = Page("Preferences", menu, "Preferences");
        MenuTemplate levelUp = Page("LevelUp", menu, "LevelUp.scrollable");
        MenuTemplate achievements = Page("Achievements", menu, "Achievements.scrollable");
        MenuTemplate premium = Page("Premium", menu, "Premium");
        MenuTemplate howto = Page("Howto", menu, "Howto");
        view.mainMenu = Template<MenuTemplate>(menu, "#xml:main-menu", Words("MenuTitle", menu));
        view.mainMenu.subTemplates = new MenuTemplate[] { preferences, levelUp, achievements, premium, howto };
        string[] pageTags = { "main-menu", "autoclicker-menu", "achivements-menu", "premium-menu", "howto-menu" };
        for (int i = 0; i < pageTags.Length; i++) {
            MenuTemplate page = view.mainMenu.subTemplates[i];
            Label("Text", Button("Menu" + page.name, menu, delegate { view.ChangeMenu(page); }, "menu-page").gameObject, "#xml:" + pageTags[i]);
        }

        text.languageSelectionToggle = Toggle("Language", preferences.gameObject, true);
        text.languageSelectionToggle.buttons = new ButtonTemplate[] {
            Button("German", text.languageSelectionToggle.gameObject, delegate { text.ChangeLanguage("german"); }, "flag-german"),
            Button("English", text.languageSelectionToggle.gameObject, delegate { text.ChangeLanguage("english"); }, "flag-english") };
        music.musicSlider = Node("MusicSlider", preferences.gameObject).AddComponent<Slider>();
        music.musicSlider.value = 1;
        music.musicSlider.onValueChanged.AddListener(delegate { music.setVolume(-1); });
        Button("Vibrate", preferences.gameObject, input.Vibrate, "vibrate");
        Button("Exit", preferences.gameObject, delegate { main.ExitGame(); }, "exit");
        for (int i = 1; i <= 4; i++) {
            int step = i;
            Button("Dev" + i, preferences.gameObject, delegate { dev.Input(step); }, "blank");
        }

        view.levelUpMultiply = Toggle("BuyMultiplier", levelUp.gameObject, false);
        view.levelUpMultiply.buttons = new ButtonTemplate[3];
        for (int i = 0; i < 3; i++) {
            int number = i;
            view.levelUpMultiply.buttons[i] = Button("x" + Mathf.Pow(10, i), view.levelUpMultiply.gameObject, delegate { view.levelUpMultiply.SetTo(number); }, "button");
            Words("Text", view.levelUpMultiply.buttons[i].gameObject).text = view.levelUpMultiply.buttons[i].name;
        }
        lists.levelUpList = Template<MenuTemplate>(Node("LevelUpList", levelUp.gameObject), string.Empty, null);
        lists.levelUpList.rectTransform.sizeDelta = new Vector2(1000, 0);
        levelUp.subTemplates = new MenuTemplate[] { lists.levelUpList };

        lists.achievementList = Template<MenuTemplate>(Node("AchievementList", achievements.gameObject), string.Empty, null);
        lists.achievementList.rectTransform.sizeDelta = new Vector2(1000, 100);
        MenuTemplate total = Template<MenuTemplate>(Node("Total", lists.achievementList.gameObject), string.Empty, null);
        GameObject totalPointsNode = Node("TotalPoints", total.gameObject);
        MenuTemplate totalPoints = Template<MenuTemplate>(totalPointsNode, string.Empty, Fitted("TotalPointsText", totalPointsNode));
        totalPoints.rectTransform.sizeDelta = new Vector2(300, 100);
        total.subTemplates = new MenuTemplate[] { totalPoints };
        lists.achievementList.subTemplates = new MenuTemplate[] { total };
        achievements.subTemplates = new MenuTemplate[] { lists.achievementList };

        Label("Text", Button("Support", premium.gameObject, advert.ShowAdvert, "support").gameObject, "#xmlList:0:advert-button");
        Button("TutBasics", howto.gameObject, view.ShowTut_Basics, "rainbow");
        Button("TutFairyFloss", howto.gameObject, view.ShowTut_FairyFloss, "fairy-floss");
        Button("TutOfflineTime", howto.gameObject, view.ShowTut_OfflineTime, "cat-open-mouth");

        // Pop-ups
        view.infoInterstitial = Template<MenuTemplate>(Node("Interstitial", canvas), string.Empty, null);
        view.infoInterstitial.subTemplates = new MenuTemplate[] { Template<MenuTemplate>(Node("Content", view.infoInterstitial.gameObject), string.Empty, null), Template<MenuTemplate>(Node("Buttons", view.infoInterstitial.gameObject, 0, -600), string.Empty, null) };
        view.infoInterstitial.subTemplates[0].rectTransform.sizeDelta = new Vector2(800, 0);
        view.infoInterstitial.gameObject.SetActive(false);

        // Prefabs
        ListEntryTemplate entry = Entry("InterstitialEntry", prefabs, 800, 100, 0);
        entry.relatedText.rectTransform.anchoredPosition = new Vector2(120, 0);
        entry.relatedText.rectTransform.sizeDelta = new Vector2(680, 40);
        entry.contentSizeFitter = entry.relatedText.gameObject.AddComponent<ContentSizeFitter>();
        view.interstitialEntryPrefab = entry.gameObject;
        ButtonTemplate popupButton = Button("InterstitialButton", prefabs, null, "button");
        popupButton.relatedText = Words("Text", popupButton.gameObject);
        popupButton.subTemplates = new MenuTemplate[] { Icon("Accept", popupButton.gameObject, "accept"), Icon("Cancel", popupButton.gameObject, "cancel") };
        popupButton.rectTransform.sizeDelta = new Vector2(200, 100);
        view.interstitialButtonPrefab = popupButton.gameObject;

        ListEntryTemplate levelUpEntry = Entry("LevelUpEntry", prefabs, 1000, 150, 3);
        ButtonTemplate buy = levelUpEntry.buttons[2];
        buy.relatedText = Words("Price", buy.gameObject);
        buy.subTemplates = new MenuTemplate[] { Icon("Lock", buy.gameObject, "lock") };
        levelUpEntry.subTemplates = new MenuTemplate[] { Label("Level", levelUpEntry.gameObject, string.Empty), Label("Earnings", levelUpEntry.gameObject, string.Empty) };
        lists.levelUpEntryPrefab = levelUpEntry.gameObject;
        lists.achievementEntryPrefab = Entry("AchievementEntry", prefabs, 1000, 120, 1).gameObject;
        lists.autoclickerImages = Sprites("autoclicker-", 6);
        lists.achievementImages = Sprites("achievement-", 18);

        return root;
    }

    static GameObject Node(string name, GameObject parent, float x = 0, float y = 0) {
        GameObject node = new GameObject(name);
        if (parent != null) {
            node.transform.SetParent(parent.transform, false);
        }
        node.transform.localPosition = new Vector3(x, y, 0);
        return node;
    }

    static GameObject Touchable(string name, GameObject parent, float x, float y, float size) {
        GameObject node = Sprite(name, parent, name.ToLower(), x, y).gameObject;
        node.tag = "Touchable";
        node.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
        return node;
    }

    static SpriteRenderer Sprite(string name, GameObject parent, string art, float x = 0, float y = 0) {
        SpriteRenderer renderer = Node(name, parent, x, y).AddComponent<SpriteRenderer>();
        renderer.sprite = new Sprite(art);
        return renderer;
    }

    static Sprite[] Sprites(string name, int count) {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++) {
            sprites[i] = new Sprite(name + i);
        }
        return sprites;
    }

    static Image Picture(string name, GameObject parent, string art) {
        Image image = Node(name, parent).AddComponent<Image>();
        image.sprite = new Sprite(art);
        return image;
    }

    static Text Words(string name, GameObject parent) {
        return Node(name, parent).AddComponent<Text>();
    }

    static Text Fitted(string name, GameObject parent) {
        Text words = Words(name, parent);
        words.rectTransform.sizeDelta = new Vector2(300, 100);
        words.gameObject.AddComponent<ContentSizeFitter>().enabled = false;
        return words;
    }

    static T Template<T>(GameObject node, string title, Text relatedText) where T : MenuTemplate {
        T template = node.AddComponent<T>();
        template.title = title;
        template.rectTransform = (RectTransform)node.transform;
        template.relatedText = relatedText;
        return template;
    }

    /// <summary>
    /// A label whose words come from the language files by the tag in its title.
    /// </summary>
    static MenuTemplate Label(string name, GameObject parent, string title) {
        Text words = Words(name, parent);
        return Template<MenuTemplate>(words.gameObject, title, words);
    }

    static MenuTemplate Icon(string name, GameObject parent, string art) {
        return Template<MenuTemplate>(Picture(name, parent, art).gameObject, string.Empty, null);
    }

    static MenuTemplate Page(string name, GameObject menu, string title) {
        MenuTemplate page = Template<MenuTemplate>(Node(name, menu), title, null);
        page.gameObject.SetActive(false);
        return page;
    }

    static ButtonTemplate Button(string name, GameObject parent, UnityAction call, string art) {
        ButtonTemplate button = Template<ButtonTemplate>(Picture(name, parent, art).gameObject, string.Empty, null);
        button.buttonElement = button.gameObject.AddComponent<Button>();
        if (call != null) {
            button.buttonElement.onClick.AddListener(call);
        }
        return button;
    }

    static ToggleBarTemplate Toggle(string name, GameObject parent, bool doNotInitialize) {
        ToggleBarTemplate toggle = Template<ToggleBarTemplate>(Node(name, parent), string.Empty, null);
        toggle.doNotInitialize = doNotInitialize;
        return toggle;
    }

    /// <summary>
    /// A list entry with its name, image and buttons "Premium", "Info", "Buy", the first count of them.
    /// </summary>
    static ListEntryTemplate Entry(string name, GameObject parent, float width, float height, int buttons) {
        ListEntryTemplate entry = Template<ListEntryTemplate>(Node(name, parent), string.Empty, null);
        entry.rectTransform.sizeDelta = new Vector2(width, height);
        entry.image = Picture("Image", entry.gameObject, "blank");
        entry.image.rectTransform.sizeDelta = new Vector2(100, 100);
        entry.relatedText = Words(buttons == 0 ? "Text" : "Name", entry.gameObject);
        string[] names = buttons == 1 ? new string[] { "Info" } : new string[] { "Premium", "Info", "Buy" };
        entry.buttons = new ButtonTemplate[buttons];
        for (int i = 0; i < buttons; i++) {
            entry.buttons[i] = Button(names[i], entry.gameObject, null, names[i].ToLower());
        }
        return entry;
    }
}
