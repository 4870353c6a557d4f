using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A quest step (Constants.UnlockId): how it is revealed, its texts and rewards. The base unlock
/// is its prerequisite. A category marks it as a counted goal rather than a plain popup.
/// </summary>
public class UnlockData : BaseItemData
{
	public Constants.RevealMessageType type;
	public string finish_desc;
	/// <summary>
	/// Conversation id shown for Conversation and Tutorial reveals, or null.
	/// </summary>
	public string text_id;

	private List<string> _rewards;

	public UnlockData(string category, string sprite, string name, string desc, int cost, string prerequisite,
		Constants.RevealMessageType type, string finishDesc, string textId, List<string> rewards)
		: base(category, sprite, name, desc, cost, prerequisite)
	{
		this.type = type;
		finish_desc = finishDesc;
		text_id = textId;
		_rewards = rewards;
	}

	public Constants.UnlockId GetPrerequisite()
	{
		return unlock;
	}

	/// <summary>
	/// Reward ids (RewardData) given with this unlock.
	/// </summary>
	public List<string> GetRewardsList()
	{
		return _rewards;
	}

	public RewardData GetReward(int n)
	{
		return DataGlobals.Instance.GetRewardData(_rewards[n]);
	}

	/// <summary>
	/// The reward shown with the reveal popup: the first one, or null.
	/// </summary>
	public string GetRewardId()
	{
		return _rewards.Count > 0 ? _rewards[0] : null;
	}
}
