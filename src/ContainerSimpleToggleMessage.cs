using UnityEngine;

/// <summary>
/// A poll: a question with two options. Picking one shows its response and lets the message be
/// closed; closing runs the toggle callback with the poll id and the pick (1 or 2, 0 when none was
/// picked).
/// </summary>
public class ContainerSimpleToggleMessage : ContainerLessSimpleMessage
{
	private UIButton _option1;
	private UIButton _option2;
	private string _id;
	private string _response1;
	private string _response2;
	private int _choice = 0;
	private CustomCallbackStringInt _closeToggleCallback;

	public override void _OnAwake()
	{
		base._OnAwake();
		_option1 = _AddButton("Option1", string.Empty, _OnOption1);
		_option2 = _AddButton("Option2", string.Empty, _OnOption2);
	}

	public void SetOptions(string id, string o1, string o2, string o1r, string o2r)
	{
		_id = id;
		_response1 = o1r;
		_response2 = o2r;
		_choice = 0;
		_option1.transform.Find("Label").GetComponent<UILabel>().text = o1;
		_option2.transform.Find("Label").GetComponent<UILabel>().text = o2;
		_option1.gameObject.SetActive(true);
		_option2.gameObject.SetActive(true);
		_okButton.isEnabled = false;
		_backButton.isEnabled = false;
	}

	public void SetCloseToggleCallback(CustomCallbackStringInt onClose)
	{
		_closeToggleCallback = onClose;
	}

	private void _OnOption1()
	{
		_Choose(1, _response1);
	}

	private void _OnOption2()
	{
		_Choose(2, _response2);
	}

	private void _Choose(int choice, string response)
	{
		_choice = choice;
		SetMessage(response);
		_option1.gameObject.SetActive(false);
		_option2.gameObject.SetActive(false);
		_okButton.isEnabled = true;
		_backButton.isEnabled = true;
	}

	public override void _OnClose()
	{
		CustomCallbackStringInt callback = _closeToggleCallback;
		_closeToggleCallback = null;
		base._OnClose();
		if (callback != null)
		{
			callback(_id, _choice);
		}
	}
}
