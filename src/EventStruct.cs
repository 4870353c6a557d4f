/// <summary>
/// A calendar event on a zero-based month and day of every year. Events other than payments and
/// endings count only once their unlock quest is done.
/// </summary>
public class EventStruct
{
	public int Month;
	public int Day;
	public Constants.EventCategory EventType;

	protected string _id;
	protected Constants.UnlockId _unlock;

	public EventStruct(string id, int month, int day, Constants.EventCategory type, Constants.UnlockId unlock)
	{
		_id = id;
		Month = month;
		Day = day;
		EventType = type;
		_unlock = unlock;
	}

	public string GetId()
	{
		return _id;
	}

	public Constants.UnlockId GetUnlock()
	{
		return _unlock;
	}

	/// <summary>
	/// nOffset months after the current one, wrapping past December.
	/// </summary>
	public bool IsThisMonth(int nOffset = 0)
	{
		return Month == (PlayerGlobals.Instance.GetGameTime().Month + nOffset) % 12;
	}

	public bool IsToday()
	{
		GameTimeObject today = PlayerGlobals.Instance.GetGameTime();
		return Month == today.Month && Day == today.Day;
	}
}
