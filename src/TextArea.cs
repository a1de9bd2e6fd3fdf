using UnityEngine;

/// <summary>
/// A GUI text: m_text is what it shows unless setText was given another.
/// </summary>
public class TextArea : MonoBehaviour
{
    public string m_text;

    void Awake()
    {
        GetComponent<TextMesh>().text = m_text;
    }

    public void setText(string text)
    {
        m_text = text;
        GetComponent<TextMesh>().text = text;
    }

    public void setColor(Color color)
    {
        GetComponent<Renderer>().material.color = color;
    }
}
