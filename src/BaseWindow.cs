using UnityEngine;

/// <summary>
/// Base of every window. Unity's events call the hooks that subclasses override: Awake runs
/// _OnAwake and then _OnStart, so a window finds its children once, and then the window starts
/// closed, as the scene holds it. The back and OK buttons are found before _OnAwake, since not every
/// subclass calls the base. Open shows the window and runs _OnOpen, whose base shows it too (for
/// windows opened through their own Open overload); Close runs _OnClose, whose base hides it. The
/// optional "BackButton" and "OkButton" children both lead to _OnBack, which takes the window off
/// GuiGlobals' stack, or simply closes it when the window was opened without AddToStack.
/// </summary>
public class BaseWindow : MonoBehaviour
{
	protected UIButton _backButton;
	protected UIButton _okButton;

	private void Awake()
	{
		Transform back = transform.Find("BackButton");
		if (back != null)
		{
			_backButton = back.GetComponent<UIButton>();
			EventDelegate.Add(_backButton.onClick, _OnBack);
		}
		Transform ok = transform.Find("OkButton");
		if (ok != null)
		{
			_okButton = ok.GetComponent<UIButton>();
			EventDelegate.Add(_okButton.onClick, _OnOk);
		}
		_OnAwake();
		_OnStart();
		gameObject.SetActive(false);
	}

	public virtual void _OnAwake()
	{
	}

	public virtual void _OnStart()
	{
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
		_OnOpen();
	}

	public virtual void Close()
	{
		_OnClose();
	}

	public virtual void _OnOpen()
	{
		gameObject.SetActive(true);
	}

	public virtual void _OnClose()
	{
		gameObject.SetActive(false);
	}

	protected virtual void _OnOk()
	{
		_OnBack();
	}

	public virtual void _OnBack()
	{
		if (!GuiGlobals.Instance.RemoveFromStack(this))
		{
			Close();
		}
	}
}
