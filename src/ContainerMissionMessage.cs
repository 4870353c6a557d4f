using UnityEngine;

/// <summary>
/// Offers a hero's mission: its title, the hero's face, how many days it takes and its reward. OK
/// accepts and No declines, through the option message's callbacks.
/// </summary>
public class ContainerMissionMessage : ContainerSimpleOptionMessage
{
	private UILabel _title;
	private UISprite _face;

	public override void _OnAwake()
	{
		base._OnAwake();
		_title = transform.Find("Title").GetComponent<UILabel>();
		_face = transform.Find("Face").GetComponent<UISprite>();
	}

	public void SetInfo(string id, string face, string reward)
	{
		MissionData data = DataGlobals.Instance.GetMissionById(id);
		_title.text = data.GetTitle();
		_face.spriteName = face;
		SetMessage(string.Format("Days away: {0}\nReward: {1}", data.DaysLength, reward));
	}
}
