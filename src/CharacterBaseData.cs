using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's own character, saved inside PlayerGlobals: looks, equipment, stat experience,
/// secondary stats, preferences, badge points and the active pets and companions.
/// </summary>
public class CharacterBaseData
{
	public string name;
	public char gender;
	public string skinId;
	public string hairId;
	/// <summary>
	/// Six hex digits, as HelperGlobals.HexToColor reads them.
	/// </summary>
	public string hairColorId;
	public string clothingId;
	public string weaponId;
	public string armorId;

	// stat experience, turned into levels through the experience curve
	public int str_bonus;
	public int def_bonus;
	public int charm_bonus;
	public int gold_bonus;
	public int belt_size;

	// secondary stats
	public int toolmaking;
	public int alchemy;
	public int capturing;
	public int magic;
	public int hunting;
	public int healing;
	public int bartending;
	public int gathering;
	public int sewing;
	public int cooking;
	public int jewelcrafting;

	public string pref_dream;
	public string pref_value;
	public string pref_pet;

	public int fortunePoints;
	public int explorationPoints;
	public int popularityPoints;

	public List<string> activePets;
	public List<string> activeCompanions;

	/// <summary>
	/// A new character: the default look and outfit, nothing equipped, no experience and a three slot belt.
	/// </summary>
	public void Reset()
	{
		name = string.Empty;
		gender = 'm';
		skinId = "skin00_0";
		hairId = "hair00";
		hairColorId = "6B4A2F";
		clothingId = "clothing00";
		weaponId = null;
		armorId = null;

		str_bonus = 0;
		def_bonus = 0;
		// charm and gold levels are read from one point below the stored value
		charm_bonus = 1;
		gold_bonus = 1;
		belt_size = 3;

		toolmaking = 0;
		alchemy = 0;
		capturing = 0;
		magic = 0;
		hunting = 0;
		healing = 0;
		bartending = 0;
		gathering = 0;
		sewing = 0;
		cooking = 0;
		jewelcrafting = 0;

		pref_dream = null;
		pref_value = null;
		pref_pet = null;

		fortunePoints = 0;
		explorationPoints = 0;
		popularityPoints = 0;

		activePets = new List<string>();
		activeCompanions = new List<string>();
	}
}
