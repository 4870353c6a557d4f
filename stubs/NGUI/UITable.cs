// Stand-in for NGUI's UITable: a grid of one column, stacking its active children top to bottom.
public class UITable : UIGrid
{
	public UITable()
	{
		cellHeight = 100f;
		maxPerLine = 1;
	}
}
