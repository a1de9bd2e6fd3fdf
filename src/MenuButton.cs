using UnityEngine;

/// <summary>
/// A button of a ButtonLMenu and its slide: REMOVE slides it to a place in the stack, REMOVE_HIDE
/// slides it out of the menu, HIDE is out of the menu.
/// </summary>
public class MenuButton
{
    public enum State
    {
        ACTIVE,
        REMOVE,
        REMOVE_HIDE,
        HIDE
    }

    public BL_Button m_button;
    public State m_state;
    public Vector3 m_srcPosition;

    private Vector3 m_targetPosition;
    // 0 slides at a steady speed, 1 slows down as it nears the target.
    private int m_moveType;
    private float m_speed;
    private float m_limit;

    public MenuButton(BL_Button button)
    {
        m_button = button;
        m_srcPosition = button.transform.localPosition;
        m_state = State.ACTIVE;
    }

    public State getState()
    {
        return m_state;
    }

    public void show()
    {
        m_button.gameObject.SetActive(true);
    }

    public void hide()
    {
        m_button.gameObject.SetActive(false);
        m_state = State.HIDE;
    }

    public void enableRemove(Vector3 target, int moveType, float speed, float limit)
    {
        startMove(target, moveType, speed, limit);
        m_state = State.REMOVE;
    }

    public void enableRemoveToHide(Vector3 target, int moveType, float speed, float limit)
    {
        startMove(target, moveType, speed, limit);
        m_state = State.REMOVE_HIDE;
    }

    /// <summary>
    /// Once within the limit of its target the button stands there: ACTIVE after REMOVE, HIDE after
    /// REMOVE_HIDE.
    /// </summary>
    public void update(float dt)
    {
        if (m_state != State.REMOVE && m_state != State.REMOVE_HIDE)
        {
            return;
        }

        Vector3 position = m_button.transform.localPosition;
        Vector3 offset = m_targetPosition - position;
        float distance = offset.magnitude;
        if (distance <= m_limit)
        {
            m_button.transform.localPosition = m_targetPosition;
            m_state = m_state == State.REMOVE ? State.ACTIVE : State.HIDE;
            return;
        }

        float step = m_moveType == 0 ? m_speed * dt : distance * m_speed * dt;
        m_button.transform.localPosition = position + offset * System.Math.Min(1.0f, step / distance);
    }

    private void startMove(Vector3 target, int moveType, float speed, float limit)
    {
        m_targetPosition = target;
        m_moveType = moveType;
        m_speed = speed;
        m_limit = limit;
    }
}
