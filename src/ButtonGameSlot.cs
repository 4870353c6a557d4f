/*
 * Shows one save-file slot, either as a message label or as the saved name, date and a character
 * built from skin, hair and clothing sprites, and reports clicks through a callback. Awake caches
 * the children and hooks _OnClick to the UIButton, and one of the Initialize overloads then sets
 * which callback fires. SetLargeText reads the save for a slot number and fills the display. When
 * no save exists it shows the message instead.
 */
using UnityEngine;

public class ButtonGameSlot : MonoBehaviour
{
	private string _id = null;
	private int _index = -1;

	private UILabel _labels;
	private UILabel _name;
	private UILabel _date;
	private UILabel _empty;

	private tk2dSprite _skinSprite;
	private tk2dSprite _hairSprite;
	private tk2dSprite _clothingSprite;

	private UIButton _button;

	private GenericCallback<string> _pressCallback;
	private GenericCallback<int> _pressNumberedCallback;

	// Use this for initialization
	void Awake()
	{
		_labels = this.transform.Find("Labels").GetComponent<UILabel>();
		_name = _labels.transform.Find("Name").GetComponent<UILabel>();
		_date = _labels.transform.Find("Date").GetComponent<UILabel>();
		_empty = this.transform.Find("LabelEmpty").GetComponent<UILabel>();

		_skinSprite = this.transform.Find("Character").GetComponent<tk2dSprite>();
		_hairSprite = _skinSprite.transform.Find("Hair").GetComponent<tk2dSprite>();
		_clothingSprite = _skinSprite.transform.Find("Clothing").GetComponent<tk2dSprite>();
		
		_button = this.transform.GetComponent<UIButton>();
		
		EventDelegate.Add(_button.onClick, _OnClick);
	}
	
	// Use this for initialization
	void Start ()
	{
	}

	public void SetEmpty()
	{
		_labels.gameObject.SetActive(false);
		_skinSprite.gameObject.SetActive(false);
		_empty.gameObject.SetActive(true);
	}

	public void SetSavedData(int n)
	{

	}

	public void Initialize(string id, GenericCallback<string> pressCallback = null)
	{
		_id = id;
		_pressCallback = pressCallback;
	}

	/// <summary>
	/// This overload does not clear a string callback set earlier, and _OnClick prefers the
	/// numbered callback whenever both exist.
	/// </summary>
	public void Initialize(string id, int index, GenericCallback<int> pressCallback = null)
	{
		_id = id;
		_index = index;
		_pressNumberedCallback = pressCallback;
	}

	public void SetText(string msg, int saveNum)
	{
		_empty.text = msg;

		_labels.gameObject.SetActive(false);
		_skinSprite.gameObject.SetActive(false);
		_empty.gameObject.SetActive(true);
	}

	public void SetLargeText(string msg, int saveNum)
	{
		// A null result means that slot has no save, and msg is shown as plain text.
		PlayerSaveData d = PlayerGlobals.Instance.BorrowSavedData(saveNum);

		if(d == null)
		{
			_empty.text = msg;
			
			_labels.gameObject.SetActive(false);
			_skinSprite.gameObject.SetActive(false);
			_empty.gameObject.SetActive(true);
			return;
		}

		// Slot numbers above 10 keep whatever display they already had.
		if(saveNum > 10) return;
		
		_labels.text = string.Format("[ffed00]{0}[-]", msg);
		_name.text = d.Name;
		_date.text = d.Date;

		_skinSprite.SetSprite(d.Skin);
		_clothingSprite.SetSprite(d.Clothing);
		_hairSprite.SetSprite(d.Hair);

		Color32 c = HelperGlobals.Instance.HexToColor(d.HairColor);
		
		string outfitId = DataGlobals.Instance.FindOutfitIdBySprite(d.Clothing);
		// Outfits that hide hair give the hair sprite its color with alpha 0, so it stays set but
		// invisible. Other outfits make it fully opaque.
		if(DataGlobals.Instance.GetDecorationData(outfitId).HideHair())
		{
			_hairSprite.color = new Color32(c.r, c.g, c.b, 0);
		}
		else
		{
			_hairSprite.color = new Color32(c.r, c.g, c.b, 255);
		}
		
		_labels.gameObject.SetActive(true);
		_skinSprite.gameObject.SetActive(true);
		_empty.gameObject.SetActive(false);
	}

	private void OnPress(bool isPressed)
	{
	}

	/// <summary>
	/// The numbered callback wins, then the string callback. With neither set, a click calls
	/// HideGameFiles.
	/// </summary>
	private void _OnClick()
	{
		if(_pressNumberedCallback != null)
		{
			_pressNumberedCallback(_index);
		}
		else if(_pressCallback != null)
		{
			_pressCallback(_id);
		}
		else
		{
			GuiGlobals.Instance.HideGameFiles();
		}
	}
}
