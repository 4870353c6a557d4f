/*
 * Spins a weapon pivot about z and then removes it. Once the total spin reaches m_MaxSpun, the
 * speed drops by a quarter on every later frame, the trail is detached, and the object is
 * destroyed 0.75 seconds later.
 */
using UnityEngine;

public class WeaponSpinner : MonoBehaviour {
	
	public float m_Speed = 360f;
	public float m_Spun;
	public float m_MaxSpun = 180f;
	protected int m_DestroyedState;
	public GameObject m_TrailObject;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		transform.localEulerAngles = new Vector3(0,0,m_Spun);
		m_Spun += m_Speed * Time.deltaTime;
		
		if(Mathf.Abs(m_Spun) >= m_MaxSpun) {
			m_Speed *= .75f;
			m_DestroyedState++;
			
		}
		// The counter is 1 only on the first frame past the limit, so the trail is detached and
		// Destroy is requested once.
		if(m_DestroyedState == 1) {
			if(m_TrailObject != null) {
				m_TrailObject.transform.parent = null;
			}
			GameObject.Destroy(gameObject,0.75f);
		}
	}
}
