/*
 * Hands out one shared instance. Its setRenderQueue writes the group's number as the render queue
 * of one object's renderer material or, with isChildren, of every renderer under it, inactive ones
 * included.
 */
using UnityEngine;

/// <summary>
/// Sets the draw order of objects by group.
/// </summary>
public class RenderQueueGroups
{
    public enum QueueGroup
    {
        GAME = 3000
    }

    static RenderQueueGroups m_Instance = new RenderQueueGroups();

    public static RenderQueueGroups getInstance()
    {
        return m_Instance;
    }

    public void setRenderQueue(GameObject go, QueueGroup group, bool isChildren)
    {
        Renderer[] renderers = isChildren ? go.transform.GetComponentsInChildren<Renderer>(true) : new Renderer[] { go.GetComponent<Renderer>() };
        foreach (Renderer renderer in renderers)
        {
            renderer.material.renderQueue = (int)group;
        }
    }
}
