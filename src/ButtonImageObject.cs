/*
 * Adds no members, so it behaves exactly like ColliderCallbackObject under its own component type.
 */
using UnityEngine;

public class ButtonImageObject : ColliderCallbackObject 
{
}
