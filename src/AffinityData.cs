using UnityEngine;

/// <summary>
/// An affinity step: when sales to a hero class reach level, the character of that gender comes
/// by, and QuestId is the quest that goes with it.
/// </summary>
public class AffinityData
{
	public Constants.HeroClass heroClass;
	public Constants.Gender Gender;
	public int level;
	public Constants.UnlockId QuestId;

	public AffinityData(Constants.HeroClass heroClass, Constants.Gender gender, int level, Constants.UnlockId questId)
	{
		this.heroClass = heroClass;
		Gender = gender;
		this.level = level;
		QuestId = questId;
	}
}
