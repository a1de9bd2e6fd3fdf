/*
 * Runs a small fade state machine. setState either starts a fade or jumps straight to full or zero
 * alpha. Update then moves the alpha a step each frame until it reaches the end. When a fade-out
 * finishes, notifyReachedInvisible is called once.
 */
using UnityEngine;

/// <summary>
/// Fades the element's renderer, and with the flag its children's, between invisible and visible at
/// m_speed alpha per second of real time. It starts in the state that the renderer's alpha shows.
/// </summary>
public class AlphaController : MonoBehaviour
{
    public enum State
    {
        INVISIBLE,
        VISIBLE,
        TO_VISIBLE,
        TO_INVISIBLE
    }

    public float m_speed = 2.0f;
    public System.Action notifyReachedInvisible;

    private State m_state;
    private bool m_isChildren = true;

    void Awake()
    {
        m_state = GetComponent<Renderer>().material.color.a > 0.0f ? State.VISIBLE : State.INVISIBLE;
    }

    void Update()
    {
        float alpha = GetComponent<Renderer>().material.color.a;
        // Unscaled time keeps fades running while Time.timeScale is 0. At the default speed of 2
        // and 1/60 s frames, each step is about 0.033, so a full fade takes 0.5 s.
        float step = m_speed * Time.unscaledDeltaTime;

        if (m_state == State.TO_VISIBLE)
        {
            alpha = System.Math.Min(1.0f, alpha + step);
            setAlpha(alpha);
            if (alpha >= 1.0f)
            {
                m_state = State.VISIBLE;
            }
        }
        else if (m_state == State.TO_INVISIBLE)
        {
            alpha = System.Math.Max(0.0f, alpha - step);
            setAlpha(alpha);
            if (alpha <= 0.0f)
            {
                m_state = State.INVISIBLE;
                if (notifyReachedInvisible != null)
                {
                    notifyReachedInvisible();
                }
            }
        }
    }

    public void setState(State state, bool isChildren)
    {
        m_state = state;
        m_isChildren = isChildren;

        if (state == State.VISIBLE)
        {
            setAlpha(1.0f);
        }
        else if (state == State.INVISIBLE)
        {
            setAlpha(0.0f);
        }
    }

    public State getState()
    {
        return m_state;
    }

    private void setAlpha(float alpha)
    {
        // With the flag, every renderer below gets the alpha, inactive ones included; without it,
        // only this object's own renderer does.
        Renderer[] renderers = m_isChildren ? GetComponentsInChildren<Renderer>(true) : new Renderer[] { GetComponent<Renderer>() };
        foreach (Renderer renderer in renderers)
        {
            renderer.material.color.a = alpha;
        }
    }
}
