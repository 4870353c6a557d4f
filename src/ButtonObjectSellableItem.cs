/*
 * Adds a quantity label to the build item row. The _OnAwake hook finds the label, the
 * _OnInitialize hook shows the stored count, and SetBinQty can replace it with the bulk-bin count.
 */
using UnityEngine;

public class ButtonObjectSellableItem : ButtonObjectBuildItem
{
	private UILabel _qty;
	
	public override void _OnAwake()
	{
		_qty = this.transform.Find("Qty").GetComponent<UILabel>();
	}

	public void SetBinQty()
	{
		_qty.text = string.Format("x{0}", PlayerGlobals.Instance.GetBulkBinItemQuantity(_id));
	}
	
	public override void _OnInitialize()
	{
		_qty.text = string.Format("x{0}", PlayerGlobals.Instance.GetStoredItemQuantity(_id));
	}
}
