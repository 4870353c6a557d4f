/*
 * Runs one farm plot button. It keeps a planted seed in a CropStruct, moves it from seed to
 * watered and then to harvestable or wilted, and shows the matching sprite, water overlay and
 * tooltip. SetSeedInfo plants a seed and stores its finish date. UpdateCrop checks that date and
 * the water overlay. OnPress acts on the current state when the button is released. InitFromLoad
 * rebuilds the visuals from a saved struct, and GetCropStruct returns the struct only while a seed
 * is set. Presses are refused until the world has started and a parent shop set through
 * SetParentShop is open.
 */
using UnityEngine;

public class ButtonCrop : MonoBehaviour
{
	protected int _index = 0;
	protected string _name;
	
	protected tk2dSlicedSprite _bg;
	protected tk2dSprite _sprite;
	protected tk2dSlicedSprite _water;
	
	/// <summary>
	/// This is a reference type. A null SeedId marks an empty plot, and the whole object is
	/// replaced on load and on reset.
	/// </summary>
	protected CropStruct _cropInfo;

	protected OtherShopObject _parent;
	
	private void Awake()
	{
		// The slot number is the last character of the GameObject name, so only 0-9 fit: a name
		// ending in 12 gives 2. On failure TryParse leaves _index at 0 and a warning is logged.
		if(!int.TryParse(this.gameObject.name[this.gameObject.name.Length-1].ToString(), out _index))
		{
			HelperGlobals.Instance.SendMessage(string.Format("Button {0} cannot be parsed", this.gameObject.name), Constants.DebugType.Warning);
		}
		
		_name = "Crop";
		_bg = this.transform.GetComponent<tk2dSlicedSprite>();
		_sprite = this.transform.Find("Sprite").GetComponent<tk2dSprite>();

		_sprite.gameObject.SetActive(false);
		
		_water = this.transform.Find("Water").GetComponent<tk2dSlicedSprite>();
		// With false, WaterPlant only hides the overlay and never touches _cropInfo, which is why
		// it can run before the struct is created below.
		WaterPlant(false);

		_cropInfo = new CropStruct();
	}

	public int GetIndex()
	{
		return _index;
	}
	
	void Update () 
	{
	
	}
	
	public void SetGraphic(string sprite)
	{
		// A null sprite empties the plot view: the child is reset to a default sprite and hidden.
		// Any other name is shown, with the child's BoxCollider turned off.
		if(sprite != null)
		{
			_sprite.SetSprite(sprite);
			_sprite.GetComponent<BoxCollider>().enabled = false;
			_sprite.gameObject.SetActive(true);
		}
		else
		{
			_sprite.SetSprite("qmark00");
			_sprite.gameObject.SetActive(false);
		}
	}

	protected void _SetName(string name)
	{
		_name = name;
	}

	public void SetSeedInfo(string id)
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);

		GameTimeObject time = new GameTimeObject(PlayerGlobals.Instance.GetGameTime().Year, PlayerGlobals.Instance.GetGameTime().Month, PlayerGlobals.Instance.GetGameTime().Day);
		// Bonus days shorten growth, and a positive "planting_instant" event value replaces the
		// result outright.
		int days = data.GetDaysGrowth() - PlayerGlobals.Instance.GetFasterPlantBonus();

		int speeds = PlayerGlobals.Instance.CheckSpecialEventPrices("planting_instant");
		if(speeds > 0)
		{
			days = speeds;
		}

		// Growth always ends up between 1 and 10 days. For example, growth 12 with bonus 1 gives
		// 11, which is clamped to 10, so a seed planted on day 5 finishes on day 15.
		days = Mathf.Clamp(days, 1, 10);

		int months = 0;
		int years = 0;
		if(days > 336)
		{
			years = Mathf.FloorToInt(days / 336);
			days -= years * 336;
		}

		if(days > 28)
		{
			months = Mathf.FloorToInt(days / 28f);
			days %= 28;
		}

		time.Day += days;
		time.Month += months;
		time.Year += years;

		// The finish date is a new GameTimeObject built from the current year, month and day, so
		// adding to it leaves the player's clock unchanged.
		_cropInfo.InitInfo(id, _index, data.GetGrowthResultId(), time);

		SetGraphic(data.sprite);
		_SetName(data.name);
	}

	public void UpdateCrop()
	{
		// An empty plot has nothing to ripen or wilt.
		if(_cropInfo.SeedId == null) return;

		GameTimeObject currTime = PlayerGlobals.Instance.GetGameTime();
		// Only a Watered crop can ripen, once the current date reaches the stored finish date. The
		// sprite and tooltip name then switch to the result item.
		if(_cropInfo.State == Constants.CropState.Watered 
		   && (currTime.Year > _cropInfo.YearFinish 
		   || currTime.Month > _cropInfo.MonthFinish 
		   || (currTime.Year == _cropInfo.YearFinish 
		    && currTime.Month == _cropInfo.MonthFinish 
		    && currTime.Day >= _cropInfo.DayFinish
		    || currTime.Year == _cropInfo.YearFinish 
		    && currTime.Month > _cropInfo.MonthFinish))) 
		{
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(_cropInfo.ResultId);
			
			SetGraphic(data.sprite);
			_SetName(data.name);
			_cropInfo.State = Constants.CropState.Harvestable;
		}
		else
		{
			// This branch runs whenever the ripening check fails. While the water overlay is
			// hidden, a seed that cannot tolerate dryness rolls for wilting.
			if(!_water.gameObject.activeSelf)
			{
				EquipmentData data = DataGlobals.Instance.GetEquipmentById(_cropInfo.SeedId);
				// Random.Range(0, 99) returns 0-98, so with a liferate of 30 the rolls 31-98 wilt
				// the plant, 68 in 99. _name is left as it was, and OnHover shows "Weed" instead.
				if(!data.DidTolerateUnwatered() && PlayerGlobals.Instance.GetExtendedPlantLiferate() < UnityEngine.Random.Range(0, 99))
				{
					_cropInfo.State = Constants.CropState.Wilted;
					SetGraphic("weed_small");
				}
			}
		}
	}
	
	/// <summary>
	/// With the default true, the overlay is shown and the crop is marked Watered whatever its
	/// state. With false, only the overlay is hidden.
	/// </summary>
	public void WaterPlant(bool b = true)
	{
		_water.gameObject.SetActive(b);
		
		if(b)
		{
			_cropInfo.State = Constants.CropState.Watered;
		}
	}

	public void SetParentShop(OtherShopObject parent)
	{
		// A null parent is reported, and any parent set earlier stays in place.
		if(parent != null)
		{
			_parent = parent;
		}
		else
		{
			HelperGlobals.Instance.SendMessage("Parent of crop is null", Constants.DebugType.Error);
		}
	}

	public bool InitFromLoad(CropStruct cropData)
	{
		// A null cropData is refused and the current struct is kept.
		if(cropData == null) return false;

		_cropInfo = cropData;

		// Both items are looked up before the state is checked, and each case uses only the one it
		// needs.
		EquipmentData seed = DataGlobals.Instance.GetEquipmentById(_cropInfo.SeedId);
		EquipmentData result = DataGlobals.Instance.GetEquipmentById(_cropInfo.ResultId);

		switch(_cropInfo.State)
		{
		case Constants.CropState.None:
		case Constants.CropState.Seed:
			SetGraphic(seed.sprite);
			_SetName(seed.name);
			break;
		case Constants.CropState.Watered:
			SetGraphic(seed.sprite);
			_SetName(seed.name);
			WaterPlant(true);
			break;
		case Constants.CropState.Wilted:
			SetGraphic("weed_small");
			break;
		case Constants.CropState.Harvestable:
			SetGraphic(result.sprite);
			_SetName(result.name);
			break;
		}

		return true;
	}

	protected void _ResetCrop()
	{
		// Clearing the graphic and overlay, then replacing the struct, returns the plot to the
		// None state that OnPress and OnHover treat as empty.
		SetGraphic(null);
		// The emptied plot is dry again, so the next seed starts unwatered.
		WaterPlant(false);
		_cropInfo = new CropStruct();
	}
	
	private void OnPress(bool isPressed)
	{	
		// Presses before the world starts are ignored silently, while a missing or closed shop
		// shows a message.
		if(!GuiGlobals.Instance.IsWorldStarted()) return;

		if(_parent == null || _parent.IsClosed())
		{
			GuiGlobals.Instance.ShowSimpleMessage("This seems to be unavailable at the moment...", true);
			return;
		}

		// NGUI sends OnPress(true) on press-down and OnPress(false) on release, and every action
		// here runs on release.
		if(isPressed)
		{
		}
		else
		{
			switch(_cropInfo.State)
			{
				case Constants.CropState.None: //empty plot
					if(GuiGlobals.Instance.GetMode() == Constants.SelnofenMode.Shop)
					{
						// An empty plot opens the seed menu only in shop mode, passing this slot's
						// index.
						GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Other, Constants.SpecialCategory.Seed, GetIndex());
					}
					break;
				case Constants.CropState.Seed:
				case Constants.CropState.Watered:
					GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.WaterPlant, this.transform, new Vector3(5f, 5f, 0f));
					GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SPLASH);
					WaterPlant();
					break;
				case Constants.CropState.Wilted:
					_ResetCrop();
					break;
				case Constants.CropState.Harvestable:
					GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_SLOW);

					//display amount
					int amount = DataGlobals.Instance.GetEquipmentById(_cropInfo.SeedId).GetYield(1) + PlayerGlobals.Instance.GetAdditionalSeeds();
					// Harvest size is the seed's yield plus the player's extra seeds, held between
					// that extra count and 10. Yield 3 with 2 extra gives 5, and yield 12 with 2
					// extra gives 10.
					amount = Mathf.Clamp(amount, PlayerGlobals.Instance.GetAdditionalSeeds(), 10);

					string desc = string.Format("You harvested [66ffff]{0}[-] x[fcb415]{1}[-]!", DataGlobals.Instance.GetEquipmentById(_cropInfo.ResultId).name, amount);
					EquipmentData seed = DataGlobals.Instance.GetEquipmentById(_cropInfo.SeedId);
					int seedBigChance = PlayerGlobals.Instance.GetUpdatedSeedChancePercent(seed.GetBackPercent());
					// The roll is 0-98, so a chance of 25 wins on 25 of 99 rolls. The bonus amount
					// equals the harvest amount.
					if(UnityEngine.Random.Range(0, 99) < seedBigChance)
					{
						// Without growth info the bonus is the same seed. Otherwise the growth
						// info names the bonus item, and seed is reassigned to it for the message.
						if(seed.GetGrowthInfo() == null)
						{
							desc += string.Format(" BONUS [66ffff]{0}[-] x[fcb415]{1}[-]", seed.name, amount);
							PlayerGlobals.Instance.AddHarvestToStorage(_cropInfo.SeedId, amount);
						}
						else
						{
							string bonusId = seed.GetGrowthInfo();
							seed = DataGlobals.Instance.GetEquipmentById(bonusId);
							desc += string.Format(" BONUS [66ffff]{0}[-] x[fcb415]{1}[-]", seed.name, amount);
							PlayerGlobals.Instance.AddHarvestToStorage(bonusId, amount);
						}
					}
					GuiGlobals.Instance.RevealAuto(desc, DataGlobals.Instance.GetEquipmentById(_cropInfo.ResultId).sprite, "Harvest Success!", 1.5f);

					PlayerGlobals.Instance.AddHarvestToStorage(_cropInfo.ResultId, amount);
					_ResetCrop();
					break;
			}
		}
	}

	public CropStruct GetCropStruct()
	{
		// An empty plot returns null rather than a blank struct.
		if(_cropInfo.SeedId == null) return null;

		return _cropInfo;
	}

	private void OnHover(bool isOver)
	{
		// An empty plot hides the tooltip even when the pointer enters.
		if(_cropInfo.State == Constants.CropState.None)
		{
			GuiGlobals.Instance.ForceHide2DTooltip();
			return;
		}

		if(isOver)
		{
			if(_cropInfo.State == Constants.CropState.Wilted)
			{
				GuiGlobals.Instance.Show2DTooltip("Weed", HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0f, 8f, 0f)));
			}
			else
			{
				GuiGlobals.Instance.Show2DTooltip(_name, HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0f, 8f, 0f)));
			}
		}
		else
		{
			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}
}
