/*
 * Tests ad timing, the skip-level video, the bomb-button menu and a string encoder by running a
 * simulated game World and counting the exact lines it writes to its output. Counts are always
 * totals for the whole World, so several tests first take a baseline. They also read back
 * positions, layers and colours of named scene elements. Loads raises the loaded-level event by
 * hand without changing scenes, which lets a test cover dozens of loads. Each test disposes its
 * World through a using block.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Velralix.AdMediation;
using Velralix.Common;
using Xunit;

public class AdTests
{
    /// <summary>
    /// Each output line is trimmed and compared in full, so a line only counts if it matches the
    /// whole text. The result covers everything written since the World started.
    /// </summary>
    static int Count(World w, string line) { return w.Output.Split('\n').Count(l => l.Trim() == line); }

    /// <summary>
    /// The result is the running total of interstitials shown so far, not just the ones these n
    /// loads caused. The chained asserts in the load-interval tests are therefore cumulative
    /// values.
    /// </summary>
    static int Loads(World w, int n, string scene = "1_level_01")
    {
        for (int i = 0; i < n; i++) LevelSystem.OnLoadedLevel(scene);
        return Count(w, "ads: show Interstitial");
    }

    static GameObject Go(string name) { return World.Element(name).gameObject; }
    static ButtonLMenu Menu { get { return Go("menu_bomb").GetComponent<ButtonLMenu>(); } }
    static Vector3 Pos(int i) { return Go("but_bomb_" + i).transform.localPosition; }
    static bool Checked(int i) { return Go("but_bomb_" + i).GetComponent<BL_Button>().m_isChecked; }

    /// <summary>
    /// Takes the expected y for bomb buttons 1, 2 and 3. NaN skips a button, such as one that was
    /// hidden. Each checked button must also sit at x = 0. Both are compared to two decimal places.
    /// </summary>
    static void Ys(params float[] ys)
    {
        for (int i = 0; i < 3; i++)
            if (!float.IsNaN(ys[i])) { Assert.Equal(ys[i], Pos(i + 1).y, 2); Assert.Equal(0f, Pos(i + 1).x, 2); }
    }

    /// <summary>
    /// An enabled skip button is on layer 8 with a full red channel. A greyed-out one is on layer 0
    /// with red at 0.5.
    /// </summary>
    static void AssertSkip(bool on)
    {
        GameObject skip = Go("but_skip_level");
        Assert.Equal(on ? 8 : 0, skip.layer);
        Assert.Equal(on ? 1f : 0.5f, skip.GetComponent<Renderer>().material.color.r);
    }

    /// <summary>
    /// Returns the mediator the ad system holds for one ad type. Tests flip its IsReadyToShow to
    /// act as if no video is ready.
    /// </summary>
    static AdMediator Mediator(AdType type) { return Singleton<AdMediationSystem>.Instance.GetMediator(type); }

    [Fact]
    public void AdControllerShowsInterstitialAndBannerOnlyWhenVisibilityChanges()
    {
        using (World world = new World(free: true))
        {
            // The count is taken first because start-up may already have hidden the banner.
            int hides = Count(world, "ads: hide Banner");
            AdController.Instance.ShowAdFullscreen();
            AdController.Instance.SetShowAd(false);
            // The second true and the second false below must not log again, because the banner is
            // only shown or hidden when visibility actually changes.
            AdController.Instance.SetShowAd(true);
            AdController.Instance.SetShowAd(true);
            Assert.Equal(1, Count(world, "ads: show Interstitial"));
            Assert.Equal(1, Count(world, "ads: show Banner"));
            Assert.Equal(hides, Count(world, "ads: hide Banner"));
            AdController.Instance.SetShowAd(false);
            AdController.Instance.SetShowAd(false);
            Assert.Equal(hides + 1, Count(world, "ads: hide Banner"));
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void StartFetchesAdsOfTheBuild(bool free)
    {
        using (World world = new World(free: free))
        {
            world.Wait(2);
            Assert.Equal(1, Count(world, "ads: initialized"));
            // Only free builds fetch interstitials and banners. Both builds fetch the rewarded
            // (Incentivized) video.
            Assert.Equal(free ? 1 : 0, Count(world, "ads: fetch Interstitial"));
            Assert.Equal(free ? 1 : 0, Count(world, "ads: fetch Banner"));
            Assert.Equal(1, Count(world, "ads: fetch Incentivized"));
            Assert.Equal(0, Count(world, "ads: show Banner"));
        }
    }

    [Fact]
    public void SixthLevelLoadShowsAnInterstitial()
    {
        using (World world = new World("1_level_01", free: true))
        {
            world.Wait(2);
            for (int i = 1; i <= 6; i++)
            {
                Assert.Equal(0, Count(world, "ads: show Interstitial"));
                // i % 3 gives the level indexes 1, 2, 0, 1, 2, 0, so the loads cycle through the
                // three scenes of pack 1.
                LevelSystem.getInstance().loadLevel("1", i % 3);
                world.Wait(0.5f);
            }
            // 7 is the starting scene plus the six loads.
            Assert.Equal(7, Count(world, "scene: 1_level_01") + Count(world, "scene: 1_level_02") + Count(world, "scene: 1_level_03"));
            Assert.Equal(1, Count(world, "ads: show Interstitial"));
        }
    }

    [Fact]
    public void InterstitialsComeEverySixthLoadAndEverySeventhAfterTen()
    {
        using (World world = new World("1_level_01", free: true))
        {
            // Main-menu loads do not count towards the interval.
            Assert.Equal(0, Loads(world, 9, "main_menu"));
            Assert.Equal(0, Loads(world, 5));
            Assert.Equal(1, Loads(world, 1));
            // Interstitials fall on loads 6, 12, and so on up to 60, which gives ten in all. After
            // ten, the interval becomes seven: loads 61–66 add none and load 67 brings the
            // eleventh.
            Assert.Equal(10, Loads(world, 54));
            Assert.Equal(10, Loads(world, 6));
            Assert.Equal(11, Loads(world, 1));
        }
    }

    [Fact]
    public void RewardedVideoRestartsTheLoadCount()
    {
        using (World world = new World("1_level_01", free: true))
        {
            // The flag is cleared, yet playing the video still restarts the count.
            AdMediationSystem.s_isIncentivizedWatched = false;
            Loads(world, 5);
            // Without this call, the next load would be the sixth and would show an interstitial.
            // After it, the sixth load counted from the video is the first to show one.
            AdController.Instance.PlayRewardVideo();
            Assert.Equal(0, Loads(world, 1));
            Assert.Equal(0, Loads(world, 4));
            Assert.Equal(1, Loads(world, 1));
        }
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(13, 0)]
    public void PauseWritesTheImpressionCountOfThePeriod(int hoursAgo, int count)
    {
        using (World world = new World("1_level_01", free: true))
        {
            // The period start is stored as UTC ticks. Thirteen hours back lies outside the
            // 12-hour period that the assert below uses.
            PlayerPrefs.SetString("save_date_impressions", (DateTime.UtcNow.AddHours(-hoursAgo).Ticks).ToString());
            Assert.Equal(1, Loads(world, 6));
            Engine.Pause(true);
            // For a period still running, the one interstitial shown is written. For an expired
            // period, 0 is written. In both cases the date is renewed, so the period reads as not
            // over afterwards.
            Assert.Equal(count, PlayerPrefs.GetInt("impressions_count"));
            Assert.False(new SavedDate("save_date_impressions", 12, SavedDate.PeriodType.Hours).IsPeriodOver);
        }
    }

    [Theory]
    [InlineData(1, 7)]
    [InlineData(13, 6)]
    public void StartReadsTheImpressionCountOfThePeriod(int hoursAgo, int interval)
    {
        // Both Worlds share this prefs file, so what the first saves on quit is what the second
        // reads. The finally removes the file even if an assert fails.
        string file = Path.GetTempFileName();
        try
        {
            using (new World(free: true, prefsFile: file))
            {
                PlayerPrefs.SetInt("impressions_count", 10);
                PlayerPrefs.SetString("save_date_impressions", (DateTime.UtcNow.AddHours(-hoursAgo).Ticks).ToString());
                Engine.Quit();
            }
            using (World world = new World("1_level_01", free: true, prefsFile: file))
            {
                // Ten impressions stored one hour ago keep the after-ten interval of seven. Once
                // the 12-hour period has expired, the stored count is ignored and the interval is
                // back to six.
                Assert.Equal(0, Loads(world, interval - 1));
                Assert.Equal(1, Loads(world, 1));
            }
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void BannerShowsWhileALevelLoadsAndHides3_4SecondsAfter()
    {
        using (World world = new World("1_level_01", free: true))
        {
            world.Wait(2);
            int hides = Count(world, "ads: hide Banner");
            LevelSystem.getInstance().loadNextLevel();
            world.Wait(0.1f);
            // The banner is up 0.1 s after the request, while the old scene is still loaded.
            Assert.Equal(1, Count(world, "ads: show Banner"));
            Assert.Equal("1_level_01", Application.loadedLevelName);
            world.Wait(3.2f);
            Assert.Equal("1_level_02", Application.loadedLevelName);
            // At 3.3 s the new scene is in but the banner is still up. By 3.7 s it is hidden.
            Assert.Equal(hides, Count(world, "ads: hide Banner"));
            world.Wait(0.4f);
            Assert.Equal(hides + 1, Count(world, "ads: hide Banner"));
        }
    }

    [Fact]
    public void BannerHidesAtTheMainMenuAndHalfASecondAfterItIsAskedFor()
    {
        using (World world = new World("1_level_01", free: true))
        {
            world.Wait(2);
            // The banner is asked for first, so that the main menu has something to hide.
            AdController.Instance.SetShowAd(true);
            int hides = Count(world, "ads: hide Banner");
            LevelSystem.getInstance().loadNotLevel(LevelSystem.State.LOAD_MAIN_MENU);
            world.Wait(0.1f);
            Assert.Equal(hides, Count(world, "ads: hide Banner"));
            world.Wait(0.15f);
            Assert.Equal("main_menu", Application.loadedLevelName);
            Assert.Equal(hides + 1, Count(world, "ads: hide Banner"));
            // Asking for the banner at the main menu leads to another hide. It happens later than
            // 0.2 s but by 0.65 s.
            AdController.Instance.SetShowAd(true);
            world.Wait(0.2f);
            Assert.Equal(hides + 1, Count(world, "ads: hide Banner"));
            world.Wait(0.45f);
            Assert.Equal(hides + 2, Count(world, "ads: hide Banner"));
        }
    }

    [Fact]
    public void SkipLevelPlaysTheVideoResumesAndLoadsTheNextLevel()
    {
        using (World world = new World("1_level_02"))
        {
            world.Wait(2);
            AssertSkip(true);
            LevelSystem.LevelInfo level = LevelSystem.getInstance().getCurrentLevelInfo();
            // The time scale is zeroed so that the check below shows that pressing skip sets it
            // back to 1.
            Time.timeScale = 0;
            world.Click("but_skip_level");
            Assert.Equal(1, Count(world, "ads: show Incentivized"));
            Assert.Equal(1f, Time.timeScale);
            world.Wait(0.1f);
            // Completion lands between 0.1 s and 0.15 s after the click. The next level is loaded
            // within about a second after that.
            Assert.Equal(0, level.m_levelComplete);
            world.Wait(0.05f);
            Assert.Equal(1, level.m_levelComplete);
            world.Wait(1);
            Assert.Equal("1_level_03", Application.loadedLevelName);
        }
    }

    [Fact]
    public void SkipVideoClosedEarlySkipsNothingAndButtonIsCheckedAgainASecondLater()
    {
        using (World world = new World("1_level_02"))
        {
            world.Wait(2);
            // A cleared flag acts as a video closed before the end.
            AdMediationSystem.s_isIncentivizedWatched = false;
            world.Click("but_skip_level");
            Assert.Equal(1, Count(world, "ads: show Incentivized"));
            // The button stays grey for more than 0.8 s and is enabled again by 1.2 s. The level
            // is neither completed nor left.
            AssertSkip(false);
            world.Wait(0.8f);
            AssertSkip(false);
            world.Wait(0.4f);
            AssertSkip(true);
            Assert.Equal("1_level_02", Application.loadedLevelName);
            Assert.Equal(0, LevelSystem.getInstance().getCurrentLevelInfo().m_levelComplete);
        }
    }

    [Fact]
    public void SkipButtonIsGreyAndNotPressableWhileNoVideoIsReady()
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            Mediator(AdType.Incentivized).IsReadyToShow = false;
            LevelSystem.getInstance().loadNextLevel();
            world.Wait(2);
            AssertSkip(false);
            world.Click("but_skip_level");
            Assert.Equal(0, Count(world, "ads: show Incentivized"));
            Mediator(AdType.Incentivized).IsReadyToShow = true;
            // Making a video ready again enables the button within 1.1 s, with no further call
            // from the test.
            world.Wait(1.1f);
            AssertSkip(true);
        }
    }

    [Theory]
    [InlineData(RuntimePlatform.WindowsPlayer)]
    [InlineData(RuntimePlatform.Android)]
    public void PressingABombButtonMakesItCurrentAndSpreadsTheOthers(RuntimePlatform platform)
    {
        using (World world = new World("1_level_01", platform: platform))
        {
            world.Wait(2);
            // With button 1 current, the buttons sit 1.2 apart. After button 2 is pressed they sit
            // 1.45 from it. Both platforms must give the same layout.
            Ys(-1.2f, 0, 1.2f);
            Assert.True(Checked(1));
            world.Click("but_bomb_2");
            world.Wait(1);
            Assert.False(Checked(1));
            Assert.True(Checked(2));
            Assert.False(Checked(3));
            Ys(-1.45f, 0, 1.45f);
        }
    }

    /// <summary>
    /// A press of 0 means no button is pressed before the hide. In row one, hiding current button 1
    /// makes button 2 current. In row two, pressing then hiding 3 makes 2 current. In row three,
    /// hiding the non-current button 2 leaves 1 current. The y values are the layout that follows,
    /// with NaN for the hidden button.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 2, float.NaN, -0.6f, 0.85f)]
    [InlineData(3, 3, 2, -0.85f, 0.6f, float.NaN)]
    [InlineData(0, 2, 1, -0.6f, float.NaN, 0.6f)]
    public void HidingABombButtonClosesTheGapAndKeepsACurrentOne(int press, int hide, int current, float y1, float y2, float y3)
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            if (press > 0) world.Click("but_bomb_" + press);
            Menu.hideButton((ButtonType)Enum.Parse(typeof(ButtonType), "BOMB_" + hide));
            world.Wait(0.3f);
            // After 0.3 s the hidden button is sliding out to the right. It is inactive once the
            // slide ends.
            Assert.InRange(Pos(hide).x, 1f, 19f);
            world.Wait(2);
            Assert.False(Go("but_bomb_" + hide).activeSelf);
            for (int i = 1; i <= 3; i++) Assert.Equal(i == current, Checked(i));
            Ys(y1, y2, y3);
        }
    }

    [Fact]
    public void ShowingABombButtonSlidesItInOnTop()
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            Menu.hideButton(ButtonType.BOMB_2);
            world.Wait(2);
            Menu.showButton(ButtonType.BOMB_2);
            world.Wait(0.1f);
            Assert.True(Go("but_bomb_2").activeSelf);
            // A button shown again slides in from the right and ends up topmost at 1.45, above
            // button 3. Button 1 stays current.
            Assert.InRange(Pos(2).x, 0.5f, 4.9f);
            world.Wait(2);
            Ys(-1.2f, 1.45f, 0);
            Assert.True(Checked(1));
            Vector3 over = Menu.getOverPosition(false);
            // With the top at 1.45, the spot above it is 1.45 + 1.45 × 0.9 ≈ 2.76.
            Assert.Equal(1.45f + 1.45f * 0.9f, over.y, 2);
            Assert.Equal(0f, over.x, 2);
            Assert.Equal(5f, Menu.getOverPosition(true).x, 2);
        }
    }

    [Fact]
    public void ShowingAButtonLetsOneThatIsSlidingOutLeave()
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            Menu.hideButton(ButtonType.BOMB_1);
            world.Wait(2);
            // Button 1 is shown again 0.1 s after button 2 starts leaving. Button 2 must still
            // finish leaving and end up inactive.
            Menu.hideButton(ButtonType.BOMB_2);
            world.Wait(0.1f);
            Menu.showButton(ButtonType.BOMB_1);
            world.Wait(2);
            Assert.False(Go("but_bomb_2").activeSelf);
            Assert.True(Go("but_bomb_1").activeSelf);
        }
    }

    [Fact]
    public void AMenuWithNoCurrentButtonHidesOne()
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            // A second menu is built on the same object with one button that is not current.
            // Hiding that button must leave the menu's active list empty.
            ButtonLMenu menu = Go("menu_bomb").AddComponent<ButtonLMenu>();
            menu.init(1);
            menu.initButton(ButtonType.BOMB_2, false);
            menu.hideButton(ButtonType.BOMB_2);
            world.Wait(2);
            Assert.False(Go("but_bomb_2").activeSelf);
            Assert.Empty(menu.m_activeButtons);
        }
    }

    [Fact]
    public void EmptyBombMenuTakesAShownButtonAsCurrentInTheMiddle()
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            foreach (ButtonType type in new[] { ButtonType.BOMB_1, ButtonType.BOMB_2, ButtonType.BOMB_3 }) Menu.hideButton(type);
            world.Wait(2);
            // With all three buttons hidden, the spot above the stack is at x = -2.5.
            Assert.Equal(-2.5f, Menu.getOverPosition(false).x, 2);
            Menu.showButton(ButtonType.BOMB_1);
            world.Wait(2);
            // The only button shown becomes current and sits in the middle, at y = 0.
            Ys(0, float.NaN, float.NaN);
            for (int i = 1; i <= 3; i++) Assert.Equal(i == 1, Checked(i));
        }
    }

    [Fact]
    public void HighlightFadesOutMovesToThePressedButtonAndFadesIn()
    {
        using (World world = new World("1_level_01"))
        {
            world.Wait(2);
            Transform frame = Go("frame_bomb").transform;
            Material material = frame.GetComponent<Renderer>().material;
            Assert.Equal(1f, material.color.a);
            Assert.Equal(Pos(1).y, frame.localPosition.y, 2);
            world.Click("but_bomb_2");
            world.Wait(0.2f);
            // At 0.2 s the highlight is fading but is still on button 1. At 0.7 s it is still
            // partly faded but already on button 2. At 1.2 s it is fully opaque on button 2.
            Assert.InRange(material.color.a, 0.1f, 0.9f);
            Assert.Equal(Pos(1).y, frame.localPosition.y, 2);
            world.Wait(0.5f);
            Assert.InRange(material.color.a, 0.1f, 0.9f);
            Assert.Equal(Pos(2).y, frame.localPosition.y, 2);
            world.Wait(0.5f);
            Assert.Equal(1f, material.color.a);
            Assert.Equal(Pos(2).y, frame.localPosition.y, 2);
        }
    }

    [Theory]
    [InlineData("")]
    [InlineData("k")]
    [InlineData("ключ-key")]
    public void CryptStringDecodesWhatItEncodes(string key)
    {
        string text = "Level 12: score 3400 — ünïcödé";
        string code = CryptString.Encode(text, key);
        // The code equals plain Base64 of the UTF-8 bytes exactly when the key is empty. Every
        // non-empty key here must change the output.
        Assert.Equal(key == "", code == Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)));
        Assert.Equal(text, CryptString.Decode(code, key));
        // Input that is not valid Base64 decodes to an empty string rather than throwing.
        Assert.Equal("", CryptString.Decode("not base64!", key));
        // A fixed vector pins the exact encoded output for one key.
        Assert.Equal("ICAiJg==", CryptString.Encode("abcd", "AB"));
    }
}
