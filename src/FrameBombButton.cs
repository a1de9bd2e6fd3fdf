/*
 * Fades a frame in around a chosen object and makes the frame follow that object. The first
 * setButton call fades in at the object. Later calls fade out first, and once the frame is fully
 * invisible, FixedUpdate switches to the pending object and fades in again. Each frame, Update
 * adds m_relPosition and m_defLocalScale to the followed object's local position and scale.
 */
using System.Xml.Serialization;
using UnityEngine;

public class FrameBombButton : MonoBehaviour
{
	public Vector3 m_relPosition;
	public Vector3 m_defLocalScale;

	private AlphaController m_alphaController;
	private State m_state;
	private GameObject m_parent;
	private GameObject m_nextParent;

    public enum State 
    {
        TO_SHOW,
        TO_HIDE,
        SHOWED,
        HIDDEN
    }

    
	void Awake () 
	{
		m_alphaController = GetComponent<AlphaController>();
		m_alphaController.setState(AlphaController.State.INVISIBLE, true);
		m_state = State.HIDDEN;
		// Points at itself until setButton runs; Update follows only a button.
		m_parent = gameObject;
	}

	void Start () 
	{
		RenderQueueGroups.getInstance().setRenderQueue(gameObject, RenderQueueGroups.QueueGroup.GAME, false);
	}

	void Update () 
	{
		if (m_parent == gameObject) return;
		transform.localPosition = m_parent.transform.localPosition + m_relPosition;
		transform.localScale = m_parent.transform.localScale + m_defLocalScale;
	}

	void FixedUpdate()
	{
		switch (m_state)
		{
		case State.TO_SHOW:
			if (m_alphaController.getState() == AlphaController.State.VISIBLE)
			{
				m_state = State.SHOWED;
			}
			break;
		case State.TO_HIDE:
			if (m_alphaController.getState() == AlphaController.State.INVISIBLE)
			{
				// A setButton call made during the fade-out only replaces m_nextParent, so the
				// last object given wins.
				m_parent = m_nextParent;
				m_state = State.TO_SHOW;
				m_alphaController.setState(AlphaController.State.TO_VISIBLE, true);
			}
			break;
		}
	}

	public void setButton(GameObject go)
	{
		if (m_state == State.HIDDEN)
		{
			m_parent = go;
			transform.localPosition = m_parent.transform.localPosition + m_relPosition;
			m_state = State.TO_SHOW;
			m_alphaController.setState(AlphaController.State.TO_VISIBLE, true);
		}
		else
		{
			m_nextParent = go;
			m_state = State.TO_HIDE;
			m_alphaController.setState(AlphaController.State.TO_INVISIBLE, true);
		}
	}

}
