/*
 * Moves the object's local position toward a target at m_speed units a second. Awake takes the
 * scene position as home. start aims at home plus m_moveOffset and startReturn aims back at home.
 * Each either places the object at once or leaves update(dt) to close the gap until isComplete
 * turns true, and isReturn reports which of the two was asked for last.
 */
using UnityEngine;

/// <summary>
/// Moves a GUI element between its place in the scene and its moved-out place, m_moveOffset away.
/// GuiManager.update advances the move.
/// </summary>
public class MoveController : MonoBehaviour
{
    public Vector3 m_moveOffset;
    // Units per second.
    public float m_speed = 20.0f;

    private Vector3 m_srcPosition;
    private Vector3 m_targetPosition;
    private bool m_isReturn;

    void Awake()
    {
        m_srcPosition = transform.localPosition;
        m_targetPosition = m_srcPosition;
    }

    public void start(bool isImmediately)
    {
        m_isReturn = false;
        moveTo(m_srcPosition + m_moveOffset, isImmediately);
    }

    public void startReturn(bool isImmediately)
    {
        m_isReturn = true;
        moveTo(m_srcPosition, isImmediately);
    }

    public bool isComplete()
    {
        return (m_targetPosition - transform.localPosition).magnitude == 0.0f;
    }

    public bool isReturn()
    {
        return m_isReturn;
    }

    public void update(float dt)
    {
        Vector3 offset = m_targetPosition - transform.localPosition;
        float distance = offset.magnitude;
        // Snaps once this frame's step reaches the target, so nothing overshoots and isComplete
        // can test for exactly zero: at speed 20 and dt 0.05 the step is 1, so a distance of 0.8
        // snaps.
        if (distance <= m_speed * dt)
        {
            transform.localPosition = m_targetPosition;
        }
        else
        {
            transform.localPosition += offset * (m_speed * dt / distance);
        }
    }

    private void moveTo(Vector3 target, bool isImmediately)
    {
        m_targetPosition = target;
        if (isImmediately)
        {
            transform.localPosition = target;
        }
    }
}
