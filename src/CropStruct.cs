/// <summary>
/// A planted plot: its seed, what it grows into, its state and the date it is ready. Saved with
/// the shop's world data.
/// </summary>
public class CropStruct
{
	public string SeedId;
	public string ResultId;
	public int Index;
	public Constants.CropState State = Constants.CropState.None;
	public int YearFinish;
	public int MonthFinish;
	public int DayFinish;

	public void InitInfo(string seedId, int index, string resultId, GameTimeObject finish)
	{
		SeedId = seedId;
		Index = index;
		ResultId = resultId;
		State = Constants.CropState.Seed;
		YearFinish = finish.Year;
		MonthFinish = finish.Month;
		DayFinish = finish.Day;
	}
}
