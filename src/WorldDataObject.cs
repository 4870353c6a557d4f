using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bought shop's saved state inside PlayerGlobals: its name, level, manager, shelves, crops and style.
/// </summary>
public class WorldDataObject
{
	public string worldId;
	public string displayName;
	public int worldLevel = 1;
	public string manager;
	public List<ShelfStruct> listShelves;
	public List<CropStruct> listCrops;
	public string Roof;
	public string Floor;
	public string Doors;
	public string Wallpaper;
	public string Carpet;
	public string Front_Mat;
	public string Fence;
	public string Left_Decor;
	public string Right_Decor;
}
