using UnityEngine;

/// <summary>
/// A message with OK and Close buttons; either closes it. Closing, by whatever path, runs the
/// close callback once.
/// </summary>
public class ContainerSimpleMessage : BaseWindow
{
	protected UILabel _message;
	protected VoidCallback _closeCallback;

	public override void _OnAwake()
	{
		base._OnAwake();
		_message = transform.Find("Message").GetComponent<UILabel>();
		_okButton.transform.Find("Label").GetComponent<UILabel>().text = "OK";
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Close";
	}

	public void SetMessage(string s)
	{
		_message.text = s;
	}

	public void SetCloseCallback(VoidCallback onClose)
	{
		_closeCallback = onClose;
	}

	/// <summary>
	/// The callback is taken before hiding and run after, so a callback that shows this message
	/// again keeps its new callback.
	/// </summary>
	public override void _OnClose()
	{
		VoidCallback callback = _closeCallback;
		_closeCallback = null;
		base._OnClose();
		if (callback != null)
		{
			callback();
		}
	}
}
