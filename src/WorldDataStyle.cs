using UnityEngine;

/// <summary>
/// The look of a shop: the sprite shown in each of its nine decoration slots (null = the default look).
/// </summary>
public class WorldDataStyle
{
	public string Roof;
	public string Floor;
	public string Doors;
	public string Wallpaper;
	public string Carpet;
	public string Front_Mat;
	public string Fence;
	public string Left_Decor;
	public string Right_Decor;

	public WorldDataStyle()
	{
	}

	public WorldDataStyle(string roof, string floor, string doors, string wallpaper, string carpet, string frontMat, string fence, string leftDecor, string rightDecor)
	{
		Roof = roof;
		Floor = floor;
		Doors = doors;
		Wallpaper = wallpaper;
		Carpet = carpet;
		Front_Mat = frontMat;
		Fence = fence;
		Left_Decor = leftDecor;
		Right_Decor = rightDecor;
	}
}
