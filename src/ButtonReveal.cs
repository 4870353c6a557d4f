using UnityEngine;
using System.Collections;

/// <summary>
/// A revealed message box with a title, a text and a picture. It starts hidden; Show reveals it
/// and its OK button hides it again, or it hides itself after a time when shown automatically.
/// Hiding runs the hide callback, so a container can reveal the next one. Subclasses extend it
/// through _OnAwake and _OnShow.
/// </summary>
public class ButtonReveal : MonoBehaviour
{
	protected UILabel _title;
	protected UILabel _message;
	protected UISprite _sprite;
	protected UIButton _okButton;
	protected VoidCallback _hideCallback;

	private void Awake()
	{
		_OnAwake();
		gameObject.SetActive(false);
	}

	public virtual void _OnAwake()
	{
		_title = transform.Find("Title").GetComponent<UILabel>();
		_message = transform.Find("Message").GetComponent<UILabel>();
		_sprite = transform.Find("Sprite").GetComponent<UISprite>();
		_okButton = transform.Find("OkButton").GetComponent<UIButton>();
		_okButton.transform.Find("Label").GetComponent<UILabel>().text = "OK";
		EventDelegate.Add(_okButton.onClick, Hide);
	}

	/// <summary>
	/// Runs each time the box is revealed, after it is active.
	/// </summary>
	public virtual void _OnShow()
	{
	}

	public void SetMessage(string text, string title, string sprite)
	{
		_message.text = text;
		_title.text = title;
		_sprite.spriteName = sprite;
	}

	public void SetHideCallback(VoidCallback callback)
	{
		_hideCallback = callback;
	}

	/// <summary>
	/// With autoHide the box hides itself after time seconds; otherwise it stays until its OK
	/// button is clicked.
	/// </summary>
	public void Show(bool autoHide, float time)
	{
		gameObject.SetActive(true);
		_OnShow();
		if (autoHide)
		{
			StartCoroutine(_HideAfter(time));
		}
	}

	public void Hide()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		gameObject.SetActive(false);
		if (_hideCallback != null)
		{
			_hideCallback();
		}
	}

	private IEnumerator _HideAfter(float time)
	{
		yield return new WaitForSeconds(time);
		Hide();
	}
}
