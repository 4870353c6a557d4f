/// <summary>
/// The decoration contest: the score the shop must reach and the reward for the first win.
/// </summary>
public class DecorationEventStruct : EventStruct
{
	public string Key { get { return _id; } }
	public string Reward;

	protected int _pointsNeeded;

	public DecorationEventStruct(string id, int month, int day, Constants.UnlockId unlock, int pointsNeeded, string reward)
		: base(id, month, day, Constants.EventCategory.Decoration, unlock)
	{
		Reward = reward;
		_pointsNeeded = pointsNeeded;
	}

	public int GetPointsNeeded()
	{
		return _pointsNeeded;
	}
}
