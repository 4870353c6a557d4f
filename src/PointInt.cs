/// <summary>
/// A grid cell: column x, row y.
/// </summary>
public struct PointInt
{
	public int x;
	public int y;

	public PointInt(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
