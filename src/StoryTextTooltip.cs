/*
 * Tooltip text for three story moments: the ending badge, newly hireable managers and a contest
 * score. Each Show method sets text or state, then starts a coroutine that shows a follow-up
 * message through GuiGlobals after a delay. In contest mode Update rolls a random score once the
 * text is fully opaque, until _stopMessage turns true five seconds after ShowScore. The score
 * coroutine then compares the score with today's event, grants the reward and passes a day.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryTextTooltip : ButtonExtraTooltip {
	private int _finalScore;
	/// <summary>
	/// Starts true so no random roll happens; ShowScore clears it to start rolling.
	/// </summary>
	private bool _stopMessage = true;
	
	private void Update(){
		// Waits until the inherited _text has fully faded in.
		if (_text.color.a < 1)
			return;
		
		if (GuiGlobals.Instance.GetMode() != Constants.MenuButton.Contest)
			return;
		
		string score = "Your Final Score is:\n"; 
		
		switch (GuiGlobals.Instance.GetMode()) {
		case Constants.MenuButton.Contest:
			if(_stopMessage)
				_text.text = score + _finalScore; 
			else
				_text.text = score + Random.Range(1, _finalScore + 10);
			break;		
		}
	}

	public void ShowEndingText(Constants.Badge badgeType) {
		string desc = DataGlobals.Instance.GetBadgeDescription (badgeType);
		
		StartCoroutine(_EndEndingText(badgeType, "AWESOME! Your shop has been thriving!\n" +
				"[F2D8CDFF]" + desc + "[-]\n\nYou have earned the " +
				"[FFD035FF]" + Constants.GetBadgeString(badgeType).ToUpper() + "[-] Achievement!"));
	}

	private IEnumerator _EndEndingText(Constants.Badge badgeType, string otherText) {
		yield return new WaitForSeconds(1.75f);
		GuiGlobals.Instance.ShowEndingOptionMessage(otherText, badgeType, "Keep Playing", "Go To Main Menu", true, 
			_OnKeepPlaying, _OnGoToMain);

		GuiGlobals.Instance.EnableNowBadgesButtons();
		// The ending closes this chapter of the story.
		PlayerGlobals.Instance.GoToChapter(PlayerGlobals.Instance.GetCurrentChapter() + 1);
		Hide();
	}

	protected void _OnKeepPlaying(){
		GuiGlobals.Instance.ShowTransitionGameOver2(GuiGlobals.Instance.EndShopCustscene);
		PlayerGlobals.Instance.AutoSaveExternal();
	}

	protected void _OnGoToMain(){
		GuiGlobals.Instance.ShowTransitionGameOver2(GuiGlobals.Instance.RestartGame);
		PlayerGlobals.Instance.AutoSaveExternal();
	}

	public void ShowManageText(List<string> heroClasses) {
		// heroClasses needs at least one entry. ["a","b"] joins to "A and B", and three names join
		// to "A, B, and C".
		CharacterData char_data = DataGlobals.Instance.GetCharacterDataById (heroClasses[0]);
		string hero = char_data.name;
		for (int i = 1; i < heroClasses.Count; i++) {
			char_data = DataGlobals.Instance.GetCharacterDataById (heroClasses[i]);
			if (i == heroClasses.Count - 1) {
				if (heroClasses.Count == 2) {
					hero += string.Format(" and {0}", char_data.name);	
				} else {
					hero += string.Format(", and {0}", char_data.name);
				}

			} else {
				hero += string.Format(", {0}", char_data.name);
			}
		}
		_text.text = string.Format("{0} can now be selected to manage an owned shop!", hero);
		_UpdateTooltip(0.98f);
		string plural = string.Empty;
		// The "s" is added only when more than one manager is named.
		if (heroClasses.Count > 1) {
			plural = "s";
		}
		StartCoroutine(_EndManageText(plural));
	}
	
	private IEnumerator _EndManageText(string plural) {
		yield return new WaitForSeconds(8);
		GuiGlobals.Instance.ShowSimpleMessage("[ffcc33]Hooray![-]\nNew manager" + plural + " now available for hire!", true, GuiGlobals.Instance.EndShopCustscene);
		Hide();
	}

	public void ShowScore(int finalScore) {
		_stopMessage = false;
		_finalScore = finalScore;
		_UpdateTooltip(1f);
		
		StartCoroutine(_WaitToStopMessage());
	}
	
	private IEnumerator _WaitToStopMessage() {
		yield return new WaitForSeconds(5);
		_stopMessage = true;

		DecorationEventStruct ev = GuiGlobals.Instance.GetTodaysEvent() as DecorationEventStruct;
		string message = "Sorry, you didn't make the score :(\nTry again next year!";		
		// A score equal to the points needed counts as made.
		if(_finalScore >= ev.GetPointsNeeded()){
			string reward = null;
			// The fixture reward is given only on the first completion, and only for the Fixture
			// category; otherwise the player gets 2000 gold.
			if(!PlayerGlobals.Instance.HasCompletedContest(ev.Key)){
				RewardData rewDat = DataGlobals.Instance.GetRewardData(ev.Reward);
				if(rewDat.GetCategory() == Constants.RewardCategory.Fixture){
					reward = " a "+DataGlobals.Instance.GetFixtureById(rewDat.GetId()).name;
					PlayerGlobals.Instance.AddShelfToStorage(PlayerGlobals.Instance.ConvertFixtureToStruct(rewDat.GetId(), 1));
				}
			}
			if(reward == null){
				PlayerGlobals.Instance.AddGold(2000);
				reward ="2,000 Gold";
			}else{
				// The contest is marked complete only when a fixture was given, so later wins pay
				// gold.
				PlayerGlobals.Instance.CompleteContest(ev.Key);
			}
			message = "Congratulations! You made the score!\nYou received "+reward+"!";
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE, 0);
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.CelebrateEffect, transform);
		}else{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.DEFEAT, 0);
		}
		yield return new WaitForSeconds(2);
		// One day passes two seconds after the result, and closing the final message runs
		// EndShopCustscene.
		PlayerGlobals.Instance.PassDays(1);
		GuiGlobals.Instance.ShowSimpleMessage(message, true, GuiGlobals.Instance.EndShopCustscene);
	}
}
