/// <summary>
/// A hero away on a mission and the days until it is done. Saved with PlayerGlobals.
/// </summary>
public class HeroMissionObject
{
	public string heroId;
	public string currentQuestId;
	public int daysLeft;
}
