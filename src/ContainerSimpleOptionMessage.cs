using UnityEngine;

/// <summary>
/// A question with an OK and a No button. OK runs the ok callback and No (back) runs the no
/// callback; both close the message first, so a callback may show it again. SetTitles renames the
/// two buttons until the message closes.
/// </summary>
public class ContainerSimpleOptionMessage : BaseWindow
{
	protected UILabel _message;
	protected UILabel _okLabel;
	protected UILabel _noLabel;
	protected VoidCallback _okCallback;
	protected VoidCallback _noCallback;

	public override void _OnAwake()
	{
		base._OnAwake();
		_message = transform.Find("Message").GetComponent<UILabel>();
		_okLabel = _okButton.transform.Find("Label").GetComponent<UILabel>();
		_noLabel = _backButton.transform.Find("Label").GetComponent<UILabel>();
		SetTitles("OK", "No");
	}

	public void SetMessage(string s)
	{
		_message.text = s;
	}

	public void SetTitles(string okTitle, string noTitle)
	{
		_okLabel.text = okTitle;
		_noLabel.text = noTitle;
	}

	public void SetOkCallback(VoidCallback onOk)
	{
		_okCallback = onOk;
	}

	public void SetNoCallback(VoidCallback onNo)
	{
		_noCallback = onNo;
	}

	protected override void _OnOk()
	{
		VoidCallback callback = _okCallback;
		base._OnBack();
		if (callback != null)
		{
			callback();
		}
	}

	public override void _OnBack()
	{
		VoidCallback callback = _noCallback;
		base._OnBack();
		if (callback != null)
		{
			callback();
		}
	}

	public override void _OnClose()
	{
		SetTitles("OK", "No");
		base._OnClose();
	}
}
