using UnityEngine;

/// <summary>
/// Base of every window. Unity's events call the hooks that subclasses override: Awake runs
/// _OnAwake and then _OnStart, so a window finds its children once, and then the window starts
/// closed, as the scene holds it. The "BackButton" child is found and captioned "Back" before
/// _OnAwake, since not every subclass calls the base; the "OkButton" child only when a window first
/// uses it. Open shows the window and runs _OnOpen, whose base shows it too (for windows opened
/// through their own Open overload); Close runs _OnClose, whose base hides it. Both buttons lead to
/// _OnBack, which takes the window off GuiGlobals' stack, or simply closes it when the window was
/// opened without AddToStack.
/// </summary>
public class BaseWindow : MonoBehaviour
{
	protected UIButton _backButton;
	private UIButton _ok;

	/// <summary>
	/// Found and wired to _OnOk when a window first uses it; each such window captions it.
	/// </summary>
	protected UIButton _okButton
	{
		get
		{
			if (_ok == null)
			{
				_ok = transform.Find("OkButton").GetComponent<UIButton>();
				EventDelegate.Add(_ok.onClick, _OnOk);
			}
			return _ok;
		}
	}

	private void Awake()
	{
		_backButton = _AddButton("BackButton", "Back", _OnBack);
		_OnAwake();
		_OnStart();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Captions the UIButton at path and wires its click.
	/// </summary>
	protected UIButton _AddButton(string path, string caption, EventDelegate.Callback onClick)
	{
		UIButton button = transform.Find(path).GetComponent<UIButton>();
		button.transform.Find("Label").GetComponent<UILabel>().text = caption;
		EventDelegate.Add(button.onClick, onClick);
		return button;
	}

	/// <summary>
	/// Wires the button's click to this window's method of that name, called with value.
	/// </summary>
	protected void _AddClick(UIButton button, string method, object value)
	{
		EventDelegate eventDelegate = new EventDelegate(this, method);
		eventDelegate.parameters[0].value = value;
		EventDelegate.Add(button.onClick, eventDelegate);
	}

	/// <summary>
	/// Adds a copy of template to grid, named and captioned, its click wired as _AddClick does.
	/// </summary>
	protected void _AddListButton(UIGrid grid, GameObject template, string name, string caption, string method, object value)
	{
		GameObject go = NGUITools.AddChild(grid.gameObject, template);
		go.name = name;
		go.transform.Find("Label").GetComponent<UILabel>().text = caption;
		_AddClick(go.GetComponent<UIButton>(), method, value);
	}

	/// <summary>
	/// Takes cost from the player's gold, or says there is not enough.
	/// </summary>
	protected bool _Pay(int cost)
	{
		if (PlayerGlobals.Instance.SubtractGold(cost))
		{
			return true;
		}
		GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
		return false;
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
