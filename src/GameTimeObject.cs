/// <summary>
/// A game date: year, zero-based month (0..11) and zero-based day of the month (0..27). Two equal
/// dates are the same dictionary key.
/// </summary>
public class GameTimeObject
{
	public int Year;
	public int Month;
	public int Day;

	public GameTimeObject(int year, int month, int day)
	{
		Year = year;
		Month = month;
		Day = day;
	}

	public override bool Equals(object obj)
	{
		GameTimeObject other = obj as GameTimeObject;
		return other != null && other.Year == Year && other.Month == Month && other.Day == Day;
	}

	public override int GetHashCode()
	{
		return (Year * 12 + Month) * 28 + Day;
	}
}
