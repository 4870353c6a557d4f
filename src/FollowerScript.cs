/*
 * Drives one follower through a small state machine keyed by the m_State string. Normal
 * accelerates it to the right up to a top speed, and Waiting holds it until the hero is far enough
 * ahead. Formation_HO and the battle-ended case ease it toward a slot behind the hero, and any
 * other state stops it. EnemyScript sets its speed through PushBack and calls SwingSword on
 * contact, while FollowerManager writes its state.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowerScript : MonoBehaviour {
	public int m_Score;
	private float m_MaxSpeed = 75f;
	public float m_Health = 50f;
	public float m_MaxHealth = 50f;
	public float m_Acceleration = 100f;
	public float m_Damage = 1f;
	public float m_Defense = 1f;

	public CharacterObject m_CharacterObjectScript;
	
	private float m_Speed;
	private float m_JumpVelocity;
	private float m_JumpSpeed = 40f;
	
	/// <summary>
	/// The code checks for Normal, Waiting and Formation_HO; any other value halts movement.
	/// </summary>
	public string m_State = "Normal";
	protected List<PetScript> m_Pets;
	public List<ConsumePower> m_Augments;
	public Constants.HeroClass m_class;
	public int m_FollowerValue;
	
	public WeaponSpinner m_WeaponPivotTemplate;
	protected WeaponSpinner currentSpinner;

	private float initialYLoc;
	
	// Use this for initialization
	 void Awake() {
		m_Augments = new List<ConsumePower>();
		// The dungeon speed, clamped to 250..400, replaces the inspector value.
		m_Acceleration = Mathf.Clamp(DataGlobals.Instance.GetCurrentDungeonData().Speed,
			250, 400);
	}
	
	// Use this for initialization
	void Start () {
		initialYLoc = transform.position.y;
		transform.Find("Character").GetComponent<CustomerCharacterObject>().ShowText("TOO EASY", 3.0f, false);
	}
	
	// Update is called once per frame
	void Update () {
		// Nothing moves until the tutorial for the current dungeon effect has been seen.
		if (!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect())) return;
		
		if (!BattleManager.Instance.m_BattleEnded) {
			if (m_State == "Normal") {
				transform.Translate(new Vector3(m_Speed * Time.deltaTime, 0, 0));
				// Speed is used before it is raised, so a negative push-back speed climbs back
				// through zero up to the cap of 75.
				m_Speed += m_Acceleration * Time.deltaTime;
				
				if (m_Speed > m_MaxSpeed) {
					m_Speed = m_MaxSpeed;
				}
			}
			else if (m_State == "Waiting") {
				m_Speed = 0;
				
				Vector3 distance = transform.position - HeroScript.Instance.transform.position;
				float magnitude = distance.magnitude;
				
				// Example: with an m_FollowerValue of 2, the follower waits until it is more than
				// 50 units from the hero and to the hero's left, then resumes at full speed.
				if (magnitude > m_FollowerValue * 25) {
					if (transform.position.x < HeroScript.Instance.transform.position.x) {
						m_State = "Normal";
						m_Speed = m_MaxSpeed;
					}
				}
			}
			else if (m_State == "Formation_HO") {
				// Slerp by a fixed 0.05 each frame eases the follower toward a slot
				// m_FollowerValue * 25 units left of the hero. The rate depends on frame rate.
				transform.position = Vector3.Slerp(transform.position, HeroScript.Instance.transform.position - new Vector3(m_FollowerValue * 25, 0, 0), .05f);
			}
			else {
				m_Speed = 0;
			}
		}
		else {
			transform.position = Vector3.Slerp(transform.position, HeroScript.Instance.transform.position - new Vector3(m_FollowerValue * 25, 0, 0), .05f);
		}
	}
	
	public void PushBack(float setSpeed) {
		m_Speed = setSpeed;
	}
	
	/// <summary>
	/// Destroys any swing in progress, so only one spinner exists at a time. The new spinner is
	/// parented 6 units above the follower and plays the hit sound.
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
