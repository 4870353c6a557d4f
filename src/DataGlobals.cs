/*
 * Loads every game data JSON file from Unity Resources in Init and turns each row into a typed
 * data object kept in per-kind dictionaries or lists. It then serves those objects through
 * lookups, most of which return null or a stated default for an unknown id. Rows arrive as
 * id-to-field string maps, and small static helpers read each field with a fallback when it is
 * absent and parse numbers with the invariant culture. Some lookups walk collections linearly, and
 * a few consult PlayerGlobals for the current world, the current dungeon or answered polls. Init
 * must run before any lookup or picker, because every collection is null until then.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using JsonFx.Json;

/**
 *  DataGlobals Class
 *  - Loads the game data (Resources/Data/*.json) and hands it out by id.
 *  Most files map an id to a row of fields; lists inside a field are ';'-separated and tables
 *  are "key:value" pairs (see HelperGlobals.ParseList and ParseStringIntTable).
 **/

public class DataGlobals
{
	#region Singleton
	private static DataGlobals instance = null;
	/// <summary>
	/// Created lazily on first access. The constructor loads nothing, so Init has to be called
	/// before any collection exists.
	/// </summary>
	public static DataGlobals Instance { get { if (instance == null) { instance = new DataGlobals(); } return instance; } }
	#endregion

	#region Variables
	/// <summary>
	/// Set false at the start of Init and true only after the last file loads, so a parse error or
	/// a missing file partway through leaves it false.
	/// </summary>
	private bool _isDataLoaded = false;

	private Dictionary<string, EquipmentData> _equipment;
	private Dictionary<string, FixtureData> _fixtures;
	private Dictionary<string, DecorationData> _decorations;
	private Dictionary<string, DecorationData> _outfits;
	private Dictionary<string, CharacterData> _characters;
	private Dictionary<string, WorldData> _worlds;
	private Dictionary<string, DungeonData> _dungeons;
	private Dictionary<string, EnemyData> _enemies;
	private Dictionary<string, SkillData> _skills;
	/// <summary>
	/// Keyed by the UnlockId parsed from each row id, so every key in unlocks.json must map to a
	/// distinct member. Two unknown names would both become NotFound, and the second Add would
	/// throw.
	/// </summary>
	private Dictionary<Constants.UnlockId, UnlockData> _unlocks;
	private Dictionary<string, RewardData> _rewards;
	/// <summary>
	/// Groups reward ids by their optional level field; rewards without a level live only in
	/// _rewards.
	/// </summary>
	private Dictionary<int, List<string>> _rewardLevels;
	private Dictionary<string, RecipeData> _recipes;
	private Dictionary<string, PetData> _pets;
	private Dictionary<string, MissionData> _missions;
	private Dictionary<string, ConsumePower> _powers;
	private Dictionary<string, ConversationData> _conversations;
	private Dictionary<string, BaseItemData> _products;
	private Dictionary<string, BagData> _bags;
	private List<AffinityData> _affinities;
	private List<BadgeData> _badges;
	private List<EventStruct> _calendarEvents;
	private Dictionary<string, string> _questMap;
	/// <summary>
	/// Named integer lists read straight from curves.json, such as experience, training, loan,
	/// student_loan and sold_checks. The getters index them by name and throw KeyNotFoundException
	/// if a name is absent.
	/// </summary>
	private Dictionary<string, List<int>> _curves;
	/// <summary>
	/// Named string lists from texts.json: pools of random lines, the list of poll ids, and each
	/// poll's own entry keyed by its id.
	/// </summary>
	private Dictionary<string, List<string>> _texts;

	/// <summary>
	/// Character ids the random customer picker draws from; an id listed twice comes twice as often.
	/// </summary>
	private List<string> _keyList;
	#endregion

	#region Public Methods
	/// <summary>
	/// Reads every data file.
	/// </summary>
	public void Init()
	{
		// Reset first so a re-run reports not-loaded until it completes; every collection below is
		// rebuilt from scratch.
		_isDataLoaded = false;

		// These three files deserialize directly into their JSON shapes; every other file is read
		// as rows of string fields.
		_curves = _Load<Dictionary<string, List<int>>>("curves.json");
		_texts = _Load<Dictionary<string, List<string>>>("texts.json");
		_questMap = _Load<Dictionary<string, string>>("questmap.json");

		_equipment = new Dictionary<string, EquipmentData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("items.json"))
		{
			Dictionary<string, string> row = r.Value;
			// A missing sprite falls back to the row id and a missing yield to 1. Any other absent
			// number becomes 0 and any absent string null.
			_equipment.Add(r.Key, new EquipmentData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"),
				_Get(row, "sub"), _Get(row, "power"), _Enum(row, "piece", default(Constants.PieceType)), _Int(row, "rarity"), _Table(row, "augments"),
				_Int(row, "days"), _Get(row, "result"), _Get(row, "bonus"), _Int(row, "yield", 1), _Int(row, "back"), _Bool(row, "hardy")));
		}

		_fixtures = new Dictionary<string, FixtureData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("fixtures.json"))
		{
			Dictionary<string, string> row = r.Value;
			List<int> allowedRows = new List<int>();
			foreach (string n in _List(row, "allowed_rows"))
			{
				// Parsed with the invariant culture; a non-integer entry throws and aborts Init.
				allowedRows.Add(int.Parse(n, CultureInfo.InvariantCulture));
			}
			// A fixture whose cols or rows field is missing is sized one column by one row.
			_fixtures.Add(r.Key, new FixtureData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"),
				_Int(row, "cols", 1), _Int(row, "rows", 1), _List(row, "effects"), _List(row, "upgrades"), allowedRows, _Bool(row, "aura"), _Int(row, "reach")));
		}

		// Decorations and outfits share one row format and the DecorationData type, which is why
		// GetDecorationData can search both.
		_decorations = _LoadDecorations("decorations.json");
		_outfits = _LoadDecorations("outfits.json");

		_characters = new Dictionary<string, CharacterData>();
		// Rebuilt here, so after Init the picker holds only the ids added by the character loop
		// below.
		_keyList = new List<string>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("characters.json"))
		{
			Dictionary<string, string> row = r.Value;
			AnimatorData animator = null;
			// Only characters with a skin field get layered animator parts; all others carry a
			// null animator.
			if (_Get(row, "skin") != null)
			{
				animator = new AnimatorData(r.Key, _Get(row, "hair"), _Get(row, "clothing"), _Get(row, "accessories"), _Get(row, "skin"));
			}
			_characters.Add(r.Key, new CharacterData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"),
				_Enum(row, "class", default(Constants.HeroClass)), _Enum(row, "gender", Constants.Gender.Male), _Get(row, "face"), animator,
				_List(row, "likes"), _Get(row, "sell_skill"), _Get(row, "world")));
			// "rate" puts plain customers in the random picker from the start
			ForceAddToKeyList(r.Key, _Int(row, "rate"));
		}

		_worlds = new Dictionary<string, WorldData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("worlds.json"))
		{
			Dictionary<string, string> row = r.Value;
			// A missing shop_unlock gives UnlockId.None rather than BasicBeginning (see
			// _UnlockOrNone).
			_worlds.Add(r.Key, new WorldData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"),
				_Get(row, "prerequisite"), _UnlockOrNone(row, "shop_unlock"), _Get(row, "bg_dungeon"), _Get(row, "bg_ground"), _Get(row, "bg_sky"),
				_List(row, "dungeons"), _List(row, "other_shops"), _List(row, "customers")));
		}

		_dungeons = new Dictionary<string, DungeonData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("dungeons.json"))
		{
			Dictionary<string, string> row = r.Value;
			// When omitted, level, enemy_count and min_drops default to 1 and speed to 0.
			_dungeons.Add(r.Key, new DungeonData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"),
				_Enum(row, "type", default(Constants.DungeonEffect)), _Int(row, "level", 1), _Int(row, "enemy_count", 1), _Int(row, "min_drops", 1), _Float(row, "speed"),
				_UnlockOrNone(row, "unlocks"), _Get(row, "background"), _Get(row, "ground"), _Get(row, "boss"),
				_List(row, "props"), _List(row, "enemies"), _List(row, "drops"), _List(row, "special_drops")));
		}

		_enemies = new Dictionary<string, EnemyData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("enemies.json"))
		{
			Dictionary<string, string> row = r.Value;
			// A missing tint falls back to the string "FFFFFF" before HexToColor converts it.
			_enemies.Add(r.Key, new EnemyData(_Get(row, "name"), _Get(row, "sprite", r.Key), _Get(row, "animator"),
				HelperGlobals.Instance.HexToColor(_Get(row, "tint", "FFFFFF")), _Int(row, "hp"), _Int(row, "attack")));
		}

		_skills = new Dictionary<string, SkillData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("skills.json"))
		{
			Dictionary<string, string> row = r.Value;
			// Skills have no price or unlock of their own: cost is passed as 0 and unlock as null,
			// and the sprite default is a fixed name rather than the row id.
			_skills.Add(r.Key, new SkillData(_Get(row, "category"), _Get(row, "sprite", "gmark00"), _Get(row, "name"), _Get(row, "desc"), 0, null,
				_Float(row, "duration"), _Table(row, "variables")));
		}

		_unlocks = new Dictionary<Constants.UnlockId, UnlockData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("unlocks.json"))
		{
			Dictionary<string, string> row = r.Value;
			// The finish text falls back to desc when absent. The message type falls back to Popup
			// when it is missing or is not a RevealMessageType name, with case ignored.
			_unlocks.Add(GetUnlockIdEnum(r.Key), new UnlockData(_Get(row, "category"), _Get(row, "sprite", "popup00"), _Get(row, "name"), _Get(row, "desc"), 0, _Get(row, "prerequisite"),
				_Enum(row, "type", Constants.RevealMessageType.Popup), _Get(row, "finish", _Get(row, "desc")), _Get(row, "text"), _List(row, "rewards")));
		}

		_rewards = new Dictionary<string, RewardData>();
		_rewardLevels = new Dictionary<int, List<string>>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("rewards.json"))
		{
			Dictionary<string, string> row = r.Value;
			// amount defaults to 1, and category defaults to Other.
			_rewards.Add(r.Key, new RewardData(_Get(row, "id"), _Enum(row, "category", Constants.RewardCategory.Other), _Int(row, "amount", 1), _Get(row, "name"), _Get(row, "sprite")));
			// rewards with a level can come out of that level's dungeon chests
			if (_Get(row, "level") != null)
			{
				// The field is known to be present here, so _Int parses it, and a non-numeric
				// level throws. Example: a row with level "2" lands in _rewardLevels[2], and that
				// list is created on first use.
				int level = _Int(row, "level");
				if (!_rewardLevels.ContainsKey(level))
				{
					_rewardLevels.Add(level, new List<string>());
				}
				_rewardLevels[level].Add(r.Key);
			}
		}

		_recipes = new Dictionary<string, RecipeData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("recipes.json"))
		{
			Dictionary<string, string> row = r.Value;
			_recipes.Add(r.Key, new RecipeData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"),
				_Get(row, "base"), _Table(row, "ingredients"), _Get(row, "result")));
		}

		_pets = new Dictionary<string, PetData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("pets.json"))
		{
			Dictionary<string, string> row = r.Value;
			_pets.Add(r.Key, new PetData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"), _Get(row, "power")));
		}

		_missions = new Dictionary<string, MissionData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("missions.json"))
		{
			Dictionary<string, string> row = r.Value;
			// days defaults to 1; rewards is a key:value table read by ParseStringIntTable.
			_missions.Add(r.Key, new MissionData(_Get(row, "title"), _Get(row, "hero"), _Int(row, "days", 1), _Table(row, "rewards")));
		}

		_powers = new Dictionary<string, ConsumePower>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("powers.json"))
		{
			Dictionary<string, string> row = r.Value;
			Dictionary<Constants.ConsumeType, int> effects = new Dictionary<Constants.ConsumeType, int>();
			foreach (KeyValuePair<string, int> effect in _Table(row, "effects"))
			{
				// Enum.Parse here is case-sensitive and throws on any name that is not a
				// ConsumeType, unlike _Enum, which ignores case and falls back.
				effects.Add((Constants.ConsumeType)Enum.Parse(typeof(Constants.ConsumeType), effect.Key), effect.Value);
			}
			_powers.Add(r.Key, new ConsumePower(_Get(row, "name"), _Get(row, "desc"), effects));
		}

		_conversations = new Dictionary<string, ConversationData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("conversations.json"))
		{
			Dictionary<string, string> row = r.Value;
			_conversations.Add(r.Key, new ConversationData(_Get(row, "name"), _Get(row, "sprite"), _Get(row, "text"), _Get(row, "next")));
		}

		_affinities = new List<AffinityData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("affinities.json"))
		{
			Dictionary<string, string> row = r.Value;
			// The quest passes through GetUnlockIdEnum, so a missing quest becomes BasicBeginning
			// and a misspelt one becomes NotFound.
			_affinities.Add(new AffinityData(_Enum(row, "class", default(Constants.HeroClass)), _Enum(row, "gender", Constants.Gender.Male), _Int(row, "level"), GetUnlockIdEnum(_Get(row, "quest"))));
		}

		// bags are also products, the merchandise the player owns
		_products = new Dictionary<string, BaseItemData>();
		_bags = new Dictionary<string, BagData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("bags.json"))
		{
			Dictionary<string, string> row = r.Value;
			// Each bag row also yields a plain BaseItemData under the same id in _products.
			_products.Add(r.Key, new BaseItemData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock")));
			// the pattern is rows of comma-separated tile types, the rows separated by ';'
			List<string> patternRows = _List(row, "pattern");
			BagData bag = new BagData();
			bag.m_BeltSize = _Int(row, "belt");
			// The grid is sized from the row count and the first row's tile count, so no row may
			// hold more tiles than the first. Example: pattern "1,0,1;1,1" gives an int[2,3], and
			// the shorter second row leaves its last cell at 0.
			bag.m_BagValues = new int[patternRows.Count, patternRows.Count > 0 ? HelperGlobals.Instance.ParseIntList(patternRows[0], ',').Count : 0];
			for (int i = 0; i < patternRows.Count; i++)
			{
				List<int> tiles = HelperGlobals.Instance.ParseIntList(patternRows[i], ',');
				for (int j = 0; j < tiles.Count; j++)
				{
					bag.m_BagValues[i, j] = tiles[j];
				}
			}
			_bags.Add(r.Key, bag);
		}

		_badges = new List<BadgeData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("badges.json"))
		{
			Dictionary<string, string> row = r.Value;
			_badges.Add(new BadgeData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"), r.Key));
		}

		_calendarEvents = new List<EventStruct>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows("events.json"))
		{
			// _CreateEvent picks the EventStruct subclass from the row's type field.
			_calendarEvents.Add(_CreateEvent(r.Key, r.Value));
		}

		// Reached only if every file above loaded without an exception.
		_isDataLoaded = true;
		Debug.Log("*********Data Initialized*********");
	}

	public bool IsDataLoaded()
	{
		return _isDataLoaded;
	}
	#endregion

	#region Look-ups
	public EquipmentData GetEquipmentById(string id)
	{
		// _Find returns null for a null or unknown id instead of throwing, and the other ById
		// getters behave the same way.
		return _Find(_equipment, id);
	}

	public Dictionary<string, EquipmentData> GetEquipment()
	{
		// Returns the live dictionary, so any change a caller makes alters the data every other
		// caller sees.
		return _equipment;
	}

	public FixtureData GetFixtureById(string id)
	{
		return _Find(_fixtures, id);
	}

	public Dictionary<string, FixtureData> GetFixtures()
	{
		return _fixtures;
	}

	/// <summary>
	/// Finds a decoration or outfit by its id, or else by its sprite (a shop's style keeps sprites).
	/// </summary>
	public DecorationData GetDecorationData(string id)
	{
		// Tries the exact id in decorations, then in outfits, then a linear sprite search in each,
		// in that order. The first hit wins, so an id that equals another item's sprite resolves
		// by id.
		return _Find(_decorations, id) ?? _Find(_outfits, id) ?? _FindBySprite(_decorations, id) ?? _FindBySprite(_outfits, id);
	}

	/// <summary>
	/// The outfit worn as the given clothing sprite; an unknown sprite gives the first outfit, the
	/// plain clothes every character starts in.
	/// </summary>
	public string FindOutfitIdBySprite(string sprite)
	{
		// Remembers the first id enumerated as the fallback while scanning for a sprite match;
		// with no outfits loaded at all, the result is null.
		string firstId = null;
		foreach (KeyValuePair<string, DecorationData> pair in _outfits)
		{
			if (pair.Value.sprite == sprite)
			{
				return pair.Key;
			}
			if (firstId == null)
			{
				firstId = pair.Key;
			}
		}
		return firstId;
	}

	public CharacterData GetCharacterDataById(string id)
	{
		return _Find(_characters, id);
	}

	/// <summary>
	/// The first character of that class and gender, or null.
	/// </summary>
	public string FindCharacterbyGenderClass(Constants.Gender gender, Constants.HeroClass heroClass)
	{
		// Linear scan; when several characters share a gender and class, the first one enumerated
		// wins.
		foreach (KeyValuePair<string, CharacterData> pair in _characters)
		{
			if (pair.Value.gender == gender && pair.Value.hero_class == heroClass)
			{
				return pair.Key;
			}
		}
		return null;
	}

	public WorldData GetWorldDataById(string id)
	{
		return _Find(_worlds, id);
	}

	public WorldData GetCurrentWorldData()
	{
		return GetWorldDataById(PlayerGlobals.Instance.GetCurrentWorld());
	}

	public Dictionary<string, WorldData> GetWorlds()
	{
		return _worlds;
	}

	public List<string> GetWorldNames()
	{
		// Builds a fresh copy of the keys, unlike GetWorlds, which hands out the live dictionary.
		return new List<string>(_worlds.Keys);
	}

	public DungeonData GetDungeonDataById(string id)
	{
		return _Find(_dungeons, id);
	}

	public DungeonData GetCurrentDungeonData()
	{
		return GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId());
	}

	public EnemyData GetEnemyDataById(string id)
	{
		return _Find(_enemies, id);
	}

	public SkillData GetSkillData(string id)
	{
		return _Find(_skills, id);
	}

	/// <summary>
	/// The skill's name, or the id itself when there is no such skill.
	/// </summary>
	public string GetSkillNameFromId(string id)
	{
		SkillData data = GetSkillData(id);
		// Lets callers display an unknown skill id as it stands instead of handling null.
		return data == null ? id : data.name;
	}

	public UnlockData GetUnlockData(Constants.UnlockId id)
	{
		UnlockData data;
		return _unlocks.TryGetValue(id, out data) ? data : null;
	}

	/// <summary>
	/// A missing name is BasicBeginning (open from the start); an unknown one is NotFound.
	/// </summary>
	public Constants.UnlockId GetUnlockIdEnum(string id)
	{
		if (id == null || id == string.Empty)
		{
			return Constants.UnlockId.BasicBeginning;
		}
		Constants.UnlockId value;
		// Case-sensitive, unlike _Enum, so a name must match the UnlockId member exactly.
		return Enum.TryParse<Constants.UnlockId>(id, out value) ? value : Constants.UnlockId.NotFound;
	}

	/// <summary>
	/// The quest that an achievement key ("sell_total_10", "sell_weapon_5", ...) completes, or NotFound.
	/// </summary>
	public Constants.UnlockId GetQuestIdFromMap(string key)
	{
		string id;
		// An unmapped key gives NotFound. A mapped id is converted by GetUnlockIdEnum and follows
		// the same missing and unknown rules.
		return _questMap.TryGetValue(key, out id) ? GetUnlockIdEnum(id) : Constants.UnlockId.NotFound;
	}

	public List<int> GetSoldItemCheckValues()
	{
		// The indexer throws KeyNotFoundException if curves.json has no sold_checks entry.
		return _curves["sold_checks"];
	}

	public RewardData GetRewardData(string id)
	{
		return _Find(_rewards, id);
	}

	/// <summary>
	/// Ids of the rewards a dungeon chest of that level can give, or null.
	/// </summary>
	public List<string> GetRewardDataList(int level)
	{
		List<string> list;
		// Returns the shared list itself, not a copy.
		return _rewardLevels.TryGetValue(level, out list) ? list : null;
	}

	public RecipeData GetRecipeData(string id)
	{
		return _Find(_recipes, id);
	}

	public BaseItemData GetProductData(string id)
	{
		return _Find(_products, id);
	}

	public BagData GetBagData(string id)
	{
		return _Find(_bags, id);
	}

	/// <summary>
	/// The bag's tile pattern (Constants.GridTileType values).
	/// </summary>
	public int[,] GetBagType(string id)
	{
		// The id must name a loaded bag; GetBagData gives null for an unknown id, and
		// dereferencing that null throws.
		return GetBagData(id).m_BagValues;
	}

	public ConsumePower GetConsumePowerById(string id)
	{
		return _Find(_powers, id);
	}

	public PetData GetPetDataById(string id)
	{
		return _Find(_pets, id);
	}

	public Dictionary<string, PetData> GetPets()
	{
		return _pets;
	}

	public Dictionary<string, DecorationData> GetDecorations()
	{
		return _decorations;
	}

	public MissionData GetMissionById(string id)
	{
		return _Find(_missions, id);
	}

	/// <summary>
	/// The mission the hero can be sent on, or null.
	/// </summary>
	public string GetMissionIdByHero(string heroId)
	{
		// Returns the first mission whose hero matches, so a hero listed in several missions only
		// ever gets the first one enumerated.
		foreach (KeyValuePair<string, MissionData> m in _missions)
		{
			if (m.Value.GetHeroId() == heroId)
			{
				return m.Key;
			}
		}
		return null;
	}

	public ConversationData GetCoversationData(string id)
	{
		return _Find(_conversations, id);
	}

	/// <summary>
	/// The affinity step a class reaches at exactly that level, or null.
	/// </summary>
	public AffinityData GetAffinityData(Constants.HeroClass heroClass, int level)
	{
		// Matches on class and exact level only, ignoring gender, and returns the first such step
		// enumerated.
		foreach (AffinityData data in _affinities)
		{
			if (data.heroClass == heroClass && data.level == level)
			{
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// The quest of the highest affinity step of that class and gender reached at this level, or None.
	/// </summary>
	public Constants.UnlockId FindAffinityQuestId(Constants.HeroClass heroClass, Constants.Gender gender, int level)
	{
		AffinityData found = null;
		foreach (AffinityData data in _affinities)
		{
			// Keeps the highest step not above the given level. Example: steps at 1, 3 and 5 with
			// level 4 pick the level-3 step, while level 0 matches none and gives None. On a tie
			// in level, the earlier step stays, because the test is strictly greater.
			if (data.heroClass == heroClass && data.Gender == gender && data.level <= level && (found == null || data.level > found.level))
			{
				found = data;
			}
		}
		return found == null ? Constants.UnlockId.None : found.QuestId;
	}

	public List<EventStruct> GetCalendarEvents()
	{
		return _calendarEvents;
	}

	public string GetBadgeDescription(Constants.Badge badge)
	{
		// Linear scan; an unknown badge gives an empty description rather than null.
		foreach (BadgeData data in _badges)
		{
			if (data.BadgeType == badge)
			{
				return data.desc;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Stat experience needed for each level, one entry per level.
	/// </summary>
	public List<int> GetExperienceCurve()
	{
		return _curves["experience"];
	}

	/// <summary>
	/// Below the curve gives 0, past its end gives the last entry.
	/// </summary>
	public int GetExperienceCurveAtLevel(int level)
	{
		// Example: with entries 10, 25, 50, level 1 gives 25, level 9 is clamped to give 50, and
		// level -1 gives 0.
		return _AtIndex(_curves["experience"], level);
	}

	public int GetTrainingCost(int index)
	{
		// Uses the same clamping as the experience curve: a negative index gives 0 and an index
		// past the end gives the last cost.
		return _AtIndex(_curves["training"], index);
	}

	/// <summary>
	/// The loan payment due in each week of the year.
	/// </summary>
	public List<int> GetLoanCurve()
	{
		return _curves["loan"];
	}

	public int GetStudentLoan()
	{
		// Only the first entry of the student_loan list is used.
		return _curves["student_loan"][0];
	}

	/// <summary>
	/// The pollster's questions the player has not answered yet.
	/// </summary>
	public int GetPollsLeft()
	{
		int n = 0;
		foreach (string poll in _texts["polls"])
		{
			// A poll counts as answered once PlayerGlobals reports its id as an unlocked choice.
			if (!PlayerGlobals.Instance.IsChoiceUnlocked(poll))
			{
				++n;
			}
		}
		return n;
	}

	/// <summary>
	/// The first poll the player has not answered yet, or null.
	/// </summary>
	public string GetUnansweredPollId()
	{
		// Walks the polls in list order, so they are offered in the order texts.json lists them.
		foreach (string poll in _texts["polls"])
		{
			if (!PlayerGlobals.Instance.IsChoiceUnlocked(poll))
			{
				return poll;
			}
		}
		return null;
	}

	/// <summary>
	/// A poll's question, then each option followed by its response.
	/// </summary>
	public List<string> GetPoll(string id)
	{
		// The poll id is also a key in _texts; an unknown id throws KeyNotFoundException.
		return _texts[id];
	}
	#endregion

	#region Random pickers
	public string GetRandomCharacterId()
	{
		// Picks uniformly over entries, so an id's odds equal its share of _keyList; an empty list
		// gives null.
		return _RandomFrom(_keyList);
	}

	/// <summary>
	/// Adds the character n more times to the random customer picker.
	/// </summary>
	public void ForceAddToKeyList(string id, int n)
	{
		// An n of 0 or less adds nothing. Entries are never removed here; only a new Init clears
		// the list.
		for (int i = 0; i < n; i++)
		{
			_keyList.Add(id);
		}
	}

	public string GetRandomClickableId()
	{
		return _RandomFrom(_texts["clickables"]);
	}

	public string GetRandomEventKeyId()
	{
		return _RandomFrom(_texts["event_keys"]);
	}

	public string GetRandomOutOfStockString()
	{
		return _RandomFrom(_texts["out_of_stock"]);
	}

	public string GetRandomDecideYesString()
	{
		return _RandomFrom(_texts["decide_yes"]);
	}

	/// <summary>
	/// Two lines, the player's then the companion's.
	/// </summary>
	public List<string> GetAwkwardBanter()
	{
		// The chosen entry is itself a ';'-separated list, which is split into the two lines.
		return HelperGlobals.Instance.ParseList(_RandomFrom(_texts["awkward_banter"]));
	}

	public List<string> GetNonAwkwardBanter()
	{
		return HelperGlobals.Instance.ParseList(_RandomFrom(_texts["banter"]));
	}
	#endregion

	#region Private Methods
	private T _Load<T>(string file)
	{
		// Resources paths drop the extension, so "curves.json" loads the TextAsset at Data/curves.
		// For a missing asset, Resources.Load returns null and the .text access throws, which
		// stops Init.
		return JsonReader.Deserialize<T>(Resources.Load<TextAsset>("Data/" + Path.GetFileNameWithoutExtension(file)).text);
	}

	private Dictionary<string, Dictionary<string, string>> _LoadRows(string file)
	{
		// Every row file is a JSON object mapping ids to objects whose field values are strings;
		// the typed helpers below parse them.
		return _Load<Dictionary<string, Dictionary<string, string>>>(file);
	}

	private Dictionary<string, DecorationData> _LoadDecorations(string file)
	{
		Dictionary<string, DecorationData> result = new Dictionary<string, DecorationData>();
		foreach (KeyValuePair<string, Dictionary<string, string>> r in _LoadRows(file))
		{
			Dictionary<string, string> row = r.Value;
			// type defaults to Outfit when it is missing or unrecognised, for decorations as well
			// as outfits.
			result.Add(r.Key, new DecorationData(_Get(row, "category"), _Get(row, "sprite", r.Key), _Get(row, "name"), _Get(row, "desc"), _Int(row, "cost"), _Get(row, "unlock"),
				_Enum(row, "type", Constants.DecorationCategory.Outfit), _List(row, "effects"), _Table(row, "points"), _Bool(row, "hide_hair")));
		}
		return result;
	}

	private EventStruct _CreateEvent(string id, Dictionary<string, string> row)
	{
		int month = _Int(row, "month");
		int day = _Int(row, "day");
		Constants.UnlockId unlock = GetUnlockIdEnum(_Get(row, "unlock"));
		// A missing or unknown type, and Holiday itself, fall to the default branch and make a
		// plain holiday event.
		switch (_Enum(row, "type", Constants.EventCategory.Holiday))
		{
			case Constants.EventCategory.Payment:
				return new PaymentEventStruct(id, month, day, unlock);
			case Constants.EventCategory.Ending:
				return new EndingEventStruct(id, month, day, unlock);
			case Constants.EventCategory.Decoration:
				return new DecorationEventStruct(id, month, day, unlock, _Int(row, "points"), _Get(row, "reward"));
			default:
				return new EventStruct(id, month, day, Constants.EventCategory.Holiday, unlock);
		}
	}

	private static T _Find<T>(Dictionary<string, T> dict, string id) where T : class
	{
		T value;
		// Checking null first avoids the ArgumentNullException that TryGetValue throws for a null
		// key.
		if (id == null || !dict.TryGetValue(id, out value))
		{
			return null;
		}
		return value;
	}

	private static DecorationData _FindBySprite(Dictionary<string, DecorationData> dict, string sprite)
	{
		if (sprite != null)
		{
			foreach (DecorationData d in dict.Values)
			{
				if (d.sprite == sprite)
				{
					return d;
				}
			}
		}
		return null;
	}

	private static string _RandomFrom(List<string> list)
	{
		if (list.Count == 0)
		{
			return null;
		}
		// Unity's integer Range excludes its maximum, so every index from 0 to Count-1 is equally
		// likely.
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	private static int _AtIndex(List<int> list, int index)
	{
		if (index < 0)
		{
			return 0;
		}
		// Clamps an index past the end to the last entry, so the list must hold at least one
		// entry.
		return list[Mathf.Min(index, list.Count - 1)];
	}

	private static string _Get(Dictionary<string, string> row, string key, string fallback = null)
	{
		string value;
		// A key present with a null value counts as missing, so the fallback applies.
		return row.TryGetValue(key, out value) && value != null ? value : fallback;
	}

	private static int _Int(Dictionary<string, string> row, string key, int fallback = 0)
	{
		string value = _Get(row, key);
		// The fallback covers only a missing field; a present but non-numeric value throws
		// FormatException.
		return value == null ? fallback : int.Parse(value, CultureInfo.InvariantCulture);
	}

	private static float _Float(Dictionary<string, string> row, string key)
	{
		string value = _Get(row, key);
		return value == null ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
	}

	private static bool _Bool(Dictionary<string, string> row, string key)
	{
		string value = _Get(row, key);
		// bool.Parse accepts true or false in any letter case and throws on anything else, while a
		// missing field gives false.
		return value != null && bool.Parse(value);
	}

	private static T _Enum<T>(Dictionary<string, string> row, string key, T fallback) where T : struct
	{
		T value;
		// Ignores case, and a missing field (null) or an unknown name gives the fallback instead
		// of throwing.
		return Enum.TryParse<T>(_Get(row, key), true, out value) ? value : fallback;
	}

	private Constants.UnlockId _UnlockOrNone(Dictionary<string, string> row, string key)
	{
		// Separates a missing field, which gives None, from GetUnlockIdEnum's own answer for a
		// missing name, which is BasicBeginning.
		return _Get(row, key) == null ? Constants.UnlockId.None : GetUnlockIdEnum(_Get(row, key));
	}

	private static List<string> _List(Dictionary<string, string> row, string key)
	{
		return HelperGlobals.Instance.ParseList(_Get(row, key));
	}

	private static Dictionary<string, int> _Table(Dictionary<string, string> row, string key)
	{
		return HelperGlobals.Instance.ParseStringIntTable(_Get(row, key));
	}
	#endregion
}
