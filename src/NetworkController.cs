using UnityEngine;

/// <summary>
/// Network play is not part of the game; GuiGlobals only keeps an empty reference to it.
/// </summary>
public class NetworkController : MonoBehaviour
{
}
