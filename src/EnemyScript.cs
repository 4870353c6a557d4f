/*
 * Moves an enemy and resolves its contacts with the hero or a follower. Each contact while the
 * enemy is alive deals the hero's total damage to it. If the enemy survives, it pushes the
 * attacker back, and it also hits back when the attacker is the hero. If it dies, it is flung away
 * spinning, reports the kill or the boss win to the managers, and after two seconds returns itself
 * to BattleObjectManager's pool. Reset restores the fields a pooled enemy needs before reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyScript : MonoBehaviour {
	
	/// <summary>
	/// Degrees added to the z rotation each frame, not per second, because Update does not scale it
	/// by deltaTime.
	/// </summary>
	private float m_RotationSpeed;
	private float m_Rotation;
	public Vector3 m_Velocity = new Vector3(0, 0, 0);
	
	//States
	public bool m_Dead;
	/// <summary>
	/// A boss death ends the fight and spawns a chest instead of counting a kill.
	/// </summary>
	public bool m_Boss;
	
	//Attributes
	public float m_Life = 5f;
	public float m_MaxHealth = 5f;
	public float m_Attack = 2f;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(m_Velocity * Time.deltaTime);
		transform.Rotate(new Vector3(0, 0, m_RotationSpeed));
	}
	
	/// <summary>
	/// Puts the enemy far off-screen and at rest. m_Life goes back to 5, while m_MaxHealth and
	/// m_Attack are left unchanged.
	/// </summary>
	public void Reset() {
		m_Velocity = new Vector3(0, 0, 0);
		transform.position = new Vector3(-1000, -1050, 0);
		transform.eulerAngles = new Vector3(9, 0, 0);
		m_Rotation = 0.0f;
		m_RotationSpeed = 0;
		m_Dead = false;
		m_Life = 5f;
		m_Boss = false;
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.tag == "PlayerTag") {
			// m_Dead stops a dying enemy, which keeps moving through the scene, from taking more
			// hits or giving its rewards twice.
			if (!m_Dead) {
				HeroScript.Instance.SwingSword();
				// Indexing a missing key throws KeyNotFoundException before the null check runs,
				// so the lookup must contain Slash_00.
				ParticleSystem slashParticle = BattleObjectManager.Instance.m_Particles["Slash_00"];
				if (slashParticle != null) {
					ParticleSystem emitter = GameObject.Instantiate(slashParticle, transform.position, Quaternion.identity);
					Destroy(emitter.gameObject, 2f);
				}
				// Damage is rounded and clamped to 1..9999, so every hit removes at least one
				// life. Example: a total damage of 2.6 rounds to 3.
				int tempDamage = Mathf.RoundToInt(HeroScript.Instance.GetTotalDamage());
				tempDamage = Mathf.Clamp(tempDamage, 1, 9999);
				m_Life -= tempDamage;
				
				Vector3 textPos = transform.position + new Vector3(0f, 5f, 0f);
				GuiGlobals.Instance.ShowBattleText(tempDamage.ToString(), textPos, Color.yellow, 1.0f);
				
				if (m_Life <= 0) {
					m_Dead = true;
					FollowerManager.Instance.SetStates("Waiting");
					
					// The death launch sends the enemy forward 100..200 on x, up 50..100 on y and
					// -300..300 on z. These values are in local space, because Update moves it
					// with Translate.
					m_Velocity = new Vector3(UnityEngine.Random.Range(100f, 200f), 
											 UnityEngine.Random.Range(50f, 100f), 
											 UnityEngine.Random.Range(-300f, 300f));
					m_RotationSpeed = UnityEngine.Random.Range(35, 75);
					
					if (!m_Boss) {
						PuzzlePieceManager.Instance.TryCreatingNewLoot();
						BattleManager.Instance.AddKillCount(1);
					}
					else if (m_Boss) {
						BattleManager.Instance.FinishedFight(true);
						BattleManager.Instance.CreateChest(transform.position);
						FollowerManager.Instance.SetStates("Formation_HO");
						PlayerGlobals.Instance.AddExplorationPoints(1);
					}
					
					// After 2 seconds the coroutine hands the enemy back to the pool, which
					// deactivates it.
					StartCoroutine(PutMeBack(2f));
				}
				else {
					HeroScript heroScript = other.GetComponent<HeroScript>();
					// The push grows with the number of followers. Example: with 2 followers the
					// hero's speed is set to -120, so it moves backward until its acceleration
					// brings it forward again.
					heroScript.PushBack(-50 - 35 * FollowerManager.Instance.m_FollowerCount);
					
					// Example: an attack of 2 against a defence of 5 gives -3, which is clamped up
					// to 1, so the hero loses at least one health per hit.
					float enemyDamage = m_Attack - HeroScript.Instance.GetTotalDefense();
					enemyDamage = Mathf.Clamp(Mathf.RoundToInt(enemyDamage), 1, 9999);
					
					Vector3 textPosA = heroScript.transform.position + new Vector3(0f, 5f, 0f);
					GuiGlobals.Instance.ShowBattleText(enemyDamage.ToString(), textPosA, Color.red, 1.0f);
					
					if (enemyDamage < 0) enemyDamage = 0;
					// ChangeHealth subtracts a positive amount, so this lowers the hero's health.
					heroScript.ChangeHealth(enemyDamage);
					// At zero health or below the fight ends as a loss and the followers are set
					// to Dead.
					if (heroScript.m_Health <= 0) {
						BattleManager.Instance.FinishedFight(false);
						FollowerManager.Instance.SetStates("Dead");
					}
				}
			}
		}
		else if (other.tag == "FollowerTag") {
			if (!m_Dead) {
				// A collider tagged FollowerTag that has no FollowerScript is ignored.
				FollowerScript followerScript = other.GetComponent<FollowerScript>();
				
				if (followerScript != null) {
					followerScript.SwingSword();
					ParticleSystem slashParticle = BattleObjectManager.Instance.m_Particles["Slash_00"];
					if (slashParticle != null) {
						ParticleSystem emitter = GameObject.Instantiate(slashParticle, transform.position, Quaternion.identity);
						Destroy(emitter.gameObject, 2f);
					}
					
					// Follower hits use the hero's total damage, not the follower's own m_Damage.
					int tempDamage = Mathf.RoundToInt(HeroScript.Instance.GetTotalDamage());
					tempDamage = Mathf.Clamp(tempDamage, 1, 9999);
					m_Life -= tempDamage;
					
					Vector3 textPos = transform.position + new Vector3(0f, 5f, 0f);
					GuiGlobals.Instance.ShowBattleText(tempDamage.ToString(), textPos, Color.yellow, 1.0f);
					
					if (m_Life <= 0) {
						FollowerManager.Instance.SetStates("Waiting");
						m_Dead = true;
						
						m_Velocity = new Vector3(UnityEngine.Random.Range(100f, 200f), 
												 UnityEngine.Random.Range(50f, 100f), 
												 UnityEngine.Random.Range(-300f, 300f));
						m_RotationSpeed = UnityEngine.Random.Range(35, 75);
						
						if (!m_Boss) {
							PuzzlePieceManager.Instance.TryCreatingNewLoot();
							BattleManager.Instance.AddKillCount(1);
						}
						else if (m_Boss) {
							BattleManager.Instance.FinishedFight(true);
							BattleManager.Instance.CreateChest(transform.position);
							
							PlayerGlobals.Instance.AddExplorationPoints(1);
							FollowerManager.Instance.SetStates("Formation_HO");
						}
						
						StartCoroutine(PutMeBack(2f));
					}
					else {
						// A surviving enemy only pushes the follower back; followers take no
						// damage here.
						followerScript.PushBack(-50 - 35 * FollowerManager.Instance.m_FollowerCount);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The wait is in scaled time, and the enemy keeps flying and spinning until it is returned.
	/// </summary>
	IEnumerator PutMeBack(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		BattleObjectManager.Instance.ReturnFreeEnemy(this);
	}
}
