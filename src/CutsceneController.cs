/*
 * Plays a short cut scene between the player's hero and the companion chosen for it, then rewards
 * the player and removes itself. Awake reads the companion id from PlayerGlobals and looks up its
 * CharacterData. Start dresses the hero and shows or hides the companion sprite. OnEnable, which
 * Unity runs between those two, picks one coroutine: a king or queen quest scene or the ordinary
 * hangout. Every coroutine ends in Destroy(gameObject), which brings OnDisable, where the
 * companion's affinity is raised and the stored companion id is cleared; _companionId and
 * _companionData are filled only in Awake and shared by all of these.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CutsceneController : MonoBehaviour 
{
	// Self HeroData Reference
	private HeroCharacterObject _charHero;
	
	// Other CharacterData Reference
	private CustomerCharacterObject _charOther;
	
	/// <summary>
	/// Id read from PlayerGlobals in Awake. It may be null when no companion was set, and it is
	/// compared against "king00" and "queen00" to choose the scene.
	/// </summary>
	private string _companionId;
	
	/// <summary>
	/// Looked up only when _companionId is non-null, so it stays null with no companion. A null
	/// here hides the companion graphic and skips the companion reward.
	/// </summary>
	private CharacterData _companionData;
	
	/// <summary>
	/// Both named children must exist under this object, since the Find results are used without a
	/// check. Awake runs before OnEnable, so the id and data are ready when the scene is chosen.
	/// </summary>
	void Awake()
	{
	    // Get references
        _charHero = transform.Find("SelfGraphic").GetComponent<HeroCharacterObject>();
        _charOther = transform.Find("GenericCustomer").GetComponent<CustomerCharacterObject>();
		
        _companionId = PlayerGlobals.Instance.GetCutsceneCompanionId();
        if (_companionId != null)
        { _companionData = DataGlobals.Instance.GetCharacterDataById(_companionId); }
	}
	
	void Start()
	{
        GuiGlobals.Instance.PlayMusic(Constants.Music.LOL);
		
		// Setup their pretty pictures
        _charHero.SetGraphicManually(PlayerGlobals.Instance.GetSelfHair(),
                                     PlayerGlobals.Instance.GetSelfHairColor(),
                                     PlayerGlobals.Instance.GetSelfClothing(),
                                     PlayerGlobals.Instance.GetSelfSkin());
			
		// The companion sprite is swapped and shown only when character data was found. Otherwise
		// the GenericCustomer child stays hidden for the whole scene.
		if (_companionData != null)
		{
			_charOther.GetComponent<tk2dSprite>().SetSprite(_companionData.sprite);
			_charOther.gameObject.SetActive(true);
		}
		else
		{ _charOther.gameObject.SetActive(false); }
		
	}
	
	void Update()
	{
	}
	
	// Display message as soon as it's ready
	void OnEnable()
	{
        // Affinity picks the opening line and sound in steps. For example, 7.0 fails the 10, 9 and
        // 8 checks and stops at 6, giving the enjoyable line with CHIRP2, while anything under 2
        // keeps the awkward default with WIND.
        float aff = PlayerGlobals.Instance.GetAffinityPoints(_companionId);

        string msg = "Awkward Silence ensued...";

        if (aff >= 10.0f)
        {
            msg = "You had the best time ever!";
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FOREST);
        }
        else if (aff >= 9.0f)
        {
            msg = "You had a deep and meaningful conversation";
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FOREST);
        }
        else if (aff >= 8.0f)
        {
            msg = "You had a great conversation";
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHIRP2);
        }
        else if (aff >= 6.0f)
        {
            msg = "You had an enjoyable enough time";
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHIRP2);
        }
        else if (aff >= 4.0f)
        {
            msg = "It was a nice enough day";
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WIND);
        }
        else if (aff >= 2.0f)
        {
            msg = "You talked about the weather..";
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WIND);
        }
        else
        {
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WIND);
        }

	    // Run as a coroutine so the scene can pace itself with waits instead of blocking the
	    // frame. The king and queen play their quest scenes on the steps ButtonTownMap sends them for.
	    PlayerGlobals p = PlayerGlobals.Instance;
	    // The first matching test wins. The king's opening plays until unlock_crystal_info is set,
	    // and his ending once obtain_crystal_4 is set and finish_kings_quest is not. The queen's
	    // opening plays until unlock_spaceship_info is set, then her ending until
	    // finish_queens_quest. Any other case, including a king between those steps, plays the
	    // ordinary hangout with the message chosen above.
	    if (_companionId == "king00" && !p.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info)) StartCoroutine(_DisplayKingsMessage());
	    else if (_companionId == "king00" && p.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_4) && !p.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest)) StartCoroutine(_DisplayKingsEnding());
	    else if (_companionId == "queen00" && !p.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info)) StartCoroutine(_DisplayQueensMessage());
	    else if (_companionId == "queen00" && !p.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest)) StartCoroutine(_DisplayQueensEnding());
	    else StartCoroutine(_DisplayMessage(msg));
	}
	
	/// <summary>
	/// Ordinary hangout: shows the message, plays a two-line exchange, returns to the world map,
	/// hands out one random reward and then destroys this object. Its waits add up to 6.25 seconds
	/// plus 1, 2.5 or 1.5 for the exchange branch.
	/// </summary>
	private IEnumerator _DisplayMessage(string msg)
	{
        yield return new WaitForSeconds(1.0f);
		
		GuiGlobals.Instance.ShowMessageOverlay(msg);
        
        // Affinity is read again after the first wait and decides which exchange plays.
        float affPt = PlayerGlobals.Instance.GetAffinityPoints(_companionId);

        yield return new WaitForSeconds(1.0f);

        List<string> _banter = new List<string>();
        // Below 5 points gives the awkward banter. Otherwise each else-if condition calls Unlock,
        // so the crystal hints are tried in order 1 to 4 and only the first call that returns true
        // plays its hint. When none does, the non-awkward banter runs.
        if (affPt < 5.0f)
        {
            // The banter list must hold at least two lines: index 0 for the hero and 1 for the
            // companion.
            _banter = DataGlobals.Instance.GetAwkwardBanter();
            _charHero.ShowText(_banter[0], 3.0f);
            _charHero.ForceShowEmotion(Constants.Emotions.Nerd);
            yield return new WaitForSeconds(1.0f);
            _charOther.ShowText(_banter[1], 3.0f);
            _charOther.ForceShowEmotion(Constants.Emotions.Shady);
        }
        else if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_crystal_1))
        {
            _charOther.ShowText("Earth Crystal? Try the cave by the desert, I'll give you directions", 3.0f);
            _charOther.ForceShowEmotion(Constants.Emotions.Cool);
            yield return new WaitForSeconds(2.5f);
            _charHero.ShowText("Thanks!", 3.0f);
            _charHero.ForceShowEmotion(Constants.Emotions.Happy);
            // The first hint also unlocks the cave that the hints point to.
            PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_cave);
        }
        else if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_crystal_2))
        {
            _charOther.ShowText("Fire Crystal? Oh yeah, saw it in the cave the other day!", 3.0f);
            _charOther.ForceShowEmotion(Constants.Emotions.Cool);
            yield return new WaitForSeconds(2.5f);
            _charHero.ShowText("Thanks!", 3.0f);
            _charHero.ForceShowEmotion(Constants.Emotions.Happy);
        }
        else if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_crystal_3))
        {
            _charOther.ShowText("Wind Crystal? Try the cave, it might just pop up there!", 3.0f);
            _charOther.ForceShowEmotion(Constants.Emotions.Cool);
            yield return new WaitForSeconds(2.5f);
            _charHero.ShowText("Thanks!", 3.0f);
            _charHero.ForceShowEmotion(Constants.Emotions.Happy);
        }
        else if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_crystal_4))
        {
            _charOther.ShowText("Water Crystal? You know you can find it in the cave, right?!", 3.0f);
            _charOther.ForceShowEmotion(Constants.Emotions.Cool);
            yield return new WaitForSeconds(2.5f);
            _charHero.ShowText("Thanks!", 3.0f);
            _charHero.ForceShowEmotion(Constants.Emotions.Happy);
        }
        else
        {
            // Same two-line requirement as the awkward banter list.
            _banter = DataGlobals.Instance.GetNonAwkwardBanter();
            _charHero.ShowText(_banter[0], 3.0f);
            _charHero.ForceShowEmotion(Constants.Emotions.Blush);
            yield return new WaitForSeconds(1.5f);
            _charOther.ShowText(_banter[1], 3.0f);
            _charOther.ForceShowEmotion(Constants.Emotions.Wink);
        }

		yield return new WaitForSeconds(4.25f);
	
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false);
        GuiGlobals.Instance.ShowWorldMap();
    	
        // With no companion there is nobody to give a reward, so only the popularity below is gained.
        if (_companionData != null)
        {
            // Random.Range with ints excludes the upper bound, so threshold is 0 to 99. A value of
            // 81 to 99 gives a giftable item, 61 to 80 EXP, 41 to 60 three popularity, 21 to 40 a
            // random droppable, and 0 to 20 one affinity point. With threshold 90 but no giftable
            // item, the first test fails and the EXP branch runs instead.
            int threshold = UnityEngine.Random.Range(0, 100);

            string gifty = PlayerGlobals.Instance.GetGiftableItem(_companionData.hero_class);

            if (threshold > 80 && gifty != null)
            {
                // Gift count is 1 to 4. The message appears only when storage accepts the items.
                int count = UnityEngine.Random.Range(1, 5);
                if (PlayerGlobals.Instance.AddItemToStorage(gifty, count))
                { GuiGlobals.Instance.ShowSimpleMessage(string.Format("[E68F8F]{0}[-] gave you x[B8FFC1]{1}[-] [E68F8F]{2}[-]!", _companionData.name, count, DataGlobals.Instance.GetEquipmentById(gifty).name)); }
            }
            else if (threshold > 60)
            {
                // The value returned by IncreaseRandomExp(1) fills the slot naming what the EXP
                // went to.
                GuiGlobals.Instance.ShowSimpleMessage(string.Format("Hanging out with [E68F8F]{0}[-] gave you EXP in [B8FFC1]{1}[-]!", _companionData.name, PlayerGlobals.Instance.IncreaseRandomExp(1)));
            }
            else if (threshold > 40)
            {
                GuiGlobals.Instance.ShowSimpleMessage(string.Format("The time you spent with [E68F8F]{0}[-] gave you a popularity boost!", _companionData.name));
                PlayerGlobals.Instance.AddPopularityPoints(3);
            }
            else if (threshold > 20)
            {
                string item = PlayerGlobals.Instance.GetRandomDroppable();
                // Count is 1 to 9. If storage refuses the items, only an affinity message is shown
                // and no points are added.
                int count = UnityEngine.Random.Range(1, 10);
                if (PlayerGlobals.Instance.AddItemToStorage(item, count))
                { GuiGlobals.Instance.ShowSimpleMessage(string.Format("[E68F8F]{0}[-] gave you x[B8FFC1]{1}[-] [E68F8F]{2}[-]!", _companionData.name, count, DataGlobals.Instance.GetEquipmentById(item).name)); }
                else
                { GuiGlobals.Instance.ShowSimpleMessage(string.Format("Your affinity with [E68F8F]{0}[-] increased a little bit", _companionData.name)); }
            }
            else
            {
                GuiGlobals.Instance.ShowSimpleMessage(string.Format("Your affinity with [E68F8F]{0}[-] grew even stronger!", _companionData.name));
                PlayerGlobals.Instance.AddAffinityPoints(_companionId, 1);
            }
        }

        // These two points are added on every hangout, with or without a companion, on top of any
        // reward above.
        PlayerGlobals.Instance.AddPopularityPoints(2);
	
        // Destroying the object triggers OnDisable, which adds the companion's usual affinity
        // point and clears the stored companion id.
        Destroy(gameObject);
	}

    /// <summary>
    /// The king's opening runs 22.5 seconds of waits. Only when Unlock(unlock_crystal_info) returns
    /// true does it open the world map, post the quest overlay and call CutscenePointGame; the
    /// object is destroyed either way.
    /// </summary>
    private IEnumerator _DisplayKingsMessage()
    {
        GuiGlobals.Instance.ShowMessageOverlay("There is someone here!");

        yield return new WaitForSeconds(0.5f);

        _charHero.ShowText("Hello, are you ok?", 1.0f);
        _charHero.ForceShowEmotion(Constants.Emotions.Shady);

        yield return new WaitForSeconds(1.0f);

        _charOther.ShowText("My name is King Plannet and my kingdom is in trouble", 2.0f);
        _charOther.ForceShowEmotion(Constants.Emotions.Sad);

        yield return new WaitForSeconds(2.0f);

        _charOther.ShowText("I need to find the Four Epic Crystals of Earth, Fire, Wind, and Water", 2.5f);

        yield return new WaitForSeconds(2.5f);

        _charOther.ShowText("I need to find the Four Epic Crystals of Earth, Fire, Wind, and Water", 2.5f);

        yield return new WaitForSeconds(2.5f);

        _charOther.ShowText("I heard the villagers know how to find them but I need to be close friends", 2.5f);

        yield return new WaitForSeconds(3.0f);

        _charOther.ShowText("Can you help me?", 2.5f);
        _charOther.ShowEmotion(Constants.Emotions.Sad);

        yield return new WaitForSeconds(5.0f);

        _charHero.ShowText("K", 1.5f);
        _charHero.ShowEmotion(Constants.Emotions.Nerd);

        yield return new WaitForSeconds(6.0f);

        if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_crystal_info))
        {
            GuiGlobals.Instance.ShowWorldMap();
            GuiGlobals.Instance.ShowMessageOverlay("The King has asked your help in obtaining the Four Crystals of Earth, Fire, Wind, and Water! Talk to heroes in the park who have Affinity Points of 5 or more to obtain information", true, null, true); 
            PlayerGlobals.Instance.CutscenePointGame();
        }
        
        Destroy(gameObject);
    }

    /// <summary>
    /// The king's ending, reached only after obtain_crystal_4 is set, runs 20 seconds of waits.
    /// </summary>
    private IEnumerator _DisplayKingsEnding()
    {
        GuiGlobals.Instance.ShowMessageOverlay("There is someone here!");

        yield return new WaitForSeconds(0.5f);

        // With &&, each removal is attempted only if the ones before it succeeded. The hand-over
        // line shows only when all four succeed, and the rest of the scene plays regardless.
        if (PlayerGlobals.Instance.RemoveItemFromStorage("earth_crystal00", 1) &&
            PlayerGlobals.Instance.RemoveItemFromStorage("fire_crystal00", 1) &&
            PlayerGlobals.Instance.RemoveItemFromStorage("wind_crystal00", 1) &&
            PlayerGlobals.Instance.RemoveItemFromStorage("water_crystal00", 1))
        {
            _charHero.ShowText("Here are the crystals", 2.0f);
            _charHero.ForceShowEmotion(Constants.Emotions.Nerd);
        }
         
        yield return new WaitForSeconds(4.0f);

        _charOther.ShowText("Yay, thank you! Our kingdom is no longer doomed!", 3.0f);
        _charOther.ForceShowEmotion(Constants.Emotions.Happy);

        yield return new WaitForSeconds(3.5f);

        _charOther.ShowText("Feel free to come visit Pixel Isle whenever you want to!", 3.0f);

        yield return new WaitForSeconds(6.0f);

        _charHero.ShowText("K", 1.5f);
        _charHero.ForceShowEmotion(Constants.Emotions.Cool);

        yield return new WaitForSeconds(6.0f);

        // The 9 affinity points for the king come only from this branch, since OnDisable skips
        // him.
        if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.finish_kings_quest))
        {
            GuiGlobals.Instance.ShowWorldMap();
            GuiGlobals.Instance.ShowMessageOverlay("You helped out the King and have unlocked Pixel Isle!", true, null, true); 
            PlayerGlobals.Instance.AddAffinityPoints(_companionId, 9);
            PlayerGlobals.Instance.CutscenePointGame();
        }

        Destroy(gameObject);

    }

    /// <summary>
    /// The queen's opening has the same shape as the king's, with unlock_spaceship_info as the step
    /// it sets. Its waits add up to 19 seconds.
    /// </summary>
    private IEnumerator _DisplayQueensMessage()
    {
        GuiGlobals.Instance.ShowMessageOverlay("There is someone here!");

        yield return new WaitForSeconds(0.5f);

        _charHero.ShowText("Hello, are you ok?", 1.0f);
        _charHero.ForceShowEmotion(Constants.Emotions.Shady);

        yield return new WaitForSeconds(1.0f);

        _charOther.ShowText("I am Queen Jellibean and I was on a trip when my spaceship broke down", 2.0f);

        yield return new WaitForSeconds(2.0f);

        _charOther.ShowText("I need 500,000 Gold to fix it or I can't get back home!", 2.5f);
        _charOther.ShowEmotion(Constants.Emotions.Sad);

        yield return new WaitForSeconds(2.5f);

        _charOther.ShowText("Please help me get the money for nothing tangible in return?", 2.5f);

        yield return new WaitForSeconds(6.0f);

        _charHero.ShowText("K", 1.5f);
        _charHero.ShowEmotion(Constants.Emotions.Nerd);

        yield return new WaitForSeconds(7.0f);

        if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_spaceship_info))
        {
            GuiGlobals.Instance.ShowWorldMap();
            GuiGlobals.Instance.ShowMessageOverlay("The Queen has asked your help in fixing her spacehip. Amass 500,000 Gold to pay for repairs and get back to her!", true, null, true); 
            PlayerGlobals.Instance.CutscenePointGame();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// The queen's ending runs 20.5 seconds of waits.
    /// </summary>
    private IEnumerator _DisplayQueensEnding()
    {
        GuiGlobals.Instance.ShowMessageOverlay("There is someone here!");

        yield return new WaitForSeconds(0.5f);

        // The hand-over line depends on SubtractGold returning true. The scene and the unlock
        // check below run either way.
        if (PlayerGlobals.Instance.SubtractGold(500000))
        {
            _charHero.ShowText("Here is the gold", 2.0f);
            _charHero.ForceShowEmotion(Constants.Emotions.Nerd);
        }
         
        yield return new WaitForSeconds(4.0f);

        _charOther.ShowText("Yay, thank you! Now I can fix my spaceship!", 3.0f);

        yield return new WaitForSeconds(4.0f);

        _charOther.ShowText("When I am able to return home please come visit!", 3.0f);
        _charOther.ForceShowEmotion(Constants.Emotions.Blush);

        yield return new WaitForSeconds(6.0f);

        _charHero.ShowText("K", 1.5f);
        _charHero.ShowEmotion(Constants.Emotions.Cool);

        yield return new WaitForSeconds(6.0f);

        // As with the king, the queen's 9 affinity points come only here.
        if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.finish_queens_quest))
        {
            GuiGlobals.Instance.ShowWorldMap();
            GuiGlobals.Instance.ShowMessageOverlay("You helped out the Queen! Yay!", true, null, true); 
            PlayerGlobals.Instance.AddAffinityPoints(_companionId, 9);
            PlayerGlobals.Instance.CutscenePointGame();
        }

        Destroy(gameObject);
    }
	
    /// <summary>
    /// Runs when the object is disabled or destroyed, including the Destroy at the end of each
    /// scene.
    /// </summary>
    void OnDisable()
    { 
        // The king and queen are left out so that their affinity only comes from the quest
        // rewards, and a scene with no companion has nobody to gain it.
        if (_companionId != null &&
            _companionId != "king00" && 
            _companionId != "queen00")
        {
            // Increase affection 
            PlayerGlobals.Instance.AddAffinityPoints(_companionId, 1);
        }

        // The local id and data are cleared only after the affinity step above has used them.
        PlayerGlobals.Instance.ResetCompanionId();
        _companionId = null;
        _companionData = null;
    }
}
