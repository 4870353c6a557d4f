/*
 * Drives the dungeon battle window, from the item belt and health bars during the fight to the
 * end-of-run results and the treasure chest payout. _OnStart looks up the child widgets once, and
 * each _OnOpen rebuilds the belt and the equipment and buff display from player state. When the
 * battle ends, ShowRewards writes the summary text and then shows either the chest pane (win) or
 * the results pane (loss). Opening a chest rolls the loot, adds it to storage, spawns bouncing
 * item graphics that Update animates, and switches to the results pane after a delay. _OnClose
 * applies progression unlocks and resets the chests, the drops and the current dungeon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContainerPuzzleUI : BaseWindow
{
    /// <summary>
    /// Prefab cloned once per carried item into the belt grid; the clone's name holds the equipment
    /// id that the click handler reads back.
    /// </summary>
    public GameObject BeltGraphic;
    /// <summary>
    /// Prefab for each loot item that pops out of an opened chest; it needs a "Trail" child, a
    /// tk2dSprite and a ShelfItemObject.
    /// </summary>
    public GameObject ItemGraphic;
    /// <summary>
    /// Prefab for the single icon shown when the chest yields a reward-table entry instead of item
    /// drops.
    /// </summary>
    public GameObject UIGraphic;

    /// <summary>
    /// Main HP bar; it jumps straight to the new value on a hit.
    /// </summary>
    protected UISlider _healthBar;
    /// <summary>
    /// Trailing HP bar that eases down to the main bar after a delay, so the portion just lost
    /// stays visible for a moment.
    /// </summary>
    protected UISlider _healthLost;
    /// <summary>
    /// The running trailing-bar coroutine, kept so that a new hit can stop it; it is set to null
    /// when it finishes.
    /// </summary>
    IEnumerator healthLostCoroutine;

    private GameObject _paneRewards;
    private UILabel _title;
    private UILabel _text;
    private UIButton _rewardBack;
    private UILabel _lblHP;

    private GameObject _paneInfo;
    private GameObject _panePet;
    private GameObject _paneTutorial;
    private UILabel _infoText;
    private UITable _grid;
    private UITable _buffGrid;
    private List<UIButton> _beltItems;
    private List<UIButton> _buffItems;
    private tk2dSprite _armorSprite;
    private tk2dSprite _weaponSprite;

    private UIButton _exitTutorial;
    private UILabel _lblTutorial;
    private UISprite _spriteTutorial;

    /// <summary>
    /// Win flag recorded by _SetText and read by _OnClose to decide whether dungeon unlocks apply.
    /// </summary>
    private bool _win;
    /// <summary>
    /// Scratch table for tallying duplicate ids into "xN name" lines; _SetText and the chest
    /// handler both reuse it and clear it before each tally.
    /// </summary>
    private Dictionary<string, int> _tempDict;

    private UILabel _lblBuff;

    /// <summary>
    /// First special drop of the current dungeon, or null; when set, the first chest opened gives
    /// this item once instead of random loot.
    /// </summary>
    private string _specialRewardId;

    private GameObject _paneTreasure;
    private UIButton _treasureButton;
    private UIButton _treasureButton2;
    private UIButton _treasureButton3;
    private UISprite _treasureSprite;
    private UISprite _treasureSprite2;
    private UISprite _treasureSprite3;

    /// <summary>
    /// Chest loot graphics currently animated by Update; cleared whenever a chest opens and again
    /// on close.
    /// </summary>
    private List<DropObject> _drops;

    /// <summary>
    /// Battle progress bar, driven from BattleManager every frame.
    /// </summary>
    private UISlider _slider;

    public override void _OnAwake()
    {
        // Both collections are created here so they exist before _OnStart and Update touch them.
        _tempDict = new Dictionary<string, int>();
        _drops = new List<DropObject>();
        base._OnAwake();
    }

    public override void _OnStart()
    {
        base._OnStart();
        // All widgets are found by fixed hierarchy paths, so renaming or moving a child in the
        // prefab breaks these lookups.
        _healthBar = this.transform.Find("Panel/HealthBar").GetComponent<UISlider>();
        _healthLost = this.transform.Find("Panel/HealthLost").GetComponent<UISlider>();
        _slider = this.transform.Find("Panel/Slider").GetComponent<UISlider>();
        _lblHP = _healthBar.transform.Find("Label").GetComponent<UILabel>();

        _paneRewards = this.transform.Find("Panel/PaneRewards").gameObject;
        _title = _paneRewards.transform.Find("Title").GetComponent<UILabel>();
        _text = _paneRewards.transform.Find("Panel_PuzzleRewardsScrollview/Label").GetComponent<UILabel>();
        _rewardBack = _paneRewards.transform.Find("BackButton").GetComponent<UIButton>();
        EventDelegate.Add(_rewardBack.onClick, _OnBack);

        _paneTreasure = this.transform.Find("Panel/PaneTreasure").gameObject;
        _treasureButton = _paneTreasure.transform.Find("ChestButton").GetComponent<UIButton>();
        _treasureButton2 = _paneTreasure.transform.Find("ChestButton2").GetComponent<UIButton>();
        _treasureButton3 = _paneTreasure.transform.Find("ChestButton3").GetComponent<UIButton>();
        _treasureSprite = _treasureButton.GetComponent<UISprite>();
        _treasureSprite2 = _treasureButton2.GetComponent<UISprite>();
        _treasureSprite3 = _treasureButton3.GetComponent<UISprite>();

        // Each chest has its own handler because NGUI onClick delegates take no argument here; all
        // three handlers funnel into _OnFinishTreasureTween.
        EventDelegate.Add(_treasureButton.onClick, _CallAnimateTreasure);
        EventDelegate.Add(_treasureButton2.onClick, _CallAnimateTreasure2);
        EventDelegate.Add(_treasureButton3.onClick, _CallAnimateTreasure3);

        _paneInfo = this.transform.Find("Panel/PaneInfo").gameObject;
        _infoText = _paneInfo.transform.Find("Accents/Info").GetComponent<UILabel>();
        _grid = _paneInfo.transform.Find("Grid").GetComponent<UITable>();
        _buffGrid = _paneInfo.transform.Find("Accents/BG_BotRight/Grid").GetComponent<UITable>();
        _beltItems = new List<UIButton>();
        _buffItems = new List<UIButton>();
        _armorSprite = _buffGrid.transform.Find("Armor/Sprite").GetComponent<tk2dSprite>();
        _weaponSprite = _buffGrid.transform.Find("Weapon/Sprite").GetComponent<tk2dSprite>();
        _panePet = _paneInfo.transform.Find("Accents/BG_BotLeft").gameObject;

        _paneTutorial = this.transform.Find("Panel/PaneTutorial").gameObject;
        _exitTutorial = _paneTutorial.transform.Find("BackButton").GetComponent<UIButton>();
        EventDelegate.Add(_exitTutorial.onClick, OnTutorialClose);
        _lblTutorial = _paneTutorial.transform.Find("Label").GetComponent<UILabel>();
        _spriteTutorial = _paneTutorial.transform.Find("Sprite").GetComponent<UISprite>();
        _lblBuff = _paneInfo.transform.Find("Accents/BG_TopLeft/Buff").GetComponent<UILabel>();
        // Every pane starts hidden, and so does the inherited back button; on a win the player
        // leaves through the results pane's BackButton, which calls _OnBack.
        _paneRewards.SetActive(false);
        _paneTreasure.SetActive(false);
        _paneTutorial.SetActive(false);
        _backButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Simple physics for chest loot: gravity on y, bounces off a floor at y = -20 and walls at x =
    /// ±85, and shows battle progress on the slider.
    /// </summary>
    private void Update()
    {
        if (_drops != null && _drops.Count > 0)
        {
            foreach (DropObject drop in _drops)
            {
                if (drop != null)
                {
                    // Seconds since this drop spawned; the horizontal step below is multiplied by
                    // it, so the same xVelocity moves the item farther each frame as time passes.
                    float timeDelta = Time.time - drop.startTime;
                    // Gravity lowers the velocity by 6 per second, while y itself moves by
                    // yVelocity units every frame without a time scale.
                    drop.yVelocity -= Time.deltaTime * 6f;
                    float yTarget = drop.graphic.transform.localPosition.y + drop.yVelocity;
                    if (yTarget < -20f)
                    {
                        // A fall faster than 0.2 per frame bounces: a yVelocity of -1.0 becomes
                        // +0.6, and x speed is cut to 60%. This frame's y is left below the floor
                        // and recovers on the next frames.
                        if (drop.yVelocity < -0.2f)
                        {
                            drop.yVelocity *= -0.6f;
                            drop.xVelocity *= 0.6f;
                        }
                        else
                        {
                            // A slow fall settles on the floor and stops both axes, so the item
                            // comes to rest.
                            yTarget = -20f;
                            drop.yVelocity = 0;
                            drop.xVelocity = 0;
                        }
                    }
                    float xTarget = drop.graphic.transform.localPosition.x + (drop.xVelocity) * timeDelta;
                    // At a side wall x is clamped and the horizontal direction flips, keeping
                    // items inside the chest area.
                    if (xTarget > 85f)
                    {
                        xTarget = 85;
                        drop.xVelocity *= -1f;
                    }
                    else if (xTarget < -85f)
                    {
                        xTarget = -85f;
                        drop.xVelocity *= -1f;
                    }
                    drop.graphic.transform.localPosition = new Vector3(xTarget, yTarget, 0f);
                }
            }
        }
        if (_slider != null)
        {
            _slider.value = BattleManager.Instance.GetPercentBattleTimeline();
        }
    }

    /// <summary>
    /// Called from _OnOpen after the belt grid has been emptied; builds the belt and buff text,
    /// shows or hides the pet pane and the HP text, and sets up the chests.
    /// </summary>
    protected void _Initialize()
    {
        _InitializeBag();
        _InitializeBuffs();

        if (PlayerGlobals.Instance.GetActivePets().Count <= 0)
        {
            _panePet.SetActive(false);
        }
        else
        {
            _panePet.SetActive(true);
        }

        // Current health is clamped to 0..max HP, so a hero at -5 of 50 shows "0/50".
        _lblHP.text = string.Format("{0}/{1}",
            Mathf.Clamp(HeroScript.Instance.GetCurrentIntHealth(), 0, PlayerGlobals.Instance.GetCharacterHP()),
            PlayerGlobals.Instance.GetCharacterHP());

        string currDungeonId = PlayerGlobals.Instance.GetCurrentDungeonId();
        // Without a current dungeon the chest visibility and _specialRewardId keep their previous
        // values; _OnClose clears the id.
        if (currDungeonId != null)
        {
            DungeonData data = DataGlobals.Instance.GetDungeonDataById(currDungeonId);
            // A dungeon with a special drop offers only the first chest, and only its first
            // special id is used.
            if (data.special_drops.Count > 0)
            {
                _treasureButton2.gameObject.SetActive(false);
                _treasureButton3.gameObject.SetActive(false);
                _specialRewardId = data.special_drops[0];
            }
            else
            {
                _treasureButton2.gameObject.SetActive(true);
                _treasureButton3.gameObject.SetActive(true);
                _specialRewardId = null;
            }
        }
    }

    /// <summary>
    /// Adds one belt button per carried item, each wired to _OnBeltItemClicked with its own button
    /// as the argument.
    /// </summary>
    protected void _InitializeBag()
    {
        GameObject child;
        tk2dSprite sprite;
        UIButton button;
        int buttonCount = 0;

        foreach (string equipId in PlayerGlobals.Instance.GetItemsBrought())
        {
            child = NGUITools.AddChild(_grid.gameObject, BeltGraphic);
            child.name = equipId;
            sprite = child.transform.Find("Sprite").GetComponent<tk2dSprite>();
            sprite.SetSprite(DataGlobals.Instance.GetEquipmentById(equipId).sprite);
            button = child.transform.GetComponent<UIButton>();

            // The handler is bound by method name, so renaming _OnBeltItemClicked silently breaks
            // the belt.
            EventDelegate newDelegate = new EventDelegate(this, "_OnBeltItemClicked");
            newDelegate.parameters[0] = new EventDelegate.Parameter(button);
            EventDelegate.Add(button.onClick, newDelegate);

            // The counter is checked after the button is added, so the loop stops after the 9th
            // item; at most nine buttons appear.
            if (++buttonCount > 8)
            {
                break;
            }
        }
        // Asks the UITable to lay out the new children on its next update.
        _grid.repositionNow = true;
    }

    /// <summary>
    /// Shows the description of the consume power linked to the dungeon item, or a placeholder when
    /// there is none.
    /// </summary>
    protected void _InitializeBuffs()
    {
        string dungeonEquipId = PlayerGlobals.Instance.GetDungeonItem();
        if (dungeonEquipId == null)
        {
            _lblBuff.text = "There are no active buffs at this time";
        }
        else
        {
            EquipmentData equipment = DataGlobals.Instance.GetEquipmentById(dungeonEquipId);
            ConsumePower power = DataGlobals.Instance.GetConsumePowerById(equipment.consume_type);

            _lblBuff.text = string.Format("[cc99ff]Active Buff Effect[-]\n{0}", power.desc);
        }
    }

    /// <summary>
    /// The dungeon description fills the text, and the dungeon's effect string doubles as the
    /// sprite name and, in OnTutorialClose, as the tutorial key.
    /// </summary>
    public void ShowCurrentDungeonTutorial()
    {
        _lblTutorial.text = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId()).desc;
        _spriteTutorial.spriteName = PlayerGlobals.Instance.GetCurrentDungeonEffect();
        _paneTutorial.SetActive(true);
    }

    public void OnTutorialClose()
    {
        // Closing marks this effect's tutorial as seen, using the same key that
        // ShowCurrentDungeonTutorial showed.
        PlayerGlobals.Instance.CompleteTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect());
        _lblTutorial.text = string.Empty;
        _paneTutorial.SetActive(false);
    }
    
    /// <summary>
    /// Uses a belt item, unless the battle is already lost, in which case it only plays the error
    /// sound.
    /// </summary>
    public void _OnBeltItemClicked(UIButton script)
    {
        if (BattleManager.Instance.DidYouLose())
        {
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ERROR);
            return;
        }

        // The button's GameObject name holds the equipment id set in _InitializeBag.
        string name = script.gameObject.name;
        EquipmentData equipment = DataGlobals.Instance.GetEquipmentById(name);
        ConsumePower power = DataGlobals.Instance.GetConsumePowerById(equipment.consume_type);

        // Each augment entry is applied separately. Attack and Defense entries add the item as a
        // buff, and any other type changes health by the negated value (an entry of 20 calls
        // ChangeHealth(-20)). AddItemUsed runs once per entry, so a power with two entries records
        // the item twice.
        foreach (KeyValuePair<Constants.ConsumeType, int> entry in power.GetAugmentTable())
        {
            switch (entry.Key)
            {
                case Constants.ConsumeType.Defense:
                case Constants.ConsumeType.Attack:
                    InventoryScript.Instance.AddBuff(name);
                    InventoryScript.Instance.AddItemUsed(name);
                    break;
                default:
                    HeroScript.Instance.ChangeHealth(-entry.Value);
                    InventoryScript.Instance.AddItemUsed(name);
                    break;
            }
        }
        // After the effects apply, the item leaves the carried list and its button is destroyed;
        // repositionNow closes the gap in the grid.
        PlayerGlobals.Instance.UseItemBrought(name);
        GameObject.Destroy(script.gameObject);
        _grid.repositionNow = true;
    }

    public void _OnBuffItemClicked(UIButton script)
    {

    }

    /// <summary>
    /// Sets the main bar at once and restarts the trailing animation, so a burst of hits only lets
    /// the last one's delay finish.
    /// </summary>
    public void UpdateHealth(float hp)
    {
        _healthBar.value = hp;

        if (healthLostCoroutine != null)
        {
            StopCoroutine(healthLostCoroutine);
        }
        healthLostCoroutine = HealthLostAdjustments(hp);
        StartCoroutine(healthLostCoroutine);
    }

    private IEnumerator HealthLostAdjustments(float hp)
    {
        // The lost-health segment stays visible for one second before it starts to shrink.
        yield return new WaitForSeconds(1f);

        // iTween calls TweenHealthValue by name over 0.2 seconds, moving the trailing bar from its
        // current value to hp; that method must stay public with this name.
        iTween.ValueTo(gameObject, iTween.Hash("from", _healthLost.value, "to", hp,
            "time", 0.2f,
            "onupdate", "TweenHealthValue"));

        // Waits out the 0.2 s tween plus a small margin before refreshing the HP text with the
        // same clamping as _Initialize.
        yield return new WaitForSeconds(0.25f);
        _lblHP.text = string.Format("{0}/{1}",
            Mathf.Clamp(HeroScript.Instance.GetCurrentIntHealth(), 0, PlayerGlobals.Instance.GetCharacterHP()),
            PlayerGlobals.Instance.GetCharacterHP());

        healthLostCoroutine = null;
    }

    public void TweenHealthValue(float value)
    {
        _healthLost.value = value;
    }

    /// <summary>
    /// Entry point at battle end. It finishes dungeon item use and builds the summary text. A win
    /// also marks the dungeon id as complete, adds obtained and warped items to the droppable pool,
    /// and shows the chests first; a loss goes straight to the results pane.
    /// </summary>
    public void ShowRewards(List<string> obtained, List<string> warped, int gold, List<string> used, bool didWin)
    {
        PlayerGlobals.Instance.CompleteDungeonItemUse();
        _SetText(obtained, warped, gold, used, didWin);

        if (didWin)
        {
            string currDungeon = PlayerGlobals.Instance.GetCurrentDungeonId();
            PlayerGlobals.Instance.CompleteTutorial(currDungeon);
            foreach (string id in obtained)
            {
                PlayerGlobals.Instance.AddDroppableItem(id);
            }
            foreach(string id in warped)
            {
                PlayerGlobals.Instance.AddDroppableItem(id);
            }

            _paneTreasure.SetActive(true);
        }
        else
        {
            _paneRewards.SetActive(true);
        }
    }

    /// <summary>
    /// Opens chest 1: fanfare, scale-up over 0.75 s, then _OnFinishTreasureTween with this sprite.
    /// Disabling all chests right away keeps a second chest from being opened in the same run.
    /// </summary>
    private void _CallAnimateTreasure()
    {
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE);
        TweenScale scale = TweenScale.Begin(_treasureSprite.gameObject, 0.75f, new Vector3(3.5f, 3.5f, 3.5f));
        // The callback is looked up by name and its first parameter is filled with the sprite, so
        // the shared handler knows which chest to fill.
        EventDelegate newDelegate = new EventDelegate(this, "_OnFinishTreasureTween");
        newDelegate.parameters[0].value = _treasureSprite;
        scale.onFinished.Add(newDelegate);
        _DisableAllTreasures();
    }

    private void _CallAnimateTreasure2()
    {
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE);
        TweenScale scale = TweenScale.Begin(_treasureSprite2.gameObject, 0.75f, new Vector3(3.5f, 3.5f, 3.5f));
        EventDelegate newDelegate = new EventDelegate(this, "_OnFinishTreasureTween");
        newDelegate.parameters[0].value = _treasureSprite2;
        scale.onFinished.Add(newDelegate);
        _DisableAllTreasures();
    }

    private void _CallAnimateTreasure3()
    {
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE);
        TweenScale scale = TweenScale.Begin(_treasureSprite3.gameObject, 0.75f, new Vector3(3.5f, 3.5f, 3.5f));
        EventDelegate newDelegate = new EventDelegate(this, "_OnFinishTreasureTween");
        newDelegate.parameters[0].value = _treasureSprite3;
        scale.onFinished.Add(newDelegate);
        _DisableAllTreasures();
    }

    /// <summary>
    /// Called with no argument to lock the chests after one opens, and with false in _OnOpen to
    /// unlock them for the next run.
    /// </summary>
    private void _DisableAllTreasures(bool disable = true)
    {
        _treasureButton.isEnabled = !disable;
        _treasureButton3.isEnabled = !disable;
        _treasureButton2.isEnabled = !disable;
    }

    /// <summary>
    /// Rolls and grants the chest contents and prepends a coloured summary to the results text.
    /// Outcomes are checked in order: the special item, then the equipment drop, then the
    /// ingredient drop, and otherwise a reward-table entry. Item graphics spawn as children of the
    /// opened chest and are handed to Update through _drops.
    /// </summary>
    private void _OnFinishTreasureTween(UISprite treasureSprite)
    {
        // Swaps to the open-chest sprite; _ResetTreasureChest puts back the closed one.
        treasureSprite.spriteName = "trunk_01";

        DungeonData dungeon = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId());
        int currLevel = dungeon.Level;

        int count = 1;
        string showText = "[FFD035]Treasure Reward";
        List<string> idList = new List<string>();

        // Drops from an earlier chest stop animating, because only the new batch goes into the
        // list.
        _drops.Clear();
        //Special item reward?
        if (_specialRewardId != null && !PlayerGlobals.Instance.HasSeenTutorial(_specialRewardId))
        {
            // The tutorial-completion record marks the special item as already granted, so a given
            // special id pays out only once.
            PlayerGlobals.Instance.AddItemToStorage(_specialRewardId);
            PlayerGlobals.Instance.CompleteTutorial(_specialRewardId);
            GameObject graph = NGUITools.AddChild(treasureSprite.gameObject, ItemGraphic);
            graph.name = _specialRewardId;
            graph.transform.localPosition = new Vector3(-10f, 0f, 0f);
            graph.transform.Find("Trail").gameObject.SetActive(true);
            tk2dSprite sp = graph.GetComponent<tk2dSprite>();
            sp.SetSprite(DataGlobals.Instance.GetEquipmentById(_specialRewardId).sprite);
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SUCCESS);
            DropObject drop = new DropObject();
            drop.graphic = graph.GetComponent<ShelfItemObject>();
            drop.startTime = Time.time;
            drop.yVelocity = Random.Range(0.85f, 2.0f);
            drop.xVelocity = Random.Range(-1.85f, 1.85f);
            _drops.Add(drop);

            //Add the text;
            showText += string.Format("[-]\nx[B7FFC1]{0}[-] {1}", 1, DataGlobals.Instance.GetEquipmentById(_specialRewardId).name);
        }
        else if (Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentEquipDropRate() ||
            !PlayerGlobals.Instance.AreGiftsUnlocked() ||
            !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Obtained_First_Item))
        {
            // Random.Range with ints excludes the upper bound. Example: MinDropCount 2, equip
            // amount rate 1, level 4 gives Range(3, 1 + 7 + 2) = 3..9, and RoundToInt(4 × 1.75) =
            // 7.
            count = Random.Range(dungeon.MinDropCount + PlayerGlobals.Instance.GetEquipAmountRate(),
                PlayerGlobals.Instance.GetEquipAmountRate() + (Mathf.RoundToInt(PlayerGlobals.Instance.GetCharacterLevel() * 1.75f) + dungeon.MinDropCount));

            // The result is kept between rate + 1 and rate + 14, so a rate of 1 gives 2..15 items
            // before any event multiplier.
            count = Mathf.Clamp(count, PlayerGlobals.Instance.GetEquipAmountRate() + 1,
                14 + PlayerGlobals.Instance.GetEquipAmountRate());

            int multiplier = PlayerGlobals.Instance.CheckSpecialEventPrices("treasure_buff_equip");
            // A positive special-event multiplier scales the count after the clamp, so a
            // multiplier of 2 can take 15 items to 30.
            if (multiplier > 0)
            {
                count = count * multiplier;
            }

            string rng;
            for (int i = 0; i < count; ++i)
            {
                rng = PlayerGlobals.Instance.GetRandomDroppable();
                idList.Add(rng);
                PlayerGlobals.Instance.AddItemToStorage(rng);
            }
       
            // "Treasure Reward" gets an "s" when more than one item rolled.
            if (idList.Count > 1)
            {
                showText = string.Format("{0}s", showText);
            }

            //Make the key
            _tempDict.Clear();
            // Tallies duplicate ids so the text reads "x3 name" once, not three separate lines;
            // each copy still gets its own graphic below.
            foreach (string entry in idList)
            {
                if (!_tempDict.ContainsKey(entry))
                {
                    _tempDict.Add(entry, 0);
                }
                _tempDict[entry] = _tempDict[entry] + 1;
            }

            //Use the key
            foreach (KeyValuePair<string, int> entry in _tempDict)
            {
                showText += string.Format("[-]\n - x[B7FFC1]{0}[-] {1}", entry.Value, DataGlobals.Instance.GetEquipmentById(entry.Key).name);
            }

            GameObject graph;
            DropObject drop;
            tk2dSprite sprite;

            foreach (KeyValuePair<string, int> entry in _tempDict)
            {
                for (int i = 0; i < entry.Value; ++i)
                {
                    graph = NGUITools.AddChild(treasureSprite.gameObject, ItemGraphic);
                    graph.name = entry.Key;
                    graph.transform.localPosition = new Vector3(-10f, 0f, 0f);
                    graph.transform.Find("Trail").gameObject.SetActive(true);
                    sprite = graph.GetComponent<tk2dSprite>();
                    sprite.SetSprite(DataGlobals.Instance.GetEquipmentById(entry.Key).sprite);
                    drop = new DropObject();
                    drop.graphic = graph.GetComponent<ShelfItemObject>();
                    drop.startTime = Time.time;
                    drop.yVelocity = Random.Range(0.85f, 2.0f);
                    drop.xVelocity = Random.Range(-1.85f, 1.85f);
                    _drops.Add(drop);

                    // One prize sound plays per spawned graphic.
                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_SLOW, 1);
                }
            }
        }
        else if (Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentIngredientDropRate() &&
            PlayerGlobals.Instance.AreGiftsUnlocked())
        {
            // About half the unlocked dungeon count, rounded. Example: 6 dungeons gives 3, so
            // Range(2, 7) yields 2..6 gifts.
            int dungeonBonus = Mathf.RoundToInt(PlayerGlobals.Instance._unlockedDungeons.Count / 2.0f);
            count = Random.Range(2, dungeonBonus + 4);

            //Am clamping this now, because we don't wanna get spammed to death
            count = Mathf.Clamp(count, 1, 10);

            string rng;
            for (int i = 0; i < count; ++i)
            {
                // Gift ids are also looked up as equipment below, for their name and sprite.
                rng = PlayerGlobals.Instance.GetRandomGiftForClickable();
                idList.Add(rng);
                PlayerGlobals.Instance.AddItemToStorage(rng);
            }

            if (idList.Count > 1)
            {
                showText = string.Format("{0}s", showText);
            }

            //Make the key
            _tempDict.Clear();
            foreach (string entry in idList)
            {
                if (!_tempDict.ContainsKey(entry))
                {
                    _tempDict.Add(entry, 0);
                }
                _tempDict[entry] = _tempDict[entry] + 1;
            }

            //Use the key
            foreach (KeyValuePair<string, int> entry in _tempDict)
            {
                showText += string.Format("[-]\n - x[B7FFC1]{0}[-] {1}", entry.Value, DataGlobals.Instance.GetEquipmentById(entry.Key).name);
            }

            GameObject graph;
            DropObject drop;
            tk2dSprite sprite;

            foreach (KeyValuePair<string, int> entry in _tempDict)
            {
                for (int i = 0; i < entry.Value; ++i)
                {
                    graph = NGUITools.AddChild(treasureSprite.gameObject, ItemGraphic);
                    graph.name = entry.Key;
                    graph.transform.localPosition = new Vector3(-10f, 0f, 0f);
                    graph.transform.Find("Trail").gameObject.SetActive(true);
                    sprite = graph.GetComponent<tk2dSprite>();
                    sprite.SetSprite(DataGlobals.Instance.GetEquipmentById(entry.Key).sprite);
                    drop = new DropObject();
                    drop.graphic = graph.GetComponent<ShelfItemObject>();
                    drop.startTime = Time.time;
                    drop.yVelocity = Random.Range(0.85f, 2.0f);
                    drop.xVelocity = Random.Range(-1.85f, 1.85f);
                    _drops.Add(drop);

                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_SLOW, 1);
                }
            }
        }
        else
        {
            // The fallback outcome starts a purple line that each category branch below completes.
            showText += "[-]\n[a72aff]";
            // Default gold when no reward entry is returned: level 3 gives Range(100, 400), that
            // is 100..399.
            int value = Random.Range(100, (currLevel + 1) * 100);
            string stringVal = "Gold";
            Constants.RewardCategory category = Constants.RewardCategory.Resource;
            RewardData reward = PlayerGlobals.Instance.GetRandomReward(currLevel, true);
            if (reward != null)
            {
                category = reward.GetCategory();
            }
            if (category == Constants.RewardCategory.Resource)
            {
                // A resource reward has roughly even odds of rising from its amount up to just
                // under double, then is clamped to 100..5000; an amount of 300 can become
                // 300..599.
                if (reward != null)
                {
                    value = reward.GetAmount();
                    if (Random.Range(0, 100) > 50)
                    {
                        value = Random.Range(value, value * 2);
                    }
                    value = Mathf.Clamp(value, 100, 5000);
                }

                PlayerGlobals.Instance.AddGold(value);
                showText += string.Format("{0} {1}[-] Acquired", value, stringVal);
            }
            else if (category == Constants.RewardCategory.Equipment)
            {
                // Quantity is 1..currLevel-1 because the int upper bound is excluded.
                value = Random.Range(1, currLevel);
                stringVal = DataGlobals.Instance.GetEquipmentById(reward.GetId()).name;
                PlayerGlobals.Instance.AddItemToStorage(reward.GetId(), value);

                showText += string.Format("{0}[-] x{1} Acquired", stringVal, value);
            }
            else if (category == Constants.RewardCategory.Fixture)
            {
                stringVal = DataGlobals.Instance.GetFixtureById(reward.GetId()).name;
                PlayerGlobals.Instance.AddShelfToStorage(PlayerGlobals.Instance.ConvertFixtureToStruct(reward.GetId(), 1));

                showText += string.Format("{0}[-] Fixture Acquired", stringVal);
            }
            else if (category == Constants.RewardCategory.Recipe)
            {
                stringVal = DataGlobals.Instance.GetRecipeData(reward.GetId()).name;

                // AddRecipe returning false means the recipe was already known, and the text says
                // so; Outfit and Bag below follow the same pattern.
                if (!PlayerGlobals.Instance.AddRecipe(reward.GetId()))
                {
                    showText += string.Format("{0}[-] (Already Known)", stringVal);
                }
                else
                {
                    showText += string.Format("{0}[-] Learned", stringVal);
                }
            }
            else if (category == Constants.RewardCategory.Outfit)
            {
                stringVal = DataGlobals.Instance.GetDecorationData(reward.GetId()).name;

                if (PlayerGlobals.Instance.AddOutfit(reward.GetId()))
                {
                    showText += string.Format("{0}[-] Outfit Acquired", stringVal);
                }
                else
                {
                    showText += string.Format("{0}[-] Outfit (Already Owned)", stringVal);
                }
            }
            else if (category == Constants.RewardCategory.Bag)
            {
                stringVal = DataGlobals.Instance.GetProductData(reward.GetId()).name;

                if (PlayerGlobals.Instance.AddBag(reward.GetId()))
                {
                    showText += string.Format("{0}[-] Bag Acquired", stringVal);
                }
                else
                {
                    showText += string.Format("{0}[-] Bag (Already Owned)", stringVal);
                }
            }

            // Only reward-table outcomes get the single icon and particle effect; default gold
            // without an entry shows text only.
            if (reward != null)
            {
                GameObject image = NGUITools.AddChild(treasureSprite.gameObject, UIGraphic);
                image.GetComponent<UISprite>().spriteName = reward.GetSprite();
                image.GetComponent<UISprite>().MakePixelPerfect();
                image.GetComponent<UISprite>().depth = 90;
                image.transform.localPosition = new Vector3(0f, 10f, 0f);
                GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.TreasureEffect, image.transform);
            }
        }

        if (_text.text != null)
        {
            // The chest result goes above the battle summary that _SetText wrote earlier.
            _text.text = string.Format("{0}\n{1}", showText, _text.text);
        }
        StartCoroutine(_FinishTreasure());
    }

    /// <summary>
    /// Gives the drops 2.5 seconds to animate before the results pane replaces the chest pane.
    /// </summary>
    private IEnumerator _FinishTreasure()
    {
        yield return new WaitForSeconds(2.5f);
        _ShowItemsObtained();
    }

    /// <summary>
    /// Restores all chests to the closed sprite at scale 2, undoing the 3.5 scale-up of an opened
    /// one.
    /// </summary>
    private void _ResetTreasureChest()
    {
        if (_treasureSprite != null)
        {
            _treasureSprite.spriteName = "trunk_00";
            _treasureSprite.transform.localScale = new Vector3(2f, 2f, 2f);
        }
        if (_treasureSprite2 != null)
        {
            _treasureSprite2.spriteName = "trunk_00";
            _treasureSprite2.transform.localScale = new Vector3(2f, 2f, 2f);
        }
        if (_treasureSprite3 != null)
        {
            _treasureSprite3.spriteName = "trunk_00";
            _treasureSprite3.transform.localScale = new Vector3(2f, 2f, 2f);
        }
    }

    protected void _ShowItemsObtained()
    {
        _paneTreasure.SetActive(false);
        _paneRewards.SetActive(true);
        // Open() re-runs the window's open routine, including _OnOpen, with the results pane now
        // active.
        Open();
    }

    /// <summary>
    /// Writes the title and body of the results pane, remembers the outcome in _win, and on a win
    /// also grants the gold.
    /// </summary>
    protected void _SetText(List<string> itemsObtained, List<string> warpedItems, int goldObtained, List<string> itemsUsed, bool didWin = false)
    {
        _win = didWin;
        _tempDict.Clear();
        _text.text = string.Empty;

        if (didWin)
        {
            _title.text = "Completion Rewards";

            // The header appears only when something was used; the tally that follows groups
            // repeated ids, so ["a","a","b"] lists x2 a and x1 b.
            if (itemsUsed.Count > 0)
            {
                _text.text = _text.text + "\n[ffcc00]Items Used:[-]\n";
            }

            //Count what they used
            foreach (string id in itemsUsed)
            {
                if (!_tempDict.ContainsKey(id))
                {
                    _tempDict.Add(id, 0);
                }
                _tempDict[id] = _tempDict[id] + 1;
            }

            foreach (KeyValuePair<string, int> entry in _tempDict)
            {
                _text.text = _text.text + string.Format(" - x[B7FFC1]{0}[-] {1}\n", entry.Value,
                    DataGlobals.Instance.GetEquipmentById(entry.Key).name);
            }
            _text.text = _text.text + "\n";
            // Clears the used-item counts so they do not carry into the obtained-item tally.
            _tempDict.Clear();

            if (itemsObtained.Count > 0)
            {
                _text.text = _text.text + "[ffcc00]Items Obtained:[-]\n";
            }
            //Count what they obtained
            foreach (string id in itemsObtained)
            {
                if (!_tempDict.ContainsKey(id))
                {
                    _tempDict.Add(id, 0);
                }
                _tempDict[id] = _tempDict[id] + 1;
            }

            foreach (KeyValuePair<string, int> entry in _tempDict)
            {
                _text.text = _text.text + string.Format(" - x[B7FFC1]{0}[-] {1}\n", entry.Value,
                    DataGlobals.Instance.GetEquipmentById(entry.Key).name);
            }

            if (goldObtained > 0)
            {
                _text.text = _text.text + "\n[ffcc00]Gold Obtained: [-][B7FFC1]" + goldObtained + "[-] G";
                // Gold is granted while the text is built, so it is paid once per call.
                PlayerGlobals.Instance.AddGold(goldObtained);
            }
        }
        else
        {
            _title.text = "You Lost :(";
            _text.text = "Consider [B7FFC1]Training[-] in Shop Mode to increase your [86ACBF]Attack[-] & [86ACBF]HP[-]";
        }
    }

    /// <summary>
    /// Resets the window for a new battle. Old belt buttons are destroyed before _Initialize
    /// rebuilds them, so reopening does not duplicate them. Equipped armor and weapon icons are
    /// shown or hidden, the chests are unlocked, and progress is zeroed.
    /// </summary>
    public override void _OnOpen()
    {
        HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
        _Initialize();
        HideInfoText();

        if (PlayerGlobals.Instance.GetSelfArmor() != null)
        {
            EquipmentData eqData = DataGlobals.Instance.GetEquipmentById(PlayerGlobals.Instance.GetSelfArmor());
            _armorSprite.SetSprite(eqData.sprite);
            _armorSprite.gameObject.SetActive(true);
        }
        else
        {
            _armorSprite.gameObject.SetActive(false);
        }
        if (PlayerGlobals.Instance.GetSelfWeapon() != null)
        {
            EquipmentData eqData = DataGlobals.Instance.GetEquipmentById(PlayerGlobals.Instance.GetSelfWeapon());
            _weaponSprite.SetSprite(eqData.sprite);
            _weaponSprite.gameObject.SetActive(true);
        }
        else
        {
            _weaponSprite.gameObject.SetActive(false);
        }

        _DisableAllTreasures(false);
        _slider.value = 0f;
        base._OnOpen();
    }

    /// <summary>
    /// Shows a message in the info pane; HideInfoText clears it again.
    /// </summary>
    public void ShowInfoText(string message)
    {
        _infoText.text = message;
        _infoText.gameObject.SetActive(true);
    }

    public void HideInfoText()
    {
        _infoText.text = string.Empty;
        _infoText.gameObject.SetActive(false);
        // The buff grid (armor and weapon) shows only once the Merchant_Selling unlock is set.
        _buffGrid.gameObject.SetActive(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Merchant_Selling));
    }

    /// <summary>
    /// Tears down a finished run. It hides the panes, resets the chests, applies unlocks after a
    /// win, clears the current dungeon and destroys the spawned loot.
    /// </summary>
    public override void _OnClose()
    {
        // The current world id is recorded as a completed tutorial each time the window closes.
        PlayerGlobals.Instance.CompleteTutorial(PlayerGlobals.Instance.GetCurrentWorld());
        _specialRewardId = null;
        // The panes are checked for null because they are only assigned in _OnStart.
        if (_paneRewards != null)
        {
            _paneRewards.SetActive(false);
        }
        if (_paneTutorial != null)
        {
            _paneTutorial.SetActive(false);
        }
        if (_paneTreasure != null)
        {
            _paneTreasure.SetActive(false);
        }
        _ResetTreasureChest();
        PlayerGlobals.Instance.DoEndDayDisplayStuff();

        //For unlocks
        Constants.UnlockId unlockId = Constants.UnlockId.None;
        Constants.UnlockId unlockDungeonId = Constants.UnlockId.None;
        // Unlocks apply only after a win, and only once First_Time_Shop is unlocked; otherwise
        // unlockId stays None and nothing is saved.
        if (_win)
        {
            // This reads the current dungeon, so it must run before ResetCurrentDungeon below.
            DungeonData data = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId());
            if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.First_Time_Shop))
            {
                unlockId = data.UnlocksThis;
            }
            
            if (unlockId != Constants.UnlockId.None)
            {
                PlayerGlobals.Instance.Unlock(unlockId);
                // Each area unlock also grants the Beat quest of the previous area in the chain:
                // desert, then plains, mountain, snow and island.
                switch (unlockId)
                {
                    case Constants.UnlockId.Unlock_Plains_Area:
                        {
                            unlockDungeonId = Constants.UnlockId.Beat_Desert_Area;
                            break;
                        }
                    case Constants.UnlockId.Unlock_Mountain_Area:
                        {
                            unlockDungeonId = Constants.UnlockId.Beat_Plains_Area;
                            break;
                        }
                    case Constants.UnlockId.Unlock_Snow_Area:
                        {
                            unlockDungeonId = Constants.UnlockId.Beat_Mountain_Area;
                            break;
                        }
                    case Constants.UnlockId.Unlock_Island_Area:
                        {
                            unlockDungeonId = Constants.UnlockId.Beat_Snow_Area;
                            break;
                        }
                    case Constants.UnlockId.Unlock_Forest_Dungeon:
                        {
                            unlockDungeonId = Constants.UnlockId.Beat_Island_Area;
                            break;
                        }
                }
                // The log message appears only when Unlock returns true for the extra quest.
                if (unlockDungeonId != Constants.UnlockId.None && PlayerGlobals.Instance.Unlock(unlockDungeonId))
                {
                    HelperGlobals.Instance.SendMessage(string.Format("Unlocking extra dungeon quest {0}", unlockDungeonId), Constants.DebugType.Message);
                }
                // An autosave runs only when an unlock was applied.
                PlayerGlobals.Instance.AutoSaveExternal();
            }
        }
        PlayerGlobals.Instance.ResetCurrentDungeon();
        _win = false;
        // Destroys the loot graphics spawned under each chest; _drops is then emptied so Update
        // stops moving them.
        if (_treasureSprite != null)
        {
            HelperGlobals.Instance.DestroyAllChildren(_treasureSprite.transform);
        }
        if (_treasureSprite2 != null)
        {
            HelperGlobals.Instance.DestroyAllChildren(_treasureSprite2.transform);
        }
        if (_treasureSprite3 != null)
        {
            HelperGlobals.Instance.DestroyAllChildren(_treasureSprite3.transform);
        }

        _drops.Clear();
        base._OnClose();
    }
}
