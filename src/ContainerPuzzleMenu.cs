using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battle's pet bar: one button per active pet. Using a pet sends it to fetch its power, which
/// joins the hero's augments, and keeps the button off until the pet has cooled down.
/// </summary>
public class ContainerPuzzleMenu : BaseWindow
{
	public GameObject PetButton;
	public GameObject PetGraphic;

	private UIGrid _grid;
	private List<PetScript> _pets = new List<PetScript>();

	public override void _OnAwake()
	{
		_grid = transform.Find("Grid").GetComponent<UIGrid>();
		base._OnAwake();
		_backButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Creates the active pets beside the hero with their buttons, and returns the pets for the hero
	/// to lead.
	/// </summary>
	public List<PetScript> SetPuzzlePetButtons()
	{
		_ClearPets();
		foreach (string id in PlayerGlobals.Instance.GetActivePets())
		{
			PetData data = DataGlobals.Instance.GetPetDataById(id);
			if (data == null)
			{
				continue;
			}
			GameObject petObject = Instantiate(PetGraphic, HeroScript.Instance.transform.position, Quaternion.identity);
			petObject.name = id;
			PetScript pet = petObject.GetComponent<PetScript>();
			pet.SetPower(data.power);

			GameObject child = NGUITools.AddChild(_grid.gameObject, PetButton);
			child.name = id;
			ButtonPetUse button = child.GetComponent<ButtonPetUse>();
			button.transform.Find("Label").GetComponent<UILabel>().text = string.Format("{0}: {1} ({2}s)", data.name, pet.GetPower(), pet.GetCooldown());
			button.thisPet = pet;
			button.thisPower = pet.GetPower();
			pet._thisButton = button;
			_AddClick(button, "_OnPetClick", button);
			_pets.Add(pet);
		}
		_grid.Reposition();
		return new List<PetScript>(_pets);
	}

	private void _OnPetClick(ButtonPetUse button)
	{
		if (button.thisPet.m_Used || BattleManager.Instance.m_BattleEnded)
		{
			return;
		}
		button.isEnabled = false;
		button.thisPet.UsePet();
		ConsumePower power = DataGlobals.Instance.GetConsumePowerById(button.thisPower);
		if (power != null)
		{
			HeroScript.Instance.m_Augments.Add(power);
			// as with a belt item, entries other than attack and defense heal by their value
			foreach (KeyValuePair<Constants.ConsumeType, int> entry in power.GetAugmentTable())
			{
				if (entry.Key != Constants.ConsumeType.Attack && entry.Key != Constants.ConsumeType.Defense)
				{
					HeroScript.Instance.ChangeHealth(-entry.Value);
				}
			}
		}
	}

	private void _ClearPets()
	{
		foreach (PetScript pet in _pets)
		{
			if (pet != null)
			{
				Destroy(pet.gameObject);
			}
		}
		_pets.Clear();
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
	}

	public override void _OnClose()
	{
		_ClearPets();
		base._OnClose();
	}
}
