using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One slot of a fixture and the item shown in it: the item's id, its price as a share of its list
/// price, and its shine, which polishing raises and time wears off. A slot without an id is open.
/// Dropped loot reuses it only as a graphic.
/// </summary>
public class ShelfItemObject : MonoBehaviour
{
	private const float FRAMES_PER_SECOND = 30f; // the polish decay is a rate a frame
	public const float LAST_MINUTE = 0.85f; // share of the day after which late prices and sales apply and no special character comes

	private ShelfObject _shelf;
	private PointInt _pos;
	private string _itemId;
	private float _percent = 1f;
	private float _shine;
	private List<BoostStruct> _boosts = new List<BoostStruct>();

	private tk2dSprite _sprite;
	private BoxCollider _collider;
	private GameObject _shineGraphic;
	private GameObject _arrow;

	void Awake()
	{
		_sprite = GetComponent<tk2dSprite>();
		_collider = GetComponent<BoxCollider>();
		_shineGraphic = transform.Find("Shine").gameObject;
		_shineGraphic.GetComponent<tk2dSprite>().SetSprite("shine00");
		_shineGraphic.SetActive(false);
		_arrow = transform.Find("Arrow").gameObject;
		_arrow.GetComponent<tk2dSprite>().SetSprite("arrow00");
		_arrow.SetActive(false);
	}

	void Update()
	{
		// Shine wears off while the shop is selling.
		if (_itemId == null || _shine <= 0f || GuiGlobals.Instance.IsPaused())
			return;
		_shine = Mathf.Max(0f, _shine - PlayerGlobals.Instance.GetPolishDecayBonus() * FRAMES_PER_SECOND * Time.deltaTime);
		_shineGraphic.SetActive(_shine >= 0.5f);
	}

	public void Initialize(ShelfObject shelf, PointInt pos)
	{
		_shelf = shelf;
		_pos = pos;
		gameObject.name = string.Format("Slot{0}_{1}", pos.x, pos.y);
		_collider.size = new Vector3(16, 16, 1);
		SetItem(null, 1f, 0f);
	}

	public void SetItem(string id, float percent, float shine)
	{
		_itemId = id;
		_percent = percent;
		_shine = shine;
		_sprite.SetSprite(id == null ? "slot00" : DataGlobals.Instance.GetEquipmentById(id).sprite);
		_shineGraphic.SetActive(id != null && _shine >= 0.5f);
		if (id == null)
			_arrow.SetActive(false);
	}

	public PointInt GetPosition()
	{
		return _pos;
	}

	public string GetItemId()
	{
		return _itemId;
	}

	public string GetItemIdClone()
	{
		return _itemId;
	}

	public float GetPercent()
	{
		return _percent;
	}

	public void SetPercent(float percent)
	{
		_percent = percent;
	}

	public float GetShine()
	{
		return _shine;
	}

	public List<BoostStruct> GetItemBoosts()
	{
		return _boosts;
	}

	/// <summary>
	/// Dirt, 0..100, comes from the wear of the fixture, and shine keeps it off.
	/// </summary>
	public float GetDirtiness()
	{
		if (_shelf == null)
			return 0f;
		return (100f - _shelf.GetDurability()) * (1f - _shine);
	}

	/// <summary>
	/// The list price times the percent. A sale adds the polish bonuses, the late-day price rise
	/// and the customer's tip.
	/// </summary>
	public int GetCurrentPrice(bool isSale = false)
	{
		int price = Mathf.RoundToInt(DataGlobals.Instance.GetEquipmentById(_itemId).GetCost() * _percent);
		if (isSale)
		{
			int basePrice = price;
			price += PlayerGlobals.Instance.GetItemPolishBonus(basePrice, _shine);
			price += PlayerGlobals.Instance.GetPolishPercentBonus(basePrice, _shine);
			if (GuiGlobals.Instance.GetDaytimePercent() >= LAST_MINUTE)
				price += Mathf.RoundToInt(basePrice * PlayerGlobals.Instance.GetLastMinutePriceRateChange());
			price += PlayerGlobals.Instance.GetFlatTip(2);
		}
		return Mathf.Max(1, price);
	}

	public void ShowArrow(bool b)
	{
		_arrow.SetActive(b && _itemId != null);
	}

	public void EnableCollider(bool b)
	{
		_collider.enabled = b;
	}

	/// <summary>
	/// The item leaves the display (sold or taken back); the slot stays, open.
	/// </summary>
	public void DestroyItem()
	{
		SetItem(null, 1f, 0f);
	}

	/// <summary>
	/// Polishing mode rubs the item; in setup a click opens the furnish menu for this slot.
	/// </summary>
	private void OnClick()
	{
		if (_shelf == null || !_collider.enabled)
			return;
		if (GuiGlobals.Instance.IsPolishMode())
		{
			if (_itemId != null)
				_Polish();
		}
		else if (GuiGlobals.Instance.IsSetupMode() && !GuiGlobals.Instance.HasFocusBuilding())
		{
			GuiGlobals.Instance.ShowFurnishMenu(_shelf, this, _pos);
		}
	}

	/// <summary>
	/// Each rub costs gold and adds a quarter of full shine; a roll under the polish rate makes it
	/// sparkle at once.
	/// </summary>
	private void _Polish()
	{
		int cost = PlayerGlobals.Instance.GetPolishCost();
		Vector3 screenPos = HelperGlobals.Instance.GetLocalShopWorldToScreen(transform);
		if (!PlayerGlobals.Instance.SubtractGold(cost))
		{
			GuiGlobals.Instance.ShowAnimatedText("Not enough gold!", screenPos);
			return;
		}
		_shine = (Random.Range(0, 100) < PlayerGlobals.Instance.GetPolishRate()) ? 1f : Mathf.Min(1f, _shine + 0.25f);
		_shineGraphic.SetActive(_shine >= 0.5f);
		GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.Polish, transform);
		GuiGlobals.Instance.ShowAnimatedText(string.Format("-{0}G", cost), screenPos);
	}

	private void OnHover(bool isOver)
	{
		if (!isOver || _itemId == null)
		{
			GuiGlobals.Instance.ForceHide2DTooltip();
			return;
		}
		string msg = string.Format("{0}\n{1}G", DataGlobals.Instance.GetEquipmentById(_itemId).name, GetCurrentPrice());
		GuiGlobals.Instance.Show2DTooltip(msg, HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0f, 8f, 0f)));
	}
}
