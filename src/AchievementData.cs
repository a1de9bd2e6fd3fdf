/*
 * Keeps achievement counters in one shared instance. loadData and saveData move each slot to or
 * from PlayerPrefs under a key made of a fixed prefix and the slot index. resetData zeroes every
 * slot and saves at once.
 */
using UnityEngine;

/// <summary>
/// The counters that achievements are earned by, kept in PlayerPrefs.
/// </summary>
public class AchievementData
{
    public int m_levelsInRowIndex = 0;

    /// <summary>
    /// There is one slot, so index 0 is the only valid index.
    /// </summary>
    private int[] m_data = new int[1];

    static AchievementData m_Instance = new AchievementData();

    public static AchievementData getInstance()
    {
        return m_Instance;
    }

    public void setData(int index, int value)
    {
        m_data[index] = value;
    }

    public void loadData()
    {
        for (int i = 0; i < m_data.Length; i++)
        {
            m_data[i] = PlayerPrefs.GetInt("achievement_data_" + i, 0);
        }
    }

    public void saveData()
    {
        for (int i = 0; i < m_data.Length; i++)
        {
            PlayerPrefs.SetInt("achievement_data_" + i, m_data[i]);
        }
    }

    public void resetData()
    {
        for (int i = 0; i < m_data.Length; i++)
        {
            m_data[i] = 0;
        }
        saveData();
    }
}
