using UnityEngine;

/// <summary>
/// The in-level pause state.
/// </summary>
public class StateListener : MonoBehaviour
{
    static StateListener m_Instance;

    public static StateListener getInstance()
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
    }

    /// <summary>
    /// Ends a pause: game time runs again.
    /// </summary>
    public void resume(bool isResumeSound, bool isHideMenu)
    {
        Time.timeScale = 1.0f;
    }
}
