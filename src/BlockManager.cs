using UnityEngine;

/// <summary>
/// The level's block manager; this part of the game only names its type.
/// </summary>
public class BlockManager : MonoBehaviour
{
}
