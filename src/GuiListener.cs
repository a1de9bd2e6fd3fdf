using UnityEngine;

/// <summary>
/// The in-level GUI listener: it starts the bomb menu, moves the highlight to the menu's current
/// button and plays the rewarded video when the skip-level button is pressed.
/// </summary>
public class GuiListener : MonoBehaviour
{
    public ButtonLMenu m_bombMenu;
    public FrameBombButton m_frameBombButton;

    static GuiListener m_Instance;

    public static GuiListener getInstance()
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

    public void init()
    {
        GuiManager.getInstance().notifyGuiElementUp = onGuiElementUp;

        // Every button of the menu starts in the stack, and the first one is current.
        BL_Button[] buttons = m_bombMenu.GetComponentsInChildren<BL_Button>(true);
        m_bombMenu.init(buttons.Length);
        foreach (BL_Button button in buttons)
        {
            m_bombMenu.initButton(button.m_type, false);
        }
        m_bombMenu.setCurrentButton(buttons[0].m_type, false);
    }

    public void onLMenuCurrentButton(ButtonLMenu menu, MenuButton menuButton)
    {
        m_frameBombButton.setButton(menuButton.m_button.gameObject);
    }

    private void onGuiElementUp(GuiElement element)
    {
        if (element.m_buttonComponent.m_type == ButtonType.SKIP_LEVEL)
        {
            AdController.Instance.PlayRewardVideo();
        }
    }
}
