using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bought shop's saved state inside PlayerGlobals: its name, level, manager, shelves, crops and,
/// from WorldDataStyle, its style.
/// </summary>
public class WorldDataObject : WorldDataStyle
{
	public string worldId;
	public string displayName;
	public int worldLevel = 1;
	public string manager;
	public List<ShelfStruct> listShelves;
	public List<CropStruct> listCrops;
}
