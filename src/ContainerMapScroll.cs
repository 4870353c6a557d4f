/*
 * Shows the world map and its town buttons. On each open, it sets every town from the world data
 * and the player's progress as shown unlocked, shown locked or hidden. Town buttons call back into
 * OnClickTown or OnClickLocked. OnClickTown selects the world and opens the town map panel, and
 * several public methods forward to that panel. Tutorial messages and a delayed calendar tip are
 * chained through message callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContainerMapScroll : BaseWindow
{
    /// <summary>
    /// Unlocked town buttons, appended as they are set up in _OnOpen.
    /// </summary>
    protected List<ButtonTown> _listTowns;

    protected UIScrollView _scrollView;
    protected Transform _worldMap;
    protected ButtonTownMap _townMapPanel;
    protected UISprite _townMapGraphic;

    int _currentTownIndex;

    public override void _OnAwake()
    {
        base._OnAwake();
    }

    /// <summary>
    /// Finds child objects by path; _OnOpen depends on _worldMap and _townMapPanel being set here.
    /// </summary>
    public override void _OnStart()
    {
        _listTowns = new List<ButtonTown>();
        _scrollView = transform.Find("Panel_Mapscroll").GetComponent<UIScrollView>();
        _worldMap = _scrollView.transform.Find("WorldMap");
        _townMapPanel = transform.Find("Panel_TownMap").GetComponent<ButtonTownMap>();
        _townMapGraphic = _townMapPanel.transform.Find("Graphic").GetComponent<UISprite>();


        base._OnStart();
    }

    public override void _OnOpen()
    {
        foreach(KeyValuePair<string, WorldData> pair in DataGlobals.Instance.GetWorlds())
        {
            // Each world key must match the name of a child under WorldMap; worlds with no such
            // child are skipped.
            Transform town = _worldMap.Find(pair.Key);
            WorldData data = pair.Value;
            if(town != null)
            {
                if(PlayerGlobals.Instance.IsWorldUnlocked(pair.Key))
                {
                    ButtonTown button = town.GetComponent<ButtonTown>();
                    button.UpdateInformation(data.name, data.desc, data.sprite, data.category, OnClickTown);
                    // Inserting at Count appends the button to the end of the list.
                    _listTowns.Insert(_listTowns.Count, button);
                    PlayerGlobals.Instance.AddUnlockedClasses(data.GetAllCustomers());
                    town.gameObject.SetActive(true);

                    // A world whose tutorial is unseen is always marked new. Only "forest00" also
                    // gets an overlay message; any other key clears msg, so nothing is shown.
                    if(!PlayerGlobals.Instance.HasSeenTutorial(pair.Key))
                    {
                        button.SetNew(true);
                        string msg = pair.Key;
                        switch(pair.Key)
                        {
                            case "forest00":
                                msg = "You ended up in some generic world map!\nClick on where the [B7FFC1]arrow[-] is pointing to to enter the Forest Area";
                                break;
                            default:
                                msg = string.Empty;
                                break;
                        }

                        if(msg != string.Empty)
                        {
                            GuiGlobals.Instance.ShowMessageOverlay(msg);
                        }

                    }
                    else
                    {
                        // Dungeon and cave towns are new only if some dungeon in them is unbeaten
                        // and its unlock quest is done.
                        if(data.category == "dungeon" || data.category == "cave")
                        {
                            bool isNew = false;
                            foreach(string id in data.GetDungeons())
                            {
                                if(!PlayerGlobals.Instance.HasBeatenDungeon(id) && PlayerGlobals.Instance.IsQuestUnlocked(DataGlobals.Instance.GetDungeonDataById(id).unlock))
                                {
                                    isNew = true;
                                    break;
                                }
                            }

                            button.SetNew(isNew);
                        }
                        else if(data.category == "park")
                        {
                            // A park town stays visible only once its shop unlock quest is done.
                            // On the first such open it shows the park tutorial once, then marks
                            // it complete.
                            if(PlayerGlobals.Instance.IsQuestUnlocked(data.shop_unlock))
                            {
                                if(!PlayerGlobals.Instance.HasSeenTutorial("park00"))
                                {
                                    GuiGlobals.Instance.ShowMessageOverlay("You've made a friend! The Common Park is now accessible. Click on the park icon and hang out with someone to learn more about them!");
                                    PlayerGlobals.Instance.CompleteTutorial("park00");
                                    button.SetNew(true);
                                }
                                else if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_King))
                                {
                                    button.SetNew(true);
                                }
                                else if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Queen))
                                {
                                    button.SetNew(true);
                                }
                                else if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_4))
                                {
                                    button.SetNew(true);
                                }
                                else if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) && PlayerGlobals.Instance.HasEnoughGold(500000L))
                                {
                                    button.SetNew(true);
                                }
                                else
                                {
                                    button.SetNew(false);
                                }
                            }
                            else
                            {
                                town.gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            button.SetNew(false);
                        }
                    }

                    // Shown on every open until the first dungeon tutorial is seen; closing it
                    // chains into the calendar tip.
                    if(data.category == "shop" && !PlayerGlobals.Instance.HasSeenFirstDungeonTutorial())
                    {
                        GuiGlobals.Instance.ShowLessSimpleMessage("You've unlocked a town! You can purchase a shopfront in towns to start selling your wares.\n" +
                            "To get more items, you can visit available dungeons. Visiting a dungeon takes up one day.", "village00", "Shop Information", true, _ShowCalendarTip);
                    }
                }
                else if(data.prerequisite != null)
                {
                    WorldData prerequisiteData = DataGlobals.Instance.GetWorldDataById(data.prerequisite);
                    if(PlayerGlobals.Instance.IsQuestUnlocked(prerequisiteData.unlock))
                    {
                        UnlockData unlockData = DataGlobals.Instance.GetUnlockData(data.unlock);
                        if(unlockData == null)
                        {
                            // Skips only this world; later worlds, the special event text and
                            // base._OnOpen still run.
                            continue;
                        }

                        string desc = unlockData.desc;
                        // A set shop unlock replaces the description with that unlock's text.
                        if(data.shop_unlock != Constants.UnlockId.None)
                        {
                            desc = DataGlobals.Instance.GetUnlockData(data.shop_unlock).desc;
                        }

                        ButtonTown button = town.GetComponent<ButtonTown>();
                        // Locked towns route clicks to OnClickLocked instead of OnClickTown.
                        button.UpdateInformation(data.name, desc, data.sprite, data.category, OnClickLocked);
                        button.SetLocked(true);
                    }
                    else
                    {
                        town.gameObject.SetActive(false);
                    }
                }
                else
                {
                    town.gameObject.SetActive(false);
                }
            }
        }

        PlayerGlobals.Instance.TriggerSpecialEventText();
   
        base._OnOpen();

        // On a day whose event is an ending, the screen goes black and the town map panel opens
        // straight into the shop ending through a transition.
        if(GuiGlobals.Instance.GetTodaysEvent() != null && GuiGlobals.Instance.GetTodaysEvent().EventType == Constants.EventCategory.Ending)
        {
            GuiGlobals.Instance.ShowBlack();
            _townMapPanel.Open();
            GuiGlobals.Instance.ShowTransition3(_townMapPanel.LoadShopEnd);
        }
    }

    protected void _ShowCalendarTip()
    {
        StartCoroutine(_ShowCalendarTipDelay());
    }

    /// <summary>
    /// Waits 0.1 seconds, counted in scaled game time. The tip is then shown only if it is unseen
    /// and the first dungeon tutorial has been seen.
    /// </summary>
    private IEnumerator _ShowCalendarTipDelay()
    {
        yield return new WaitForSeconds(0.1f);

        if(!PlayerGlobals.Instance.HasSeenCalendarTip() && PlayerGlobals.Instance.HasSeenFirstDungeonTutorial())
        {
            GuiGlobals.Instance.ShowLessSimpleMessage("TIP: You can click on the date above to see upcoming events and plan accordingly. Be aware of payment deadlines!", "Tut_Calendar", "Calendar Information", true);
        }
    }

    /// <summary>
    /// Completing the world's tutorial here means the next _OnOpen takes the seen-tutorial branch
    /// for this town. The panel graphic uses the world's dungeon background.
    /// </summary>
    public void OnClickTown(string id)
    {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false);
        WorldData data = DataGlobals.Instance.GetWorldDataById(id);
        PlayerGlobals.Instance.SetCurrentWorld(id);
        PlayerGlobals.Instance.CompleteTutorial(id);
        _townMapGraphic.spriteName = data.background_dungeon;
        _townMapPanel.Open();
    }

    /// <summary>
    /// These forwarding methods do nothing if the town map panel was not found in _OnStart.
    /// </summary>
    public void UpdatePrepareBuffText()
    {
        if (_townMapPanel != null)
        {
            _townMapPanel.UpdatePrepareBuffText();
        }
    }

    public void UpdatePrepareBeltText()
    {
        if (_townMapPanel != null)
        {
            _townMapPanel.UpdatePrepareBeltText();
        }
    }

    public void AddCompanion(string id)
    {
        if (_townMapPanel != null)
        {
            _townMapPanel.AddCompanion(id);
        }
    }

    /// <summary>
    /// These two forward without a null check, so they need _OnStart to have run.
    /// </summary>
    public void ForceFirstDungeon()
    {
        _townMapPanel.ForceFirstDungeon();
    }

    public string GetShopName()
    {
        return _townMapPanel.GetShopName();
    }

    /// <summary>
    /// Finds the town under WorldMap with the same lookup _OnOpen uses for world keys, and closes
    /// that button.
    /// </summary>
    public void OnClickLocked(string id)
    {
        Transform town = _worldMap.Find(id);
        ButtonTown button = town.GetComponent<ButtonTown>();
        button.Close();
    }

    public override void _OnClose()
    {
        base._OnClose();
    }
}
