/*
 * Runs the training-grounds window. On open it shows the player's character, the chosen training
 * item and the equipped weapon and armor, and on close it hides them and restores the previous GUI
 * mode and shop state. A train click spends an optional item and gold to raise one stat and
 * animates an experience bar through iTween callbacks. A level-up click spends gold and runs a
 * coroutine that raises flat stats in timed steps. Both actions disable the buttons first, and
 * their animations finish in _ResetItem, which clears the item, rewrites every stat label and
 * re-enables the buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A BaseWindow driven through the _OnAwake, _OnOpen, _OnBack and _OnClose hooks; SetTrainingItem,
/// RefreshWeapon and RefreshArmor are the public entry points for changing the chosen item and the
/// equipment slots.
/// </summary>
public class ContainerTrainingMenu : BaseWindow
{
	/// <summary>
	/// Root of the character picture; hair, clothing and the two stat markers are looked up as its
	/// children.
	/// </summary>
	private tk2dSprite _spriteSkin;
	private tk2dSprite _spriteHair;
	private tk2dSprite _spriteClothing;
	/// <summary>
	/// Marker objects under the character, switched on by _ShowIncreaseMessage to show which stat
	/// is being trained.
	/// </summary>
	private GameObject _spriteCardio;
	private GameObject _spriteStrength;
	/// <summary>
	/// Its children carry UIToggle components, and the name of the first one that is on picks the
	/// stat in _OnTrainClick.
	/// </summary>
	private Transform _categories;
	private UIButton _buttonTrain;
	private UIButton _buttonItem;
	private UILabel _itemLabel;
	private UILabel _costLabel;
	private tk2dSprite _itemSprite;
	/// <summary>
	/// Equipment id of the item chosen for the session, or null for none; SetTrainingItem sets it
	/// and _ResetItem clears it.
	/// </summary>
	private string _itemToUse;
	private UIButton _buttonLevel;
	private UILabel _levelCostLabel;

	private Transform _equipTransform;
	private UIButton _buttonWeapon;
	private UIButton _buttonArmor;
	private tk2dSprite _weaponSprite;
	private tk2dSprite _armorSprite;
	private UIButton _weaponUnequip;
	private UIButton _armorUnequip;

	private UIProgressBar _expBar;
	private UILabel _str;
	private UILabel _def;
	private UILabel _chrm;
	private UILabel _gold;
	private UILabel _hp;
	private UILabel _lvl;
	private const string NO_ITEM_LABEL = "No items will be used for this session";

	/// <summary>
	/// _LevelUpCoroutine runs its body only while this is null. StartCoroutine runs the body up to
	/// its first yield before the assignment returns, so the check sees the value from before the
	/// click, which _ResetItem puts back to null.
	/// </summary>
	private Coroutine _levelRoutine;
	private int _itemLevel = 1;
	/// <summary>
	/// Saved in _OnOpen so that _OnClose can restore the GUI mode that was active before.
	/// </summary>
	private Constants.MenuButton prevMode = Constants.MenuButton.None;

	// Use this for initialization
	public override void _OnAwake()
	{
		// Every child is found by name once. If a name is missing, Find returns null and the
		// following GetComponent call throws, so these names must match the window's hierarchy.
		_spriteSkin = transform.Find("GraphicCharacter").GetComponent<tk2dSprite>();
		_spriteHair = _spriteSkin.transform.Find("Hair").GetComponent<tk2dSprite>();
		_spriteClothing = _spriteSkin.transform.Find("Clothing").GetComponent<tk2dSprite>();
		_spriteStrength = _spriteSkin.transform.Find("STRENGTH").gameObject;
		_spriteCardio = _spriteSkin.transform.Find("HP").gameObject;
		_categories = transform.Find("TrainButtons");
		_buttonTrain = transform.Find("TrainButton").GetComponent<UIButton>();
		// Click handlers are registered only here, once per window instance.
		EventDelegate.Add(_buttonTrain.onClick, _OnTrainClick);
		_buttonItem = transform.Find("Item").GetComponent<UIButton>();
		EventDelegate.Add(_buttonItem.onClick, _OnItemClick);
		_itemSprite = _buttonItem.transform.Find("Sprite").GetComponent <tk2dSprite>();
		_itemLabel = _buttonItem.transform.Find("Label").GetComponent<UILabel>();

		_equipTransform = transform.Find("Equipment");
		_buttonWeapon = _equipTransform.Find("Weapon").GetComponent<UIButton>();
		_weaponSprite = _buttonWeapon.transform.Find("Sprite").GetComponent<tk2dSprite>();
		EventDelegate.Add(_buttonWeapon.onClick, _OnWeaponClick);
		_buttonArmor = _equipTransform.Find("Armor").GetComponent<UIButton>();
		_armorSprite = _buttonArmor.transform.Find("Sprite").GetComponent<tk2dSprite>();
		EventDelegate.Add(_buttonArmor.onClick, _OnArmorClick);
		_weaponUnequip = _equipTransform.Find("WeaponUnequip").GetComponent<UIButton>();
		EventDelegate.Add(_weaponUnequip.onClick, _OnWeaponUnequip);
		_armorUnequip = _equipTransform.Find("ArmorUnequip").GetComponent<UIButton>();
		EventDelegate.Add(_armorUnequip.onClick, _OnArmorUnequip);


		_costLabel = transform.Find("Cost").GetComponent<UILabel>();
		_expBar = transform.Find("ProgressBar").GetComponent<UIProgressBar>();
		_str = transform.Find("STR").GetComponent<UILabel>();
		_def = transform.Find("DEF").GetComponent<UILabel>();
		_chrm = transform.Find("CHRM").GetComponent<UILabel>();
		_gold = transform.Find("GOLD").GetComponent<UILabel>();
		_hp = transform.Find("HP").GetComponent<UILabel>();
		_lvl = transform.Find("LVL").GetComponent<UILabel>();
		_buttonLevel = transform.Find("LevelButton").GetComponent<UIButton>();
		_levelCostLabel = transform.Find("LevelCost").GetComponent<UILabel>();
		EventDelegate.Add(_buttonLevel.onClick, _OnClickLevelUp);
	}

	void OnUpdate()
	{
	}

	public override void _OnBack()
	{
		Close();
	}

	public override void _OnOpen()
	{
		// The current mode is read before it is overwritten with Training.
		prevMode = GuiGlobals.Instance.GetMode();
		GuiGlobals.Instance.SetMode(Constants.MenuButton.Training);
		// Each sprite is looked up by the name stored in the player's appearance data; hair also
		// takes the player's tint.
		_spriteSkin.spriteId = _spriteSkin.GetSpriteIdByName(PlayerGlobals.Instance.GetSelfSkin());
		_spriteHair.spriteId = _spriteHair.GetSpriteIdByName(PlayerGlobals.Instance.GetSelfHair());
		_spriteHair.color = PlayerGlobals.Instance.GetSelfHairColor();
		_spriteClothing.spriteId = _spriteClothing.GetSpriteIdByName(PlayerGlobals.Instance.GetSelfClothing());
		_spriteSkin.gameObject.SetActive(true);
		// The item slot is reset before its sprite is shown, so every session starts with the
		// placeholder and no item.
		_ResetItem();
		_itemSprite.gameObject.SetActive(true);
		RefreshArmor();
		_armorSprite.gameObject.SetActive(true);
		RefreshWeapon();
		_weaponSprite.gameObject.SetActive(true);

		// CompleteTutorial marks the tutorial as seen, so the welcome text appears on the first
		// open only.
		if (!PlayerGlobals.Instance.HasSeenTutorial("equip_tutorial"))
		{
			GuiGlobals.Instance.ShowMessageOverlay("Welcome to the training grounds! Here you can equip an armor piece and weapon to aid you in dungeons. Consuming an item to train may also give a chance of gaining additional stats", true, null, false);
			PlayerGlobals.Instance.CompleteTutorial("equip_tutorial");
		}
		// Paired with UnpauseShop in _OnClose.
		GuiGlobals.Instance.PauseShop();
		base._OnOpen();
	}

	/// <summary>
	/// The item and back buttons always follow enable; only the train and level buttons are held
	/// off at the level cap.
	/// </summary>
	private void _EnableButtons(bool enable = true)
	{
		// From level 20 both training and levelling stay disabled whatever enable is.
		if (PlayerGlobals.Instance.GetCharacterLevel() >= 20)
		{
			_buttonTrain.isEnabled = false;
		}
		else
		{
			_buttonTrain.isEnabled = enable;
		}
		_buttonItem.isEnabled = enable;
		_backButton.isEnabled = enable;

		if (PlayerGlobals.Instance.GetCharacterLevel() >= 20)
		{
			_buttonLevel.isEnabled = false;
			// At the cap this replaces the cost text that _ResetItem wrote just before calling
			// here.
			_costLabel.text = string.Format("[FFCF34]MAXED[-]G");
		}
		else
		{
			_buttonLevel.isEnabled = enable;
		}
		
	}

	private void _OnWeaponClick()
	{
		// Every click handler here first calls the overlay with empty text and false; this one
		// then opens the consumables list for weapons.
		GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
		GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Weapon, Constants.SpecialCategory.None, -1);
	}

	private void _OnWeaponUnequip()
	{
		// After the reset, the slot is redrawn, so it shows the placeholder.
		PlayerGlobals.Instance.ResetSelfWeapon();
		RefreshWeapon();
	}

	/// <summary>
	/// A null weapon id shows the qmark00 placeholder; otherwise the sprite named in the equipment
	/// data is used and made visible.
	/// </summary>
	public void RefreshWeapon()
	{
		string wepRef = PlayerGlobals.Instance.GetSelfWeapon();
		if (wepRef == null)
		{
			_weaponSprite.SetSprite("qmark00");
		}
		else
		{
			_weaponSprite.SetSprite(DataGlobals.Instance.GetEquipmentById(wepRef).sprite);
			_weaponSprite.gameObject.SetActive(true);
		}
	}

	private void _OnArmorClick()
	{
		GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
		GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Armor, Constants.SpecialCategory.None, -1);
	}
	/// <summary>
	/// Same as _OnWeaponUnequip, for the armor slot.
	/// </summary>
	private void _OnArmorUnequip()
	{
		PlayerGlobals.Instance.ResetSelfArmor();
		RefreshArmor();
	}
	/// <summary>
	/// Mirrors RefreshWeapon for the armor slot.
	/// </summary>
	public void RefreshArmor()
	{
		string armorRef = PlayerGlobals.Instance.GetSelfArmor();
		
		if (armorRef == null)
		{
			_armorSprite.SetSprite("qmark00");
		}
		else
		{
			
			_armorSprite.SetSprite(DataGlobals.Instance.GetEquipmentById(armorRef).sprite);
			_armorSprite.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Returns the window to idle. Rewriting each stat label from current values drops the arrows
	/// and gains that _LevelUpCoroutine appended.
	/// </summary>
	private void _ResetItem()
	{
		_itemSprite.SetSprite(_itemSprite.GetSpriteIdByName("qmark00"));
		_itemToUse = null;
		_itemLevel = 1;
		_itemLabel.text = NO_ITEM_LABEL;
		// Both cost labels show the same number, because _GetCostFormula returns the level
		// training cost.
		_costLabel.text = string.Format("Cost: [FFCF34]{0}[-]G", _GetCostFormula());
		_spriteCardio.SetActive(false);
		_spriteStrength.SetActive(false);
		_levelCostLabel.text = string.Format("Cost: [FFCF34]{0}[-]G", PlayerGlobals.Instance.GetLevelTrainingCost());

		// The bar stays hidden until _OnTrainClick shows it.
		_expBar.gameObject.SetActive(false);
		_str.text = string.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetStrBonusFlat());
		_def.text = string.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetDefBonusFlat());
		_chrm.text = string.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharmBonusFlat());
		_gold.text = string.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetGoldBonusFlat());
		_lvl.text = string.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharacterLevel());
		_hp.text = string.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharacterHP());
		_expBar.value = 0;
		// Clearing this lets the next level-up coroutine pass its guard.
		_levelRoutine = null;
		// Runs last so that at the level cap its MAXED text wins over the cost just written.
		_EnableButtons(true);
	}

	/// <summary>
	/// Training costs exactly what a level-up costs.
	/// </summary>
	private int _GetCostFormula()
	{
		return PlayerGlobals.Instance.GetLevelTrainingCost();
	}

	/// <summary>
	/// Undoes _OnOpen: hides the sprites it showed, restores prevMode and unpauses the shop.
	/// </summary>
	public override void _OnClose()
	{
		GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
		_spriteSkin.gameObject.SetActive(false);
		_itemSprite.gameObject.SetActive(false);
		_spriteStrength.SetActive(false);
		_spriteCardio.SetActive(false);
		_armorSprite.gameObject.SetActive(false);
		_weaponSprite.gameObject.SetActive(false);
		GuiGlobals.Instance.SetMode(prevMode);
		GuiGlobals.Instance.UnpauseShop();
		base._OnClose();
	}

	protected void _OnItemClick()
	{
		GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
		GuiGlobals.Instance.ShowTrainingItemMenu();
	}

	/// <summary>
	/// Only STRENGTH and HP have a marker; any other stat name hides both. The bar's label is
	/// hidden after 2 s, and 0.5 s later _ResetItem ends the session and re-enables the buttons.
	/// </summary>
	private IEnumerator _ShowIncreaseMessage(int amt, int bonus, string stat)
	{
		switch (stat)
		{
			case "STRENGTH":
				_spriteStrength.SetActive(true);
				_spriteCardio.SetActive(false);
				break;
			case "HP":
				_spriteStrength.SetActive(false);
				_spriteCardio.SetActive(true);
				break;
			default:
				_spriteStrength.SetActive(false);
				_spriteCardio.SetActive(false);
				break;
		}

		// The character's local position is taken through this window's transform into world
		// space, then through the UI camera into screen space, so the text appears at the
		// character.
		Vector3 wPos = _spriteSkin.transform.localPosition;
		wPos = transform.TransformPoint(wPos);
		wPos = GuiGlobals.Instance.GetUICamera().WorldToScreenPoint(wPos);

		GuiGlobals.Instance.ShowAnimatedText(string.Format("^cf6af{0} INCREASED!", stat), wPos, 1.25f, true);

		yield return new WaitForSeconds(2.0f);
		_expBar.transform.Find("Label").gameObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		_ResetItem();
	}

	/// <summary>
	/// iTween calls this by name as the onupdate target, so its name and float parameter must stay
	/// as they are. A value of 1 or more shows as empty: a value of 1.0 is set to 0.
	/// </summary>
	public void _UpdateBar(float value)
	{
		_expBar.value = value;
		if (_expBar.value >= 1.0f)
			_expBar.value = 0.0f;
	}

	/// <summary>
	/// y holds the target fill, and its whole part counts full wraps of the bar. For x 0.4 and y
	/// 2.3, it tweens 0.4→1, calls itself with (0, 1.3, 1), then tweens 0→1 and calls itself with
	/// (0, 0.3, 1), then tweens 0→0.3 and shows the label.
	/// </summary>
	private void _UpdateExpBar(Vector3 vecParams)
	{
		// x = from, y = to;
		int fullWraps = Mathf.FloorToInt(vecParams.y);
		float to = vecParams.y;
		if (fullWraps > 0)
			to = vecParams.y % fullWraps;
		if (fullWraps > 0)
		{
			var callParams = new Hashtable();
			callParams.Add("from", vecParams.x);
			callParams.Add("to", 1.0f);
			callParams.Add("time", 0.5f);
			callParams.Add("onupdate", "_UpdateBar");
			// iTween finds this completion method by name on this game object.
			callParams.Add("oncomplete", "_UpdateExpBar");
			// z set to 1 records that a wrap happened, so the final segment shows the label. Each
			// segment lasts 0.5 s.
			Vector3 compParams = new Vector3(0, vecParams.y - 1f, 1); // from, to
			callParams.Add("oncompleteparams", compParams);
			iTween.ValueTo(gameObject, callParams);
		}
		else
		{
			if (vecParams.z >= 1)
				_expBar.transform.Find("Label").gameObject.SetActive(true);
			// In this branch fullWraps is 0, so to equals y.
			iTween.ValueTo(gameObject, iTween.Hash("from", vecParams.x, "to", to, "time", 0.5f, "onupdate", "_UpdateBar"));
		}
	}

	/// <summary>
	/// Reads the current fraction and treats 1 or more as 0, snaps the bar to it, then animates it
	/// to the fraction reported for amt + bonus more points. It then starts the message coroutine.
	/// </summary>
	private void _IncreaseStrength(int amt, int bonus)
	{
		float expFrom = PlayerGlobals.Instance.GetStrPercent();
		if (expFrom >= 1)
			expFrom = 0.0f;
		_UpdateBar(expFrom);
		float expTo = PlayerGlobals.Instance.GetNewStrPercent(amt + bonus);
		_UpdateExpBar(new Vector3(expFrom, expTo, 0));
		StartCoroutine(_ShowIncreaseMessage(amt, bonus, "STRENGTH"));
	}
	/// <summary>
	/// Same steps as _IncreaseStrength, for defense.
	/// </summary>
	private void _IncreaseDef(int amt, int bonus)
	{
		float expFrom = PlayerGlobals.Instance.GetDefPercent();
		if (expFrom >= 1)
			expFrom = 0.0f;
		_UpdateBar(expFrom);
		float expTo = PlayerGlobals.Instance.GetNewDefPercent(amt + bonus);
		_UpdateExpBar(new Vector3(expFrom, expTo, 0));
		StartCoroutine(_ShowIncreaseMessage(amt, bonus, "DEFENSE"));
	}
	/// <summary>
	/// Same steps as _IncreaseStrength, for charm.
	/// </summary>
	private void _IncreaseCharm(int amt, int bonus)
	{
		float expFrom = PlayerGlobals.Instance.GetCharmPercent();
		if (expFrom >= 1)
			expFrom = 0.0f;
		_UpdateBar(expFrom);
		float expTo = PlayerGlobals.Instance.GetNewCharmPercent(amt + bonus);
		_UpdateExpBar(new Vector3(expFrom, expTo, 0));
		StartCoroutine(_ShowIncreaseMessage(amt, bonus, "CHARM"));
	}
	/// <summary>
	/// Same steps as _IncreaseStrength, for the gold bonus.
	/// </summary>
	private void _IncreaseGoldBonus(int amt, int bonus)
	{
		float expFrom = PlayerGlobals.Instance.GetGoldPercent();
		if (expFrom >= 1)
			expFrom = 0.0f;
		_UpdateBar(expFrom);
		float expTo = PlayerGlobals.Instance.GetNewGoldPercent(amt + bonus);
		_UpdateExpBar(new Vector3(expFrom, expTo, 0));
		StartCoroutine(_ShowIncreaseMessage(amt, bonus, "GOLD BONUS"));
	}
	/// <summary>
	/// The integer Random.Range excludes its upper bound, so each of the four stats has a
	/// one-in-four chance. Charm also adds a popularity point, and gold adds a fortune point.
	/// </summary>
	private void _IncreaseRandom(int amt, int bonus)
	{
		switch (Random.Range(0, 4))
		{
			case 0:
				HelperGlobals.Instance.SendMessage("Increasing STR", Constants.DebugType.Message);
				_IncreaseStrength(amt, bonus);
				break;
			case 1:
				HelperGlobals.Instance.SendMessage("Increasing DEF", Constants.DebugType.Message);
				_IncreaseDef(amt, bonus);
				break;
			case 2:
				HelperGlobals.Instance.SendMessage("Increasing CHARM", Constants.DebugType.Message);
				_IncreaseCharm(amt, bonus);
				PlayerGlobals.Instance.AddPopularityPoints(1);
				break;
			case 3:
				HelperGlobals.Instance.SendMessage("Increasing GOLD", Constants.DebugType.Message);
				_IncreaseGoldBonus(amt, bonus);
				PlayerGlobals.Instance.AddFortunePoints(1);
				break;
		}
	}

	/// <summary>
	/// A null id or a level of -1 clears the choice. The item is only remembered here; it is
	/// removed from storage when training or levelling.
	/// </summary>
	public void SetTrainingItem(string id, int level)
	{
		if (id == null || level == -1)
		{
			_ResetItem();
		}
		else
		{
			_itemToUse = id;
			_itemLevel = level;
			_itemSprite.spriteId = _itemSprite.GetSpriteIdByName(DataGlobals.Instance.GetEquipmentById(_itemToUse).sprite);
			GuiGlobals.Instance.HideSellablesMenu();
			_itemLabel.text = string.Format("1x [B7FFC1]{0}[-] will be removed from inventory\n", DataGlobals.Instance.GetEquipmentById(_itemToUse).name);

			// An exploration point is added each time an item is picked.
			PlayerGlobals.Instance.AddExplorationPoints(1);
		}
	}

	/// <summary>
	/// The item's rarity is the base bonus for a train click.
	/// </summary>
	private int _GetBonusScore(string item)
	{
		return DataGlobals.Instance.GetEquipmentById(item).rarity;
	}

	private IEnumerator _LevelUpCoroutine()
	{
		if (_levelRoutine == null)
		{
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.LevelUpEffect, _spriteSkin.transform);
			// Gains come from the current level. An odd level gives +1 strength. An even level
			// gives +1 defense and +1 charm. A multiple of 3 gives +1 gold. For example, level 6
			// gives defense, charm and gold, and level 7 gives strength only.
			int strUp = PlayerGlobals.Instance.GetCharacterLevel() % 2;
			int defUp = strUp > 0 ? 0 : 1;
			int charmUp = PlayerGlobals.Instance.GetCharacterLevel() % 2 == 0 ? 1 : 0;
			int goldUp = PlayerGlobals.Instance.GetCharacterLevel() % 3 == 0 ? 1 : 0;
			int strUpExp = 0;
			int defUpExp = 0;
			int charmUpExp = 0;
			int goldUpExp = 0;

			bool bonusGet = false;
			if (_itemToUse != null)
			{
				EquipmentData item = DataGlobals.Instance.GetEquipmentById(_itemToUse);
				// The chance is rarity × 20, kept to 0–80: rarity 3 gives 60, rarity 5 gives 80.
				// It is then passed through GetStatBonusPercent and compared with a roll of 0–99.
				int trainBonus = Mathf.Clamp(item.rarity * 20, 0, 80);
				trainBonus = PlayerGlobals.Instance.GetStatBonusPercent(trainBonus);
				if (Random.Range(0, 100) < trainBonus)
				{
					bonusGet = true;
					// Give some random bonus
					if (item.GetAugments().Count <= 0)
					{
						// Without augments, the roll gives defense for 0–19, strength for 20–39,
						// gold for 40–69 and charm for 70–99.
						int randomNum = Random.Range(0, 100);
						if (randomNum < 20)
						{
							defUpExp++;
						}
						else if (randomNum < 40)
						{
							strUpExp++;
						}
						else if (randomNum < 70)
						{
							goldUpExp++;
						}
						else
						{
							charmUpExp++;
						}
					}
					else
					{
						// Augments are taken in the order GetAugments yields them until one sets
						// bonusGet. defense and attack keys and unknown keys set it; goldUp and
						// charmUp do not. So goldUp, defUp, charmUp applies gold and defense but
						// not charm.
						bonusGet = false;
						foreach(KeyValuePair<string, int> augment in item.GetAugments())
						{
							if (bonusGet)
								continue;
							switch (augment.Key)
							{
								case "defUp":
								case "defense":
									// An integer range of 1 to value + 1 yields 1 through value.
									defUpExp += Random.Range(1, augment.Value + 1);
									bonusGet = true;
									break;
								case "atkUp":
								case "attack":
									strUpExp += Random.Range(1, augment.Value + 1);
									bonusGet = true;
									break;
								case "goldUp":
									goldUpExp += Random.Range(1, augment.Value + 1);
									break;
								case "charmUp":
									charmUpExp += Random.Range(1, augment.Value + 1);
									break;
								default:
									switch (Random.Range(0, 4))
									{
										case 0:
											strUpExp++;
											break;
										case 1:
											defUpExp++;
											break;
										case 2:
											goldUpExp++;
											break;
										default:
											charmUpExp++;
											break;
									}
									bonusGet = true;
									break;
							}
						}
						bonusGet = true;
					}

					// The item is spent only when the bonus roll succeeds, and the choice is
					// cleared when removal succeeds.
					if (PlayerGlobals.Instance.RemoveItemFromStorage(_itemToUse, 1))
					{
						_itemToUse = null;
					}
				}
			}

			// Every gain is capped to 0–1, so augment rolls add at most one point each, and a stat
			// gains at most 2 in total. For example, level 6 with a defense augment gives defense
			// +2.
			strUp = Mathf.Clamp(strUp, 0, 1);
			defUp = Mathf.Clamp(defUp, 0, 1);
			charmUp = Mathf.Clamp(charmUp, 0, 1);
			goldUp = Mathf.Clamp(goldUp, 0, 1);
			strUpExp = Mathf.Clamp(strUpExp, 0, 1);
			defUpExp = Mathf.Clamp(defUpExp, 0, 1);
			charmUpExp = Mathf.Clamp(charmUpExp, 0, 1);
			goldUpExp = Mathf.Clamp(goldUpExp, 0, 1);

			// Each stat step waits 0.5 s, reads the old value, applies the bonus and then the base
			// gain, and appends "-> new (+difference)" to its label. The sound plays only for a
			// base gain.
			int oldValue = 0;
			yield return new WaitForSeconds(0.5f);
			oldValue = PlayerGlobals.Instance.GetStrBonusFlat();
			PlayerGlobals.Instance.IncreaseFlatStr(strUpExp);
			if (strUp > 0)
			{
				PlayerGlobals.Instance.IncreaseFlatStr(strUp);
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER, 0);
			}
			_str.text += string.Format(" [E68F8F]->[-] [B8FFC1]{0}[-] [FFD035](+{1})[-]", PlayerGlobals.Instance.GetStrBonusFlat(), PlayerGlobals.Instance.GetStrBonusFlat() - oldValue);
			yield return new WaitForSeconds(0.5f);
			oldValue = PlayerGlobals.Instance.GetDefBonusFlat();
			PlayerGlobals.Instance.IncreaseFlatDef(defUpExp);
			if (defUp > 0)
			{
				PlayerGlobals.Instance.IncreaseFlatDef(defUp);
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER, 0);
			}
			_def.text += string.Format(" [E68F8F]->[-] [B8FFC1]{0}[-] [FFD035](+{1})[-]", PlayerGlobals.Instance.GetDefBonusFlat(), PlayerGlobals.Instance.GetDefBonusFlat() - oldValue);
			yield return new WaitForSeconds(0.5f);
			oldValue = PlayerGlobals.Instance.GetCharmBonusFlat();
			PlayerGlobals.Instance.IncreaseFlatCharm(charmUpExp);
			if (charmUp > 0)
			{
				PlayerGlobals.Instance.IncreaseFlatCharm(charmUp);
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER, 0);
			}
			_chrm.text += string.Format(" [E68F8F]->[-] [B8FFC1]{0}[-] [FFD035](+{1})[-]", PlayerGlobals.Instance.GetCharmBonusFlat(), PlayerGlobals.Instance.GetCharmBonusFlat() - oldValue);
			yield return new WaitForSeconds(0.5f);
			oldValue = PlayerGlobals.Instance.GetGoldBonusFlat();
			PlayerGlobals.Instance.IncreaseFlatGold(goldUpExp);
			if (goldUp > 0)
			{
				PlayerGlobals.Instance.IncreaseFlatGold(goldUp);
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER, 0);
			}
			_gold.text += string.Format(" [E68F8F]->[-] [B8FFC1]{0}[-] [FFD035](+{1})[-]", PlayerGlobals.Instance.GetGoldBonusFlat(), PlayerGlobals.Instance.GetGoldBonusFlat() - oldValue);
			yield return new WaitForSeconds(0.5f);
			// The level rises after the flat stats, so the HP label shows HP at the new level.
			PlayerGlobals.Instance.IncreaseCharacterLevel(1);
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER, 0);
			_hp.text += string.Format(" [E68F8F]->[-] [B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharacterHP());
			if (bonusGet)
			{
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_SLOW, 1);
				_hp.text += "\n[B8FFC1]Bonus EXP Get![-]";
			}
				

			yield return new WaitForSeconds(0.7f);
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE, 0);
			_lvl.text += string.Format(" [E68F8F]->[-] [B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharacterLevel());
			// The session is counted and an exploration point is added.
			PlayerGlobals.Instance.AddTotalTimesTrained(1);
			PlayerGlobals.Instance.AddExplorationPoints(1);

			yield return new WaitForSeconds(0.5f);
			yield return new WaitForSeconds(1.25f);
			// The waits total 4.95 s before the window resets; _ResetItem also re-enables the
			// buttons itself.
			_EnableButtons(true);
			_ResetItem();
		}
	}

	protected void _OnClickLevelUp()
	{
		GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
		// On success the buttons are disabled while the coroutine runs. On failure only the back
		// button is re-enabled.
		if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetLevelTrainingCost(), false))
		{
			_EnableButtons(false);
			_levelRoutine = StartCoroutine(_LevelUpCoroutine());
		}
		else
		{
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true, null);
			_backButton.isEnabled = true;
		}
	}

	protected void _OnTrainClick()
	{
		// The buttons are disabled and the bar is shown before any payment is checked.
		_EnableButtons(false);
		_expBar.gameObject.SetActive(true);
		int trainBonus = 0;
		int exp = 0;
		// The item is removed before gold is checked; a failed gold payment puts it back.
		if (_itemToUse != null && PlayerGlobals.Instance.RemoveItemFromStorage(_itemToUse, 1))
		{
			// A rarity-based bonus applies only when the item was actually removed.
			trainBonus = _GetBonusScore(_itemToUse);
		}
		else if (_itemToUse != null && !PlayerGlobals.Instance.RemoveItemFromStorage(_itemToUse, 1))
		{
			GuiGlobals.Instance.ShowSimpleMessage("Cannot use that item", true, null);
			// The item is gone, so it is cleared and the menu is usable again.
			_ResetItem();
			return;
		}

		if (PlayerGlobals.Instance.SubtractGold(_GetCostFormula(), false))
		{
			// Only the first child whose toggle is on is used; the break stops the loop there.
			foreach (Transform child in _categories)
			{
				if (child.GetComponent<UIToggle>().value)
				{
					// The integer range is trainBonus − 1 up to 3 × trainBonus, excluding the top,
					// and is floored at 0. Rarity 2 gives 1–5; rarity 0 gives Range(−1, 0), which
					// is −1 and becomes 0.
					trainBonus = Mathf.Max(0, Random.Range(trainBonus - 1, trainBonus * 3));
					// Range(−5, 5) yields −5 to 4, and the floor of 1 turns seven of those ten
					// values into 1, so exp is 1 with 70% odds and otherwise 2, 3 or 4.
					exp = Mathf.Max(1, Random.Range(-5, 5));
					switch (child.name)
					{
						// Strength trains strength, Cardio trains defense, and any other toggle
						// trains a random stat.
						case "Strength":
							_IncreaseStrength(exp, trainBonus);
							break;
						case "Cardio":
							_IncreaseDef(exp, trainBonus);
							break;
						default:
							_IncreaseRandom(exp, trainBonus);
							break;
					}
					break;
				}
			}
			// Counted once per paid session, whether or not a toggle was on.
			PlayerGlobals.Instance.AddTotalTimesTrained(1);
			PlayerGlobals.Instance.AddExplorationPoints(1);
		}
		else
		{
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true, null);
			if (_itemToUse != null)
			{
				// The item removed above is given back because the session was not paid.
				PlayerGlobals.Instance.AddItemToStorage(_itemToUse, 1);
			}
			// Nothing was trained: the bar goes and the buttons come back.
			_expBar.gameObject.SetActive(false);
			_EnableButtons(true);
		}
	}
}
