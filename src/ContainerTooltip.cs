using UnityEngine;

/// <summary>
/// The menus' tooltip box. It is never on GuiGlobals' window stack, so CloseAllWindows hides it
/// through ForceHide.
/// </summary>
public class ContainerTooltip : MonoBehaviour
{
	public void ForceHide()
	{
		gameObject.SetActive(false);
	}
}
