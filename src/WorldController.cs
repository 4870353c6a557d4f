using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class WorldController : MonoBehaviour
{
	#region Constants
	public GameObject BackgroundSprite;
	public GameObject GridSprite;
	public GameObject FixtureSprite;
	public GameObject GenericCustomer;
	public GameObject GenericClickable;
	public GameObject GenericPlebian;
	public GameObject ShopInstance;
	public GameObject OtherShop;
	public bool debugStart = false;

	private GameObject _2dCameraObject;

	// Building fixtures in progress
	private string _currentId;
	private string _displayName;
	private GameObject _currentGameObjectFixture;

	// Static references to frequency scene objects
	private Transform _background;

	private Transform _mainShop;
	private Transform _grid;
	private Transform _shopfront;
	private Transform _fixtures;
	private Transform _decoration;
	private Transform _special;
	private Transform _characters;
	private Transform _bulkBin;

	private BackgroundScript _dragScript;

	private GridObject[,] _gridFixtures; // scene's current world grid setup
	private List<CharacterObject> _listCharacters; // scene's current list of characters
	private List<ClickableObject> _listClickables; // scene's current list of non-character clickables

	private PointInt _pointPos; // position chosen (grid) for the fixture in progress
	private bool _locationOk; // indicates if current grid selection is ok for fixture in progress
	private bool _isInit;

	private List<ShelfObject> _listShelves; // list of shelves in the scene's current world
	private List<CropStruct> _listCrops; // list of crops in the scene's current world
	private Dictionary<string, int> _listBuffs; // active global skills for current shop
	private Dictionary<Constants.DungeonEffect, OtherShopObject> _listOtherShops;

	private CharacterObject charObj; // player's character
	private IEnumerator _generateCharacterWave; // enumerator for the character loop routine

	public struct PurchaseItem
	{
		public string id;
		public CustomerCharacterObject character;
		public ShelfItemObject item;

		public PurchaseItem (string id, CustomerCharacterObject character, ShelfItemObject item)
		{
			this.id = id;
			this.character = character;
			this.item = item;
		}
	}

	private Queue<PurchaseItem> _purchaseQueue;
	private bool _purchaseInProgress;

	// Decorations
	private tk2dSlicedSprite _wallOutline;
	private tk2dTiledSprite _ground;
	private tk2dTiledSprite _topWall;
	private tk2dTiledSprite _floor;
	private tk2dTiledSprite _rightWall;
	private tk2dTiledSprite _leftWall;
	private tk2dTiledSprite _backWall;
	private tk2dTiledSprite _carpet;
	private tk2dSprite _frontMat;
	private tk2dTiledSprite _rightFence;
	private tk2dTiledSprite _leftFence;
	private tk2dSprite _leftProp;
	private tk2dSprite _rightProp;
	private tk2dSprite _leftDoor;
	private tk2dSprite _rightDoor;

	private WorldDataStyle _currentStyle; // current theme of the world for its backgrounds

	private tk2dSlicedSprite _darkness;
	private tk2dSlicedSprite _darkest;
	private tk2dSlicedSprite _darkish;

	private HeroCharacterObject _heroObj;
	#endregion

	private int _level = 1; // room width level
	private float _timestamp;
	private float _reviewTimestamp;

	#region Start

	private void Start()
	{
		_background = this.transform.Find("Background");
		_characters = this.transform.Find("Characters");
		_listCharacters = new List<CharacterObject>();
		_listClickables = new List<ClickableObject>();
		_listShelves = new List<ShelfObject>();
		_listOtherShops = new Dictionary<Constants.DungeonEffect, OtherShopObject>();
		_listCrops = new List<CropStruct>();
		_listBuffs = new Dictionary<string, int>();

		_purchaseQueue = new Queue<PurchaseItem>();

		_currentStyle = new WorldDataStyle();

		_dragScript = Camera.main.transform.Find("Collider").GetComponent<BackgroundScript>();

		_darkness = Camera.main.transform.Find("Darkness").GetComponent<tk2dSlicedSprite>();
		_darkest = Camera.main.transform.Find("Darkest").GetComponent<tk2dSlicedSprite>();
		_darkish = Camera.main.transform.Find("Darkish").GetComponent<tk2dSlicedSprite>();

		_heroObj = this.transform.Find("SelfGraphic").GetComponent<HeroCharacterObject>();
	}

	public void Initialize(string worldName, string shopName)
	{
		_displayName = shopName;
		// The order matters. The transforms must exist before the shop data loads, and the
		// character must exist before _AddAccents positions it next to the register.
		_InitializeTransforms();
		PlayerGlobals.Instance.LoadShopData();
		_InitializeCharacter();
		_InitializeModes();
		_AddAccents();
		PlayerGlobals.Instance.CompleteTutorial(PlayerGlobals.Instance.GetCurrentWorld());
		PlayerGlobals.Instance.SetWorldName(shopName);
		_AddOtherShops(worldName);
		// The fade overlay starts fully transparent. DarkestPlz later makes it opaque during
		// expansion.
		_darkest.color = new Color(0f, 0f, 0f, 0f); // black, transparent
		GuiGlobals.Instance.UpdateReviews(_level, true);
		PlayerGlobals.Instance.TriggerSpecialEventText();
		// Update and UnpauseWorld do nothing until this flag is set, so they never run against a
		// half-built shop.
		_isInit = true;
	}

	public void ClearCharacters()
	{
		ClearCharactersNoSetup();
		GuiGlobals.Instance.ShowSetupPhase();
	}

	public void ClearCharactersNoSetup()
    {
		BaseObject n;
		// Each child is told to clean itself up before all children are destroyed. The tracking
		// lists are then cleared so that no stale references remain.
		foreach (Transform child in _characters)
		{
			n = child.GetComponent<BaseObject>();
			n.DestroyYoSelf();
		}
		HelperGlobals.Instance.DestroyAllChildren(_characters);
		_listCharacters.Clear();
		_listClickables.Clear();
	}

	public void SetShopStyle(string worldName, WorldDataStyle style)
	{
		_currentStyle = style;
		InitializeGrid(worldName);
		// Changing the style rebuilds the grid and discards any locally held crops.
		_listCrops.Clear();
	}

	/// <summary>
	/// Create prefab instances and snap then to appropriate positions.
	/// </summary>
	public void InitializeGrid(string worldName)
	{
		_AdjustShopFront(worldName);
	}

	public float Get2dCameraX()
	{
		return _2dCameraObject.transform.localPosition.x;
	}

	public tk2dCamera Get2dCamera()
	{
		return _2dCameraObject.GetComponent<tk2dCamera>();
	}

	private void Update()
	{
		if (!this._isInit)
			return;
		if (GuiGlobals.Instance.IsPaused())
			return;

		// Characters are spawned before queued purchases are handled, and darkness is updated
		// last. None of this runs while paused.
		_UpdateCharacters();
		_UpdatePurchasing();
		_UpdateDarkness();
	}

	public void PauseWorld()
	{
		foreach (CharacterObject c in _listCharacters)
			c.StopMoving();
		foreach (ClickableObject c in _listClickables)
			c.StopMoving();
	}

	public void UnpauseWorld()
	{
		if (!this._isInit)
			return;
		
		foreach (CharacterObject c in _listCharacters)
			c.StartMoving();
		foreach (ClickableObject c in _listClickables)
			c.StartMoving();

		// The first unpause of a world unlocks the self action and refreshes the bottom panel. On
		// later unpauses the unlock check stops this from repeating.
		if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Self_Action))
        {
			PlayerGlobals.Instance.Unlock(Constants.UnlockId.Self_Action);
			GuiGlobals.Instance.RefreshBottomPanel();
		}
	}

	private void _AddOtherShops(string worldName)
	{
		float offset = 10f * GetShopWidth();
		WorldData data = DataGlobals.Instance.GetWorldDataById(worldName);
		DungeonData dungeonData;
		GameObject _otherParent;
		OtherShopObject _otherShop;
		// Side shops are laid out symmetrically, with index 0 skipped. Three shops get i = -2, -1,
		// 1, and four get -2, -1, 1, 2. Negative indices go left of the main shop and positive
		// ones go right.
		int i = Mathf.CeilToInt(data.GetOtherShops().Count / 2.0f);
		i = -i;
		foreach (string o in data.GetOtherShops())
		{
			dungeonData = DataGlobals.Instance.GetDungeonDataById(o);
			// Only one side shop per dungeon type is kept, because the dictionary key is the type.
			// A later duplicate is reported and not created, but it still consumes a layout slot.
			if (PlayerGlobals.Instance.IsQuestUnlocked(dungeonData.unlock) && !_listOtherShops.ContainsKey(dungeonData.DungeonType))
			{
				_otherParent = NGUITools.AddChild(this.gameObject, OtherShop);
				_otherParent.name = o;
				_otherShop = _otherParent.GetComponent<OtherShopObject>();
				// Farms start in setup state until the first-seed tutorial has been seen. Other
				// types always start in setup state.
				bool isSetup = true;
				switch (dungeonData.DungeonType)
				{
					case Constants.DungeonEffect.Farm:
						if (PlayerGlobals.Instance.HasSeenTutorial("obtained_first_seed"))
							isSetup = false;
						break;
				}
				_otherShop.Initialize(o, dungeonData.DungeonType, isSetup);
				float x = i * _otherShop.GetRoofWidth();
				// Pushes each side shop an extra 10 * shop width beyond the roof-width spacing. At
				// level 1 the width is 6, so the extra is 60 units on each side.
				x = (i < 0) ? (x - offset) : (x + offset);
				_otherParent.transform.localPosition = new Vector3(x, 0, 0);
				_listOtherShops.Add(dungeonData.DungeonType, _otherShop);
			}
			else if (_listOtherShops.ContainsKey(dungeonData.DungeonType))
				HelperGlobals.Instance.SendMessage(string.Format("World Id {0} contains more than one instance of {1}", PlayerGlobals.Instance.GetCurrentWorld(), dungeonData.DungeonType), Constants.DebugType.Warning);

			// Steps over 0 so that no side shop is placed at the main shop's centre.
			i = (i + 1 == 0) ? i + 2 : i + 1;
		}

	}

	private void _AddAccents()
	{
		// The register is placed at column 0, row 2. It is saved but not movable, and the player
		// character is then placed 10 units right of it and 5 units up.
		ShelfObject register = _AddCustomFixture("register00", null, null, 0, 2, 100.0f, false, true, false);
		charObj.transform.localPosition = new Vector3(register.transform.localPosition.x + 10, register.transform.localPosition.y + 5, charObj.transform.localPosition.z);
	}

	/// <summary>
	/// Remove the decoration of type, or all of them, from the shop.
	/// </summary>
	/// <returns><c>true</c>, if decoration was removed, <c>false</c> otherwise.</returns>
	public bool RemoveDecoration(Constants.DecorationCategory category)
	{
		// Only the optional decorations can be removed. Roof, floor, wallpaper, fence and doors
		// fall through to false.
		switch (category)
		{
			case Constants.DecorationCategory.Carpet:
				_currentStyle.Carpet = null;
				_carpet.gameObject.SetActive(false);
				break;
			case Constants.DecorationCategory.Front_Mat:
				_currentStyle.Front_Mat = null;
				_frontMat.gameObject.SetActive(false);
				break;
			case Constants.DecorationCategory.Left_Decor:
				_currentStyle.Left_Decor = null;
				_leftProp.gameObject.SetActive(false);
				break;
			case Constants.DecorationCategory.Right_Decor:
				_currentStyle.Right_Decor = null;
				_rightProp.gameObject.SetActive(false);
				break;
			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// Update the decoration of a particular type and apply its results to the shop
	/// </summary>
	/// <returns><c>false</c>, if the decoration couldn't be updated.</returns>
	/// <param name="s">unique decoration id.</param>
	public bool UpdateDecoration(string s)
	{
		DecorationData data = DataGlobals.Instance.GetDecorationData(s);
		if (data == null)
			return false;

		string sprite = data.sprite;
		string oldDecoration = null;
		switch (data.Type)
		{
			case Constants.DecorationCategory.Roof:
				oldDecoration = _currentStyle.Roof;
				_currentStyle.Roof = sprite;
				_topWall.SetSprite(_topWall.GetSpriteIdByName(_currentStyle.Roof));
				break;
			case Constants.DecorationCategory.Floor:
				oldDecoration = _currentStyle.Floor;
				_currentStyle.Floor = sprite;
				_floor.SetSprite(_floor.GetSpriteIdByName(_currentStyle.Floor));
				break;
			case Constants.DecorationCategory.Wallpaper:
				oldDecoration = _currentStyle.Wallpaper;
				_currentStyle.Wallpaper = sprite;
				_backWall.SetSprite(_backWall.GetSpriteIdByName(_currentStyle.Wallpaper));
				break;
			case Constants.DecorationCategory.Fence:
				oldDecoration = _currentStyle.Fence;
				_currentStyle.Fence = sprite;
				_leftFence.SetSprite(_leftFence.GetSpriteIdByName(_currentStyle.Fence));
				_rightFence.SetSprite(_rightFence.GetSpriteIdByName(_currentStyle.Fence));
				break;
			case Constants.DecorationCategory.Carpet:
				oldDecoration = _currentStyle.Carpet;
				_currentStyle.Carpet = sprite;
				_carpet.SetSprite(_carpet.GetSpriteIdByName(_currentStyle.Carpet));
				_carpet.gameObject.SetActive(true);
				break;
			case Constants.DecorationCategory.Front_Mat:
				oldDecoration = _currentStyle.Front_Mat;
				_currentStyle.Front_Mat = sprite;
				_frontMat.SetSprite(_frontMat.GetSpriteIdByName(_currentStyle.Front_Mat));
				_frontMat.gameObject.SetActive(true);
				break;
			case Constants.DecorationCategory.Doors:
				oldDecoration = _currentStyle.Doors;
				_currentStyle.Doors = sprite;
				_rightDoor.SetSprite(_rightDoor.GetSpriteIdByName(_currentStyle.Doors));
				_leftDoor.SetSprite(_leftDoor.GetSpriteIdByName(_currentStyle.Doors));
				break;
			case Constants.DecorationCategory.Left_Decor:
				oldDecoration = _currentStyle.Left_Decor;
				_currentStyle.Left_Decor = sprite;
				_leftProp.SetSprite(_leftProp.GetSpriteIdByName(_currentStyle.Left_Decor));
				_leftProp.gameObject.SetActive(true);
				break;
			case Constants.DecorationCategory.Right_Decor:
				oldDecoration = _currentStyle.Right_Decor;
				_currentStyle.Right_Decor = sprite;
				_rightProp.SetSprite(_rightProp.GetSpriteIdByName(_currentStyle.Right_Decor));
				_rightProp.gameObject.SetActive(true);
				break;
			default:
				return false;
		}

		// Swap global skills
		DecorationData old = DataGlobals.Instance.GetDecorationData(oldDecoration);
		if (old != null)
		{
			foreach (string skill in old.Effects)
				PlayerGlobals.Instance.RemoveGlobalSkill(skill);
		}
		foreach (string skill in data.Effects)
			PlayerGlobals.Instance.AddGlobalSkill(skill);

		// The shop data is saved only on success. Unknown ids and unhandled categories return
		// before this point and leave the style unchanged.
		PlayerGlobals.Instance.SaveShopData();
		return true;
	}

	/// <summary>
	/// Adjusts the shop front visuals based on this.Shopfront scale.
	/// </summary>
	private void _AdjustShopFront(string worldName)
	{
		_InitializeWorld(worldName);

		// The wall width is 20 units per grid column, so it matches the cell spacing in
		// _InitializeWorld. At level 1 it is 6 * 20 = 120.
		int w = 20 * GetShopWidth();
		int h = 120;

		Transform _outlineParent = _shopfront.Find("WallBase");
		_wallOutline = _outlineParent.GetComponent<tk2dSlicedSprite>();
		_wallOutline.dimensions = new Vector2(w + 24 - 2, h + 8); // 24 & 2 = pixel size of TileRight, 8 = pixel size of TileTop

		_ground = _shopfront.Find("Ground").GetComponent<tk2dTiledSprite>();
		_ground.transform.localPosition = Vector3.zero;
		_ground.dimensions = new Vector2(w + 14, 160);

		tk2dSlicedSprite _glow = _shopfront.Find("Glow").GetComponent<tk2dSlicedSprite>();
		_glow.dimensions = new Vector2(Screen.width * 1.2f, Screen.height * 1.10f);

		_topWall = _outlineParent.Find("TileTop").GetComponent<tk2dTiledSprite>();
		_topWall.dimensions = new Vector2(w + 24 + 2, 52); // 24 & 2 = pixel size of TileRight, 52 = 52 layers of tiles
		_topWall.transform.localPosition = new Vector3(0, h - 4, 0);

		_floor = _shopfront.Find("Floor").GetComponent<tk2dTiledSprite>();
		_floor.dimensions = new Vector2(w + 14, 78);

		_rightWall = _outlineParent.Find("TileRight").GetComponent<tk2dTiledSprite>();
		_rightWall.dimensions = new Vector2(6, h);
		// Centres the 6-wide side walls just outside the back wall. At level 1 the right wall sits
		// at x = 120 / 2 + 3 = 63, and the left wall mirrors it at -63.
		_rightWall.transform.localPosition = new Vector3(w / 2 + 6 - 3, 0, 0);

		_leftWall = _outlineParent.Find("TileLeft").GetComponent<tk2dTiledSprite>();
		_leftWall.dimensions = new Vector2(6, h);
		_leftWall.transform.localPosition = new Vector3(-w / 2 - 6 + 3, 0, 0);

		_backWall = _outlineParent.Find("SlicedWall").GetComponent<tk2dTiledSprite>();
		_backWall.dimensions = new Vector2(w, h);

		_carpet = _decoration.Find("Carpet").GetComponent<tk2dTiledSprite>();
		_frontMat = _decoration.Find("Front Mat").GetComponent<tk2dSprite>();

		_leftFence = _outlineParent.Find("LeftWall").GetComponent<tk2dTiledSprite>();
		// Each fence covers half the wall minus 20 units, so at level 1 it is 40 wide. Its outline
		// is resized to the same dimensions.
		_leftFence.dimensions = new Vector2(w / 2 - 20, _leftFence.dimensions.y);
		_leftFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _leftFence.dimensions;

		_rightFence = _outlineParent.Find("RightWall").GetComponent<tk2dTiledSprite>();
		_rightFence.dimensions = new Vector2(w / 2 - 20, _rightFence.dimensions.y);
		_rightFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _rightFence.dimensions;

		_leftProp = _decoration.Find("LeftProp").GetComponent<tk2dSprite>();
		_rightProp = _decoration.Find("RightProp").GetComponent<tk2dSprite>();
		_leftDoor = _decoration.Find("LeftDoor").GetComponent<tk2dSprite>();
		_rightDoor = _decoration.Find("RightDoor").GetComponent<tk2dSprite>();

		// The props are positioned after the fences are sized, so they sit just past the outer end
		// of each fence.
		_leftProp.transform.localPosition = new Vector3(_leftFence.transform.localPosition.x - _leftFence.dimensions.x, _leftProp.transform.localPosition.y, _leftProp.transform.localPosition.z);
		_rightProp.transform.localPosition = new Vector3(_rightFence.transform.localPosition.x + _rightFence.dimensions.x, _rightProp.transform.localPosition.y, _rightProp.transform.localPosition.z);

		// Until the bulk bin is unlocked, it is hidden. Once it is unlocked, the saved toggle is
		// applied, and the bin shows when no preference has been stored yet.
		if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin))
			_SetBulkBinActive(false);
		else
		{
			bool b = true;
			if (PlayerPrefs.HasKey("BulkBinToggle"))
			{
				b = ((PlayerPrefs.GetInt("BulkBinToggle") == 1) ? true : false);
			}
			PlayerGlobals.Instance.ToggleBulkBin(b);
		}
		
		ShopWallScript _wallTrigger = _backWall.GetComponent<ShopWallScript>();
		_wallTrigger.Initialize(this._OnShopColliderTriggerEnter);

		// Reapplies the stored theme onto the freshly located sprites. This must come after every
		// sprite reference above has been assigned.
		_UpdateAllTheStyles();
	}

	public void AnimateBin(string msg)
    {
		GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.Polish, _bulkBin);
		if (msg != null && msg != string.Empty)
        {
			Vector3 loc = Camera.main.WorldToScreenPoint(_bulkBin.transform.position);
			loc.z = 0;
			GuiGlobals.Instance.ShowAnimatedText(msg, loc, 1, false);
		}
    }

	private void _OnBulkBinClick()
	{
		GuiGlobals.Instance.ShowBulkBinMenu();
	}

	private void _SetBulkBinActive(bool b)
    {
		_bulkBin.gameObject.SetActive(b);
	}

	public void ShowBulkBin()
	{
		if (PlayerGlobals.Instance.GetBulkBinItemsTotalCount() > 0)
			_bulkBin.Find("Full").gameObject.SetActive(true);
		else
			_bulkBin.Find("Full").gameObject.SetActive(false);

		_bulkBin.Find("Cover").gameObject.SetActive(false);
		_SetBulkBinActive(true);
	}

	public void HideBulkBin()
	{
		_bulkBin.Find("Full").gameObject.SetActive(false);
		_bulkBin.Find("Cover").gameObject.SetActive(true);
		_SetBulkBinActive(true);
	}

	private bool _UpdateAllTheStyles()
	{
		if (_currentStyle.Roof != null)
			_topWall.SetSprite(_topWall.GetSpriteIdByName(_currentStyle.Roof));
		if (_currentStyle.Floor != null)
			_floor.SetSprite(_floor.GetSpriteIdByName(_currentStyle.Floor));
		if (_currentStyle.Wallpaper != null)
			_backWall.SetSprite(_backWall.GetSpriteIdByName(_currentStyle.Wallpaper));
		if (_currentStyle.Fence != null)
		{
			_leftFence.SetSprite(_leftFence.GetSpriteIdByName(_currentStyle.Fence));
			_rightFence.SetSprite(_rightFence.GetSpriteIdByName(_currentStyle.Fence));
		}
		if (_currentStyle.Doors != null)
		{
			_rightDoor.SetSprite(_rightDoor.GetSpriteIdByName(_currentStyle.Doors));
			_leftDoor.SetSprite(_leftDoor.GetSpriteIdByName(_currentStyle.Doors));
		}
		if (_currentStyle.Carpet != null)
		{
			_carpet.SetSprite(_carpet.GetSpriteIdByName(_currentStyle.Carpet));
			_carpet.gameObject.SetActive(true);
		}
		else
			_carpet.gameObject.SetActive(false);
		if (_currentStyle.Front_Mat != null)
		{
			_frontMat.SetSprite(_frontMat.GetSpriteIdByName(_currentStyle.Front_Mat));
			_frontMat.gameObject.SetActive(true);
		}
		else
			_frontMat.gameObject.SetActive(false);
		if (_currentStyle.Left_Decor != null)
			_leftProp.SetSprite(_leftProp.GetSpriteIdByName(_currentStyle.Left_Decor));
		else
			_leftProp.SetSprite("Forest_prop000");
		if (_currentStyle.Right_Decor != null)
			_rightProp.SetSprite(_rightProp.GetSpriteIdByName(_currentStyle.Right_Decor));
		else
			_rightProp.SetSprite("Forest_prop000");
		return true;
	}

	public WorldDataStyle GetCurrentStyle()
	{
		return _currentStyle;
	}

	public List<CropStruct> GetCurrentWorldCrops()
	{
		// When a farm exists, its crop list replaces the local one, so crops added through
		// AddCropFromLoad are then no longer returned.
		if (_listOtherShops.ContainsKey(Constants.DungeonEffect.Farm))
		{
			var farm = _listOtherShops[Constants.DungeonEffect.Farm];
			_listCrops = farm.GetCrops();
		}
		return _listCrops;
	}

	#endregion

	#region Initialization

	private void _InitializeModes()
	{
		GuiGlobals.Instance.SetPolishMode(false);
	}

	private void _InitializeCharacter()
	{
		charObj = this.transform.Find("SelfGraphic").GetComponent<CharacterObject>();
		charObj.SetGraphicManually(PlayerGlobals.Instance.GetSelfHair(), PlayerGlobals.Instance.GetSelfHairColor(),
						PlayerGlobals.Instance.GetSelfClothing(), PlayerGlobals.Instance.GetSelfSkin());
	}

	public void UpdateCharacterOutfit()
	{
		this._InitializeCharacter();
	}

	private void _InitializeTransforms()
	{
		_2dCameraObject = GameObject.Find("/2D Camera");
		// Instantiate the main grid parent; a shop started again (the ending) replaces the old one
		if (_mainShop != null)
			Destroy(_mainShop.gameObject);
		GameObject _shopParent = NGUITools.AddChild(this.gameObject, ShopInstance);
		_mainShop = _shopParent.transform;
		_shopfront = _mainShop.transform.Find("Shopfront");
		_fixtures = _mainShop.transform.Find("Fixtures");
		_decoration = _mainShop.transform.Find("Decoration");
		_bulkBin = _mainShop.transform.Find("BulkBin");
		// a click on the bin opens its menu (setup phase only)
		EventDelegate.Add(_bulkBin.GetComponent<UIButton>().onClick, _OnBulkBinClick);
		_bulkBin.Find("Label").GetComponent<UILabel>().text = "Bulk Bin";
		_special = _mainShop.transform.Find("Special");
		_grid = _shopfront.transform.Find("Grid");
	}

	#endregion

	#region Grid Functions

	/// <summary>
	/// Initialize grid system and populate access structure 'pane'.
	/// </summary>
	private void _InitializeWorld(string worldName)
	{
		WorldData world = DataGlobals.Instance.GetWorldDataById(worldName);
		// Grid dimensions are fixed when the grid is built: GetShopWidth() columns by 6 rows. A
		// level change affects the grid only when it is rebuilt.
		_gridFixtures = new GridObject[GetShopWidth(), 6]; // 6 rows
		GameObject _gridParent, _backgroundImg;
		// Lays out 17 background tiles 256 units apart, spanning x = -2048..2048 around the shop.
		for (int i = -8; i <= 8; i++)
		{
			_backgroundImg = NGUITools.AddChild(_background.gameObject, BackgroundSprite);
			_backgroundImg.transform.localPosition = new Vector3(i * 256, 0, 0);
			tk2dTiledSprite skyL = _backgroundImg.transform.Find("SkyL").GetComponent<tk2dTiledSprite>();
			skyL.SetSprite(world.background_sky);
			tk2dTiledSprite skyR = _backgroundImg.transform.Find("SkyR").GetComponent<tk2dTiledSprite>();
			skyR.SetSprite(world.background_sky);
			tk2dSlicedSprite ground = _backgroundImg.transform.Find("Ground").GetComponent<tk2dSlicedSprite>();
			ground.spriteId = ground.GetSpriteIdByName(world.background_ground);
		}
		// Columns run from -LATERAL to LATERAL-1 so the grid is centred. For width 6 that is i =
		// -3..2, which map to array indices 0..5.
		int LATERAL = (GetShopWidth() / 2);
		for (int i = -LATERAL; i < LATERAL; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				// Grid position instantiation and coordinate assignment
				_gridParent = NGUITools.AddChild(_grid.gameObject, GridSprite);
				// Each cell is 20x20 units. Row 0 sits at y = -44, and row 5 sits at y = 56.
				_gridParent.transform.localPosition = new Vector3(i * 20, j * 20 + -44, 0); // width, height
				GridObject _child = _gridParent.GetComponent<GridObject>();
				_child.Initialize(i + LATERAL, j, this.DragOverGridItem, this.DragOutGridItem);
				_gridFixtures[_child.GetCoords().x, _child.GetCoords().y] = _child;
			}
		}

		if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin))
			ShowBulkBin();
		// Any leftover hero speech bubble is hidden once the grid is rebuilt.
		UnspeakChild();
	}

	/// <summary>
	/// Returns the width of the fixture grid.
	/// </summary>
	/// <returns>The shop width grid size.</returns>
	public int ReturnShopWidthGridSize()
	{
		return _gridFixtures.GetLength(0);
	}

	/// <summary>
	/// Returns the height of the fixture grid.
	/// </summary>
	/// <returns>The shop length grid size.</returns>
	public int ReturnShopLengthGridSize()
	{
		return _gridFixtures.GetLength(1);
	}

	/// <summary>
	/// Sends message to ShelfObject to update the grid coloring when item is dragged on it.
	/// </summary>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	public void DragOverGridItem(int col, int row)
	{
		bool AurasAffectThemselves = true; // tweakable, aura buildings can affect themselves through aura

		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		FixtureData fData = DataGlobals.Instance.GetFixtureById(_currentId);

		int cols = fData.cols;
		int rows = fData.rows;
		// mark the grid as occupied (tentatively), or not if ok
		bool isRestricted = false;
		// The break leaves only the row loop. The remaining columns are still checked, and the
		// first condition keeps indices in range before the array is read.
		for (int j = 0; j < cols; j++)
		{
			for (int k = 0; k < rows; k++)
			{
				if (j + col >= _gridFixtures.GetLength(0) || k + row >= _gridFixtures.GetLength(1) ||
				    !_gridFixtures[j + col, k + row].IsEmpty() && !_gridFixtures[j + col, k + row].IsSelf(_currentGameObjectFixture.GetComponent<ShelfObject>()))
				{
					isRestricted = true;
					break;
				}
				// A row that the fixture data disallows makes the spot restricted, even when the
				// cells are free.
				if (!fData.IsGridRowAllowed(k + row))
					isRestricted = true;
			}
		}
		_locationOk = !isRestricted;
		if (_locationOk)
		{
			_pointPos.x = col;
			_pointPos.y = row;
		}
		else
		{
			// On an invalid spot, the pending position falls back to the fixture's current grid
			// location. OnReleaseClick will then snap it back there.
			_pointPos.x = script.GetLocationX();
			_pointPos.y = script.GetLocationY();
		}
		
		_ClearAuras();
		ShowAllowedGrid(GuiGlobals.Instance.GetCurrentBuildFixture());

		// redraw the colors of tiles in new area of occupation
		for (int j = 0; j < cols; j++)
		{
			for (int k = 0; k < rows; k++)
			{
				if (j + col >= _gridFixtures.GetLength(0) || k + row >= _gridFixtures.GetLength(1)) continue;
				if (!_locationOk)
				{
					_gridFixtures[j + col, k + row].SetColor(Color.red);
				}
				else
				{
					_gridFixtures[j + col, k + row].SetColor(Color.blue);
				}
				bool isAura = fData.HasAura();
				// Level L considers the first L-1 upgrades. Any aura-category upgrade turns on the
				// aura preview even when the base fixture has no aura.
				for (int i = 0; i < script.GetLevel() - 1; i++)
				{
					if (i >= fData.GetUpgrades ().Count)
						break;
					SkillData sData = DataGlobals.Instance.GetSkillData(fData.GetUpgrades()[i]); // get upgrade/building data
					if (sData.category.Contains("_aura"))
					{
						isAura |= AurasAffectThemselves;
					}
				}
				if (isAura && _locationOk)
				{
					// include the reach range in every direction
					int xMin = _pointPos.x - fData.GetReachFromDirection(Constants.Direction.Left);
					int xMax = _pointPos.x + cols + fData.GetReachFromDirection(Constants.Direction.Right);
					int yMax = _pointPos.y + rows + fData.GetReachFromDirection(Constants.Direction.Up);
					int yMin = _pointPos.y - fData.GetReachFromDirection(Constants.Direction.Down);

					for (int x = xMin; x < xMax; x++)
						for (int y = yMin; y < yMax; y++)
						{
							// The four corner cells are skipped, so the preview forms a plus-like
							// shape. GetGridObject returns null outside the grid, so cells off the
							// edge are ignored.
							if (x == xMin && y == yMin) continue;
							if (x == (xMax - 1) && y == yMin) continue;
							if (x == xMin && y == (yMax - 1)) continue;
							if (x == (xMax - 1) && y == (yMax - 1)) continue;
							
							var obj = GetGridObject(x, y);
							if (obj != null)
							{
								obj.ShowAura(true);
							}
						}
					
				}
			}
		}
	}

	/// <summary>
	/// Sends message to ShelfObject to restore the grid coloring when item is dragged out.
	/// </summary>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	public void DragOutGridItem(int col, int row)
	{
		FixtureData fData = DataGlobals.Instance.GetFixtureById(_currentId);
		int cols = fData.cols;
		int rows = fData.rows;
		// restore previous area and un-mark as occupied
		for (int j = 0; j < cols; j++)
		{
			for (int k = 0; k < rows; k++)
			{
				// Cells off the edge of the grid are skipped, just as when drawing.
				if (j + col >= _gridFixtures.GetLength(0) || k + row >= _gridFixtures.GetLength(1)) continue;
				_gridFixtures[j + col, k + row].Reset();
			}
		}
		// Auras are cleared and the allowed area is re-shaded after the footprint resets, so the
		// green hint survives a drag-out.
		_ClearAuras();
		ShowAllowedGrid(GuiGlobals.Instance.GetCurrentBuildFixture());
	}

	#endregion

	#region Building Dragging/Focus Functions

	/// <summary>
	/// Moves ShelfObject to the the last dragged over grid if the location is valid, 
	/// or to its original grid position if not.
	/// </summary>
	public void OnReleaseClick()
	{
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		PointInt pointOrigin = new PointInt(script.GetLocationX(), script.GetLocationY());

		// no moving allowed, sending position 
		if (!_IsAreaEmpty(script, _pointPos.x, _pointPos.y))
        {
			_pointPos = pointOrigin;
        }
        else
        {
			// The origin cells are freed first and the new cells claimed second, so cells the two
			// footprints share stay held. Afterwards the
			// stored grid point is updated, so that later frees use the new location.
			_MakeGridEmpty(script, pointOrigin.x, pointOrigin.y);
			_MakeGridNonempty(script, _pointPos.x, _pointPos.y);
			script.SetGridPoint(_pointPos);
			_locationOk = true;
        }
		// The fixture always snaps to a cell: the new one on success, or its origin otherwise.
		_UpdateFixturePosition(_pointPos);
	}

	// I AM NOT UNDERSTANDING THIS METHOD!!
	public void OnInitClick(ShelfObject script)
	{
		FocusBuilding(script);
	}

	public void FocusBuilding(ShelfObject script)
	{
		GuiGlobals.Instance.SetCurrentBuildItemId(script.GetNonUniqueId());
		// Focusing sets the fixture in progress. Drag and release handlers then act on it, and its
		// z is raised to -0.1 so it takes clicks first.
		_SetBuilding(script); // < sets _currentGameObjectFixture
		_MoveToFront();
	}

	public bool HasFocusBuilding()
    {
		if (_currentId != null && _currentGameObjectFixture != null)
			return true;
		return false;
    }

	public void EnableGrid(bool b = true)
	{
		for (int i = 0; i < _gridFixtures.GetLength(0); i++)
		{
			for (int j = 0; j < _gridFixtures.GetLength(1); j++)
			{
				GridObject gridButton = _gridFixtures[i, j];
				gridButton.EnableCollider(b);
			}
		}
	}

	public void ShowAllowedGrid(ShelfObject item)
	{
		for (int i = 0; i < _gridFixtures.GetLength(0); i++)
		{
			for (int j = 0; j < _gridFixtures.GetLength(1); j++)
			{
				GridObject gridButton = _gridFixtures[i, j];
				if (gridButton.IsGridAllowed(item))
					gridButton.SetColor(Color.green);
			}
		}
	}

	public void HideAllowedGrid()
	{
		for (int i = 0; i < _gridFixtures.GetLength(0); i++)
		{
			for (int j = 0; j < _gridFixtures.GetLength(1); j++)
			{
				GridObject gridButton = _gridFixtures[i, j];
				gridButton.Reset();
			}
		}
	}

	protected void _ClearAuras()
	{
		for (int i = 0; i < _gridFixtures.GetLength(0); i++)
		{
			for (int j = 0; j < _gridFixtures.GetLength(1); j++)
			{
				GridObject gridButton = _gridFixtures[i, j];
				gridButton.ShowAura(false);
			}
		}
	}

	protected PointInt _FindClosestAllowableGrid()
	{
		return new PointInt(0, 0);
	}

	/// <summary>
	/// Looks at the currently selected building that hasn't yet been snapped into position in the grid, and destroys it.
	/// </summary>
	/// <param name="store">Send to shopkeeper's warehouse of items, <c>false</c> otherwise.</param>
	protected void _ResetBuilding(bool store = false, bool showRemovedSkills = true)
	{
		// send fixture to the warehouse
		if (_currentGameObjectFixture != null)
		{
			ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
			if (store)
			{
				// Storing removes the fixture's skills and records a storage entry before the
				// object is destroyed. The script is still needed for the conversion, so the
				// destroy must come afterwards.
				script.PutInStorage(true);
				_RemoveSkills(showRemovedSkills);

				ShelfStruct shelfStructData = PlayerGlobals.Instance.ConvertShelfObjectToStruct(script);
				PlayerGlobals.Instance.AddShelfToStorage(shelfStructData);
			}

			// destroy fixture: when a player is building a new world, it will be immediately destroyed
			_listShelves.Remove(script);
			_listShelves.TrimExcess();
			// The grid cells are freed so that later placements see them as empty.
			_MakeGridEmpty(script, script.GetLocationX(), script.GetLocationY());
			Destroy(_currentGameObjectFixture);
		}
		_locationOk = true;
		ResetCurrentFixture();
		GuiGlobals.Instance.ResetCurrentBuildItemId();
	}

	/// <summary>
	/// Current fixture invalid, negative collider.
	/// </summary>
	/// <returns><c>true</c>, if from storage was currented, <c>false</c> otherwise.</returns>
	public bool CurrentFixtureIsFromStorage()
	{
		if (_currentGameObjectFixture == null)
		{
			HelperGlobals.Instance.SendMessage("WorldController:CurrentFixtureIsFromStorage contains null fixture", Constants.DebugType.Error);
			return false;
		}
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		return script.IsInStorage();
	}

	/// <summary>
	/// Current fixture invalid, negative collider.
	/// </summary>
	/// <returns><c>true</c>, if has items was current fixtured, <c>false</c> otherwise.</returns>
	public bool CurrentFixtureHasItems()
	{
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		if (script.GetNumberItems() > 0)
			return true;
		return false;
	}

	/// <summary>
	/// Cancels if the fixture was taken out of storage.
	/// </summary>
	/// <returns><c>true</c>, if CreateFromStorage was canceled, <c>false</c> otherwise.</returns>
	public bool CancelCreateFromStorage()
	{
		// destroy object and cancel
		if (_currentGameObjectFixture == null)
		{
			return false;
		}
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		_MakeGridEmpty(script, script.GetLocationX(), script.GetLocationY());
		_listShelves.Remove(script);
		_listShelves.TrimExcess();
		Destroy(_currentGameObjectFixture);
		_locationOk = true;
		ResetCurrentFixture();
		return true;
	}

	public void ResetCurrentFixture(bool isSnapped = false)
	{
		if (_currentGameObjectFixture != null)
		{
			_currentGameObjectFixture.GetComponent<ShelfObject>().ShowBorder(false);
			// A snapped fixture keeps its raised z. Otherwise it drops back to z 0, so the z shift
			// used while editing is undone.
			float z = (isSnapped) ? _currentGameObjectFixture.transform.localPosition.z : 0; // Editing and placing requires an extra z shift to ensure proper click precedence
			_currentGameObjectFixture.transform.localPosition = new Vector3(_currentGameObjectFixture.transform.localPosition.x, _currentGameObjectFixture.transform.localPosition.y, z);
		}
		_currentId = null;
		_currentGameObjectFixture = null;
	}

	/// <summary>
	/// Sets current fixture to the currently touched fixture... what is this
	/// </summary>
	/// <param name="script">Script.</param>
	protected void _SetBuilding(ShelfObject script)
	{
		if (_currentGameObjectFixture != null)
			_currentGameObjectFixture.GetComponent<ShelfObject>().ShowBorder(false);
		_currentId = script.GetNonUniqueId();
		_currentGameObjectFixture = script.gameObject;
		script.ShowBorder(true);
	}

	private void _MoveToFront()
	{
		if (_currentGameObjectFixture == null)
			return;

		_currentGameObjectFixture.transform.localPosition = new Vector3(_currentGameObjectFixture.transform.localPosition.x, _currentGameObjectFixture.transform.localPosition.y, -0.1f);
	}

	private void _ShowAllowableGrid()
	{
	}

	/// <summary>
	/// Returns the currently selected fixture object.
	/// </summary>
	/// <returns>The current fixture.</returns>
	public ShelfObject GetCurrentFixture()
	{
		if (_currentGameObjectFixture == null)
			return null;
		return _currentGameObjectFixture.GetComponent<ShelfObject>();
	}
	#endregion

	#region Controlling Grid Array Fixtures

	/// <summary>
	/// Set the grids around the cols, rows as nonempty by including the ShelfObject.
	/// </summary>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	protected bool _MakeGridNonempty(ShelfObject script, int col, int row)
	{
		// Returns false if any cell refused the item, and that result becomes _locationOk. The
		// cells that did accept it stay marked.
		bool isNotEmpty = true;
		FixtureData fData = DataGlobals.Instance.GetFixtureById(script.GetNonUniqueId());
		int cols = fData.cols;
		int rows = fData.rows;
		for (int j = 0; j < cols; j++)
		{
			for (int k = 0; k < rows; k++)
			{
				// Indexes without a bounds check, so callers must pass a footprint that fits
				// inside the grid.
				if (!_gridFixtures[j + col, k + row].PutItem(script, false))
					isNotEmpty = false;
			}
		}
		return isNotEmpty;
	}

	/// <summary>
	/// Set the grids around the cols, rows as empty.
	/// </summary>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	protected bool _MakeGridEmpty(ShelfObject script, int col, int row)
	{
		FixtureData fData = DataGlobals.Instance.GetFixtureById(script.GetNonUniqueId());
		int cols = fData.cols;
		int rows = fData.rows;
		for (int j = 0; j < cols; j++)
		{
			for (int k = 0; k < rows; k++)
			{
				// Only the fixture's own cells: one put down on an occupied spot must not free its neighbour's.
				if (_gridFixtures[j + col, k + row].IsSelf(script))
					_gridFixtures[j + col, k + row].RemoveItem();
			}
		}
		return true;
	}

	/// <summary>
	/// Return the grid object at col, row if valid.
	/// </summary>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	public GridObject GetGridObject(int col, int row)
	{
		if (col < 0 || col >= _gridFixtures.GetLength(0) || row < 0 || row >= _gridFixtures.GetLength(1))
			return null;
		return _gridFixtures[col, row];
	}

	private bool _IsValidGrid(int col, int row)
	{
		// Bounds come from the row constant 6 and the current shop width, not from the array
		// length.
		if (row < 0 || row >= 6)
			return false;
		if (col < 0 || col >= this.GetShopWidth())
			return false;
		return true;
	}

	/// <summary>
	/// Return the shelf object at col, row, if valid.
	/// </summary>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	public ShelfObject GetGridObjectShelf(int col, int row)
	{
		if (!this._IsValidGrid(col, row))
			return null;
		if (_gridFixtures[col, row].IsEmpty())
			return null;
		return _gridFixtures[col, row].GetItemData();
	}

	/// <summary>
	/// Is area empty that is required by ShelfObject at col, row.
	/// </summary>
	/// <param name="script">Script.</param>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	protected bool _IsAreaEmpty(ShelfObject script, int col, int row)
	{
		FixtureData fData = DataGlobals.Instance.GetFixtureById(script.GetNonUniqueId());
		int cols = fData.cols;
		int rows = fData.rows;
		for (int j = 0; j < cols; j++)
		{
			for (int k = 0; k < rows; k++)
			{
				// Cells already held by the same fixture count as free, so a fixture may move onto
				// its own footprint.
				if (!_gridFixtures[j + col, k + row].IsEmpty() && !_gridFixtures[j + col, k + row].IsSelf(script))
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Forces object's position to be perfectly aligned to the grid.
	/// </summary>
	/// <param name="pointPos">Point position.</param>
	private void _UpdateFixturePosition(PointInt pointPos)
	{
		// Uses world positions, so the snap stays correct whatever the parent transforms are. Only
		// the current z is kept.
		Vector3 positionAlignedToGrid = new Vector3(_gridFixtures[pointPos.x, pointPos.y].transform.position.x, _gridFixtures[pointPos.x, pointPos.y].transform.position.y, _currentGameObjectFixture.transform.position.z);
		_currentGameObjectFixture.transform.position = positionAlignedToGrid;
	}

	/// <summary>
	/// Adds another costume fixture at the desired col and row location.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="init">Init.</param>
	/// <param name="release">Release.</param>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	/// <param name="durability">Durability.</param>
	/// <param name="movable">If set to <c>true</c> movable.</param>
	/// <param name="save">If set to <c>true</c> save this instance.</param>
	/// <param name="store">If set to <c>true</c> store.</param>
	protected ShelfObject _AddCustomFixture(string id, GenericCallback<ShelfObject> init, VoidCallback release,
		int col, int row, float durability, bool movable, bool save, bool store, int level = 1)
	{
		GameObject _fixtureParent = NGUITools.AddChild(_fixtures.gameObject, FixtureSprite);
		ShelfObject script = _fixtureParent.GetComponent<ShelfObject>();
		// The level is set before Initialize, so the shelf is built at its saved level.
		// _AddExistingFixture sets it after Initialize instead.
		script.SetLevel(level);
		script.Initialize(id, init, release, new PointInt(col, row), durability, movable);
		if (movable)
			FocusBuilding(script);
		
		_fixtureParent.transform.position = new Vector3(_gridFixtures[col, row].transform.position.x, 
			_gridFixtures[col, row].transform.position.y, 0);
		_locationOk = _MakeGridNonempty(script, col, row);
		// Skills are applied only for saved fixtures that are still focused, which means movable
		// ones. The popup is suppressed because save is true.
		if (save && _currentId != null)
			_ApplySkills(!save);
		_listShelves.Add(script);

		if (store)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Trying to add a stored shelf to the world!"), Constants.DebugType.Error);
		}
		// Focus is always cleared here, so CreateNewFixture has to focus the new fixture again
		// afterwards.
		ResetCurrentFixture();
		return script;
	}

	protected ShelfObject _AddExistingFixture(string id, int level, GenericCallback<ShelfObject> init, VoidCallback release, PointInt loc, float durability, bool movable)
	{
		GameObject _fixtureParent = NGUITools.AddChild(_fixtures.gameObject, FixtureSprite);
		ShelfObject script = _fixtureParent.GetComponent<ShelfObject>();
		script.Initialize(id, init, release, loc, durability, movable);
		// Fixtures pulled from storage keep their stored flag until placement is confirmed.
		// _FindAndRemoveShelfStructFromStorage then clears it.
		script.PutInStorage(true);
		script.SetLevel(level);
		if (movable)
			FocusBuilding(script);
		// Storage fixtures start at cell (0,0) and claim its footprint straight away.
		_fixtureParent.transform.position = new Vector3(_gridFixtures[loc.x, loc.y].transform.position.x, 
			_gridFixtures[loc.x, loc.y].transform.position.y, 0);
		_locationOk = _MakeGridNonempty(script, loc.x, loc.y);
		_listShelves.Add(script);
		return script;
	}

	public void RememberFixturePositions()
    {
    }

	public void ResetFixturesBeforeEdit()
    {
    }

	/// <summary>
	/// Creates the new fixture object, adds it, moves it to the next available grid, and outputs the PointInt.
	/// </summary>
	/// <returns>The new fixture.</returns>
	/// <param name="id">Identifier.</param>
	public ShelfObject CreateNewFixture(string id)
	{
		// New fixtures always start at cell (0,0).
		PointInt p = _FindClosestAllowableGrid();
		ShelfObject script = _AddCustomFixture(id, this.OnInitClick, this.OnReleaseClick, p.x, p.y, 100, true, false, false);
		FocusBuilding(script);
		return script;
	}

	/// <summary>
	/// Creates a world fixture that was purchased and already exists.
	/// </summary>
	/// <returns>The new fixture from save.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="loc">Location.</param>
	/// <param name="durability">Durability.</param>
	/// <param name="move">If set to <c>true</c> move.</param>
	/// <param name="store">If set to <c>true</c> store.</param>
	public ShelfObject CreateNewFixtureFromSave(string id, int level, PointInt loc, float durability, bool move, bool store)
	{
		ShelfObject script = _AddCustomFixture(id, this.OnInitClick, this.OnReleaseClick, loc.x, loc.y, durability, move, true, store, level);
		script.ShowBorder(false);
		return script;
	}

	/// <summary>
	/// Pulls a shelf from the player's storage and prepares it for placement.
	/// </summary>
	/// <returns>The fixture from storage.</returns>
	/// <param name="id">Identifier.</param>
	public ShelfObject CreateFixtureFromStorage(string id, int level, float dur)
	{
		ShelfObject script = _AddExistingFixture(id, level, this.OnInitClick, this.OnReleaseClick, new PointInt(0, 0), dur, true);
		FocusBuilding(script);
		return script;
	}

	public void _OnShopColliderTriggerEnter(Collider collider)
	{
		HelperGlobals.Instance.SendMessage(collider.gameObject + " is within shop vicinity!", Constants.DebugType.Message);
	}

	/// <summary>
	/// Calls the ApplySKill() method for each individual skill the finished fixture gives the player.
	/// </summary>
	private void _ApplySkills(bool isFirstTime = true)
	{
		var fData = DataGlobals.Instance.GetFixtureById(_currentId);
		// Local fixture bonuses, applied immediately
		if (fData.GetEffects().Count > 0)
		{
			foreach (string skill in fData.GetEffects())
			{
				ApplySkillOrBoost(skill, isFirstTime);
			}
		}

		// Global fixture bonuses, incrementally applied - get level of fixture and add upgrades as global stats/auras
		if (_currentGameObjectFixture == null)
		{
			HelperGlobals.Instance.SendMessage("Apply Skills function current gameObject is null", Constants.DebugType.Warning);
			return;
		}
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		// A fixture at level L grants its first L-1 upgrades, capped by how many upgrades exist.
		// At level 3 with one upgrade, only that one upgrade is applied.
		for (int i = 1; i < script.GetLevel(); i++)
		{
			if (i-1 >= fData.GetUpgrades().Count)
				break;
			ApplySkillOrBoost(fData.GetUpgrades()[i - 1], isFirstTime);
		}
	}

	/// <summary>
	/// Applies the skill to the player, and/or effect to the world.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void ApplySkillOrBoost(string id, bool show = true)
	{
		// Buffs are counts, so identical fixtures stack. A second copy of a skill takes its count
		// to 2.
		if (!_listBuffs.ContainsKey(id))
			_listBuffs.Add(id, 0);

		// Apply (stack) benefit
		_listBuffs[id]++;
		
		// Show popup only if first time acquiring
		if (show)
		{
			string skillName = DataGlobals.Instance.GetSkillNameFromId(id);
			GuiGlobals.Instance.RevealAuto(string.Format("{0} skill applied!", skillName), "gmark00", skillName);
		}
	}

	public void RemoveSkillOrBoost(string id, bool show = true)
	{
		// Counts never go below zero. Removing a skill that is missing or already at 0 is
		// reported, and the popup still shows when requested.
		if (_listBuffs.ContainsKey(id) && _listBuffs[id] > 0)
			_listBuffs[id]--;
		else
			HelperGlobals.Instance.SendMessage(string.Format("{0} effect does not exist", id), Constants.DebugType.Error);

		// Show popup only if first time acquiring
		if (show)
		{
			string skillName = DataGlobals.Instance.GetSkillNameFromId(id);
			GuiGlobals.Instance.RevealAuto(string.Format("{0} skill removed.", skillName), "gmark00", skillName);
		}
	}

	private void _RemoveSkills(bool showRemovedSkills)
    {
		var fData = DataGlobals.Instance.GetFixtureById(_currentId);
		if (fData.GetEffects().Count > 0)
		{
			foreach (string skill in fData.GetEffects())
			{
				RemoveSkillOrBoost(skill, showRemovedSkills);
			}
		}

		// Global fixture bonuses, incrementally applied - get level of fixture and add upgrades as global stats/auras
		if (_currentGameObjectFixture == null)
		{
			HelperGlobals.Instance.SendMessage("Apply Skills function current gameObject is null", Constants.DebugType.Warning);
			return;
		}
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		// This mirrors _ApplySkills, so a fixture removes exactly the upgrades it granted.
		for (int i = 1; i < script.GetLevel(); i++)
		{
			if (i - 1 >= fData.GetUpgrades().Count)
				break;
			RemoveSkillOrBoost(fData.GetUpgrades()[i - 1], showRemovedSkills);
		}
	}

	public void ShowAllDisplayItemArrows(bool b)
    {
		// For each built fixture in the world, get the list of gameobject slots
		// and turn their arrows on if it's onsale
		foreach (ShelfObject shelf in _listShelves)
        {
			foreach (KeyValuePair<PointInt,ShelfItemObject> item in shelf.GetSellables())
            {
				item.Value.ShowArrow(b);
			}
		}
    }

	/// <summary>
	/// Evaluates whether building in progress is valid and returns true and ends the building
	/// process if successful, false otherwise.
	/// </summary>
	/// <returns><c>true</c>, if building in progress was completed, <c>false</c> otherwise.</returns>
	public bool EvaluateBuildingInProgress()
	{
		if (_currentGameObjectFixture == null)
		{
			return false;
		}
		if (_locationOk)
		{
			ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
			script.ShowBorder(false);

			// In edit mode skills are not applied again, because the fixture already granted them
			// when it was first placed.
			if (GuiGlobals.Instance.GetMode() != Constants.MenuButton.Edit)
			{
				_ApplySkills();
			}
			// Storage placements consume a storage entry. New placements are recorded as bought
			// instead.
			if (GuiGlobals.Instance.CurrentFixtureIsFromStorage())
			{
				_FindAndRemoveShelfStructFromStorage();
			}
			else
			{
				// for one-time purchases (shops/crops)
				FixtureData fData = DataGlobals.Instance.GetFixtureById(script.GetNonUniqueId());
				PlayerGlobals.Instance.AddFixtureBought(script.GetNonUniqueId(), fData.category, 1);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Finds the shelf object instance and compares it to the shelf object data instance in the player data list of 
	/// shelves. Because there's no dynamic way right now to compare the data to instance (storable flag, etc), comparison
	/// is static.
	/// </summary>
	/// <returns><c>true</c>, if and remove shelf struct from storage was found, <c>false</c> otherwise.</returns>
	protected bool _FindAndRemoveShelfStructFromStorage()
    {
		if (_currentGameObjectFixture == null)
		{
			HelperGlobals.Instance.SendMessage("_FindAndRemoveShelfStructFromStorage method has null object", Constants.DebugType.Error);
			return false;
		}

		int index = -1;
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		foreach (ShelfStruct shelf in PlayerGlobals.Instance.GetShelvesInStorage())
        {
			// Shelf ids with individual aura/more features (i.e. show all table) will be indentically derived (same id) but is technically two shelves, so compare level too
			if (shelf.shelfId == script.GetNonUniqueId() && shelf.shelfLevel == script.GetLevel())
			{
				index = PlayerGlobals.Instance.GetShelvesInStorage().IndexOf(shelf);
				break;
			}
				
        }
		if (index != -1)
		{
			PlayerGlobals.Instance.GetShelvesInStorage().RemoveAt(index);
			// Clearing the stored flag makes the fixture count as placed from now on.
			script.PutInStorage(false); // must set to visible now so that contains returns false
			return true;
		}
		HelperGlobals.Instance.SendMessage("_FindAndRemoveShelfStructFromStorage method index not found", Constants.DebugType.Error);
		return false;
    }

	/// <summary>
	/// Destroy this instance before evaluation.
	/// </summary>
	/// <returns><c>true</c>, if building in progress was destroyed, <c>false</c> otherwise.</returns>
	public bool DestroyBuildingInProgress(bool isDestroy)
	{
		if (isDestroy)
        {
			// Removes the fixture's skills before it is destroyed, when asked to.
			this._RemoveSkills(true);
        }
		_ResetBuilding(false, true);
		return true;
	}

	public void AddShelfToStorage(bool showRemovedSkills)
    {
		_ResetBuilding(true, showRemovedSkills);
    }

	public void AddCropFromLoad(CropStruct crop)
    {
		_listCrops.Add(crop);
    }

	public bool PlantSeed(string seedId, int position)
    {
		if (!_listOtherShops.ContainsKey(Constants.DungeonEffect.Farm))
			return false;

		OtherShopObject farm = _listOtherShops[Constants.DungeonEffect.Farm];
		return farm.AddCrop(seedId, position);
    }

	public void UpdateCrops()
    {
		if (!_listOtherShops.ContainsKey(Constants.DungeonEffect.Farm))
			return;

		OtherShopObject farm = _listOtherShops[Constants.DungeonEffect.Farm];
		farm.UpdateCrops();
	}

	public void UnwaterAllCrops()
    {
		if (!_listOtherShops.ContainsKey(Constants.DungeonEffect.Farm))
			return;

		OtherShopObject farm = _listOtherShops[Constants.DungeonEffect.Farm];
		farm.UnwaterAllCrops();
	}

	public void EnableShop(Constants.DungeonEffect cat, bool enable = true)
	{
		if (!_listOtherShops.ContainsKey(cat))
			return;

		OtherShopObject shop = _listOtherShops[cat];
		shop.EnableShop(enable);
	}

	#endregion

	#region Darkness
	private void _ForceDarkness(Color color, float alpha)
	{
		_darkness.color = new Color(color.r, color.g, color.b, alpha);
	}

	public void ResetDarkness()
	{
		_ForceDarkness(Color.black, 0);
	}

	public void FocusDarkness(Color color, float alpha)
	{
		_darkish.color = new Color(color.r, color.g, color.b, alpha);
	}

	private void _UpdateDarkness()
	{
		// Darkness follows the time of day, starting after 20% of the day and capped at 90% alpha.
		// At 50% of the day the alpha is 0.3, and at 15% it is 0.
		_ForceDarkness(Color.black, Mathf.Clamp(GuiGlobals.Instance.GetDaytimePercent() - 0.2f, 0, 0.9f));
	}
	#endregion

	public int GetShopWidth()
    {
		// The shop is 6 columns wide at level 1 and grows by 2 per level. It reaches 16 columns at
		// the level cap of 6. The width is always even, which the grid layout relies on.
		return 4 + (_level * 2);
    }

	#region Expansion
	public int IncreaseShopLevel(int n = 1)
	{
		// Clamps the level at 6. Requesting +3 from level 5 gives 6, not 8.
		if (_level + n > 6)
			_level = 6;
		else
			_level += n; 
		return _level;
	}

	public void SetWorldLevel(int n)
    {
		// Sets the level without the cap of 6 that IncreaseShopLevel applies.
		_level = n;
    }

	public int GetWorldLevel()
	{
		return _level;
	}

	// NOTE
	// Instead of using the world unique id (split * of shop)
	// Just changed to return the key value
	// Since this key corresponds to the same key in player data's info
	public string GetWorldName()
    {
		return _displayName;
	}
	#endregion

	#region Controlling Character Interaction
	private void _UpdateCharacters()
	{
		_timestamp += Time.deltaTime;
		// This timer spawns one customer per interval. A clickable may also appear on the same
		// tick.
		if (_timestamp > PlayerGlobals.Instance.GetCharacterIntervalRate())
		{
			_timestamp = 0;
			_GenerateRandomCharacter();
			// once customers appear in the shop, the less rare clickables are
			int baseChance = (_level < 3) ? 50 : 15;
			if (UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetClickableAppearance(baseChance))
				_GenerateClickable(DataGlobals.Instance.GetRandomClickableId());
		}

		// update reviews every 10 seconds
		_reviewTimestamp += Time.deltaTime;
		// Reviews are refreshed roughly every 10 seconds of unpaused time.
		if (_reviewTimestamp > 10f)
		{
			GuiGlobals.Instance.UpdateReviews(_level, true);
			_reviewTimestamp = 0;
		}
	}

	public void GenerateCharacterWaveById(string id)
	{
		int numChars = PlayerGlobals.Instance.GetWaveSkillBonus();
		StartCoroutine(this._GenerateCharacterWaveById(id, numChars));
	}

	private IEnumerator _GenerateCharacterWaveById(string id, int numChars)
	{
		// The integer Random.Range excludes its upper bound, so a bonus of 10 spawns 6..15
		// characters. A bonus below 5 can give zero or a negative count, and then the loop spawns
		// nothing.
		numChars = UnityEngine.Random.Range(numChars - 4, numChars + 6);
		for (int i = 0; i < numChars; i++)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 1.5f));
			while (GuiGlobals.Instance.IsPaused()) yield return null;
			_GenerateCharacterById(id, false);
		}
	}

	public void GenerateCharacterWave(int numChars = 4, float intervalMin = 0.1f, float intervalMax = 5.0f)
	{
		int influx = PlayerGlobals.Instance.CheckSpecialEventPrices("customer_influx");
		// A special event can add extra characters to the wave.
		if (influx > 0)
			numChars += influx;
		StartCoroutine(this._GenerateCharacterWave(numChars, intervalMin, intervalMax));

		// Each scripted visitor appears only between its trigger unlock and its completion unlock.
		if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Purchase_Island_Shop) &&
			!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Manage_Shops))
		{
			_GenerateCharacterById("merchant00", true);
		}

		if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Pay_Off_Student_Loan) &&
			!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_M))
		{
			_GenerateCharacterById("noble00", true);
		}

		if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Second_Shop) &&
			!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_F))
		{
			_GenerateCharacterById("noble01", true);
		}
	}

	private IEnumerator _GenerateCharacterWave(int numChars, float intervalMin, float intervalMax)
	{
		for (int i = 0; i < numChars; i++)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(intervalMin, intervalMax));
			while (GuiGlobals.Instance.IsPaused()) yield return null;
			_GenerateRandomCharacter();
		}
	}

	private void _UpdatePurchasing()
	{
		// Purchases are handled one at a time. Every exit path of _TryPurchasing clears the
		// in-progress flag, and the next item is dequeued on a later frame.
		if (_purchaseInProgress)
			return;
		if (_purchaseQueue.Count > 0)
		{
			_purchaseInProgress = true;
			PurchaseItem item = _purchaseQueue.Dequeue();
			_TryPurchasing(item);
		}
	}
	#endregion

	#region Instantiating Characters

	protected void _GenerateClickable(string id)
	{
		GameObject _customerParent = NGUITools.AddChild(_characters.gameObject, GenericClickable);
		_customerParent.name = id;
		ClickableObject character = _customerParent.GetComponent<ClickableObject>();
		character.Initialize(id, Constants.GetClickableTypeEnum(id), this._OnClickableDestroy, Constants.ClickableType.Flying);
		_listClickables.Add(character);
	}

	protected void _OnClickableDestroy(ClickableObject character)
	{
		// The object is destroyed only if it was still tracked. A second call, or a call after
		// ClearCharacters, does nothing.
		if (_listClickables.Remove(character))
			GameObject.DestroyImmediate(character.gameObject);
	}

	protected void _OnCharacterDestroy(CharacterObject character)
	{
		if (_listCharacters.Remove(character))
			GameObject.DestroyImmediate(character.gameObject);
	}

	protected void _GenerateCharacterById(string id, bool isSpecial, bool isCalled = false, bool isScripted = false)
	{
		if (id == null || DataGlobals.Instance.GetCharacterDataById(id).animator == null)
		{
			HelperGlobals.Instance.SendMessage("Error!!! REALLY BAD BUG FROM WORLDCONTROLLER 1434", Constants.DebugType.Error);
			return;
		}
		// Plebian ids use their own prefab and their own near-shop handler. All other ids use the
		// customer prefab.
		if (id == "plebian00" || id == "plebian01")
		{
			GameObject _customerParent = NGUITools.AddChild(_characters.gameObject, GenericPlebian);
			_customerParent.name = id;
			CustomerPlebianObject character = _customerParent.GetComponent<CustomerPlebianObject>();
			character.Initialize(id, this._OnPlebianNearShop, this._OnCharacterDestroy, false, isCalled, isScripted);
			_listCharacters.Add(character);
		}
		else
		{
			GameObject _customerParent = NGUITools.AddChild(_characters.gameObject, GenericCustomer);
			_customerParent.name = id;
			CustomerCharacterObject character = _customerParent.GetComponent<CustomerCharacterObject>();
			character.Initialize(id, this._OnCharacterNearShop, this._OnCharacterDestroy, isSpecial, isCalled, isScripted);
			_listCharacters.Add(character);
			
		}
	}

	protected void _GenerateCharactersById(List<string> ids, bool isSpecial, bool isCalled = false, bool isScripted = false)
	{
		for (int i = 0; i < ids.Count; i++)
		{
			if (ids[i] == null || DataGlobals.Instance.GetCharacterDataById(ids[i]).animator == null)
			{
				HelperGlobals.Instance.SendMessage("Error!!! REALLY BAD BUG FROM WORLDCONTROLLER 1459", Constants.DebugType.Error);
			}
			else
			{
				GameObject _customerParent = NGUITools.AddChild(_characters.gameObject, GenericCustomer);
				_customerParent.name = ids[i];
				CustomerCharacterObject character = _customerParent.GetComponent<CustomerCharacterObject>();
				character.Initialize(ids[i], this._OnCharacterNearShop, this._OnCharacterDestroy, isSpecial, isCalled, isScripted);
				// Spreads a group of characters 70 units apart, roughly centred. With three ids
				// the offsets are (0 - 1.5 + 1) * 70 = -35, then 35 and 105.
				character.TranslateBy((i - (ids.Count / 2f) + 1) * 70, -5);
				_listCharacters.Add(character);
			}
		}
		// for now only managers will be passed as more than one list
		GuiGlobals.Instance.ShowManagementText(ids);
	}

	protected void _GenerateRandomCharacter()
	{
		bool isSpecial = false;
		string id = _DetermineCharacterIdToSpawn(ref isSpecial);
		_GenerateCharacterById(id, isSpecial);
	}

	/// <summary>
	/// If a player with a given gender and class id is NOT on screen, then make it appear.
	/// This method exists to avoid lots of if statements.
	/// </summary>
	public void GenerateAffinityCharacter(Constants.HeroClass heroClass, Constants.Gender gender)
    {
		// A missing data entry is reported and nothing spawns.
		string id = DataGlobals.Instance.FindCharacterbyGenderClass(gender, heroClass);
		if (id == null)
        {
			HelperGlobals.Instance.SendMessage(string.Format("{0} {1} does not exist in data.", gender, heroClass), Constants.DebugType.Warning);
			return;
		}
		// if gender has not been added to the character list, add it
        if (!PlayerGlobals.Instance.IsOnScreen(heroClass, gender))
        {
			PlayerGlobals.Instance.AddHeroToScreen(heroClass, gender);
			this._GenerateCharacterById(id, true);
		}
    }

	/// <summary>
	/// Manually calls a non-special customer with full control on what class to spawn... used by character object.
	/// </summary>
	public void CallCustomer()
    {
		bool isSpecial = false;
		string id = _DetermineCharacterIdToSpawn(ref isSpecial);
		// The special flag is discarded, so a called customer is never special. Any on-screen
		// registration made while choosing the id still remains.
		isSpecial = false;
		_GenerateCharacterById(id, isSpecial, true, false);
    }

	protected void _OnCharacterNearShop(CharacterObject character)
	{	// Special Character interactions
		// The first special character shows the explanation once. After that, an affinity of 15 or
		// more can trigger the park unlock, and when it does the usual greeting is skipped.
		if (character.IsSpecial())
		{
			// only allow to contact customer for unlock world iff affinity more than 15 
			if (!PlayerGlobals.Instance.HasSeenTutorial("special_characters"))
			{
				GuiGlobals.Instance.PauseShop();
				GuiGlobals.Instance.ShowMessageOverlay("Customers with stars on their head are special characters! They can give tips, information, or even gifts if you become close enough!", true, GuiGlobals.Instance.UnpauseShop, true);
				PlayerGlobals.Instance.CompleteTutorial("special_characters");
			}
			else if (PlayerGlobals.Instance.GetAffinity(character.GetHeroClass()) >= 15 &&
				PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Park, character.GetFaceSpriteString()))
			{
				return;
			}
		}

		int affinityNumber = 0; // max # of times an indentified special characer will say a nice message
		affinityNumber = Mathf.Clamp(PlayerGlobals.Instance.GetAffinity(character.GetHeroClass()), 0, 100);

		// see how many times this character has talked
		if (UnityEngine.Random.Range(1, 150) < affinityNumber)
		{
			// Affinity is clamped to 0..100, so the phase is 0..10. For example, affinity 47
			// rounds to phase 5, and the integer Random.Range(0, 5) then returns 0..4.
			int affinityPhase = Mathf.RoundToInt(affinityNumber / 10f);
			int phaseNumber = UnityEngine.Random.Range(0, affinityPhase); // the nth conversation unsorted
			// Phase picks start at emotion index 4 and are clamped to the last enum index, so a
			// zero affinity phase still yields index 4.
			phaseNumber = Mathf.Clamp(phaseNumber + 4, 4, Enum.GetNames(typeof(Constants.Emotions)).Length - 1); // offset conversations by 4 after happy
			Constants.Emotions emo = (Constants.Emotions)phaseNumber;
			string msg = string.Empty;

			// Emotions without a case leave the message empty, so only the emotion is shown.
			switch (emo)
            {
				case Constants.Emotions.Blush:
					if (character.GetHeroGender() == Constants.Gender.Female && PlayerGlobals.Instance.GetPlayerGender() == 'm')
					{
						msg = string.Format("Hi {0}, looking cute today *^^*", PlayerGlobals.Instance.GetPlayerName());
					}
					else if (character.GetHeroGender() == Constants.Gender.Male && PlayerGlobals.Instance.GetPlayerGender() == 'f')
					{
						msg = string.Format("Hello {0}, you look pretty today", PlayerGlobals.Instance.GetPlayerName());
					}
					else
					{
						msg = string.Format("Heya {0}, looking snazzy!", PlayerGlobals.Instance.GetPlayerName());
					}
					break;
				case Constants.Emotions.Shady:
				case Constants.Emotions.Wink:
					emo = Constants.Emotions.Wink;
					if (character.GetHeroGender() == Constants.Gender.Male)
					{
						msg = string.Format("Thanks for the good deals {0}!", PlayerGlobals.Instance.GetPlayerName());
					}
					else
					{
						msg = string.Format("You give the best bargains {0}!", PlayerGlobals.Instance.GetPlayerName());
					}
					break;
				case Constants.Emotions.Nerd:
				case Constants.Emotions.Sad:
					emo = Constants.Emotions.Nerd;
					if (character.GetHeroGender() == Constants.Gender.Male)
					{
						msg = string.Format("Workin' hard, or hardly workin'?", PlayerGlobals.Instance.GetPlayerName());
					}
					else
					{
						msg = string.Format("Yasss, shopping time!", PlayerGlobals.Instance.GetPlayerName());
					}
					break;
				case Constants.Emotions.Cool:
				case Constants.Emotions.Tear:
					emo = Constants.Emotions.Cool;
					if (character.GetHeroGender() == Constants.Gender.Male)
					{
						msg = string.Format("Coolest shop in town!", PlayerGlobals.Instance.GetPlayerName());
					}
					else
					{
						msg = string.Format("Best shop evar!", PlayerGlobals.Instance.GetPlayerName());
					}
					break;
			}

			if (msg != string.Empty)
				character.ShowText(msg, 3.0f);
			character.ForceShowEmotion(emo);
		}
	}

	protected void _OnPlebianNearShop(CharacterObject character)
    {
    }

	private string _DetermineCharacterIdToSpawn(ref bool isSpecial)
	{
		string id = DataGlobals.Instance.GetRandomCharacterId();
		CharacterData data = DataGlobals.Instance.GetCharacterDataById(id);

		// five three cases if quest hasn't been triggered, as such desried spawn character
		Constants.UnlockId questId = Constants.UnlockId.None;
		// Each listed class maps to the quest that introduces it. Other classes may become special
		// through their affinity quest.
		switch (data.hero_class)
		{
			case Constants.HeroClass.Blacksmith:
				questId = Constants.UnlockId.Unlock_Blacksmith;
				break;
			case Constants.HeroClass.Merchant:
				questId = Constants.UnlockId.Unlock_Merchant;
				break;
			case Constants.HeroClass.Critic:
				questId = Constants.UnlockId.Unlock_Noble_M;
				break;
			case Constants.HeroClass.Noble:
				questId = Constants.UnlockId.Unlock_Noble_F;
				break;
			case Constants.HeroClass.Pollster:
				questId = Constants.UnlockId.Unlock_Pollster;
				break;
			default:
				// At this point, check player data affinities for matching class affinity
				// if find match, then check player data if that character class is currently active (only one maximum instance!!)
				// get the id information. if not, ignore
				Constants.UnlockId genericQuestId = DataGlobals.Instance.FindAffinityQuestId(data.hero_class, data.gender, PlayerGlobals.Instance.GetAffinity(data.hero_class));
				if (genericQuestId != Constants.UnlockId.None)
				{
					if (!PlayerGlobals.Instance.IsOnScreen(data.hero_class, data.gender) && PlayerGlobals.Instance.IsQuestUnlocked(genericQuestId))
					{
						// The chance of a special character is a percentage, given by
						// GetPercentSpecialChar.
						isSpecial = (UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentSpecialChar()) ? true : false;
						if (isSpecial && PlayerGlobals.Instance.HasAffinity(data.hero_class))
						{
							PlayerGlobals.Instance.AddHeroToScreen(data.hero_class, data.gender);
						}
						else
                        {
							isSpecial = false;
						}
					}
				}
				break;

		}

		// non character unlock quest cases, as such desried spawn character
		// if player is managing, don't spawn generic citizens to reduce clutter
		// if player is on a quest, and not a workless hero do not spawn any citizens on screen
		if (!PlayerGlobals.Instance.IsOnScreen(data.hero_class, data.gender) && !PlayerGlobals.Instance.IsHeroOnQuest(id) &&
			!PlayerGlobals.Instance.IsHeroManaging(id) && (GuiGlobals.Instance.GetDaytimePercent() < ShelfItemObject.LAST_MINUTE))
		{
			// if a tutorial has not been completed to introduce the player to the special character
			if (!PlayerGlobals.Instance.IsQuestUnlocked(questId))
			{
				PlayerGlobals.Instance.AddHeroToScreen(data.hero_class, data.gender);
				isSpecial = true;
			}
			// if a tutorial had been triggered beforehand, and the player wishes to reroll quest
			else
			{
				if (data.hero_class == Constants.HeroClass.Pollster || data.hero_class == Constants.HeroClass.Noble)
                {
					// make sure male-female pollster pair have also arrived, and Evil Pollster if Female is unlocked
					if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Pollster_Minions))
					{
						PlayerGlobals.Instance.AddHeroToScreen(data.hero_class, data.gender);
						isSpecial = true;
						return id;
					}
				}
				// NOTE: Royal guards never leave!!! That is, a unique characterId holding a royal class clicked means infinite spawn!
				if (data.hero_class == Constants.HeroClass.King || data.hero_class == Constants.HeroClass.Queen)
                {
					return "warrior00"; // random royal guard does not exist, at least once per npc unlocked hero class
				}
				// From an affinity of 10, the character may become special by the same percentage
				// roll.
				if (PlayerGlobals.Instance.GetAffinity(data.hero_class) >= 10)
				{
					// Affinity found, and character did not spawn, and hero class is not adventuring
					isSpecial = (UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentSpecialChar()) ? true : false;
					if (isSpecial)
                    {
						PlayerGlobals.Instance.AddHeroToScreen(data.hero_class, data.gender);
					}
				}
			}
		}
		return id;
	}

	public void QueuePurchase(string id, ShelfItemObject shelfItem, CustomerCharacterObject character)
	{
		PurchaseItem item = new PurchaseItem(id, character, shelfItem);

		// Purchases go straight through only when nothing is pending, which keeps them in arrival
		// order.
		if (_purchaseInProgress || _purchaseQueue.Count > 0)
			_purchaseQueue.Enqueue(item);
		else
		{
			_purchaseInProgress = true;
			_TryPurchasing(item);
		}
	}

	public void _TryPurchasing(PurchaseItem purchaseItem)
	{
		CustomerCharacterObject character = purchaseItem.character;
		Constants.HeroClass heroClass = character.GetHeroClass();
		ShelfItemObject item = purchaseItem.item;

		if (item == null)
        {
			HelperGlobals.Instance.SendMessage("Purchasing NULL item.", Constants.DebugType.Error);
			// character need to exit the shop still
			character.ContinueMoving("I changed my mind");
			_purchaseInProgress = false;
			return;
		}

		// customer to inspect then iff complete polishing upgrade has been acquired, or dirt level low enough
		if (item.GetDirtiness() > PlayerGlobals.Instance.GetDirtToleranceBonus(true) &&
			(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag)))
		{
			character.ContinueMoving(Constants.Emotions.Disgust);
			_purchaseInProgress = false;
			return;
		}

		// If item has been marked up too high, refuse to buy
		if (item.GetPercent() * 100f > PlayerGlobals.Instance.GetMaxPercentSellRate(true))
		{
			character.ContinueMoving(Constants.Emotions.Shock);
			_purchaseInProgress = false;
			return;
		}

		// Otherwise attempt to purchase, and if false, the customer leaves
		if (PlayerGlobals.Instance.DoesDisplayItemStillExist(ref item, purchaseItem.id))
		{
			string equipmentId = item.GetItemId();
			int totalPrice = item.GetCurrentPrice(true);
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(equipmentId);
			PlayerGlobals.Instance.AddSessionItem(data.name, totalPrice);
			PlayerGlobals.Instance.AddGold(totalPrice);
			PlayerGlobals.Instance.AddItemSold(equipmentId, heroClass);
			PlayerGlobals.Instance.SubtractItemFromDisplay(item);
			// The first time the shelves sell out, the player is shown how to end the day early.
			if (PlayerGlobals.Instance.GetDisplayItemQuantity() == 0 && PlayerGlobals.Instance.CompleteTutorial("end_early"))
				GuiGlobals.Instance.ShowEndEarlyTutorial();
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.KACHING);
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.SoldEffect, item.transform, new Vector3(10.0f, 0.0f, 0.0f));
			// Items priced below 100% make the customer show the bargain emotion.
			if (item.GetPercent() < 1.0f)
				character.ContinueMoving(Constants.Emotions.Bargain);
			else
				character.ContinueMoving(DataGlobals.Instance.GetRandomDecideYesString());
		}
		else
			character.ContinueMoving(DataGlobals.Instance.GetRandomOutOfStockString());

		_purchaseInProgress = false;
	}

	public List<ShelfObject> GetCurrentWorldShelves()
    {
		return _listShelves;
    }

	public Dictionary<string, int> GetCurrentWorldBuffs()
	{
		return _listBuffs;
	}

	#endregion

	#region Expand Shop

	public void ExpandShop()
	{
		StartCoroutine(this._ExpansionHappens());
	}

	private IEnumerator _ExpansionHappens()
	{
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CONSTRUCTION);
		this.DarkestPlz();
		// The screen goes fully dark before the level increases, so the change is hidden. Days
		// then pass, and the transition comes last and ends by leaving the shop.
		yield return new WaitForSeconds(0.25f);
		// fade draw into screen
		IncreaseShopLevel();
		PlayerGlobals.Instance.PassDays(PlayerGlobals.Instance.GetExpansionDelay());
		yield return new WaitForSeconds(0.25f);
		// always show last
		GuiGlobals.Instance.ShowTransition(this.ExitShopModule);
	}
	#endregion
	public void DarkestPlz()
    {
		_darkest.color = new Color(0, 0, 0, 1);
	}
	#region Hero Talk
	public void SpeakChild(Constants.Emotions emo, string msg)
    {
        if (_heroObj != null)
            _heroObj.ShowHeroEmo(emo, msg);
    }

	public void UnspeakChild()
    {
		if (_heroObj != null)
			_heroObj.HideText();
	}
    #endregion

    #region Save Files
    public void DestroyShopDontSave()
	{
		if (_2dCameraObject != null)
			Destroy(_2dCameraObject);

		if (this.gameObject != null)
			Destroy(this.gameObject);
	}

	public void ExitShopModule()
	{
		// Data is saved before the camera and shop are destroyed. DestroyShopDontSave skips this
		// save.
		PlayerGlobals.Instance.SaveShopData();

		Destroy(_2dCameraObject);
		Destroy(this.gameObject);
		GuiGlobals.Instance.ShowDayEndMenu(false);
		GuiGlobals.Instance.ShowWorldMap();
	}
    #endregion

    #region Tutorial Scratch Ideas
	public void PlayDecorationScript()
    {
		_GenerateCharacterById("noble01", true, false, true);
    }

	public void PlayManagementScript(List<string> availableClasses)
    {
		// The script introduces them as managers now open for hire.
		foreach (string id in availableClasses)
			PlayerGlobals.Instance.AddManager(id);
		_GenerateCharactersById(availableClasses, true, false, true);
	}

	public void PlayEndingsScript()
    {
		_GenerateCharacterById("merchant00", true, false, true);
		PlayerGlobals.Instance.PassDays(1);
	}
    #endregion
}
