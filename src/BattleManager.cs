/*
 * Runs one battle. Start fills BattleObjectManager's enemy pool to the current dungeon's enemy
 * count, and a coroutine waits for the GUI before building the dungeon's props, background and
 * ground. Update then takes one pooled enemy per spawn delay and places it to the right of the
 * last one; the final wave is the boss, and nothing spawns until the dungeon's tutorial has been
 * seen. Kills grant exploration points and healing. FinishedFight waits, shows the results, waits
 * for the current dungeon id to clear, then passes a day and returns to the world map.
 */
using UnityEngine;
using System.Collections;

public class BattleManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the most recent instance; other scripts reach the manager through it.
	/// </summary>
	public static BattleManager Instance;
	public EnemyScript m_EnemyTemplate;
	public ScenePropManager m_SceneManager;
	public GameObject m_ChestTemplate;

	float m_CurrentSpawnTimer;
	public int m_MaxEnemyNumber = 50;
	public float m_SpawnerDelay = 0.37f;
	
	/// <summary>
	/// Starts far off-screen; _SetAllProps moves it next to the hero, and each spawn shifts it
	/// further along x.
	/// </summary>
	Vector3 m_LastPositionSpawned = new Vector3(-10000, 0, 0);
	public int m_enemyWaveCount = 0;
	public int m_MaxEnemyWaveCount = 1;
	public bool m_BattleEnded = false;
	public bool m_PlayerWon = false;

    protected int _enemiesKilled = 0;
    protected GameObject _darkness;
	void Awake()
	{
		Instance = this;
        // Requires a child named "Darkness"; if none exists, reading gameObject from the null
        // result throws.
        _darkness = transform.Find("Darkness").gameObject;
    }

	// Use this for initialization
	void Start () 
	{
        Time.timeScale = 1;
        _enemiesKilled = 0; 
		// The inspector value of m_MaxEnemyNumber is replaced here, so the pool size comes from
		// the dungeon data.
		m_MaxEnemyNumber = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId()).EnemyCount;
		for( int i = 0; i < m_MaxEnemyNumber; i++ )
		{
			// Pooled enemies are created far off-screen and handed to BattleObjectManager, from
			// which Update later takes free ones.
			EnemyScript _enemyScript = GameObject.Instantiate( m_EnemyTemplate, new Vector3( -1000, -1050, 0 ), Quaternion.identity ); 
			BattleObjectManager.Instance.ReturnFreeEnemy( _enemyScript );
		}
       

        if (!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect()))
        {
            GuiGlobals.Instance.ShowCurrentDungeonTutorial();
        }

        _darkness.SetActive(false);
        StartCoroutine(_SetAllProps());
    }

    /// <summary>
    /// Filled by the coroutine; Update also fetches it if it is still null.
    /// </summary>
    DungeonData m_currentDungeonData = null;
    IEnumerator _SetAllProps()
    {
        // Polls once per frame until the GUI reports it is initialised.
        while (!GuiGlobals.Instance.IsGuiInit())
        {
            yield return null;
        }

        m_currentDungeonData = DataGlobals.Instance.GetCurrentDungeonData();
        foreach (var p in m_currentDungeonData.props)
        {
            PropProperty propProSetup = new PropProperty();
            propProSetup.SetPropProperty(p, 50, 50, 40);
            m_SceneManager.AddProp(propProSetup);
        }

        m_SceneManager.SetBackgroundTexture(m_currentDungeonData.background);
        m_SceneManager.SetGroundTexture(m_currentDungeonData.ground);
        m_SceneManager.CreateAllProps();

        // Worked example: with the hero at x = 0 this sets x = -50, so the first normal enemy
        // lands at x = -50 + 275 = 225.
        m_LastPositionSpawned = HeroScript.Instance.transform.position - new Vector3(50, 0, 5);
        // A value far above m_SpawnerDelay makes the next eligible Update spawn at once.
        m_CurrentSpawnTimer = 100;

        GuiGlobals.Instance.PlayMusic(Constants.Music.BATTLE);
    }
  
    // Update is called once per frame
    void Update () 
	{
		if(m_BattleEnded)
            return;

        if (!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect()))
        {
            return;
        }
        if (m_currentDungeonData == null)
        {
            m_currentDungeonData = DataGlobals.Instance.GetCurrentDungeonData();
        }

        m_CurrentSpawnTimer += Time.deltaTime;
		// Spawning continues while the counter is at most the maximum, so with m_MaxEnemyWaveCount
		// = 1 the counter goes 0 (normal enemy), 1 (boss), 2 (no more spawns).
		if (m_CurrentSpawnTimer > m_SpawnerDelay && m_MaxEnemyWaveCount >= m_enemyWaveCount)
        {
            var count = 1;
            var spawned = false;
            if (m_MaxEnemyWaveCount == m_enemyWaveCount)
            {//boss part
                EnemyScript _enemyScript = BattleObjectManager.Instance.GetFreeEnemy(); 
				if( _enemyScript != null )
				{
					m_LastPositionSpawned += new Vector3( 225, 0, 0 ); 
					_enemyScript.Reset(); 
					_enemyScript.transform.position = m_LastPositionSpawned;
					// After placing the enemy, this shifts it 5 units down.
					_enemyScript.transform.Translate(0, -5, 0);
                    _enemyScript.m_Boss = true;

                    var anim = _enemyScript.GetComponent<tk2dSpriteAnimator>();
                    var bossData = DataGlobals.Instance.GetEnemyDataById(m_currentDungeonData.GetBossId());
                    // Marking the boss as seen lets dungeon info text show its stats instead of
                    // "???".
                    PlayerGlobals.Instance.AddSeenEnemy(m_currentDungeonData.GetBossId());
                    tk2dSprite ts = _enemyScript.GetComponent<tk2dSprite>();
                    ts.SetSprite(ts.GetSpriteIdByName(bossData.sprite));
                    ts.color = bossData.TintColor;
                    anim.Play(bossData.animator);

                    spawned = true;
					// Boss health is taken straight from the data, so _UpdateEnemyHP reductions
					// apply only to normal enemies.
					_enemyScript.m_Life = bossData.hp;
					_enemyScript.m_MaxHealth = bossData.hp;
                    _enemyScript.m_Attack = bossData.attack;

                }
            }
            else if(m_MaxEnemyWaveCount > m_enemyWaveCount)
            {
                // count is 1, so each tick spawns at most one normal enemy.
                for (var i =0; i < count; i++)
                {
                    EnemyScript _enemyScript = BattleObjectManager.Instance.GetFreeEnemy();

                    if (_enemyScript != null)
                    {                       
                        m_LastPositionSpawned += new Vector3(275, 0, 0);
                        _enemyScript.Reset();
                        _enemyScript.transform.position = m_LastPositionSpawned;
                        _enemyScript.transform.Translate(0, -5, 0);

                        // The wave counter advances only when the pool had a free enemy; otherwise
                        // the same wave retries after the next delay.
                        spawned = true;

                        tk2dSprite ts = _enemyScript.GetComponent<tk2dSprite>();
                        tk2dSpriteAnimator anim = _enemyScript.GetComponent<tk2dSpriteAnimator>();

                        string id = m_currentDungeonData.GetRandomEnemyId();
                        PlayerGlobals.Instance.AddSeenEnemy(id);
                        EnemyData enemyData = DataGlobals.Instance.GetEnemyDataById(id);
                        ts.SetSprite(ts.GetSpriteIdByName(enemyData.sprite));
                        ts.color = enemyData.TintColor;
                        anim.Play(enemyData.animator);
                        // Life and max health each call _UpdateEnemyHP with the same input and get
                        // the same result.
                        _enemyScript.m_Life = _UpdateEnemyHP( enemyData.hp );
                        _enemyScript.m_MaxHealth = _UpdateEnemyHP( enemyData.hp );
                        _enemyScript.m_Attack = enemyData.attack;
                    }
                }
            }
            if (spawned)
            {
                m_enemyWaveCount++;
            }
			m_CurrentSpawnTimer = 0; 
		} 
    }

	/// <summary>
	/// Sums reductions from the consume power of the equipped dungeon item and subtracts them from
	/// hp, with a floor of 1. Example: hp 40 with HP_Reduce_Flat 5 and HP_Reduce_Percent 25 gives 5
	/// + RoundToInt(10) = 15, so the result is 25. A reduction of 40 or more gives 1.
	/// </summary>
	public int _UpdateEnemyHP( int hp )
	{
		int baseHp = hp;
		int hpAdjuster = 0;
		var dItem = PlayerGlobals.Instance.GetDungeonItem();
		if (dItem != null)
		{
			var eData = DataGlobals.Instance.GetEquipmentById( dItem );
			var cPower = DataGlobals.Instance.GetConsumePowerById( eData.consume_type );
			if( cPower != null )
            { 
                foreach( var effect in cPower.GetAugmentTable() )
				{
					switch( effect.Key )
					{
					case Constants.ConsumeType.HP_Reduce_Flat:
						hpAdjuster += effect.Value;
						break;
					case Constants.ConsumeType.HP_Reduce_Percent:
						hpAdjuster += Mathf.RoundToInt( hp * (effect.Value/100f) );
						break;
					}
				}
			}		
		}
		baseHp = Mathf.Max( 1, baseHp - hpAdjuster );	

		return baseHp;
	}


    /// <summary>
    /// Adds n to both the exploration points and the kill tally, then heals the hero from the
    /// dungeon item's heal-over-time effects. Example: HoT_Flat 3 plus HoT_Percent 10 with max
    /// health 80 gives 3 + 8 = 11.
    /// </summary>
    public int AddKillCount(int n = 1)
    {
        PlayerGlobals.Instance.AddExplorationPoints(n);
        _enemiesKilled += n;
		float baseHealOverTime = 0;

		var dItem = PlayerGlobals.Instance.GetDungeonItem();
		if (dItem != null)
		{
			var eData = DataGlobals.Instance.GetEquipmentById( dItem );
			var cPower = DataGlobals.Instance.GetConsumePowerById( eData.consume_type );
			if( cPower != null )
            { 
                foreach( var effect in cPower.GetAugmentTable() )
				{
					switch( effect.Key )
					{
					case Constants.ConsumeType.HoT_Flat:
						baseHealOverTime += effect.Value;
						break;
					case Constants.ConsumeType.HoT_Percent:
						baseHealOverTime += HeroScript.Instance.GetMaxHealth() * (effect.Value/100f);
						break;
					}
				}
			}		
		}

		// The sum is negated before ChangeHealth, so the heal of 11 in the example is sent as -11;
		// with no dungeon item, 0 is sent.
		baseHealOverTime = -baseHealOverTime;

		HeroScript.Instance.ChangeHealth( baseHealOverTime );
        return _enemiesKilled;
    }

    /// <summary>
    /// Kills divided by the wave maximum, e.g. 3 kills with m_MaxEnemyWaveCount 4 gives 0.75.
    /// </summary>
    public float GetPercentBattleTimeline()
    {
        return (float)_enemiesKilled / m_MaxEnemyWaveCount;
    }

    ///<summary>
    /// Determines when the battle ends
    /// params @playerWon (bool):  if the player won the battle or not
    /// <summary>
    public void FinishedFight( bool playerWon )
	{
        GuiGlobals.Instance.SetEvaluatedEvent(false);
        m_PlayerWon = playerWon;
        // Setting m_BattleEnded stops Update from spawning further enemies.
        m_BattleEnded = true;
        if (!m_PlayerWon)
        {
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.DEFEAT, 0);
        }
        StartCoroutine( FinishedSequence() );
    }
    public bool DidYouLose()
    {
        // Reports false while the battle is still running, whatever the outcome will be.
        if (m_BattleEnded)
        {
            return !m_PlayerWon;
        }
        else return false;
    }
    ///<summary>
    /// Allows time to go by before the player is shown the results
    /// screen.
    /// <summary>
    IEnumerator FinishedSequence()
    {    
        // Gives four seconds before the results are shown.
        yield return new WaitForSeconds( 4 );
        
        /* Computes the results and updates the results screen and shows results
         */
        if (m_PlayerWon)
        {
            // Loot collection and dungeon completion happen only on a win.
            InventoryScript.Instance.GetAllTheLoot();
            PlayerGlobals.Instance.CompleteCurrentDungeon();
        } 

        GuiGlobals.Instance.ShowResultsScreen(InventoryScript.Instance.ReturnAllItems(), InventoryScript.Instance.ReturnAllItems(), InventoryScript.Instance.TallyGoldEarned(), InventoryScript.Instance.ReturnAllUsedItems(), m_PlayerWon);
        // Waits frame by frame until the current dungeon id becomes null before leaving the
        // battle.
        while(PlayerGlobals.Instance.GetCurrentDungeonId() != null)
        {
            yield return null;
        }

        // After the results, one day passes, the puzzle menu and puzzle UI are hidden, the world
        // map is shown and the darkness overlay is enabled.
        PlayerGlobals.Instance.PassDays(1);
        GuiGlobals.Instance.ShowPuzzleMenu(false);
        GuiGlobals.Instance.ShowWorldMap();
        GuiGlobals.Instance.ShowPuzzleUI(false);
        _darkness.SetActive(true);

    }

	/// <summary>
	/// Plays the positive sound and spawns a chest at the location; it also spawns a copy of the
	/// pool's "Explosion" particle system there when that entry is not null.
	/// </summary>
	public void CreateChest( Vector3 thisLocation )
	{
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.POSITIVE, 1);
		GameObject.Instantiate( m_ChestTemplate, thisLocation, Quaternion.identity ); 
		ParticleSystem _particles = BattleObjectManager.Instance.m_Particles["Explosion"];
		if( _particles != null )
		{
			ParticleSystem _particle = GameObject.Instantiate( _particles, thisLocation, Quaternion.identity );
			// The particle copy's object is destroyed after 2 seconds.
			GameObject.Destroy( _particle.gameObject, 2.0f );
		}
	}

}

/// <summary>
/// A serializable pair of a name and a particle system. The private constructor keeps other code
/// from creating instances with new.
/// </summary>
[System.Serializable]
///<summary>
/// Sets particle system to object
/// <summary>
public class ParticleInfo
{
	public string m_ParticleName;
	public UnityEngine.ParticleSystem m_ParticleSystem;

	private ParticleInfo()
	{
	}
}
