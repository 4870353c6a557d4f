using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A mission a hero can be sent on: how many days it takes and the items (id to quantity) it brings back.
/// </summary>
public class MissionData
{
	public int DaysLength;
	public Dictionary<string, int> RewardTable;

	private string _title;
	private string _heroId;

	public MissionData(string title, string heroId, int daysLength, Dictionary<string, int> rewardTable)
	{
		_title = title;
		_heroId = heroId;
		DaysLength = daysLength;
		RewardTable = rewardTable;
	}

	public string GetTitle()
	{
		return _title;
	}

	public string GetHeroId()
	{
		return _heroId;
	}

	public string GetHeroName()
	{
		return DataGlobals.Instance.GetCharacterDataById(_heroId).name;
	}
}
