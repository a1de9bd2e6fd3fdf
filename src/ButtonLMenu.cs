/*
 * Lays out a vertical stack of child BL_Button objects as a menu and animates the buttons as they
 * are selected, hidden and shown again. init must run before the initButton calls, which find each
 * button by type, wrap it in a MenuButton and stack the visible ones a fixed offset apart, centred
 * on the menu. m_buttons holds every wrapped button, and m_activeButtons holds the ones in the
 * menu in stacking order, topmost last. Selecting a button spreads the others away from it. Hiding
 * slides a button off to the right, and Update drops it when the slide ends and closes the gap;
 * showButton puts it back on top.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonLMenu : MonoBehaviour
{      
	public string m_name;
	/// <summary>
	/// Vertical distance between neighbouring buttons in the stack; half of it is the step used
	/// when the stack closes or opens a gap.
	/// </summary>
	public float m_buttonOffset;
    public ButtonMenuType m_type;
    [HideInInspector]
    public List<MenuButton> m_buttons = new List<MenuButton>();
    [HideInInspector]
    public List<MenuButton> m_activeButtons = new List<MenuButton>();
    [HideInInspector]
    public GuiElement m_guiElement;
    [HideInInspector]
    public bool m_enabled;
    /// <summary>
    /// Selected button, unchecked when another one is selected; m_currentIndex records its index in
    /// m_activeButtons.
    /// </summary>
    private MenuButton m_currentButton;
    private int m_currentIndex;
    /// <summary>
    /// Extra vertical gap, set to 0.25 in init, that opens between the selected button and its
    /// neighbours.
    /// </summary>
    private float m_moveButton;
    private bool m_isRemoveToHideButton;
    private GuiListener m_guiListener;
    /// <summary>
    /// Running offset for initButton: each visible button is moved up by it, and it then grows by
    /// m_buttonOffset, so visible buttons stack in call order.
    /// </summary>
    private Vector3 m_initMoveButton;
    private float m_initReposButton;

    public float m_showButtonSpeed = 18.0f;    
    public float m_showButtonLimit = 0.5f;

    public float m_hideButtonSpeed = 14.0f;    
    public float m_hideButtonLimit = 0.5f;
        
    //-----------------------------------------
    void Update()
    {
        float dt = 0.0f;
        // Dividing deltaTime by timeScale gives unscaled frame time, so buttons animate at normal
        // speed in slow motion; when timeScale is near zero the division is skipped and the
        // buttons are updated with a zero step.
        if (Time.timeScale > 0.000001f)
        {
            dt = Time.deltaTime / Time.timeScale;
        }

        for(int i = 0; i < m_activeButtons.Count; i++)
        {
            MenuButton menuButton = m_activeButtons[i];
            menuButton.update(dt);
            // A button that has finished sliding out is dropped unless a current button is held
            // down.
            if(menuButton.m_state == MenuButton.State.HIDE && (m_currentButton == null || m_currentButton.m_button.getState() != BL_Button.State.DOWN))
            {
                menuButton.hide();
                // Called before Remove, while the hidden button is still at index i; that button
                // is skipped as HIDE, buttons below it move up by half an offset and buttons above
                // it move down by half an offset.
                calculatePositionButtons(i);
                m_activeButtons.Remove(menuButton);
            }
        }
    }

    //-----------------------------------------
    public void init(int countButton)
    {
        m_enabled = true;
        m_moveButton = 0.25f;
        m_guiListener = GuiListener.getInstance();
        m_initMoveButton = Vector3.zero;
        // Equals m_buttonOffset * (countButton - 1) / 2, the middle of a stack at heights 0,
        // offset, 2*offset and so on. With offset 2 and 3 buttons it is 2, which turns heights 0,
        // 2, 4 into -2, 0, 2. countButton has to match the number of buttons initButton shows for
        // the stack to be centred.
        m_initReposButton = m_buttonOffset * (countButton * 0.5f) - m_buttonOffset * 0.5f;
        m_guiElement = GetComponent<GuiElement>();
    }

    //-----------------------------------------
    public void initButton(ButtonType type, bool hide)
    {
        MenuButton menuButton = null;
        GameObject goButton = null;
        BL_Button button = null;
        
        for(int i = 0; i < transform.childCount; i++)
        {
            goButton = transform.GetChild(i).gameObject;
            button = goButton.GetComponent<BL_Button>(); 
            // If no child matches, button ends up null and nothing is added.
            if(button && button.m_type == type)
            {
                break;
            }
            button = null;
        }

        if(button)
        {
            button.m_enabledPressEvent = false;
            menuButton = new MenuButton(button);
            m_buttons.Add(menuButton);
            Vector3 posCorrectMenu = Vector3.zero;
            posCorrectMenu.y = m_initReposButton;
            // A hidden button goes only into m_buttons; it joins m_activeButtons later through
            // showButton.
            if(hide)
            {                
                menuButton.hide();
            }
            else
            {
                // Stacks upward in call order: the first visible button keeps its height, the next
                // moves up one offset, and so on.
                button.gameObject.transform.localPosition += m_initMoveButton;
                menuButton.m_srcPosition = button.gameObject.transform.localPosition;
                m_initMoveButton.y += m_buttonOffset;                
                menuButton.show();
                m_activeButtons.Add(menuButton);

                // Shifts the button down by m_initReposButton to centre the stack on the menu
                // origin, then records the result as its rest position.
                menuButton.m_button.transform.localPosition -= posCorrectMenu;   
                menuButton.m_srcPosition = menuButton.m_button.transform.localPosition;
                menuButton.show();
                menuButton.m_state = MenuButton.State.ACTIVE;
            }
        }
    }

    //-----------------------------------------
    public void onButtonDown(ButtonType type)
    {
        if(containsButton(type))
        {
            setCurrentButton(type, true);
        }
    }

    //-----------------------------------------
    public void onButtonUp(ButtonType type)
    {
    }

    //-----------------------------------------
    public void setCurrentButton(ButtonType type, bool isEnableRemove = true)
    {
        // Counts every entry of m_activeButtons, hiding ones included, so the index lines up with
        // the loop in removeButton.
        int index = 0;
        foreach(MenuButton menuButton in m_activeButtons)
        {
            // Buttons that are hidden or sliding out can't be selected; if no active button has
            // the type, nothing changes and the listener isn't told.
            if(menuButton.m_state != MenuButton.State.HIDE && 
               menuButton.m_state != MenuButton.State.REMOVE_HIDE && 
               menuButton.m_button.m_type == type)
            {
                if(m_currentButton == null)
                {                    
                    m_currentButton = menuButton;
                    m_currentButton.m_button.setCheckable(true);
                    m_currentIndex = index;
                    if(isEnableRemove)
                    {
                        // Spreads the other buttons away from the newly selected one; showButton
                        // passes false to skip this.
                        removeButton(index);
                    }
                }
                else if(m_currentButton.m_button.m_type != type)
                {
                    m_currentButton.m_button.setCheckable(false);
                    m_currentButton = menuButton;
                    m_currentButton.m_button.setCheckable(true);
                    m_currentIndex = index;
                    if(isEnableRemove)
                    {
                        removeButton(index);                                            
                    }
                }

                // Reached for every match, including a repeat of the current type, so the listener
                // can hear about the same button again.
                m_guiListener.onLMenuCurrentButton(this, m_currentButton);

                break;
            }
            index++;
        }
    }

    //-----------------------------------------
    public bool containsButton(ButtonType type)
    {
        foreach(MenuButton menuButton in m_activeButtons)
        {
            if(menuButton.m_button.m_type == type)
            {
                return true;
            }            
        }
        return false;
    }

    //-----------------------------------------
    public MenuButton getButton(ButtonType type)
    {
        foreach(MenuButton menuButton in m_activeButtons)
        {
            if(menuButton.m_button.m_type == type)
            {
                return menuButton;
            }            
        }

        return null;
    }

    //-----------------------------------------
    public void removeButton(int index)
    {
        // Builds each visible button's target from its rest position: buttons below index go down
        // by m_moveButton, buttons above go up by it, and the one at index stays put. With
        // m_moveButton 0.25 and index 1, button 0 targets src.y - 0.25 and button 2 targets src.y
        // + 0.25. Because targets start from m_srcPosition, selecting another index moves the gap
        // instead of adding a second one.
        for(int i = 0; i < m_activeButtons.Count; i++)
        {
            MenuButton menuButton = m_activeButtons[i];
            if(menuButton.getState() != MenuButton.State.HIDE && menuButton.getState() != MenuButton.State.REMOVE_HIDE)
            {
                Vector3 removePosition = menuButton.m_srcPosition;
                if(i != index)
                {                  
                    if(i < index)                    
                    {                           
                        removePosition.y -= m_moveButton;
                    }
                    else
                    {
                        removePosition.y += m_moveButton;
                    }
                }

                menuButton.enableRemove(removePosition, 1, 14.0f, 0.25f);
            }            
        }
    }

    //-----------------------------------------
    public void hideButton(ButtonType type)
    {
        int index = 0;
        foreach(MenuButton menuButton in m_activeButtons)
        {
            if(menuButton.m_state != MenuButton.State.HIDE && 
               menuButton.m_state != MenuButton.State.REMOVE_HIDE && 
               menuButton.m_button.m_type == type)
            {

                menuButton.m_button.setCheckable(false);                
                Vector3 removePosition = menuButton.m_srcPosition;
                // x = 20 sends the button off to the right, while showButton brings buttons back
                // in from x = 5.
                removePosition.x = 20.0f;
                menuButton.enableRemoveToHide(removePosition, 0, m_hideButtonSpeed, 8.0f);
                if(m_currentButton == menuButton)
                {
                    // Passes the last index as buttonCount. A hidden button that was not topmost
                    // hands the selection upward first, and the topmost one hands it downward.
                    setNextCurrentButton(index, m_activeButtons.Count - 1);
                }

                break;
            }

            index++;            
        }
    }
        
    //-----------------------------------------
    public void calculatePositionButtons(int indexHide)
    {
        // Keeps the stack centred after one button leaves. Both the rest position and the target
        // move by half an offset, with the target starting from where the button is now. With
        // offset 2, buttons below indexHide rise by 1 and buttons above it fall by 1, which
        // shrinks the span by one offset.
        int i = 0;
        foreach(MenuButton menuButton in m_activeButtons)
        {
            if(menuButton.m_state != MenuButton.State.HIDE && menuButton.m_state != MenuButton.State.REMOVE_HIDE)
            {
                Vector3 removePosition = menuButton.m_button.transform.localPosition;
                if(i < indexHide)
                {
                    menuButton.m_srcPosition.y += m_buttonOffset * 0.5f;
                    removePosition = menuButton.m_srcPosition;
                    removePosition.y = menuButton.m_button.transform.localPosition.y + m_buttonOffset * 0.5f;
                }
                else
                {
                    menuButton.m_srcPosition.y -= m_buttonOffset * 0.5f;
                    removePosition = menuButton.m_srcPosition;
                    removePosition.y = menuButton.m_button.transform.localPosition.y - m_buttonOffset * 0.5f;
                }

                float speed = 8.0f;
                if(m_currentButton != null && m_currentButton.m_button == menuButton.m_button)
                {
                    // The selected button moves slightly faster than the rest.
                    speed = 9.0f;
                }

                menuButton.enableRemove(removePosition, 1, speed, 0.25f);
            }
            i++;
        }
    }

    //-----------------------------------------
    public void calculatePositionDownButtons()
    {        
        // Shifts the stack down half an offset to make room for a button added on top. Buttons
        // that are sliding out or out of the menu are left to Update.
        foreach(MenuButton menuButton in m_activeButtons)
        {            
            if(menuButton.m_state == MenuButton.State.HIDE || menuButton.m_state == MenuButton.State.REMOVE_HIDE)
            {
                continue;
            }
            // The rest position and the target both drop by half an offset. showButton places the
            // new button half an offset above the old top, so neighbours end up one offset apart.
            menuButton.m_srcPosition.y -= m_buttonOffset * 0.5f;
            Vector3 removePosition = menuButton.m_button.transform.localPosition;
            removePosition.y = removePosition.y - m_buttonOffset * 0.5f;
            menuButton.enableRemove(removePosition, 1, 14.0f, 0.25f);
        }
    }

    //-----------------------------------------
    public void setNextCurrentButton(int lastIndex, int buttonCount)
    {
        // buttonCount is the last index of m_activeButtons as hideButton passes it; zero means
        // only one button is listed, and the selection is left unchanged.
        if(buttonCount > 0)
        {
            // Below the top, higher indices are searched first and lower ones only if none of them
            // qualifies; at the top, only downward.
            if(lastIndex < buttonCount)
            {
                //prcura b atual para cima
                if(!setCurrentButtonUp(lastIndex, buttonCount))
                {
                    //procura b atual para baixo
                    setCurrentButtonDown(lastIndex, buttonCount);                        
                }
            }
            else
            {
                //procura b atual para baixo
                setCurrentButtonDown(lastIndex, buttonCount);                        
            }
        }
    }

    //-----------------------------------------
    public bool setCurrentButtonUp(int lastIndex, int buttonCount)
    {
        MenuButton menuButton = null;
        if(lastIndex < buttonCount)
        {
            //procura b atual para cima
            for(int i = lastIndex; i < m_activeButtons.Count; i++)
            {
                menuButton = m_activeButtons[i];
                if(menuButton.m_state != MenuButton.State.HIDE && menuButton.m_state != MenuButton.State.REMOVE_HIDE)
                {
                    // The default isEnableRemove also spreads the stack around the new selection.
                    setCurrentButton(menuButton.m_button.m_type);
                    m_currentButton.m_button.setCheckable(true);                            
                    return true;                                                                        
                }
            }            
        }
        return false;
    }

    //-----------------------------------------
    public bool setCurrentButtonDown(int lastIndex, int buttonCount)
    {
        MenuButton menuButton = null;
        //procura b atual para baixo
        for(int i = lastIndex; i >= 0; i--)
        {
            menuButton = m_activeButtons[i];
            if(menuButton.m_state != MenuButton.State.HIDE && menuButton.m_state != MenuButton.State.REMOVE_HIDE)
            {
                setCurrentButton(menuButton.m_button.m_type);
                m_currentButton.m_button.setCheckable(true);                        
                return true;                
            }
        }
        return false;
    }

    //-----------------------------------------
    public bool isRemoveComplete()
    {
        // True once no button is in REMOVE or REMOVE_HIDE; buttons already in HIDE are ignored,
        // and an empty menu counts as complete.
        foreach(MenuButton menuButton in m_activeButtons)
        {
            if(menuButton.m_state != MenuButton.State.HIDE)
            {
                if(menuButton.m_state == MenuButton.State.REMOVE || menuButton.m_state == MenuButton.State.REMOVE_HIDE)
                {
                    return false;
                }
            }
        }
        return true;
    }

    //-----------------------------------------
    public void showButton(ButtonType type)
    {
        // Searches m_buttons, not m_activeButtons, for a HIDE button of the type and shows only
        // the first match; if none is hidden, nothing happens.
        foreach(MenuButton menuButton in m_buttons)
        {
            if(menuButton.m_state == MenuButton.State.HIDE)
            {
                if(menuButton.m_button.m_type == type)
                {
                    // First button in an empty menu: rest height 0, placed at x = 5 and animated
                    // to its rest position. Clearing the current button lets the setCurrentButton
                    // call select it without spreading.
                    if(m_activeButtons.Count == 0)
                    {
                        menuButton.m_srcPosition.y = 0.0f;
                        Vector3 showPosition = menuButton.m_button.transform.localPosition;
						showPosition.y = menuButton.m_srcPosition.y;
                        showPosition.x = 5.0f;
                        menuButton.m_button.transform.localPosition = showPosition;                                                           
                        menuButton.enableRemove(menuButton.m_srcPosition, 0, m_showButtonSpeed, 0.25f);
                        m_activeButtons.Add(menuButton);
                        m_currentButton = null;
                        setCurrentButton(menuButton.m_button.m_type, false);
                        menuButton.show();                        
                    }
                    else
                    {
                        // Otherwise the new button goes on top, with a rest height half an offset
                        // above the old top's. With offset 2 and the old top at y 2, the new rest
                        // height is 3 and calculatePositionDownButtons drops the others so the old
                        // top rests at 1. The target is m_moveButton higher still, matching the
                        // gap removeButton leaves above a selected button.
                        MenuButton lastActiveButton = m_activeButtons[m_activeButtons.Count - 1];
                        menuButton.m_srcPosition = lastActiveButton.m_srcPosition;
                        menuButton.m_srcPosition.y += m_buttonOffset * 0.5f;
                        Vector3 showPosition = menuButton.m_srcPosition;
                        showPosition.y += m_moveButton;                        
                        menuButton.enableRemove(showPosition, 0, m_showButtonSpeed, 0.25f);
                        showPosition = menuButton.m_button.transform.localPosition;
                        showPosition.y = menuButton.m_srcPosition.y;
                        showPosition.x = 5.0f;
                        menuButton.m_button.transform.localPosition = showPosition;
                        // Must run before Add, or the new button would be shifted down along with
                        // the others.
                        calculatePositionDownButtons();
                        m_activeButtons.Add(menuButton);
                        menuButton.show();                        
                    }

                    break;
                }
            }
        }
    }

    //-----------------------------------------
    public Vector3 getOverPosition(bool isGlobal)
    {
        // Point above the topmost button, in world or local space. The rise is (m_buttonOffset +
        // m_moveButton) times 0.9 of the GUI pivot's x scale: with offset 2, move 0.25 and scale 1
        // it is 2.025. With no buttons it is the menu's own position, or the origin in local
        // space, moved 2.5 to the left.
        Vector3 pos = Vector3.zero;
        if(m_activeButtons.Count > 0)
        {
            MenuButton menuButton = m_activeButtons[m_activeButtons.Count - 1];
            Vector3 posUpButton = Vector3.zero;
            if(isGlobal)
            {
                posUpButton = menuButton.m_button.transform.position;
            }
            else
            {
                posUpButton = menuButton.m_button.transform.localPosition;
            }
            float scale = GuiManager.getInstance().m_guiCorePivot.transform.localScale.x * 0.9f;
            posUpButton.y += m_buttonOffset * scale;
            posUpButton.y += m_moveButton * scale;
            pos = posUpButton;
        }
        else
        {
            if(isGlobal)
            {
                pos = transform.position;
            }
            else
            {
                pos = Vector3.zero;
            }
            pos.x -= 2.5f;
        }
        return pos;
    }
}
