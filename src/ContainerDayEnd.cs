/*
 * Builds the end-of-day report window. _OnOpen assembles a summary of the current shop: session
 * sales, loan status and the expansion option. When enough worlds and unlocks exist, it also
 * builds a second report for managed shops, which pays out their earnings, tips and item finds as
 * it is written. Both summary strings are kept in fields so the summary button can swap the scroll
 * label between them, using its own caption as the toggle state. _OnOpen also collects up to four
 * characters who can become managers; while any are found, the Next Day and Expand buttons are
 * hidden and leaving hands the list to the world suspension flow. The dayPass flag is cleared by
 * BypassDayPass, removes today's earnings line and the managed shops block for one opening, and is
 * restored on close, where the session is also reset.
 */
using UnityEngine;
using System.Collections.Generic;
public class ContainerDayEnd : BaseWindow 
{
    private UIButton _nextDay;
    private UIButton _expand;
    private UIScrollView _scrollview;
    private UILabel _text;
    private UILabel _cost;

    private Transform _profitTransform;
    private UILabel _profit;
    private UIButton _buttonSummary;
    private UILabel _buttonSummaryLabel;

    /// <summary>
    /// Character ids found eligible for a manager role during _OnOpen, capped at four. The list is
    /// rebuilt on each open and read by _OnBack to decide where leaving the window goes.
    /// </summary>
    private List<string> _availableClasses;

    //button label texts
    private const string OTHER_SHOPS = "Managed Shops Report";
    private const string CURRENT_SHOP = "Current Shop Report";

    //storage
    private string _thisSummary;
    /// <summary>
    /// Holds the two report texts so _OnSummaryClick can switch between them without rebuilding.
    /// _otherSummary stays empty when the managed shops block is skipped.
    /// </summary>
    private string _otherSummary;

    //override system
    private bool dayPass = true;



	//=============================		
	//	Execution
	//=============================		 



    public override void _OnAwake()
    {
        // The base setup runs before the child lookups below. _backButton, captioned at the end,
        // is an inherited member and not a field of this class.
        base._OnAwake();

        // All parts are found by child path under this transform. If any of these scene objects is
        // renamed, Find returns null and the chained GetComponent call throws.
        _scrollview = transform.Find("Panel_DayEndScrollview").GetComponent<UIScrollView>();
        _text = _scrollview.transform.Find("Text").GetComponent<UILabel>();
		_nextDay = transform.Find("RestartButton").GetComponent<UIButton>();
		EventDelegate.Add(_nextDay.onClick, this._StartNewDay);
        _expand = transform.Find("ExpandButton").GetComponent<UIButton>();
        EventDelegate.Add(_expand.onClick, this._OnExpandClick);
        _cost = _expand.transform.Find("Cost/Label").GetComponent<UILabel>();

        _profitTransform = transform.Find("Profit");
		_profit = _profitTransform.Find("Amount").GetComponent<UILabel>();
        _buttonSummary = _profitTransform.Find("ButtonOther").GetComponent<UIButton>();
        EventDelegate.Add(_buttonSummary.onClick, this._OnSummaryClick);
        _buttonSummaryLabel = _buttonSummary.transform.Find("Label").GetComponent<UILabel>();
        _buttonSummaryLabel.text = OTHER_SHOPS;
        
        _availableClasses = new List<string>();

        // captions the scene gave them
        _nextDay.transform.Find("Label").GetComponent<UILabel>().text = "Next Day";
        _expand.transform.Find("Label").GetComponent<UILabel>().text = "Expand Shop";
        _backButton.transform.Find("Label").GetComponent<UILabel>().text = "Leave Shop";
	}
    private void _OnSummaryClick()
    {
        // The caption doubles as the toggle state. While it reads OTHER_SHOPS the label shows this
        // shop's report, so a click switches to the managed shops text and relabels the button to
        // offer the way back.
        if (_buttonSummaryLabel.text == OTHER_SHOPS)
        {
            _buttonSummaryLabel.text = CURRENT_SHOP;
            _text.text = _otherSummary;
        }
        else
        {
            _buttonSummaryLabel.text = OTHER_SHOPS;
            _text.text = _thisSummary;
        }
    }

    private void _StartNewDay()
    {
        // Next Day stops the world through the GUI globals with both flags set, then closes the
        // report.
        GuiGlobals.Instance.StopWorld(true, true);
        this.Close();
    }

    private void _OnExpandClick()
    {
        // The checks run in order. Not having enough gold for the current expansion cost is
        // reported first, then a clash with a timed event within the expansion delay; only when
        // both pass is the confirm dialog shown.
        if (!PlayerGlobals.Instance.HasEnoughGold(PlayerGlobals.Instance.GetExpansionCost()))
        {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
        } 
        else if (GuiGlobals.Instance.CheckTimeFrameEvents(PlayerGlobals.Instance.GetExpansionDelay()))
        {
            GuiGlobals.Instance.ShowSimpleMessage("You cannot do expansion at this time");
        }
        else
        {
            // A delay of exactly 1 reads "1 day" and a delay of 3 reads "3 days". {0:n0} prints
            // the cost with group separators, for example 12500 as 12,500 under an English
            // culture.
            string dayString = (PlayerGlobals.Instance.GetExpansionDelay() == 1) ? "day" : "days";
            string message = string.Format("You are about to expand your shop for [B7FFC1]{0:n0} Gold[-]. This will take [E68F8F]{1} {2}[-] to complete. Would you like to proceed?", PlayerGlobals.Instance.GetExpansionCost(), PlayerGlobals.Instance.GetExpansionDelay(), dayString);
            // _DoExpansion runs only if the player confirms the dialog.
            GuiGlobals.Instance.ShowSimpleOptionMessage(message, true, _DoExpansion);
        }
    }

    private void _DoExpansion()
    {
        // The cost is read again at confirmation time and subtracted before the expansion starts;
        // then the report closes.
        PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetExpansionCost());
        GuiGlobals.Instance.ExpandShop();
        this.Close();
    }

    public void BypassDayPass()
    {
        // This affects only the next opening, because _OnClose sets the flag back to true.
        dayPass = false;
    }
		
	public override void _OnOpen ()
    {
        //reset stuff
        _thisSummary = string.Empty;
        // Both summaries and the candidate list are cleared because this window keeps its fields
        // between openings, and every open rebuilds them from scratch.
        _otherSummary = string.Empty;

        _availableClasses.Clear();
        // Every report opens on this shop's summary, so the button offers the other one.
        _buttonSummaryLabel.text = OTHER_SHOPS;

        _thisSummary = "[ff9900]~End of Day Report~[-]\n";

        // Report of Gold
        int curGold = 0;
        // Lists every sold session item with its price and sums the prices into curGold. With no
        // sessions the list is empty and curGold stays 0.
        foreach (SessionItemStruct session in PlayerGlobals.Instance.GetSessionResults())
        {
            _thisSummary += string.Format("[ffcc66]{0}[-] sold for [86ACBF]{1:n0}[-]\n", session.Name, session.SoldPrice);
            curGold += session.SoldPrice;
            
        }

        //gold stuffs
        if (dayPass)
        {
            _thisSummary += string.Format("---------------\nToday's Earnings: [B7FFC1]{0:n0}[-]\n", curGold);
        }
        else
        {
            // After BypassDayPass, the earnings total is replaced by a note that no day passed.
            _thisSummary += string.Format("\n[B2A495](No days have passed since you did not start selling)[-]\n\n", curGold);
        }

        //payment info
        if (PlayerGlobals.Instance.GetOwedAmount() > 0)
        {
            // The debt block runs only while something is owed.
            _thisSummary += string.Format("Remaining Debt: [ffcc66]{0:n0}[-]\n", PlayerGlobals.Instance.GetOwedAmount());

            //actually show the payment info
            int paymentAmount = 0;
            int curWeek = PlayerGlobals.Instance.GetCurrentWeek();
            int nextWeek = curWeek + 1;

            int indexWeek = curWeek;
            // On day 6 of a seven-day cycle (Day % 7 == 6, for example Day 13), the payment is
            // taken from the following week's curve entry; otherwise it comes from the current
            // week's entry.
            if (PlayerGlobals.Instance.GetGameTime().Day % 7 == 6)
            {
                //next week since new week
                indexWeek = nextWeek;
            }
            // Weeks past the end of the loan curve, and curve entries of 0 or less, add no payment
            // text and leave the owed amount unchanged.
            if (indexWeek < DataGlobals.Instance.GetLoanCurve().Count)
            {
                paymentAmount = DataGlobals.Instance.GetLoanCurve()[indexWeek];
                if (paymentAmount > 0)
                {
                    //need to check if it was paid this week
                    if (GuiGlobals.Instance.GetTodaysEvent() != null && 
                        GuiGlobals.Instance.GetTodaysEvent().EventType == Constants.EventCategory.Payment)
                    {
                        // If today's event is a Payment, the week is marked settled and the owed
                        // amount is set to 0. Otherwise the curve value is shown and stored as
                        // owed, so opening the report updates the owed amount as a side effect.
                        _thisSummary += "\nThis week's payment is DONE!";
                        GuiGlobals.Instance.UpdateOwed(0);
                    }
                    else
                    {
                        _thisSummary += string.Format("\nYour next payment of [ffcc33]{0:n0}[-]G is due at the end the week", paymentAmount);
                        GuiGlobals.Instance.UpdateOwed(paymentAmount);
                    }
                }
            }
        }

        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Manage_Shops))
        {
            //suspend opts
            CharacterData character;

            foreach (string s in PlayerGlobals.Instance.GetUnlockedClasses())
            {
                character = DataGlobals.Instance.GetCharacterDataById(s);
                // A character qualifies with affinity above 1, no manager unlock yet, and fewer
                // than four already listed. The cap is checked before the class filter, so skipped
                // classes never take a slot.
                if (PlayerGlobals.Instance.GetAffinityPoints(s) > 1f && !PlayerGlobals.Instance.IsManagerUnlocked(s) && _availableClasses.Count < 4)
                {
                    // Characters of these eight hero classes are never offered as managers.
                    if (character.hero_class == Constants.HeroClass.Merchant ||
                        character.hero_class == Constants.HeroClass.Blacksmith ||
                        character.hero_class == Constants.HeroClass.Actor ||
                        character.hero_class == Constants.HeroClass.Actress ||
                        character.hero_class == Constants.HeroClass.Noble ||
                        character.hero_class == Constants.HeroClass.Critic ||
                        character.hero_class == Constants.HeroClass.Crier ||
                        character.hero_class == Constants.HeroClass.Pollster)
                    {
                        continue;
                    }
                    _availableClasses.Add(s);
                }
            }
        }
        
        //finally update label
        _text.text = _thisSummary;

        //expansion block
        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Sell_10_Items) && GuiGlobals.Instance.GetCurrentWorldLevel() < 6)
        {
            // The button appears only after the Sell_10_Items unlock and while the world level is
            // below 6. It is enabled when no timed event falls within the expansion delay or
            // nothing is owed; otherwise it shows a payment warning instead of the cost.
            _expand.gameObject.SetActive(true);

            if (!GuiGlobals.Instance.CheckTimeFrameEvents(PlayerGlobals.Instance.GetExpansionDelay()) || PlayerGlobals.Instance.GetOwedAmount() <= 0)
            {
                _cost.text = string.Format("Cost: {0:n0}", PlayerGlobals.Instance.GetExpansionCost());
                _expand.isEnabled = true;
            }
            else
            {
                //can't expand while a payment is upcoming
                _cost.text = string.Format("Payment Upcoming!", PlayerGlobals.Instance.GetExpansionCost());
                _expand.isEnabled = false;
            }
        }
        else
        {
            _expand.gameObject.SetActive(false);
        }

        //other shop block
        if (dayPass && PlayerGlobals.Instance.GetAllTheWorlds().Count > 1 && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Manage_Shops))
        {
            // This block needs a normal day pass, more than one world and the Manage_Shops unlock.
            // Otherwise the profit panel is hidden and _otherSummary stays empty.
            _profitTransform.gameObject.SetActive(true);

            //create other summary
            _otherSummary = "[ff9900]~Managed Shops Report~[-]\n";
            //gold stuffs
            int curG = 0;
            // allG totals earnings and tips across managed worlds and is the amount paid out
            // below. allDrops counts distinct item entries, not their quantities.
            int allG = 0;
            int allDrops = 0;

            CharacterData manager;
            SkillData skill;
            Dictionary<string, int> itemDrops = new Dictionary<string, int>();

            foreach (WorldDataObject world in PlayerGlobals.Instance.GetAllTheWorlds())
            {
                //set counters to 0
                curG = 0;
                // Drops are cleared per world; allDrops counts them for the profit label.
                itemDrops.Clear();

                // Only worlds other than the current one that have a manager are reported. The
                // popularity point at the end of the loop is still added for every world in the
                // list, including the skipped ones.
                if (world.worldId != PlayerGlobals.Instance.GetCurrentWorld() && world.manager != null)
                {
                    manager = DataGlobals.Instance.GetCharacterDataById(world.manager);
                    _otherSummary += string.Format("\n[E68F8FFF]{0}[-] ({1})\nManaged by [F2D8CD]{2}[-]\n", world.displayName, DataGlobals.Instance.GetWorldDataById(world.worldId).name, manager.name);

                    List<string> soldItemNames = new List<string>();
                    // soldItemNames is filled through the ref argument and printed as a
                    // comma-separated list, with no comma before the first name.
                    curG = PlayerGlobals.Instance.GetProfitFromWorld(world.worldId, ref soldItemNames);
                    _otherSummary += string.Format("Earnings: [B8FFC1]{0:n0}[-] Gold\n", curG);
                    allG += curG;
                    if (soldItemNames.Count > 0)
                    {
                        _otherSummary += string.Format("\n[B8FFC1]Sold Items[-]: [E68F8F]{0}[-]", soldItemNames[0]);
                    }
                    //start at 1 since the first item is already listed
                    for (int i = 1; i < soldItemNames.Count; i++)
                    {
                        _otherSummary += string.Format(", [E68F8F]{0}[-]", soldItemNames[i]);
                    }
                    _otherSummary += "\n";

                    // Only a sell skill in the get_extra_stuff category gives a bonus. With the
                    // variable money it adds a random tip; any other variable names a drop
                    // category.
                    skill = DataGlobals.Instance.GetSkillData(manager.GetSellSkill());
                    if (skill.category == "get_extra_stuff")
                    {
                        if (skill.GetVariables()[0] == "money")
                        {
                            _otherSummary += manager.gender == Constants.Gender.Male ? "His " : "Her ";
                            // The tip is added to allG, which is paid out below.
                            int tip = Random.Range(100, 500 * world.worldLevel);
                            // Unity's integer Random.Range excludes its maximum, so at world level
                            // 2 the tip is 100 to 999. The tip is counted into allG, so it is paid
                            // out with the earnings.
                            allG += tip;
                            _otherSummary += string.Format("skill earned you extra tips! You received an additional [FFD035]{0} G[-]", tip);
                        }
                        else
                        {
                            // The count passed is 0 to worldLevel * 7 inclusive, for example 0 to
                            // 14 at level 2, and each returned entry goes into storage with its
                            // quantity. An exploration point is added for every non-money bonus
                            // skill, even when nothing dropped.
                            itemDrops = PlayerGlobals.Instance.GetDroppablesByCategory(skill.GetVariables()[0], Random.Range(0, world.worldLevel * 7 + 1));
                            allDrops += itemDrops.Count;
                            if (itemDrops.Count > 0)//do items
                            {
                                _otherSummary += manager.gender == Constants.Gender.Male ? "He " : "She ";
                                _otherSummary += string.Format("also found you some extra items! You received: ");
                                foreach (KeyValuePair<string, int> entry in itemDrops)
                                {
                                    PlayerGlobals.Instance.AddItemToStorage(entry.Key, entry.Value);
                                    _otherSummary += string.Format("\n  x[E68F8F]{0}[-] [FFD035]{1}[-]", entry.Value, DataGlobals.Instance.GetEquipmentById(entry.Key).name);
                                }
                            }					    
                            
                            PlayerGlobals.Instance.AddExplorationPoints(1);
                        }
                    }

                    _otherSummary += "\n";
                }

                //increase popularity for every world
                PlayerGlobals.Instance.AddPopularityPoints(1);
            }
            // With no managed earnings, the placeholder text is shown and no gold is added.
            // Otherwise the total is credited once and the sound plays.
            if (allG <= 0)
            {
                _otherSummary += "If you assign a manager, a detailed report of your earnings from other (managed) shops appear here";
            }
            else
            {
                PlayerGlobals.Instance.AddGold(allG);
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.KACHING);
            }
            _profit.text = string.Format("[B8FFC1]{0:n0} G[-]", allG);
            if (allDrops > 0)
            {
                // The suffix is pluralised past one, so 1 gives "+1 ITEM" and 3 gives "+3 ITEMS".
                _profit.text += string.Format("\n+[FFD035]{0}[-] ITEM", allDrops);
                if (allDrops > 1)
                {
                    _profit.text += "S";
                }
            }
        }
        else { _profitTransform.gameObject.SetActive(false); }

        //show new days stuff!
        if (_availableClasses.Count > 0)
        {
            // While manager candidates exist, the player cannot start the next day or expand from
            // here; leaving through _OnBack sends them to manager selection instead.
            _expand.gameObject.SetActive(false);
            _nextDay.gameObject.SetActive(false);
        }
        else
        {
            _nextDay.gameObject.SetActive(true);
        }

        GuiGlobals.Instance.DisableWorldMapButton();
        GuiGlobals.Instance.HideUIForPuzzle();

        // The base open runs last, after every label and button state is set.
        base._OnOpen();
	}

    public override void _OnClose ()
    {
        // Restores the normal day pass for the next report, then ends the day display and clears
        // the session results that _OnOpen listed.
        this.dayPass = true;
        PlayerGlobals.Instance.DoEndDayDisplayStuff();
        PlayerGlobals.Instance.ResetSession();
        base._OnClose();
    }
	
	public override void _OnBack()
	{
        this.Close();

		// With candidates, the world is suspended for manager selection. Without them, the menu
		// mode is cleared and the shop scene is removed.
		if (_availableClasses.Count > 0)
		{
		    GuiGlobals.Instance.SuspendWorldForManagers(_availableClasses);
		}
		else
		{
		    GuiGlobals.Instance.SetMode(Constants.MenuButton.None);
		    GuiGlobals.Instance.KillShopScene();
		}
	}
}
