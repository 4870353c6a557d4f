using UnityEngine;

public class SceneObjectScrollScript : MonoBehaviour {
	
	public float m_TranslateDistance;
	public float m_DistanceThreshold;
	private Transform m_heroTransform; 

	// Use this for initialization
	void Start () {
		m_heroTransform = HeroScript.Instance.transform;
	}
	
	// Update is called once per frame
	void Update () {
		// When the hero is more than m_DistanceThreshold ahead, the object jumps forward by
		// m_TranslateDistance, at most once per frame.
		if(m_heroTransform.position.x - transform.position.x > m_DistanceThreshold){
			transform.position += new Vector3(m_TranslateDistance, 0, 0);
		}
	}
}
