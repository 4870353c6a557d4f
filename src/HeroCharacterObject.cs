using UnityEngine;

/// <summary>
/// The player's own character in the shop and in hangouts; it speaks with an emotion. Clicked
/// while the shop sells, it offers the shopkeeper's actions.
/// </summary>
public class HeroCharacterObject : CharacterObject
{
	public void ShowHeroEmo(Constants.Emotions emo, string msg)
	{
		ForceShowEmotion(emo);
		if (!string.IsNullOrEmpty(msg))
			ShowText(msg, 4f);
	}

	private void OnClick()
	{
		if (GuiGlobals.Instance.IsWorldStarted() && !GuiGlobals.Instance.IsSetupMode() &&
			PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Self_Action))
			GuiGlobals.Instance.ShowActionMenu();
	}
}
