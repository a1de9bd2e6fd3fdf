/*
 * Drives the main menu scene through World: each test starts a fresh game, advances time with
 * Wait, presses named buttons with Click, then checks element positions, alpha, activity,
 * pressability and the lines the game printed. Menu starts the scene and waits two seconds, so the
 * opening logo is already gone before the test acts. Panels slide on x between 0 and -15 or 15,
 * and the title on y between 4 and 10. Each wait is chosen to land either in the middle of a
 * transition or after it ends. The engine and the singletons are shared, so the tests run one at a
 * time.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Store address prefixes; the share and get-full cases add a build-specific suffix to them,
    /// for example GP + ".full".
    /// </summary>
    const string GP = "https://play.google.com/store/apps/details?id=com.example.game";
    const string IT = "http://itunes.apple.com/app/example-game";

    /// <summary>
    /// The logo is gone by 1.6 s (see the first test), so a 2 s wait leaves the menu idle and
    /// clickable.
    /// </summary>
    static World Menu(bool free = false, bool amazon = false, RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
    {
        World world = new World("main_menu", free, amazon, platform);
        world.Wait(2);
        return world;
    }

    static void At(string name, float x, float y)
    {
        Vector3 p = World.Element(name).transform.localPosition;
        // Moves are animated in floats, so positions are compared within 0.01, and the failure
        // message gives the actual position.
        Assert.True(Math.Abs(p.x - x) < 0.01f && Math.Abs(p.y - y) < 0.01f, name + " is at " + p);
    }

    static float Alpha(string name) { return World.Element(name).GetComponent<Renderer>().material.color.a; }

    /// <summary>
    /// activeSelf reads the object's own flag, not whether its parents are active.
    /// </summary>
    static bool Active(string name) { return World.Element(name).gameObject.activeSelf; }

    static void Pressable(bool on, params string[] names)
    {
        foreach (string name in names)
        {
            GameObject go = World.Element(name).gameObject;
            // A button counts as pressable only when its collider is enabled and it sits on layer
            // 8; it must be on layer 4 when it is not pressable.
            Assert.True(go.GetComponent<Collider>().enabled == on && go.layer == (on ? 8 : 4), name + " pressable is not " + on);
        }
    }

    [Fact]
    public void FirstLaunchShowsTheLogoThenTheMenuAndMusic()
    {
        // The World constructor has already run one frame, so the waits below add to that frame.
        using (World world = new World())
        {
            // At 1.4 s the logo is still fully opaque and the music has not started; by 1.6 s the
            // logo is hidden and the music is playing.
            world.Wait(1.4f);
            Assert.True(Active("screen_logo"));
            Assert.Equal(1f, Alpha("screen_logo"));
            Assert.DoesNotContain("audio: play", world.Output);
            world.Wait(0.2f);
            Assert.False(Active("screen_logo"));
            Assert.Contains("audio: play", world.Output);
        }
    }

    [Fact]
    public void ReturningToTheMenuSkipsTheLogoAndKeepsTheMusic()
    {
        using (World world = Menu())
        {
            // Reloads the menu as a way back from elsewhere would, without starting a new World.
            LevelSystem.getInstance().loadNotLevel(LevelSystem.State.LOAD_MAIN_MENU);
            world.Wait(0.5f);
            Assert.False(Active("screen_logo"));
            world.Click("but_options");
            world.Wait(1.5f);
            At("menu_options", 0, 0);
            // Splitting on the line gives two pieces only when it appears exactly once, so the
            // reload did not start the music again.
            Assert.Equal(2, world.Output.Split("audio: play").Length);
        }
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void TitleMarksFollowTheBuild(bool free, bool lite)
    {
        using (World world = new World(free: free))
        {
            if (lite)
            {
                // The lite mark is set on the level system and only takes effect after the menu is
                // loaded again.
                LevelSystem.getInstance().m_mainMenuPostfixTitle = LevelSystem.MainMenuPostfixTitle.LITE;
                LevelSystem.getInstance().loadNotLevel(LevelSystem.State.LOAD_MAIN_MENU);
                world.Wait(1);
            }
            // For example, free and lite shows text_lite with pic_free hidden, while a full build
            // shows neither and swaps the store button for but_jalnolia_menu.
            Assert.Equal(free && !lite, World.Element("pic_free").GetComponent<Renderer>().enabled);
            Assert.Equal(free && lite, Active("text_lite"));
            Assert.Equal(free, Active("but_appstore"));
            Assert.Equal(!free, Active("but_jalnolia_menu"));
        }
    }

    [Fact]
    public void OptionsMoveInWithTheBackButtonAndBackReturns()
    {
        using (World world = Menu())
        {
            world.Click("but_options");
            // Half a second in, the back button has not started moving; it reaches -5 only once
            // the menu has slid out.
            world.Wait(0.5f);
            At("but_back", -10, -4);
            world.Wait(1);
            // After the transition the main menu has moved off to the left and the title has gone
            // up to 10.
            At("menu_main", -15, 0);
            At("game_title", 0, 10);
            At("menu_options", 0, 0);
            At("but_back", -5, -4);
            world.Click("but_back");
            world.Wait(1.5f);
            At("menu_main", 0, 0);
            At("game_title", 0, 4);
            At("menu_options", 15, 0);
            At("but_back", -10, -4);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ResetAsksAndOnlyYesWipesProgress(bool yes)
    {
        using (World world = Menu())
        {
            LevelSystem.BundleInfo pack = LevelSystem.getInstance().getBundle("2");
            // Gives bundle "2" progress, an achievement and a briefing count, so the reset has
            // something to wipe.
            pack.m_isOpened = true;
            pack.m_levels[0].m_levelComplete = 1;
            pack.m_levels[0].m_highScore = 50;
            SaveSystem.getInstance().saveAchievementEarned("levels_in_row");
            SaveSystem.getInstance().setNumBriefing(3);
            world.Click("but_options");
            world.Wait(1.5f);
            world.Click("but_reset_game");
            world.Wait(1.5f);
            // The question replaces the options text, and only yes and no can be pressed until it
            // is answered.
            Assert.Equal(0f, Alpha("text_option"));
            Assert.Equal(1f, Alpha("text_reset1"));
            Pressable(true, "but_yes", "but_no");
            Pressable(false, "but_reset_game", "sbut_music", "sbut_sound");
            world.Click(yes ? "but_yes" : "but_no");
            world.Wait(1.5f);
            Assert.Equal(1f, Alpha("text_option"));
            Assert.Equal(0f, Alpha("text_reset1"));
            Pressable(false, "but_yes", "but_no");
            Pressable(true, "but_reset_game", "sbut_music", "sbut_sound");
            Assert.Equal(!yes, pack.m_isOpened);
            Assert.Equal(yes ? 0 : 1, pack.m_levels[0].m_levelComplete);
            Assert.Equal(yes ? 0 : 50, pack.m_levels[0].m_highScore);
            // Bundle "1" keeps its first level complete in both cases, so the reset leaves that
            // level done.
            Assert.Equal(1, LevelSystem.getInstance().getBundle("1").m_levels[0].m_levelComplete);
            Assert.Equal(!yes, SaveSystem.getInstance().m_achievementSaves["levels_in_row"]);
            Assert.Equal(yes ? 0 : 3, SaveSystem.getInstance().getNumBriefingComplete());
            // Only yes asks the game services to reset achievements.
            Assert.Equal(yes, world.Output.Contains("game center: reset all achievements"));
        }
    }

    [Fact]
    public void BackFromTheResetQuestionReopensPlainOptions()
    {
        using (World world = Menu())
        {
            world.Click("but_options");
            world.Wait(1.5f);
            world.Click("but_reset_game");
            // Back is pressed 0.2 s into the question, while the question is still being shown.
            world.Wait(0.2f);
            world.Click("but_back");
            world.Wait(1.5f);
            // Options slides out to 15; reopening it must show the plain options with the question
            // hidden and not pressable.
            At("menu_options", 15, 0);
            world.Click("but_options");
            world.Wait(1.5f);
            Assert.Equal(1f, Alpha("text_option"));
            Assert.Equal(0f, Alpha("but_yes"));
            Pressable(false, "but_yes", "but_no");
            Pressable(true, "but_reset_game", "sbut_music", "sbut_sound");
        }
    }

    [Fact]
    public void PromotionReportsAndMovesInAndBackReturns()
    {
        using (World world = Menu())
        {
            world.Click("but_promotion");
            world.Wait(1.5f);
            Assert.Contains("analytics: button Promotion News", world.Output);
            Assert.Contains("promotion: complete", world.Output);
            At("menu_promotion", 0, 0);
            At("menu_main", -15, 0);
            At("but_back", -5, -4);
            // Checked right after the click with no wait.
            world.Click("but_promo_interstitial");
            Assert.Contains("analytics: button Promotion Interstitial", world.Output);
            world.Click("but_back");
            world.Wait(1.5f);
            At("menu_promotion", 15, 0);
            At("menu_main", 0, 0);
            At("but_back", -10, -4);
        }
    }

    [Fact]
    public void CreditsFadeInAfterTheMenuAndOutBeforeItReturns()
    {
        using (World world = Menu())
        {
            world.Click("but_credits");
            // The credits stay inactive until the menu has moved out, then fade in.
            world.Wait(0.5f);
            Assert.False(Active("credits_info"));
            world.Wait(1.5f);
            At("menu_main", -15, 0);
            At("game_title", 0, 10);
            Assert.Equal(1f, Alpha("credits_info"));
            At("but_back", -5, -4);
            world.Click("but_back");
            // 0.3 s after back, the menu has not moved yet and the credits are partly faded; the
            // menu returns only after they are gone.
            world.Wait(0.3f);
            At("menu_main", -15, 0);
            Assert.InRange(Alpha("credits_info"), 0.01f, 0.99f);
            world.Wait(1.5f);
            Assert.False(Active("credits_info"));
            At("menu_main", 0, 0);
            At("game_title", 0, 4);
            At("but_back", -10, -4);
        }
    }

    [Fact]
    public void ClicksAreIgnoredWhileTheLogoShowsTheCreditsCloseOrATransitionRuns()
    {
        // No Menu wait, so the logo is still up and the achievements click must print nothing.
        using (World world = new World())
        {
            world.Click("but_achievements");
            world.Wait(2);
            Assert.DoesNotContain("game center", world.Output);
            world.Click("but_credits");
            world.Wait(2);
            world.Click("but_back");
            // Presses back directly, one frame after the first back click; while the credits close
            // it must stay NORMAL.
            BL_Button back = World.Element("but_back").m_buttonComponent;
            Engine.SetInput(Camera.main.WorldToScreenPoint(back.transform.position), true, false);
            Engine.Frame(Program.FRAME_TIME);
            Assert.Equal(BL_Button.State.NORMAL, back.getState());
            world.Wait(2);
            // Sets the main menu's move speed to 1 before two clicks that must fall in one
            // transition; promotion must stay at 15 and report nothing.
            World.Element("menu_main").m_moveController.m_speed = 1;
            world.Click("but_options");
            world.Click("but_promotion");
            world.Wait(2);
            At("menu_promotion", 15, 0);
            Assert.DoesNotContain("Promotion News", world.Output);
            world.Click("but_back");
            world.Wait(1.5f);
            // Play starts a transition, so the options click right after it must leave options at
            // 15 one sixtieth of a second later.
            world.Click("but_play");
            world.Click("but_options");
            world.Wait(1f / 60);
            At("menu_options", 15, 0);
        }
    }

    [Theory]
    [InlineData("but_achievements", "game center: show achievements")]
    [InlineData("but_leaderboards", "game center: show leaderboard")]
    public void GameServiceButtonsOpenTheirScreens(string button, string line)
    {
        using (World world = Menu())
        {
            world.Click(button);
            // The request is printed right after the click, with no wait.
            Assert.Contains(line, world.Output);
        }
    }

    [Theory]
    [InlineData(false, GP + ".full")]
    [InlineData(true, "https://www.amazon.com/gp/mas/dl/android?p=com.example.game.full")]
    public void GetFullOpensTheStoreOfTheBuild(bool amazon, string url)
    {
        // A free Android build; the amazon flag picks which store's full-version address is
        // opened.
        using (World world = Menu(true, amazon, RuntimePlatform.Android))
        {
            world.Click("but_appstore");
            // The trailing newline makes the match end exactly at the address.
            Assert.Contains("open url: " + url + "\n", world.Output);
        }
    }

    [Theory]
    [InlineData("but_facebook", "facebook", RuntimePlatform.Android, true, GP + "free")]
    [InlineData("but_twitter", "twitter", RuntimePlatform.Android, false, GP + ".full")]
    [InlineData("but_vk", "vk", RuntimePlatform.IPhonePlayer, true, IT + "-free/id000000001")]
    [InlineData("but_facebook", "facebook", RuntimePlatform.IPhonePlayer, false, IT + "/id000000002")]
    [InlineData("but_twitter", "twitter", RuntimePlatform.WindowsPlayer, false, GP + "free")]
    public void ShareOpensTheAddressForThePlatformAndBuild(string button, string service, RuntimePlatform platform, bool free, string store)
    {
        using (World world = Menu(free, false, platform))
        {
            world.Click(button);
            Assert.Contains("open url: http://api.addthis.com/oexchange/0.8/forward/" + service + "/offer?url=" + store + "\n", world.Output);
        }
    }

    [Fact]
    public void SavedVolumesAreAppliedAtTheFirstSceneAndShownOnTheSliders()
    {
        // A temporary prefs file carries the volumes from the first game to the second and is
        // deleted even if an assertion fails.
        string prefs = Path.GetTempFileName();
        try
        {
            using (World world = new World(prefsFile: prefs))
            {
                SoundManager.getInstance().setMusicVolume(0.3f);
                SoundManager.getInstance().setSoundVolume(0.6f);
                // Quits so that the volumes are kept in the prefs file the second World reads.
                Engine.Quit();
            }
            using (World world = new World(prefsFile: prefs))
            {
                // The sliders show the saved values right after start, and after the wait the
                // music plays at the saved volume.
                Assert.Equal(0.3f, World.Element("sbut_music").m_buttonComponent.m_sliderValue);
                Assert.Equal(0.6f, World.Element("sbut_sound").m_buttonComponent.m_sliderValue);
                world.Wait(2);
                Assert.Contains("audio: play SoundManager at volume 0.3\n", world.Output);
            }
        }
        finally
        {
            File.Delete(prefs);
        }
    }

    [Fact]
    public void EnterNameMovesTheMenuOutAndTheNamePanelIn()
    {
        using (World world = Menu())
        {
            // Called directly rather than through a button, then checked once the panels have
            // finished moving.
            MainMenuInputListener.getInstance().enableEnterName();
            world.Wait(1.5f);
            At("menu_enter_name", 0, 0);
            At("menu_main", -15, 0);
            At("game_title", 0, 10);
        }
    }
}
