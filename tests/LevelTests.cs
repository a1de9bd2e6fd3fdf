/*
 * Tests level progress and loading by starting a simulated World, often on a prefs file that an
 * earlier World wrote and saved on quit. Progress for each level is stored under the level's name
 * as Base64 text of "highscore;stars;flag;0". The Info helper gives the in-memory state in the
 * same form, and Saved gives the stored one, so the two can be compared directly. Further tests
 * follow the fade overlay and its texts through level, menu, restart and finish loads by stepping
 * time. Temp prefs files are listed on the instance and deleted in Dispose, which xUnit calls
 * after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using State = LevelSystem.State;

public class LevelTests : IDisposable
{
    /// <summary>
    /// The temp prefs files this test created, deleted in Dispose.
    /// </summary>
    readonly List<string> m_files = new List<string>();

    public void Dispose() { foreach (string file in m_files) File.Delete(file); }

    static LevelSystem LS { get { return LevelSystem.getInstance(); } }

    static string B64(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)); }

    /// <summary>
    /// A missing key falls back to the encoded "none", so an unsaved level reads as "none".
    /// </summary>
    static string Saved(string level) { return Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString(level, B64("none")))); }

    /// <summary>
    /// Searches every pack for the level by name. The last field is always written as 0, matching
    /// the stored form.
    /// </summary>
    static string Info(string level)
    {
        LevelSystem.LevelInfo l = LS.m_bundleLevels.SelectMany(b => b.m_levels).First(i => i.m_name == level);
        return l.m_highScore + ";" + l.m_starCount + ";" + l.m_levelComplete + ";0";
    }

    // "+pack" when open, then each level as pack_number#count:complete.
    static string Levels()
    {
        // Level names are shortened by replacing "_level_" with "_". The count runs across packs,
        // so 2_01 is #4 after the three levels of pack 1.
        return string.Join(" ", LS.m_bundleLevels.Select(b => (b.m_isOpened ? "+" : "-") + b.m_name + " " +
            string.Join(" ", b.m_levels.Select(l => l.m_name.Replace("_level_", "_") + "#" + l.m_count + ":" + l.m_levelComplete))));
    }

    static float Alpha(string name) { return World.Element(name).GetComponent<Renderer>().material.color.a; }

    /// <summary>
    /// Tests whether the element's Renderer is enabled, not whether its object is active.
    /// </summary>
    static bool Shown(string name) { return World.Element(name).GetComponent<Renderer>().enabled; }

    static string Text(string name) { return World.Element(name).GetComponent<TextMesh>().text; }

    static string Scene { get { return Application.loadedLevelName; } }

    // A prefs file with these levels saved, written by a game that quit.
    string Prefs(params string[] pairs)
    {
        string file = Path.GetTempFileName();
        m_files.Add(file);
        // Pairs alternate between level name and value, so an even count is needed. Each value is
        // Base64-encoded as the game stores it, and Quit writes the prefs to the file.
        using (new World(prefsFile: file))
        {
            for (int i = 0; i < pairs.Length; i += 2) PlayerPrefs.SetString(pairs[i], B64(pairs[i + 1]));
            Engine.Quit();
        }
        return file;
    }

    // The active objects: each is hidden once found, then all are shown again.
    static List<GameObject> Objects()
    {
        List<GameObject> found = new List<GameObject>();
        // Each object found is deactivated, so the next search returns a different one. The loop
        // stops when none is left to find.
        for (Transform t; (t = (Transform)UnityEngine.Object.FindObjectOfType(typeof(Transform))) != null;)
        {
            found.Add(t.gameObject);
            t.gameObject.SetActive(false);
        }
        foreach (GameObject go in found) go.SetActive(true);
        return found;
    }

    [Theory]
    [InlineData(false, "+1 1_01#1:1 1_02#2:0 1_03#3:0 -2 2_01#4:0 2_02#5:0 2_03#6:0")]
    [InlineData(true, "+1 1_01#1:1 1_02#2:0 1_03#3:0 -2 2_01#4:0 2_02#5:0")]
    public void LevelListFollowsTheBuildsCounts(bool free, string levels)
    {
        using (World world = new World(free: free))
        {
            world.Wait(2);
            Assert.Equal(levels, Levels());
        }
    }

    [Fact]
    public void SavedProgressIsRestoredAndUnlocksThePacksBefore()
    {
        // 1_01 was saved with its flag at 0 and keeps it. 1_02 is complete, so 1_03 gets its flag
        // and is written back as "0;0;1;0". 2_01 complete makes pack 2 the one marked "+".
        string file = Prefs("1_level_01", "5;1;0;0", "1_level_02", "120;2;1;0", "2_level_01", "40;1;1;0");
        using (World world = new World(prefsFile: file))
        {
            world.Wait(2);
            Assert.Equal("-1 1_01#1:0 1_02#2:1 1_03#3:1 +2 2_01#4:1 2_02#5:0 2_03#6:0", Levels());
            Assert.Equal("120;2;1;0", Info("1_level_02"));
            Assert.Equal("40;1;1;0", Info("2_level_01"));
            Assert.Equal("0;0;1;0", Saved("1_level_03"));
        }
    }

    [Fact]
    public void NextLevelFadesToBlackShowsItsNumberAndScoreAndLoads()
    {
        string file = Prefs("1_level_02", "250;1;1;0");
        using (World world = new World("1_level_01", prefsFile: file))
        {
            world.Wait(2);
            List<string> events = new List<string>();
            // The will-event must fire while the old scene is still loaded, and then the on-event,
            // each exactly once.
            LevelSystem.WillLoadedLevel += name => events.Add("will " + name + " in " + Scene);
            LevelSystem.OnLoadedLevel += name => events.Add("on " + name);
            LS.loadNextLevel();
            world.Wait(0.1f);
            Assert.Equal("1_level_01", Scene);
            // At 0.1 s the overlay is fading in over the old scene. It already shows the next
            // level's number and the 250 high score from prefs.
            Assert.InRange(Alpha("fade_out"), 0.3f, 0.9f);
            Assert.Equal("Level 2", Text("text_level"));
            Assert.True(Shown("text_hs") && Shown("text_hs_value"));
            Assert.Equal("250", Text("text_hs_value"));
            world.Wait(0.1f);
            // By 0.2 s the new scene is in and the texts are kept.
            Assert.Equal("1_level_02", Scene);
            Assert.Equal("Level 2", Text("text_level"));
            Assert.Equal("250", Text("text_hs_value"));
            Assert.True(Shown("text_hs") && Shown("text_loading"));
            world.Wait(1);
            Assert.Equal(0.0f, Alpha("fade_out"));
            Assert.Equal(State.INACTION, LS.getState());
            Assert.Equal(new[] { "will 1_level_02 in 1_level_01", "on 1_level_02" }, events);
        }
    }

    [Fact]
    public void SelectedLevelShowsItsNumberWithoutAScore()
    {
        using (World world = new World())
        {
            world.Wait(2);
            // Level indexes start at 0, so index 1 of pack 2 is 2_level_02. It is numbered 5
            // because pack 1 holds three levels.
            LS.loadLevel("2", 1);
            world.Wait(0.1f);
            Assert.Equal("Level 5", Text("text_level"));
            Assert.False(Shown("text_hs") || Shown("text_hs_value"));
            world.Wait(0.2f);
            Assert.Equal("2_level_02", Scene);
            Assert.Equal("Level 5", Text("text_level"));
            Assert.False(Shown("text_hs") || Shown("text_hs_value"));
            world.Wait(1);
            Assert.Equal(State.INACTION, LS.getState());
        }
    }

    [Fact]
    public void RestartReloadsTheLevelWithoutAnyText()
    {
        string file = Prefs("1_level_02", "250;1;1;0");
        using (World world = new World("1_level_02", prefsFile: file))
        {
            world.Wait(2);
            LS.restartLevel();
            world.Wait(0.1f);
            Assert.InRange(Alpha("fade_out"), 0.5f, 0.9f);
            world.Wait(0.1f);
            // Two scene lines: the first start and the reload.
            Assert.Equal(2, world.Output.Split("scene: 1_level_02").Length - 1);
            Assert.False(Shown("text_level") || Shown("text_hs") || Shown("text_hs_value") || Shown("text_loading"));
            world.Wait(1);
            Assert.Equal(State.INACTION, LS.getState());
            // Loading a different level afterwards shows the texts again, so the restart leaves
            // nothing switched off.
            LS.loadLevel("1", 1);
            world.Wait(0.3f);
            Assert.True(Shown("text_loading") && Shown("text_level"));
        }
    }

    [Theory]
    [InlineData(State.LOAD_MAIN_MENU, "main_menu")]
    [InlineData(State.LOAD_LOCATION_MENU, "select_season")]
    public void MenusLoadBehindTheOverlayWithTheLoadingTextOnly(State state, string scene)
    {
        using (World world = new World("1_level_02", free: true))
        {
            world.Wait(2);
            LS.loadNotLevel(state);
            world.Wait(0.1f);
            Assert.InRange(Alpha("fade_out"), 0.3f, 0.9f);
            Assert.True(Shown("text_loading"));
            Assert.False(Shown("text_level") || Shown("text_hs") || Shown("text_hs_value"));
            world.Wait(0.5f);
            Assert.Equal(scene, Scene);
            // The menu scene is in at 0.6 s, but the state stays loading until the overlay
            // finishes, by 2.1 s.
            Assert.Equal(State.LOADING_LEVEL, LS.getState());
            Assert.False(Shown("text_level"));
            world.Wait(1.5f);
            Assert.Equal(State.INACTION, LS.getState());
        }
    }

    [Theory]
    [InlineData(false, "2_level_03", "game_complete")]
    [InlineData(true, "2_level_02", "game_complete_free")]
    public void AfterTheLastLevelTheBuildsFinishSceneLoads(bool free, string last, string finish)
    {
        using (World world = new World(last, free: free))
        {
            world.Wait(2);
            LS.loadNextLevel();
            // No level number is shown when the load leads to the finish scene.
            Assert.False(Shown("text_level"));
            world.Wait(3);
            Assert.Equal(finish, Scene);
            Assert.Equal(State.INACTION, LS.getState());
        }
    }

    /// <summary>
    /// With time scale 0, loading still finishes, so its delay runs on real time. At 0.9 s the free
    /// build is still loading and the other build is done. Both are done by 1.9 s.
    /// </summary>
    [Theory]
    [InlineData(true, State.LOADING_LEVEL)]
    [InlineData(false, State.INACTION)]
    public void LoadingWaitsTheBuildsDelayOnRealTime(bool free, State state)
    {
        using (World world = new World(free: free))
        {
            world.Wait(2);
            Time.timeScale = 0;
            LS.loadLevel("1", 0);
            world.Wait(0.9f);
            Assert.Equal("1_level_01", Scene);
            Assert.Equal(state, LS.getState());
            world.Wait(1);
            Assert.Equal(State.INACTION, LS.getState());
            LS.loadNotLevel(State.LOAD_MAIN_MENU);
            world.Wait(0.9f);
            Assert.Equal("main_menu", Scene);
            Assert.Equal(state, LS.getState());
            world.Wait(1);
            Assert.Equal(State.INACTION, LS.getState());
        }
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void StartUpCreatesTheBuildsObjectsAndPhysicsOnce(bool free, bool amazon)
    {
        using (World world = new World(free: free, amazon: amazon))
        {
            world.Wait(2);
            List<string> names = Objects().Select(o => o.name).ToList();
            // Exactly one ad system is created.
            Assert.Single(names, "AdSystem(Clone)");
            Assert.Equal(amazon, names.Contains("GameCircleManager") && names.Contains("AmazonGameCircleController"));
            Assert.Equal(!amazon, names.Contains("GoogleGameServiceController"));
            // The physics object is kept across scene loads. After loading another scene there
            // must still be only one, so start-up does not add a second.
            UnityEngine.Object.DontDestroyOnLoad(Objects().Single(o => o.name == "PhysicsSettingsController(Clone)"));
            LS.loadNotLevel(State.LOAD_LOCATION_MENU);
            world.Wait(3);
            Assert.Equal("select_season", Scene);
            Assert.Single(Objects(), o => o.name == "PhysicsSettingsController(Clone)");
        }
    }

    [Fact]
    public void LevelSceneStartedDirectlyFadesItsOverlayOut()
    {
        using (World world = new World("1_level_02", free: true))
        {
            // A level scene started directly begins fully covered, within one decimal.
            Assert.Equal(1.0f, Alpha("fade_out"), 1);
            world.Wait(1);
            Assert.Equal(0.0f, Alpha("fade_out"));
            Assert.False(World.Element("fade_out").gameObject.activeSelf);
            Assert.Equal(State.INACTION, LS.getState());
        }
    }

    [Fact]
    public void LevelCompleteRaisesAndSavesOnlyBetterResults()
    {
        string file = Prefs("2_level_01", "300;3;0;0");
        using (World world = new World("1_level_03", prefsFile: file))
        {
            world.Wait(2);
            // This returns true for a score of 100 over a stored 0.
            Assert.True(LS.levelComplete(100, 2));
            Assert.Equal("100;2;1;0", Saved("1_level_03"));
            // Completing the last level of pack 1 sets 2_01's flag, opens pack 2 and keeps 2_01's
            // saved score and stars.
            Assert.Equal("300;3;1;0", Saved("2_level_01"));
            Assert.Equal("300;3;1;0", Info("2_level_01"));
            Assert.Equal("2_level_01", LS.getLevelInfo("2_level_01").m_name);
            Assert.True(LS.getBundle("2").m_isOpened);
            // This returns false for a score of 50 under 100, but the stars still rise from 2 to
            // 3. Each field keeps its own best.
            Assert.False(LS.levelComplete(50, 3));
            Assert.Equal("100;3;1;0", Saved("1_level_03"));
            PlayerPrefs.SetString("1_level_03", B64("kept"));
            // Nothing beats the stored result here, so the value written by hand is left
            // untouched.
            Assert.False(LS.levelComplete(100, 1));
            Assert.Equal("kept", Saved("1_level_03"));
            Assert.Equal("100;3;1;0", Info("1_level_03"));
        }
    }

    [Fact]
    public void CompletingUnlocksTheNextLevelInThePackAndNothingAfterTheLast()
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            // A score of 0 returns false, yet the next level is still unlocked and saved.
            Assert.False(LS.levelComplete(0, 0));
            Assert.Equal("0;0;1;0", Saved("1_level_02"));
            LS.loadLevel("2", 2);
            world.Wait(2);
            Assert.True(LS.levelComplete(10, 1));
            // Completing 2_03, the last level of this build, sets only its own flag.
            Assert.Equal("+1 1_01#1:1 1_02#2:1 1_03#3:0 -2 2_01#4:0 2_02#5:0 2_03#6:1", Levels());
        }
    }

    [Fact]
    public void APackBeforeAnEmptyOneEndsTheGame()
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            LS.loadLevel("2", 2);
            world.Wait(2);
            // An empty pack is appended after pack 2. A completed level before it must lead to the
            // finish scene.
            LS.m_bundleLevels.Add(new LevelSystem.BundleInfo { m_name = "3", m_index = 2, m_levels = new List<LevelSystem.LevelInfo>() });
            LS.levelComplete(10, 1);
            Assert.Equal("game_complete", LS.nextLevel());
        }
    }

    [Fact]
    public void ResetInTheOptionsLeavesOnlyTheFirstLevelOpen()
    {
        string file = Prefs("1_level_01", "90;3;1;0", "1_level_02", "80;2;1;0", "1_level_03", "70;1;1;0", "2_level_01", "60;1;1;0");
        using (World world = new World(prefsFile: file))
        {
            world.Wait(2);
            // The waits let each menu finish its transition before the next click.
            world.Click("but_options");
            world.Wait(1.5f);
            world.Click("but_reset_game");
            world.Wait(1.5f);
            world.Click("but_yes");
            world.Wait(1);
            Assert.Equal("+1 1_01#1:1 1_02#2:0 1_03#3:0 -2 2_01#4:0 2_02#5:0 2_03#6:0", Levels());
            foreach (string level in LS.m_bundleLevels.SelectMany(b => b.m_levels).Select(l => l.m_name))
            {
                string expected = level == "1_level_01" ? "0;0;1;0" : "0;0;0;0";
                Assert.Equal(expected, Info(level));
                Assert.Equal(expected, Saved(level));
            }
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PauseAndQuitSaveWhatTheNextStartReadsBack(bool quit)
    {
        // An empty prefs file from a game that quit.
        string file = Prefs();
        using (World world = new World("1_level_01", prefsFile: file))
        {
            world.Wait(2);
            LS.levelComplete(70, 2);
            SoundManager.getInstance().setMusicVolume(0.25f);
            SoundManager.getInstance().setSoundVolume(0.5f);
            SaveSystem.getInstance().setNumBriefing(3);
            SaveSystem.getInstance().saveAchievementEarned("levels_in_row");
            AchievementData.getInstance().setData(0, 4);
            // The kept objects' scene loaded again brings a second SaveSystem.
            new GameObject("SaveSystem").AddComponent<SaveSystem>();
            if (quit) Engine.Quit(); else Engine.Pause(true);
            // A default of -1 would show the key is missing. It must exist and hold 0.
            Assert.Equal(0, PlayerPrefs.GetInt("achievement_data_0", -1));
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("music_volume"));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("sound_volume"));
            Assert.Equal(3, PlayerPrefs.GetInt("numBriefingComplete"));
        }
        // A fresh World on the same file reads back everything the first one saved, including the
        // music slider position.
        using (World world = new World(prefsFile: file))
        {
            world.Wait(2);
            Assert.Equal("70;2;1;0", Info("1_level_01"));
            Assert.Equal("0;0;1;0", Info("1_level_02"));
            Assert.True(((Achievement)UnityEngine.Object.FindObjectOfType(typeof(Achievement))).m_isEarned);
            Assert.Equal(0.25f, SoundManager.getInstance().getMusicVolume());
            Assert.Equal(0.5f, SoundManager.getInstance().getSoundVolume());
            Assert.Equal(0.25f, World.Element("sbut_music").m_buttonComponent.m_sliderValue);
            Assert.Equal(3, SaveSystem.getInstance().getNumBriefingComplete());
        }
    }
}
