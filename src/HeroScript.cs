/*
 * Runs the hero. During battle it moves along x, and once the battle ends it bounces in place
 * while alive. It also places the pets relative to itself and computes the damage, defence and
 * health changes that EnemyScript uses on each contact. Setup waits in a coroutine until the GUI
 * reports ready, then loads the character graphic, gets the pets from the GUI, opens the puzzle UI
 * and sets health from the player's HP. Attack and defence each combine the base stat, augments,
 * the dungeon item's augment table, worn gear and a player bonus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class HeroScript : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake; FollowerScript, PetScript, EnemyScript and other scripts read it.
	/// </summary>
	public static HeroScript Instance;
	public int m_Score;
	private float m_MaxSpeed = 75f;
	public float m_Health = 50f;
	public float m_MaxHealth = 50f;
	public float m_Acceleration = 100f;
	public float m_Damage = 1f;
	public float m_Defense = 1f;

	public CharacterObject m_CharacterObjectScript;
	
	private float m_Speed;
	private Camera m_thisCam;
	private float m_JumpVelocity;
	private float m_JumpSpeed = 40f;
	
	protected List<PetScript> m_Pets;
	public List<ConsumePower> m_Augments;
	
	public WeaponSpinner m_WeaponPivotTemplate;
	protected WeaponSpinner currentSpinner;

	private float initialYLoc;
	
	// Use this for initialization
	void Awake() {
		Instance = this;
		// Requires a child named Main Camera that has a Camera component; GetCamera returns it.
		m_thisCam = transform.Find("Main Camera").GetComponent<Camera>();
		m_Pets = new List<PetScript>();
		m_Augments = new List<ConsumePower>();
		m_Acceleration = Mathf.Clamp(DataGlobals.Instance.GetCurrentDungeonData().Speed,
			250, 400);
	}
	
	// Use this for initialization
	void Start () {
		// The coroutine holds back UI and health setup until the GUI has initialised.
		StartCoroutine(_WaitForPuzzle());
		initialYLoc = transform.position.y;
	}
	
	IEnumerator _WaitForPuzzle () {
		while ( !GuiGlobals.Instance.IsGuiInit() ) {
			yield return null;
		}
		
		m_CharacterObjectScript.RefreshGraphicAutomatically();
		InitPets();
		
		GuiGlobals.Instance.HideUIForPuzzle();
		GuiGlobals.Instance.ShowPuzzleMenu(true);
		GuiGlobals.Instance.ShowPuzzleUI(true);
		
		GuiGlobals.Instance.UpdateHealth(m_Health / m_MaxHealth);
		// Maximum health comes from the player's character HP, and health starts full.
		m_MaxHealth = PlayerGlobals.Instance.GetCharacterHP();
		m_Health = m_MaxHealth;
	}
	
	public Camera GetCamera() {
		return m_thisCam;
	}

	private void InitPets() {
		m_Pets = GuiGlobals.Instance.SetPuzzlePetButtons();
	}
	
	// Update is called once per frame
	void Update () {
		// Movement and pet placement are both skipped until the tutorial for the current dungeon
		// effect has been seen.
		if (!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect())) return;
		
		if (!BattleManager.Instance.m_BattleEnded) {
			// Same motion as a follower in Normal: translate first, then accelerate, capped at 75.
			transform.Translate(new Vector3(m_Speed * Time.deltaTime, 0, 0));
			m_Speed += m_Acceleration * Time.deltaTime;
			
			if (m_Speed > m_MaxSpeed) {
				m_Speed = m_MaxSpeed;
			}
		}
		else {
			// After the battle, a living hero jumps. Whenever it is falling or stopped at or below
			// its start height, it is relaunched at 40 units per second, and gravity of 100 units
			// per second squared pulls it back down.
			if (m_Health > 0) {
				if (m_JumpVelocity <= 0) {
					if (transform.position.y <= initialYLoc) {
						m_JumpVelocity = m_JumpSpeed;
					}
				}
				transform.Translate(new Vector3(0, m_JumpVelocity * Time.deltaTime, 0));
				m_JumpVelocity -= 100 * Time.deltaTime;
			}
		}
		
		PetLogic();
	}
	
	/// <summary>
	/// Places the pets in a row behind the hero. Follow pets take slots 32, 64 and so on behind the
	/// hero in list order, fetch pets go to the hero's position, and goback or cooldown pets go 150
	/// units back. Fetch pets also use up a slot, so a follow pet listed after a fetching pet still
	/// sits one slot further back.
	/// </summary>
	void PetLogic() {
		float petCount = 0;
		for (int i = 0; i < m_Pets.Count; ++i) {
            if (m_Pets[i].m_State == "follow")
            {
                m_Pets[i].SetDestination(transform.position - new Vector3((petCount + 1) * 32f, 0, 0));
                petCount += 1f;
            }
            else if (m_Pets[i].m_State == "fetch")
            {
                m_Pets[i].SetDestination(transform.position);
                petCount += 1f;
            }
            else if (m_Pets[i].m_State == "goback")
            {
                m_Pets[i].SetDestination(transform.position - new Vector3(150, 0, 0));
            }
			else if (m_Pets[i].m_State == "cooldown")
			{
				m_Pets[i].SetDestination(transform.position - new Vector3(150, 0, 0));
			}
		}
	}
	
	
	/// <summary>
	/// EnemyScript passes a negative speed here, and Update then accelerates it back toward the
	/// cap.
	/// </summary>
	public void PushBack(float setSpeed) {
		m_Speed = setSpeed;
	}
	
	/// <summary>
	/// Subtracts amount from health, so a positive amount is damage and a negative amount heals.
	/// Only healing is scaled by the dungeon item. Health_Multiplier values are summed and multiply
	/// the heal, clamped to -99..99 and skipped when the sum is zero. Each Heal_Percent entry adds
	/// that percent of the heal. Example: a heal of -10 with Heal_Percent 50 gives -10 + -5 = -15,
	/// which raises health by 15, capped at m_MaxHealth.
	/// </summary>
	public void ChangeHealth(float amount) {
		float adjustedAmount = amount;
		float multiplier = 0;
		float flatAddition = 0;
		
		string currItem = PlayerGlobals.Instance.GetDungeonItem();
		if (currItem != null && amount < 0){
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(currItem);
			ConsumePower item = DataGlobals.Instance.GetConsumePowerById(data.consume_type);
			if (item != null){
				foreach (KeyValuePair<Constants.ConsumeType, int> entry in item.GetAugmentTable()){
					switch (entry.Key){
						case Constants.ConsumeType.Health_Multiplier:
							multiplier += entry.Value;
							break;
						case Constants.ConsumeType.Heal_Percent:
							flatAddition += amount * (entry.Value / 100f);
							break;
						default:
							break;
					}
				}
			}
		}

		if (amount < 0){
			if (multiplier != 0){
				adjustedAmount = adjustedAmount * Mathf.Clamp(multiplier, -99, 99);
			}
			
			adjustedAmount += Mathf.Clamp(flatAddition, -999, 999);
		}
		
		m_Health -= adjustedAmount;
		// Health is capped at the maximum but not floored at zero; EnemyScript checks m_Health <=
		// 0 itself.
		if (m_Health >= m_MaxHealth) m_Health = m_MaxHealth;
		GuiGlobals.Instance.UpdateHealth(m_Health / m_MaxHealth);
		
		// A negative amount plays the heal sound, a positive one plays the defend sound, and zero
		// plays neither.
		if(amount<0){
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.HEAL, 0);
		}
		else if (amount > 0){
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.DEFEND, 1);
		}
	}
	
	public int GetCurrentIntHealth() {
		return Mathf.RoundToInt(m_Health);
	}
	
	/// <summary>
	/// Sums the given augment type over every ConsumePower in m_Augments, giving 0 when the list is
	/// empty.
	/// </summary>
	public int GetAugmentType(string thisType) {
		int returnInt = 0;
		foreach (ConsumePower cP in m_Augments) {
			returnInt += cP.ReturnAugmentValue(thisType);
		}
		return returnInt;
	}
	
	public float GetMaxHealth() {
		return m_MaxHealth;
	}
	
	/// <summary>
	/// The base is m_Damage plus attack augments. The dungeon item's Attack entries add to the
	/// base, and each Atk_Percent entry takes a percent of the base as accumulated so far in table
	/// order. The result is the base times the strength bonus times the summed Atk_Multiplier
	/// clamped to 1..99, plus Atk_Flat, Atk_Percent and weapon attack, clamped to 1..9999. Example:
	/// a base of 3, no item, a weapon attack of 2 and a strength bonus of 1.5 give 3 * 1.5 * 1 + 2
	/// = 6.5.
	/// </summary>
	public float GetTotalDamage() {
		float returnFloat = GetAugmentType("attack") + m_Damage;
		
		float multiplier = 0;
		float flatAddition = 0;
		
		string currItem = PlayerGlobals.Instance.GetDungeonItem();
		if (currItem != null){
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(currItem);
			ConsumePower item = DataGlobals.Instance.GetConsumePowerById(data.consume_type);
			if (item != null){
				foreach (KeyValuePair<Constants.ConsumeType, int> entry in item.GetAugmentTable()){
					switch (entry.Key){
						case Constants.ConsumeType.Attack:
							returnFloat += entry.Value;
							break;
						case Constants.ConsumeType.Atk_Multiplier:
							multiplier += entry.Value;
							break;
						case Constants.ConsumeType.Atk_Flat:
							flatAddition += entry.Value;
							break;
						case Constants.ConsumeType.Atk_Percent:
							flatAddition += returnFloat * (entry.Value / 100f);
							break;
						default:
							break;
					}
				}
			}
		}
		if (PlayerGlobals.Instance.GetSelfWeapon() != null) {
			flatAddition += PlayerGlobals.Instance.GetSelfWeaponAttack();
		}
		returnFloat = returnFloat * PlayerGlobals.Instance.GetStrBonus();
		returnFloat *= Mathf.Clamp(multiplier, 1, 99);
		returnFloat = Mathf.Clamp(returnFloat + flatAddition, 1, 9999);
		
		return returnFloat;
	}
	
	/// <summary>
	/// Defense entries add to the base, as Attack entries do in GetTotalDamage. Example: base 2,
	/// defence bonus 1, Def_Flat 3 gives 2 * 1 * 1 + 3 = 5, clamped to 0..999.
	/// </summary>
	public float GetTotalDefense() {
		float returnFloat = GetAugmentType("defense") + m_Defense;
		
		float multiplier = 0;
		float flatAddition = 0;
		
		string currItem = PlayerGlobals.Instance.GetDungeonItem();
		if (currItem != null){
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(currItem);
			ConsumePower item = DataGlobals.Instance.GetConsumePowerById(data.consume_type);
			if (item != null){
				foreach (KeyValuePair<Constants.ConsumeType, int> entry in item.GetAugmentTable()){
					switch (entry.Key){
						case Constants.ConsumeType.Def_Flat:
							flatAddition += entry.Value;
							break;
						case Constants.ConsumeType.Def_Multiplier:
							multiplier += entry.Value;
							break;
						case Constants.ConsumeType.Def_Percent:
							// Uses the base as accumulated so far, so a Defense entry reached
							// later in the table is not included in the percent.
							flatAddition += returnFloat * (entry.Value / 100f);
							break;
						case Constants.ConsumeType.Defense:
							returnFloat += entry.Value;
							break;
						default:
							break;
					}
				}
			}
		}
		if (PlayerGlobals.Instance.GetSelfArmor() != null) {
			flatAddition += PlayerGlobals.Instance.GetSelfArmorDefense();
		}
		returnFloat = returnFloat * PlayerGlobals.Instance.GetDefBonus();
		// The multiplier cap is 50, lower than attack's 99. A summed Def_Multiplier of 0 clamps to
		// 1 and leaves defence unscaled.
		returnFloat *= Mathf.Clamp(multiplier, 1, 50);
		// Defence floors at 0, while damage floors at 1.
		returnFloat = Mathf.Clamp(returnFloat + flatAddition, 0, 999);
		
		return returnFloat;
	}

	/// <summary>
	/// Empties the pet list when the hero is disabled, so PetLogic does nothing until the list is
	/// filled again.
	/// </summary>
	public void OnDisable() { m_Pets.Clear(); }

	/// <summary>
	/// Same as the follower's swing: one spinner at a time, parented 6 units above the hero, with
	/// the hit sound.
	/// </summary>
	public void SwingSword() {
		if(currentSpinner != null) {
			GameObject.Destroy(currentSpinner.gameObject);
		}
		currentSpinner = GameObject.Instantiate(m_WeaponPivotTemplate,new Vector3(0f,0f,0f),Quaternion.identity);
		currentSpinner.transform.parent = gameObject.transform;
		currentSpinner.transform.localPosition = new Vector3(0,6f,0);
		currentSpinner.transform.localEulerAngles = new Vector3(0,0,0);
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.HIT, 0);
	}
}
