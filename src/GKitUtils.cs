/*
 * Base64 helpers round-trip text through UTF-8 bytes. A shared instance offers a method that
 * switches every renderer under an object on or off, inactive ones included.
 */
using System.Text;
using UnityEngine;

public class GKitUtils
{
    static GKitUtils m_Instance = new GKitUtils();

    public static GKitUtils getInstance()
    {
        return m_Instance;
    }

    public static string ToBase64String(string text)
    {
        return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string FromBase64String(string text)
    {
        // Throws a FormatException when the input is not valid base64.
        return Encoding.UTF8.GetString(System.Convert.FromBase64String(text));
    }

    /// <summary>
    /// Turns every renderer under the object on or off.
    /// </summary>
    public void setChildRenderer(GameObject go, bool enabled)
    {
        foreach (Renderer renderer in go.transform.GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = enabled;
        }
    }
}
