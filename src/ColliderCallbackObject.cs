using UnityEngine;

/// <summary>
/// An object the player clicks through its collider; ButtonImageObject derives from it. Nothing in
/// the game hands it a callback, so it holds none.
/// </summary>
public class ColliderCallbackObject : MonoBehaviour
{
}
