/*
 * Keeps one persistent LevelSystem that builds the list of level packs at the first init, restores
 * each level's score, stars and unlock flag through SaveSystem, and changes scenes behind a fade
 * screen. Request methods such as loadNextLevel, loadLevel(pack, index), restartLevel and
 * loadNotLevel set m_state, start the fade toward visible and enable the component. Update waits
 * for the fade to reach VISIBLE and then calls loadLevel(name), which starts the scene load and
 * switches to LOADING_LEVEL. After the delay it fades back out and disables itself. init must run
 * before any request, because the requests use the fade element and text areas it caches.
 * m_currentBundleInfo, m_currentLevelIndex and m_currLevelInfo hold the current position that
 * nextLevel, getNextLevelInfo and levelComplete share.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LevelSystem : MonoBehaviour
{
	/// <summary>
	/// loadLevel(string) raises WillLoadedLevel with the target name before it unloads assets.
	/// OnSceneLoaded raises OnLoadedLevel with the loaded scene's name. Both start as empty
	/// lambdas, so they can be invoked when nothing has subscribed.
	/// </summary>
	public static System.Action<string> WillLoadedLevel = (string a) => { return; };
	public static System.Action<string> OnLoadedLevel = (string a) => { return; };
	
    public enum MainMenuPostfixTitle
    {
        FREE,
        LITE
    }

    /// <summary>
    /// Update has a case for every value except INACTION. The LOAD_* states and RESTART_LEVEL wait
    /// for the fade to become visible, LOADING_LEVEL waits for the delay, and PRE_INACTION waits
    /// for the fade to become invisible.
    /// </summary>
    public enum State
    {
        INACTION,
        LOAD_MAIN_MENU,
        LOAD_LOCATION_MENU,
        LOAD_NEXT_LEVEL,
        LOAD_SELECTED_LEVEL,
        LOADING_LEVEL,
        RESTART_LEVEL,
        PRE_INACTION
    }

    /// <summary>
    /// m_count is the level's 1-based number across all packs. m_levelComplete is used as a 0/1
    /// flag that also marks a level as playable: the first level gets 1 by default, and
    /// levelComplete sets the next level to 1.
    /// </summary>
    public class LevelInfo
    {
        public string m_name;
        public int m_count;
        public int m_starCount;
        public int m_highScore;
        public int m_levelComplete;
        public string m_bundleName;
    }

    /// <summary>
    /// m_index is the pack's position in m_bundleLevels, which nextLevel and getNextLevelInfo use
    /// to find the following pack. m_isOpened is set when the pack's first level is unlocked.
    /// </summary>
    public class BundleInfo
    {
        public string m_name;
        public int m_index;
        public bool m_isOpened;
        public List<LevelInfo> m_levels;
    }

    public string m_guiElementName;
    public string m_textAreaLevelName;
    public string m_textAreaLoadingName;
    public string m_textAreaHSLevelName;
    public string m_textAreaRHSLevelName;

    public string m_menuLevelName;
    public string m_locationLevelName;
    public string m_finishLevelName;
    public string m_finishLevelNameFree;
    public string m_pathBundleFolder;
    public string m_pathBundleFolderForFree;

    /// <summary>
    /// When set, init searches the packs for the scene that is loaded, so the current position
    /// starts at that level.
    /// </summary>
    public bool m_isAutoDetermineLevel;
    /// <summary>
    /// Holds the pack name prefixes. Entry i pairs with freeLevelCount[i] or fullLevelCount[i], so
    /// both count arrays need at least as many entries.
    /// </summary>
    public string[] m_bundleLevelNames;
    /// <summary>
    /// This is how many seconds LOADING_LEVEL waits after a loadNotLevel load before fading out.
    /// Awake sets it and m_delayLoadLevel to zero in the full version.
    /// </summary>
    public float m_delayLoadNoLevel;

    public float m_delayLoadLevel;

    public string m_firstBundleName;

    public bool m_isFreeVersion = false;
    public bool m_isAmazonVersion = false;

    public MainMenuPostfixTitle m_mainMenuPostfixTitle;
    public string m_iosGetFullLink;
    public string m_androidGetFullLink;
    public string m_amazonGetFullLink;

    public int[] freeLevelCount;
    public int[] fullLevelCount;

    public GameObject[] createFreeVersionPrafabs;
    public GameObject[] createPrafabs;

    /// <summary>
    /// init fills this once, in the order of m_bundleLevelNames, so each pack's list position
    /// equals its BundleInfo.m_index.
    /// </summary>
    [HideInInspector]
    public List<BundleInfo> m_bundleLevels = new List<BundleInfo>();

    /// <summary>
    /// Holds the name of the scene that was active when loadLevel(string) last started a load.
    /// </summary>
    public string m_prevLevelName;

    LevelInfo m_currLevelInfo;
    BundleInfo m_currentBundleInfo;
    int m_currentLevelIndex;
    AlphaController m_alphaController;
    GuiElement m_guiElementFadeOut;
    State m_state;
    bool m_initialized;
    GuiElement m_textAreaLevel;
    GuiElement m_textAreaLoading;
    GuiElement m_textAreaHSLevel;
    GuiElement m_textAreaRHSLevel;
    int m_levelCount;
    /// <summary>
    /// Holds the realtimeSinceStartup value taken when the load started. LOADING_LEVEL fades out
    /// once more than m_delayLoad seconds have passed since then.
    /// </summary>
    float m_timeBeforeLoad;
    float m_delayLoad;
    /// <summary>
    /// restartLevel sets this so the next init hides the loading text. init clears it right after
    /// use.
    /// </summary>
    bool m_isRestartLevel;

    static LevelSystem m_Instance;

    public static LevelSystem getInstance()
    {
        return m_Instance;
    }

    /// <summary>
    /// The first instance becomes m_Instance. A later instance only logs the message, and it still
    /// runs the rest of Awake.
    /// </summary>
    void initSingleton()
    {
        if (!m_Instance)
        {
            m_Instance = this;
        }
        else
        {
            Debug.Log("Error! Create duplicate singleton");
        }
    }

    void Awake()
    {
        initSingleton();
		// Keeps this object across scene loads, so Update can finish the fade after loadLevel
		// replaces the scene.
		DontDestroyOnLoad(gameObject);

        if (m_isFreeVersion)
        {
            foreach (GameObject obj in createFreeVersionPrafabs)
            {
                Instantiate(obj);
            }
        }
        else
        {
            foreach (GameObject obj in createPrafabs)
            {
                Instantiate(obj);
            }

			// With both delays at zero, LOADING_LEVEL starts fading out as soon as any real time
			// has passed since the load.
			m_delayLoadNoLevel = 0.0f; 
			m_delayLoadLevel = 0.0f;
        }

        // m_isAmazonVersion decides which of the two service controller sets is created, and
        // exactly one set is created.
        if (m_isAmazonVersion)
        {
            GameObject obj1 = new GameObject("GameCircleManager");
            obj1.AddComponent<GameCircleManager>();

            GameObject obj2 = new GameObject("AmazonGameCircleController");
            obj2.AddComponent<AmazonGameCircleController>();
        }
        else
        {
            GameObject obj  = new GameObject("GoogleGameServiceController");
            obj.AddComponent<GoogleGameServiceController>();
        }
    }

    void InitPhysicsSettings()
    {
        GameObject prefab = Resources.Load<GameObject>("PhysicsSettings/PhysicsSettingsController");
        Instantiate(prefab);
    }

    // Use this for initialization
    public void init()
    {
        // The free version reads its packs from the separate folder path.
        if (m_isFreeVersion)
        {
            m_pathBundleFolder = m_pathBundleFolderForFree;
        }

        // Each call re-reads these GUI elements and refreshes the load text. Only the block under
        // m_initialized runs once.
        m_guiElementFadeOut = GuiManager.getInstance().getElement(m_guiElementName);
        m_alphaController = m_guiElementFadeOut.GetComponent<AlphaController>();
        // The fade element gets hidden again once it has become fully transparent.
        m_alphaController.notifyReachedInvisible = notifyReachedInvisibleBlackScreen;

        // Makes this a root object, because Unity keeps only root objects through
        // DontDestroyOnLoad.
        transform.parent = null;

        m_textAreaLevel = GuiManager.getInstance().getElement(m_textAreaLevelName);
        m_textAreaLoading = GuiManager.getInstance().getElement(m_textAreaLoadingName);
        m_textAreaHSLevel = GuiManager.getInstance().getElement(m_textAreaHSLevelName);
        m_textAreaRHSLevel = GuiManager.getInstance().getElement(m_textAreaRHSLevelName);
        string sceneName = SceneManager.GetActiveScene().name;
		
		// Outside the main menu, the fade element is shown at once. A scene therefore stays
		// covered until LOADING_LEVEL fades it out.
		if( sceneName != "main_menu" )
		{
			m_guiElementFadeOut.activate(true, true, true);
		}

        // Only the four scene names listed here count as non-level scenes. Any other name shows
        // the level number and high score text.
        bool isLevel = 
			sceneName != "main_menu"		&&
			sceneName != "select_season"		&&
			sceneName != "game_complete_free"	&&
			sceneName != "game_complete";

        // For a restart, the loading text is hidden as well, because the loading renderer is set
        // to the inverse of the restart flag.
        ShowLevelLoadText(isLevel, m_isRestartLevel);

        // Clearing the flag means only the first init after restartLevel treats the scene as a
        // restart.
        m_isRestartLevel = false;

        if (!m_initialized)
        {
            m_initialized = true;

            InitPhysicsSettings();

            // This is a running count across all packs, so m_count numbers levels globally from 1.
            // For example, a second pack after a 5-level pack starts at 6.
            int numLevels = 0;
            int bundleIndex = 0;
            if (m_bundleLevelNames != null)
            {
                foreach (string bundleName in m_bundleLevelNames)
                {
                    List<string> levelList = new List<string>();

                    int levelCountFound = 0;
                    if (m_isFreeVersion)
                    {
                        // Reads the count for this pack. A count array shorter than
                        // m_bundleLevelNames throws an IndexOutOfRangeException here.
                        levelCountFound = freeLevelCount[bundleIndex];
                    }
                    else
                    {
                        levelCountFound = fullLevelCount[bundleIndex];
                    }

                    // Builds candidate names numbered from 1 and padded to two digits. With a count
                    // of 3 in pack "2" this gives "2_level_01", "2_level_02" and "2_level_03".
                    for( int iter = 1; iter <= levelCountFound; ++iter )
                    {
                        string levelIndex = iter.ToString();
                        if( iter < 10 )
                        {
                            levelIndex = "0" + iter.ToString();
                        }

                        levelList.Add(bundleName + "_level_" + levelIndex);
                    }
                    
                    BundleInfo bundleInfo = new BundleInfo();
                    // Post-increment, so the first pack gets index 0 and the next one gets 1.
                    bundleInfo.m_index = bundleIndex++;
                    bundleInfo.m_name = bundleName;
                    bundleInfo.m_levels = new List<LevelInfo>();

                    // Looks for numbers 1, 2, 3 and so on, and stops at the first number it can't
                    // find, capped at 99. The names built above run unbroken from 1, so a count of
                    // 3 yields three levels and a count of 0 yields an empty pack.
                    for (int levelIndex = 1; levelIndex < 100; levelIndex++)
                    {
                        bool isFound = false;
						
                        foreach (string level in levelList)
                        {
                            // Takes the text right of the last underscore, the number that the
                            // names above end with, as the level number.
                            string levelStrNumber = level.Substring(level.LastIndexOf('_') + 1);
                            // Parses the padded suffix, so "03" becomes 3 and matches levelIndex
                            // 3.
                            int number = System.Convert.ToInt32(levelStrNumber);
                            if (levelIndex == number)
                            {
                                isFound = true;
                                LevelInfo levelInfo = new LevelInfo();
                                levelInfo.m_name = level;
                                levelInfo.m_count = ++numLevels;
                                levelInfo.m_bundleName = bundleInfo.m_name;

                                // These defaults apply when no record is stored: zero score, zero
                                // stars, and only the first level across all packs unlocked.
                                LevelInfo defaultInfo = new LevelInfo();
                                defaultInfo.m_highScore = 0;
                                defaultInfo.m_starCount = 0;

                                if (numLevels == 1)
                                {
                                    defaultInfo.m_levelComplete = 1;
                                }
                                else
                                {
                                    defaultInfo.m_levelComplete = 0;
                                }

                                // Overwrites the high score, stars and completion flag with the
                                // stored record or with the defaults.
                                SaveSystem.getInstance().restoreLevel(
                                    levelInfo.m_name,
                                    ref levelInfo, 
                                    defaultInfo);
                                
                                bundleInfo.m_levels.Add(levelInfo);

                                // A pack counts as opened when its first level is unlocked.
                                if (number == 1)
                                {
                                    if (levelInfo.m_levelComplete == 1)
                                        bundleInfo.m_isOpened = true;
                                }

                                break;
                            }
                        }

                        if (!isFound)
                            break;
                    }

                    m_bundleLevels.Add(bundleInfo);
                }

                // When the following pack is opened, this marks the last level of the current pack
                // complete and saves it. For example, if pack 1 is opened, the last level of pack
                // 0 is stored with m_levelComplete 1. This relies on the current pack having at
                // least one level.
                for (int iter = 0; iter < m_bundleLevels.Count; ++iter )
                {
                    BundleInfo bundle = m_bundleLevels[iter];
                    if (iter < m_bundleLevels.Count - 1)
                    {
                        BundleInfo bundleNext = m_bundleLevels[iter + 1];
                        if(bundleNext.m_isOpened)
                        {
                            LevelInfo lastLevel = bundle.m_levels[bundle.m_levels.Count -1];
                            lastLevel.m_levelComplete = 1;
                            SaveSystem.getInstance().saveLevel(lastLevel.m_name, lastLevel);
                        }
                    }
                }
            }

            if (m_isAutoDetermineLevel)
            {
                findLevelInfo(Application.loadedLevelName);
            }
            // Disabled by default so that Update does nothing. If the active scene's name contains
            // "level", the state becomes LOADING_LEVEL, so the screen covered above fades out
            // after m_delayLoad.
            enabled = false;

            if (SceneManager.GetActiveScene().name.Contains("level") == true)
            {
                m_state = State.LOADING_LEVEL;
                enabled = true;
            }
        }
    }

    /// <summary>
    /// Moves the current position to the level with this exact name, with an index counted from 0
    /// inside its pack. If nothing matches, the position stays as it was. The break ends only the
    /// inner loop, so the remaining packs are still scanned.
    /// </summary>
    public void findLevelInfo(string loadedLevelName)
    {
        foreach (BundleInfo bundle in m_bundleLevels)
        {
            int indexLevel = 0;
            foreach (LevelInfo level in bundle.m_levels)
            {
                if (loadedLevelName == level.m_name)
                {
                    m_currLevelInfo = level;
                    m_currentLevelIndex = indexLevel;
                    m_currentBundleInfo = bundle;
                    break;
                }
                indexLevel++;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each loading case runs its load once, because loadLevel(string) switches m_state to
        // LOADING_LEVEL.
        switch (m_state)
        {
            case State.LOAD_MAIN_MENU:
                if (m_alphaController.getState() == AlphaController.State.VISIBLE)
                {
                    AdController.Instance.Hide(0.5f);
                    loadLevel(m_menuLevelName);
                }
                break;

            case State.LOAD_NEXT_LEVEL:
                AdController.Instance.SetShowAd(true);
                if (m_alphaController.getState() == AlphaController.State.VISIBLE)
                {
                    // nextLevel moves the position before the load, and loadLevel then looks up
                    // the same level by name. A finish scene matches no level, so the position
                    // stays at the last level.
                    loadLevel(nextLevel());
                }
                break;

            case State.LOAD_SELECTED_LEVEL:
                AdController.Instance.SetShowAd(true);
                if (m_alphaController.getState() == AlphaController.State.VISIBLE)
                {
                    loadLevel(m_currLevelInfo.m_name);
                }
                break;

            case State.LOADING_LEVEL:
                // Uses real time, so the delay is unaffected by Time.timeScale. For example, with
                // a load at 10.0 s and a delay of 1.5 s, the fade-out starts on the first frame
                // after 11.5 s.
                if (Time.realtimeSinceStartup - m_timeBeforeLoad > m_delayLoad)
                {
                    m_alphaController.setState(AlphaController.State.TO_INVISIBLE, true);
                    m_state = State.PRE_INACTION;
                }
                break;

            case State.LOAD_LOCATION_MENU:
                AdController.Instance.SetShowAd(true);
                if (m_alphaController.getState() == AlphaController.State.VISIBLE)
                {
                    loadLevel(m_locationLevelName);
                }
                break;

            case State.RESTART_LEVEL:
                if (m_alphaController.getState() == AlphaController.State.VISIBLE)
                {
                    loadLevel(Application.loadedLevelName);
                }
                break;

            case State.PRE_INACTION:
                // Waits until the fade is fully transparent before going idle and disabling
                // Update.
                if (m_alphaController.getState() == AlphaController.State.INVISIBLE)
                {
                    m_state = State.INACTION;
                    enabled = false;
                }
                break;
        }
    }

    /// <summary>
    /// In a non-level scene, only the loading text can show. On a restart, all four text areas are
    /// hidden.
    /// </summary>
    void ShowLevelLoadText(bool isLevel, bool isRestartLevel)
    {
        if (isLevel == false || isRestartLevel == true)
        {
            m_textAreaLoading.GetComponent<Renderer>().enabled = !isRestartLevel;
            m_textAreaLevel.GetComponent<Renderer>().enabled = false;
            m_textAreaHSLevel.GetComponent<Renderer>().enabled = false;
            m_textAreaRHSLevel.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            // setText shows the stored prefix followed by the global level number, for example the
            // prefix plus "7" for m_count 7. Afterwards, m_text is set back to the prefix, so it
            // stays the base for the next call.
            string defaultText = m_textAreaLevel.m_textAreaComponent.m_text;
            string levelText = string.Empty;

            if (m_currLevelInfo != null)
            {
                levelText = defaultText + m_currLevelInfo.m_count.ToString();
                m_textAreaLevel.m_textAreaComponent.setText(levelText);
                m_textAreaLevel.m_textAreaComponent.m_text = defaultText;

                // The high score label and value are shown only when the stored score is above
                // zero.
                if (m_currLevelInfo.m_highScore > 0)
                {
                    m_textAreaHSLevel.GetComponent<Renderer>().enabled = true;
                    m_textAreaRHSLevel.GetComponent<Renderer>().enabled = true;
                    m_textAreaRHSLevel.m_textAreaComponent.setText(m_currLevelInfo.m_highScore.ToString());
                }
                else
                {
                    m_textAreaHSLevel.GetComponent<Renderer>().enabled = false;
                    m_textAreaRHSLevel.GetComponent<Renderer>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// state should be one of the states that Update loads from, such as LOAD_MAIN_MENU or
    /// LOAD_LOCATION_MENU. speedAlpha sets the fade speed. The level number and high score are
    /// hidden, and the loading text stays unless isNotText is set.
    /// </summary>
    public void loadNotLevel(State state, float speedAlpha = 6.0f, bool isNotText = false)
    {
        enabled = true;
        m_state = state;
        m_alphaController.setState(AlphaController.State.TO_VISIBLE, true);
        m_alphaController.m_speed = speedAlpha;
        m_guiElementFadeOut.activate(true, true, true);
        m_textAreaLevel.GetComponent<Renderer>().enabled = false;
        m_textAreaHSLevel.GetComponent<Renderer>().enabled = false;
        m_textAreaRHSLevel.GetComponent<Renderer>().enabled = false;

        if (isNotText)
        {
            m_textAreaLoading.GetComponent<Renderer>().enabled = false;
        }

        m_delayLoad = m_delayLoadNoLevel;
    }

    /// <summary>
    /// The request methods overwrite m_delayLoad, so this takes effect only if called after the
    /// request and before LOADING_LEVEL has finished.
    /// </summary>
    public void setDelayAfterLoadLevel(float delay)
    {
        m_delayLoad = delay;
    }

    /// <summary>
    /// Previews the next level's number and high score through getNextLevelInfo without moving the
    /// position. The move happens later, in Update through nextLevel. When no next level exists,
    /// the texts are hidden because a finish scene follows.
    /// </summary>
    public void loadNextLevel()
    {
        enabled = true;
        m_state = State.LOAD_NEXT_LEVEL;
        m_alphaController.setState(AlphaController.State.TO_VISIBLE, true);
        m_alphaController.m_speed = 6.0f;
        m_guiElementFadeOut.activate(true, true, true);

        string defaultText = m_textAreaLevel.m_textAreaComponent.m_text;
        LevelInfo levelInfo = getNextLevelInfo();

        if (levelInfo != null)
        {
            string nextLevelText = defaultText + getNextLevelInfo().m_count.ToString();
            m_textAreaLevel.m_textAreaComponent.setText(nextLevelText);
            m_textAreaLevel.m_textAreaComponent.m_text = defaultText;

            if (levelInfo.m_highScore > 0)
            {
                m_textAreaHSLevel.GetComponent<Renderer>().enabled = true;
                m_textAreaRHSLevel.GetComponent<Renderer>().enabled = true;
                m_textAreaRHSLevel.m_textAreaComponent.setText(levelInfo.m_highScore.ToString());
            }
            else
            {
                m_textAreaHSLevel.GetComponent<Renderer>().enabled = false;
                m_textAreaRHSLevel.GetComponent<Renderer>().enabled = false;
            }
        }
        else
        {
            m_textAreaLevel.GetComponent<Renderer>().enabled = false;
            m_textAreaHSLevel.GetComponent<Renderer>().enabled = false;
            m_textAreaRHSLevel.GetComponent<Renderer>().enabled = false;
        }

        m_delayLoad = m_delayLoadLevel;
    }

    /// <summary>
    /// levelIndex counts from 0 within the named pack. The position is set immediately, and Update
    /// later loads m_currLevelInfo.m_name. An unknown pack name makes getBundle return null, and
    /// indexing it then throws.
    /// </summary>
    public void loadLevel(string bundleName, int levelIndex)
    {
        m_currentLevelIndex = levelIndex;
        m_currentBundleInfo = getBundle(bundleName);
        m_currLevelInfo = m_currentBundleInfo.m_levels[m_currentLevelIndex];

        enabled = true;
        m_state = State.LOAD_SELECTED_LEVEL;
        m_alphaController.setState(AlphaController.State.TO_VISIBLE, true);
        m_alphaController.m_speed = 6.0f;
        m_guiElementFadeOut.activate(true, true, true);

        string defaultText = m_textAreaLevel.m_textAreaComponent.m_text;
        string nextLevelText = defaultText + m_currLevelInfo.m_count.ToString();
        m_textAreaLevel.m_textAreaComponent.setText(nextLevelText);
        m_textAreaLevel.m_textAreaComponent.m_text = defaultText;


        if (m_currLevelInfo.m_highScore > 0)
        {
            m_textAreaHSLevel.GetComponent<Renderer>().enabled = true;
            m_textAreaRHSLevel.GetComponent<Renderer>().enabled = true;
            m_textAreaRHSLevel.m_textAreaComponent.setText(m_currLevelInfo.m_highScore.ToString());
        }
        else
        {
            m_textAreaHSLevel.GetComponent<Renderer>().enabled = false;
            m_textAreaRHSLevel.GetComponent<Renderer>().enabled = false;
        }

        m_delayLoad = m_delayLoadLevel;
    }

    /// <summary>
    /// Uses a faster fade speed of 8, hides every text and waits no time after the load.
    /// m_isRestartLevel tells the next init to keep the loading text hidden.
    /// </summary>
    public void restartLevel()
    {
        enabled = true;
        m_state = State.RESTART_LEVEL;
        m_alphaController.setState(AlphaController.State.TO_VISIBLE, true);
        m_alphaController.m_speed = 8.0f;
        m_guiElementFadeOut.activate(true, true, true);
        m_textAreaLevel.GetComponent<Renderer>().enabled = false;
        m_textAreaLoading.GetComponent<Renderer>().enabled = false;
        m_textAreaHSLevel.GetComponent<Renderer>().enabled = false;
        m_textAreaRHSLevel.GetComponent<Renderer>().enabled = false;

        m_delayLoad = 0.0f;
        m_isRestartLevel = true;
    }

    /// <summary>
    /// Moves the current position forward as a side effect. At the end of the last pack, or of the
    /// pack before an empty one, it returns the finish scene for the version in use.
    /// </summary>
    public string nextLevel()
    {
        // For example, at index 2 of a 3-level pack this moves to index 0 of the next pack. If no
        // next pack exists, or the next pack is empty, the position stays where it is and
        // levelName remains empty.
        List<LevelInfo> levels = m_currentBundleInfo.m_levels;
        string levelName = string.Empty;
        if (m_currentLevelIndex >= levels.Count - 1)
        {
            int indexBundle = m_currentBundleInfo.m_index + 1;

            if (indexBundle < m_bundleLevels.Count && m_bundleLevels[indexBundle].m_levels.Count > 0)
            {
                m_currentLevelIndex = 0;
                m_currentBundleInfo = m_bundleLevels[indexBundle];
                m_currLevelInfo = m_currentBundleInfo.m_levels[m_currentLevelIndex];
                levelName = m_currLevelInfo.m_name;
            }
        }
        else
        {
            m_currentLevelIndex++;
            m_currLevelInfo = m_currentBundleInfo.m_levels[m_currentLevelIndex];
            levelName = m_currLevelInfo.m_name;
        }

        if (levelName == string.Empty)
        {
            if (m_isFreeVersion)
            {
                levelName = m_finishLevelNameFree;
            }
            else
            {
                levelName = m_finishLevelName;
            }
        }

        return levelName;
    }
    /// <summary>
    /// Looks ahead without moving the position. It returns null after the last level of the last
    /// pack, or of the pack before an empty one.
    /// </summary>
    public LevelInfo getNextLevelInfo()
    {
        // For example, at index 1 of a 3-level pack this returns the level at index 2 of the same
        // pack.
        List<LevelInfo> levels = m_currentBundleInfo.m_levels;

        LevelInfo resultInfo = null;

        if (m_currentLevelIndex >= levels.Count - 1)
        {
            int indexBundle = m_currentBundleInfo.m_index + 1;

            if (indexBundle < m_bundleLevels.Count && m_bundleLevels[indexBundle].m_levels.Count > 0)
            {
                resultInfo = m_bundleLevels[indexBundle].m_levels[0];
            }
        }
        else
        {
            resultInfo = m_currentBundleInfo.m_levels[m_currentLevelIndex + 1];
        }

        return resultInfo;
    }

    /// <summary>
    /// Returns true only when the score is strictly above the stored high score. The score and
    /// stars only ever rise. m_levelComplete is set in memory every time, but it is written only
    /// together with a rise in score or stars.
    /// </summary>
    public bool levelComplete(int score, int starCount)
    {
        bool isNewPersonalBest = false;
        bool isNeedSave = false;
        if (m_currLevelInfo.m_highScore < score)
        {
            m_currLevelInfo.m_highScore = score;

            isNeedSave = true;
            isNewPersonalBest = true;
        }

        if (m_currLevelInfo.m_starCount < starCount)
        {
            m_currLevelInfo.m_starCount = starCount;
            isNeedSave = true;
        }

        m_currLevelInfo.m_levelComplete = 1;

        if (isNeedSave)
        {
            SaveSystem.getInstance().saveLevel(m_currLevelInfo.m_name, m_currLevelInfo);
        }

        // open nex level
        LevelInfo nextLevelInfo = getNextLevelInfo();

        if (nextLevelInfo != null)
        {
            // Opens the pack that holds the next level, even when it is the current pack.
            // openLevel stores the unlock while keeping that level's saved score and stars.
            getBundle(nextLevelInfo.m_bundleName).m_isOpened = true;
            if (nextLevelInfo.m_levelComplete == 0)
            {
                nextLevelInfo.m_levelComplete = 1;
                SaveSystem.getInstance().openLevel(nextLevelInfo.m_name);
            }
        }

        return isNewPersonalBest;
    }

    /// <summary>
    /// Shuts down the current GUI, stamps the time, notifies listeners and frees memory before
    /// loading. SceneManager.LoadScene finishes on the next frame, so findLevelInfo runs while the
    /// old scene is still active.
    /// </summary>
    public void loadLevel(string name)
    {
        GuiManager.getInstance().shutdown();
        m_timeBeforeLoad = Time.realtimeSinceStartup;

        WillLoadedLevel(name);

        // Clear memory ownered to assets
        Resources.UnloadUnusedAssets();

        // Clear memory owned to the code
        System.GC.Collect();

        m_prevLevelName = Application.loadedLevelName;

		// Subscribes for each load, and the handler unsubscribes, so each load raises
		// OnLoadedLevel once.
		SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(name);

        findLevelInfo(name);
        // Reads the state from before the switch below, so ads are hidden only for next-level and
        // selected-level loads.
        switch (m_state)
        {
            case State.LOAD_NEXT_LEVEL:
            case State.LOAD_SELECTED_LEVEL:
                AdController.Instance.Hide(3.4f);
                break;
            default:
                break;
        }
        // Restarts the delay timer in Update, which later fades the new scene in.
        m_state = State.LOADING_LEVEL;
        enabled = true;
    }

	void OnSceneLoaded( Scene scene, LoadSceneMode mode )
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		OnLoadedLevel(scene.name);
	}

    /// <summary>
    /// Returns an empty string while no current pack is set.
    /// </summary>
    public string getCurrentBundleName()
    {
        if (m_currentBundleInfo != null)
        {
            return m_currentBundleInfo.m_name;
        }

        return string.Empty;
    }

    public BundleInfo getCurrentBundle()
    {
        return m_currentBundleInfo;
    }

    public LevelInfo getCurrentLevelInfo()
    {
        return m_currLevelInfo;
    }

    public State getState()
    {
        return m_state;
    }

    /// <summary>
    /// This is the callback that init gives to the AlphaController.
    /// </summary>
    public void notifyReachedInvisibleBlackScreen()
    {
        m_guiElementFadeOut.activate(false, true, true);
    }

    /// <summary>
    /// Searches every pack in order and returns the first level with this name, or null.
    /// </summary>
    public LevelInfo getLevelInfo(string name)
    {
        foreach (BundleInfo bundle in m_bundleLevels)
        {
            foreach (LevelInfo level in bundle.m_levels)
            {
                if (level.m_name == name)
                    return level;
            }
        }

        return null;
    }

    /// <summary>
    /// Closes every pack except m_firstBundleName and leaves that pack's flag as it is. It clears
    /// all scores and stars, unlocks only the level with global m_count 1, and saves every level.
    /// </summary>
    public void resetLevels()
    {
        foreach (BundleInfo bundleInfo in m_bundleLevels)
        {
            if (bundleInfo.m_name != m_firstBundleName)
            {
                bundleInfo.m_isOpened = false;
            }
            for (int jter = 0; jter < bundleInfo.m_levels.Count; jter++)
            {
                LevelInfo levelInfo = bundleInfo.m_levels[jter];
                levelInfo.m_highScore = 0;
                levelInfo.m_starCount = 0;

                if (levelInfo.m_count == 1)
                {
                    levelInfo.m_levelComplete = 1;
                }
                else
                {
                    levelInfo.m_levelComplete = 0;
                }

                SaveSystem.getInstance().saveLevel(levelInfo.m_name, levelInfo);
            }
        }
    }

    /// <summary>
    /// Returns true when the loaded scene is either the main menu scene or the location menu scene.
    /// </summary>
    public bool isMainMenu()
    {
        if (m_menuLevelName == Application.loadedLevelName || m_locationLevelName == Application.loadedLevelName)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first pack with this name, or null.
    /// </summary>
    public BundleInfo getBundle(string name)
    {
        foreach (BundleInfo bundle in m_bundleLevels)
        {
            if (bundle.m_name == name)
                return bundle;
        }

        return null;
    }

    /// <summary>
    /// Changes memory only. Nothing is saved until a later saveLevel.
    /// </summary>
    public void clearHighScoreCurrentLevel()
    {
        m_currLevelInfo.m_highScore = 0;
    }
}
