using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The items one hero class may hand out as gifts, saved inside PlayerGlobals.
/// </summary>
public class GiftDataObject
{
	public string heroClass;
	public List<string> giftableItems;
}
