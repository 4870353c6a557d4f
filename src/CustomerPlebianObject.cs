using UnityEngine;

/// <summary>
/// A common townsperson: no favourite kinds, so it eyes any displayed item, and it pays full
/// price only as far as its discount tolerance goes.
/// </summary>
public class CustomerPlebianObject : CustomerCharacterObject
{
	protected override ShelfItemObject _ChooseItem()
	{
		return PlayerGlobals.Instance.GetRandomDisplayItem();
	}

	/// <summary>
	/// A discounted item always pleases; at full price or more, the tolerance is the chance it
	/// still buys.
	/// </summary>
	protected override bool _AcceptsPrice(ShelfItemObject item)
	{
		return item.GetPercent() < 1f || Random.value < PlayerGlobals.Instance.GetPlebianDiscountTolerance();
	}
}
