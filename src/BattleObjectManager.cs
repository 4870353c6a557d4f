/*
 * Keeps a pool of inactive enemies and a name-to-particle lookup for the battle scene.
 * GetFreeEnemy takes an enemy from the queue and activates it, and ReturnFreeEnemy deactivates an
 * enemy and puts it back, so the queue holds only idle enemies. The active count is
 * BattleManager's maximum minus the queue length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleObjectManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake; EnemyScript reaches the pool and the particles through it.
	/// </summary>
	public static BattleObjectManager Instance;
	
	public Queue<EnemyScript> m_EnemyQueue = new Queue<EnemyScript>();
	public List<ParticleInfo> m_Particleinfos;
	public Dictionary<string, ParticleSystem> m_Particles = new Dictionary<string, ParticleSystem>();
	
	// Use this for initialization
	void Awake () {
		Instance = this;
		for (int i = 0; i < m_Particleinfos.Count; ++i) {
			// Dictionary.Add throws on a repeated key, so each entry in m_Particleinfos needs a
			// distinct particle name.
			m_Particles.Add(m_Particleinfos[i].m_ParticleName, m_Particleinfos[i].m_ParticleSystem);
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public EnemyScript GetFreeEnemy() {
		if (m_EnemyQueue.Count > 0) {
			EnemyScript thisEnemy = m_EnemyQueue.Dequeue();
			thisEnemy.gameObject.SetActive(true);
			return thisEnemy;
		}
		// Returns null when the queue is empty, so callers must check the result.
		return null;
	}
	
	public int GetNumberOfActiveEnemies() {
		// Example: a maximum of 10 with 3 enemies queued gives 7. The result assumes every pooled
		// enemy is either queued or active.
		return BattleManager.Instance.m_MaxEnemyNumber - m_EnemyQueue.Count;
	}
	
	public void ReturnFreeEnemy(EnemyScript thisEnemy) {
		thisEnemy.gameObject.SetActive(false);
		m_EnemyQueue.Enqueue(thisEnemy);
	}
}
