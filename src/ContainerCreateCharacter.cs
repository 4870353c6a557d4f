/*
 * Each option is an index into its own list, stored in _index at the option's constant. Every
 * change goes through _UpdateDisplay, which rewrites all the labels and then sets the preview
 * sprites from the skin, hair and clothing labels. Each option's Prev and Next buttons call
 * _OnCycle with the option index and a step of -1 or 1, both bound into their EventDelegate. Done
 * checks the name, then stores the looks, gender and three preferences before the world map opens.
 * Back returns to the start menu.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// New game: the player types a name and cycles through skin, hair, hair colour, clothing and the
/// three preferences with each option's previous and next buttons; Done stores the shopkeeper and
/// goes on to the world map. The looks come from an AnimatorData built from the lists below, which
/// the scene sets; the skins are animator names that GetSkinByIndex turns into sprites.
/// </summary>
public class ContainerCreateCharacter : BaseWindow
{
	/// <summary>
	/// These are semicolon-separated lists, parsed in _OnAwake by ParseList or the AnimatorData.
	/// HairColors, Dreams, Values and Pets each need at least one entry, because _UpdateDisplay
	/// reads index 0 of each on open and _OnCycle divides by the count.
	/// </summary>
	public string Skins = "skin00;skin01;skin02";
	public string Hairs = "hair00;hair01;hair02;hair03";
	public string Clothings = "clothing00;clothing01;clothing02";
	/// <summary>
	/// Six-digit hex colours, used both as NGUI colour tags in the label and, through HexToColor,
	/// as the tint of the hair sprite.
	/// </summary>
	public string HairColors = "3B2417;8C5A2B;E0C070;C04040;A0A0A0";
	public string Dreams = "Riches;Fame;Adventure";
	public string Values = "Honesty;Loyalty;Ambition";
	public string Pets = "Dog;Cat;Bird";

	// option indices, in the order of the option children
	private const int SKIN = 0;
	private const int HAIR = 1;
	private const int HAIR_COLOR = 2;
	private const int CLOTHING = 3;
	private const int DREAM = 4;
	private const int VALUE = 5;
	private const int PET = 6;
	/// <summary>
	/// These are child names under Options, indexed by the constants above; the array's length
	/// sizes _index and _optionLabels.
	/// </summary>
	private static readonly string[] OPTIONS = { "Skin", "Hair", "HairColor", "Clothing", "Dream", "Value", "Pet" };

	private AnimatorData _animator;
	private List<string> _hairColors;
	private List<string> _dreams;
	private List<string> _values;
	private List<string> _pets;
	private int[] _index;
	private UILabel[] _optionLabels;
	/// <summary>
	/// Either 'm' or 'f'; it chooses the random names and the gender label text.
	/// </summary>
	private char _gender = 'm';

	private UILabel _nameLabel;
	private UILabel _genderLabel;
	private tk2dSprite _skinSprite;
	private tk2dSprite _hairSprite;
	private tk2dSprite _clothingSprite;

	public override void _OnAwake()
	{
		_animator = new AnimatorData("player", Hairs, Clothings, null, Skins);
		_hairColors = HelperGlobals.Instance.ParseList(HairColors);
		_dreams = HelperGlobals.Instance.ParseList(Dreams);
		_values = HelperGlobals.Instance.ParseList(Values);
		_pets = HelperGlobals.Instance.ParseList(Pets);
		_index = new int[OPTIONS.Length];
		_optionLabels = new UILabel[OPTIONS.Length];

		// typed into by the player
		_nameLabel = transform.Find("NameInput/Label").GetComponent<UILabel>();
		_genderLabel = _AddButton("Gender", string.Empty, _OnGenderClick).transform.Find("Label").GetComponent<UILabel>();
		_AddButton("Randomize", "Randomize", _OnRandomizeClick);
		_AddButton("Done", "Done", _OnDoneClick);

		for (int i = 0; i < OPTIONS.Length; i++)
		{
			Transform option = transform.Find("Options/" + OPTIONS[i]);
			_optionLabels[i] = option.Find("Label").GetComponent<UILabel>();
			_AddCycleButton(option, "Prev", "<", i, -1);
			_AddCycleButton(option, "Next", ">", i, 1);
		}

		Transform preview = transform.Find("Preview");
		_skinSprite = preview.Find("Skin").GetComponent<tk2dSprite>();
		_hairSprite = preview.Find("Hair").GetComponent<tk2dSprite>();
		_clothingSprite = preview.Find("Clothing").GetComponent<tk2dSprite>();

		base._OnAwake();
	}

	private void _AddCycleButton(Transform option, string name, string caption, int optionIndex, int step)
	{
		UIButton button = option.Find(name).GetComponent<UIButton>();
		button.transform.Find("Label").GetComponent<UILabel>().text = caption;
		// NGUI fills the two parameters of _OnCycle by position, so optionIndex and step are bound
		// to this button when it is made.
		EventDelegate eventDelegate = new EventDelegate(this, "_OnCycle");
		eventDelegate.parameters[0].value = optionIndex;
		eventDelegate.parameters[1].value = step;
		button.onClick.Add(eventDelegate);
	}

	public override void _OnOpen()
	{
		// A fresh random name is set each time the window opens, replacing whatever was typed
		// before.
		_nameLabel.text = HelperGlobals.Instance.GetRandomName(_gender);
		_UpdateDisplay();
		base._OnOpen();
	}

	private int _GetCount(int option)
	{
		switch (option)
		{
			case SKIN: return _animator.GetSkin().Count;
			case HAIR: return _animator.GetHair().Count;
			case HAIR_COLOR: return _hairColors.Count;
			case CLOTHING: return _animator.GetClothing().Count;
			case DREAM: return _dreams.Count;
			case VALUE: return _values.Count;
			default: return _pets.Count;
		}
	}

	private void _OnCycle(int option, int step)
	{
		int count = _GetCount(option);
		// Adding count before the modulo keeps a step of -1 from index 0 non-negative: with 3
		// dreams, (0 - 1 + 3) % 3 = 2 wraps to the last one.
		_index[option] = (_index[option] + step + count) % count;
		_UpdateDisplay();
	}

	private void _OnGenderClick()
	{
		_gender = (_gender == 'm') ? 'f' : 'm';
		_nameLabel.text = HelperGlobals.Instance.GetRandomName(_gender);
		_UpdateDisplay();
	}

	private void _OnRandomizeClick()
	{
		_nameLabel.text = HelperGlobals.Instance.GetRandomName(_gender);
		// IndexOf gives -1 when the random skin is not in the list, and Mathf.Max turns that into
		// 0.
		_index[SKIN] = Mathf.Max(0, _animator.GetSkin().IndexOf(_animator.GetRandomSkin()));
		_index[HAIR] = _animator.GetHair().IndexOf(_animator.GetRandomHair());
		_index[CLOTHING] = _animator.GetClothing().IndexOf(_animator.GetRandomClothing());
		// Random.Range with ints excludes the upper bound, so this covers indices 0 to Count - 1.
		// Dream, value and pet keep their current choice.
		_index[HAIR_COLOR] = Random.Range(0, _hairColors.Count);
		_UpdateDisplay();
	}

	private void _UpdateDisplay()
	{
		_genderLabel.text = (_gender == 'm') ? "Male" : "Female";
		_optionLabels[SKIN].text = _animator.GetSkinByIndex(_index[SKIN]);
		_optionLabels[HAIR].text = _animator.GetHairByIndex(_index[HAIR]);
		_optionLabels[HAIR_COLOR].text = string.Format("[{0}]#{0}[-]", _hairColors[_index[HAIR_COLOR]]);
		_optionLabels[CLOTHING].text = _animator.GetClothingByIndex(_index[CLOTHING]);
		_optionLabels[DREAM].text = _dreams[_index[DREAM]];
		_optionLabels[VALUE].text = _values[_index[VALUE]];
		_optionLabels[PET].text = _pets[_index[PET]];

		// The sprites read the label texts just set, so the labels must be written first.
		_skinSprite.SetSprite(_optionLabels[SKIN].text);
		_hairSprite.SetSprite(_optionLabels[HAIR].text);
		_hairSprite.color = HelperGlobals.Instance.HexToColor(_hairColors[_index[HAIR_COLOR]]);
		_clothingSprite.SetSprite(_optionLabels[CLOTHING].text);
	}

	private void _OnDoneClick()
	{
		string playerName = _nameLabel.text;
		// A blank or whitespace-only name stops here with a message, and nothing is stored.
		if (playerName == null || playerName.Trim() == string.Empty)
		{
			GuiGlobals.Instance.ShowSimpleMessage("Please enter a name for your shopkeeper");
			return;
		}

		PlayerGlobals.Instance.SetNewSelfGraphic(playerName.Trim(), _animator.GetSkinByIndex(_index[SKIN]), _animator.GetHairByIndex(_index[HAIR]),
			HelperGlobals.Instance.HexToColor(_hairColors[_index[HAIR_COLOR]]), _animator.GetClothingByIndex(_index[CLOTHING]), _gender);
		PlayerGlobals.Instance.SetPreferenceDream(_dreams[_index[DREAM]]);
		PlayerGlobals.Instance.SetPreferenceValue(_values[_index[VALUE]]);
		PlayerGlobals.Instance.SetPreferencePet(_pets[_index[PET]]);

		// a new game starts on the world map
		Close();
		GuiGlobals.Instance.ShowWorldMap();
	}

	public override void _OnBack()
	{
		Close();
		GuiGlobals.Instance.ShowStartMenu();
	}
}
