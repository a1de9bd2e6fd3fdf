/*
 * Keeps one persistent SaveSystem that stores level progress, sound volumes, achievement flags and
 * a briefing counter in PlayerPrefs. A level record is the text "score;stars;complete;0", passed
 * through GKitUtils.ToBase64String and stored under the level's name. restoreLevel and saveLevel
 * are the read and write pair that LevelSystem calls. Achievement flags are cached in
 * m_achievementSaves and written to PlayerPrefs only by save, which runs on quit and when the app
 * pauses.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveSystem : MonoBehaviour
{
    public class AchievSave
    {
        public string m_name;
        public bool m_isEarned;
    }

    List<string> m_proportionKey = new List<string>();
    [HideInInspector]
    public bool m_meetBombShowed;

    [HideInInspector]
    public bool m_levelRestarted;

    public Dictionary<string, bool> m_achievementSaves = new Dictionary<string, bool>();

    [HideInInspector]
    public Vector3[] m_borderBlocks = new Vector3[4];
    static SaveSystem m_Instance;

    [HideInInspector]
    public Vector3 m_cameraPosition;
    [HideInInspector]
    public float m_cameraSize;

    [HideInInspector]
    public Vector3 m_centerBlocks;
    [HideInInspector]
    public float m_backgroundPositionY;

    [HideInInspector]
    public bool m_isPositionBack = false;

    bool m_initialized;

    int m_numBriefingComplete;

    public bool m_isShowedScreenLogo = false;

    public static SaveSystem getInstance()
    {
        return m_Instance;
    }

    /// <summary>
    /// A duplicate destroys its own GameObject, so only the first instance survives scene loads.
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
            Destroy(gameObject);
        }
    }

    void Awake()
    {
        initSingleton();
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnApplicationQuit()
    {
        save();
    }

    void OnApplicationPause(bool pauseState)
    {
        if (pauseState)
        {
            save();
        }
    }

    /// <summary>
    /// restoreSound runs before m_initialized is set, so the first call reads the stored volumes.
    /// Later calls only refresh the sliders and achievements.
    /// </summary>
    public void restoreConfig()
    {
        restoreSound();

        restoreAchievements();

        if (!m_initialized)
        {
            m_initialized = true;

            m_numBriefingComplete = PlayerPrefs.GetInt("numBriefingComplete", 0);
        }
    }

    /// <summary>
    /// Both volumes default to 1.0 when nothing is stored. The sliders are updated whenever those
    /// elements exist in the current GUI.
    /// </summary>
    public void restoreSound()
    {
        if (!m_initialized)
        {
            float musicVolume = PlayerPrefs.GetFloat("music_volume", 1.0f);
            SoundManager.getInstance().setMusicVolume(musicVolume);
            float soundVolume = PlayerPrefs.GetFloat("sound_volume", 1.0f);
            SoundManager.getInstance().setSoundVolume(soundVolume);
        }

        GuiElement guiElement = GuiManager.getInstance().getElement("sbut_music");
        if (guiElement)
        {
            guiElement.m_buttonComponent.setSliderValue(SoundManager.getInstance().getMusicVolume());
        }

        guiElement = GuiManager.getInstance().getElement("sbut_sound");
        if (guiElement)
        {
            guiElement.m_buttonComponent.setSliderValue(SoundManager.getInstance().getSoundVolume());
        }
    }

    /// <summary>
    /// A level that has never been saved reads as the default record. For example, score 0, stars 0
    /// and complete 1 give "0;0;1;0". Without a default, it reads as all zero. Only the first three
    /// fields are copied into levelInfo.
    /// </summary>
    public void restoreLevel(string levelName, ref LevelSystem.LevelInfo levelInfo, LevelSystem.LevelInfo defaultLevelInfo = null)
    {
        string defaultValue = "0;0;0;0";

        if (defaultLevelInfo != null)
        {
            defaultValue = defaultLevelInfo.m_highScore.ToString() + ";";
            defaultValue += defaultLevelInfo.m_starCount.ToString() + ";";
            defaultValue += defaultLevelInfo.m_levelComplete.ToString() + ";0";
        }

        string defaultBase64 = GKitUtils.ToBase64String(defaultValue);
        string resultBase64 = PlayerPrefs.GetString(levelName, defaultBase64);

        string resultValue = GKitUtils.FromBase64String(resultBase64);

        // Expects at least three numeric fields separated by ';', and otherwise the conversions
        // below throw.
        string[] proportions = resultValue.Split(';');

        levelInfo.m_highScore = System.Convert.ToInt32(proportions[0]);
        levelInfo.m_starCount = System.Convert.ToInt32(proportions[1]);
        levelInfo.m_levelComplete = System.Convert.ToInt32(proportions[2]);
    }

    /// <summary>
    /// The cache takes priority: a cached true marks the achievement earned, and a cached false
    /// leaves it as it is. An uncached name is read from "achiev_" plus the name, where any value
    /// above 0 means earned, and the result is then cached. Nothing happens without a ScoreSystem.
    /// </summary>
    public void restoreAchievements()
    {
        if (ScoreSystem.getInstance())
        {
            foreach (IAchievement achiev in ScoreSystem.getInstance().m_achievementBehaviorList)
            {
                if (m_achievementSaves.ContainsKey(achiev.getName()))
                {
                    if (m_achievementSaves[achiev.getName()])
                    {
                        achiev.setEarned(true, false);
                    }
                }
                else
                {
                    bool isEarned = false;
                    int result = PlayerPrefs.GetInt("achiev_" + achiev.getName(), 0);
                    if (result > 0)
                    {
                        isEarned = true;
                    }
                    achiev.setEarned(isEarned, false);

                    m_achievementSaves.Add(achiev.getName(), isEarned);
                }
            }
            ScoreSystem.getInstance().restoreAchievements();
        }
    }

    /// <summary>
    /// Writes the same field order that restoreLevel reads. The fourth field is always 0.
    /// </summary>
    public void saveLevel(string levelName, LevelSystem.LevelInfo levelInfo)
    {
        string value = levelInfo.m_highScore.ToString() + ";";
        value += levelInfo.m_starCount.ToString() + ";";
        value += levelInfo.m_levelComplete.ToString() + ";0";

        string valueBase64 = GKitUtils.ToBase64String(value);
        PlayerPrefs.SetString(levelName, valueBase64);
    }

    public void resetLevels()
    {
        LevelSystem.getInstance().resetLevels();
    }

    /// <summary>
    /// Reads the stored record with an all-zero default and sets only the unlock flag, so the saved
    /// score and stars are kept.
    /// </summary>
    public void openLevel(string levelName)
    {
        LevelSystem.LevelInfo levelInfo = new LevelSystem.LevelInfo();
        restoreLevel(levelName, ref levelInfo);
        levelInfo.m_levelComplete = 1;
        saveLevel(levelName, levelInfo);
    }

    public void saveMusic()
    {
        if (SoundManager.getInstance() != null)
        {
            PlayerPrefs.SetFloat("music_volume", SoundManager.getInstance().getMusicVolume());
        }
    }

    public void saveSound()
    {
        if (SoundManager.getInstance() != null)
        {
            PlayerPrefs.SetFloat("sound_volume", SoundManager.getInstance().getSoundVolume());
        }
    }

    /// <summary>
    /// Updates the cache only. saveAchievements writes it to PlayerPrefs.
    /// </summary>
    public void saveAchievementEarned(string name, bool earned = true)
    {
        m_achievementSaves[name] = earned;
    }

    /// <summary>
    /// Clears every achievement in memory and in the cache, resets AchievementData, reapplies the
    /// achievements through ScoreSystem and resets them through UnityGameCenter. The cache reaches
    /// PlayerPrefs at the next save.
    /// </summary>
    public void resetAchievements()
    {
        foreach (IAchievement achiev in ScoreSystem.getInstance().m_achievementBehaviorList)
        {
            achiev.setEarned(false, false);
            saveAchievementEarned(achiev.getName(), false);
        }

        AchievementData.getInstance().resetData();

        ScoreSystem.getInstance().restoreAchievements();

        UnityGameCenter.getInstance().ResetAllAchievements();
    }

    public int getNumBriefingComplete()
    {
        return m_numBriefingComplete;
    }

    /// <summary>
    /// Changes memory only. save writes it, whereas resetBiefing writes its zero immediately.
    /// </summary>
    public void setNumBriefing(int numBrief)
    {
        m_numBriefingComplete = numBrief;
    }

    public void resetBiefing()
    {
        m_numBriefingComplete = 0;
        PlayerPrefs.SetInt("numBriefingComplete", m_numBriefingComplete);
    }

    /// <summary>
    /// Sets the m_levelsInRowIndex entry to 0 before saving AchievementData, so that counter is
    /// always stored as 0. Each cached flag is then stored as 1 or 0.
    /// </summary>
    public void saveAchievements()
    {
        AchievementData.getInstance().setData(AchievementData.getInstance().m_levelsInRowIndex, 0);
        AchievementData.getInstance().saveData();

        foreach (KeyValuePair<string, bool> achiev in m_achievementSaves)
        {
            int saveValue = 0;
            if (achiev.Value) saveValue = 1;
            PlayerPrefs.SetInt("achiev_" + achiev.Key, saveValue);
        }
    }

    /// <summary>
    /// Writes to disk too, as a paused app may be killed without a quit.
    /// </summary>
    public void save()
    {
        saveAchievements();
        saveMusic();
        saveSound();

        PlayerPrefs.SetInt("numBriefingComplete", m_numBriefingComplete);
        PlayerPrefs.Save();
    }
}
