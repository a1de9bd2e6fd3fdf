// The game's scenes, which Unity would load from its scene assets: the objects each scene holds,
// with their settings. Engine calls Build as a scene loads.
using UnityEngine;
using Velralix.AdMediation;

public static class Scenes
{
    /// <summary>
    /// Set from the command line before the first scene loads. buildKept copies them into
    /// LevelSystem only once, so changing them later does not reach it.
    /// </summary>
    public static bool s_isFree;
    public static bool s_isAmazon;

    /// <summary>
    /// Every scene gets a fresh GUI root and fade overlay, then the menu or level objects that its
    /// name calls for. A scene such as select_season gets only the GUI root.
    /// </summary>
    public static void Build(string scene)
    {
        // The objects kept across scenes come with the first scene.
        if (!LevelSystem.getInstance())
        {
            buildKept();
        }

        GameObject gui = buildGui(scene);
        if (scene == "main_menu")
        {
            buildMainMenu(gui);
        }
        else if (scene.Contains("_level_"))
        {
            buildLevel(gui);
        }
    }

    static void buildKept()
    {
        // The same ad object is listed in both prefab arrays below, for the free and the full
        // version.
        GameObject ads = Engine.Asset("AdSystem");
        ads.AddComponent<AdMediationSystem>();
        ads.AddComponent<AdController>();
        ads.AddComponent<AdShowController>();

        LevelSystem levelSystem = new GameObject("LevelSystem").AddComponent<LevelSystem>();
        // These are given as names, and buildGui creates the overlay and text elements under
        // exactly these names.
        levelSystem.m_guiElementName = "fade_out";
        levelSystem.m_textAreaLevelName = "text_level";
        levelSystem.m_textAreaLoadingName = "text_loading";
        levelSystem.m_textAreaHSLevelName = "text_hs";
        levelSystem.m_textAreaRHSLevelName = "text_hs_value";
        levelSystem.m_menuLevelName = "main_menu";
        levelSystem.m_locationLevelName = "select_season";
        levelSystem.m_finishLevelName = "game_complete";
        levelSystem.m_finishLevelNameFree = "game_complete_free";
        levelSystem.m_isAutoDetermineLevel = true;
        levelSystem.m_bundleLevelNames = new string[] { "1", "2" };
        levelSystem.m_firstBundleName = "1";
        levelSystem.freeLevelCount = new int[] { 3, 2 };
        levelSystem.fullLevelCount = new int[] { 3, 3 };
        levelSystem.m_delayLoadNoLevel = 1.0f;
        levelSystem.m_delayLoadLevel = 1.0f;
        levelSystem.m_isFreeVersion = s_isFree;
        levelSystem.m_isAmazonVersion = s_isAmazon;
        levelSystem.m_mainMenuPostfixTitle = LevelSystem.MainMenuPostfixTitle.FREE;
        levelSystem.m_androidGetFullLink = "https://play.google.com/store/apps/details?id=com.example.game.full";
        levelSystem.m_amazonGetFullLink = "https://www.amazon.com/gp/mas/dl/android?p=com.example.game.full";
        levelSystem.m_iosGetFullLink = "http://itunes.apple.com/app/example-game/id000000002";
        levelSystem.createFreeVersionPrafabs = new GameObject[] { ads };
        levelSystem.createPrafabs = new GameObject[] { ads };

        new GameObject("SaveSystem").AddComponent<SaveSystem>();
        new GameObject("SoundManager").AddComponent<SoundManager>();
        GameObject score = new GameObject("ScoreSystem");
        score.AddComponent<ScoreSystem>();
        score.AddComponent<Achievement>().m_name = "levels_in_row";
    }

    // The GUI root with its camera, and the black overlay of LevelSystem with the loading texts:
    // clear in the main menu, black in the other scenes until they fade it out.
    static GameObject buildGui(string scene)
    {
        GameObject gui = new GameObject("gui");
        gui.AddComponent<Camera>();
        gui.AddComponent<GuiManager>().m_guiCorePivot = gui;

        // Alpha is 0 in the main menu and 1 elsewhere. The overlay and all four texts share it, so
        // they appear and disappear together.
        float alpha = scene == "main_menu" ? 0.0f : 1.0f;
        GameObject fade = element("fade_out", gui, 0, 0, alpha);
        // element starts the overlay white, so its colour is replaced here to make it black at the
        // same alpha.
        fade.GetComponent<Renderer>().material.color = new Color(0, 0, 0, alpha);
        fade.transform.localScale = new Vector3(14, 10, 1);
        // Added after the alpha is set, because AlphaController reads the alpha on Awake: alpha 0
        // gives INVISIBLE in the main menu, and alpha 1 gives VISIBLE in a level.
        fade.AddComponent<AlphaController>();
        // The texts are children of the overlay, so a fade with the children flag changes them
        // along with it.
        text("text_level", fade, 0, 0.1f, "Level ", alpha);
        text("text_hs", fade, -0.1f, 0, "High score:", alpha);
        text("text_hs_value", fade, 0.1f, 0, "", alpha);
        text("text_loading", fade, 0, -0.2f, "Loading...", alpha);
        return gui;
    }

    static void buildMainMenu(GameObject gui)
    {
        MainMenuInputListener listener = new GameObject("MainMenuInputListener").AddComponent<MainMenuInputListener>();
        listener.m_moveGuiElementNames = new string[] { "menu_main", "game_title" };
        listener.m_menuOptiosName = "menu_options";
        listener.m_backButtonName = "but_back";

        // moving gives each panel its slide offset: the main menu moves -15 along x, the title
        // moves up 6, the options and the other side panels move +15, and the back button moves
        // -5.
        GameObject menu = moving(element("menu_main", gui, 0, 0), -15, 0);
        // Buttons stand 1.2 units apart in a column, with side columns at x -4 and 4 and a row of
        // three at y -3.6.
        button("but_play", menu, 0, 2.4f, ButtonType.SELECT_SEASON);
        button("but_options", menu, 0, 1.2f, ButtonType.MENU_OPTION);
        button("but_credits", menu, 0, 0, ButtonType.CREDITS_INFO);
        button("but_promotion", menu, 0, -1.2f, ButtonType.PROMOTION);
        button("but_achievements", menu, -4, 1.2f, ButtonType.ACHIEVEMENTS);
        button("but_leaderboards", menu, -4, 0, ButtonType.LEADERBOARDS);
        button("but_appstore", menu, 4, 1.2f, ButtonType.GET_FULL);
        button("but_jalnolia_menu", menu, 4, 0, ButtonType.MIRAGE_LAB_LINK);
        button("but_facebook", menu, -1.2f, -3.6f, ButtonType.SHARE_FACEBOOK);
        button("but_twitter", menu, 0, -3.6f, ButtonType.SHARE_TWITTER);
        button("but_vk", menu, 1.2f, -3.6f, ButtonType.SHARE_VK);

        GameObject title = moving(text("game_title", gui, 0, 4, "Game"), 0, 6);
        element("pic_free", title, 1.5f, 0);
        text("text_lite", title, 1.5f, -0.5f, "LITE");

        GameObject options = moving(element("menu_options", gui, 0, 0), 15, 0);
        // fading with 1 starts visible and with 0 invisible. The option title, the reset button
        // and the slider labels show at first; the reset question and its answers do not.
        fading(text("text_option", options, 0, 3, "Options"), 1);
        fading(button("but_reset_game", options, 0, -2, ButtonType.RESET_GAME), 1);
        // Each slider is a child of its label, 2 units to its right.
        button("sbut_music", fading(text("volume_music", options, -1, 1, "Music"), 1), 2, 0, ButtonType.SLIDER);
        button("sbut_sound", fading(text("volume_sound", options, -1, 0, "Sound"), 1), 2, 0, ButtonType.SLIDER);
        fading(button("but_yes", options, -1, -1, ButtonType.YES), 0);
        fading(button("but_no", options, 1, -1, ButtonType.NO), 0);
        fading(text("text_reset1", options, 0, 1.5f, "Reset the game?"), 0);
        fading(text("text_reset2", options, 0, 0.5f, "All progress will be lost."), 0);
        // The hidden answer buttons are moved to layer 4 and lose their collider, so GuiManager,
        // which only raycasts layer 8, cannot press them.
        foreach (string name in new string[] { "but_yes", "but_no" })
        {
            // getChild searches the whole subtree, inactive objects included, so both buttons are
            // found under the options panel.
            GameObject question = options.GetComponent<GuiElement>().getChild(name).gameObject;
            question.layer = 4;
            question.GetComponent<Collider>().enabled = false;
        }

        GameObject promotion = moving(text("menu_promotion", gui, 0, 0, "News"), 15, 0);
        button("but_promo_interstitial", promotion, 0, -1.2f, ButtonType.PROMOTION_INTERSTITIAL);

        moving(button("but_back", gui, -5, -4, ButtonType.BACK), -5, 0);

        // The credits text and the logo start inactive as well as transparent.
        fading(text("credits_info", gui, 0, 0, "Credits"), 0).SetActive(false);
        fading(element("screen_logo", gui, 0, 0), 0).SetActive(false);

        // The name entry panel is built only on desktop, not on Android or iPhone.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            moving(text("menu_enter_name", gui, 0, 0, "Enter your name"), 15, 0);
        }
    }

    static void buildLevel(GameObject gui)
    {
        GameObject level = new GameObject("level");
        level.AddComponent<InputListener>();
        level.AddComponent<StateListener>();
        // The listener gets the bomb menu and frame below, which its init and its current-button
        // handler use.
        GuiListener listener = level.AddComponent<GuiListener>();

        GameObject menu = element("menu_bomb", gui, 5, 0);
        ButtonLMenu bombMenu = menu.AddComponent<ButtonLMenu>();
        bombMenu.m_buttonOffset = 1.2f;
        bombMenu.m_type = ButtonMenuType.BOMB;
        button("but_bomb_1", menu, 0, 0, ButtonType.BOMB_1);
        button("but_bomb_2", menu, 0, 0, ButtonType.BOMB_2);
        button("but_bomb_3", menu, 0, 0, ButtonType.BOMB_3);
        // The highlight frame gets alpha 0 twice: element gives it alpha 0, and fading sets 0
        // again before its AlphaController reads it.
        GameObject frame = fading(element("frame_bomb", menu, 0, 0, 0), 0);
        FrameBombButton frameBombButton = frame.AddComponent<FrameBombButton>();
        frameBombButton.m_defLocalScale = new Vector3(0.2f, 0.2f, 0);
        listener.m_bombMenu = bombMenu;
        listener.m_frameBombButton = frameBombButton;

        GameObject skip = button("but_skip_level", gui, -5, -4, ButtonType.SKIP_LEVEL);
        ButtonSkipLevel skipLevel = skip.AddComponent<ButtonSkipLevel>();
        skipLevel.m_button = skip.GetComponent<BL_Button>();
        // The label is a child of the button, and ButtonSkipLevel keeps references to both, along
        // with the colours for the enabled and disabled states.
        skipLevel.m_textArea = text("text_skip_level", skip, 0, 0, "Skip level").GetComponent<TextArea>();
        skipLevel.m_textNormalColor = Color.white;
        skipLevel.m_textDisableColor = new Color(0.5f, 0.5f, 0.5f);
        skipLevel.m_backgroundDisableColor = new Color(0.5f, 0.5f, 0.5f);
    }

    /// <summary>
    /// Every GUI object gets a GuiElement and a renderer whose colour is white at the given alpha.
    /// </summary>
    static GameObject element(string name, GameObject parent, float x, float y, float alpha = 1.0f)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        go.AddComponent<GuiElement>();
        go.AddComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
        return go;
    }

    static GameObject button(string name, GameObject parent, float x, float y, ButtonType type)
    {
        GameObject go = element(name, parent, x, y);
        // Layer 8 and a collider make the button reachable by GuiManager's raycast, which only
        // hits that layer.
        go.AddComponent<BL_Button>().m_type = type;
        go.AddComponent<Collider>();
        go.layer = 8;
        return go;
    }

    static GameObject text(string name, GameObject parent, float x, float y, string value, float alpha = 1.0f)
    {
        GameObject go = element(name, parent, x, y, alpha);
        go.AddComponent<TextMesh>();
        go.AddComponent<TextArea>().m_text = value;
        return go;
    }

    static GameObject moving(GameObject go, float x, float y)
    {
        go.AddComponent<MoveController>().m_moveOffset = new Vector3(x, y, 0);
        return go;
    }

    static GameObject fading(GameObject go, float alpha)
    {
        // The alpha is set before AlphaController is added, so that its Awake starts it in the
        // matching state.
        go.GetComponent<Renderer>().material.color.a = alpha;
        go.AddComponent<AlphaController>();
        return go;
    }
}
