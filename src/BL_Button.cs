using UnityEngine;

/// <summary>
/// A GUI button: its kind, whether it is held down, shown as selected, and a slider's value.
/// </summary>
public class BL_Button : MonoBehaviour
{
    public enum State
    {
        NORMAL,
        DOWN
    }

    public ButtonType m_type;
    // Off for the buttons of a ButtonLMenu, which takes their presses itself.
    public bool m_enabledPressEvent = true;

    [HideInInspector]
    public bool m_isChecked;
    [HideInInspector]
    public float m_sliderValue;

    private State m_state;

    public State getState()
    {
        return m_state;
    }

    public void setState(State state)
    {
        m_state = state;
    }

    public void ResetState()
    {
        m_state = State.NORMAL;
    }

    public void setCheckable(bool isChecked)
    {
        m_isChecked = isChecked;
    }

    public void setSliderValue(float value)
    {
        m_sliderValue = value;
    }
}
