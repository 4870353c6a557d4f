// Stand-in for NGUI's UICamera: the touch that sent the current event (-1 left mouse, -2 right).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static int currentTouchID = -1;
}
