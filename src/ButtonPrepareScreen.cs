using UnityEngine;

/// <summary>
/// An item on the dungeon prepare screen's belt. A click calls back with the item's id, which
/// takes the item off the belt.
/// </summary>
public class ButtonPrepareScreen : ButtonRecipe
{
	public void SetCallback(GenericCallback<string> callback)
	{
		_clickCallback = callback;
	}
}
