using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Top bar shown with a game under way: gold and its last change, the next loan payment, the date
/// (a click lists the month's events), today's special event, the shop's phase, the special
/// buttons that unlocks bring, and the settings window, which sits beside this panel.
/// GuiGlobals shows and hides it through its game object, not Open and Close.
/// </summary>
public class PanelTopMenu : BaseWindow
{
	private UILabel _goldLabel;
	private UILabel _goldChangeLabel;
	private UILabel _owedLabel;
	private UILabel _dateLabel;
	private UILabel _eventLabel;
	private UILabel _phaseLabel;
	// special buttons by the unlock that shows them
	private Dictionary<Constants.UnlockId, UIButton> _specialButtons;
	// the game time the date and payment line were last refreshed for
	private float _shownTimestamp = -1f;

	public override void _OnAwake()
	{
		_goldLabel = transform.Find("Gold/Label").GetComponent<UILabel>();
		_goldChangeLabel = transform.Find("Gold/Change").GetComponent<UILabel>();
		_owedLabel = transform.Find("Owed/Label").GetComponent<UILabel>();
		_dateLabel = _AddButton("Date", string.Empty, _OnDateClick).transform.Find("Label").GetComponent<UILabel>();
		_eventLabel = transform.Find("Event/Label").GetComponent<UILabel>();
		_phaseLabel = transform.Find("Phase/Label").GetComponent<UILabel>();
		_AddButton("Settings", "Settings", _OnSettingsClick);
		// the settings window beside it wakes with the panel, as in the scene, and applies the stored sound and music choices
		transform.parent.Find("SettingsWindow").GetComponent<SettingsWindow>();

		_specialButtons = new Dictionary<Constants.UnlockId, UIButton>();
		_specialButtons.Add(Constants.UnlockId.Manage_Shops, _AddButton("Special/Managers", "Managers", _OnManagersClick));
		_specialButtons.Add(Constants.UnlockId.Badge_Explanation, _AddButton("Special/Badges", "Badges", _OnBadgesClick));

		SetEvent(string.Empty, false);
		base._OnAwake();
		// nothing to go back to
		_backButton.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		// ShowTopPanel only activates the object, so the date and special buttons refresh here.
		if (!GuiGlobals.Instance.IsGuiInit() || _specialButtons == null)
		{
			return;
		}
		_UpdateDay();
		foreach (Constants.UnlockId id in _specialButtons.Keys)
		{
			UpdateSpecialButtons(id);
		}
	}

	private void Update()
	{
		// However a day ends (its clock, leaving the shop early, an expedition), the date and the
		// payment line follow it.
		if (_shownTimestamp != PlayerGlobals.Instance.GetTimestamp())
		{
			_UpdateDay();
		}
	}

	private void _UpdateDay()
	{
		_shownTimestamp = PlayerGlobals.Instance.GetTimestamp();
		UpdateDateDisplay();
		_UpdateOwed();
	}

	public void SetGold(long n, int change)
	{
		_goldLabel.text = string.Format("{0:n0} G", n);
		if (change > 0)
		{
			_goldChangeLabel.text = string.Format("[B8FFC1]+{0:n0}[-]", change);
		}
		else if (change < 0)
		{
			_goldChangeLabel.text = string.Format("[E68F8F]{0:n0}[-]", change);
		}
		else
		{
			_goldChangeLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// n is the payment due at the end of the week; 0 once it is paid.
	/// </summary>
	public void SetOwed(int n)
	{
		_owedLabel.text = (n > 0) ? string.Format("Payment due: [ffcc33]{0:n0}[-] G", n) : "No payment due";
	}

	/// <summary>
	/// This week's payment as the day-end report reckons it, so a new or loaded game shows it too.
	/// </summary>
	private void _UpdateOwed()
	{
		List<int> curve = DataGlobals.Instance.GetLoanCurve();
		int week = PlayerGlobals.Instance.GetCurrentWeek() + ((PlayerGlobals.Instance.GetGameTime().Day % 7 == 6) ? 1 : 0);
		EventStruct today = GuiGlobals.Instance.GetTodaysEvent();
		bool paidToday = today != null && today.EventType == Constants.EventCategory.Payment;
		SetOwed((PlayerGlobals.Instance.GetOwedAmount() > 0 && !paidToday && week < curve.Count) ? curve[week] : 0);
	}

	/// <summary>
	/// Also the date text of the save thumbnail, so it holds no ';'.
	/// </summary>
	public string UpdateDateDisplay()
	{
		GameTimeObject time = PlayerGlobals.Instance.GetGameTime();
		_dateLabel.text = string.Format("{0} {1} {2}, Year {3}", Constants.GetDayName(time.Day % 7), time.Day + 1, Constants.GetMonthName(time.Month), time.Year + 1);
		return _dateLabel.text;
	}

	public void SetEvent(string msg, bool show)
	{
		_eventLabel.text = msg;
		_eventLabel.transform.parent.gameObject.SetActive(show);
	}

	public void ShowSetupPhase()
	{
		_phaseLabel.text = "Setup: build and stock your shop";
	}

	public void ShowSellPhase()
	{
		_phaseLabel.text = "Open for business!";
	}

	/// <summary>
	/// Shows the special button bound to the unlock once it is unlocked; false when no button is
	/// bound to it.
	/// </summary>
	public bool UpdateSpecialButtons(Constants.UnlockId uId)
	{
		if (!_specialButtons.ContainsKey(uId))
		{
			return false;
		}
		_specialButtons[uId].gameObject.SetActive(PlayerGlobals.Instance.IsQuestUnlocked(uId));
		return true;
	}

	private void _OnDateClick()
	{
		string msg = "[ffcc00]This month's events[-]";
		foreach (KeyValuePair<int, EventStruct> item in GuiGlobals.Instance.GetThisMonthsEvents(0))
		{
			msg += string.Format("\nDay {0}: {1}", item.Key + 1, item.Value.GetId());
		}
		EventStruct tomorrow = GuiGlobals.Instance.GetTomorrowsEvent();
		if (tomorrow != null)
		{
			msg += string.Format("\n\nTomorrow: [B7FFC1]{0}[-]", tomorrow.GetId());
		}
		GuiGlobals.Instance.ShowSimpleMessage(msg);
	}

	private void _OnSettingsClick()
	{
		BaseWindow settings = transform.parent.Find("SettingsWindow").GetComponent<SettingsWindow>();
		GuiGlobals.Instance.PauseShop();
		settings.Open();
		GuiGlobals.Instance.AddToStack(settings);
	}

	private void _OnManagersClick()
	{
		GuiGlobals.Instance.ShowWorldSelectionMessage();
	}

	private void _OnBadgesClick()
	{
		GuiGlobals.Instance.ShowBadgeCollection();
	}
}
