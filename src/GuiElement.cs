using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A named piece of the GUI: a button, a text or a picture, with what moves or fades it.
/// </summary>
public class GuiElement : MonoBehaviour
{
    public enum ElementType
    {
        STATIC,
        BUTTON
    }

    [HideInInspector]
    public ElementType m_type;
    [HideInInspector]
    public BL_Button m_buttonComponent;
    [HideInInspector]
    public TextArea m_textAreaComponent;
    [HideInInspector]
    public MoveController m_moveController;
    [HideInInspector]
    public List<GuiElement> m_children = new List<GuiElement>();

    void Awake()
    {
        m_buttonComponent = GetComponent<BL_Button>();
        m_textAreaComponent = GetComponent<TextArea>();
        m_moveController = GetComponent<MoveController>();
        m_type = m_buttonComponent ? ElementType.BUTTON : ElementType.STATIC;

        for (int i = 0; i < transform.childCount; i++)
        {
            GuiElement child = transform.GetChild(i).GetComponent<GuiElement>();
            if (child)
            {
                m_children.Add(child);
            }
        }
    }

    public GuiElement getChild(string name)
    {
        return findElement(transform, name);
    }

    /// <summary>
    /// Shows or hides the element with everything under it.
    /// </summary>
    public void activate(bool isActive, bool isChildren, bool isColliders)
    {
        gameObject.SetActive(isActive);
    }

    /// <summary>
    /// The element of that name under root, hidden ones included, or null.
    /// </summary>
    public static GuiElement findElement(Transform root, string name)
    {
        foreach (GuiElement element in root.GetComponentsInChildren<GuiElement>(true))
        {
            if (element.name == name)
            {
                return element;
            }
        }
        return null;
    }
}
