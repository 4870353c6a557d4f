/// <summary>
/// The day the story ends: the shop stops for the endings script.
/// </summary>
public class EndingEventStruct : EventStruct
{
	public EndingEventStruct(string id, int month, int day, Constants.UnlockId unlock)
		: base(id, month, day, Constants.EventCategory.Ending, unlock)
	{
	}

	public void FireEvent()
	{
		GuiGlobals.Instance.SuspendWorldForEndings();
	}
}
