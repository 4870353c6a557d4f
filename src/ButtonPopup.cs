/*
 * Extends ButtonReveal with a reward panel. SetRewardInfo loads a reward's sprite and amount and
 * shows the panel. The _OnShow hook then acts on that reward by category and rewrites the label.
 * Show(reward) runs SetRewardInfo before calling the base Show.
 */
using UnityEngine;

public class ButtonPopup : ButtonReveal 
{
	protected GameObject _rewardGO;
	protected UILabel _amount;
	protected UISprite _graphic;
	protected string _rewardId;
	
	public override void _OnAwake()
	{
		// The base hook runs first, before the reward children are looked up.
		base._OnAwake();

		_rewardGO = this.transform.Find("Reward").gameObject;

		Transform trans = _rewardGO.transform;
		
		_graphic = trans.Find("Graphic").GetComponent<UISprite>();
		_amount = trans.Find("Amount").GetComponent<UILabel>();

		// The panel stays hidden until SetRewardInfo runs, and _OnShow checks it before giving
		// anything.
		_rewardGO.SetActive(false);
	}
	
	public override void _OnShow()
	{
		if(_rewardId != null)
		{
			if(_rewardGO.activeSelf)
			{
				RewardData data = DataGlobals.Instance.GetRewardData(_rewardId);
				
				int amount = data.GetAmount();
				string name = data.GetName();
				
				if(data.GetCategory() == Constants.RewardCategory.Exp)
				{
					// Only the id "gold" is handled, matched case-insensitively. Any other Exp id
					// gives nothing and keeps the plain amount label.
					switch(data.GetId().ToLower())
					{
					case "gold":
						PlayerGlobals.Instance.AddGold(amount);
						break;
					}
				}
				else if(data.GetCategory() == Constants.RewardCategory.Equipment)
				{
					EquipmentData c = DataGlobals.Instance.GetEquipmentById(data.GetId());
					// A missing equipment is only reported, and nothing is given.
					if(c == null)
					{
						HelperGlobals.Instance.SendMessage(string.Format("Equipment data NULL for {0}", data.GetId()), Constants.DebugType.Error);
					}
					else
					{
						name = c.name;
						
						PlayerGlobals.Instance.AddItemToStorage(data.GetId(), amount);
						
						_amount.text = string.Format("[FFD035]{0}[-] x{1} Received", name, amount);
					}
				}
				else if(data.GetCategory() == Constants.RewardCategory.Fixture)
				{
					// A fixture is only named here, and nothing is added to the player.
					name = DataGlobals.Instance.GetFixtureById(data.GetId()).name;
					_amount.text = string.Format("[FFD035]{0}[-] Unlocked", name);
				}
				else if(data.GetCategory() == Constants.RewardCategory.Recipe)
				{
					name = DataGlobals.Instance.GetRecipeData(data.GetId()).name;
					PlayerGlobals.Instance.AddRecipe(data.GetId());
					_amount.text = string.Format("[FFD035]{0}[-] Learned", name);
				}
				else if(data.GetCategory() == Constants.RewardCategory.Outfit)
				{
					name = DataGlobals.Instance.GetDecorationData(data.GetId()).name;
					PlayerGlobals.Instance.AddOutfit(data.GetId());
					_amount.text = string.Format("[FFD035]{0}[-] Obtained", name);
				}
				else if(data.GetCategory() == Constants.RewardCategory.Bag)
				{
					name = DataGlobals.Instance.GetProductData(data.GetId()).name;
					PlayerGlobals.Instance.AddBag(data.GetId());
					_amount.text = string.Format("[FFD035]{0}[-] Acquired", name);
				}
				else if(data.GetCategory() == Constants.RewardCategory.Dungeon)
				{
					// Unlocks every customer class that the world lists, and shows a fixed label.
					PlayerGlobals.Instance.AddUnlockedClasses(DataGlobals.Instance.GetWorldDataById(data.GetId()).GetAllCustomers());
					_amount.text = "New world unlocked";
				}
			}
		}
	}
	
	public void Show(string reward)
	{
		SetRewardInfo(reward);
		
		Show(false, 2.5f);
	}
	
	public void SetRewardInfo(string rewardId)
	{
		_rewardId = rewardId;
		
		RewardData data = DataGlobals.Instance.GetRewardData(_rewardId);
		
		_graphic.spriteName = data.GetSprite();
		_graphic.MakePixelPerfect();
		// The raw amount shows until _OnShow replaces it for categories that set their own label.
		_amount.text = data.GetAmount().ToString();
		
		_rewardGO.SetActive(true);
	}
}
