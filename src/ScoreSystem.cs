/*
 * The first instance to wake becomes the shared one returned by getInstance. On waking, it gathers
 * every IAchievement component on itself and its children, inactive ones too, once and for good.
 * restoreAchievements hands loading over to AchievementData.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the achievements, kept across scenes.
/// </summary>
public class ScoreSystem : MonoBehaviour
{
    [HideInInspector]
    public List<IAchievement> m_achievementBehaviorList = new List<IAchievement>();

    static ScoreSystem m_Instance;

    public static ScoreSystem getInstance()
    {
        return m_Instance;
    }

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
        DontDestroyOnLoad(gameObject);
        m_achievementBehaviorList.AddRange(GetComponentsInChildren<IAchievement>(true));
    }

    public void restoreAchievements()
    {
        AchievementData.getInstance().loadData();
    }
}
