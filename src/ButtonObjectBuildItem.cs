/*
 * Drives one list entry for fixtures, equipment, products or crafts. It shows a name, a cost or
 * level, an icon and an optional description, and on a left click passes its id, level and
 * duration to a callback. Awake caches the child widgets, then calls the virtual _OnAwake hook.
 * The first two Initialize overloads fill the shared fields through _InitInternal, then call the
 * virtual _OnInitialize hook, so subclasses can add widgets and fill them in that order. The
 * product overload and InitializeCraft set the display only and call neither hook.
 */
using UnityEngine;

public class ButtonObjectBuildItem : MonoBehaviour 
{
	protected CustomCallbackStringIntFloat _callback;
	protected UIButton _uiButton;
	protected tk2dSprite _graphic;
	protected UISprite _btnBg;
	
	protected string _id;
	protected string _desc;
	protected float _dur = 0f;
	protected int _level = 1;
	/// <summary>
	/// Only the two overloads that go through _InitInternal change this value.
	/// </summary>
	protected Constants.RewardCategory _category = Constants.RewardCategory.Fixture;
	
	protected UILabel _name;
	protected UILabel _cost;
	
	protected UISprite _sprite;
	protected Transform _spriteCheck;
	
	/// <summary>
	/// Hook that runs at the end of Awake, after the base widgets are cached.
	/// </summary>
	public virtual void _OnAwake()
	{
		
	}
	
	void Awake()
	{
		_uiButton = this.transform.GetComponent<UIButton>();
		EventDelegate.Add(_uiButton.onClick, _OnClick);
		
		_btnBg = this.transform.GetComponent<UISprite>();
		
		_name = this.transform.Find("Name").GetComponent<UILabel>();
		_cost = this.transform.Find("Cost").GetComponent<UILabel>();
		
		
		_sprite = this.transform.Find("Sprite").GetComponent<UISprite>();
		_spriteCheck = _sprite.transform.Find("Check");
		_graphic = this.transform.Find("Graphic").GetComponent<tk2dSprite>();
		
		_OnAwake();
	}
	
	void Update () 
	{
	
	}

	/// <summary>
	/// Hook that runs after _InitInternal has set the id, name, duration, callback and category.
	/// </summary>
	public virtual void _OnInitialize()
	{

	}

	private void _InitInternal(string id, string name, float dur, string sprite, Constants.RewardCategory cat, CustomCallbackStringIntFloat cb)
	{
		_id = id;
		_name.text = name;
		_dur = dur;
		if(sprite != null)
		{
			_sprite.name = sprite;
			_sprite.MakePixelPerfect();
			_sprite.gameObject.SetActive(false);
			// The tk2d graphic takes over the display. The UISprite is hidden, and the graphic is
			// shifted by the negative of its half-size on each axis.
			_graphic.spriteId = _graphic.GetSpriteIdByName(sprite);
			
			Bounds b = _graphic.GetBounds();
			_graphic.transform.localPosition = new Vector3(-b.extents.x, -b.extents.y, _graphic.transform.localPosition.z);
		}
		_callback = cb;
		_category = cat;

		// The description comes from the data store only for Equipment and Fixture, and any other
		// category gets fixed text.
		switch(_category)
		{
			case Constants.RewardCategory.Equipment:
				_desc = DataGlobals.Instance.GetEquipmentById(id).desc;
				break;
			case Constants.RewardCategory.Fixture:
				_desc = DataGlobals.Instance.GetFixtureById(id).desc;
				break;
			default:
				_desc = "No description found";
				break;
		}
	}
	
	public void Initialize(string id, string name, float dur, string cost, string sprite, Constants.RewardCategory cat, CustomCallbackStringIntFloat cb)
	{
		_cost.text = string.Format("{0:n0} Gold", cost);
		
		_InitInternal(id, name, dur, sprite, cat, cb);
		_OnInitialize();
	}

	/// <summary>
	/// Shows a level instead of a price, and this level is what the click callback receives.
	/// </summary>
	public void Initialize(string id, int level, string name, float dur, string sprite, Constants.RewardCategory cat, CustomCallbackStringIntFloat cb)
	{
		_level = level;
		_cost.text = string.Format("Lv. {0}", _level);

		_InitInternal(id, name, dur, sprite, cat, cb);
		_OnInitialize();
	}
	
	/// <summary>
	/// Sets the display only. _callback, _category, _level and _dur keep their earlier values, so a
	/// click uses whatever an earlier initialization left.
	/// </summary>
	public void Initialize(string id, string name, string desc, string cost, tk2dSpriteCollectionData collection, string sprite, Constants.ProductCategory cat, bool tiled = false, bool quest = false)
	{
		_id = id;
		_name.text = name;
		SetDescription(desc);
		_cost.text = cost;
		
		tk2dTiledSprite tile = this.transform.Find("Tiled").GetComponent<tk2dTiledSprite>();
		
		// A collection means a tk2d sprite, drawn either tiled or as a single graphic. Without
		// one, sprite names an NGUI atlas sprite.
		if(collection != null) // Item is not a sellable: Furniture or/and Bulk
		{
			_sprite.gameObject.SetActive(false);
			
			if(tiled)
			{
				_graphic.gameObject.SetActive(false);

				tile.SetSprite(collection, sprite);
				
				tile.gameObject.SetActive(true);
			}
			else
			{
				tile.gameObject.SetActive(false);

				_graphic.SetSprite(collection, sprite);
				
				// Bounds are read before the scale changes below, so the offset in the default
				// case uses the unscaled size.
				Bounds b = _graphic.GetBounds();

				if(cat == Constants.ProductCategory.Decor)
				{
					_graphic.scale = new Vector3(1f, 1f, 1f);
					_graphic.transform.localPosition = new Vector3(8f, 6f, _graphic.transform.localPosition.z); //Custom to fit
				}
				else
				{
					switch(cat)
					{
						case Constants.ProductCategory.Furniture:
							_graphic.scale = new Vector3(2f, 2f, 2f);
							_graphic.transform.localPosition = new Vector3(-70f, 0f, _graphic.transform.localPosition.z);
							_graphic.gameObject.SetActive(true);

							break;
						default:
							_graphic.scale = new Vector3(2f, 2f, 2f);
							_graphic.transform.localPosition = new Vector3(-b.extents.x, -b.extents.y, _graphic.transform.localPosition.z); //Custom to fit
							_graphic.gameObject.SetActive(true);
							break;
					}
				}
				
				_graphic.gameObject.SetActive(true);
			}
		}
		else
		{
			_graphic.gameObject.SetActive(false);
			tile.gameObject.SetActive(false);
			
			_sprite.spriteName = sprite;
			_sprite.MakePixelPerfect();
			
			switch(cat)
			{
				case Constants.ProductCategory.Other: //Sellables
					// Among sellables only these three sprite names are doubled, while every other
					// product category is always doubled.
					if(sprite == "village00" || sprite == "bulb01" || sprite == "StarStat")
					{
						_sprite.transform.localScale = new Vector3(2f, 2f, 2f);
					}
					else
					{
						_sprite.transform.localScale = new Vector3(1f, 1f, 1f);
					}
					break;
				default:
					_sprite.transform.localScale = new Vector3(2f, 2f, 2f);
					break;
			}
			
			
			_sprite.gameObject.SetActive(true);
			
			// The check mark is optional, because Transform.Find in Awake gives null when it is
			// missing.
			if(_spriteCheck != null)
			{
				_spriteCheck.gameObject.SetActive(false);
			}
		}
	}
	
	public void InitializeCraft(string id, string name, string desc, string cost, string sprite)
	{
		_id = id;
		_name.text = name;
		SetDescription(desc);
		_cost.text = cost;

		// The graphic keeps its current collection, so sprite must name a sprite in that
		// collection.
		_graphic.SetSprite(sprite);
		_graphic.gameObject.SetActive(true);
	}
	
	private void _OnClick()
	{
		// NGUI uses touch id -1 for the left mouse button, so right, middle and touch presses do
		// nothing.
		if(UICamera.currentTouchID == -1)
		{
			if(_callback != null)
			{
				_callback(_id, _level, _dur);
			}
		}
	}
	
	//Aside from the name, this is the most visible identifier for an object
	public void SetDescription(string desc)
	{
		if(this.transform.Find("Description") == null) return;

		this.transform.Find("Description").GetComponent<UILabel>().text = desc;
	}
	
	private void OnHover(bool isOver)
	{
		if(isOver)
		{
			if(_category == Constants.RewardCategory.Equipment)
			{
				GuiGlobals.Instance.OnHoverSelect(_id, true);
			}
			else
			{
				// In shop mode a fixture gets the build preview and a highlight, and leaving hover
				// resets the highlight.
				if(GuiGlobals.Instance.GetMode() == Constants.SelnofenMode.Shop && _category == Constants.RewardCategory.Fixture)
				{
					GuiGlobals.Instance.OnHoverBuild(_id, _level, true);
					_btnBg.color = HelperGlobals.Instance.HexToColor("FFE48E");
				}
				else
				{
					FixtureData data = DataGlobals.Instance.GetFixtureById(_id);
					string desc = string.Format("^c336f{0}", _desc);
					if(data != null)
					{
						// Each effect adds a line after one header: two effects give the
						// description, "Shelf Bonuses:" and then two "+name" lines. A fixture that
						// is not found skips the list.
						for(int i = 0; i < data.GetEffects().Count; i++)
						{
							if(i == 0)
							{
								desc += string.Format("\n^cffffShelf Bonuses:");
							}
							SkillData skill = DataGlobals.Instance.GetSkillData(data.GetEffects()[i]);
							desc += string.Format("\n^c336f+{0}", skill.name);
						}
					}

					GuiGlobals.Instance.Show2DTooltip(desc, HelperGlobals.Instance.GetExtraCameraWorldPos());
				}
			}
		}
		else
		{
			_btnBg.color = Color.white;
			// In shop mode the build info stays up after the pointer leaves; only the highlight goes.
			if(GuiGlobals.Instance.GetMode() == Constants.SelnofenMode.Shop) return;

			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}
	
	/// <summary>
	/// Hides the tooltip even in shop mode, where leaving hover would keep it up.
	/// </summary>
	void OnDisable()
	{
		GuiGlobals.Instance.ForceHide2DTooltip();
	}
}
