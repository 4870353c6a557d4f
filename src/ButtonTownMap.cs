/*
 * Drives the town map window, which shows a different set of buttons depending on whether the
 * current world's category is "shop", "dungeon"/"cave" or "park". _OnAwake looks up every child
 * control once by hierarchy path, and _OnOpen clears the prepare screen and then builds dungeon or
 * character buttons from the public templates, wiring each to a handler through an EventDelegate
 * that names the method as a string. Entering a dungeon either opens the prepare pane, where belt
 * items, pets, equipment and a buff are chosen, or charges the fee and loads the puzzle at once.
 * Scene changes go through SceneManager.LoadScene followed by a coroutine that waits one frame
 * before starting the shop, puzzle, contest or ending. Player state is read and changed through
 * PlayerGlobals, static data comes from DataGlobals, and menus and messages go through GuiGlobals.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Window behind the town map; BaseWindow calls the _OnAwake, _OnOpen, _OnClose and _OnBack
/// overrides.
/// </summary>
public class ButtonTownMap : BaseWindow
{
	public GameObject DungeonButton;
	public GameObject CharacterButton;
	public GameObject BagButton;
	public UISprite BagPreviewGrid;

	// shop
	protected UIButton _purchaseButton;
	protected UIButton _yourShopButton;
	protected UIButton _yourBagButton;

	/// <summary>
	/// Unused by the shown code; the live dungeon buttons exist only as children of
	/// _dungeonTransform, created in _OnOpen and destroyed there and in _OnClose.
	/// </summary>
	protected List<UIButton> _dungeonButtons;
	protected Transform _dungeonTransform;
	protected Transform _charTransform;
	
    protected UILabel _costLabel;
    protected UILabel _yourShopName;
    
    // prepare scene
    protected BaseWindow _panePrepare;
	protected Transform _paneBelt;
	protected Transform _panePets;
	/// <summary>
	/// Slots in the same order as PlayerGlobals.GetItemsBrought, so slot i shows the i-th brought
	/// item in UpdatePrepareBeltText.
	/// </summary>
	protected List<ButtonPrepareScreen> _beltItems;
	protected List<ButtonPreparePet> _activePets;
	/// <summary>
	/// Index into _activePets of the slot that opened the collections menu; -1 means no slot is
	/// waiting for AddCompanion.
	/// </summary>
	private int _currentPetButtonIndex = -1;
	protected UILabel _buffDesc;
	protected UILabel _titleBuff;
	protected UILabel _titleBelt;
	protected UILabel _titlePets;
    protected UIButton _addItemButton;
    protected UIButton _finishPrepButton;
    protected UIButton _armor, _weapon;
	protected tk2dSprite _armorSprite;
	protected tk2dSprite _weaponSprite;
    protected UIButton _buff;
    protected tk2dSprite _buffSprite;

	// inventory bag
	protected BaseWindow _paneBag;
	protected UIScrollView _bagScrollview;
	protected UIGrid _bagGrid;
	/// <summary>
	/// Filled again from the owned bags on each _OnYourBagClick.
	/// </summary>
	protected List<UIButton> _buttonBags;
	protected UILabel _bagName;
	protected UILabel _bagDesc;
	/// <summary>
	/// Created empty and not read elsewhere in this class; _ShowBagPreview parents its tiles
	/// directly under _goBag.
	/// </summary>
	protected List<UISprite> _bagPreview;
	protected GameObject _goBag;

	// info pane
	protected Transform _paneInfo;
	protected UILabel _leftInfo;
	protected UILabel _rightInfo;

	// town event
	protected GameObject _yourBagArrow;
	
    /// <summary>
    /// Every lookup here uses Transform.Find on a fixed path, so renaming or moving a child in the
    /// prefab makes Find return null and the next GetComponent call throw. Click handlers are
    /// registered once here and stay for the life of the window.
    /// </summary>
    public override void _OnAwake()
    {
    	/**** shop button ****/
    	_purchaseButton				= transform.Find("Purchase").GetComponent<UIButton>();
    	EventDelegate.Add(_purchaseButton.onClick, new EventDelegate.Callback(_OnPurchaseClick));
    	_costLabel					= _purchaseButton.transform.Find("Cost").GetComponent<UILabel>();
    	
    	_yourShopButton				= transform.Find("YourShop").GetComponent<UIButton>();
    	EventDelegate.Add(_yourShopButton.onClick, new EventDelegate.Callback(_OnYourShopClick));

        _yourBagButton			    = transform.Find("YourBag").GetComponent<UIButton>();
    	_yourBagArrow				= _yourBagButton.transform.Find("Arrow").gameObject;
        EventDelegate.Add(_yourBagButton.onClick, new EventDelegate.Callback(_OnYourBagClick));
    	
    	_yourShopName				= _yourShopButton.transform.Find("Label").GetComponent<UILabel>();
    	
    	/**** dungeon buttons ****/
    	_dungeonButtons				= new List<UIButton>();
    	_dungeonTransform			= this.transform.Find("DungeonButtons");
    	_charTransform				= this.transform.Find("CharButtons");
    	
    	/**** prepare screen ****/
    	Transform panePrep			= this.transform.Find("Panel_Prepare");
    	_panePrepare				= panePrep.GetComponent<BaseWindow>();
    	_finishPrepButton			= panePrep.Find("ReadyButton").GetComponent<UIButton>();
    	EventDelegate.Add(_finishPrepButton.onClick, new EventDelegate.Callback(_OnFinishedPrepareClick));

        _paneBag                    = this.transform.Find("Panel_Bag").GetComponent<BaseWindow>();
        _bagScrollview              = _paneBag.transform.Find("Panel").GetComponent<UIScrollView>();
        _bagGrid                    = _bagScrollview.transform.Find("Grid").GetComponent<UIGrid>();
        _buttonBags                 = new List<UIButton>();
        _bagName                    = _paneBag.transform.Find("Name").GetComponent<UILabel>();
        _bagDesc                    = _paneBag.transform.Find("Desc").GetComponent<UILabel>();

        _paneBelt					= panePrep.Find("Belt");
        _panePets					= panePrep.Find("Pets");
        _addItemButton				= panePrep.Find("AddButton").GetComponent<UIButton>();
        EventDelegate.Add(_addItemButton.onClick, new EventDelegate.Callback(_OnAddItemClick));
        _titlePets					= panePrep.Find("Accents/TitlePets").GetComponent<UILabel>();
        _titleBelt					= panePrep.Find("Accents/TitleBelt").GetComponent<UILabel>();
				
		// items
		_beltItems					= new List<ButtonPrepareScreen>();
		// Belt children must be named BeltItem0 to BeltItemN-1 with no gaps, because the loop asks
		// for one name per child index; each slot reports its item id back through
		// _OnBeltCallbackClicked.
		for (int i=0; i<_paneBelt.childCount; i++)
		{
			_beltItems.Insert(_beltItems.Count, _paneBelt.Find("BeltItem"+i).GetComponent<ButtonPrepareScreen>());
			_beltItems[i].SetCallback(new GenericCallback<string>(_OnBeltCallbackClicked));
		}
				
		// pets
		_activePets					= new List<ButtonPreparePet>();
		// The same naming rule holds for pets: Companion0 onward, one per child of Pets, each with
		// an add and a remove callback.
		for (int i=0; i<_panePets.childCount; i++)
		{
			_activePets.Insert(_activePets.Count, _panePets.Find("Companion"+i).GetComponent<ButtonPreparePet>());
			_activePets[i].SetAddCallback(new GenericCallback<ButtonPreparePet>(_OnPetCallbackClicked));
			_activePets[i].SetRemoveCallback(new GenericCallback<ButtonPreparePet>(_OnPetRemoveClicked));
		}

        // buffs
        _armor						= panePrep.Find("Buffs/Armor").GetComponent<UIButton>();
		_armorSprite				= _armor.transform.Find("Sprite").GetComponent<tk2dSprite>();
        EventDelegate.Add(_armor.onClick, new EventDelegate.Callback(_OnArmorClicked));
        _weapon						= panePrep.Find("Buffs/Weapon").GetComponent<UIButton>();
        _weaponSprite				= _weapon.transform.Find("Sprite").GetComponent<tk2dSprite>();
        EventDelegate.Add(_weapon.onClick, new EventDelegate.Callback(_OnWeaponClicked));
        _buff						= panePrep.Find("Buffs/Buff").GetComponent<UIButton>();
        EventDelegate.Add(_buff.onClick, new EventDelegate.Callback(_OnBuffClicked));
        _buffDesc					= panePrep.Find("Buffs/Desc").GetComponent<UILabel>();
        _buffSprite					= _buff.transform.Find("Sprite").GetComponent<tk2dSprite>();

        // Bag preview
        _goBag						= _paneBag.transform.Find("Accents/BagPreviewBG/BagPreview").gameObject;
        _bagPreview					= new List<UISprite>();

        // info pane
        _paneInfo                   	= transform.Find("InfoPane");
        _leftInfo						= _paneInfo.Find("InfoLeft").GetComponent<UILabel>();
        _rightInfo						= _paneInfo.Find("InfoRight").GetComponent<UILabel>();
    }
    
    private void ShowInfoPane(bool show=true)    
    {
        _paneInfo.gameObject.SetActive(show);
    }
    
    /// <summary>
    /// Clicking a filled belt slot hands that item id back to PlayerGlobals; the slot display is
    /// refreshed only by a later call to UpdatePrepareBeltText.
    /// </summary>
    private void _OnBeltCallbackClicked(string id)
    {
		PlayerGlobals.Instance.ReturnItemBrought(id);
    }
    
    /// <summary>
    /// Remembers which of the pet slots was clicked, so that AddCompanion, called once a pet is
    /// picked in the collections menu, knows which slot to fill.
    /// </summary>
    private void _OnPetCallbackClicked(ButtonPreparePet script)
    {
    	_currentPetButtonIndex = _activePets.IndexOf(script);
    	GuiGlobals.Instance.ShowCollectionsMenu(Constants.CollectionButton.Pets);
    }
    
    /// <summary>
    /// A slot with a null id is empty, so nothing is stopped; otherwise the pet is stopped and the
    /// slot goes back to the placeholder text and qmark00 sprite.
    /// </summary>
    private void _OnPetRemoveClicked(ButtonPreparePet script)
    {
    	if (script.GetId() == null) return;

    	PlayerGlobals.Instance.StopPet(script.GetId());
    	script.SetText(null, "No Companion Selected", "qmark00", string.Empty);
    	_currentPetButtonIndex = -1;
    }
    
    /// <summary>
    /// Fills the slot chosen in _OnPetCallbackClicked with the pet's name, category sprite and
    /// power, then marks the pet as used. It does nothing when no slot is pending or the id has no
    /// PetData.
    /// </summary>
    public void AddCompanion(string id)
    {
    	// Only slot indices 0 to 3 are accepted, so -1, the value meaning no slot is pending,
    	// skips the update.
    	if (_currentPetButtonIndex >= 0 && _currentPetButtonIndex < 4)
    	{
			PetData data = DataGlobals.Instance.GetPetDataById(id);
			if (data != null)
			{
				_activePets[_currentPetButtonIndex].SetText(id, data.name, data.category, string.Format("Pet Power: {0}", data.power));
				PlayerGlobals.Instance.UsePet(id);
			}
		}
    }
    	
	/// <summary>
	/// Opens the consumables picker only while the belt has a free slot; for example, a belt size
	/// of 3 with 3 items brought does nothing.
	/// </summary>
	private void _OnAddItemClick()
	{
		if (PlayerGlobals.Instance.GetBeltSize() > PlayerGlobals.Instance.GetItemsBrought().Count)
			GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Other, Constants.SpecialCategory.None, -1);
	}
	
	/// <summary>
	/// Brings the brought items within the current belt size and redraws the belt slots.
	/// </summary>
	private void _ResetBelt()
	{
		// kick out items from player, if any, and update the prepare belt

		int size = PlayerGlobals.Instance.GetBeltSize();
		List<string> brought = PlayerGlobals.Instance.GetItemsBrought();
		
		// Removes from the end: with a belt size of 3 and 5 items brought, index 4 is returned
		// first and then index 3, and the first three items stay in their slots.
		while (brought.Count > size)
		{
		    PlayerGlobals.Instance.ReturnItemBrought(brought.Count-1);
		}
		
		UpdatePrepareBeltText();
	}
	
	/// <summary>
	/// Stops every active pet and resets each slot's display, including slots that were already
	/// empty, then clears any pending slot choice.
	/// </summary>
	private void _ResetPets()
	{
		PlayerGlobals.Instance.StopPets();
		foreach (ButtonPreparePet button in _activePets)
		{
			button.SetText(null, "No Companion Selected", "qmark00", string.Empty);
		}
		_currentPetButtonIndex = -1;
	}
    
    /// <summary>
    /// Runs at the start of each _OnOpen, so the dungeon item, belt and pets never carry over from
    /// an earlier visit. The bag arrow is hidden here and shown again only if _UpdateBagText runs
    /// later in that open.
    /// </summary>
    private void _ResetPrepareScreen()
    {
        // unequip items
        PlayerGlobals.Instance.ResetDungeonItem();
        _ResetBelt();
    	_ResetPets();
        _yourBagArrow.SetActive(false);
    }
    
    /// <summary>
    /// Rebuilds the buff description and the buff, weapon and armor icons from the player's current
    /// dungeon item and equipment. Each part that is set adds one line to _buffDesc, in the order
    /// buff, weapon, armor; unset weapon or armor icons are reset to qmark00 and hidden.
    /// </summary>
    public void UpdatePrepareBuffText()
    {
    	string id		= PlayerGlobals.Instance.GetDungeonItem();

        // The buff icon starts as a hidden placeholder and the text starts empty, so the later
        // branches only append and an unset dungeon item leaves nothing behind.
        _buffSprite.SetSprite(_buffSprite.GetSpriteIdByName("qmark00"));
        _buffSprite.gameObject.SetActive(false);
        _buffDesc.text	= string.Empty;

    	// The buff line shows the description of the ConsumePower that the item's consume_type
    	// points to.
    	if (id != null)
    	{
    		EquipmentData data 		= DataGlobals.Instance.GetEquipmentById(id);
			ConsumePower power 		= DataGlobals.Instance.GetConsumePowerById(data.consume_type);
			_buffDesc.text			+= string.Format("[ffcc00]Buff Bonus:[-] {0}\n", power.desc);
			_buffSprite.SetSprite(_buffSprite.GetSpriteIdByName(data.sprite));
			_buffSprite.gameObject.SetActive(true);
		}
		
		// Each weapon augment is written as "key:value " after a yellow Weapon Bonus tag, and the
		// line ends with a newline so the armor line begins on its own line.
		if (PlayerGlobals.Instance.GetSelfWeapon() != null)
		{
    		EquipmentData data 		= DataGlobals.Instance.GetEquipmentById(PlayerGlobals.Instance.GetSelfWeapon());
    		_weaponSprite.SetSprite(data.sprite);
    		_weaponSprite.gameObject.SetActive(true);
            _buffDesc.text			+= string.Format("[ffcc00]Weapon Bonus[-] ");
    		foreach (KeyValuePair<string, int> kvp in data.GetAugments()) {
	            _buffDesc.text		+= string.Format("{0}:{1} ", kvp.Key, kvp.Value);
	        }
            _buffDesc.text			+= "\n";
		}
		else
		{
			_weaponSprite.SetSprite("qmark00");
			_weaponSprite.gameObject.SetActive(false);
		}
		
		// The armor line is built like the weapon line but has no trailing newline, since it is
		// the last line of the text.
		if (PlayerGlobals.Instance.GetSelfArmor() != null)
		{
    		EquipmentData data 		= DataGlobals.Instance.GetEquipmentById(PlayerGlobals.Instance.GetSelfArmor());
    		_armorSprite.SetSprite(data.sprite);
			_armorSprite.gameObject.SetActive(true);
			_buffDesc.text			+= string.Format("[ffcc00]Armor Bonus[-] ");
    		foreach (KeyValuePair<string, int> kvp in data.GetAugments()){
    			_buffDesc.text		+= string.Format("{0}:{1} ", kvp.Key, kvp.Value);
			}
		}
		else
		{
			_armorSprite.SetSprite("qmark00");
			_armorSprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows brought item i in belt slot i and hides the slots beyond the item count, then updates
	/// the BELT count title and the add button.
	/// </summary>
	public void UpdatePrepareBeltText()
	{
		// update belt items
		List<string> items 	= PlayerGlobals.Instance.GetItemsBrought();
		EquipmentData equipmentData;
		
		int index			= 0;
		// A separate index runs alongside the foreach, so _beltItems[index] is the same slot as
		// button.
		foreach (ButtonPrepareScreen button in _beltItems)
		{
			if (index < items.Count)
			{
				equipmentData				= DataGlobals.Instance.GetEquipmentById(items[index]);
				_beltItems[index].SetText(items[index], equipmentData.name, equipmentData.sprite, equipmentData.desc);
				_beltItems[index].gameObject.SetActive(true);
			}
			else
			{
				_beltItems[index].gameObject.SetActive(false);
			}
			
			index++;
		}

		int size				= PlayerGlobals.Instance.GetBeltSize();
		_titleBelt.text			= string.Format("[FF8300]BELT[-] {0}/{1}", items.Count, size);
		
		// For example, 2 items with a belt size of 3 shows "BELT 2/3" and keeps the add button
		// enabled; a belt size of 0 disables it even though 0 items brought is not full.
		if (items.Count >= size || size == 0)
			_addItemButton.isEnabled	= false;
		else
			_addItemButton.isEnabled	= true;
	}

	public string GetShopName()
	{
		return _yourShopName.text;
	}

	/// <summary>
	/// Rebuilds the window for the current world. The shop branch shows either your-shop or
	/// purchase, the dungeon and cave branch builds one button per unlocked dungeon, and the park
	/// branch may start a story cutscene and builds one button per friend. A category outside these
	/// three gets only the reset and the hidden info pane.
	/// </summary>
	public override void _OnOpen()
	{
	    WorldData worldData                   			= DataGlobals.Instance.GetCurrentWorldData();

		// Reset comes before the branches because the dungeon branch may show the bag arrow again
		// and this call hides it.
		_ResetPrepareScreen();
		
		// In a shop world the bag button is always hidden; on an event of type Ending both shop
		// buttons are hidden as well.
		if (worldData.category == "shop")
		{
		    // your bag button
		    _yourBagButton.gameObject.SetActive(false);

            // shop button
			if (GuiGlobals.Instance.GetTodaysEvent() != null && GuiGlobals.Instance.GetTodaysEvent().EventType == Constants.EventCategory.Ending)
			{
                // The Ending check comes first, so on that day neither button shows, whether or
                // not the shop has been bought.
                _yourShopButton.gameObject.SetActive(false);
                _purchaseButton.gameObject.SetActive(false);
			}
			else if (PlayerGlobals.Instance.IsQuestUnlocked(worldData.shop_unlock))
			{
                // The label takes the stored world name when there is one; with none and an empty
                // label it falls back to "<player name>'s Shop" after a warning, and a label
                // already filled by an earlier open is kept.
                string shopName              = PlayerGlobals.Instance.GetWorldName();
                if (shopName != null && shopName != string.Empty)
                {
                    _yourShopName.text          = shopName;
                }
                else if (_yourShopName.text == null || _yourShopName.text == string.Empty)
                {
                    HelperGlobals.Instance.SendMessage("Shop name is null", Constants.DebugType.Warning);
                    _yourShopName.text   = string.Format("{0}'s Shop", PlayerGlobals.Instance.GetPlayerName());
                }

                _yourShopButton.gameObject.SetActive(true);
                _purchaseButton.gameObject.SetActive(false);
			}
			else // not purchased yet
			{
                // The purchase price passes the world's base cost through
                // GetUpdatedStorefrontCost, and "{0:n0}" formats it with group separators, such as
                // 12,500.
                _yourShopButton.gameObject.SetActive(false);
			    _purchaseButton.gameObject.SetActive(true);
			    _costLabel.text					= string.Format("{0:n0}",PlayerGlobals.Instance.GetUpdatedStorefrontCost(worldData.GetCost()));
			}
		}
		else if (worldData.category == "dungeon" || worldData.category == "cave")
		{
            // Neither shop button appears in dungeon or cave worlds.
            _yourShopButton.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(false);
		    
		    // your bag button
		    if (PlayerGlobals.Instance.GetOwnedBags().Count > 1)
		    {
		        // The bag button is shown before _UpdateBagText runs, because that method shows
		        // the arrow only when the button's activeSelf is true.
		        _yourBagButton.gameObject.SetActive(true);
	            _UpdateBagText();
		    }
		    else _yourBagButton.gameObject.SetActive(false);
		
			// Old buttons are destroyed first so repeated opens do not stack duplicates under
			// DungeonButtons.
			HelperGlobals.Instance.DestroyAllChildren(_dungeonTransform);
			foreach (string id in worldData.GetDungeons())
			{
				DungeonData dungeonData 	= DataGlobals.Instance.GetDungeonDataById(id);
				// Dungeons whose unlock quest is not done get no button at all.
				if (PlayerGlobals.Instance.IsQuestUnlocked(dungeonData.unlock))
				{
                    // These four checks hide a cave dungeon button once a matching crystal unlock
                    // is held; the first one hides cave_dungeon only while obtain_crystal_1 is
                    // held without unlock_cave_dungeon.
                    if (id == "cave_dungeon" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_1) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave_dungeon))
                        continue;

                    if (id == "cave_dungeon00" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_2))
                        continue;

                    if (id == "cave_dungeon01" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_3))
                        continue;

                    if (id == "cave_dungeon02" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_4))
                        continue;

					// The child is named after the dungeon id, and the hover callbacks receive
					// that name, which is how _OnHoverDungeonButton finds the dungeon data.
					GameObject go 					= NGUITools.AddChild(_dungeonTransform.gameObject, DungeonButton);
					go.name							= id;
					UILabel costLabel				= go.transform.Find("Cost").GetComponent<UILabel>();
					UILabel nameLabel				= go.transform.Find("Label").GetComponent<UILabel>();

                    // A dungeon with cost 0 shows FREE ENTRY; otherwise the shown price is the
                    // cost after GetUpdatedDungeonCost, which is also the amount
                    // _OnFinishedPrepareClick charges.
                    costLabel.text                  = (dungeonData.GetCost() > 0) ? string.Format("{0:n0}",PlayerGlobals.Instance.GetUpdatedDungeonCost(dungeonData.GetCost())) : "FREE ENTRY";
					nameLabel.text					= dungeonData.name;
					HoverScript hover     			= go.GetComponent<HoverScript>();
					hover.SetHoverCallbacks(go.name, new GenericCallback<string>(_OnHoverDungeonButton), new GenericCallback<string>(_OnHoverOutDungeonButton));
					Transform circles				= go.transform.Find("Circles");
					
					// The player's power is the sum of the strength and defense bonuses and the
					// attack and defense of the equipped weapon and armor, compared with a target
					// of the dungeon level times 2.8, rounded.
					int temp_pow					= PlayerGlobals.Instance.GetStrBonus() + PlayerGlobals.Instance.GetDefBonus() + PlayerGlobals.Instance.GetSelfWeaponAttack() + PlayerGlobals.Instance.GetSelfArmorDefense();
					int ex							= Mathf.RoundToInt(dungeonData.Level * 2.8f);
                    // The result is a tier from 1 to 3. For a level 5 dungeon the target is 14:
                    // power 20 gives tier 1, power 13 gives tier 2 (13 is not below 12), and power
                    // 10 gives tier 3. A target of 0 always gives tier 1.
                    if (temp_pow > ex || ex == 0)
                        temp_pow                    = 1;
                    else if (temp_pow < ex - 2)
                        temp_pow                    = 3;
                    else
                        temp_pow                    = 2;

					GameObject circle				= null;
					// The circle children must be named 1, 2 and 3. The first tier circles are
					// colored green, yellow or red for tiers 1, 2 or 3, the rest are white, and
					// all three are shown; tier 2 gives two yellow circles and one white.
					for (int i=1; i<=3; i++)
					{
						circle						= circles.Find(i.ToString()).gameObject;
						if (temp_pow == 1 && i <= temp_pow)
						{
							circle.GetComponent<UISprite>().color = Color.green;
						}
						else if (temp_pow == 2 && i <= temp_pow)
						{
							circle.GetComponent<UISprite>().color = Color.yellow;
						}
						else if (temp_pow == 3 && i <= temp_pow)
						{
							circle.GetComponent<UISprite>().color = Color.red;
						}
						else
						{
							circle.GetComponent<UISprite>().color = Color.white;
						}
                        circle.gameObject.SetActive(true);
					}

					// The EventDelegate finds _OnDungeonClick by its name as a string, and
					// parameters 0 and 1 map to its dungeonId and tier arguments, so renaming the
					// method or changing its arguments breaks every dungeon button.
					EventDelegate eventDelegate 	= new EventDelegate(this, "_OnDungeonClick");
					eventDelegate.parameters[0].value = id;
                    eventDelegate.parameters[1].value = temp_pow;
					go.GetComponent<UIButton>().onClick.Add(eventDelegate);
				}
			}
			// Asks the grid to lay out the newly added buttons.
			_dungeonTransform.GetComponent<UIGrid>().repositionNow = true;
		}
		else if (worldData.category == "park")
		{
			// The park tutorial message is shown once, on the first park visit after the
			// shop_unlock quest, and is then marked seen.
			if (PlayerGlobals.Instance.IsQuestUnlocked(worldData.shop_unlock))
			{
				if (!PlayerGlobals.Instance.HasSeenTutorial("park00"))
				{
					GuiGlobals.Instance.ShowMessageOverlay("You've made a friend! The Common Park is now accessible. Click on the park icon and hang out with someone to learn more about them", true);
					PlayerGlobals.Instance.CompleteTutorial("park00");
				}
			}

            // Only the first matching story branch runs. Each picks the king or queen as the
            // cutscene companion and then runs _ShowCutscene after the transition, which loads the
            // Cutscene scene.
            if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_King))
            {
                PlayerGlobals.Instance.ResetCompanionId("king00");
                GuiGlobals.Instance.ShowTransition(_ShowCutscene);
            }
            else if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Queen))
            {
                PlayerGlobals.Instance.ResetCompanionId("queen00");
                GuiGlobals.Instance.ShowTransition(_ShowCutscene);
            }
            else if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_4))
            {
                PlayerGlobals.Instance.ResetCompanionId("king00");
                GuiGlobals.Instance.ShowTransition(_ShowCutscene);
            }
            // The queen comes back once the 500,000 gold for her ship has been amassed.
            else if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) && PlayerGlobals.Instance.HasEnoughGold(500000L))
            {
                PlayerGlobals.Instance.ResetCompanionId("queen00");
                GuiGlobals.Instance.ShowTransition(_ShowCutscene);
            }


		    // no bag in park
	        _yourShopButton.gameObject.SetActive(false);
	        // The park world shows neither shop button nor the bag button.
	        _purchaseButton.gameObject.SetActive(false);
	        _yourBagButton.gameObject.SetActive(false);

			// One button per unlocked class whose level 15 affinity data exists and whose affinity
			// quest is done; classes that do not qualify get no button.
			HelperGlobals.Instance.DestroyAllChildren(_charTransform);
			foreach (string unlock_id in PlayerGlobals.Instance.GetUnlockedClasses())
			{
				CharacterData characterData 	= DataGlobals.Instance.GetCharacterDataById(unlock_id);
				
				AffinityData affData			= DataGlobals.Instance.GetAffinityData(characterData.hero_class, 15); // arbitrary level cap 15, just to get affinity data
				if (affData != null && PlayerGlobals.Instance.IsQuestUnlocked(affData.QuestId))
				{
					// The button name carries the class id passed to _OnParkClick, while the hover
					// callbacks get the character's display name for the tooltip.
					GameObject go 					= NGUITools.AddChild(_charTransform.gameObject, CharacterButton);
					go.name							= unlock_id;
					UISprite faceSprite				= go.transform.Find("Graphic").GetComponent<UISprite>();
					faceSprite.spriteName			= characterData.face_sprite;

					UILabel pointsLabel			= go.transform.Find("Amount").GetComponent<UILabel>();
					// Affinity points are shown rounded to a whole number.
					pointsLabel.text			= Mathf.RoundToInt(PlayerGlobals.Instance.GetAffinityPoints(unlock_id)).ToString();

					HoverScript hover     			= go.GetComponent<HoverScript>();
					hover.SetHoverCallbacks(characterData.name, new GenericCallback<string>(_OnHoverParkButton), new GenericCallback<string>(_OnHoverOutParkButton));

					EventDelegate eventDelegate 	= new EventDelegate(this, "_OnParkClick");
					eventDelegate.parameters[0].value = unlock_id;
					go.GetComponent<UIButton>().onClick.Add(eventDelegate);
				}
			}
			_charTransform.GetComponent<UITable>().repositionNow = true;
		}
		
		// The info pane stays hidden until a dungeon button is hovered.
		ShowInfoPane(false);
		base._OnOpen();
	}

	/// <summary>
	/// Park visits happen only on a day whose name is Sat or Sun and only when at least one day has
	/// passed since the last point; otherwise a message explains why. A successful visit sets the
	/// companion and plays the cutscene.
	/// </summary>
	private void _OnParkClick(string id)
	{
	    GuiGlobals.Instance.ShowMessageOverlay(string.Empty,false);
	    
	    // The game day of the month is reduced modulo 7 to an index from 0 to 6 before it is
	    // passed to GetDayName; for example, day 15 becomes 1.
	    int day         = PlayerGlobals.Instance.GetGameTime().Day % 7;
	    if (Constants.GetDayName(day) != "Sat" && Constants.GetDayName(day) != "Sun")
	    {
	        GuiGlobals.Instance.ShowSimpleMessage("The park is closed, please visit once a week on Saturday or Sunday", true);
	    }
	    else if (PlayerGlobals.Instance.GetDaysSinceLastPoint() <= 0)
	    {
	        // A value of 0 or less days since the last point counts as a recent visit.
	        GuiGlobals.Instance.ShowSimpleMessage("You just visited recently, try again next weekend", true);
	    }
	    else
	    {
		    // The companion has to be set before the transition, because the cutscene scene that
		    // _ShowCutscene loads starts after it.
		    PlayerGlobals.Instance.ResetCompanionId(id);
            GuiGlobals.Instance.ShowTransition(_ShowCutscene);
		}
        
        Debug.Log(id);
	}

    /// <summary>
    /// Hides the tooltip first so it does not stay on screen over the cutscene, then loads the
    /// Cutscene scene and hides the top panel, puzzle UI and world map.
    /// </summary>
    private void _ShowCutscene()
    {
        GuiGlobals.Instance.ForceHide2DTooltip();

        // LoadScene finishes loading on the next frame, so the hide calls after it run while the
        // current scene is still showing.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Cutscene");
        GuiGlobals.Instance.HideTopPanel();
        GuiGlobals.Instance.HideUIForPuzzle();
        GuiGlobals.Instance.HideWorldMap();
    }

    private void _OnHoverParkButton(string name)
    {
        GuiGlobals.Instance.Show2DTooltip("Go with " + name, HelperGlobals.Instance.GetExtraCameraWorldPos());
    }
    
    private void _OnHoverOutParkButton(string name)
    {
        GuiGlobals.Instance.ForceHide2DTooltip();
    }

    /// <summary>
    /// Fills both info columns with the dungeon's item and enemy summaries and shows the pane; an
    /// unknown id leaves the pane as it is.
    /// </summary>
    private void _OnHoverDungeonButton(string id)
    {
        DungeonData dungeonData = DataGlobals.Instance.GetDungeonDataById(id);
        if (dungeonData == null)
            return;

        // The left column is built with GetDungeonItemInfoString with false as its second
        // argument; the right column lists the enemies.
        _leftInfo.text = string.Format("{0}", HelperGlobals.Instance.GetDungeonItemInfoString(dungeonData, false));
        _rightInfo.text = string.Format("{0}", HelperGlobals.Instance.GetDungeonEnemyInfoString(dungeonData));

        ShowInfoPane();
    }
    
    private void _OnHoverOutDungeonButton(string id)
    {
        _leftInfo.text = string.Empty;
        _rightInfo.text = string.Empty;

        ShowInfoPane(false);
    }

	/// <summary>
	/// Destroys the generated dungeon and character buttons, clears the menu mode, stops the world
	/// if it is running, and closes the prepare pane before the base close.
	/// </summary>
	public override void _OnClose()
	{
		HelperGlobals.Instance.DestroyAllChildren(_dungeonTransform);
		HelperGlobals.Instance.DestroyAllChildren(_charTransform);
        GuiGlobals.Instance.SetMode(Constants.MenuButton.None);
        
        // StopWorld is called only when IsWorldStarted reports true.
        if (GuiGlobals.Instance.IsWorldStarted())
        {
        	GuiGlobals.Instance.StopWorld();
        }
        _panePrepare.Close();
		base._OnClose();
	}

    public override void _OnBack()
    {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty,false);
		base._OnBack();
    }
	
	/// <summary>
	/// Scene loads from LoadScene complete on the following frame, so the coroutine yields once
	/// before it touches the new scene. Level 2 is passed by _LoadShop and level 3 by _LoadPuzzle.
	/// </summary>
	private IEnumerator _OnLevelWasLoaded(int level)
	{
		// Waiting one frame lets the scene requested just before this coroutine finish loading.
		yield return null;
		// For the shop the window closes before the shop starts, and the shop name falls back to
		// "<player name>'s Shop" when the label is empty.
		if (level == 2)
		{
			Close();
			if (_yourShopName.text == null || _yourShopName.text == string.Empty)
			{
				GuiGlobals.Instance.StartShop(string.Format("{0}'s Shop", PlayerGlobals.Instance.GetPlayerName()));
			}
			else
			{
				GuiGlobals.Instance.StartShop(_yourShopName.text);
			}
		}
		else if (level == 3)
		{
			// For the puzzle the order is reversed: the puzzle starts first and the window closes
			// after.
			GuiGlobals.Instance.StartPuzzle();
			Close();
		}
        // The world map is hidden for every level value, including values other than 2 and 3.
        GuiGlobals.Instance.HideWorldMap();
	}

    /// <summary>
    /// Loads the Shop scene for the ending sequence; the coroutine finishes the setup a frame
    /// later.
    /// </summary>
    public void LoadShopEnd()
    {
		UnityEngine.SceneManagement.SceneManager.LoadScene("Shop");
		StartCoroutine(_OnLevelWasLoadedEnd());
    }

	/// <summary>
	/// After one frame this closes the window, sets world00 as the current world, starts the shop
	/// under the stored world name with false as its second argument, starts the ending scene and
	/// hides the world map.
	/// </summary>
	private IEnumerator _OnLevelWasLoadedEnd()
	{
		yield return null;
		Close();
		// The current world is set before StartShop so the shop starts in world00.
		PlayerGlobals.Instance.SetCurrentWorld("world00");
		
		GuiGlobals.Instance.StartShop(PlayerGlobals.Instance.GetWorldName(), false);
		GuiGlobals.Instance.StartEndingScene();
    	GuiGlobals.Instance.HideWorldMap();
	}

	/// <summary>
	/// Public entry point for opening the player's shop, also passed as the decline choice of the
	/// decoration contest prompt.
	/// </summary>
	public void _LoadShop()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("Shop");
		StartCoroutine(_OnLevelWasLoaded(2));
	}

	/// <summary>
	/// Only _OnFinishedPrepareClick calls this, after the dungeon fee has been taken.
	/// </summary>
	protected void _LoadPuzzle()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("Puzzle");
		StartCoroutine(_OnLevelWasLoaded(3));
	}

	protected void _OnWeaponClicked()
	{
		GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Weapon, Constants.SpecialCategory.Equipment, -1);
	}

	protected void _OnArmorClicked()
	{
		GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Armor, Constants.SpecialCategory.Equipment, -1);
	}

    protected void _OnBuffClicked()
    {
        GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Other, Constants.SpecialCategory.Buff, -1);
    }

	/// <summary>
	/// Buying a storefront takes the price shown on the purchase button, unlocks the shop quest,
	/// asks for a shop name and records an analytics event; without enough gold only a message is
	/// shown.
	/// </summary>
	protected void _OnPurchaseClick()
	{
	    WorldData worldData                 = DataGlobals.Instance.GetCurrentWorldData();
		// SubtractGold returns false when the player cannot pay, and the rest of the purchase runs
		// only when it returns true.
		if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetUpdatedStorefrontCost(worldData.GetCost())))
		{
            // The unlock message is sent only when Unlock returns true.
            if (PlayerGlobals.Instance.Unlock(worldData.shop_unlock, null))
            {
                HelperGlobals.Instance.SendMessage(worldData.shop_unlock.ToString());
            }

            // The input box suggests "<player name>'s Shop"; the name entered goes to
            // _PurchaseAShop, which then opens the shop.
            GuiGlobals.Instance.ShowInputMessage("What should your shop be called?", string.Format("{0}'s Shop", PlayerGlobals.Instance.GetPlayerName()), true, new GenericCallback<string>(_PurchaseAShop));

            string analEvent                = "worldUnlock";
			Dictionary<string, object> analyticsMap   = new Dictionary<string, object>();
			analyticsMap.Add("quest_id", worldData.shop_unlock);
            analyticsMap.Add("game_date", string.Format("Y{0}:M{1}:D{2}", PlayerGlobals.Instance.GetGameTime().Year, PlayerGlobals.Instance.GetGameTime().Month, PlayerGlobals.Instance.GetGameTime().Day));
            analyticsMap.Add("goldLeft", PlayerGlobals.Instance.GetGold());
            // The event records the quest id, the game date as "Y{year}:M{month}:D{day}" and the
            // gold left after payment.
            UnityEngine.Analytics.Analytics.CustomEvent(analEvent, analyticsMap);


            if (!PlayerGlobals.Instance.HasSeenFirstShopTutorial())
            {
                PlayerGlobals.Instance.ResetFirstShopTutorial(1);
            }

			// Open is called again so the window shows the buttons for the now bought shop.
			Open();
		}
		else
		{
		    GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true);
		}
	}

	/// <summary>
	/// Stores the chosen name on the label and as the world name. From the second world on the
	/// player gains fortune points equal to the world count, such as 2 points at two worlds, and
	/// the second shop achievement is set each time.
	/// </summary>
	protected void _PurchaseAShop(string name)
	{
		_yourShopName.text				= name;
		PlayerGlobals.Instance.SetWorldName(name);
        // GetNumberWorlds is compared with 1, so a player's first shop gives no fortune points.
        if (PlayerGlobals.Instance.GetNumberWorlds() > 1)
        {
            PlayerGlobals.Instance.AddFortunePoints(PlayerGlobals.Instance.GetNumberWorlds());
            HelperGlobals.Instance.SetSteamAchievement("UNLOCK_SECOND_SHOP");
        }

		_OnYourShopClick();
	}

	/// <summary>
	/// If a manager runs this shop the player is asked to cancel management; accepting calls
	/// _LoadAndResetShop and declining passes null, so nothing loads.
	/// </summary>
	protected void _OnYourShopClick()
	{
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty,false);
        // With no manager the shop loads at once through _LoadYourShop.
        if (PlayerGlobals.Instance.GetCurrentManager() != null)
        {
            GuiGlobals.Instance.ShowSimpleOptionMessage("You currently have a manager assigned to this shop. Would you like to cancel management?", true, _LoadAndResetShop, null);
        }
        else
        {
            _LoadYourShop();
        }
	}

    /// <summary>
    /// Clears the manager of the current world before loading, so the shop opens under the player's
    /// own control.
    /// </summary>
    protected void _LoadAndResetShop()
    {
        PlayerGlobals.Instance.SetManager(PlayerGlobals.Instance.GetCurrentWorld(), null);
        _LoadYourShop();
    }

    protected void _LoadYourShop()
    {
        // On the decoration contest day the shop may be shown to the judge instead of selling.
        EventStruct today = GuiGlobals.Instance.GetTodaysEvent();
        // Choosing yes goes to _LoadShopContest and choosing no goes to _LoadShop; the return
        // stops the plain load from also running.
        if (today != null && today.EventType == Constants.EventCategory.Decoration)
        {
            GuiGlobals.Instance.ShowSimpleOptionMessage("Today is the decoration contest! Show this shop to the judge?", true, _LoadShopContest, _LoadShop);
            return;
        }
        _LoadShop();
    }

    /// <summary>
    /// Loads the Shop scene and starts the decoration contest a frame later.
    /// </summary>
    protected void _LoadShopContest()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Shop");
        StartCoroutine(_OnLevelWasLoadedContest());
    }

    /// <summary>
    /// Like _OnLevelWasLoaded, this waits one frame for the scene, then closes the window before
    /// starting the contest.
    /// </summary>
    private IEnumerator _OnLevelWasLoadedContest()
    {
        yield return null;
        Close();
        GuiGlobals.Instance.StartDecorationContest();
        GuiGlobals.Instance.HideWorldMap();
    }
    
    /// <summary>
    /// Shows the current bag's name and description in the bag pane and on the bag button, redraws
    /// the bag shape preview, and may show the tutorial arrow.
    /// </summary>
    private void _UpdateBagText()
    {
        _bagName.text                   = DataGlobals.Instance.GetProductData(PlayerGlobals.Instance.GetCurrentBag()).name;
        _bagDesc.text                   = DataGlobals.Instance.GetProductData(PlayerGlobals.Instance.GetCurrentBag()).desc;
        _ShowBagPreview();

        _yourBagButton.transform.Find("Label").GetComponent<UILabel>().text = DataGlobals.Instance.GetProductData(PlayerGlobals.Instance.GetCurrentBag()).name;

        // The arrow appears only while the bag button is active, the bag tutorial is unseen and
        // the player owns more than one bag; _OnYourBagClick hides it and marks the tutorial seen.
        if (_yourBagButton.gameObject.activeSelf && !PlayerGlobals.Instance.HasSeenTutorial("bag_tutorial") && PlayerGlobals.Instance.GetOwnedBags().Count > 1)
        {
            _yourBagArrow.SetActive(true);
        }
    }

    /// <summary>
    /// Draws the current bag's pattern as a grid of 8-unit tiles colored by tile type, centered
    /// near the origin of BagPreview.
    /// </summary>
    private void _ShowBagPreview()
    {
        HelperGlobals.Instance.DestroyAllChildren(_goBag.transform);
    	int[,] pattern              = DataGlobals.Instance.GetBagType(PlayerGlobals.Instance.GetCurrentBag());
    	int rows                    = pattern.GetLength(0);
    	int cols                    = pattern.GetLength(1);
    	int size                    = 8;
    	// The offset uses integer division before scaling: 5 rows give -5/2 = -2, so -16, and
    	// tiles sit at x from -16 to 16; an even count such as 4 gives -16 and tiles from -16 to
    	// 8.
    	float w                     = (-rows/2) * size;
    	float h                     = (-cols/2) * size;
    	Vector3 center              = new Vector3(w,h,0);
    	
    	HoverScript hover;
    	Constants.GridTileType type = Constants.GridTileType.eNormal;
    	// Row index i sets x and column index j sets y, so the preview is the pattern turned on
    	// its side.
    	for (int i=0; i<rows; i++)
    	{
    		for (int j=0; j<cols; j++)
    		{
    			GameObject bag		        = NGUITools.AddChild(_goBag, BagPreviewGrid != null ? BagPreviewGrid.gameObject : null); // an empty template makes a plain tile
    			bag.transform.localPosition = new Vector3(i*size,j*size,0) + center;
    			UISprite tile               = bag.GetComponent<UISprite>();
    			// Each pattern value is cast straight to GridTileType, so the data must use that
    			// enum's numeric values.
    			type                        = (Constants.GridTileType)pattern[i,j];

    			tile.SetDimensions(size,size);
    			tile.color                  = Constants.GetTileColor(type);

    			hover                       = bag.GetComponent<HoverScript>();
    			// Only tiles whose type is not eNormal get a hover tooltip, such as "<type> Tile".
    			if (type != Constants.GridTileType.eNormal)
    			{
                    hover.SetHoverCallbacks(Constants.GetGridTileTypeString(type), _OnHoverGrid, _OnHoverGridOut);
    			}
    		}
    	}
    }

    private void _OnHoverGrid(string id)
    {
        GuiGlobals.Instance.Force2DTooltipAlpha(string.Format("{0} Tile",id), HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0,8,0)),1f);
    }
    
    private void _OnHoverGridOut(string id)
    {
        GuiGlobals.Instance.ForceHide2DTooltip();
    }

    /// <summary>
    /// Hides the arrow and marks the bag tutorial seen, then rebuilds one button per owned bag and
    /// opens the bag pane.
    /// </summary>
    protected void _OnYourBagClick()
    {
        _yourBagArrow.SetActive(false);
        PlayerGlobals.Instance.CompleteTutorial("bag_tutorial");
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty,false);

        // Old bag buttons are destroyed and the list cleared first, so repeated opens do not pile
        // up buttons.
        HelperGlobals.Instance.DestroyAllChildren(_bagGrid.transform);
        _buttonBags.Clear();
        UIButton button;
        EventDelegate delegateEvent;
        foreach (string id in PlayerGlobals.Instance.GetOwnedBags())
        {
            GameObject go               = NGUITools.AddChild(_bagGrid.gameObject, BagButton);
            go.transform.Find("Label").GetComponent<UILabel>().text = DataGlobals.Instance.GetProductData(id).name;
            go.name                     = id;

            button                      = go.GetComponent<UIButton>();
            // Like the dungeon buttons, this relies on the method name _OnBagIdClick as a string,
            // with parameter 0 bound to the bag id.
            delegateEvent               = new EventDelegate(this, "_OnBagIdClick");
            delegateEvent.parameters[0].value = id;
            button.onClick.Add(delegateEvent);
            _buttonBags.Add(button);
        }

        _paneBag.Open();
        _bagGrid.repositionNow = true;
    }
    
    /// <summary>
    /// Picking the bag already in use does nothing. Otherwise the belt is trimmed and redrawn
    /// before and after the bag change, so the brought items fit what GetBeltSize reports for the
    /// new bag.
    /// </summary>
    protected void _OnBagIdClick(string id)
    {
        if (id == PlayerGlobals.Instance.GetCurrentBag())
            return;
            
        // Order matters: the second _ResetBelt has to follow SetCurrentBag, since only then does
        // GetBeltSize report the new bag's size.
        _ResetBelt();
        PlayerGlobals.Instance.SetCurrentBag(id);
        _ResetBelt();
        
        _UpdateBagText();
    }

    /// <summary>
    /// Charges the updated fee of the dungeon last stored by SetCurrentDungeon and loads the
    /// puzzle; an unknown dungeon id or too little gold stops here, the latter with a message.
    /// </summary>
    protected void _OnFinishedPrepareClick()
    {
        DungeonData dungeonData = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId());
        if (dungeonData == null)
            return;

        // The fee is taken only here, both when the ready button is pressed and when
        // _OnDungeonClick skips preparation.
        if (!PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetUpdatedDungeonCost(dungeonData.GetCost())))
        {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true);
            return;
        }
		_LoadPuzzle();
    }

	/// <summary>
	/// Stores the chosen dungeon and either opens the prepare pane or enters at once. Preparation
	/// is offered only in "dungeon" worlds after Merchant_Selling is unlocked; caves and earlier
	/// play enter directly.
	/// </summary>
	protected void _OnDungeonClick(string dungeonId, int tier)
	{
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty,false);
		GuiGlobals.Instance.SetMode(Constants.MenuButton.Dungeon);
		PlayerGlobals.Instance.SetCurrentDungeon(dungeonId);
		// The current dungeon is set before this branch so _OnFinishedPrepareClick can find it
		// from either path.
		if (DataGlobals.Instance.GetCurrentWorldData().category == "dungeon" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Merchant_Selling))
		{
			// The pets title and pane show only after Pet_Adoptions is unlocked.
			if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Pet_Adoptions))
			{
				_titlePets.gameObject.SetActive(true);
				_panePets.gameObject.SetActive(true);
			}
			else
			{
				_titlePets.gameObject.SetActive(false);
				_panePets.gameObject.SetActive(false);
			}
			UpdatePrepareBuffText();
			_panePrepare.Open();
		}
		else
		{
		    // player doesn't need to prepare for the dungeon
		    // The fee is checked before _OnFinishedPrepareClick takes it, so that no points come
		    // with an entry that fails for lack of gold.
		    DungeonData dungeonData = DataGlobals.Instance.GetDungeonDataById(dungeonId);
		    // canEnter is computed before _OnFinishedPrepareClick, since that call spends the gold
		    // and a check made afterwards would see the lower balance.
		    bool canEnter = dungeonData != null && PlayerGlobals.Instance.HasEnoughGold(PlayerGlobals.Instance.GetUpdatedDungeonCost(dungeonData.GetCost()));
			// This call may load the puzzle scene; the points below are added in the same call.
			_OnFinishedPrepareClick();
            // Only reached on the no-prepare path, so exploration points are granted only for
            // dungeons entered directly. The tier passed in gives 2, 4 or 6 points.
            if (canEnter)
                PlayerGlobals.Instance.AddExplorationPoints(tier * 2);
		}
	}
		
	/// <summary>
	/// Enters dungeon00 as if its button had been clicked with tier 1, which gives 2 exploration
	/// points when the entry goes through without preparation.
	/// </summary>
	public void ForceFirstDungeon()
	{
		_OnDungeonClick("dungeon00", 1);
	}
}
