using UnityEngine;

/// <summary>
/// The scene's GUI root, one per scene. It starts the scene, finds the GUI elements under it by
/// name, turns clicks into button presses and moves the elements.
/// </summary>
public class GuiManager : MonoBehaviour
{
    // Only buttons on this layer can be pressed.
    private const int LAYER_GUI_ENABLE = 8;

    public GameObject m_guiCorePivot;

    public System.Action<GuiElement> notifyGuiElementDown;
    public System.Action<GuiElement> notifyGuiElementUp;

    private GuiElement m_pressedElement;
    private Vector3 m_pointerPosition;
    private bool m_isShutdown;

    static GuiManager m_Instance;

    public static GuiManager getInstance()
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

    void Start()
    {
        LevelSystem.getInstance().init();
        SaveSystem.getInstance().restoreConfig();

        if (MainMenuInputListener.getInstance())
        {
            MainMenuInputListener.getInstance().init();
        }
        else if (GuiListener.getInstance())
        {
            GuiListener.getInstance().init();
        }

        SoundManager.getInstance().init();
    }

    public GuiElement getElement(string name)
    {
        return GuiElement.findElement(transform, name);
    }

    /// <summary>
    /// Advances the elements' move animations on real time.
    /// </summary>
    public void update()
    {
        foreach (MoveController controller in GetComponentsInChildren<MoveController>(true))
        {
            controller.update(Time.unscaledDeltaTime);
        }
    }

    /// <summary>
    /// A pressed button shows DOWN only while the pointer is over it.
    /// </summary>
    public void updateFocus()
    {
        if (m_pressedElement)
        {
            bool isOver = getButtonAt(m_pointerPosition) == m_pressedElement;
            m_pressedElement.m_buttonComponent.setState(isOver ? BL_Button.State.DOWN : BL_Button.State.NORMAL);
        }
    }

    /// <summary>
    /// A press on a pressable button sets it DOWN; the release over the same button is its click.
    /// Buttons of a ButtonLMenu report to the menu instead of the listener.
    /// </summary>
    public void injectClick(Vector3 position, bool down, bool up)
    {
        if (m_isShutdown)
        {
            return;
        }

        m_pointerPosition = position;
        if (down)
        {
            m_pressedElement = getButtonAt(position);
            if (m_pressedElement)
            {
                BL_Button button = m_pressedElement.m_buttonComponent;
                button.setState(BL_Button.State.DOWN);
                if (button.m_enabledPressEvent)
                {
                    if (notifyGuiElementDown != null) notifyGuiElementDown(m_pressedElement);
                }
                else
                {
                    button.transform.parent.GetComponent<ButtonLMenu>().onButtonDown(button.m_type);
                }
            }
        }

        if (up && m_pressedElement)
        {
            GuiElement element = m_pressedElement;
            BL_Button button = element.m_buttonComponent;
            m_pressedElement = null;
            if (getButtonAt(position) == element)
            {
                if (button.m_enabledPressEvent)
                {
                    if (notifyGuiElementUp != null) notifyGuiElementUp(element);
                }
                else
                {
                    button.transform.parent.GetComponent<ButtonLMenu>().onButtonUp(button.m_type);
                }
            }
            button.ResetState();
        }
    }

    /// <summary>
    /// Called as the scene is left: its GUI takes no more clicks.
    /// </summary>
    public void shutdown()
    {
        m_isShutdown = true;
        m_pressedElement = null;
    }

    private GuiElement getButtonAt(Vector3 position)
    {
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenToWorldPoint(position), Vector3.forward, out hit, 1000.0f, 1 << LAYER_GUI_ENABLE))
        {
            GuiElement element = hit.collider.GetComponent<GuiElement>();
            if (element && element.m_buttonComponent)
            {
                return element;
            }
        }
        return null;
    }
}
