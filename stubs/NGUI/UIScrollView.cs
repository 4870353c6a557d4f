// Stand-in for NGUI's UIScrollView: nothing scrolls; ResetPosition puts the content back at the start.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition() { }
}
