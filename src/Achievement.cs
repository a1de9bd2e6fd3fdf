using UnityEngine;

/// <summary>
/// An achievement of the ScoreSystem: its name and whether it is earned.
/// </summary>
public class Achievement : MonoBehaviour, IAchievement
{
    public string m_name;

    [HideInInspector]
    public bool m_isEarned;

    public string getName()
    {
        return m_name;
    }

    public void setEarned(bool earned, bool isReport)
    {
        m_isEarned = earned;
    }
}
