using UnityEngine;

/// <summary>
/// A hint laid over the screen while play goes on. It has no OK button; its Close button shows only
/// when asked for, otherwise the game hides the hint itself.
/// </summary>
public class ContainerMessageOverlay : ContainerSimpleMessage
{
	public override void _OnAwake()
	{
		base._OnAwake();
		_okButton.gameObject.SetActive(false);
	}

	public void SetMessage(string s, bool showBack)
	{
		SetMessage(s);
		_backButton.gameObject.SetActive(showBack);
	}
}
