/// <summary>
/// One sale of the day, for the day-end report.
/// </summary>
public class SessionItemStruct
{
	public string Name;
	public int SoldPrice;

	public SessionItemStruct(string name, int soldPrice)
	{
		Name = name;
		SoldPrice = soldPrice;
	}
}
