using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A customer. It walks along the street to the shop door, may come in (called and special ones
/// always do), picks a displayed item it likes, walks over and considers it, then takes it to the
/// register where the purchase is queued, pays and leaves; or leaves unhappy when nothing suits.
/// Scripted ones walk in and play their part in a shop event instead. A special one (starred) has
/// news for the player when clicked.
/// </summary>
public class CustomerCharacterObject : CharacterObject
{
	protected const float WALK_SPEED = 30f;
	protected const float STREET_Y = -80f;
	protected const float DOOR_Y = -56f;
	protected const float DECISION_TIME = 2f;

	private GenericCallback<CharacterObject> _onNearShop;
	private GenericCallback<CharacterObject> _onDestroy;
	private bool _isCalled;
	private bool _isScripted;
	private bool _isWaitingToPay;
	private bool _hasTalked;
	private float _speed = WALK_SPEED;
	private Vector3 _offset;

	public void Initialize(string id, GenericCallback<CharacterObject> onNearShop, GenericCallback<CharacterObject> onDestroy, bool isSpecial, bool isCalled, bool isScripted)
	{
		_id = id;
		_data = DataGlobals.Instance.GetCharacterDataById(id);
		_onNearShop = onNearShop;
		_onDestroy = onDestroy;
		_isSpecial = isSpecial;
		_isCalled = isCalled;
		_isScripted = isScripted;
		// A hero back from a finished mission comes in starred, to be clicked for its rewards.
		if (!isSpecial && !isScripted && PlayerGlobals.Instance._missionItems.Exists(m => m.heroId == id && m.daysLeft <= 0) &&
			!PlayerGlobals.Instance.IsOnScreen(_data.hero_class, _data.gender))
		{
			_isSpecial = isSpecial = true;
			PlayerGlobals.Instance.AddHeroToScreen(_data.hero_class, _data.gender);
		}
		_star.SetActive(isSpecial);
		_SetGraphicFromData();
		GetComponent<BoxCollider>().size = new Vector3(16f, 32f, 1f);
		_speed = WALK_SPEED * PlayerGlobals.Instance.GetPercentMoveRate();
		// Customers made while the shop is paused wait for it to open; scripted ones play at once.
		_isMoving = isScripted || !GuiGlobals.Instance.IsPaused();
		StartCoroutine(_Visit());
	}

	/// <summary>
	/// Shifts the customer and every spot it walks to, so a group stands apart.
	/// </summary>
	public void TranslateBy(float x, float y)
	{
		_offset += new Vector3(x, y, 0f);
		transform.localPosition += new Vector3(x, y, 0f);
	}

	/// <summary>
	/// The register is done with this customer (sold or refused): it says so and leaves.
	/// </summary>
	public void ContinueMoving(string msg)
	{
		ShowText(msg, 2.5f);
		_isWaitingToPay = false;
	}

	public void ContinueMoving(Constants.Emotions emo)
	{
		ForceShowEmotion(emo);
		_isWaitingToPay = false;
	}

	private IEnumerator _Visit()
	{
		float edge = GuiGlobals.Instance.ReturnShopWidthGridSize() * 10f + 220f;
		float side = (UnityEngine.Random.value < 0.5f) ? -1f : 1f;
		transform.localPosition = new Vector3(side * edge, STREET_Y, 0f) + _offset;
		yield return _WalkTo(new Vector3(0f, STREET_Y, 0f));
		if (_isScripted)
		{
			yield return _WalkTo(new Vector3(0f, 10f, 0f));
			yield return _Wait(1f);
			_PlayScript();
			yield break;
		}
		if (_onNearShop != null)
			_onNearShop(this);
		// Characters of another town only pass by.
		if (PlayerGlobals.Instance.IsCharacterInWorld(_id) &&
			(_isCalled || _isSpecial || UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentBuyRate()))
		{
			yield return _WalkTo(new Vector3(0f, DOOR_Y, 0f));
			yield return _Shop();
			yield return _WalkTo(new Vector3(0f, STREET_Y, 0f));
		}
		yield return _WalkTo(new Vector3(-side * edge, STREET_Y, 0f));
		if (_isSpecial)
			PlayerGlobals.Instance.RemoveHeroFromScreen(GetHeroClass(), GetHeroGender());
		if (_onDestroy != null)
			_onDestroy(this);
	}

	private IEnumerator _Shop()
	{
		ShelfItemObject item = _ChooseItem();
		if (item == null && _BuyFromBin())
			yield break;
		if (item == null)
		{
			ShowText("Nothing for me here...", 2f);
			ForceShowEmotion(Constants.Emotions.Sad);
			yield break;
		}
		string itemId = item.GetItemId();
		yield return _WalkTo(_InFrontOf(item.transform));
		// Sold while walking over: the same item may stand elsewhere.
		if (item.GetItemId() != itemId)
		{
			if (!PlayerGlobals.Instance.DoesAlternateItemExist(ref item, itemId))
			{
				ShowText(DataGlobals.Instance.GetRandomOutOfStockString(), 2f);
				yield break;
			}
			yield return _WalkTo(_InFrontOf(item.transform));
		}
		yield return _Wait(PlayerGlobals.Instance.GetSnapDecisionTime(DECISION_TIME));

		bool buys = UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentPurchaseRate();
		// Late in the day, some of the undecided buy anyway.
		if (!buys && GuiGlobals.Instance.GetDaytimePercent() >= ShelfItemObject.LAST_MINUTE)
			buys = UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetLastMinuteSalePercent();
		if (!buys || !_AcceptsPrice(item))
		{
			ShowEmotion(Constants.Emotions.Sad);
			yield break;
		}
		ShowEmotion(Constants.Emotions.Happy);
		Vector3 register = transform.parent.InverseTransformPoint(GuiGlobals.Instance.GetGridObject(0, 2).transform.position);
		yield return _WalkTo(new Vector3(register.x + 30f, register.y - 6f, 0f) - _offset);
		if (!PlayerGlobals.Instance.DoesDisplayItemStillExist(ref item, itemId))
		{
			ShowText(DataGlobals.Instance.GetRandomOutOfStockString(), 2f);
			yield break;
		}
		_isWaitingToPay = true;
		GuiGlobals.Instance.QueuePurchase(itemId, item, this);
		while (_isWaitingToPay)
			yield return null;
		yield return _Wait(1f);
	}

	/// <summary>
	/// With nothing on the shelves for it, the customer takes one item from the open bulk bin at
	/// the bin's share of its price; false when the bin is closed or empty.
	/// </summary>
	private bool _BuyFromBin()
	{
		string id = PlayerGlobals.Instance.IsBulkBinOn() ? PlayerGlobals.Instance.GetRandomBinItem() : null;
		if (id == null)
			return false;
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
		int price = Mathf.RoundToInt(data.GetCost() * PlayerGlobals.Instance.GetBinSellPercent());
		PlayerGlobals.Instance.RemoveBinItems(id, 1);
		PlayerGlobals.Instance.AddSessionItem(data.name, price);
		PlayerGlobals.Instance.AddGold(price);
		GuiGlobals.Instance.AnimateBin(string.Format("+{0}G", price));
		ShowEmotion(Constants.Emotions.Happy);
		return true;
	}

	/// <summary>
	/// A displayed item of a kind this customer likes, or now and then any item; null when none.
	/// </summary>
	protected virtual ShelfItemObject _ChooseItem()
	{
		return PlayerGlobals.Instance.GetPreferredDisplayItem(_id);
	}

	/// <summary>
	/// Whether the price puts this customer off; the register checks markups and dirt itself.
	/// </summary>
	protected virtual bool _AcceptsPrice(ShelfItemObject item)
	{
		return true;
	}

	/// <summary>
	/// The judge of a decoration contest scores the shop in the style it suits best; a visitor who
	/// ends the story praises it; a new manager just greets.
	/// </summary>
	private void _PlayScript()
	{
		switch (GetHeroClass())
		{
			case Constants.HeroClass.Noble:
				int score = 0;
				foreach (Constants.DecorationStyle style in Enum.GetValues(typeof(Constants.DecorationStyle)))
					score = Mathf.Max(score, PlayerGlobals.Instance.GetDecorationScore(style));
				ShowText("Let me judge this shop...", 3f);
				GuiGlobals.Instance.ShowContestText(score);
				break;
			case Constants.HeroClass.Merchant:
				ShowText("What a thriving shop!", 3f);
				GuiGlobals.Instance.ShowEndingText();
				break;
			default:
				ForceShowEmotion(Constants.Emotions.Happy);
				break;
		}
	}

	/// <summary>
	/// A special customer, clicked, first introduces its class, then opens a new action, then
	/// comes back from a finished mission with its rewards. The hint about starred customers
	/// holds the shop until one is clicked.
	/// </summary>
	private void OnClick()
	{
		if (!_isSpecial || _isScripted || GuiGlobals.Instance.IsSetupMode())
			return;
		if (GuiGlobals.Instance.IsPaused())
			GuiGlobals.Instance.UnpauseShop();
		if (_hasTalked)
			return;
		_hasTalked = true;
		_star.SetActive(false);
		Constants.HeroClass heroClass = GetHeroClass();
		if (PlayerGlobals.Instance.CheckCharacterUnlocks(heroClass) || PlayerGlobals.Instance.CheckActionUnlocks(heroClass) ||
			PlayerGlobals.Instance.TryCompleteHeroQuest(_id))
			ForceShowEmotion(Constants.Emotions.Happy);
		else if (!_TakePoll() && !_OfferMission())
			ShowText(string.Format("Hi {0}!", PlayerGlobals.Instance.GetPlayerName()), 2f);
	}

	/// <summary>
	/// The pollster asks a question the player has not answered yet; false when none is left.
	/// </summary>
	private bool _TakePoll()
	{
		string pollId = (GetHeroClass() == Constants.HeroClass.Pollster) ? DataGlobals.Instance.GetUnansweredPollId() : null;
		if (pollId == null)
			return false;
		List<string> poll = DataGlobals.Instance.GetPoll(pollId);
		GuiGlobals.Instance.ShowSimpleToggleMessage(pollId, poll[0], poll[1], poll[2], poll[3], poll[4], "Take a Poll!", _data.face_sprite, _OnPollClosed);
		return true;
	}

	private void _OnPollClosed(string pollId, int choice)
	{
		if (choice > 0)
			PlayerGlobals.Instance.AddChoice(pollId);
	}

	/// <summary>
	/// A hero with a mission, not away nor managing a shop, asks to be sent on it; false when none.
	/// </summary>
	private bool _OfferMission()
	{
		string missionId = DataGlobals.Instance.GetMissionIdByHero(_id);
		if (missionId == null || PlayerGlobals.Instance.IsHeroOnQuest(_id) || PlayerGlobals.Instance.IsHeroManaging(_id))
			return false;
		string reward = string.Empty;
		foreach (KeyValuePair<string, int> entry in DataGlobals.Instance.GetMissionById(missionId).RewardTable)
			reward += string.Format("{0}{1} x{2}", (reward.Length > 0) ? ", " : string.Empty, DataGlobals.Instance.GetEquipmentById(entry.Key).name, entry.Value);
		GuiGlobals.Instance.ShowMissionMessage(missionId, _data.face_sprite, reward, () => {
			if (PlayerGlobals.Instance.SendHeroOnMission(_id, missionId))
				ShowText("Off I go!", 2f);
		});
		return true;
	}

	private Vector3 _InFrontOf(Transform t)
	{
		Vector3 p = transform.parent.InverseTransformPoint(t.position);
		return new Vector3(p.x, p.y - 14f, 0f) - _offset;
	}

	/// <summary>
	/// Walks to a spot (shifted by the offset) at the customer's pace, halting while stopped.
	/// </summary>
	private IEnumerator _WalkTo(Vector3 target)
	{
		while (!_StepTowards(target + _offset, _speed))
			yield return null;
	}

	/// <summary>
	/// Waits for seconds of the time the customer is not stopped.
	/// </summary>
	private IEnumerator _Wait(float seconds)
	{
		while (seconds > 0f)
		{
			if (_isMoving)
				seconds -= Time.deltaTime;
			yield return null;
		}
	}
}
