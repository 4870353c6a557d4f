/*
 * Holds all player state for a single game in one lazily created instance: gold and loan, calendar
 * time and the daily event, character look and stat experience, storage, shop layouts, unlocks,
 * skills and lifetime counters. Instance does not call Init, so Init must run first to build the
 * collections and reset values. After that, LoadSaveData reads a slot file, deserialises a second
 * PlayerGlobals with JsonFx and copies it in through _SetValues, while _SaveData serialises this
 * instance and writes it locally and to Steam Cloud. Gameplay code changes state through the Add,
 * Set, Subtract and Complete methods, and many of these call Unlock, which checks prerequisites
 * against _unlocks and asks GuiGlobals to reveal what was granted. Skill-dependent getters sum
 * values from the current world's buffs or from the global skill stacks and then clamp the result.
 * Badges are kept apart from the slot files, in binsave.info keyed by in-game date.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using JsonFx.Json;
using Steamworks;

/// <summary>
/// Saving goes through JsonFx's JsonWriter.Serialize in _SaveData. Loading builds a separate
/// instance with JsonReader.Deserialize and copies from it.
/// </summary>
[System.Serializable]
public class PlayerGlobals
{
	/// <summary>
	/// Slot used by ForceSaveData; it stays -1 until SetSaveSlotNumber runs. _SaveData builds the
	/// file name from whatever number it is given, so -1 would write _SaveFile_-1. Autosaves ignore
	/// this field and always use slot 0.
	/// </summary>
	private int _saveSlot = -1;

    /// <summary>
    /// Percentage baseline for customer price limits. _ResetValues and _SetValues both force it to
    /// 100, so a loaded save never changes it. With 100, GetMinPercentSellRate gives 0.75 and
    /// GetMaxPercentSellRate starts from 105 before tolerance is added.
    /// </summary>
    private int _sellPercentModifier = 100;

    /// <summary>
    /// Character level. IncreaseCharacterLevel keeps it at or below 20, and GetCharacterLevel also
    /// caps what it reports. GetCharacterHP and GetLevelTrainingCost read the field directly.
    /// </summary>
    public int _level = 1;

    public string _id;

    public int _stage;

    /// <summary>
    /// Gold is held in a long so large totals fit. Changes go through AddGold or SubtractGold so
    /// the GUI hears about each change. A new game starts at 500.
    /// </summary>
    public long _gold;

    /// <summary>
    /// Running sum of loan payments made through PayLoan; GetOwedAmount subtracts it from the loan
    /// total in DataGlobals.
    /// </summary>
    public int _loanPaid;

    /// <summary>
    /// Lifetime count of items sold, raised by _AddTotalNumberSold. _CheckTotalSoldUnlocks casts it
    /// to int before comparing it with its thresholds.
    /// </summary>
    public ulong _totalItemsSold;

    /// <summary>
    /// Sum of the affinity amounts passed to AddItemSold, not the number of calls.
    /// </summary>
    public int _totalCustomersSoldTo;

    /// <summary>
    /// Raised by AddTotalTimesTrained; GetStatTrainingCost prices the next training from it.
    /// </summary>
    public int _totalTimesTrained;

    /// <summary>
    /// World id used as the key into _listWorldShelves by SaveShopData, LoadShopData and the
    /// manager and name lookups. It is null until SetCurrentWorld runs.
    /// </summary>
    public string _currentWorld;

    /// <summary>
    /// Bag id looked up in DataGlobals by _GetBagBeltBonus, which adds the bag's belt size to the
    /// character's base belt size.
    /// </summary>
    public string _currentBag = "DefaultBag";

    /// <summary>
    /// Appearance, equipment, stat experience, skill counters, points, and active pets and
    /// companions. _ResetValues replaces this object with a fresh reset one, while _SetValues
    /// copies field by field into the existing object.
    /// </summary>
    public CharacterBaseData _characterData;

    /// <summary>
    /// Seconds elapsed in the current in-game year. Sixty seconds make one day and 20160 make a
    /// year, and UpdateGameTime wraps the value with a modulo when a year ends.
    /// </summary>
    public float _timestamp;

    /// <summary>
    /// Whole in-game years completed; it increases at most once per UpdateGameTime call.
    /// </summary>
    public int _yearsPassed;

    /// <summary>
    /// The three seen counters are stored and returned through their getters and setters only, and
    /// are saved with the rest of the state.
    /// </summary>
    public int _seenShelves;

    public int _seenDecor;

    public int _seenSpecial;

    /// <summary>
    /// Id of today's special event; for the trending-sale event it holds a secondary category id
    /// instead. Null means no event. CheckSpecialEventPrices returns _todaysEventValue only while
    /// this equals the category asked for.
    /// </summary>
    public string _todaysEventKey;

    /// <summary>
    /// Magnitude rolled for today's event. Its meaning depends on the key: bonus points, percent
    /// off, seconds of day length or days to grow. -1 means no roll. ResetEventKey restores -1, and
    /// TriggerSpecialEventText overwrites the value only when asked to re-roll.
    /// </summary>
    public int _todaysEventValue = -1;

    // track the number of times you've clicked a bird or tumbleweed
    public int _birdsClicked;

    /// <summary>
    /// Counts Ground clickables from AddTotalClickablesClicked; flying ones and any other type
    /// count as birds.
    /// </summary>
    public int _tumbleweedsClicked;

    /// <summary>
    /// Chapter number set by GoToChapter. It starts at 1 and is not bounded here.
    /// </summary>
    public int _currentChapter = 1;

    /// <summary>
    /// Set by SetBonusToSpecialCharacterRate and by the skill reset; it is saved and loaded with
    /// the other bonuses.
    /// </summary>
    public int _bonusSpecialCharacterRate = 0;

    /// <summary>
    /// Added to the base of 60 in GetPercentGiftRate.
    /// </summary>
    public int _bonusGiftingRate = 0;

    /// <summary>
    /// Added to the base of 65 in GetPercentBuyRate.
    /// </summary>
    public int _bonusBuyingRate = 0;

    /// <summary>
    /// Added to the base of 65 in GetPercentPurchaseRate.
    /// </summary>
    public int _bonusPurchasingRate = 0;

    /// <summary>
    /// Added to the base of 20 in GetPolishRate.
    /// </summary>
    public float _bonusPolishRate = 0;

    /// <summary>
    /// Fraction of value paid for bulk bin sales. SetBinSellPercentBy keeps it between 0.1 and 0.9,
    /// and resets restore 0.5.
    /// </summary>
    public float _binSellPercent = 0.5f;


    /// <summary>
    /// Starts at 7 and goes up by one for each PassDays call, however many days that call passes.
    /// AddAffinityPoints sets it to 0 on any positive gain, and CutscenePointGame puts it back to
    /// 7.
    /// </summary>
    public int _daysSinceLastPointGain = 7;


    /// <summary>
    /// Class ids seen as customers. AddUnlockedClasses keeps them unique, but AddClassDuplicate
    /// adds repeats. Repeats raise that class's odds in GetRandomUnlockedClass and add to the count
    /// GetCharacterIntervalRate uses.
    /// </summary>
    private List<string> _unlockedClasses;

    /// <summary>
    /// Pet ids owned, kept unique by AddPet; the pets in use are held separately in
    /// _characterData.activePets.
    /// </summary>
    public List<string> _ownedPets;

    /// <summary>
    /// Recipe ids, kept unique by AddRecipe. GetUnownedReward checks this list so owned recipes are
    /// not drawn as new rewards.
    /// </summary>
    public List<string> _ownedRecipes;

    /// <summary>
    /// Decoration ids, kept unique by AddDecoration; GetOwnedDecorations filters them by
    /// DecorationData.Type.
    /// </summary>
    public List<string> _ownedDecorations;

    /// <summary>
    /// Bag ids, kept unique by AddBag. The first item ever stored adds DefaultBag.
    /// </summary>
    public List<string> _ownedBags;

    /// <summary>
    /// Outfit ids; owning a second one makes AddOutfit try the closet unlock.
    /// </summary>
    public List<string> _ownedOutfits;

    /// <summary>
    /// Item ids taken out of storage for a dungeon by AddItemBrought. Duplicates are allowed, one
    /// entry per unit, and ReturnItemsBrought puts them all back.
    /// </summary>
    public List<string> _itemsBrought;

    /// <summary>
    /// Completed tutorial ids. A first completion through CompleteTutorial also grants one
    /// exploration point.
    /// </summary>
    public List<string> _listTutorials;

    /// <summary>
    /// Achievement ids recorded by UnlockAchievement, which also logs an analytics event the first
    /// time.
    /// </summary>
    public List<string> _unlockedAchievements;

    /// <summary>
    /// Ids of dungeons beaten; HasBeatenDungeon treats a null id as beaten.
    /// </summary>
    public List<string> _unlockedDungeons;

    /// <summary>
    /// Completed contest ids; more than four of them can make CalculateBadge pick Virtuoso.
    /// </summary>
    public List<string> _unlockedContests;

    /// <summary>
    /// Enemy ids seen; HasSeenEnemy treats null as not seen.
    /// </summary>
    public List<string> _unlockedEnemies;

    /// <summary>
    /// Hero ids that can manage shops; GetAvailableManagers filters this list per world.
    /// </summary>
    public List<string> _unlockedManagers;

    /// <summary>
    /// Class and gender pairs currently shown as customers. IsOnScreen treats nine or more entries
    /// as full, and LoadShopData clears the list.
    /// </summary>
    private List<Constants.ScreenHero> _heroesOnScreen;


    /// <summary>
    /// Item id to stack count. AddItemToStorage keeps counts at or below 99, and
    /// _RemoveItemFromStorage drops a key once its count reaches zero. AddStoredItemToDisplay and
    /// AddItemBrought adjust counts directly instead.
    /// </summary>
    public Dictionary<string, int>  _storedItems;

    /// <summary>
    /// Per-item sale counts; AddItemSold returns the new value.
    /// </summary>
    public Dictionary<string, int>  _soldItems;

    /// <summary>
    /// Sale counts keyed by equipment category string; GetAmountCategorySold maps an enum to that
    /// string to read it.
    /// </summary>
    public Dictionary<string, int>  _soldSellables;

    /// <summary>
    /// Counts from AddFixtureBought keyed by category; these feed the buy_ unlock keys.
    /// </summary>
    public Dictionary<string, int>  _soldFixtures;

    /// <summary>
    /// Game date to badge string, with one badge per date key. _LoadThumbData fills it from
    /// binsave.info and UnlockNewBadge writes it back there. _ResetValues does not clear it.
    /// </summary>
    private Dictionary<GameTimeObject, string> _unlockedBadges = new Dictionary<GameTimeObject, string>();

    /// <summary>
    /// Class key to the affinity amount summed from sales in AddItemSold; DataGlobals maps the
    /// count to affinity characters and quests.
    /// </summary>
    public Dictionary<string, int> _affinities;

    /// <summary>
    /// Class key to points kept between 0 and 10 by AddAffinityPoints and SubtractAffinityPoints.
    /// GetProfitFromWorld rounds these points to scale manager sales.
    /// </summary>
    public Dictionary<string, float> _affinityPoints;

    /// <summary>
    /// Mission id to completion count, raised by TryCompleteHeroQuest and CompleteMission.
    /// </summary>
    public Dictionary<string, int> _missionsCompleted;

    /// <summary>
    /// Hero id to level, capped at 20 by LevelUpCompanion; a missing entry means level 0.
    /// </summary>
    public Dictionary<string, int> _companionLevels;

    /// <summary>
    /// Harvest totals per item id. The full harvest is counted even when storage caps the stack.
    /// </summary>
    public Dictionary<string, int> _harvestItems;

    /// <summary>
    /// Recipe id to the number of items crafted through TryCraftItem.
    /// </summary>
    public Dictionary<string, int> _craftedItems;

    /// <summary>
    /// Bulk bin contents, item id to count. AddBinItems moves units here out of storage and
    /// ReturnAllBinItems moves them back.
    /// </summary>
    public Dictionary<string, int> _binItems;


    /// <summary>
    /// One entry per world that has been saved, found by linear search on worldId. Entries are
    /// class objects, so lookups return the stored object and edits through it change the data in
    /// this list.
    /// </summary>
    public List<WorldDataObject>    _listWorldShelves;

    /// <summary>
    /// Fixtures held in storage rather than placed. AddShelfToStorage appends, and
    /// GetShelvesInStorage returns this list itself.
    /// </summary>
    public List<ShelfStruct>        _listShelvesInStorage;

    /// <summary>
    /// Unlock ids earned. Unlock appends an id only once its prerequisite is in this list.
    /// IsQuestUnlocked reads it and treats BasicBeginning as always present.
    /// </summary>
    public List<Constants.UnlockId>  _unlocks;

    /// <summary>
    /// Poll choices recorded by AddChoice.
    /// </summary>
    public List<string>             _unlockedChoices;

    /// <summary>
    /// One GiftDataObject per hero class string, each holding that class's giftable item ids.
    /// AddGiftableItem creates a group the first time a class gets an item.
    /// </summary>
    public List<GiftDataObject>     _giftableItems;

    /// <summary>
    /// Item ids seen as drops; _categorizedDroppables is rebuilt from this list when a save loads.
    /// </summary>
    public List<string>             _droppableItems;

    /// <summary>
    /// Category and secondary category to item ids, filled by _CategorizeDroppable. A key only
    /// exists once an item has been added under it, so its list is never empty.
    /// </summary>
    private Dictionary<string, List<string>> _categorizedDroppables;

    /// <summary>
    /// Live item objects on the current shop's shelves. They are objects, not counts, so
    /// GetDisplayItemQuantity is this list's length.
    /// </summary>
    private List<ShelfItemObject> _displayItems;

    /// <summary>
    /// Skill id to remaining time. AddActiveSkill seeds it from SkillData.Duration, the Set and Add
    /// value methods adjust it, and LoadShopData clears it.
    /// </summary>
    public Dictionary<string, float> _dictTimedSkills;

    /// <summary>
    /// Global skill id to stack count; _ReturnGlobalSkillValue multiplies each skill's variables by
    /// this count.
    /// </summary>
    public Dictionary<string, int> _dictGlobalSkills;


    /// <summary>
    /// One entry per hero away on a mission, with the days remaining; SendHeroOnMission allows one
    /// mission per hero.
    /// </summary>
    public List<HeroMissionObject> _missionItems;

    /// <summary>
    /// Dungeon id set before entering. CompleteCurrentDungeon and GetCurrentDungeonEffect read it
    /// and return false or null when it is unset.
    /// </summary>
    private string _currentDungeon;

    /// <summary>
    /// Item id chosen for the next dungeon. CompleteDungeonItemUse removes one unit from storage
    /// and clears it.
    /// </summary>
    private string _currentBuff;

    /// <summary>
    /// Companion id held for a cutscene; ResetCompanionId sets or clears it.
    /// </summary>
    private string _companionId;

    /// <summary>
    /// Name given to the current world before it has a saved entry. SetWorldName stores it here and
    /// GetWorldName returns it, and SaveShopData then copies it into the new entry.
    /// </summary>
    private string _currentTempName;

    /// <summary>
    /// Items and prices sold this session. AddSessionItem appends to it and ResetSession empties
    /// it.
    /// </summary>
    private List<SessionItemStruct> _sessionResults;

    /// <summary>
    /// Stored and returned unchanged; it is not part of the resets or of the load copy.
    /// </summary>
    private Constants.GameMode _gameMode;


    private static PlayerGlobals instance;

    /// <summary>
    /// Creates the instance on first access. It does not call Init, so the collections stay null
    /// until Init has run, and any method that touches them before that throws.
    /// </summary>
    public static PlayerGlobals Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerGlobals();
            }
            return instance;
        }
    }


    /// <summary>
    /// Builds every collection afresh, resets values and loads badges. Calling it again replaces
    /// the collections, so lists other code got earlier from the getters keep pointing at the old
    /// objects.
    /// </summary>
    public void Init()
    {
        _Initialize();
    }

    /// <summary>
    /// Order matters here. Every collection is allocated before _ResetValues, which calls Clear on
    /// each one. _LoadThumbData runs last, so the badge dictionary, created with its field, is
    /// filled after the reset.
    /// </summary>
    private void _Initialize()
    {
        _storedItems = new Dictionary<string, int>();

        _soldItems = new Dictionary<string, int>();

        _soldSellables = new Dictionary<string, int>();

        _soldFixtures = new Dictionary<string, int>();

        _giftableItems = new List<GiftDataObject>();

        _droppableItems = new List<string>();

        _categorizedDroppables = new Dictionary<string, List<string>>();

        _affinities = new Dictionary<string, int>();

        _affinityPoints = new Dictionary<string, float>();

        _missionsCompleted = new Dictionary<string, int>();

        _companionLevels = new Dictionary<string, int>();

        _missionItems = new List<HeroMissionObject>();

        _harvestItems = new Dictionary<string, int>();

        _craftedItems = new Dictionary<string, int>();

        _unlocks = new List<Constants.UnlockId>();

        _unlockedChoices = new List<string>();

        _listWorldShelves = new List<WorldDataObject>();

        _listShelvesInStorage = new List<ShelfStruct>();

        _displayItems = new List<ShelfItemObject>();

        _binItems = new Dictionary<string, int>();

        _sessionResults = new List<SessionItemStruct>();

        _heroesOnScreen = new List<Constants.ScreenHero>();

        _listTutorials = new List<string>();

        _unlockedClasses = new List<string>();

        _unlockedManagers = new List<string>();

        _unlockedAchievements = new List<string>();

        _unlockedDungeons = new List<string>();

        _unlockedContests = new List<string>();

        _unlockedEnemies = new List<string>();

        _ownedPets = new List<string>();

        _itemsBrought = new List<string>();

        _ownedRecipes = new List<string>();

        _ownedBags = new List<string>();

        _ownedOutfits = new List<string>();

        _ownedDecorations = new List<string>();

        _dictTimedSkills = new Dictionary<string, float>();

        _dictGlobalSkills = new Dictionary<string, int>();

        // Sets starting values and clears the collections allocated above; any collection not
        // allocated here would make this call throw.
        _ResetValues();

        // Reads binsave.info. Badges already present by name are skipped, so a second Init does
        // not duplicate them.
        _LoadThumbData();

        Debug.Log("*********Player Initialized*********");
    }

    /// <summary>
    /// Returns the skill-driven bonus rates to their new-game values; _ResetValues calls it.
    /// </summary>
    private void _ResetSkillRelatedValues()
    {
        _bonusSpecialCharacterRate = 0;

        _bonusGiftingRate = 0;

        _bonusBuyingRate = 0;

        _bonusPurchasingRate = 0;

        _bonusPolishRate = 0f;


        _binSellPercent = 0.5f;
    }

    /// <summary>
    /// Sets up a new game: level 1, 500 gold, day 0, no event, chapter 1 and every collection
    /// emptied. Collections are cleared, not replaced, so references handed out earlier see them
    /// empty.
    /// </summary>
    private void _ResetValues()
    {
        _level = 1;

        _timestamp = 0;

        _yearsPassed = 0;

        _seenShelves = 0;

        _seenDecor = 0;

        _seenSpecial = 0;

        _todaysEventKey = null;

        _todaysEventValue = -1;

        // 7 matches the field default and the value CutscenePointGame sets.
        _daysSinceLastPointGain = 7;



        _currentChapter = 1;



        _stage = 0;

        // Starting gold; the _UpdateGold call that follows shows it with a change of 0.
        _gold = 500;

        _loanPaid = 0;

        _UpdateGold();

        _totalItemsSold = 0;

        _totalCustomersSoldTo = 0;

        _totalTimesTrained = 0;

        _birdsClicked = 0;

        _tumbleweedsClicked = 0;

        _ResetSkillRelatedValues();

        _sellPercentModifier = 100;

       
        _currentWorld = null;

        _currentBag = "DefaultBag";

        // A fresh object is created, then Reset applies its own defaults.
        _characterData = new CharacterBaseData();

        _characterData.Reset();


        _storedItems.Clear();

        _soldItems.Clear();

        _soldSellables.Clear();

        _soldFixtures.Clear();

        _giftableItems.Clear();

        _droppableItems.Clear();

        _categorizedDroppables.Clear();

        _affinities.Clear();

        _affinityPoints.Clear();

        _missionsCompleted.Clear();

        _companionLevels.Clear();

        _missionItems.Clear();

        _harvestItems.Clear();

        _craftedItems.Clear();

        _unlocks.Clear();

        _unlockedChoices.Clear();

        _listWorldShelves.Clear();

        _listShelvesInStorage.Clear();

        _displayItems.Clear();

        _binItems.Clear();

        _heroesOnScreen.Clear();

        _unlockedClasses.Clear();

        _unlockedManagers.Clear();

        _listTutorials.Clear();

        _unlockedAchievements.Clear();

        _unlockedDungeons.Clear();

        _unlockedContests.Clear();

        _unlockedEnemies.Clear();

        _ownedPets.Clear();

        _itemsBrought.Clear();

        _ownedRecipes.Clear();

        _ownedOutfits.Clear();

        _ownedBags.Clear();

        _ownedDecorations.Clear();

        _dictTimedSkills.Clear();

        _dictGlobalSkills.Clear();
    }

    /// <summary>
    /// Copies a deserialised save into the singleton. Scalars are copied directly, and character
    /// fields are copied one by one into the existing _characterData. Each collection is taken by
    /// reference from data when it is not null; otherwise the singleton keeps its current one.
    /// LoadSaveData drops data afterwards, so shared collections end up with a single owner.
    /// </summary>
    private void _SetValues(PlayerGlobals data)
    {
        _level = data._level;

		_timestamp = data._timestamp;

        _yearsPassed = data._yearsPassed;

        _seenShelves = data._seenShelves;

        _seenDecor = data._seenDecor;

        _seenSpecial = data._seenSpecial;

        _todaysEventKey = data._todaysEventKey;

        // Copied before TriggerSpecialEventText below, which formats this value into the banner.
        _todaysEventValue = data._todaysEventValue;

        _daysSinceLastPointGain = data._daysSinceLastPointGain;



        _currentChapter = data._currentChapter;

        // Marks the day's event as already evaluated. The loaded event's text is then shown again
        // with changeEvValue false, so the saved value is kept rather than re-rolled. A null key
        // only clears the banner.
        GuiGlobals.Instance.SetEvaluatedEvent(true);

        TriggerSpecialEventText(_todaysEventKey, false);

        _stage = data._stage;

        _gold = data._gold;

        _loanPaid = data._loanPaid;

        // Refreshes the gold display with a change of 0 once the loaded amount is set.
        _UpdateGold();

        _totalItemsSold = data._totalItemsSold;

        _totalTimesTrained = data._totalTimesTrained;

        _totalCustomersSoldTo = data._totalCustomersSoldTo;

        _sellPercentModifier = 100;

        _birdsClicked = data._birdsClicked;

        _tumbleweedsClicked = data._tumbleweedsClicked;

        _bonusSpecialCharacterRate = data._bonusSpecialCharacterRate;

        _bonusGiftingRate = data._bonusGiftingRate;

        _bonusBuyingRate = data._bonusBuyingRate;

        _bonusPurchasingRate = data._bonusPurchasingRate;

        _bonusPolishRate = data._bonusPolishRate;

        _binSellPercent = data._binSellPercent;




        _currentWorld = data._currentWorld;

        _currentBag = data._currentBag;

        // data._characterData must be present. If the save lacks it, this line throws a
        // NullReferenceException, which LoadSaveData's inner catch reports after the fields above
        // are already copied.
        _characterData.name = data._characterData.name;

        _characterData.gender = data._characterData.gender;

        _characterData.skinId = data._characterData.skinId;

        _characterData.hairId = data._characterData.hairId;

        _characterData.hairColorId = data._characterData.hairColorId;

        _characterData.clothingId = data._characterData.clothingId;

        _characterData.weaponId = data._characterData.weaponId;

        _characterData.armorId = data._characterData.armorId;

        _characterData.str_bonus = data._characterData.str_bonus;

        _characterData.def_bonus = data._characterData.def_bonus;

        _characterData.charm_bonus = data._characterData.charm_bonus;

        _characterData.gold_bonus = data._characterData.gold_bonus;

        _characterData.belt_size = data._characterData.belt_size;

        _characterData.toolmaking = data._characterData.toolmaking;

        _characterData.alchemy = data._characterData.alchemy;

        _characterData.capturing = data._characterData.capturing;

        _characterData.magic = data._characterData.magic;

        _characterData.hunting = data._characterData.hunting;

        _characterData.healing = data._characterData.healing;

        _characterData.bartending = data._characterData.bartending;

        _characterData.gathering = data._characterData.gathering;

        _characterData.sewing = data._characterData.sewing;

        _characterData.cooking = data._characterData.cooking;

        _characterData.jewelcrafting = data._characterData.jewelcrafting;

        _characterData.pref_dream = data._characterData.pref_dream;

        _characterData.pref_value = data._characterData.pref_value;

        _characterData.pref_pet = data._characterData.pref_pet;

        _characterData.fortunePoints = data._characterData.fortunePoints;

        _characterData.explorationPoints = data._characterData.explorationPoints;

        _characterData.popularityPoints = data._characterData.popularityPoints;

        // Active pets and companions are replaced only when the save has them; a save without
        // these lists keeps the current ones.
        if (data._characterData.activePets != null)
        {
            _characterData.activePets = data._characterData.activePets;
        }
        if (data._characterData.activeCompanions != null)
        {
            _characterData.activeCompanions = data._characterData.activeCompanions;
        }

        // Re-applies skin, hair, hair color and clothing through the setters now that the ids are
        // loaded. On the way, the hair color is converted from hex to Color32 and back.
        UpdateSelfGraphic();



        // From here on, each collection is swapped by reference when the save has it. A missing
        // one keeps what the singleton held at load time, which is empty after Init.
        if (data._storedItems != null)
        {
            _storedItems = data._storedItems;
        }

        if (data._soldItems != null)
        {
            _soldItems = data._soldItems;
        }

        if (data._soldSellables != null)
        {
            _soldSellables = data._soldSellables;
        }

        if (data._soldFixtures != null)
        {
            _soldFixtures = data._soldFixtures;
        }

        if (data._giftableItems != null)
        {
            _giftableItems = data._giftableItems;
        }

        if (data._droppableItems != null)
        {
            // The category map is not copied; it is rebuilt from the loaded droppables.
            _droppableItems = data._droppableItems;
            _CategorizeDroppables();
        }

        if (data._affinities != null)
        {
            _affinities = data._affinities;
        }

        if (data._affinityPoints != null)
        {
            _affinityPoints = data._affinityPoints;
        }

        if (data._missionsCompleted != null)
        {
            _missionsCompleted = data._missionsCompleted;
        }

        if (data._companionLevels != null)
        {
            _companionLevels = data._companionLevels;
        }

        if(data._missionItems != null)
        {
            _missionItems = data._missionItems;
        }

        if (data._harvestItems != null)
        {
            _harvestItems = data._harvestItems;
        }

        if (data._craftedItems != null)
        {
            _craftedItems = data._craftedItems;
        }

        if (data._unlocks != null)
        {
            _unlocks = data._unlocks;
        }

        if (data._unlockedChoices != null)
        {
            _unlockedChoices = data._unlockedChoices;
        }

        if (data._listWorldShelves != null)
        {
            _listWorldShelves = data._listWorldShelves;
        }

        if (data._listShelvesInStorage != null)
        {
            _listShelvesInStorage = data._listShelvesInStorage;
        }

        if (data._displayItems != null)
        {
            _displayItems = data._displayItems;
        }

        if (data._binItems != null)
        {
            _binItems = data._binItems;
        }

        if (data._heroesOnScreen != null)
        {
            _heroesOnScreen = data._heroesOnScreen;
        }

        if (data._unlockedManagers != null)
        {
            _unlockedManagers = data._unlockedManagers;
        }

        if (data._listTutorials != null)
        {
            _listTutorials = data._listTutorials;
        }

        if (data._unlockedAchievements != null)
        {
            _unlockedAchievements = data._unlockedAchievements;
        }

        if (data._unlockedDungeons != null)
        {
            _unlockedDungeons = data._unlockedDungeons;
        }

        if (data._unlockedContests != null)
        {
            _unlockedContests = data._unlockedContests;
        }

        if (data._unlockedEnemies != null)
        {
            _unlockedEnemies = data._unlockedEnemies;
        }

        if (data._ownedPets != null)
        {
            _ownedPets = data._ownedPets;
        }

        if (data._itemsBrought != null)
        {
            _itemsBrought = data._itemsBrought;
        }

        if (data._ownedRecipes != null)
        {
            _ownedRecipes = data._ownedRecipes;
        }

        if (data._ownedOutfits != null)
        {
            _ownedOutfits = data._ownedOutfits;
        }

        if (data._ownedBags != null)
        {
            _ownedBags = data._ownedBags;
        }

        if (data._ownedDecorations != null)
        {
            _ownedDecorations = data._ownedDecorations;
        }

        if (data._dictTimedSkills != null)
        {
            _dictTimedSkills = data._dictTimedSkills;
        }

        if (data._dictGlobalSkills != null)
        {
            _dictGlobalSkills = data._dictGlobalSkills;
        }
    }

    public void SetGameMode(Constants.GameMode mode)
    {
        this._gameMode = mode;
    }

    public Constants.GameMode GetGameMode()
    {
        return this._gameMode;
    }

    /// <summary>
    /// Chooses the slot ForceSaveData writes; LoadSaveData does not change it.
    /// </summary>
    public void SetSaveSlotNumber(int n)
    {
        this._saveSlot = n;
    }

    public int GetSaveSlotNumber()
    {
        return this._saveSlot;
    }

    /// <summary>
    /// Saves to the chosen slot, unlike the autosaves, which always use slot 0.
    /// </summary>
    public void ForceSaveData()
    {
        _SaveData(this._saveSlot);
    }

    /// <summary>
    /// Slot 0 doubles as the autosave file. UnlockNewBadge, AddGlobalSkill, RemoveGlobalSkill and
    /// AutoSaveExternal all write here.
    /// </summary>
    private void _AutoSaveData()
    {
        _SaveData(0);
    }



    /// <summary>
    /// Linear scan comparing badge strings case-insensitively through ToLower, so the same badge
    /// under a different date still counts as unlocked.
    /// </summary>
    public bool IsBadgeUnlocked(Constants.Badge badgeType)
    {
        string badgeId = Constants.GetBadgeString(badgeType);


        foreach (KeyValuePair<GameTimeObject, string> entry in this._unlockedBadges)
        {
            if (entry.Value.ToLower() == badgeId.ToLower())
            {
                return true;
            }
        }
        return false;
    }




    /// <summary>
    /// Reads badges from binsave.info into _unlockedBadges and returns how many are held. The file
    /// holds one transformed string of entries separated by ';', each written as
    /// Month-Day-Year:badge. Entries that do not split into exactly two parts, or whose date does
    /// not have three parts, are skipped. A non-numeric date part makes int.Parse throw, and the
    /// exception leaves Init.
    /// </summary>
    private int _LoadThumbData()
    {
        // The save root is dataPath/SaveData/, or a per-Steam-id subfolder when Steam Cloud is on
        // for the account. UnlockNewBadge, _SaveData and BorrowSavedData repeat the same rule, and
        // all four must match or files are written and read in different places.
        string rootDir = String.Format("{0}/SaveData/", Application.dataPath);
        int steamId = HelperGlobals.Instance.GetSteamIdInt();

        if (SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            rootDir = String.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }

        string fullPath = rootDir + "binsave.info";

        string encodeOne = string.Empty;

        if (File.Exists(fullPath))
        {
            StreamReader reader = new StreamReader(fullPath);
            // The whole file goes through the same HelperGlobals transform that UnlockNewBadge
            // applies when writing it.
            encodeOne = HelperGlobals.Instance.SimpleEncryptDecrypt(reader.ReadToEnd());
            reader.Close();
            if (encodeOne != null && encodeOne != string.Empty)
            {
                // Example: the entry 3-14-2:X splits into date 3-14-2 and badge X. It becomes
                // GameTimeObject(year 2, month 3, day 14), because the constructor takes the year
                // first while the file stores the month first.
                string[] grabBadges = encodeOne.Split(';');
                foreach (string badge in grabBadges)
                {
                    string[] grabDate = badge.Split(':');
                    if (grabDate.Length == 2)
                    {
                        string[] grabDeets = grabDate[0].Split('-');
                        if (grabDeets.Length == 3)
                        {
                            GameTimeObject parsedBadgeDate = new GameTimeObject(int.Parse(grabDeets[2]), int.Parse(grabDeets[0]), int.Parse(grabDeets[1]));
                            // Only badge strings that Constants recognises are kept, and a badge
                            // already present under any date is not added twice.
                            if (Constants.GetBadgeEnum(grabDate[1]) != Constants.Badge.Not_Found && !IsBadgeUnlocked(Constants.GetBadgeEnum(grabDate[1])))
                            {
                                this._unlockedBadges.Add(parsedBadgeDate, grabDate[1]);
                            }
                        }

                    }
                }
            }
        }
        return this._unlockedBadges.Count;
    }


    /// <summary>
    /// Records a badge for today's game date, rewrites binsave.info, logs analytics, remembers the
    /// first badge in PlayerPrefs and autosaves slot 0. Returns false only when today's date
    /// already has a badge. A badge already held on another date is not added again, but the rest
    /// still runs and true is returned.
    /// </summary>
    public bool UnlockNewBadge(Constants.Badge badgeType)
    {
        string badgeId = Constants.GetBadgeString(badgeType);

        if (this._unlockedBadges.ContainsKey(GetGameTime()))
        {
            return false; // can't earn 2 badges on the same day
        }

        if (!IsBadgeUnlocked(badgeType))
        {
            this._unlockedBadges.Add(GetGameTime(), badgeId);
        }

        // Same root rule as _LoadThumbData.
        string rootDir = String.Format("{0}/SaveData/", Application.dataPath);
        int steamId = HelperGlobals.Instance.GetSteamIdInt();

        if (SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            rootDir = String.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }
        string fullPath = rootDir + "binsave.info";

        // make sure directory exists
        if (!Directory.Exists(rootDir))
        {
            Directory.CreateDirectory(rootDir);
        }

        string encodeOne = string.Empty;
        string encodeTwo = string.Empty;
        string preBack = string.Empty;

        int i = 0;
        // Writes every badge as Month-Day-Year:badge, joined by ';', the inverse of the parse in
        // _LoadThumbData. Two badges give M-D-Y:A;M-D-Y:B with no trailing separator. The whole
        // file is rewritten each time.
        foreach (KeyValuePair<GameTimeObject, string> entry in this._unlockedBadges)
        {

            encodeOne = String.Format("{0}-{1}-{2}", entry.Key.Month, entry.Key.Day, entry.Key.Year);
            encodeTwo = String.Format("{0}:{1}", encodeOne, entry.Value);
            if (i > 0)
            {
                preBack += ";";
            }
            preBack += encodeTwo;
            ++i;
        }
        //set the file
        StreamWriter writer = new StreamWriter(fullPath);
        // Written through the same transform that _LoadThumbData applies on read.
        writer.Write(HelperGlobals.Instance.SimpleEncryptDecrypt(preBack));
        writer.Close();
        string eventName = "badges_new_beta";


        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("badgeId", badgeId);
        // Month-year:badge, for example 3-2:X for month 3 of year 2; the day is not included.
        eventParams.Add("badgeDateId", GetGameTime().Month + "-" + GetGameTime().Year + ":" + badgeId);
        eventParams.Add("popularityPoints", this._characterData.popularityPoints);
        eventParams.Add("explorationPoints", this._characterData.explorationPoints);
        eventParams.Add("fortunePoints", this._characterData.fortunePoints);
        eventParams.Add("steamId", HelperGlobals.Instance.GetSteamIdInt());
        Analytics.CustomEvent(eventName, eventParams);

        string firstBadgeKey = "First_Badge_Obtained";

        // Set once and never overwritten, so the first badge ever earned on this machine is kept
        // across saves; HasBeatenGame reads this key.
        if (!PlayerPrefs.HasKey(firstBadgeKey))
        {
            PlayerPrefs.SetString(firstBadgeKey, badgeId);
        }
        // Autosaves slot 0 whatever slot is active.
        this._AutoSaveData();
        return true;
    }


    /// <summary>
    ///Save data to a file
    /// </summary>
    ///save to the slot number nValue
    private void _SaveData(int nValue)
    {
        //convert the struct to a Json object
        string jsonString = JsonWriter.Serialize(this);

        // The whole singleton has been serialised to JSON above. The slot number only decides the
        // file name, _SaveFile_ followed by the number, for example _SaveFile_2.
        string sNum = nValue.ToString();

        //give it a name that includes the slot number
        string fileName = "_SaveFile_" + sNum;

        int steamId = HelperGlobals.Instance.GetSteamIdInt();
        string rootDir = String.Format("{0}/SaveData/", Application.dataPath);

        // Same root rule as the badge file.
        if (SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            rootDir = String.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }

        //the save thumbnail
        string save = string.Format("{0};{1};{2};{3};{4};{5}\n", this._characterData.name, GuiGlobals.Instance.UpdateDateDisplay(), this._characterData.skinId, this._characterData.hairId, this._characterData.hairColorId, this._characterData.clothingId);

        // make sure directory exists
        if (!Directory.Exists(rootDir))
        {
            Directory.CreateDirectory(rootDir);
        }

        // The file is one plain thumbnail line, then the transformed JSON. The line holds six
        // ';'-separated fields ending in a newline: name, date text from UpdateDateDisplay, skin,
        // hair, hair color and clothing. BorrowSavedData reads only that line and needs exactly
        // six fields, so a ';' inside any field makes the preview return null.
        StreamWriter writer = new StreamWriter(rootDir + fileName);
        //save file contents
        string contents = save + HelperGlobals.Instance.SimpleEncryptDecrypt(jsonString);
        // The same contents go to the local file and, under the bare file name, to Steam Cloud
        // through HelperGlobals.
        writer.Write(contents);
        writer.Close();
        HelperGlobals.Instance.SaveToSteamCloud(fileName, contents);
    }


    /// <summary>
    /// Loads data from a file
    /// </summary>
    /// <param name="saveFile">File Name</param>
    /// <param name="nNum">opens specific slot number</param>
    public void LoadSaveData(string saveFile, int nNum = 0)
    {
        // saveFile is the full path that is read. The outer handler reports any error, IO errors
        // such as a missing file included, and the screen stays as it was.
        try
        {
            // Expects the layout _SaveData writes: a plain first line followed by the transformed
            // JSON.
            string encodedJSON = string.Empty;
            string save = string.Empty;

            // The thumbnail line is read here only to separate it from the body.
            StreamReader reader = new StreamReader(saveFile);
            //read the save thumbnail
            save = reader.ReadLine();
            // A file whose first line is missing or empty counts as unusable. It is closed and
            // deleted, and the method returns without touching the current state.
            if (save == null || save == string.Empty)
            {
                reader.Close();
                File.Delete(saveFile);
                return;
            }
            encodedJSON = reader.ReadToEnd();
            reader.Close();
            // A copy of the thumbnail line at the start of the body is stripped as a whole.
            if (encodedJSON.StartsWith(save, StringComparison.Ordinal))
            {
                encodedJSON = encodedJSON.Substring(save.Length);
            }
            

            // correct the string cut-off from QA issue
            encodedJSON = HelperGlobals.Instance.SimpleEncryptDecrypt(encodedJSON);
            // Decoded text that does not start with '{' gets one prepended before parsing. An
            // empty body makes encodedJSON[0] throw, and the outer catch reports it.
            if (encodedJSON[0] != '{')
            {
                encodedJSON = "{" + encodedJSON;
            }
            try
            {
                // Deserialises into a second, uninitialised PlayerGlobals whose absent collections
                // stay null, which is why _SetValues checks each one before taking it.
                PlayerGlobals loadedData = JsonReader.Deserialize<PlayerGlobals>(encodedJSON);

                _SetValues(loadedData);
            }
            catch (Exception ex)
            {
                // On failure the decoded text goes to the Unity log, the error goes to
                // HelperGlobals, and the player sees a message. Anything copied before the
                // exception stays in place.
                Debug.Log("After:\n"+encodedJSON);
                HelperGlobals.Instance.SendMessage(ex.Message, Constants.DebugType.Error);
                GuiGlobals.Instance.ShowSimpleMessage("There was an error loading your file. Please contact support at [00ff00]support@game.example[-]");
            }

            // These steps run after the inner try whether or not parsing succeeded, moving from
            // the file screen to the world map.
            GuiGlobals.Instance.HideGameFiles();

            GuiGlobals.Instance.ShowWorldMap();

            GuiGlobals.Instance.UpdateDateDisplay();
        }
        catch (Exception ex)
        {
            HelperGlobals.Instance.SendMessage(
                                "Cannot load save file: "
												+ ex.Message, Constants.DebugType.Error);
        }
    }



    /// <summary>
    /// Worker thread may need this for the risk of trying to syncronize in Unity
    /// </summary>
    /// <param name="saveSlot"></param>
    /// <returns></returns>
    protected string _GetSaveDataName(int saveSlot)
    {
        // Builds PlayerSaveData plus the slot number; slot 2 gives PlayerSaveData2. This is a name
        // only, and _SaveData builds its own _SaveFile_ names.
        return string.Format("PlayerSaveData{0}", saveSlot);
    }

    /// <summary>
    /// Reads only a slot's thumbnail line to fill a preview, without loading the game. Returns null
    /// when the file is missing, when its first line is empty (the file is then deleted), or when
    /// the line does not split into exactly six fields. The line a;b;c;d;e;f yields
    /// PlayerSaveData(a, b, c, d, e, f).
    /// </summary>
    public PlayerSaveData BorrowSavedData(int saveSlot)
    {
        string save = string.Empty;
        int steamId = HelperGlobals.Instance.GetSteamIdInt();
        string rootDir = String.Format("{0}/SaveData/", Application.dataPath);
        if (SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            rootDir = String.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }
        // The same path _SaveData writes: root, then _SaveFile_, then the slot.
        string loadFile = string.Format("{0}{1}{2}", rootDir, "_SaveFile_", saveSlot);
        if (!File.Exists(loadFile))
        {
            return null;
        }
        StreamReader reader = new StreamReader(loadFile);
        //read the save thumbnail
        save = reader.ReadLine();
        if (save == null || save == string.Empty)
        {
            reader.Close();
            File.Delete(loadFile);
            return null;
        }
        reader.Close();
        string[] split = save.Split(';');
        if (split.Length == 6) // new save format
        {
            return new PlayerSaveData(split[0], split[1], split[2], split[3], split[4], split[5]);
        }
        else
        {
            return null;
        }
    }



    /// <summary>
    /// Pushes the stored appearance ids back through the setters.
    /// </summary>
    public void UpdateSelfGraphic()
    {
        SetSelfSkin(this._characterData.skinId);

        SetSelfHair(this._characterData.hairId);

        SetSelfHairColor(HelperGlobals.Instance.HexToColor(this._characterData.hairColorId));

        SetSelfClothing(this._characterData.clothingId);
    }

    /// <summary>
    /// Sets the name, look and gender of a new character and grants the matching default outfit.
    /// The outfit id is default plus the last two characters of clothingId, so clothingId must have
    /// at least two characters or Substring throws. Example: clothing04 gives default04.
    /// </summary>
    public void SetNewSelfGraphic(string nameId, string skinId, string hairId, Color32 colorId, string clothingId, char gender)
    {
        _characterData.name = nameId;
        SetSelfSkin(skinId);

        SetSelfHair(hairId);

        SetSelfHairColor(colorId);

        SetSelfClothing(clothingId);

        this._characterData.gender = gender;

        // set default clothing choice as owned
        string clothingIdShort = string.Format("default{0}", clothingId.Substring(clothingId.Length - 2, 2));

        // AddOutfit may also unlock the closet if this makes more than one owned outfit.
        this.AddOutfit(clothingIdShort);
    }

    public void SetSelfSkin(string id)
    {
        this._characterData.skinId = id;
    }

    public void SetSelfHair(string id)
    {
        this._characterData.hairId = id;
    }

    /// <summary>
    /// Stored as a hex string through HelperGlobals.ColorToHex; GetSelfHairColor converts it back.
    /// </summary>
    public void SetSelfHairColor(Color32 id)
    {
        this._characterData.hairColorId = HelperGlobals.Instance.ColorToHex(id);
    }

    public void SetSelfClothing(string id)
    {
        this._characterData.clothingId = id;
    }

    /// <summary>
    /// Equips a weapon from storage. The old weapon goes back to storage first, then one unit of
    /// the new one is taken out. Returns false and changes nothing when the id is not in storage.
    /// The old weapon returns through AddItemToStorage, so its 99 cap and first-item checks apply.
    /// </summary>
    public bool SetSelfWeapon(string id)
    {
        if (this._storedItems.ContainsKey(id))
        {
            if (this._characterData.weaponId != null)
            {
                AddItemToStorage(this._characterData.weaponId);
            }
            this._characterData.weaponId = id;
            this._RemoveItemFromStorage(id, 1);

            _UpdatePrepareBuffText();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Armor counterpart of SetSelfWeapon, with the same order: the old piece is returned before
    /// the new one is taken.
    /// </summary>
    public bool SetSelfArmor(string id)
    {
        if (this._storedItems.ContainsKey(id))
        {
            if (this._characterData.armorId != null)
            {
                AddItemToStorage(this._characterData.armorId);
            }
            this._characterData.armorId = id;
            this._RemoveItemFromStorage(id, 1);
            _UpdatePrepareBuffText();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Puts the equipped weapon back in storage if there is one. With nothing equipped, storage is
    /// untouched, but the slot is still cleared and the buff text refreshed.
    /// </summary>
    public void ResetSelfWeapon()
    {
        if (this._characterData.weaponId != null)
        {
            AddItemToStorage(this._characterData.weaponId);
        }
        this._characterData.weaponId = null;
        _UpdatePrepareBuffText();
    }

    /// <summary>
    /// Armor counterpart of ResetSelfWeapon.
    /// </summary>
    public void ResetSelfArmor()
    {
        if (this._characterData.armorId != null)
        {
            AddItemToStorage(this._characterData.armorId);
        }
        this._characterData.armorId = null;
        _UpdatePrepareBuffText();
    }

    /// <summary>
    /// Sets the hair color's alpha to 0 when the outfit's decoration data hides hair, and to 255
    /// otherwise, keeping the RGB values. Returns true when the hair stays visible.
    /// </summary>
    public bool UpdateHairAlpha(string clothingId)
    {
        Color32 unpackHair = HelperGlobals.Instance.HexToColor(this._characterData.hairColorId);



        if (DataGlobals.Instance.GetDecorationData(clothingId).HideHair())
        {
            this.SetSelfHairColor(new Color32(unpackHair.r, unpackHair.g, unpackHair.b, 0));
            return false;
        }

        this.SetSelfHairColor(new Color32(unpackHair.r, unpackHair.g, unpackHair.b, 255));
        return true;
    }



    /// <summary>
    /// Raises the base belt size; GetBeltSize adds the bag bonus and clamps the total.
    /// </summary>
    public void IncreaseBeltSize(int n = 1)
    {
        this._characterData.belt_size += n;
    }
    #region GETTERS

    public char GetPlayerGender()
    {
        return this._characterData.gender;
    }

    public string GetPlayerName()
    {
        return this._characterData.name;
    }

    public string GetSelfSkin()
    {
        return this._characterData.skinId;
    }

    public string GetSelfHair()
    {
        return this._characterData.hairId;
    }

    #endregion
    /// <summary>
    /// Base belt size plus the current bag's bonus, kept within 0..8. Example: base 6 with a bag
    /// giving 3 returns 8.
    /// </summary>
    public int GetBeltSize()
    {
        int size = _characterData.belt_size + _GetBagBeltBonus();
        return Mathf.Clamp(size, 0, 8);
    }
    #region SETTERS
    public void SetPreferenceDream(string value)
    {
        this._characterData.pref_dream = value;
    }

    public void SetPreferenceValue(string value)
    {
        this._characterData.pref_value = value;
    }

    public void SetPreferencePet(string value)
    {
        this._characterData.pref_pet = value;
    }

    /// <summary>
    /// Fortune, exploration and popularity points grow through these adders and feed
    /// CalculateBadge, which later divides each by 10.
    /// </summary>
    public void AddFortunePoints(int value = 1)
    {
        _characterData.fortunePoints += value;
    }

    public int GetFortunePoints()
    {
        return _characterData.fortunePoints;
    }

    public void AddExplorationPoints(int value = 1)
    {
        _characterData.explorationPoints += value;
    }

    public int GetExplorationPoints()
    {
        return _characterData.explorationPoints;
    }

    public void AddPopularityPoints(int value = 1)
    {
        _characterData.popularityPoints += value;
    }

    public int GetPopularityPoints()
    {
        return _characterData.popularityPoints;
    }

    /// <summary>
    /// Adds raw experience to defense and returns the derived bonus, not the raw total. The derived
    /// bonus includes outfit points and today's dungeon_buff_def event.
    /// </summary>
    public int AddDefBonus(int n)
    {
        _characterData.def_bonus += n;
        return GetDefBonus();
    }
    /// <summary>
    /// Same pattern as AddDefBonus for strength, using dungeon_buff_atk.
    /// </summary>
    public int AddStrBonus(int n)
    {
        _characterData.str_bonus += n;
        return GetStrBonus();
    }
    /// <summary>
    /// Same pattern for charm, using dungeon_buff_charm.
    /// </summary>
    public int AddCharmBonus(int n)
    {
        _characterData.charm_bonus += n;
        return GetCharmBonus();
    }
    /// <summary>
    /// Same pattern for gold, which has no event term.
    /// </summary>
    public int AddGoldBonus(int n)
    {
        _characterData.gold_bonus += n;
        return GetGoldBonus();
    }



    /// <summary>
    /// Raw experience totals, before conversion to levels.
    /// </summary>
    public int GetDefBonusRaw()
    {
        return _characterData.def_bonus;
    }
    public int GetStrBonusRaw()
    {
        return _characterData.str_bonus;
    }
    public int GetCharmBonusRaw()
    {
        return _characterData.charm_bonus;
    }
    public int GetGoldBonusRaw()
    {
        return _characterData.gold_bonus;
    }
    /// <summary>
    /// Turns experience into a level by counting curve entries, from the start, that n meets or
    /// exceeds, stopping at the first it does not. Here the curve is read as cumulative thresholds.
    /// Example with curve 10, 30, 60: n = 35 gives 2 and n = 9 gives 0, while n past every entry
    /// gives the curve's length.
    /// </summary>
    private int _CalculateLevelFromExperience(int n)
    {
        int newLevel = 0;
        List<int> expCurve = DataGlobals.Instance.GetExperienceCurve();

        for (int i = 0; i < expCurve.Count; ++i)
        {
            if (n >= expCurve[i])
            {
                ++newLevel;
            }
            else
            {
                break;
            }
        }



        return newLevel;
    }

    /// <summary>
    /// Returns level progress as a float. Each curve entry the running total exceeds is subtracted
    /// from it, so here the curve is read as per-level costs. The integer part counts subtracted
    /// levels where addedExp was larger than the remainder, and the fraction is the remainder over
    /// the first entry not exceeded. Example with curve 10, 30, 60: start 15 with nothing added
    /// leaves 5, then 5/30 ≈ 0.17. A total above every entry leaves the fraction at 0.
    /// </summary>
    private float _CalculatePercentFromExperience(int startExp, int addedExp = 0)
    {
        int newLevel = 0;
        float percent = 0;


        int newTotal = startExp + addedExp;

        List<int> expCurve = DataGlobals.Instance.GetExperienceCurve();

        for (int i = 0; i < expCurve.Count; ++i)
        {
            if (newTotal > expCurve[i])
            {
                newTotal -= expCurve[i];
                if (addedExp > newTotal)
                {
                    ++newLevel;
                }
            }
            else
            {
                percent = (float)newTotal / expCurve[i];
                break;
            }
        }

        return newLevel + percent;
    }

    /// <summary>
    /// Outfit points only, without trained levels. The outfit is found from the clothing sprite id,
    /// then today's defense event bonus is added.
    /// </summary>
    public int GetDefBonusOutfit()
    {
        int dungeonBonus = CheckSpecialEventPrices("dungeon_buff_def");

        return dungeonBonus + DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(this._characterData.clothingId)).GetDefensePoints();
    }
    /// <summary>
    /// Strength counterpart of GetDefBonusOutfit, with the attack event.
    /// </summary>
    public int GetStrBonusOutfit()
    {
        int baseValue = DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(this._characterData.clothingId)).GetAttackPoints();

        return baseValue + CheckSpecialEventPrices("dungeon_buff_atk");
    }

    /// <summary>
    /// Charm counterpart of GetDefBonusOutfit, with the charm event.
    /// </summary>
    public int GetCharmBonusOutfit()
    {
        int baseValue = DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(this._characterData.clothingId)).GetCharmPoints();
        return baseValue + CheckSpecialEventPrices("dungeon_buff_charm");
    }

    /// <summary>
    /// Gold outfit points, with no event term.
    /// </summary>
    public int GetGoldBonusOutfit()
    {
        return DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(this._characterData.clothingId)).GetGoldPoints();
    }
    /// <summary>
    /// Full defense is the trained level from raw experience, plus outfit defense, plus today's
    /// dungeon_buff_def value. Example: raw experience worth level 3, outfit 2 and an event rolled
    /// at 4 give 9.
    /// </summary>
    public int GetDefBonus()
    {
        int dungeonBonus = CheckSpecialEventPrices("dungeon_buff_def");


        int baseValue = _CalculateLevelFromExperience(GetDefBonusRaw()) + DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(this._characterData.clothingId)).GetDefensePoints();

        return baseValue + dungeonBonus;
    }
    /// <summary>
    /// Full strength, built the same way with attack points and dungeon_buff_atk.
    /// </summary>
    public int GetStrBonus()
    {
        int baseValue = _CalculateLevelFromExperience(GetStrBonusRaw()) + DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(this._characterData.clothingId)).GetAttackPoints();

        return baseValue + CheckSpecialEventPrices("dungeon_buff_atk");
    }
    /// <summary>
    /// Full charm, built the same way with dungeon_buff_charm.
    /// </summary>
    public int GetCharmBonus()
    {
        int baseValue = _CalculateLevelFromExperience(GetCharmBonusRaw()) + DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(this._characterData.clothingId)).GetCharmPoints();

        return baseValue + CheckSpecialEventPrices("dungeon_buff_charm");
    }
    /// <summary>
    /// Full gold bonus: trained level plus outfit gold, with no event term.
    /// </summary>
    public int GetGoldBonus()
    {
        return _CalculateLevelFromExperience(GetGoldBonusRaw()) + DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(this._characterData.clothingId)).GetGoldPoints();
    }
    /// <summary>
    /// Trained levels only, without outfit or event.
    /// </summary>
    public int GetDefBonusFlat()
    {
        return _CalculateLevelFromExperience(GetDefBonusRaw());
    }
    public int GetStrBonusFlat()
    {
        return _CalculateLevelFromExperience(GetStrBonusRaw());
    }
    public int GetCharmBonusFlat()
    {
        return _CalculateLevelFromExperience(GetCharmBonusRaw());
    }
    public int GetGoldBonusFlat()
    {
        return _CalculateLevelFromExperience(GetGoldBonusRaw());
    }
    /// <summary>
    /// Progress fractions from _CalculatePercentFromExperience with nothing added.
    /// </summary>
    public float GetDefPercent()
    {
        return this._CalculatePercentFromExperience(GetDefBonusRaw());
    }
    public float GetStrPercent()
    {
        return this._CalculatePercentFromExperience(GetStrBonusRaw());
    }
    public float GetCharmPercent()
    {
        return this._CalculatePercentFromExperience(GetCharmBonusRaw());
    }
    public float GetGoldPercent()
    {
        return this._CalculatePercentFromExperience(GetGoldBonusRaw());
    }
    /// <summary>
    /// Adds exactly the curve difference between the current level and nStep levels up, then
    /// returns the recomputed level. If that difference is zero or negative, for example past the
    /// end of the curve, nothing is added and the current level is returned.
    /// </summary>
    public int IncreaseFlatStr(int nStep = 1)
    {
        int currentLevel = _CalculateLevelFromExperience(GetStrBonusRaw());

        int diff = DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel + nStep) - DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel);

        if (diff > 0)
        {
            AddStrBonus(diff);
            return _CalculateLevelFromExperience(GetStrBonusRaw());
        }

        return currentLevel;
    }

    /// <summary>
    /// Defense version of IncreaseFlatStr.
    /// </summary>
    public int IncreaseFlatDef(int nStep = 1)
    {
        int currentLevel = _CalculateLevelFromExperience(GetDefBonusRaw());

        int diff = DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel + nStep) - DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel);

        if (diff > 0)
        {
            AddDefBonus(diff);
            return _CalculateLevelFromExperience(GetDefBonusRaw());
        }

        return currentLevel;
    }

    /// <summary>
    /// Gold version of IncreaseFlatStr.
    /// </summary>
    public int IncreaseFlatGold(int nStep = 1)
    {
        int currentLevel = _CalculateLevelFromExperience(GetGoldBonusRaw());

        int diff = DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel + nStep) - DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel);

        if (diff > 0)
        {
            AddGoldBonus(diff);
            return _CalculateLevelFromExperience(GetGoldBonusRaw());
        }

        return currentLevel;
    }

    /// <summary>
    /// Charm version of IncreaseFlatStr.
    /// </summary>
    public int IncreaseFlatCharm(int nStep = 1)
    {
        int currentLevel = _CalculateLevelFromExperience(GetCharmBonusRaw());

        int diff = DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel + nStep) - DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel);

        if (diff > 0)
        {
            AddCharmBonus(diff);
            return _CalculateLevelFromExperience(GetCharmBonusRaw());
        }

        return currentLevel;
    }

    /// <summary>
    /// Adds a random amount of strength experience. Returns AddStrBonus's derived bonus, or the
    /// plain trained level when nStep is 0. A random float from a third of the base to 1.5 times
    /// the base is rounded and clamped to 1..base, so every draw above base becomes exactly base.
    /// Example: base 30 draws from 10 to 45, and results land in 10..30.
    /// </summary>
    public int IncreaseRandExpStr(int nStep = 1)
    {
        int currentLevel = _CalculateLevelFromExperience(GetStrBonusRaw());

        if (nStep == 0)
            return currentLevel;

        // For strength the base runs from the curve value one level below the current level up to
        // the value at currentLevel + nStep - 1. The defense, gold and charm versions use
        // currentLevel + nStep as the upper index.
        int baseAmt = DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel + (nStep - 1)) - DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel - 1);

        int rangeMax = baseAmt;

        baseAmt = Mathf.RoundToInt(UnityEngine.Random.Range(baseAmt / 3f, baseAmt * 1.5f));

        baseAmt = Mathf.Clamp(baseAmt, 1, rangeMax);

        if (baseAmt > 0)
        {
            return AddStrBonus(baseAmt);
        }

        return currentLevel;
    }

    /// <summary>
    /// Defense version: the base spans from one level below to nStep levels above the current
    /// level, followed by the same random draw and clamp.
    /// </summary>
    public int IncreaseRandExpDef(int nStep = 1)
    {
        int currentLevel = _CalculateLevelFromExperience(GetDefBonusRaw());

        if (nStep == 0)
            return currentLevel;

        int baseAmt = DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel + nStep) - DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel - 1);

        int rangeMax = baseAmt;

        baseAmt = Mathf.RoundToInt(UnityEngine.Random.Range(baseAmt / 3f, baseAmt * 1.5f));

        baseAmt = Mathf.Clamp(baseAmt, 1, rangeMax);

        if (baseAmt > 0)
        {
            return AddDefBonus(baseAmt);
        }

        return currentLevel;
    }

    /// <summary>
    /// Gold version with the same span, draw and clamp as defense.
    /// </summary>
    public int IncreaseRandExpGold(int nStep = 1)
    {
        int currentLevel = _CalculateLevelFromExperience(GetGoldBonusRaw());

        if (nStep == 0)
            return currentLevel;

        int baseAmt = DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel + nStep) - DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel - 1);

        int rangeMax = baseAmt;

        baseAmt = Mathf.RoundToInt(UnityEngine.Random.Range(baseAmt / 3f, baseAmt * 1.5f));

        baseAmt = Mathf.Clamp(baseAmt, 1, rangeMax);

        if (baseAmt > 0)
        {
            return AddGoldBonus(baseAmt);
        }

        return currentLevel;
    }

    /// <summary>
    /// Charm version; it draws up to 1.25 times the base instead of 1.5 before the same clamp.
    /// </summary>
    public int IncreaseRandExpCharm(int nStep = 1)
    {
        int currentLevel = _CalculateLevelFromExperience(GetCharmBonusRaw());

        if (nStep == 0)
            return currentLevel;

        int baseAmt = DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel + nStep) - DataGlobals.Instance.GetExperienceCurveAtLevel(currentLevel - 1);

        int rangeMax = baseAmt;

        baseAmt = Mathf.RoundToInt(UnityEngine.Random.Range(baseAmt / 3f, baseAmt * 1.25f));

        baseAmt = Mathf.Clamp(baseAmt, 1, rangeMax);

        if (baseAmt > 0)
        {
            return AddCharmBonus(baseAmt);
        }

        return currentLevel;
    }


    /// <summary>
    /// Computes the bar position as if addedExp were added to the current raw value, then commits
    /// the experience. The percent must come first because it uses the old raw value as its start.
    /// </summary>
    public float GetNewStrPercent(int addedExp)
    {
        float percent = this._CalculatePercentFromExperience(GetStrBonusRaw(), addedExp);
        AddStrBonus(addedExp);
        return percent;
    }

    /// <summary>
    /// Defense version of GetNewStrPercent, with the same order of computing before adding.
    /// </summary>
    public float GetNewDefPercent(int addedExp)
    {
        float percent = this._CalculatePercentFromExperience(GetDefBonusRaw(), addedExp);
        AddDefBonus(addedExp);
        return percent;
    }

    /// <summary>
    /// Charm version of GetNewStrPercent.
    /// </summary>
    public float GetNewCharmPercent(int addedExp)
    {
        float percent = this._CalculatePercentFromExperience(GetCharmBonusRaw(), addedExp);
        AddCharmBonus(addedExp);
        return percent;
    }

    /// <summary>
    /// Gold version of GetNewStrPercent.
    /// </summary>
    public float GetNewGoldPercent(int addedExp)
    {
        float percent = this._CalculatePercentFromExperience(GetGoldBonusRaw(), addedExp);
        AddGoldBonus(addedExp);
        return percent;
    }

    /// <summary>
    /// Picks one of four stats with Random.Range(0, 8), whose integer max is exclusive. 0 and 4
    /// pick charm, 1 and 5 gold, 2 and 6 strength, and 3 and 7 defense through the default branch,
    /// so each stat has a 1 in 4 chance. Each branch raises one level; nStep is not passed on.
    /// </summary>
    string _IncreaseFlatRandom(int nStep = 1)
    {
        int statToChoose = UnityEngine.Random.Range(0, 8);
        switch(statToChoose)
        {
            case 7:
            default:
                IncreaseFlatDef();
                return "DEFENSE";
            case 1:
            case 5:
                IncreaseFlatGold();
                return "GOLD BONUS";
            case 2:
            case 6:
                IncreaseFlatStr();
                return "STRENGTH";
            case 0:
            case 4:
                IncreaseFlatCharm();
                return "CHARM";
        }
    }

    /// <summary>
    /// Uses the same 1-in-4 mapping as _IncreaseFlatRandom. Adds random experience with a step of 1
    /// and returns the stat's display name.
    /// </summary>
    public string IncreaseRandomExp(int nStep = 1)
    {
        int whichStat = UnityEngine.Random.Range(0, 8);

        switch (whichStat)
        {
            case 7:
            default:
                IncreaseRandExpDef(1);
                return "DEFENSE";
            case 1:
            case 5:
                IncreaseRandExpGold(1);
                return "GOLD BONUS";
            case 2:
            case 6:
                IncreaseRandExpStr(1);
                return "STRENGTH";
            case 0:
            case 4:
                IncreaseRandExpCharm(1);
                return "CHARM";
        }
    }

    /// <summary>
    /// Each training also gives one exploration point.
    /// </summary>
    public void AddTotalTimesTrained(int n = 1)
    {
        this._totalTimesTrained += n;
        this.AddExplorationPoints();
    }

    public int GetTotalNumTimesTrained()
    {
        return this._totalTimesTrained;
    }

    /// <summary>
    /// Sum of the four full bonuses minus 4, never below 1. Example: all four at 1 give 0, which is
    /// raised to 1; 3, 2, 2 and 5 give 8.
    /// </summary>
    public int GetTotalLevelsTrained()
    {
        int totalLevelTrained = this.GetCharmBonus() + this.GetGoldBonus() + this.GetDefBonus() + this.GetStrBonus();
        totalLevelTrained = Mathf.Max(1, totalLevelTrained-4);
        return totalLevelTrained;
    }

    /// <summary>
    /// Adds nStep, caps at 20 and returns the stored level. Example: 19 plus 3 stores 20.
    /// </summary>
    public int IncreaseCharacterLevel(int nStep = 1)
    {
		return this._level = (this._level + nStep >= 20) ? 20 : this._level + nStep;
    }

    /// <summary>
    /// Caps the reported level at 20 and logs when the stored value is higher, without changing the
    /// stored value.
    /// </summary>
    public int GetCharacterLevel()
    {
		if (this._level > 20) {
			HelperGlobals.Instance.SendMessage ("Level Went Over Max at {0}" + this._level, Constants.DebugType.Message);
			return 20;
		}

        return this._level;
    }

    /// <summary>
    /// Base of 50 plus the level increase; at level 20 this is 50 + 350 = 400.
    /// </summary>
    public int GetCharacterHP()
    {
        return 50 + GetLevelHPIncrease(this._level);
    }

    /// <summary>
    /// round(level^1.956) - 1, and 0 above level 20. Examples: level 1 gives 0, level 10 gives
    /// round(90.4) - 1 = 89, and level 20 gives 350.
    /// </summary>
    public int GetLevelHPIncrease(int level)
    {
        if (level > 20)
        {
            return 0;
        }

        return Mathf.RoundToInt(Mathf.Pow(level, 1.956f)) - 1;
    }

    /// <summary>
    /// Uses level + 1, so at level 20 the increase for 21 is 0 and this returns 50.
    /// </summary>
    public int GetNextLevelHP()
    {
        return 50 + GetLevelHPIncrease(this._level + 1);
    }


    /// <summary>
    /// The training cost table is indexed by level - 1 (level 1 reads entry 0), then discounted by
    /// the training skill.
    /// </summary>
    public int GetLevelTrainingCost()
    {
        return this.GetUpdatedTrainingCost(DataGlobals.Instance.GetTrainingCost(this._level - 1));
    }

    public int GetStatTrainingCost()
    {
        // 50 gold times the rounded fifth of the next training count. Examples: 0 or 1 previous
        // trainings cost 0, 2 to 6 cost 50, and 7 to 11 cost 100.
        return 50 * Mathf.RoundToInt((this._totalTimesTrained + 1) / 5f);
    }

    #endregion
    #region METHODS

    /// <summary>
    /// Adds to one crafting or gathering counter. For stats not listed it returns false without
    /// changing anything.
    /// </summary>
    public bool AddSecondaryStat(Constants.SecondaryStats stat, int value = 1)
    {
        switch (stat)
        {
            case Constants.SecondaryStats.Alchemy:
                this._characterData.alchemy += value;
                break;
            case Constants.SecondaryStats.Bartending:
                this._characterData.bartending += value;
                break;
            case Constants.SecondaryStats.Capturing:
                this._characterData.capturing += value;
                break;
            case Constants.SecondaryStats.Cooking:
                this._characterData.cooking += value;
                break;
            case Constants.SecondaryStats.Gathering:
                this._characterData.gathering += value;
                break;
            case Constants.SecondaryStats.Healing:
                this._characterData.healing += value;
                break;
            case Constants.SecondaryStats.Hunting:
                this._characterData.hunting += value;
                break;
            case Constants.SecondaryStats.Jewelcrafting:
                this._characterData.jewelcrafting += value;
                break;
            case Constants.SecondaryStats.Magic:
                this._characterData.magic += value;
                break;
            case Constants.SecondaryStats.Sewing:
                this._characterData.sewing += value;
                break;
            case Constants.SecondaryStats.Toolmaking:
                this._characterData.toolmaking += value;
                break;
            default:
                return false;
        }

        return true;
    }



    /// <summary>
    /// Sums every augment entry whose key equals stat; null equipment gives 0.
    /// </summary>
    private int _ReturnApplicableAugmentValue(EquipmentData data, string stat)
    {
        if(data == null)
        {
            return 0;
        }
        int n = 0;
        foreach (KeyValuePair<string, int> entry in data.GetAugments())
        {
            if (entry.Key == stat)
            {
                n += entry.Value;
            }
        }
        return n;
    }


    


    public Color32 GetSelfHairColor()
    {
        return HelperGlobals.Instance.HexToColor(this._characterData.hairColorId);
    }

    public string GetSelfClothing()
    {
        return this._characterData.clothingId;
    }

    public string GetSelfArmor()
    {
        return this._characterData.armorId;
    }

    /// <summary>
    /// 0 when no armor is equipped or the id is empty; otherwise the equipment's defense augment.
    /// </summary>
    public int GetSelfArmorDefense()
    {
        if (this.GetSelfArmor() == null || this.GetSelfArmor() == string.Empty)
        {
            return 0;
        }
        EquipmentData data = DataGlobals.Instance.GetEquipmentById(this.GetSelfArmor());

        return data.GetSpecificAugmentValue("defense");
    }

    public string GetSelfWeapon()
    {
        return this._characterData.weaponId;
    }

    /// <summary>
    /// Weapon counterpart, using the attack augment.
    /// </summary>
    public int GetSelfWeaponAttack()
    {
        if (this.GetSelfWeapon() == null || this.GetSelfWeapon() == string.Empty)
        {
            return 0;
        }
        EquipmentData data = DataGlobals.Instance.GetEquipmentById(this.GetSelfWeapon());

        return data.GetSpecificAugmentValue("attack");
    }

    /// <summary>
    /// Whole days so far this year, at 60 seconds per day; a timestamp of 3000 gives day 50.
    /// </summary>
    private int _GetDaysElapsedThisYear()
    {
        return Mathf.FloorToInt(this._timestamp / 60f);
    }

    private int _GetYearsPassed()
    {
        return this._yearsPassed;
    }

    /// <summary>
    /// Twelve months of 28 days, 336 days in all.
    /// </summary>
    private int _GetDaysInAYear()
    {
        //get number of days in a year
        return 12 * 28;
    }

    /// <summary>
    /// 336 days times 60 seconds, which is 20160.
    /// </summary>
    private int _GetSecondsPerYear()
    {
        return this._GetDaysInAYear() * 60;
    }

    /// <summary>
    /// Zero-based month, 0..11; day 50 falls in month 1.
    /// </summary>
    private int _GetMonth()
    {
        return Mathf.FloorToInt(this._GetDaysElapsedThisYear() / 28f);
    }

    /// <summary>
    /// Zero-based day of the month, 0..27; day 50 gives 22.
    /// </summary>
    private int _GetDay()
    {
        return this._GetDaysElapsedThisYear() % 28;
    }

    /// <summary>
    /// Zero-based week of the year, 0..47.
    /// </summary>
    public int GetCurrentWeek()
    {
        return Mathf.FloorToInt(this._GetDaysElapsedThisYear() / 7f);
    }

    /// <summary>
    /// Year, month and day in that argument order; _LoadThumbData builds badge dates in the same
    /// order.
    /// </summary>
    public GameTimeObject GetGameTime()
    {
        return new GameTimeObject(this._GetYearsPassed(), this._GetMonth(), this._GetDay());
    }

    /// <summary>
    /// Adds game seconds and rolls over to a new year once 336 days have passed (days run 0 to 335). At most
    /// one year is added per call. Example: 20220 seconds is 337 days, so the year goes up by one
    /// and the timestamp becomes 20220 % 20160 = 60, which is day 1.
    /// </summary>
    public GameTimeObject UpdateGameTime(float addedSeconds)
    {
        this._timestamp += addedSeconds;

        //for wraped around years
        if (this._GetDaysElapsedThisYear() >= this._GetDaysInAYear())
        {
            this._yearsPassed++;
            this._timestamp = this._timestamp % this._GetSecondsPerYear();
        }
        // Runs on every call, whether or not the day changed.
        GuiGlobals.Instance.CheckDayEvents();
        return this.GetGameTime();
    }

    public void DoEndDayDisplayStuff()
    {
        GuiGlobals.Instance.UpdateDateDisplay();
    }

    /// <summary>
    /// Clears the event and marks it unevaluated so the next evaluation can roll a new one;
    /// PassDays calls this before advancing time.
    /// </summary>
    public void ResetEventKey()
    {
        this._todaysEventKey = null;
        this._todaysEventValue = -1;
        GuiGlobals.Instance.SetEvaluatedEvent(false);
    }

    /// <summary>
    /// Draws a new event key from DataGlobals, rolls its value and shows its banner, then marks the
    /// day as evaluated.
    /// </summary>
    public void RandomizeSpecialEvent()
    {
        this._todaysEventKey = DataGlobals.Instance.GetRandomEventKeyId();
        this.TriggerSpecialEventText(this._todaysEventKey, true);
        GuiGlobals.Instance.SetEvaluatedEvent(true);
    }

    /// <summary>
    /// Shows the current event again without re-rolling it.
    /// </summary>
    public void TriggerSpecialEventText()
    {
        this.TriggerSpecialEventText(this._todaysEventKey, false);
    }

    /// <summary>
    /// Shows the banner for an event; when changeEvValue is true it rolls _todaysEventValue first.
    /// Random.Range with ints excludes its max, so atk and def roll 1..7, charm 5..9, merchant_sale
    /// 1..34, longer_days 10..119 and shorter_days -40..-7. Returns false only for a null or empty
    /// key, which clears the banner; any other key returns true.
    /// </summary>
    public bool TriggerSpecialEventText(string key, bool changeEvValue)
    {
        if(key == null || key == string.Empty)
        {
            GuiGlobals.Instance.UpdateSpecialEvent(string.Empty);
            return false;
        }

        switch (key)
        {
            
            // The rolled value is the extra attack that CheckSpecialEventPrices adds in
            // GetStrBonus and GetStrBonusOutfit.
            case "dungeon_buff_atk":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(1, 8);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("LEG DAY PAID OFF! Earn an extra {0} ATK point boost in dungeon today!", this._todaysEventValue), true);
                break;
            // The rolled value is the extra defense added in GetDefBonus and GetDefBonusOutfit.
            case "dungeon_buff_def":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(1, 8);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("HEARTY BREAKFAST! Earn an extra {0} DEF point boost in dungeon today!", this._todaysEventValue), true);
                break;
            // Rolls 2..4; the banner text does not show the value.
            case "treasure_buff_equip":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(2, 5);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("DAY TO FIGHT! Fighting in a dungeon may give extra treasure today!", this._todaysEventValue), true);
                break;
            // Rolls 5..9, which GetCharmBonus and its variants add to charm.
            case "dungeon_buff_charm":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(5, 10);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("GOOD HAIR DAY! You are extra charming today. Take advantage of it!", this._todaysEventValue), true);
                break;
            // Rolls 1..4, which GetGiftBonus adds.
            case "gift_season":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(1, 5);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("SEASON OF GIVING! People are extra generous today, offering extra gifts!", this._todaysEventValue), true);
                break;
            // Rolls 10..19.
            case "customer_influx":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(10, 20);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("YOU GOT FEATURED! You may receive an influx of customers today!", this._todaysEventValue), true);
                break;
            // Rolls 1..34. GetUpdatedMerchStoreCost adds it as extra percent off after capping the
            // skill discount.
            case "merchant_sale":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(1, 35);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("MERCHANT SALE! Merchant's shop is giving an extra {0}% off!", this._todaysEventValue), true);
                break;
            // Rolls 1..74, added to the appearance chance in GetClickableAppearance before its
            // 10..90 clamp.
            case "bird_season":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(1, 75);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("BIRD SEASON! People noticing an increase in critters today!", this._todaysEventValue), true);
                break;
            // Rolls 1..74 percent off, summed in GetUpdatedDungeonCost.
            case "dungeon_discount":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(1, 75);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("DUNGEON DISCOUNT! Enter a dungeon at {0}% off today!", this._todaysEventValue), true);
                break;
            // Always 100, which GetUpdatedDungeonCost turns into a free entry.
            case "dungeon_free":
                if (changeEvValue)
                {
                    this._todaysEventValue = 100;
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("FREE ENTRY! Get into any dungeon for free today!", this._todaysEventValue), true);
                break;
            // Rolls 1..4, shown as days to grow.
            case "planting_instant":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(1, 5);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("STRANGE WATER! Anything planted today will grow in {0} days", this._todaysEventValue), true);
                break;
            case "longer_days":
                if (changeEvValue)
                {
                    this._todaysEventValue = UnityEngine.Random.Range(10, 120);
                }
                // The value is extra seconds on the 60-second day, shown as a percent of 60.
                // Example: 30 seconds shows 50%.
                int percentValue = Mathf.RoundToInt((this._todaysEventValue / 60f) * 100);
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("MONDAY BLUES! Today is draggin, the day seems {0}% longer..", percentValue), true);
                break;
            case "shorter_days":
                if (changeEvValue)
                {
                    // Negative seconds that GetDayLengthInSeconds adds to the day length; the text
                    // does not show the value.
                    this._todaysEventValue = UnityEngine.Random.Range(-40, -6);
                }
                GuiGlobals.Instance.UpdateSpecialEvent(String.Format("DAYLIGHT SAVINGS! Shops are closing earlier than usual today..", this._todaysEventValue), true);
                break;
            // Any other key is treated as a secondary item category. If Constants has a plural
            // name for it, a sale bonus of 1..49 percent is rolled. Otherwise only a warning is
            // sent and the banner is left as it was.
            default:
                if (Constants.GetPluralSecondaryStringText(this._todaysEventKey) != "Other")
                {
                    if (changeEvValue)
                    {
                        this._todaysEventValue = UnityEngine.Random.Range(1, 50);
                    }
                    GuiGlobals.Instance.UpdateSpecialEvent(String.Format("SPECIAL EVENT! {0} are trending and will sell for an extra {1}%!", Constants.GetPluralSecondaryStringText(this._todaysEventKey), this._todaysEventValue), true);
                }
                else
                {
                    HelperGlobals.Instance.SendMessage("Secondary Category " + this._todaysEventKey + " doesn't exist", Constants.DebugType.Warning);
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// The event value when today's key equals category, else 0. Only one key is held per day, so
    /// at most one event term in any sum is non-zero.
    /// </summary>
    public int CheckSpecialEventPrices(string category)
    {
        if(this._todaysEventKey == category)
        {
            return this._todaysEventValue;
        }

        return 0;
    }

    public float GetTimestamp()
    {
        return _timestamp;
    }

    /// <summary>
    /// Ends the day. A positive n clears the event, time moves on by n × 60 seconds, and the
    /// point-gain counter rises by one per call. Example: PassDays(3) adds 180 seconds but only 1
    /// to the counter.
    /// </summary>
    public void PassDays(int n = 1)
    {
        if (n > 0)
        {
            ResetEventKey();
        }

        UpdateGameTime(n * 60f);

        this._daysSinceLastPointGain += 1;
    }

    /// <summary>
    /// Sets the counter back to its starting value of 7.
    /// </summary>
    public void CutscenePointGame()
    {
        this._daysSinceLastPointGain = 7;
    }

    /// <summary>
    /// Sets the chapter without checks and returns it.
    /// </summary>
    public int GoToChapter(int n)
    {
        this._currentChapter = n;

        return this._currentChapter;
    }

    public int GetCurrentChapter()
    {
        return this._currentChapter;
    }

    public int GetExpansionDelay()
    {
        return 1;
    }

    /// <summary>
    /// 500 times the rounded growth 2.25^(level - 1). Examples: level 1 costs 500, level 2 costs
    /// 1000, level 3 costs 2500 and level 4 costs 5500.
    /// </summary>
    public int GetExpansionCost()
    {
        float growthFactor = Mathf.Pow(2.25f, GuiGlobals.Instance.GetCurrentWorldLevel() - 1);

        return Mathf.RoundToInt(growthFactor) * 500;
    }

    public int GetSeenShelves()
    {
        return this._seenShelves;
    }

    public int GetSeenDecor()
    {
        return this._seenDecor;
    }

    public int GetSeenSpecial()
    {
        return this._seenSpecial;
    }

    public void SetSeenShelves(int n)
    {
        this._seenShelves = n;
    }

    public void SetSeenDecor(int n)
    {
        this._seenDecor = n;
    }

    public void SetSeenSpecial(int n)
    {
        this._seenSpecial = n;
    }

    /// <summary>
    /// Loan total from DataGlobals minus the payments made.
    /// </summary>
    public int GetOwedAmount()
    {
        return DataGlobals.Instance.GetStudentLoan() - this._loanPaid;
    }

    public long GetGold()
    {
        return this._gold;
    }

    /// <summary>
    /// Widens to long so both overloads share one path.
    /// </summary>
    public void AddGold(int n)
    {
        this.AddGold((long) n);
    }

    /// <summary>
    /// Adds n to gold; a negative n lowers gold without SubtractGold's balance check. Then tells
    /// the GUI the change as an int and checks the gold achievement.
    /// </summary>
    public void AddGold(long n)
    {
        this._gold += n;
        this._UpdateGold( (int)n);

        this._CheckGoldAchievements();
    }

    /// <summary>
    /// Has a single threshold. At 1000 gold or more it asks Steam for the achievement on every call
    /// and returns that result. Gold is cast to int for the comparison.
    /// </summary>
    private bool _CheckGoldAchievements()
    {
        Constants.UnlockId newChk = Constants.UnlockId.NotFound;

        int goldCount = (int) this._gold;

        if (goldCount >= 1000)
        {
            newChk = Constants.UnlockId.Earn_Total_1000;
        }

        if (newChk != Constants.UnlockId.NotFound)
        {
            return HelperGlobals.Instance.SetSteamAchievement(newChk);
        }

        return false;
    }

    /// <summary>
    /// True when n is at most the current gold, so n equal to gold counts as enough.
    /// </summary>
    public bool HasEnoughGold(long n)
    {
        if (n <= this._gold)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pays only when gold covers n. The payment is recorded only after the gold is taken.
    /// </summary>
    public bool PayLoan(int n)
    {
        if (this.SubtractGold(n))
        {
            this._loanPaid += n;
            return true;
        }

        return false;
    }

    /// <summary>
    /// With allowNegative the balance check is skipped and gold can drop below zero. Otherwise,
    /// when n exceeds gold, it returns false and changes nothing.
    /// </summary>
    public bool SubtractGold(long n, bool allowNegative = false)
    {
        if (allowNegative || this.HasEnoughGold(n))
        {
            this._gold -= n;
            this._UpdateGold((int)-n);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tells GuiGlobals the new total and the signed change.
    /// </summary>
    protected void _UpdateGold(int amtChange = 0)
    {
        GuiGlobals.Instance.UpdateGold(this._gold, amtChange );
    }


    //tutorial data below
    public bool HasSeenFirstShopTutorial()
    {
        // Once the desert area is unlocked this always reports seen. Before that, the query itself
        // marks the tip as seen in PlayerPrefs: the first call returns false and every later call
        // true, until ResetFirstShopTutorial writes 0. The other HasSeen checks below follow this
        // pattern.
        if (this.IsQuestUnlocked(Constants.UnlockId.Unlock_Desert_Area))
        {
            return true;
        }

        if (!PlayerPrefs.HasKey("SeenFirstShopTutorial") || PlayerPrefs.GetInt("SeenFirstShopTutorial") == 0)
        {
            PlayerPrefs.SetInt("SeenFirstShopTutorial", 1);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writing 0 makes the next check return false again; any other value keeps the tip marked as
    /// seen.
    /// </summary>
    public void ResetFirstShopTutorial(int reset)
    {
        PlayerPrefs.SetInt("SeenFirstShopTutorial", reset);
    }


    /// <summary>
    /// Calendar tip, with the same desert shortcut and first-call marking.
    /// </summary>
    public bool HasSeenCalendarTip()
    {
        if (this.IsQuestUnlocked(Constants.UnlockId.Unlock_Desert_Area))
        {
            return true;
        }

        if (!PlayerPrefs.HasKey("SeenCalendarTip") || PlayerPrefs.GetInt("SeenCalendarTip") == 0)
        {
            PlayerPrefs.SetInt("SeenCalendarTip", 1);
            return false;
        }
        return true;
    }

    public void ResetCalendarTip(int reset)
    {
        PlayerPrefs.SetInt("SeenCalendarTip", reset);
    }



    /// <summary>
    /// Dungeon tutorial, with the same desert shortcut and first-call marking.
    /// </summary>
    public bool HasSeenFirstDungeonTutorial()
    {
        if (this.IsQuestUnlocked(Constants.UnlockId.Unlock_Desert_Area))
        {
            return true;
        }

        if (!PlayerPrefs.HasKey("SeenFirstDungeonTutorial") || PlayerPrefs.GetInt("SeenFirstDungeonTutorial") == 0)
        {
            PlayerPrefs.SetInt("SeenFirstDungeonTutorial", 1);
            return false;
        }
        return true;
    }

    public void ResetFirstDungeonTutorial(int reset)
    {
        PlayerPrefs.SetInt("SeenFirstDungeonTutorial", reset);
    }



    /// <summary>
    /// There is no desert shortcut here; only the PlayerPrefs flag decides.
    /// </summary>
    public bool HasSeenFurnishWarning()
    {
        if (!PlayerPrefs.HasKey("SeenFurnishWarning") || PlayerPrefs.GetInt("SeenFurnishWarning") == 0)
        {
            PlayerPrefs.SetInt("SeenFurnishWarning", 1);
            return false;
        }
        return true;
    }

    public void ResetSeenFurnishWarning(int reset)
    {
        PlayerPrefs.SetInt("SeenFurnishWarning", reset);
    }

    /// <summary>
    /// Same flag-only pattern as the furnish warning.
    /// </summary>
    public bool HasSeenFirstAdjustWarning()
    {
        if (!PlayerPrefs.HasKey("SeenFirstAdjustWarning") || PlayerPrefs.GetInt("SeenFirstAdjustWarning") == 0)
        {
            PlayerPrefs.SetInt("SeenFirstAdjustWarning", 1);
            return false;
        }
        return true;
    }

    public void ResetFirstAdjustWarning(int reset)
    {
        PlayerPrefs.SetInt("SeenFirstAdjustWarning", reset);
    }

    /// <summary>
    /// Passing 0, the default, re-arms all five tips at once; the first stored item triggers this
    /// through AddItemToStorage.
    /// </summary>
    public void ResetAllWarnings(int n = 0)
    {
        this.ResetFirstShopTutorial(n);
        this.ResetFirstDungeonTutorial(n);
        this.ResetSeenFurnishWarning(n);
        this.ResetFirstAdjustWarning(n);
        this.ResetCalendarTip(n);
    }

    public void SetCurrentWorld(string s)
    {
        this._currentWorld = s;
    }

    public string GetCurrentWorld()
    {
        return this._currentWorld;
    }

    public void SetCurrentDungeon(string s)
    {
        this._currentDungeon = s;
    }

    public void ResetCurrentDungeon()
    {
        this._currentDungeon = null;
    }

    public string GetCurrentDungeonId()
    {
        return this._currentDungeon;
    }

    /// <summary>
    /// Returns the dungeon's sprite name from DataGlobals, or null before a dungeon is set.
    /// </summary>
    public string GetCurrentDungeonEffect()
    {
        if(this._currentDungeon != null)
        {
            return DataGlobals.Instance.GetDungeonDataById(this._currentDungeon).sprite;
        }
        return null;
    }

    /// <summary>
    /// Belt bonus of the current bag; GetBeltSize adds it.
    /// </summary>
    public int _GetBagBeltBonus()
    {
        return DataGlobals.Instance.GetBagData(this._currentBag).m_BeltSize;
    }

    /// <summary>
    /// Stores the id without checking ownership.
    /// </summary>
    public void SetCurrentBag(string id)
    {
        this._currentBag = id;
    }

    public void ResetCurrentBag()
    {
        this._currentBag = "DefaultBag";
    }

    public string GetCurrentBag()
    {
        return this._currentBag;
    }

    public void AddShelfToStorage(ShelfStruct shelf)
    {
        this._listShelvesInStorage.Add(shelf);
    }

    public List<ShelfStruct> GetShelvesInStorage()
    {
        return this._listShelvesInStorage;
    }

    /// <summary>
    /// BasicBeginning worlds are open from the start; any other world needs its unlock id.
    /// </summary>
    public bool IsWorldUnlocked(string worldId)
    {
        WorldData data = DataGlobals.Instance.GetWorldDataById(worldId);
        if (data.unlock == Constants.UnlockId.BasicBeginning)
        {
            return true;
        }
        return this.IsQuestUnlocked(data.unlock);
    }

    /// <summary>
    /// For Pollster characters, 75 of 100 draws fail outright, and the rest fail when no polls
    /// remain, so the answer can change between calls. Otherwise a BasicBeginning character is
    /// always available. Any other character needs its unlock, and no hero of the same class and
    /// gender can already be on screen.
    /// </summary>
    public bool IsCharacterUnlocked(string charId)
    {
        CharacterData data = DataGlobals.Instance.GetCharacterDataById(charId);

        if(data.hero_class == Constants.HeroClass.Pollster )
        {
            if(UnityEngine.Random.Range(0,100) < 75)
            {
                return false;
            }

            if(DataGlobals.Instance.GetPollsLeft() <=0)
            {
                return false;
            }
        }
        if (data.unlock == Constants.UnlockId.BasicBeginning)
        {
            return true;
        }
        return this.IsQuestUnlocked(data.unlock) && !IsOnScreen(data.hero_class, data.gender);
    }

    /// <summary>
    /// A character with no world appears in every world; otherwise it appears only in its own.
    /// </summary>
    public bool IsCharacterInWorld(string charId)
    {
        CharacterData data = DataGlobals.Instance.GetCharacterDataById(charId);

        if (data.GetWorld() == null || data.GetWorld() == String.Empty)
        {
            return true;
        }

        return data.GetWorld() == this._currentWorld;
    }

    /// <summary>
    /// BasicBeginning is always unlocked. NotFound logs a warning and then falls through to the
    /// list check.
    /// </summary>
    public bool IsQuestUnlocked(Constants.UnlockId id)
    {
        //The first unlock
        if (id == Constants.UnlockId.BasicBeginning)
        {
            return true;
        }
        
        if(id == Constants.UnlockId.NotFound)
        {
            HelperGlobals.Instance.SendMessage(String.Format("Quest {0} NOT FOUND", id), Constants.DebugType.Warning);
        }

        return this._unlocks.Contains(id);
    }

    /// <summary>
    /// Adds a tutorial id once and grants one exploration point; returns true only on that first
    /// add.
    /// </summary>
    public bool CompleteTutorial(string id)
    {
        if (this._listTutorials == null)
        {
            HelperGlobals.Instance.SendMessage("Tutorial List is still uninitialized", Constants.DebugType.Warning);
            return false;
        }
        if (!this._listTutorials.Contains(id))
        {
            this._listTutorials.Add(id);
            Instance.AddExplorationPoints(1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// A null id counts as seen.
    /// </summary>
    public bool HasSeenTutorial(string id)
    {
        if (id == null)
            return true;

        return this._listTutorials.Contains(id);
    }


    /// <summary>
    /// Records the current dungeon as beaten. Returns false when none is set or it was already
    /// recorded.
    /// </summary>
    public bool CompleteCurrentDungeon()
    {
        if(_currentDungeon != null)
        {
            return CompleteDungeon(_currentDungeon);
        }
        return false;
    }

    /// <summary>
    /// Adds the dungeon id once; returns true only when it is newly recorded.
    /// </summary>
    public bool CompleteDungeon(string id)
    {
        if (this._unlockedDungeons == null)
        {
            HelperGlobals.Instance.SendMessage("Tutorial List is still uninitialized", Constants.DebugType.Warning);
            return false;
        }
        if (!this._unlockedDungeons.Contains(id))
        {
            _unlockedDungeons.Add(id);
            return true;
        }

        return false;
    }

    public bool HasBeatenDungeon(string id)
    {
        if (id == null)
            return true;

        return this._unlockedDungeons.Contains(id);
    }



    /// <summary>
    /// Contest counterpart of CompleteDungeon.
    /// </summary>
    public bool CompleteContest(string id)
    {
        if (this._unlockedContests == null)
        {
            HelperGlobals.Instance.SendMessage("Tutorial List is still uninitialized", Constants.DebugType.Warning);
            return false;
        }
        if (!this._unlockedContests.Contains(id))
        {
            _unlockedContests.Add(id);
            return true;
        }

        return false;
    }

    public bool HasCompletedContest(string id)
    {
        if (id == null)
            return true;

        return this._unlockedContests.Contains(id);
    }

    /// <summary>
    /// Adds an enemy id once.
    /// </summary>
    public bool AddSeenEnemy(string id)
    {
        if (this._unlockedEnemies == null)
        {
            HelperGlobals.Instance.SendMessage("Enemy List is still uninitialized", Constants.DebugType.Warning);
            return false;
        }
        if (!this._unlockedEnemies.Contains(id))
        {
            _unlockedEnemies.Add(id);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Null counts as not seen, unlike the tutorial and dungeon checks.
    /// </summary>
    public bool HasSeenEnemy(string id)
    {
        if (id == null)
            return false;

        return this._unlockedEnemies.Contains(id);
    }


    /// <summary>
    /// Picks a badge from the three point totals and logs them in 100-point buckets. It then
    /// divides each total by 10, so calling this also spends 90 percent of the points. Legend is
    /// tested first, then more than four contests for Virtuoso. After that the point comparisons
    /// run in order and the first true one wins, with Adventurer when none holds.
    /// </summary>
    public Constants.Badge CalculateBadge()
    {
        int nExp = this._characterData.explorationPoints;
        int nFort = this._characterData.fortunePoints;
        int nPop = this._characterData.popularityPoints;

        Constants.Badge badge = Constants.Badge.Adventurer;
        // Legend needs the badge count to reach the number of Badge names minus 2, with Virtuoso
        // among the held badges.
        if (this._unlockedBadges.Count >= System.Enum.GetNames(typeof(Constants.Badge)).Length - 2 && this.IsBadgeUnlocked(Constants.Badge.Virtuoso))
        {
            badge = Constants.Badge.Legend;
        }
        else if(this._unlockedContests.Count > 4)
        {
            badge = Constants.Badge.Virtuoso;
        }
        else if (nFort > nPop && nExp > nPop)
        {
            // Example: exploration 50, fortune 30 and popularity 20 give Globetrotter, since both
            // larger totals beat popularity.
            badge = Constants.Badge.Globetrotter;
        }
        else if (nExp > nFort && nPop > nFort)
        {
            badge = Constants.Badge.Wanderlust;
        }
        else if (nFort > nExp && nPop > nExp)
        {
            badge = Constants.Badge.Glitterati;
        }
        else if (nExp > nPop && nExp > nFort)
        {
            badge = Constants.Badge.Adventurer;
        }
        else if (nFort > nPop && nFort > nExp && this.GetGold() > 100000)
        {
            // Tycoon is reached only when fortune leads and exploration equals popularity. A
            // strict order between those two is caught first by the Globetrotter or Glitterati
            // branch. Tycoon also needs more than 100000 gold.
            badge = Constants.Badge.Tycoon;
        }
        else if (nPop > nFort && nPop > nExp)
        {
            // Celebrity likewise needs popularity in front, with exploration equal to fortune. All
            // three equal leaves Adventurer.
            badge = Constants.Badge.Celebrity;
        }



        //raw for analytics
        string analExName = string.Format("{0}00-{1}00", nExp / 100, nExp / 100 + 1);
        // Buckets come from integer division: 250 gives 200-300 and 50 gives 000-100.
        string analFortName = string.Format("{0}00-{1}00", nFort / 100, nFort / 100 + 1);
        string analPopName = string.Format("{0}00-{1}00", nPop / 100, nPop / 100 + 1);



        // This runs after the ranking above, so it replaces whatever badge was picked there, except Legend.
        if(badge != Constants.Badge.Legend && HasBeatenGame() && _unlockedContests.Count > 4)
        {
            // When the game counts as beaten and more than four contests are done, the badge
            // becomes Virtuoso; Legend is kept.
            badge = Constants.Badge.Virtuoso;
        }
        string eventName = "characterPoints_avg_beta";
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("steamId", HelperGlobals.Instance.GetSteamIdInt());
        eventParams.Add("explorationPts", analExName);
        eventParams.Add("fortunePts", analFortName);
        eventParams.Add("popularityPts", analPopName);

        Analytics.CustomEvent(eventName, eventParams);

        // Integer division by 10, so 255 becomes 25.
        this._characterData.explorationPoints = nExp / 10;
        this._characterData.fortunePoints = nFort / 10;
        this._characterData.popularityPoints = nPop / 10;

        return badge;
    }

    /// <summary>
    /// Records an achievement once and logs an analytics event with the id and the Steam id.
    /// </summary>
    public bool UnlockAchievement(string id)
    {
        if (this._unlockedAchievements == null)
        {
            HelperGlobals.Instance.SendMessage("Tutorial List is still uninitialized", Constants.DebugType.Warning);
            return false;
        }
        if (!this._unlockedAchievements.Contains(id))
        {
            this._unlockedAchievements.Add(id);

            //Log this acheivement
            string eventName = "achievements_beta";
            Dictionary<string, object> eventParams = new Dictionary<string, object>();
            eventParams.Add("achievementId", id);
            eventParams.Add("steamId", HelperGlobals.Instance.GetSteamIdInt());
            Analytics.CustomEvent(eventName, eventParams);

            return true;
        }

        return false;
    }

    public bool IsAchievementUnlocked(string id)
    {
        if (id == null)
        {
            return false;
        }

        return this._unlockedAchievements.Contains(id);
    }

    /// <summary>
    /// True when the first-badge PlayerPrefs key exists, which outlives individual saves, or when
    /// any badge is loaded.
    /// </summary>
    public bool HasBeatenGame()
    {
        string firstBadgeKey = "First_Badge_Obtained";
        if (PlayerPrefs.HasKey(firstBadgeKey))
        {
            return true;
        }
        if(this._unlockedBadges.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Records a poll choice once and logs it. Returns false when the list is missing or already
    /// holds the choice.
    /// </summary>
    public bool AddChoice(string id)
    {
        if (this._unlockedChoices == null)
        {
            return false;
        }

        if (!this._unlockedChoices.Contains(id))
        {
            this._unlockedChoices.Add(id);

            //Log this acheivement
            string eventName = "poll_beta";
            Dictionary<string, object> eventParams = new Dictionary<string, object>();
            eventParams.Add("choice", id);
            eventParams.Add("steamId", HelperGlobals.Instance.GetSteamIdInt());
            Analytics.CustomEvent(eventName, eventParams);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Null counts as unlocked.
    /// </summary>
    public bool IsChoiceUnlocked(string id)
    {
        if (id == null)
        {
            return true;
        }
        return this._unlockedChoices.Contains(id);
    }

    public List<string> GetChoices()
    {
        return this._unlockedChoices;
    }

    /// <summary>
    /// Adds an unlock and reveals it. Returns true only when the id is newly added, which needs its
    /// UnlockData and its prerequisite already unlocked; calling again for a held id returns false
    /// and shows nothing. The reveal depends on type: Conversation shows the conversation then a
    /// popup, Popup and Celebrate show a popup, and Tutorial shows a message built from the
    /// conversation data.
    /// </summary>
    public bool Unlock(Constants.UnlockId id, string graphic = null)
    {
        // BasicBeginning is never stored; IsQuestUnlocked counts it as unlocked instead.
        if (id == Constants.UnlockId.BasicBeginning)
        {
            HelperGlobals.Instance.SendMessage(String.Format("The unlock id {0} doesn't exist or is not found", id), Constants.DebugType.Error);
            return false;
        }

        UnlockData data = DataGlobals.Instance.GetUnlockData(id);
        if (data == null)
        {
            HelperGlobals.Instance.SendMessage(String.Format("The unlock id information for {0} doesn't exist or is not found", id.ToString()), Constants.DebugType.Error);
            return false;
        }

        //double check prerequisite
        if (!this._unlocks.Contains(id) && this.IsQuestUnlocked(data.GetPrerequisite()))
        {
            this._unlocks.Add(id);
            // The GUI refreshes the buttons tied to this unlock before any reveal.
            GuiGlobals.Instance.UpdateSpecialButtons(id);

            UnlockData revealData = DataGlobals.Instance.GetUnlockData(id);
            if (revealData.type == Constants.RevealMessageType.Conversation)
            {
                if (revealData != null && revealData.text_id != null)
                {
                    ConversationData convoData = DataGlobals.Instance.GetCoversationData(revealData.text_id);
                    if (convoData != null)
                    {
                        if(graphic != null)
                        {
                            // The graphic override is written onto the ConversationData object
                            // DataGlobals returned, before that object is revealed.
                            convoData.SpriteName = graphic;
                        }
                        GuiGlobals.Instance.RevealConversation(convoData);
                    }
                    GuiGlobals.Instance.RevealPopup(revealData);
                }
            }
            else if (revealData.type == Constants.RevealMessageType.Popup || revealData.type == Constants.RevealMessageType.Celebrate)
            {
                GuiGlobals.Instance.RevealPopup(revealData);
            }
            else if (revealData.type == Constants.RevealMessageType.Tutorial)
            {
                if (revealData != null && revealData.text_id != null)
                {
                    ConversationData convoData = DataGlobals.Instance.GetCoversationData(revealData.text_id);
                    if (convoData != null)
                    {
                        GuiGlobals.Instance.ShowLessSimpleMessage(convoData.Text, convoData.SpriteName, convoData.Name);
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts a mission unless the hero already has one; the number of days comes from the mission
    /// data.
    /// </summary>
    public bool SendHeroOnMission(string charId, string missionId)
    {
        if (this.IsHeroOnQuest(charId))
        {
            return false;
        }
        HeroMissionObject mission = new HeroMissionObject();
        mission.heroId = charId;
        mission.currentQuestId = missionId;
        mission.daysLeft = DataGlobals.Instance.GetMissionById(missionId).DaysLength;
        this._missionItems.Add(mission);
        return true;
    }

    public bool IsHeroOnQuest(string charId)
    {
        foreach (HeroMissionObject obj in this._missionItems)
        {
            if (obj.heroId == charId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts each mission down by one day, stopping at 0.
    /// </summary>
    public void UpdateHeroQuests()
    {
        foreach (HeroMissionObject hero in this._missionItems)
        {
            if (hero.daysLeft > 0)
            {
                hero.daysLeft -= 1;
            }
        }
    }

    /// <summary>
    /// Completes the hero's first mission entry only if its days have run out: the mission count
    /// goes up, rewards are given and the entry is removed. The removal waits until after the loop
    /// because a List cannot change while foreach walks it.
    /// </summary>
    public bool TryCompleteHeroQuest(string charId)
    {
        bool didComplete = false;

        HeroMissionObject completedHero = null;

        foreach (HeroMissionObject hero in this._missionItems)
        {
            if (hero.heroId == charId)
            {
                if (hero.daysLeft <= 0)
                {
                    if (!this._missionsCompleted.ContainsKey(hero.currentQuestId))
                    {
                        this._missionsCompleted.Add(hero.currentQuestId, 0);
                    }

                    this._missionsCompleted[hero.currentQuestId]++;

                    this.GiveMissionRewards(hero.currentQuestId);

                    hero.daysLeft = 0;

                    hero.currentQuestId = null;

                    completedHero = hero;

                    didComplete = true;
                }
                break;
            }
        }

        if (didComplete)
        {
            this._missionItems.Remove(completedHero);
            this._missionItems.TrimExcess();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stores each reward entry and shows one popup per entry, with the item's display name and
    /// count. Storage caps each stack at 99, so part of a large reward can be dropped.
    /// </summary>
    public void GiveMissionRewards(string missionId)
    {
        MissionData m_data = DataGlobals.Instance.GetMissionById(missionId);

        foreach (KeyValuePair<string, int> entry in m_data.RewardTable)
        {
            this.AddItemToStorage(entry.Key, entry.Value);
            EquipmentData em_data = DataGlobals.Instance.GetEquipmentById(entry.Key);
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SUCCESS);

            GuiGlobals.Instance.RevealPopup(String.Format("[F2D8CDFF]QUEST COMPLETE[-]\nReceived [66ffff]{0}[-] x[fcb415]{1}[-] from {2}", em_data.name, entry.Value, m_data.GetHeroName()), m_data.GetTitle(), "popup00");
        }


    }

    /// <summary>
    /// Treats nine or more heroes as a full screen, then matches on class and gender.
    /// </summary>
    public bool IsOnScreen(Constants.HeroClass heroClass, Constants.Gender gender)
    {
        // if we've reached our limt of heros on screen, don't allow any more to enter...
        // otherise we would need to implement a que
        if (this._heroesOnScreen.Count > 8)
        {
            return true;
        }
        foreach (Constants.ScreenHero obj in this._heroesOnScreen)
        {
            if (obj.HeroClass == heroClass && obj.Gender == gender)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds without checking for duplicates; IsOnScreen is the gate.
    /// </summary>
    public void AddHeroToScreen(Constants.HeroClass heroClass, Constants.Gender gender)
    {
        Constants.ScreenHero nHero = new Constants.ScreenHero(heroClass, gender);

        this._heroesOnScreen.Add(nHero);
    }

    /// <summary>
    /// Removes the first match and returns at once, so the foreach never continues over the changed
    /// list.
    /// </summary>
    public bool RemoveHeroFromScreen(Constants.HeroClass heroClass, Constants.Gender gender)
    {
        foreach (Constants.ScreenHero obj in this._heroesOnScreen)
        {
            if (obj.HeroClass == heroClass && obj.Gender == gender)
            {
                this._heroesOnScreen.Remove(obj);
                return true;
            }
        }

        return false;
    }






    /// <summary>
    /// 12 plus charm, at most 60. Example: charm 10 gives 22.
    /// </summary>
    public int GetPercentQuestRate()
    {
        return Mathf.Min(60, 12 + this.GetCharmBonus());
    }


    public void SetBonusToGiftingRate(int n)
    {
        this._bonusGiftingRate = n;
    }

    /// <summary>
    /// 60 plus the gifting bonus and charm, at most 100.
    /// </summary>
    public int GetPercentGiftRate()
    {
        return Mathf.Min(100, 60 + this._bonusGiftingRate + this.GetCharmBonus());
    }


    public int GetGiftBonus()
    {
        // each skill call is worth 1 point. If it doesn't apply, zero is returned rather than flags
        int giftSkillNumber = Mathf.Min(20, this._ReturnApplicableSkillValue("increase_gift_number", "gift_amount"));

        // The skill part is capped at 20, then today's gift_season roll is added on top.
        return giftSkillNumber + CheckSpecialEventPrices("gift_season");
    }


    /// <summary>
    /// Chance that a customer takes an item they do not prefer: 20 plus skill, at most 80.
    /// </summary>
    public int GetRandomItemBuyPercent()
    {
        int nSkill = this._ReturnApplicableSkillValue("character_preference_range", "percent_rate");
        return Mathf.Min(80, 20 + nSkill);
    }

    /// <summary>
    /// A halved skill percent shortens the time, clamped to 0.25..4 seconds. With no skill the time
    /// comes back untouched and unclamped. Example: skill 20 cuts 3 seconds by 10 percent, to 2.7.
    /// </summary>
    public float GetSnapDecisionTime(float originalTime)
    {
        float nSkill = this._ReturnApplicableSkillValue("snap_decision_boost", "percent_rate") / 2f;


        return nSkill > 0 ? Mathf.Clamp(originalTime - (originalTime * (nSkill * 0.01f)), 0.25f, 4f) : originalTime;
    }

    public int GetLastMinuteSalePercent()
    {
        // 20 plus skill, at most 80.
        int nSkill = this._ReturnApplicableSkillValue("last_minute_sale", "percent_rate");
        return Mathf.Min(80, 20 + nSkill);
    }

    /// <summary>
    /// Skill tip with optional variance. The integer Random.Range excludes its max, so tip 5 with
    /// variance 2 gives 3..6. The result is never below 0.
    /// </summary>
    public int GetFlatTip(int addVariance = 0)
    {
        int tip = this._ReturnApplicableSkillValue("character_tip", "flat_amount");
        if (addVariance != 0)
        {
            tip = UnityEngine.Random.Range(tip - addVariance, tip + addVariance);
        }
        return Mathf.Max(0, tip);
    }

    /// <summary>
    /// Skill value kept within 0..100.
    /// </summary>
    public int GetExtendedPlantLiferate()
    {
        int extraDays = this._ReturnApplicableSkillValue("increase_plant_lifespan", "percent_rate");
        return Mathf.Clamp(extraDays, 0, 100);
    }

    /// <summary>
    /// Adds the global bonus_stat percent to the given percent, kept within 0..100.
    /// </summary>
    public int GetStatBonusPercent(int currPercent)
    {
        currPercent += this._ReturnGlobalSkillValue("bonus_stat", "percent_rate");

        return Mathf.Clamp(currPercent, 0, 100);
    }

    /// <summary>
    /// 30 plus global skill, kept within 10..90.
    /// </summary>
    public int GetPercentIngredientDropRate()
    {
        int baseValue = this._ReturnGlobalSkillValue("treasure_ingredient_rate", "percent_rate");

        baseValue += 30;
        return Mathf.Clamp(baseValue, 10, 90);
    }

    /// <summary>
    /// Global skill amount, kept within 0..20.
    /// </summary>
    public int GetEquipAmountRate()
    {
        int baseValue = this._ReturnGlobalSkillValue("treasure_amount_rate", "amount_rate");

        return Mathf.Clamp(baseValue, 0, 20);
    }

    /// <summary>
    /// 75 plus global skill, kept within 50..100.
    /// </summary>
    public int GetPercentEquipDropRate()
    {
        int baseValue = this._ReturnGlobalSkillValue("treasure_equipment_rate", "percent_rate");

        baseValue += 75;
        return Mathf.Clamp(baseValue, 50, 100);
    }

    /// <summary>
    /// Base plus global skill plus today's bird_season roll, kept within 10..90.
    /// </summary>
    public int GetClickableAppearance(int nBase)
    {
        int appearanceChance = nBase + this._ReturnGlobalSkillValue("clickable_rate", "percent_rate");

        appearanceChance += CheckSpecialEventPrices("bird_season");

        return Mathf.Clamp(appearanceChance, 10, 90);
    }

    /// <summary>
    /// The skill percent becomes a fraction capped at 0.5, and that share of the cost, rounded, is
    /// subtracted; the result is never below 1. Example: cost 200 with skill 30 gives 140, while
    /// skill 80 is capped and gives 100.
    /// </summary>
    public int GetUpdatedFixtureCost(int updateCost)
    {
        float clampedSkill = Mathf.Clamp(this._ReturnApplicableSkillValue("fixture_discount_rate", "percent_rate") * 0.01f, 0f, 0.5f);
        return Mathf.Max(1, updateCost - Mathf.RoundToInt(clampedSkill * updateCost));
    }

    /// <summary>
    /// Same discount rule as GetUpdatedFixtureCost, using the upgrade skill.
    /// </summary>
    public int GetUpdatedFixtureUpgradeCost(int updateCost)
    {
        float clampedSkill = Mathf.Clamp(this._ReturnApplicableSkillValue("upgrade_discount_rate", "percent_rate") * 0.01f, 0f, 0.5f);
        return Mathf.Max(1, updateCost - Mathf.RoundToInt(clampedSkill * updateCost));
    }

    public int GetUpdatedMerchStoreCost(int updateCost)
    {
        float clampedSkill = Mathf.Clamp(this._ReturnApplicableSkillValue("merchant_shop_discount", "percent_rate") * 0.01f, 0f, 0.5f);
        // The merchant_sale roll is added after the 50 percent cap, so skill and event together
        // can reach 84 percent. Cost 100 then gives 16, and the result is never below 1.
        clampedSkill += this.CheckSpecialEventPrices("merchant_sale") * 0.01f;
        return Mathf.Max(1, updateCost - Mathf.RoundToInt(clampedSkill * updateCost));
    }


    /// <summary>
    /// Same discount rule, using the training skill.
    /// </summary>
    public int GetUpdatedTrainingCost(int updateCost)
    {
        float clampedSkill = Mathf.Clamp(this._ReturnApplicableSkillValue("training_discount_rate", "percent_rate") * 0.01f, 0f, 0.5f);
        return Mathf.Max(1, updateCost - Mathf.RoundToInt(clampedSkill * updateCost));
    }

    /// <summary>
    /// Same discount rule, using the crafting skill.
    /// </summary>
    public int GetUpdatedCraftCost(int updateCost)
    {
        float clampedSkill = Mathf.Clamp(this._ReturnApplicableSkillValue("crafting_cost_discount", "percent_rate") * 0.01f, 0f, 0.5f);
        return Mathf.Max(1, updateCost - Mathf.RoundToInt(clampedSkill * updateCost));
    }

    /// <summary>
    /// Returns only the extra amount, not the new price: the global skill percent, capped at 50.
    /// Example: 30 percent of 80 gives 24.
    /// </summary>
    public int GetAdditionalCraftedPrice(int originalPrice)
    {
        float clampedSkill = Mathf.Clamp(this._ReturnGlobalSkillValue("crafted_item_bonus", "percent_rate") * 0.01f, 0f, 0.5f);
        return Mathf.RoundToInt(clampedSkill * originalPrice);
    }

    /// <summary>
    /// Adds the points each style slot of the current shop gives to the requested style. Each of
    /// the nine slots is looked up in decoration data. A null slot, missing data or no entry for
    /// the style adds nothing.
    /// </summary>
    public int GetDecorationScore(Constants.DecorationStyle style)
    {
        WorldDataStyle data = GuiGlobals.Instance.GetCurrentStyle();
        DecorationData info;
        int result = 0;

        //Check each item in style and add point bonus
        if (data.Roof != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Roof);
            if (info != null)
            {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        if (data.Floor != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Floor);
            if (info != null)
            {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        if (data.Doors != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Doors);
            if (info != null)
            {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        if (data.Wallpaper != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Wallpaper);
            if (info != null)
            {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        if (data.Carpet != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Carpet);
            if (info != null)
            {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        if (data.Front_Mat != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Front_Mat);
            if (info != null) {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        if (data.Fence != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Fence);
            if (info != null)
            {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        if (data.Left_Decor != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Left_Decor);
            if (info != null)
            {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        if (data.Right_Decor != null)
        {
            info = DataGlobals.Instance.GetDecorationData(data.Right_Decor);
            if (info != null)
            {
                foreach (KeyValuePair<string, int> entry in info.Points)
                {
                    if (entry.Key == Constants.GetDecorationStyleString(style))
                    {
                        result += entry.Value;
                    }
                }
            }
        }

        return result;
    }

    public int GetUpdatedStorefrontCost(int updateCost)
    {
        float clampedSkill = Mathf.Clamp(this._ReturnGlobalSkillValue("storefront_cost_discount", "percent_rate") * 0.01f, 0f, 0.75f); // capped at 75%
        return Mathf.Max(1, updateCost - Mathf.RoundToInt(clampedSkill * updateCost));
    }

    public int GetUpdatedDungeonCost(int updateCost)
    {
        // Skill, dungeon_discount and dungeon_free add up. Only one event can be active, and
        // dungeon_free's 100 makes the clamp give a free entry. Unlike the other discounts, the
        // floor here is 0.
        float baseValue = this._ReturnGlobalSkillValue("dungeon_cost_discount", "percent_rate") + CheckSpecialEventPrices("dungeon_discount") + CheckSpecialEventPrices("dungeon_free");

        float clampedSkill = Mathf.Clamp(baseValue * 0.01f, 0f, 1f); // capped at 100% free
        return Mathf.Max(0, updateCost - Mathf.RoundToInt(clampedSkill * updateCost));
    }

    /// <summary>
    /// Never drops below the starting percent, and at most 100.
    /// </summary>
    public int GetUpdatedSeedChancePercent(int initialPercent)
    {
        int baseValue = initialPercent;
        baseValue += this._ReturnGlobalSkillValue("increase_plant_seedling", "percent_rate");

        return Mathf.Clamp(baseValue, initialPercent, 100);
    }

    /// <summary>
    /// Global cut in days, kept within 0..10.
    /// </summary>
    public int GetFasterPlantBonus()
    {
        return Mathf.Clamp(this._ReturnGlobalSkillValue("faster_planting", "amount_days"), 0, 10);
    }

    /// <summary>
    /// Global and world skills are each capped at 10 before adding, so the total is at most 20.
    /// </summary>
    public int GetAdditionalSeeds()
    {
        int globalBonus = Mathf.Clamp(this._ReturnGlobalSkillValue("increase_plant_seeds", "amount_seeds"), 0, 10);
        int localBonus = Mathf.Clamp(this._ReturnApplicableSkillValue("increase_plant_seeds", "amount_seeds"), 0, 10);

        return globalBonus + localBonus;
    }

    public void SetBonusToSpecialCharacterRate(int n)
    {
        this._bonusSpecialCharacterRate = n;
    }

    public int GetPercentSpecialChar()
    {
        // Once the daytime fraction passes ShelfItemObject.LAST_MINUTE this returns 0.
        if (GuiGlobals.Instance.GetDaytimePercent() > ShelfItemObject.LAST_MINUTE)
        {
            return 0;
        }

        // 22 plus charm plus at most 10 from skill. Worlds up to level 4 add 8, and the result is
        // kept within 22..80.
        int baseValue = 22 + this.GetCharmBonus() + Mathf.Clamp(this._ReturnGlobalSkillValue("increase_special_character", "percent_rate"), 0, 10);
        
        if (GuiGlobals.Instance.GetCurrentWorldLevel() <= 4)
        {
            baseValue += 8;
        }
        
            
        
        return Mathf.Clamp(baseValue, 22, 80);
    }

    public int GetWaveSkillBonus()
    {
        int baseValue = 4;
        baseValue += _ReturnApplicableSkillValue("character_wave_quantity", "quantity");

        // The base is 4 plus skill. A random integer is then drawn from base-4 up to base+5 (max
        // exclusive) and kept within 4..30. Example: with no skill the draw is 0..9 and the result
        // 4..9.
        baseValue = UnityEngine.Random.Range(baseValue-4, baseValue+6);
        return Mathf.Clamp(baseValue, 4, 30);
    }

    public float GetPercentMoveRate()
    {
        // Turns a percent into a multiplier: skill -50 gives 0.5 and skill 0 gives 1, clamped to
        // 0.25..4.
        float rate = (100f + this._ReturnApplicableSkillValue("character_walk_rate", "additive_percent_rate")) * 0.01f;
        return Mathf.Clamp(rate, 0.25f, 4f);
    }

    public int GetPercentBuyRate()
    {
        int enterBonus = this._ReturnApplicableSkillValue("enter_rate_boost", "enter_all");

        return Mathf.Min(99, 65 + this._bonusBuyingRate + enterBonus); // much greater chance to buy overall, but can't be 100%
    }

    void _SetBinSellPercent(float f)
    {
        this._binSellPercent = f;
    }

    /// <summary>
    /// Moves the bin percentage by change, clamped to 0.1..0.9. Example: 0.85 + 0.1 gives 0.9.
    /// </summary>
    public void SetBinSellPercentBy(float change)
    {
        if (this._binSellPercent + change > 0.9f)
        {
            this._binSellPercent = 0.9f;
        }
        else if (this._binSellPercent + change < 0.1f)
        {
            this._binSellPercent = 0.1f;
        }
        else
        {
            this._binSellPercent += change;
        }
    }

    public float GetBinSellPercent()
    {
        return this._binSellPercent;
    }

    /// <summary>
    /// 0.5 plus the skill percent, then a random float from 0.25 below to 0.15 above, kept within
    /// 0.05..0.95. With no skill the range is 0.25..0.65.
    /// </summary>
    public float GetPlebianDiscountTolerance()
    {
        float baseValue = 0.5f + this._ReturnApplicableSkillValue("plebian_tolerance", "percent_rate") * 0.01f;
        baseValue = UnityEngine.Random.Range(baseValue - 0.25f, baseValue + 0.15f);//aim for mostly good
        return Mathf.Clamp(baseValue, 0.05f, 0.95f);
    }

    public int GetPercentPurchaseRate()
    {
        int purchaseBonus = this._ReturnApplicableSkillValue("purchase_rate_boost", "purchase_all");

        return Mathf.Min(99, 65 + this._bonusPurchasingRate + purchaseBonus); // much greater chance to purchase overall, but can't be 100%
    }

    public float GetPercentDecayDecrease()
    {
        float baseValue = this._ReturnApplicableSkillValue("shelf_decay_rate", "decay_decrease_all");
        baseValue = (100f - baseValue)*0.01f;
        return Mathf.Min(1f, baseValue); // decay can't be FASTER
    }

    /// <summary>
    /// Upper price limit on a percent scale: 105 plus tolerance from skill. With randomness the
    /// tolerance is drawn between skill-10 and skill+5 and clamped to -99..15, so with no skill the
    /// result lies between 95 and 110. GetMinPercentSellRate, by contrast, returns a fraction.
    /// </summary>
    public float GetMaxPercentSellRate(bool addRandomness = true)
    {
        float tolerance = this._ReturnApplicableSkillValue("overprice_tolerance", "tolerance_rate");
        if (addRandomness)
        {
            tolerance = Mathf.Clamp(UnityEngine.Random.Range(tolerance - 10f, tolerance + 5f), -99f, 15f);
        }

        return (this._sellPercentModifier + 5) + tolerance; // overall npcs buy at a random percent above the SELL RATE
    }

    public float GetMinPercentSellRate()
    {
        // (modifier - 25) / 100, which is 0.75 for the usual modifier of 100.
        return (this._sellPercentModifier - 25f) / 100f;
    }

    public float GetDirtToleranceBonus(bool addRandomness = true)
    {
        // 70 plus skill. With randomness, an integer from 10 below to 9 above is drawn, then
        // capped at 99.
        int baseValue = 70 + this._ReturnApplicableSkillValue("dirt_tolerance_rate", "dirt_torelance");
        if (addRandomness)
        {
            baseValue = UnityEngine.Random.Range(baseValue - 10, baseValue + 10);
        }
        return Mathf.Min(99, baseValue);
    }

    public float GetCustomerCallDividend()
    {
        int baseValue = this._ReturnApplicableSkillValue("shop_action", "speed_dividend");
        // Never below 1.
        return Mathf.Max(1, baseValue);
    }

    public int GetCustomerCallDecrease()
    {
        return this._ReturnApplicableSkillValue("shop_action", "speed_decrease_by");
    }

    public int GetWaveActionRateDecrease()
    {
        return this._ReturnApplicableSkillValue("wave_action", "seconds_decrease_by");
    }

    public int GetPolishActionRateDecrease()
    {
        // A tenth of charm plus gold, rounded, plus skill, capped at 2. Example: charm 8 and gold
        // 7 give round(1.5) = 2.
        int charmAdd = Mathf.RoundToInt((this.GetCharmBonus() + this.GetGoldBonus()) * 0.1f);

        return Mathf.Min(2, charmAdd + this._ReturnApplicableSkillValue("polish_action", "speed_decrease_by"));
    }

    public float GetPolishDecayBonus()
    {
        // A base of 0.0004 lowered by the skill percent, kept within 0.0002..0.0005. Example:
        // skill 25 gives 0.0003, and skill 50 or more stays at 0.0002.
        float maxWorth = 0.0004f;
        float balancingFactor = this._ReturnApplicableSkillValue("polish_item_decay", "percent_rate");
        maxWorth = maxWorth - (maxWorth * (0.01f * balancingFactor));
        return Mathf.Clamp(maxWorth, 0.0002f, 0.0005f);
    }



    public float GetSlotSlowdownRate()
    {
        // 1 before the world starts; after that, 20 per skill point plus 1, kept within 1..500.
        if(!GuiGlobals.Instance.IsWorldStarted())
        {
            return 1;
        }
        int baseValue = 20 * this._ReturnApplicableSkillValue("wave_slot_rate", "speed_decrease_by");
        return Mathf.Clamp(baseValue + 1, 1, 500);
    }

    public float GetPolishRate()
    {
        // 20 plus the polish bonus plus skill, at most 99.
        int skillRate = this._ReturnApplicableSkillValue("polish_rate_boost", "polish_all");

        return Mathf.Min(99, 20 + this._bonusPolishRate + skillRate); // much greater chance to polish overall
    }

    public int GetItemPolishBonus(int itemCost, float percentShiny)
    {

        // The skill multiplier is a percent kept within 0..400. Without it, the bonus is half of
        // cost times shine; with it, the multiplier is applied. Example: cost 100 and shine 0.5
        // give 25 without skill and 75 with 150.
        int balancingFactor = Mathf.Clamp(this._ReturnApplicableSkillValue("polish_bonus", "polish_multiplier"), 0, 400);
        if (balancingFactor <= 0)
        {
            return Mathf.RoundToInt(itemCost * percentShiny * 0.5f);
        }
        
        return Mathf.RoundToInt((balancingFactor * 0.01f) * percentShiny * itemCost);
    }

    public int GetPolishPercentBonus(int itemCost, float shiny)
    {
        // No shine gives no bonus. Otherwise the bonus is the skill percent of cost, kept within
        // 0..cost.
        if(shiny <= 0)
        {
            return 0;
        }
        float balancingFactor = this._ReturnApplicableSkillValue("polish_percent_bonus", "percent_rate") * 0.01f;
        balancingFactor = Mathf.Clamp(balancingFactor * itemCost, 0, itemCost);

        return Mathf.RoundToInt(balancingFactor);
    }

    public int GetPolishCost()
    {
		// Level 1 costs 2 and level 2 costs 5. From level 3 the cost is 5 times round(1.4^level):
		// 15 at level 3, 20 at level 4 and 25 at level 5.
		if (GuiGlobals.Instance.GetCurrentWorldLevel () <= 1) {
			return 2;
		} else if (GuiGlobals.Instance.GetCurrentWorldLevel () <= 2) {
			return 5;
		} 
        return 5 * Mathf.RoundToInt(Mathf.Pow(1.4f, GuiGlobals.Instance.GetCurrentWorldLevel()));
    }

    public int GetCallCost()
    {
        // 4 per world level, with level 0 or below counted as 1.
        return 4 * Mathf.Max(1, GuiGlobals.Instance.GetCurrentWorldLevel());
    }

    public int GetWaveCost()
    {
        //double price triple after the second town for waving over newbie territory
        int currentWorld = GuiGlobals.Instance.GetCurrentWorldLevel();
        // 100 per level up to level 3, 200 from level 4 and 250 from level 6. Examples: level 4
        // costs 800 and level 6 costs 1500.
        int basePrice = 100;
        if (currentWorld > 3)
        {
            basePrice = 200;
        }
        if(currentWorld > 5)
        {
            basePrice = 250;
        }
        return basePrice * Mathf.Max(1, currentWorld);
    }

    public float GetLastMinutePriceRateChange(float percent = 0.25f)
    {
        // Skill percent as a fraction within 0..2; it depends only on the skill.
        int skillRate = this._ReturnApplicableSkillValue("last_minute_price_increase", "percent_rate");

        return Mathf.Clamp(skillRate * 0.01f, 0f, 2f);
    }

    public int GetPercentSpecialEvent()
    {
        // 0 until the bard00 character is available and the Merchant_Affinity_8 unlock is held.
        // After that, 15 plus global skill, kept within 15..55.
        if (!this.IsCharacterUnlocked("bard00") || !this.IsQuestUnlocked(Constants.UnlockId.Merchant_Affinity_8))
        { 
            return 0;
        }

        int skillRate = this._ReturnGlobalSkillValue("special_event_bonus", "percent_rate");

        return Mathf.Clamp(skillRate + 15, 15, 55);
    }

    public float GetCharacterIntervalRate()
    {
        // Seconds between customers: 12 minus a total of speedups, kept within 2..30. The total
        // adds a quarter per stacked character_rate buff, the character_rate_all skill, half the
        // unlocked classes rounded, morning or evening skills at half weight, and 1 each for world
        // levels below 3 and below 2. Example: four classes at world level 3 at midday give 12 - 2
        // = 10.
        float n = 0.25f * this._ReturnNumberOfStacks("character_rate");
        n += this._ReturnApplicableSkillValue("character_rate_all", "all");
        // Mathf.RoundToInt rounds halves to even, so 3 classes add 2 and 5 classes also add 2.
        n += Mathf.RoundToInt(this._unlockedClasses.Count / 2f);
        if (GuiGlobals.Instance.GetDaytimePercent() >= 0.75f)
        {
            n += 0.5f * _ReturnApplicableSkillValue("character_evening_rate", "seconds_decreased");
        }

        if(GuiGlobals.Instance.GetDaytimePercent() <= 0.25f)
        {
            n += 0.5f * _ReturnApplicableSkillValue("character_morning_rate", "seconds_decreased");
        }

        if (GuiGlobals.Instance.GetCurrentWorldLevel() < 3)
        {
            n += 1;
        }
        if (GuiGlobals.Instance.GetCurrentWorldLevel() < 2)
        {
            n += 1;
        }

        return Mathf.Clamp(12f - n, 2f, 30f);
    }


    /// <summary>
    /// Counts the distinct world buffs in a category, ignoring their stack values.
    /// </summary>
    private int _ReturnNumberOfStacks(string category)
    {
        int nSkillAmount = 0;

        SkillData info;

        foreach (KeyValuePair<string, int> entry in GuiGlobals.Instance.GetCurrentWorldBuffs())
        {
            info = DataGlobals.Instance.GetSkillData(entry.Key);
            if (info.category == category)
            {
                ++nSkillAmount;
            }
        }
        return nSkillAmount;
    }

    /// <summary>
    /// Sums a named variable over the global skills in a category, once per stack. Example: a skill
    /// with percent_rate 5 held 3 times gives 15.
    /// </summary>
    private int _ReturnGlobalSkillValue(string category, string variableName)
    {
        int nSkillAmount = 0;

        SkillData info;

        foreach (KeyValuePair<string, int> entry in GetGlobalSkillEffects())
        {
            info = DataGlobals.Instance.GetSkillData(entry.Key);
            if (info.category == category)
            {
                for (int i = 0; i < entry.Value; ++i)
                {
                    foreach (KeyValuePair<string, int> variables in info.GetVariablePairs())
                    {
                        if (variables.Key == variableName)
                        {
                            nSkillAmount += variables.Value;
                        }
                    }
                }
            }
        }
        

        return nSkillAmount;
    }

    /// <summary>
    /// Like _ReturnGlobalSkillValue, but over the current world's buffs. A buff with no skill data
    /// is reported as an error to the log and on screen, removed from the timed skills and skipped.
    /// </summary>
    private int _ReturnApplicableSkillValue(string category, string variableName)
    {
        int nSkillAmount = 0;

        SkillData info;
        
        foreach (KeyValuePair<string, int> entry in GuiGlobals.Instance.GetCurrentWorldBuffs())
        {
            info = DataGlobals.Instance.GetSkillData(entry.Key);
            if (info == null)
            {
                string msg = string.Format("There is no skill data for skill with id [{0}]", entry.Key);
                HelperGlobals.Instance.SendMessage(msg, Constants.DebugType.Error);
                GuiGlobals.Instance.ShowSimpleMessage(msg);
                this.RemoveActiveSkill(entry.Key);
                continue;
            }
            if (info.category == category)
            {
                for (int i = 0; i < entry.Value; ++i)
                {
                    foreach (KeyValuePair<string, int> variables in info.GetVariablePairs())
                    {
                        if (variables.Key == variableName)
                        {
                            nSkillAmount += variables.Value;
                        }
                    }
                }
            }
        }
        return nSkillAmount;
    }

    /// <summary>
    /// 60 seconds before the world starts. Otherwise 60 plus skills plus today's day-length events
    /// (shorter_days rolls a negative value), kept within 20..180. Example: longer_days 30 → 90.
    /// </summary>
    public int GetDayLengthInSeconds()
    {
        if (!GuiGlobals.Instance.IsWorldStarted())
        {
            return 60;
        }
        // Only one event key is held at a time, so at most one of longer_days and shorter_days is
        // non-zero.
        int skillSecondsBonus = this._ReturnApplicableSkillValue("day_length_increase", "seconds_increase") + this.CheckSpecialEventPrices("longer_days") + this.CheckSpecialEventPrices("shorter_days");

        return Mathf.Clamp(60 + skillSecondsBonus, 20, 180);// you can have endlessly long days, but must have at LEAST 20 seconds
    }

    public ShelfStruct ConvertShelfObjectToStruct(ShelfObject shelf)
    {
        // Builds the saved form of a placed shelf: id, level, grid spot, movability, durability
        // and storage flag. It adds one entry per item with its position, cost percent, shine and
        // boosts.
        ShelfStruct retStruct = new ShelfStruct();

        retStruct.shelfId = shelf.GetNonUniqueId();
        retStruct.shelfLevel = shelf.GetLevel();
        retStruct.shelfGridLocX = shelf.GetLocationX();
        retStruct.shelfGridLocY = shelf.GetLocationY();
        retStruct.isMovable = shelf.IsMovable();
        retStruct.durability = shelf.GetDurability();
        retStruct.isInStorage = shelf.IsInStorage();

        retStruct.shelfBoosts = new List<BoostStruct>();
        foreach (BoostStruct boost in shelf.GetShelfBoosts())
        {
            // If boosts are implemented, make sure they can be stored... Note that these boosts should only come from the defined shelf... not stat changes
        }


        //
        // ITEMS in the SHELF
        //
        retStruct.shelfItems = new List<ShelfItemStruct>();
        // Sellables are keyed by grid position, which becomes the item's saved location.
        foreach (KeyValuePair<PointInt, ShelfItemObject> pair in shelf.GetSellables())
        {
            ShelfItemObject info = pair.Value;

            ShelfItemStruct shelfStruct = new ShelfItemStruct();

            shelfStruct.itemId = info.GetItemId();
            shelfStruct.shelfItemLocX = pair.Key.x;
            shelfStruct.shelfItemLocY = pair.Key.y;
            shelfStruct.percentCost = info.GetPercent();
            shelfStruct.percentShine = info.GetShine();
            shelfStruct.shelfBoosts = new List<BoostStruct>();
            foreach (BoostStruct boost in info.GetItemBoosts())
            {
                shelfStruct.shelfBoosts.Add(boost);
            }

            retStruct.shelfItems.Add(shelfStruct);
        }

        return retStruct;
    }

    public ShelfStruct ConvertFixtureToStruct(string id, int level=1)
    {
        // A fixture as it sits in storage: at 0,0, movable, with durability 1 and no items.
        ShelfStruct retStruct = new ShelfStruct();

        retStruct.shelfId = id;
        retStruct.shelfLevel = level;
        retStruct.shelfGridLocX = 0;
        retStruct.shelfGridLocY = 0;
        retStruct.isMovable = true; // we don't want it stuck in place
        retStruct.durability = 1;
        retStruct.isInStorage = true;
        
        retStruct.shelfBoosts = new List<BoostStruct>();

        //Won't really be used, might be replaced by stocking potential to grab one in storage for now
        retStruct.shelfItems = new List<ShelfItemStruct>();

        return retStruct;
    }

    public void SaveShopData(int slotNumber = 0)
    {
        // Writes the current world's shop into _listWorldShelves, then saves to the given slot. An
        // existing entry for the world is updated in place; otherwise a new entry is filled and
        // appended at the end.
        WorldDataObject newShop = new WorldDataObject();
        bool hasData = false;
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            if (shop.worldId == this._currentWorld)
            {
                newShop = shop;
                hasData = true;
                break;
            }
        }


        ShelfStruct convertedShelf;
        List<ShelfStruct> listShelves = new List<ShelfStruct>();

        // Shelves come from the live scene through GuiGlobals and fully replace the saved list.
        List<ShelfObject> listActualShelves = GuiGlobals.Instance.GetCurrentWorldShelves();
        foreach (ShelfObject shelf in listActualShelves)
        {
            convertedShelf = this.ConvertShelfObjectToStruct(shelf);
            listShelves.Add(convertedShelf);
        }

        newShop.worldId = this._currentWorld;
        // For a world saved for the first time, the entry is not in the list yet, so the name
        // comes from the one set before (SetWorldName), else GuiGlobals' shop name.
        newShop.displayName = this.GetWorldName();
        newShop.worldLevel = GuiGlobals.Instance.GetCurrentWorldLevel();
        newShop.manager = this.GetCurrentManager();
        newShop.listShelves = listShelves;
        WorldDataStyle styles = GuiGlobals.Instance.GetCurrentStyle();
        newShop.Roof = styles.Roof;
        newShop.Floor = styles.Floor;
        newShop.Doors = styles.Doors;
        newShop.Wallpaper = styles.Wallpaper;
        newShop.Carpet = styles.Carpet;
        newShop.Front_Mat = styles.Front_Mat;
        newShop.Fence = styles.Fence;
        newShop.Left_Decor = styles.Left_Decor;
        newShop.Right_Decor = styles.Right_Decor;
        // Crops are taken as the list GuiGlobals returns.
        newShop.listCrops = GuiGlobals.Instance.GetCurrentWorldCrops();

        if (!hasData)
        {
            this._listWorldShelves.Add(newShop);
        }

        // Saves the whole player to slotNumber, which is slot 0 by default, not the slot set by
        // SetSaveSlotNumber.
        this._SaveData(slotNumber);
    }

    public int GetNumberWorlds()
    {
        return this._listWorldShelves.Count;
    }

    public List<WorldDataObject> GetAllTheWorlds()
    {
        return _listWorldShelves;
    }

    public string GetWorldName()
    {
        return this.GetWorldName(_currentWorld);
    }

    /// <summary>
    /// Returns the saved display name when the world has an entry. For the current world without
    /// one it returns the temporary name if set, and otherwise GuiGlobals' shop name.
    /// </summary>
    public string GetWorldName(string worldName)
    {
        bool hasData = false;
        WorldDataObject newShop = new WorldDataObject();
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            if (shop.worldId == worldName)
            {
                newShop = shop;
                hasData = true;
                break;
            }
        }
        if (hasData)
        {
            return newShop.displayName;
        }
        return (worldName == _currentWorld && _currentTempName != null) ? _currentTempName : GuiGlobals.Instance.GetShopName();
    }

    /// <summary>
    /// Renames the saved entry when there is one. Otherwise it holds the name in _currentTempName
    /// until SaveShopData creates the entry.
    /// </summary>
    public void SetWorldName(string name)
    {
        bool hasData = false;
        WorldDataObject newShop = new WorldDataObject();
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            if (shop.worldId == this._currentWorld)
            {
                newShop = shop;
                hasData = true;
                break;
            }
        }
        if (hasData)
        {
            newShop.displayName = name;
        }
        else
        {
            _currentTempName = name;
        }
    }

    public List<string> GetAvailableManagers(string world)
    {
        // Lists the unlocked managers free for world: not on a mission, not managing any other
        // world, and either tied to no world or tied to this one. A manager already running this
        // world stays eligible.
        List<string> characterIds = new List<string>();
        CharacterData cData;
        foreach (string manager in _unlockedManagers)
        {
            //Hero already on a mission
            if (this.IsHeroOnQuest(manager))
            {
                continue;
            }
            //Manager already manages a world
            bool isManagingCurr = false;
            foreach (string worldName in DataGlobals.Instance.GetWorldNames())
            {
                if (worldName != world)
                {
                    // Each other world's manager is looked up through its saved entry; worlds
                    // never saved have none.
                    string chkManager = GetCurrentManager(worldName);
                    if (chkManager == manager)
                    {
                        isManagingCurr = true;
                        continue;
                    }
                }
            }
            if(isManagingCurr)
            {
                continue;
            }
            cData = DataGlobals.Instance.GetCharacterDataById(manager);
            //We need to find... if the world is null, the character isn't in any other world, or if the data world is equal to this world
            if (cData.GetWorld() == null || cData.GetWorld() == String.Empty || cData.GetWorld() == world)
            {
                characterIds.Add(manager);
            }
        }
        return characterIds;
    }

    public string GetCurrentManager()
    {
        return GetCurrentManager(this._currentWorld);
    }

    /// <summary>
    /// Manager of a saved world, or null when the world has no entry.
    /// </summary>
    public string GetCurrentManager(string worldName)
    {
        bool hasData = false;
        WorldDataObject newShop = new WorldDataObject();
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            if (shop.worldId == worldName)
            {
                newShop = shop;
                hasData = true;
                break;
            }
        }
        if (hasData)
        {
            return newShop.manager;
        }
        return null;
    }

    /// <summary>
    /// True when the hero manages any saved world.
    /// </summary>
    public bool IsHeroManaging(string hero)
    {
        foreach (WorldDataObject data in this._listWorldShelves)
        {
            if (hero == data.manager)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only a world with a saved entry can take a manager; otherwise this returns false.
    /// </summary>
    public bool SetManager(string worldId, string managerId)
    {
        bool hasData = false;
        WorldDataObject newShop = new WorldDataObject();
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            if (shop.worldId == worldId)
            {
                newShop = shop;
                hasData = true;
                break;
            }
        }
        if (hasData)
        {
            newShop.manager = managerId;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the manager of every saved world.
    /// </summary>
    public void ResetManagers()
    {
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            shop.manager = null;
        }
    }

    public void LoadShopData()
    {
        // Rebuilds the current world's shop from its saved entry. Without an entry the grid is
        // initialised fresh and nothing else happens. With one, display items, on-screen heroes
        // and both skill tables are cleared first. Then the level, style, fixtures with their
        // items, and crops are restored.
        bool hasData = false;
        WorldDataObject newShop = new WorldDataObject();
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            if (shop.worldId == this._currentWorld)
            {
                newShop = shop;
                hasData = true;
                break;
            }
        }

        if (!hasData)
        {
            GuiGlobals.Instance.InitializeGrid(_currentWorld);
            return;
        }

        this._displayItems.Clear();
        this._heroesOnScreen.Clear();
        this._dictTimedSkills.Clear();
        this._dictGlobalSkills.Clear();

        GuiGlobals.Instance.SetWorldLevel(newShop.worldLevel);

        WorldDataStyle styles = new WorldDataStyle(newShop.Roof, newShop.Floor, newShop.Doors, newShop.Wallpaper, newShop.Carpet, newShop.Front_Mat, newShop.Fence, newShop.Left_Decor, newShop.Right_Decor);

        GuiGlobals.Instance.SetShopStyle(this._currentWorld, styles);

        List<ShelfStruct> listShelves = newShop.listShelves;
        foreach (ShelfStruct shelf in listShelves)
        {
            // Fixtures stored as not movable are skipped and not recreated.
            if (!shelf.isMovable)
            {
                continue;
            }
            ShelfObject newFixture = GuiGlobals.Instance.CreateNewFixtureFromSave(shelf.shelfId, shelf.shelfLevel, new PointInt(shelf.shelfGridLocX, shelf.shelfGridLocY), shelf.durability, shelf.isMovable, shelf.isInStorage);
            // The level is set again after creation, as well as being passed to the factory.
            newFixture.SetLevel(shelf.shelfLevel);

            foreach (ShelfItemStruct item in shelf.shelfItems)
            {
                // AddFromLoad places each saved item at its grid spot with its cost and shine.
                newFixture.AddFromLoad(item.itemId, new PointInt(item.shelfItemLocX, item.shelfItemLocY), item.percentCost, item.percentShine);
            }
        }
        if (newShop.listCrops != null)
        {
            List<CropStruct> listCrops = newShop.listCrops;
            foreach (CropStruct crop in listCrops)
            {
                GuiGlobals.Instance.AddCrop(crop);
            }
        }
    }

    /// <summary>
    /// Simulates a managed shop's time away: items may sell, shelves earn a random sum, and sold
    /// items are replaced or removed. Returns shelf income plus item sales and appends the sold
    /// item names. A world without an entry or a manager returns 0.
    /// </summary>
    public int GetProfitFromWorld(string worldId, ref List<string> soldItemNames)
    {
        List<ShelfItemStruct> soldShelfItems = new List<ShelfItemStruct>();

        int nItemSales = 0;
        int nShelvesCost = 0;
        int affinityPoints = 0;
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            if (shop.worldId == worldId)
            {
                if (shop.manager == null)
                { //no manager, no money
                    break;
                }
                // Affinity points with the manager, rounded; they scale every chance and price
                // below.
                affinityPoints = Mathf.RoundToInt(this.GetAffinityPoints(shop.manager));
                foreach (ShelfStruct shelf in shop.listShelves)
                {
                    FixtureData fixture = DataGlobals.Instance.GetFixtureById(shelf.shelfId);
                    // Each shelf adds its cost times its level, kept within 100..999.
                    nShelvesCost += Mathf.Clamp(fixture.GetCost()*shelf.shelfLevel,100,999);
                    foreach (ShelfItemStruct item in shelf.shelfItems)
                    {
                        //50% base chance + more chances based on affinity level
                        if (UnityEngine.Random.Range(0, 100) < 50 + (4 * affinityPoints) && item != null)
                        {
                            // Each item sells with a chance of 50 plus 4 per affinity point out of
                            // 100. An item with no id stops the scan of that shelf.
                            if (item.itemId == null)
                            {
                                HelperGlobals.Instance.SendMessage("Item was not null but ID was for " + item, Constants.DebugType.Message);
                                break;
                            }

                            EquipmentData data = DataGlobals.Instance.GetEquipmentById(item.itemId);
                            // The sale price is the larger of cost and cost times half the
                            // affinity, rounded. Example: cost 40 with 6 points gives 120.
                            nItemSales += Mathf.Max(data.GetCost(), Mathf.RoundToInt((data.GetCost() * (affinityPoints / 2f))));
                            soldShelfItems.Add(item);

                            soldItemNames.Add(data.name);
                        }
                    }
                }


                // Second pass over the sold items. With 5 or more points there is a 66 in 100
                // chance to swap the item for a random droppable in place; otherwise it is removed
                // from its shelf. The pass loops over soldShelfItems, so removing from a shelf's
                // own list does not disturb it.
                foreach (ShelfStruct shelf in shop.listShelves)
                {
                    foreach (ShelfItemStruct item in soldShelfItems)
                    {
                        if (shelf.shelfItems.Contains(item))
                        {
                            if (affinityPoints >= 5f && UnityEngine.Random.Range(0, 100) <= 65)
                            {


                                // Items are class objects, so this edit changes the saved shelf
                                // entry directly.
                                item.itemId = this.GetRandomDroppable();
                            }
                            else
                            {
                                shelf.shelfItems.Remove(item);
                            }
                        }
                    }
                }

                break;
            }
        }
        // Shelf income is a random float between a tenth of the summed costs and the sum times a
        // third of the affinity, kept within 0..9999. Example: 600 summed with 6 points draws
        // 60..1200.
        nShelvesCost = Mathf.RoundToInt(Mathf.Clamp(UnityEngine.Random.Range(nShelvesCost/10f, nShelvesCost*(affinityPoints/3f)), 0, 9999));

        return nShelvesCost + nItemSales;
    }

    public void ClearHeroesOnScreen()
    {
        this._heroesOnScreen.Clear();
    }

    /// <summary>
    /// The saved entry for the current world, or null when there is none.
    /// </summary>
    public WorldDataObject GetCurrentWorldShopData()
    {
        foreach (WorldDataObject shop in this._listWorldShelves)
        {
            if (shop.worldId == this._currentWorld)
            {
                return shop;
            }
        }

        return null;
    }



    /// <summary>
    /// Stores count units of the item's id and removes the display object.
    /// </summary>
    public void ReturnDisplayItemToStorage(ShelfItemObject item, int count = 1)
    {
        this.AddItemToStorage(item.GetItemId(), count);
        this.SubtractItemFromDisplay(item, count);
    }

    /// <summary>
    /// Stacks are capped at 99. A full stack rejects the add. An add that would overflow fills to
    /// 99, drops the rest and still returns true (95 + 10 → 99). The first successful add ever also
    /// resets the tips and grants the default bag; the first seed unlocks the farm.
    /// </summary>
    public bool AddItemToStorage(string id, int count = 1)
    {
        if (!this._storedItems.ContainsKey(id))
        {
            this._storedItems.Add(id, 0);
        }
        // A full stack is rejected before anything changes, although the id's key may already have
        // been created at 0 above.
        if (this._storedItems[id] >= 99)
        {
            return false;
        }
        if (this._storedItems[id] + count > 99)
        {
            this._storedItems[id] = 99;
        }
        else
        {
            this._storedItems[id] += count;
        }
        if (this.Unlock(Constants.UnlockId.Obtained_First_Item))
        {
            Instance.ResetAllWarnings();
            Instance.AddBag("DefaultBag");
            HelperGlobals.Instance.SendMessage(Constants.UnlockId.Obtained_First_Item.ToString(), Constants.DebugType.Message);
        }

        // Until the first-seed tutorial is recorded, every add looks up equipment data to see
        // whether the item is a seed; after that the lookup is skipped.
        if (!this.HasSeenTutorial("obtained_first_seed"))
        {
            EquipmentData eData = DataGlobals.Instance.GetEquipmentById(id);
            if (eData.secondary_category == "seed")
            {
                this.CompleteTutorial("obtained_first_seed");
                GuiGlobals.Instance.EnableShop(Constants.DungeonEffect.Farm);
            }
        }
        return true;
    }

    /// <summary>
    /// Counts the whole harvest, then stores it. The stored amount is subject to the 99 cap, and
    /// the return value is the storage result.
    /// </summary>
    public bool AddHarvestToStorage(string id, int count)
    {
        if (!_harvestItems.ContainsKey(id))
        {
            _harvestItems.Add(id, 0);
        }
        _harvestItems[id] += count;
        return AddItemToStorage(id, count);
    }

    /// <summary>
    /// Returns a new list of ids, so callers can change it without touching storage.
    /// </summary>
    public List<string> GetStoredItems()
    {
        return new List<string>(this._storedItems.Keys);
    }

    /// <summary>
    /// 0 for unknown ids.
    /// </summary>
    public int GetStoredItemAmount(string key)
    {
        if (!this._storedItems.ContainsKey(key))
        {
            return 0;
        }
        return this._storedItems[key];
    }

    public bool RemoveItemFromStorage(string key, int amt)
    {
        return this._RemoveItemFromStorage(key, amt);
    }

    /// <summary>
    /// Fails without any change when the id is missing or there are too few units; the key is
    /// removed once the count reaches 0.
    /// </summary>
    protected bool _RemoveItemFromStorage(string key, int amt = 1)
    {
        if (!this._storedItems.ContainsKey(key))
        {
            return false;
        }

        if (this._storedItems[key] < amt)
        {
            return false;
        }

        this._storedItems[key] -= amt;

        if (this._storedItems[key] <= 0)
        {
            this._storedItems.Remove(key);
        }
        return true;
    }

    public int GetStoredItemQuantity(string key)
    {
        if (!this._storedItems.ContainsKey(key))
        {
            return 0;
        }
        return this._storedItems[key];
    }







    /// <summary>
    /// Returns a new list of bin ids.
    /// </summary>
    public List<string> GetBinItems()
    {
        return new List<string>(this._binItems.Keys);
    }



    /// <summary>
    /// Returns the live dictionary, not a copy.
    /// </summary>
    public Dictionary<string, int> GetGlobalSkillEffects()
    {
        return this._dictGlobalSkills;
    }

    /// <summary>
    /// Adds one stack and autosaves slot 0.
    /// </summary>
    public void AddGlobalSkill(string skillId)
    {
        if (!this._dictGlobalSkills.ContainsKey(skillId))
        {
            this._dictGlobalSkills.Add(skillId, 0);
        }
        this._dictGlobalSkills[skillId]++;
        _AutoSaveData();
    }

    /// <summary>
    /// Removes one stack, deleting the key at the last one, then autosaves slot 0. A missing id
    /// logs an error and returns false.
    /// </summary>
    public bool RemoveGlobalSkill(string skillId, int count = 1)
    {
        if (!this._dictGlobalSkills.ContainsKey(skillId))
        {
            HelperGlobals.Instance.SendMessage(String.Format("Trying to remove nonexistent global skill {0}", skillId), Constants.DebugType.Error);
            return false;
        }
        if (this._dictGlobalSkills[skillId] == 1)
        {
            this._dictGlobalSkills.Remove(skillId);
        }
        else
        {
            this._dictGlobalSkills[skillId]--;
        }
        _AutoSaveData();
        return true;
    }







    public int GetDisplayItemQuantity()
    {
        return this._displayItems.Count;
    }

    /// <summary>
    /// Number of distinct ids in the bin, not the number of units.
    /// </summary>
    public int GetBulkBinItemsTotalCount()
    {
        return this._binItems.Count;
    }

    public int GetBulkBinItemQuantity(string id)
    {
        if (!this._binItems.ContainsKey(id))
        {
            return 0;
        }
        return this._binItems[id];
    }

    public Dictionary<string, int> GetBulkBinItems()
    {
        return this._binItems;
    }
    
    /// <summary>
    /// Determines if the passed character likes anything in the display
    /// </summary>
    /// <param name="heroId">The character Id</param>
    /// <returns></returns>
    public bool HasLikedItem(string heroId)
    {
        // True when any displayed item's secondary category is among the character's liked
        // categories.
        CharacterData prefData = DataGlobals.Instance.GetCharacterDataById(heroId);

        List<string> preferCategories = new List<string>(prefData.GetLikedItems());
        EquipmentData sData;

        foreach (ShelfItemObject shelfItem in this._displayItems)
        {
            sData = DataGlobals.Instance.GetEquipmentById(shelfItem.GetItemIdClone());

            if (preferCategories.Contains(sData.secondary_category))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Use this one instead when GrabPreferedItem won't be null, otherwise this function makes sure it's not null, but may return null if customer shouldn't find it
    /// </summary>
    /// <param name="heroId"></param>
    /// <returns></returns>
    public ShelfItemObject GetPreferredDisplayItem(string heroId)
    {
        // Draws displayed items at random from a copy, discarding each one the character does not
        // like, until a liked item turns up or the copy is empty; the copy leaves _displayItems
        // intact. With no liked item, GetRandomItemBuyPercent is the chance of taking any random
        // item instead, and otherwise the result is null.
        CharacterData prefData = DataGlobals.Instance.GetCharacterDataById(heroId);
        ShelfItemObject grabPreferedItem = null;
        List<string> preferCategories = new List<string>(prefData.GetLikedItems());
        List<ShelfItemObject> copiedList = HelperGlobals.Instance.CopyList<ShelfItemObject>(this._displayItems);

        EquipmentData sData;
        while (grabPreferedItem == null && copiedList.Count > 0)
        {
            grabPreferedItem = copiedList[UnityEngine.Random.Range(0, copiedList.Count)];
            sData = DataGlobals.Instance.GetEquipmentById(grabPreferedItem.GetItemIdClone());
            if (!preferCategories.Contains(sData.secondary_category))
            {
                copiedList.Remove(grabPreferedItem);
                grabPreferedItem = null;
            }
        }

        //check if there is a certain chance they'll pick a random item that may not be preferred
        if (grabPreferedItem == null && UnityEngine.Random.Range(0, 100) < this.GetRandomItemBuyPercent())
        {
            grabPreferedItem = this.GetRandomDisplayItem();
        }

        return grabPreferedItem;
    }

    /// <summary>
    /// Null when nothing is on display.
    /// </summary>
    public ShelfItemObject GetRandomDisplayItem()
    {
        if (this._displayItems.Count <= 0)
        {
            return null;
        }

        return this._displayItems[UnityEngine.Random.Range(0, this._displayItems.Count)];
    }

    /// <summary>
    /// When the referenced object has left the display, item is replaced with another displayed
    /// object of the same id if there is one; returns false when there is none.
    /// </summary>
    public bool DoesDisplayItemStillExist(ref ShelfItemObject item, string itemId)
    {
        if (!this._displayItems.Contains(item))
        {
            item = this._FindAlternateItem(itemId);
            if (item == null)
            {
                return false;
            }
        }

        return true;
    }

    public bool AddBinItems(string id, int n)
    {
        // Rejects null ids, non-positive counts and counts beyond what is stored before changing
        // anything.
        if (id == null || n <= 0 || !this._storedItems.ContainsKey(id) || this._storedItems[id] < n)
        {
            return false;
        }

        if (!this._binItems.ContainsKey(id))
        {
            this._binItems.Add(id, 0);
        }

        // Units leave storage before they are added to the bin.
        if (this.RemoveItemFromStorage(id, n))
        {
            this._binItems[id] += n;
        }
        GuiGlobals.Instance.ShowBulkBin();
        return true;
    }

    /// <summary>
    /// Returns every bin stack to storage, then empties the bin. Storage caps stacks at 99, so
    /// units past the cap are dropped: 90 stored plus 20 from the bin leaves 99.
    /// </summary>
    public bool ReturnAllBinItems()
    {
        foreach (KeyValuePair<string, int> kv in this._binItems)
        {
            this.AddItemToStorage(kv.Key, kv.Value);
        }
        this._binItems.Clear();

        GuiGlobals.Instance.ShowBulkBin();
        return true;
    }

    /// <summary>
    /// Uniform over ids, not weighted by how many of each are in the bin.
    /// </summary>
    public string GetRandomBinItem()
    {
        if (this._binItems.Count <= 0)
        {
            return null;
        }

        List<string> itemList = new List<string>(this._binItems.Keys);

        return itemList[UnityEngine.Random.Range(0, this._binItems.Count)];
    }

    public bool DoesBinItemStillExist(string idName)
    {
        if (idName == null || !this._binItems.ContainsKey(idName))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Takes at most what is there and drops the key at 0; returns false only when the id is
    /// missing.
    /// </summary>
    public bool RemoveBinItems(string id, int n = 1)
    {
        if (!this._binItems.ContainsKey(id))
        {
            return false;
        }

        if (this._binItems[id] < n)
        {
            n = this._binItems[id];
        }

        this._binItems[id] -= n;

        if (this._binItems[id] <= 0)
        {
            this._binItems.Remove(id);
        }

        GuiGlobals.Instance.ShowBulkBin();

        return true;
    }

    /// <summary>
    /// First displayed object with the given id, or null.
    /// </summary>
    private ShelfItemObject _FindAlternateItem(string id)
    {
        foreach (ShelfItemObject obj in this._displayItems)
        {
            if (obj.GetItemId() == id)
            {
                return obj;
            }
        }

        return null;
    }

    public bool DoesAlternateItemExist(ref ShelfItemObject item, string itemId)
    {
        foreach (ShelfItemObject obj in this._displayItems)
        {
            if (obj.GetItemId() == itemId)
            {
                item = obj;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Toggles the colliders on every displayed item; the return value is always false.
    /// </summary>
    public bool EnableItems(bool b)
    {
        foreach (ShelfItemObject info in this._displayItems)
        {
            info.EnableCollider(b);
        }
        return false;
    }

    /// <summary>
    /// Adds an item to the class's gift list, creating the group the first time. A repeat logs a
    /// warning. In both cases the item is also filed into the drop category map.
    /// </summary>
    public void AddGiftableItem(Constants.HeroClass heroClass, string itemId)
    {
        string heroClassKey = Constants.GetHeroClassString(heroClass);
        GiftDataObject listData = new GiftDataObject();
        listData.heroClass = heroClassKey;
        listData.giftableItems = new List<string>();
        bool hasData = false;
        foreach (GiftDataObject data in this._giftableItems)
        {
            if (data.heroClass == heroClassKey)
            {
                listData = data;
                hasData = true;
                break;
            }
        }
        if (!listData.giftableItems.Contains(itemId))
        {
            listData.giftableItems.Add(itemId);
        }
        else
        {
            HelperGlobals.Instance.SendMessage(String.Format("Already gifting {0}", itemId), Constants.DebugType.Warning);
        }
        if (!hasData)
        {
            this._giftableItems.Add(listData);
        }
        this._CategorizeDroppable(itemId);
    }

    public bool AreGiftsUnlocked()
    {
        if (this._giftableItems.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks a random class group, then a random item from it. Falls back to herb00 when there are
    /// no groups or the chosen group is empty.
    /// </summary>
    public string GetRandomGiftForClickable()
    {
        if (this._giftableItems.Count > 0)
        {
            GiftDataObject giftGroup = this._giftableItems[UnityEngine.Random.Range(0, this._giftableItems.Count)];
            List<string> gifts = giftGroup.giftableItems;
            if (gifts.Count > 0)
            {
                return gifts[UnityEngine.Random.Range(0, gifts.Count)];
            }
        }
        return "herb00";
    }

    /// <summary>
    /// Display names of the class's gifts, in stored order.
    /// </summary>
    public List<string> GetGifts(Constants.HeroClass heroClass)
    {
        List<string> retList = new List<string>();
        string heroClassKey = Constants.GetHeroClassString(heroClass);
        EquipmentData data;
        foreach (GiftDataObject listData in this._giftableItems)
        {
            if (listData.heroClass == heroClassKey)
            {
                foreach (string itemId in listData.giftableItems)
                {
                    data = DataGlobals.Instance.GetEquipmentById(itemId);
                    retList.Add(data.name);
                }
                break;
            }
        }
        return retList;
    }

    /// <summary>
    /// Null or empty ids count as not seen.
    /// </summary>
    public bool HasSeenEquipment(string equipId)
    {
        if (equipId == null || equipId == string.Empty)
        {
            return false;
        }
        return this._droppableItems.Contains(equipId);
    }

    /// <summary>
    /// Adds a new drop once and files it by category.
    /// </summary>
    public bool AddDroppableItem(string equipId)
    {
        if (this._droppableItems.Contains(equipId))
        {
            return false;
        }
        this._droppableItems.Add(equipId);
        this._CategorizeDroppable(equipId);
        return true;
    }

    /// <summary>
    /// Files the item under both its category and its secondary category, creating either list on
    /// first use.
    /// </summary>
    private void _CategorizeDroppable(string equipId)
    {
        EquipmentData data = DataGlobals.Instance.GetEquipmentById(equipId);
        if (!this._categorizedDroppables.ContainsKey(data.secondary_category))
        {
            this._categorizedDroppables.Add(data.secondary_category, new List<string>());
        }
        if (!this._categorizedDroppables.ContainsKey(data.category))
        {
            this._categorizedDroppables.Add(data.category, new List<string>());
        }
        this._categorizedDroppables[data.category].Add(equipId);
        this._categorizedDroppables[data.secondary_category].Add(equipId);
    }

    /// <summary>
    /// Rebuilds the map from the droppable list after a load.
    /// </summary>
    private void _CategorizeDroppables()
    {
        foreach (string equipId in this._droppableItems)
        {
            this._CategorizeDroppable(equipId);
        }
    }

    /// <summary>
    /// herb00 when no drops are known; otherwise a uniform pick.
    /// </summary>
    public string GetRandomDroppable()
    {
        if (this._droppableItems.Count <= 0)
        {
            return "herb00";
        }

        return this._droppableItems[UnityEngine.Random.Range(0, this._droppableItems.Count)];
    }

    /// <summary>
    /// Returns null and logs an error when the category has never had an item.
    /// </summary>
    public string GetRandomDroppableByCategory(string secCat)
    {
        if (!this._categorizedDroppables.ContainsKey(secCat))
        {
            HelperGlobals.Instance.SendMessage("There is no category " + secCat, Constants.DebugType.Error);
            return null;
        }
        List<string> categoryItems = this._categorizedDroppables[secCat];
        return categoryItems[UnityEngine.Random.Range(0, categoryItems.Count)];
    }

    public Dictionary<string, int> GetDroppablesByCategory(string cat, int nNum)
    {
        // Runs exactly nNum passes. Each pass adds one item from the category, or a random gift
        // when the category is unknown. It then gives a 10 in 100 chance of an extra armor piece,
        // or, failing that, a separate 10 in 100 chance of a weapon. Example: nNum 3 returns 3
        // main picks plus up to 3 extras, counted per id.
        int itemCount = 0;
        int escapeCount = 0;
        string dropId;
        Dictionary<string, int> retDict = new Dictionary<string, int>();
        while (itemCount < nNum)
        {
            dropId = this.GetRandomDroppableByCategory(cat);
            if (dropId == null)
            {
                dropId = this.GetRandomGiftForClickable();
            }
            if (!retDict.ContainsKey(dropId))
            {
                retDict.Add(dropId, 0);
            }
            retDict[dropId]++;


            if (UnityEngine.Random.Range(0, 100) < 10)
            {
                dropId = this.GetRandomDroppableByCategory("armor");
                if (dropId != null)
                {
                    if (!retDict.ContainsKey(dropId))
                    {
                        retDict.Add(dropId, 0);
                    }
                    retDict[dropId]++;
                }
            }
            else if (UnityEngine.Random.Range(0, 100) < 10)
            {
                dropId = this.GetRandomDroppableByCategory("weapon");
                if (dropId != null)
                {
                    if (!retDict.ContainsKey(dropId))
                    {
                        retDict.Add(dropId, 0);
                    }
                    retDict[dropId]++;
                }
            }
            escapeCount++;
            itemCount++;
            // escapeCount rises with itemCount, so the warning appears only when nNum is over 99,
            // once for each pass beyond that.
            if (escapeCount > 99)
            {
                HelperGlobals.Instance.SendMessage(String.Format("You are trying to get droppables by category [{0}] amd have failed too many times", cat), Constants.DebugType.Warning);
            }
        }

        return retDict;
    }

    /// <summary>
    /// Autosaves to slot 0 for callers outside this class.
    /// </summary>
    public void AutoSaveExternal()
    {
        this._AutoSaveData();
    }

    public void CompleteMission(string id)
    {

        if (!this._missionsCompleted.ContainsKey(id))
        {
            this._missionsCompleted.Add(id, 0);
        }

        this._missionsCompleted[id]++;
    }

    /// <summary>
    /// Raises a companion's level, capped at 20; unknown heroes start from 0.
    /// </summary>
    public void LevelUpCompanion(string heroId, int upBy = 1)
    {

        if (!this._companionLevels.ContainsKey(heroId))
        {
            this._companionLevels.Add(heroId, 0);
        }

        if (this._companionLevels[heroId] + upBy >= 20)
        {
            this._companionLevels[heroId] = 20;
        }
        else
        {
            this._companionLevels[heroId] += upBy;
        }
    }

    public int GetCompanionLevel(string heroId)
    {

        if (!this._companionLevels.ContainsKey(heroId))
        {
            return 0;
        }

        return this._companionLevels[heroId];
    }

    /// <summary>
    /// Random gift for the class, or null when it has none.
    /// </summary>
    public string GetGiftableItem(Constants.HeroClass heroClass)
    {
        GiftDataObject giftableData = new GiftDataObject();
        string heroClassKey = Constants.GetHeroClassString(heroClass);
        bool hasData = false;
        foreach (GiftDataObject listData in this._giftableItems)
        {
            if (listData.heroClass == heroClassKey)
            {
                giftableData = listData;
                hasData = true;
                break;
            }
        }
        if (hasData && giftableData.giftableItems.Count > 0)
        {
            List<string> gifts = giftableData.giftableItems;
            return gifts[UnityEngine.Random.Range(0, gifts.Count)];
        }
        return null;
    }

    public int AddItemSold(string id, Constants.HeroClass heroClass, int amt = 1, int aff_amt = 1)
    {
        //grab the secondary category, we dont need to set a flat number for each category 
        //from this point, each item sold will count for its secondary category
        EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
        if (id == null)
        {
            HelperGlobals.Instance.SendMessage(String.Format("Equipment id {0} does not exist", id), Constants.DebugType.Message);
        }
        // The sale is counted under the equipment's category, then any exact sell_category_count
        // unlock is checked.
        if (!this._soldSellables.ContainsKey(data.category))
        {
            this._soldSellables.Add(data.category, 0);
        }
        this._soldSellables[data.category] += amt;
        this._CheckTotalSoldByCategoryUnlocks(data.category, this._soldSellables[data.category]);

        if (!this._soldItems.ContainsKey(id))
        {
            this._soldItems.Add(id, 0);
        }
        this._soldItems[id] += amt;
        this._AddTotalNumberSold(amt);



        //affinity
        string classKey = Constants.GetHeroClassString(heroClass);
        // Affinity for the buyer's class grows by aff_amt, which also counts toward customers sold
        // to.
        if (!this._affinities.ContainsKey(classKey))
        {
            this._affinities.Add(classKey, 0);
        }
        this._affinities[classKey] += aff_amt;

        this._AddTotalCustomersSoldTo(aff_amt);
        int n = this._affinities[classKey];
        // GetAffinityData is queried with the new count; a non-null result asks the GUI for a new
        // character of that gender.
        AffinityData aData = DataGlobals.Instance.GetAffinityData(heroClass, n);
        

        if (aData != null) // newly unlocked
        {
            GuiGlobals.Instance.GenerateAffinityCharacter(heroClass, aData.Gender);
        }
        
        // The overall sold-total unlocks run last, after every counter has been updated.
        this._CheckTotalSoldUnlocks();
        return this._soldItems[id];
    }

    /// <summary>
    /// Lowers points by n, 0.25 by default, and not below 0. An unknown class returns 0 without
    /// creating an entry.
    /// </summary>
    public float SubtractAffinityPoints(string heroClass, float n = 0.25f)
    {
        if (!this._affinityPoints.ContainsKey(heroClass))
        {
            return 0;
        }
        this._affinityPoints[heroClass] = Mathf.Max(0f, this._affinityPoints[heroClass] - n);
        return this._affinityPoints[heroClass];
    }

    /// <summary>
    /// Adds points capped at 10, gives popularity points worth twice n, and resets the days-since
    /// counter on a positive gain. At 5 or more points with an unlocked manager under that id, the
    /// advanced manager unlock is tried once.
    /// </summary>
    public void AddAffinityPoints(string heroClass, int n = 1)
    {

        if (!this._affinityPoints.ContainsKey(heroClass))
        {
            this._affinityPoints.Add(heroClass, 0);
        }

        // Example: 9.5 plus 1 stores 10.
        if (this._affinityPoints[heroClass] + n > 10f)
        {
            this._affinityPoints[heroClass] = 10f;
        }
        else
        {
            this._affinityPoints[heroClass] += n;
        }



        if(this._affinityPoints[heroClass] >= 5 && this.IsManagerUnlocked(heroClass))  // they get unlocked 1 by 1 if love is high enough!
        {
            if(!this.IsQuestUnlocked(Constants.UnlockId.Advanced_Manager_Unlock) && this.Unlock(Constants.UnlockId.Advanced_Manager_Unlock))
            {
                GuiGlobals.Instance.ShowMessageOverlay("Your affinity points with one of your managers has reached level 5!\nHigh-affinity managers occasionally [B7FFC1]replace[-] your wares with new ones", true);
            }
        }

        this.AddPopularityPoints(n*2);

        if(n > 0)
        {
            this._daysSinceLastPointGain = 0;
        }
    }

    public int GetDaysSinceLastPoint()
    {
        return this._daysSinceLastPointGain;
    }

    public float GetAffinityPoints(string heroClass)
    {
        // No companion (a null id) has no points, as a class with no record.
        if (heroClass == null || !this._affinityPoints.ContainsKey(heroClass))
        {
            return 0;
        }

        return this._affinityPoints[heroClass];
    }

    public void ResetCompanionId(string id=null)
    {
        this._companionId = id;
    }

    public string GetCutsceneCompanionId()
    {
        return this._companionId;
    }

    /// <summary>
    /// Counts fixtures bought per category and checks for an exact buy_ unlock; returns the new
    /// count.
    /// </summary>
    public int AddFixtureBought(string id, string category, int amt = 1)
    {
        if (!this._soldFixtures.ContainsKey(category))
        {
            this._soldFixtures.Add(category, 0);
        }
        this._soldFixtures[category] += amt;
        this._CheckTotalBoughtByCategoryUnlocks(category, this._soldFixtures[category]);

        return this._soldFixtures[category];
    }

    public int GetFixturesBought(string category)
    {
        if (!this._soldFixtures.ContainsKey(category))
        {
            return 0;
        }
        return this._soldFixtures[category];
    }

    public int GetAmountCategorySold(Constants.SellablesCategory cat)
    {
        string category = Constants.GetSellableTypestring(cat);
        if (!this._soldSellables.ContainsKey(category))
        {
            return 0;
        }

        return this._soldSellables[category];
    }

    public void AddSessionItem(string id, int price)
    {
        this._sessionResults.Add(new SessionItemStruct(id, price));
    }

    public void ResetSession()
    {
        if(this._sessionResults == null)
        {
            HelperGlobals.Instance.SendMessage("Session results are null???", Constants.DebugType.Error);
            return;
        }
        this._sessionResults.Clear();
    }

    public List<SessionItemStruct> GetSessionResults()
    {
        return this._sessionResults;
    }
    //cheat code

    public void CheatAffinities()
    {
        // Sets two affinity counts directly, without any unlock or event checks.
        this._affinities[Constants.GetHeroClassString(Constants.HeroClass.Blacksmith)] = 4;
        this._affinities[Constants.GetHeroClassString(Constants.HeroClass.Merchant)] = 9;
    }

    /// <summary>
    /// Widened to ulong before adding.
    /// </summary>
    private ulong _AddTotalNumberSold(int n = 1)
    {
        return this._totalItemsSold += (ulong)n;
    }

    private int _AddTotalCustomersSoldTo(int n = 1)
    {
        return this._totalCustomersSoldTo += n;
    }


    /// <summary>
    /// Ground counts as a tumbleweed and anything else as a bird. At 1000 or more birds the Steam
    /// achievement is requested on every call.
    /// </summary>
    public void AddTotalClickablesClicked(Constants.ClickableType type = Constants.ClickableType.Flying, int n = 1)
    {
        switch (type)
        {
            case Constants.ClickableType.Ground:
                _tumbleweedsClicked += n;
                break;
            case Constants.ClickableType.Flying:
            default:
                _birdsClicked += n;
                break;
        }

        if(_birdsClicked >= 1000)
        {
            HelperGlobals.Instance.SetSteamAchievement("BIRD_CLICKER");
        }
    }

    public ulong GetTotalNumberSold()
    {
        return this._totalItemsSold;
    }

    /// <summary>
    /// Tries the one unlock tied to each class, as written; other classes return false.
    /// </summary>
    public bool CheckCharacterUnlocks(Constants.HeroClass classType)
    {
        switch (classType)
        {
            case Constants.HeroClass.Blacksmith:
                return this.Unlock(Constants.UnlockId.Unlock_Blacksmith);
            case Constants.HeroClass.Merchant:
                return this.Unlock(Constants.UnlockId.Unlock_Merchant);
            case Constants.HeroClass.Noble:
                return this.Unlock(Constants.UnlockId.Unlock_Noble_F);
            case Constants.HeroClass.Critic:
                return this.Unlock(Constants.UnlockId.Unlock_Noble_M);
            case Constants.HeroClass.Crier:
                return this.Unlock(Constants.UnlockId.Unlock_Crier);
            case Constants.HeroClass.Pollster:
                return this.Unlock(Constants.UnlockId.Unlock_Pollster);
            case Constants.HeroClass.King:
                return this.Unlock(Constants.UnlockId.Unlock_King);
            case Constants.HeroClass.Queen:
                return this.Unlock(Constants.UnlockId.Unlock_Queen);
        }

        return false;
    }

    public bool CheckActionUnlocks(Constants.HeroClass classType)
    {
        // Tries a class's unlocks in order and stops at the first one newly granted. One call
        // therefore grants at most one of them, plus Ending_Event alongside Badge_Explanation.
        switch (classType)
        {
            case Constants.HeroClass.Blacksmith:
                if(this.Unlock(Constants.UnlockId.Training_Grounds))
                    return true;
                if(this.Unlock(Constants.UnlockId.Blacksmith_Crafting))
                    return true;
                if (this.Unlock(Constants.UnlockId.Decorate_Shops))
                    return true;
                break;
            case Constants.HeroClass.Merchant:
                if(this.Unlock(Constants.UnlockId.Merchant_Selling))
                    return true;
                if(this.Unlock(Constants.UnlockId.Badge_Explanation))
                {
                    this.Unlock(Constants.UnlockId.Ending_Event);
                    return true;
                }
                if(this.Unlock(Constants.UnlockId.Unlock_Bulk_Bin))
                    return true;
                if (this.Unlock(Constants.UnlockId.Pet_Adoptions))
                    return true;
                if(this.Unlock(Constants.UnlockId.Manage_Shops))
                    return true;
                break;
            case Constants.HeroClass.Critic:
                break;
            case Constants.HeroClass.Noble:
                if (this.Unlock(Constants.UnlockId.Try_Decoration_Contest))
                    return true;
                break;
        }

        return false;
    }

    /// <summary>
    /// Grants unlocks for lifetime sales. Every threshold met calls Unlock, which does nothing for
    /// held ids or missing prerequisites, so repeated calls grant nothing new. The ladder from 62
    /// down is an else-if chain, so only its highest met step runs. Totals from 1 to 21 look up an
    /// unlock keyed sell_total_N for that exact N.
    /// </summary>
    private bool _CheckTotalSoldUnlocks()
    {
        bool hasUnlock = false;
        Constants.UnlockId unlockCheck = Constants.UnlockId.NotFound;
        int nowTotal = (int)this.GetTotalNumberSold();
        string achievementKey = null;


        // The decor sets need Unlock_Noble_F to be held first.
        if (this.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_F))//because during tutorial they get to sell enough
        {
            if (nowTotal >= 612)
                hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Decor_Set_10);
            if (nowTotal >= 522)
                hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Decor_Set_9);
            if (nowTotal >= 412)
                hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Decor_Set_8);
            if (nowTotal >= 312)
                hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Decor_Set_7);
            if (nowTotal >= 312)
                hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Decor_Set_6);
        }

        if (nowTotal > 572 && this.IsQuestUnlocked(Constants.UnlockId.Unlock_Mixed_Forest_Dungeon))
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Horn_Recipes_3);
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Wool_Recipes_3);
        }

        if (nowTotal > 572)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Cotton_Recipes_2);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Feather_Recipes_3);
        }

        if (nowTotal >= 542)
        {
            this.Unlock(Constants.UnlockId.Unlock_Branch_Recipes_2);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Stone_Recipes_2);
        }

        if (nowTotal >= 512)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_String_Recipes_2);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Shell_Recipes_2);
        }

        if (nowTotal >= 482)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Powder_Recipes_2);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Bone_Recipes_2);
        }

        if (nowTotal >= 452)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Fish_Bag);
        }

        if (nowTotal >= 422)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Decor_Set_5);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Cotton_Recipes);
        }

        if (nowTotal >= 392)
        {
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_String_Recipes);
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Shell_Recipes);
        }

        if (nowTotal >= 362)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Powder_Recipes);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Bone_Recipes);
        }

        if (nowTotal >= 332)
        {
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Petal_Recipes);
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Scale_Recipes);
        }

        if (nowTotal >= 302)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Decor_Set_4);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Feather_Recipes_2);
        }

        if (nowTotal >= 272)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Recipe_Set_3);
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Horn_Recipes_2);
        }

        if (nowTotal >= 242)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Branch_Recipes);
        }

        if (nowTotal >= 212)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Recipe_Set_2);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Wool_Recipes_2);
        }

        if (nowTotal >= 182)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Shape_Bag_2);
        }

        if (nowTotal >= 152)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Recipe_Set_1);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Night_Bag);
        }

        if (nowTotal >= 122)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Fang_Recipes);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Silk_Recipes);
        }

        if (nowTotal >= 102)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Stone_Recipes);
            hasUnlock |= this.Unlock(Constants.UnlockId.Unlock_Paper_Recipes);
        }

        if (nowTotal >= 82)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Shape_Bag);
        }

        // From here only one branch runs: 62 or more tries only the feather recipes, 42..61 only
        // the horn recipes, and so on down.
        if (nowTotal >= 62)
        {
            this.Unlock(Constants.UnlockId.Unlock_Feather_Recipes);
        }
        else if (nowTotal >= 42)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Horn_Recipes);
        }
        else if (nowTotal >= 32)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Customer_Wave);
        }
        else if (nowTotal >= 22)
        {
            hasUnlock = this.Unlock(Constants.UnlockId.Unlock_Daily_Bag);
        }
        else if (nowTotal >= 1)
        {
            // Exact key: a total of 12 looks up sell_total_12, and totals with no mapping do
            // nothing.
            achievementKey = string.Format("sell_total_{0}", nowTotal);
            unlockCheck = DataGlobals.Instance.GetQuestIdFromMap(achievementKey);
            if (unlockCheck != Constants.UnlockId.NotFound && unlockCheck != Constants.UnlockId.BasicBeginning)// if the quest id isn't found, they might be just below the threshold
            {
                hasUnlock = this.Unlock(unlockCheck);
                GuiGlobals.Instance.RefreshBottomPanel();
            }
        }

        //in case the first check fails, check to see if they missed any dialog while passing the threshhold
        if (!hasUnlock)
        {
            // When nothing new was granted above, walks the check values not above the total and
            // stops at the first whose mapped unlock has a category and is not yet held. If no
            // value stops it, unlockCheck ends as the mapping of the last such value, and that is
            // tried.
            for (int i = 0; i < DataGlobals.Instance.GetSoldItemCheckValues().Count; i++)
            {
                int chkNum = DataGlobals.Instance.GetSoldItemCheckValues()[i];
                if(nowTotal < chkNum)
                {
                    continue;
                }
                achievementKey = string.Format("sell_total_{0}", chkNum);
                unlockCheck = DataGlobals.Instance.GetQuestIdFromMap(achievementKey);
                if (unlockCheck != Constants.UnlockId.NotFound && unlockCheck != Constants.UnlockId.BasicBeginning)// if the quest id isn't found, they might be just below the threshold
                {
                    UnlockData chkUnlockCheck = DataGlobals.Instance.GetUnlockData(unlockCheck);
                    if (chkUnlockCheck.category != null && !IsQuestUnlocked(unlockCheck))// don't count popup unlocks has unlocked data....fix for 100 customer popup only showing at 150 total issue
                    {
                        break;
                    }
                }
            }
            if (unlockCheck != Constants.UnlockId.NotFound && unlockCheck != Constants.UnlockId.BasicBeginning)// if the quest id isn't found, they might be just below the threshold
            {
                hasUnlock = this.Unlock(unlockCheck);
            }
        }


        // The Steam achievement is set from the last key built, and only when something was
        // granted.
        if (hasUnlock && unlockCheck != Constants.UnlockId.NotFound && achievementKey != null)
        {

            //reserved for other stats
            switch (unlockCheck)
            {
                default:
                    HelperGlobals.Instance.SetSteamAchievement(achievementKey);
                    break;
            }

        }

        return hasUnlock;
    }

    /// <summary>
    /// Builds the key sell_category_amount, so only the exact count matches. When the key is
    /// mapped, the unlock is tried once amt reaches any check value, and the achievement is set on
    /// the first success.
    /// </summary>
    private bool _CheckTotalSoldByCategoryUnlocks(string category, int amt)
    {
        string achievementKey = string.Format("sell_{0}_{1}", category, amt);
        Constants.UnlockId unlockCheck = DataGlobals.Instance.GetQuestIdFromMap(achievementKey);

        if (unlockCheck != Constants.UnlockId.NotFound)
        {
            foreach (int checkForOne in DataGlobals.Instance.GetSoldItemCheckValues())
            {
                if (amt >= checkForOne && this.Unlock(unlockCheck))
                {
                    HelperGlobals.Instance.SetSteamAchievement(achievementKey);
                    return true;
                }
            }
        }


        return false;
    }

    /// <summary>
    /// Same as the sold check, with buy_ keys from fixture purchases.
    /// </summary>
    private bool _CheckTotalBoughtByCategoryUnlocks(string category, int amt)
    {
        string achievementKey = string.Format("buy_{0}_{1}", category, amt);
        Constants.UnlockId unlockCheck = DataGlobals.Instance.GetQuestIdFromMap(achievementKey);

        if (unlockCheck != Constants.UnlockId.NotFound)
        {
            foreach (int checkForOne in DataGlobals.Instance.GetSoldItemCheckValues())
            {
                if (amt >= checkForOne && this.Unlock(unlockCheck))
                {
                    HelperGlobals.Instance.SetSteamAchievement(achievementKey);
                    return true;
                }
            }
        }


        return false;
    }


    /// <summary>
    /// 0 when HasAffinity finds no entry.
    /// </summary>
    public int GetAffinity(Constants.HeroClass heroClass)
    {
        string key = Constants.GetHeroClassString(heroClass);
        if (!this.HasAffinity(heroClass))
        {
            return 0;
        }
        return this._affinities[key];
    }

    public bool HasAffinity(Constants.HeroClass heroClass)
    {
        // Looks up the lower-cased class string.
        return this._affinities.ContainsKey(Constants.GetHeroClassString(heroClass).ToLower());
    }

    public Dictionary<string, int> GetAffinities()
    {
        return this._affinities;
    }

    /// <summary>
    /// Check for Unlocks
    /// </summary>
    public bool CheckForAffinityEvents(Constants.HeroClass heroClass, Constants.Gender gender)
    {
        // Asks DataGlobals for an affinity quest that matches the class, gender and current count;
        // BasicBeginning means there is none. When the unlock is newly granted, its equipment
        // rewards that are 1x1 ingredient pieces become giftable by that class. A class with no
        // count logs an error and returns false.
        bool awardUnlock = false;

        string key = Constants.GetHeroClassString(heroClass);
        if (!this._affinities.ContainsKey(key))
        {
            HelperGlobals.Instance.SendMessage("This hero has no affinity information???", Constants.DebugType.Error);
            return false;
        }
        int nAffinity = this._affinities[key];

        Constants.UnlockId id = DataGlobals.Instance.FindAffinityQuestId(heroClass, gender, nAffinity);

        if (id != Constants.UnlockId.BasicBeginning)
        {
            awardUnlock = this.Unlock(id);
            if (awardUnlock)
            {
                UnlockData uData = DataGlobals.Instance.GetUnlockData(id);

                RewardData checkReward;

                for (int i = 0; i < uData.GetRewardsList().Count; i++)
                {
                    checkReward = uData.GetReward(i);
                    if (checkReward.GetCategory() == Constants.RewardCategory.Equipment)
                    {
                        EquipmentData data = DataGlobals.Instance.GetEquipmentById(checkReward.GetId());
                        if (data.puzzle_category == Constants.PieceType.e0_1x1_ingredient)
                        {
                            this.AddGiftableItem(heroClass, checkReward.GetId());
                        }
                        //add to gifting equipment if applicable
                    }

                }

            }
        }

        return awardUnlock;
    }


    /// <summary>
    /// Destroys the displayed object and drops it from the list; returns false when it is not on
    /// display.
    /// </summary>
    public bool SubtractItemFromDisplay(ShelfItemObject item, int count = 1)
    {
        if (this._displayItems.Contains(item))
        {
            item.DestroyItem();
            this._displayItems.Remove(item);
            this._displayItems.TrimExcess();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Puts an item on display and takes amt from storage. The stored key is kept even at 0, unlike
    /// in _RemoveItemFromStorage. A UnityException while adding is swallowed, and the method
    /// returns false.
    /// </summary>
    public bool AddStoredItemToDisplay(ShelfItemObject item, int amt = 1)
    {
        if (this._storedItems.ContainsKey(item.GetItemId()) && this._storedItems[item.GetItemId()] - amt >= 0)
        {
            try
            {
                this._displayItems.Add(item);
                this._storedItems[item.GetItemId()] -= amt;
                // The first placement grants Place_Item and refreshes the bottom panel.
                if (this.Unlock(Constants.UnlockId.Place_Item))
                {
                    GuiGlobals.Instance.RefreshBottomPanel();
                }
                return true;
            }
            catch (UnityException ex)
            {
            }
        }
        return false;
    }

    /// <summary>
    /// Display add for items restored from a save, with no change to storage.
    /// </summary>
    public bool AddLoadedItemToDisplay(ShelfItemObject item)
    {
        try
        {
            this._displayItems.Add(item);
            return true;
        }
        catch (UnityException ex)
        {
        }
        return false;
    }

    /// <summary>
    /// Adds a decoration once; a repeat returns false.
    /// </summary>
    public bool AddDecoration(string id)
    {
        if (!this._ownedDecorations.Contains(id))
        {
            this._ownedDecorations.Add(id);
        }
        else
        {
            return false;
        }
        return true;
    }

    public List<string> GetOwnedDecorations()
    {
        return this._ownedDecorations;
    }

    /// <summary>
    /// Owned decorations whose data type matches the category.
    /// </summary>
    public List<DecorationData> GetOwnedDecorations(Constants.DecorationCategory category)
    {
        List<DecorationData> retList = new List<DecorationData>();
        DecorationData data;
        foreach (string id in this._ownedDecorations)
        {
            data = DataGlobals.Instance.GetDecorationData(id);
            if(data.Type == category)
            {
                retList.Add(data);
            }
        }
        return retList;
    }

    public bool DoesDecorationExist(string id)
    {
        if (this._ownedDecorations.Contains(id))
        {
            return true;
        }

        return false;
    }

    public bool IsBulkBinEmpty()
    {
        return (this._binItems.Count == 0);
    }

    /// <summary>
    /// Off until the bulk bin is unlocked; after that it follows ToggleBulkBin.
    /// </summary>
    public bool IsBulkBinOn()
    {
        if (IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin))
            return _showBulkBin;
        else
            return false;
    }

    /// <summary>
    /// Defaults to on and is not part of the resets.
    /// </summary>
    private bool _showBulkBin = true;

    /// <summary>
    /// Stores the flag, tells the GUI and returns the new state.
    /// </summary>
    public bool ToggleBulkBin(bool b = true)
    {
        this._showBulkBin = b;
        GuiGlobals.Instance.ShowBulkBin(this._showBulkBin);

        return this._showBulkBin;
    }

    /// <summary>
    /// Adds a recipe once; a repeat returns false.
    /// </summary>
    public bool AddRecipe(string id)
    {
        if (!this._ownedRecipes.Contains(id))
        {
            this._ownedRecipes.Add(id);
        }
        else
        {
            return false;
        }
        return true;
    }
    public List<string> GetOwnedRecipes()
    {
        return this._ownedRecipes;
    }

    public bool DoesRecipeExist(string id)
    {
        if (this._ownedRecipes.Contains(id))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Adds an outfit once. A second distinct outfit tries the closet unlock and refreshes the
    /// bottom panel if it is granted.
    /// </summary>
    public bool AddOutfit(string id)
    {
        if (!this._ownedOutfits.Contains(id))
        {
            this._ownedOutfits.Add(id);
        }
        else
        {
            return false;
        }
        if (this._ownedOutfits.Count > 1)
        {

            if(Unlock(Constants.UnlockId.Unlock_Closet))
            {
                GuiGlobals.Instance.RefreshBottomPanel();
            }
        }
        return true;
    }

    public List<string> GetOwnedOutfits()
    {
        return this._ownedOutfits;
    }

    public bool DoesOutfitExist(string id)
    {
        if (this._ownedOutfits.Contains(id))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds a bag once; a repeat returns false.
    /// </summary>
    public bool AddBag(string id)
    {
        if (!this._ownedBags.Contains(id))
        {
            this._ownedBags.Add(id);
        }
        else
        {
            return false;
        }
        return true;
    }

    public List<string> GetOwnedBags()
    {
        return this._ownedBags;
    }

    public bool DoesBagExist(string id)
    {
        if (this._ownedBags.Contains(id))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Null when the level has no reward list. With duplicates allowed, this is a uniform pick from
    /// a copy of the id list; otherwise GetUnownedReward decides.
    /// </summary>
    public RewardData GetRandomReward(int level, bool duplicateOk = true)
    {

        if (DataGlobals.Instance.GetRewardDataList(level) == null)
        {
            return null;
        }
        if(!duplicateOk)
        {
            //logic to return an unused reward
            return this.GetUnownedReward(level);
        }

        
        List<string> keyList = HelperGlobals.Instance.CopyList<string>(DataGlobals.Instance.GetRewardDataList(level));

        return DataGlobals.Instance.GetRewardData(keyList[UnityEngine.Random.Range(0, keyList.Count)]);
    }

    /// <summary>
    /// Draws reward ids at random without replacement. Other, Equipment and Fixture rewards are
    /// always accepted; Recipe, Outfit and Bag rewards only when not owned. If every draw is owned,
    /// the loop ends with newReward holding the last draw, which is returned. An empty list gives
    /// null.
    /// </summary>
    protected RewardData GetUnownedReward(int level)
    {

        if (DataGlobals.Instance.GetRewardDataList(level) == null)
        {
            return null;
        }
        List<string> keyList = HelperGlobals.Instance.CopyList<string>(DataGlobals.Instance.GetRewardDataList(level));
        RewardData newReward = null;
        //we kind of assume, in a sense, at least one here is unowned
        
        int rIndex = 0;
        Constants.RewardCategory rewardType = Constants.RewardCategory.Other;
        bool isFound = false;
        while (!isFound && keyList.Count > 0)
        {
            rIndex = UnityEngine.Random.Range(0, keyList.Count);
            newReward = DataGlobals.Instance.GetRewardData(keyList[rIndex]);
            rewardType = newReward.GetCategory();
            if (rewardType == Constants.RewardCategory.Other || rewardType == Constants.RewardCategory.Equipment || rewardType == Constants.RewardCategory.Fixture)
            {
                isFound = true;
            }
            else if ((rewardType == Constants.RewardCategory.Recipe && !this.DoesRecipeExist(newReward.GetId()) ||
                     rewardType == Constants.RewardCategory.Outfit && !this.DoesOutfitExist(newReward.GetId()) ||
                     rewardType == Constants.RewardCategory.Bag && !this.DoesBagExist(newReward.GetId())))
            {
                isFound = true;
            }

            // Each drawn id leaves the copy, so the loop ends after at most one pass over the
            // list.
            keyList.RemoveAt(rIndex);
        }

        return newReward;
    }

    /// <summary>
    /// Needs the base item × qty, each ingredient × qty, and the discounted craft cost × qty in
    /// gold.
    /// </summary>
    public bool HasCraftIngredients(string id, int qty)
    {
        // Null when the recipe is unknown.
        RecipeData data = DataGlobals.Instance.GetRecipeData(id);
        if(data == null)
        {
            return false;
        }
        // GetStoredItemQuantity returns 0 for unknown ids, so a missing base item or ingredient
        // fails the check.
        if (this.GetStoredItemQuantity(data.base_item) < qty)
        {
            return false;
        }
        foreach (KeyValuePair<string, int> entry in data.GetIngredientTable())
        {
            if (GetStoredItemQuantity(entry.Key) < (entry.Value * qty))
            {
                return false;
            }
        }
        // The cost is discounted per item before being multiplied by qty.
        if (!this.HasEnoughGold(this.GetUpdatedCraftCost(data.GetCost())*qty))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks everything first through HasCraftIngredients, so the removals below cannot fail
    /// part-way. Then it takes the base item, each ingredient times qty and the gold, adds qty
    /// results and counts the craft.
    /// </summary>
    public bool TryCraftItem(string id, int qty = 1)
    {
        RecipeData data = DataGlobals.Instance.GetRecipeData(id);
        if(data == null)
        {
            return false;
        }
        if (!HasCraftIngredients(id, qty))
        {
            return false;
        }
        //remove all ingredients and costs, plus the base item
        this._RemoveItemFromStorage(data.base_item, qty);
        foreach (KeyValuePair<string, int> entry in data.GetIngredientTable())
        {
            this._RemoveItemFromStorage(entry.Key, entry.Value * qty);
        }
        this.SubtractGold(this.GetUpdatedCraftCost(data.GetCost()) * qty);
        //add result item
        this.AddItemToStorage(data.GetResultEquipmentId(), qty);
        // The crafted count rises by qty even if the result stack hit the 99 cap in storage.
        if (!this._craftedItems.ContainsKey(id))
        {
            this._craftedItems.Add(id, 0);
        }
        this._craftedItems[id] += qty;
        return true;
    }

    /// <summary>
    /// Adds a manager once; a repeat returns false.
    /// </summary>
    public bool AddManager(string id)
    {
        if (!_unlockedManagers.Contains(id))
        {
            _unlockedManagers.Add(id);
            return true;
        }
        return false;
    }

    public bool IsManagerUnlocked(string id)
    {
        if (id == null)
        {
            return false;
        }

        return this._unlockedManagers.Contains(id);
    }

    public List<string> GetManagers()
    {
        return this._unlockedManagers;
    }

    /// <summary>
    /// Adds new class ids once each and registers each new one with DataGlobals.ForceAddToKeyList,
    /// with a value of 1.
    /// </summary>
    public void AddUnlockedClasses(List<string> listClasses)
    {
        foreach(string cla in listClasses)
        {
            if(!_unlockedClasses.Contains(cla))
            {
                this._unlockedClasses.Add(cla);
                DataGlobals.Instance.ForceAddToKeyList(cla, 1);
            }
        }
    }

    public void AddClassDuplicate(string newClass)
    {

        // Adds without a duplicate check.
        this._unlockedClasses.Add(newClass);
    }

    public List<string> GetUnlockedClasses()
    {
        return this._unlockedClasses;
    }

    public string GetRandomUnlockedClass()
    {
        // Uniform over entries, so duplicates weigh more; an empty list makes index 0 out of
        // range.
        return this._unlockedClasses[UnityEngine.Random.Range(0, this._unlockedClasses.Count)];
    }


    public bool DoesPetExist(string id)
    {
        if (this._ownedPets.Contains(id))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A repeat shows a message and returns false.
    /// </summary>
    public bool AddPet(string id)
    {
        if (!this._ownedPets.Contains(id))
        {
            this._ownedPets.Add(id);
        }
        else
        {
            GuiGlobals.Instance.ShowSimpleMessage("You can only have one of each pet");
            return false;
        }
        return true;
    }

    public bool UsePet(string id)
    {
        // At most four active pets, each one only once.
        if (this._characterData.activePets.Count < 4 && !this._characterData.activePets.Contains(id))
        {
            this._characterData.activePets.Add(id);
            return true;
        }
        return false;
    }

    public void StopPets()
    {
        // Stops the first pet repeatedly until the list is empty.
        while (this._characterData.activePets.Count > 0)
        {
            this.StopPet(this._characterData.activePets[0]);
        }
    }

    public bool StopPet(string id)
    {
        if (this._characterData.activePets.Contains(id))
        {
            this._characterData.activePets.Remove(id);
            return true;
        }
        return false;
    }

    public List<string> GetActivePets()
    {
        return this._characterData.activePets;
    }

    public bool IsPetActive(string id)
    {
        if (this._characterData.activePets.Contains(id))
        {
            return true;
        }
        return false;
    }

    public List<string> GetOwnedPets()
    {
        return this._ownedPets;
    }

    public bool AddActiveCompanion(string id)
    {
        // At most three companions, each one only once; ResetDungeonItem clears them.
        if (!this._characterData.activeCompanions.Contains(id) && this._characterData.activeCompanions.Count < 3)
        {
            this._characterData.activeCompanions.Add(id);
        }
        else
        {
            return false;
        }
        return true;
    }

    public List<string> GetActiveCompanions()
    {
        return this._characterData.activeCompanions;
    }

    public void AddItemBrought(string id, int level)
    {
        // Moves one unit from storage to the brought list, dropping the key at 0. Nothing happens
        // when none is stored.
        if (this._storedItems.ContainsKey(id) && this._storedItems[id] >= 1)
        {
            --this._storedItems[id];
            if(this._storedItems[id] <= 0)
            {
                _storedItems.Remove(id);
            }
            this._itemsBrought.Add(id);
            this._UpdatePrepareBeltText();
        }
    }

    public bool UseItemBrought(string id)
    {
        //id null when invalid
        if (this._itemsBrought.Contains(id))
        {
            // Removes one occurrence; returns false when the item was not brought.
            this._itemsBrought.Remove(id);
            return true;
        }

        return false;
    }

    public void ReturnItemsBrought()
    {
        // Iterates a copy, because ReturnItemBrought removes from _itemsBrought. IndexOf finds the
        // first remaining copy each time, so duplicates return one by one, and the Clear
        // afterwards finds an empty list.
        foreach (string item in new List<string>(_itemsBrought))
        {
            ReturnItemBrought(_itemsBrought.IndexOf(item));
        }
        _itemsBrought.Clear();
        this._UpdatePrepareBeltText();
    }

    public List<string> GetItemsBrought()
    {
        return _itemsBrought;
    }
    public void ReturnItemBrought(string s)
    {
        this.ReturnItemBrought(_itemsBrought.IndexOf(s));
    }
    /// <summary>
    /// Returns one unit to storage by index, directly and without AddItemToStorage's cap or unlock
    /// checks. An id not in the list gives index -1 and an ArgumentOutOfRangeException.
    /// </summary>
    public void ReturnItemBrought(int index)
    {
        string storageId = this._itemsBrought[index];
        if (!this._storedItems.ContainsKey(storageId))
        {
            this._storedItems.Add(storageId, 0);
        }
        this._storedItems[storageId]++;
        this._itemsBrought.RemoveAt(index);
        this._UpdatePrepareBeltText();
    }

    public Dictionary<string, float> GetActiveSkills()
    {
        return _dictTimedSkills;
    }

    /// <summary>
    /// Starts a timed skill with its full duration. Returns false when the skill is already
    /// running, so a second add does not refresh the timer.
    /// </summary>
    public bool AddActiveSkill(string skillId)
    {
        if (this._dictTimedSkills.ContainsKey(skillId) )
        {
            return false;
        }

        SkillData info = DataGlobals.Instance.GetSkillData(skillId);
        this._dictTimedSkills[skillId] = info.Duration;
        return true;
    }

    /// <summary>
    /// Overwrites the remaining time of a running skill.
    /// </summary>
    public bool SetActiveSkillValue(string skillId, float newTime)
    {
        if (!this._dictTimedSkills.ContainsKey(skillId))
        {
            return false;
        }

        this._dictTimedSkills[skillId] = newTime;

        return true;
    }

    /// <summary>
    /// Adds deltaTime to a running skill's time; returns false when the skill is not running.
    /// </summary>
    public bool AddActiveSkillValue(string skillId, float deltaTime)
    {
        if (!this._dictTimedSkills.ContainsKey(skillId))
        {
            return false;
        }

        this._dictTimedSkills[skillId] += deltaTime;

        return true;
    }

    /// <summary>
    /// Removes the whole skill entry.
    /// </summary>
    public bool RemoveActiveSkill(string skillId, int count = 1)
    {
        if (!this._dictTimedSkills.ContainsKey(skillId))
        {
            return false;
        }

        this._dictTimedSkills.Remove(skillId);

        return true;
    }


    private void _UpdatePrepareBeltText()
    {
        GuiGlobals.Instance.UpdatePrepareBeltText();
    }

    private void _UpdatePrepareBuffText()
    {
        GuiGlobals.Instance.UpdatePrepareBuffText();
    }

    /// <summary>
    /// Stores the item id for the next dungeon and refreshes the buff text.
    /// </summary>
    public void SetDungeonItem(string id, int level = 1)
    {
        this._currentBuff = id;
        _UpdatePrepareBuffText();
    }

    /// <summary>
    /// Clears the dungeon item as well as the active companions.
    /// </summary>
    public void ResetDungeonItem()
    {
        this._currentBuff = null;
        _UpdatePrepareBuffText();
        this._characterData.activeCompanions.Clear();
    }

    public string GetDungeonItem()
    {
        return this._currentBuff;
    }
    
    /// <summary>
    /// Uses one unit of the chosen item; the choice is cleared only when storage had a unit to
    /// remove.
    /// </summary>
    public bool CompleteDungeonItemUse()
    {
        if (this._currentBuff != null && this._RemoveItemFromStorage(this._currentBuff))
        {
            this._currentBuff = null;
            return true;
        }

        return false;
    }

    #endregion
}
