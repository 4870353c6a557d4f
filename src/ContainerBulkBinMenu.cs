using UnityEngine;

/// <summary>
/// The bulk bin's menu in the setup phase: fill it, adjust its price, return everything to
/// storage, or close and open it to customers (remembered in the BulkBinToggle preference).
/// </summary>
public class ContainerBulkBinMenu : BaseWindow
{
	private UIButton _emptyButton;
	private UILabel _toggleLabel;

	public override void _OnAwake()
	{
		_AddButton("FillButton", "Fill bin", _OnFill);
		_AddButton("AdjustButton", "Adjust price", _OnAdjust);
		_emptyButton = _AddButton("EmptyButton", "Return all", _OnEmpty);
		_toggleLabel = _AddButton("ToggleButton", string.Empty, _OnToggle).transform.Find("Label").GetComponent<UILabel>();
		base._OnAwake();
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Cancel";
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		_emptyButton.isEnabled = !PlayerGlobals.Instance.IsBulkBinEmpty();
		_toggleLabel.text = PlayerGlobals.Instance.IsBulkBinOn() ? "Close bin" : "Open bin";
	}

	private void _OnFill()
	{
		Close();
		GuiGlobals.Instance.ShowBulkBinInventory(true);
	}

	private void _OnAdjust()
	{
		Close();
		GuiGlobals.Instance.ShowBulkBinInventory(true);
		GuiGlobals.Instance.ShowBulkBinAdjust(true);
	}

	private void _OnEmpty()
	{
		Close();
		PlayerGlobals.Instance.ReturnAllBinItems();
	}

	private void _OnToggle()
	{
		Close();
		bool on = !PlayerGlobals.Instance.IsBulkBinOn();
		PlayerGlobals.Instance.ToggleBulkBin(on);
		PlayerPrefs.SetInt("BulkBinToggle", on ? 1 : 0);
	}
}
