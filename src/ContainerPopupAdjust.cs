using UnityEngine;

/// <summary>
/// Sets a displayed item's price as a share of its list price, in 5% steps from the lowest share
/// the shop allows up to double. The first time, it warns that customers may refuse high prices.
/// </summary>
public class ContainerPopupAdjust : BaseWindow
{
	private const float STEP = 0.05f;
	private const float MAX_PERCENT = 2f;

	private ShelfItemObject _item;
	private float _percent;
	private UILabel _priceLabel;

	public override void _OnAwake()
	{
		_priceLabel = transform.Find("Price").GetComponent<UILabel>();
		_AddButton("LowerButton", "-5%", _OnLower);
		_AddButton("RaiseButton", "+5%", _OnRaise);
		base._OnAwake();
		_okButton.transform.Find("Label").GetComponent<UILabel>().text = "Set Price";
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Cancel";
	}

	public void Open(ShelfItemObject item)
	{
		_item = item;
		_percent = item.GetPercent();
		Open();
		_UpdatePrice();
		if (!PlayerGlobals.Instance.HasSeenFirstAdjustWarning())
		{
			GuiGlobals.Instance.ShowSimpleMessage("Higher prices earn more, but customers may walk away from an item priced far above its worth. Bargains sell quickly.");
		}
	}

	private void _UpdatePrice()
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(_item.GetItemId());
		_priceLabel.text = string.Format("[FFCF34]{0}[-]\nList price: {1}G\nYour price: [99ffff]{2}G[-] ({3}%)",
			data.name, data.GetCost(), Mathf.Max(1, Mathf.RoundToInt(data.GetCost() * _percent)), Mathf.RoundToInt(_percent * 100));
	}

	private void _OnLower()
	{
		_percent = Mathf.Max(PlayerGlobals.Instance.GetMinPercentSellRate(), _percent - STEP);
		_UpdatePrice();
	}

	private void _OnRaise()
	{
		_percent = Mathf.Min(MAX_PERCENT, _percent + STEP);
		_UpdatePrice();
	}

	protected override void _OnOk()
	{
		_item.SetPercent(_percent);
		Close();
	}
}
