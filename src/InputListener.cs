using UnityEngine;

/// <summary>
/// In-level input: each frame it moves the GUI and hands it the click of the frame.
/// </summary>
public class InputListener : MonoBehaviour
{
    static InputListener m_Instance;

    public static InputListener getInstance()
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

    void Update()
    {
        GuiManager guiManager = GuiManager.getInstance();
        guiManager.update();
        guiManager.updateFocus();

        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            guiManager.injectClick(touch.position, touch.phase == TouchPhase.Began, touch.phase == TouchPhase.Ended);
        }
        else
        {
            guiManager.injectClick(Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
        }
    }

    /// <summary>
    /// The level counts as passed without a score, and the next one loads.
    /// </summary>
    public void SkipLevel()
    {
        LevelSystem.getInstance().levelComplete(0, 0);
        LevelSystem.getInstance().loadNextLevel();
    }
}
