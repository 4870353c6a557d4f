using UnityEngine;

public class SortingLayerSet : MonoBehaviour {
	
	public string m_SortingLayerName;
	public int m_SortingOrder;

	// Use this for initialization
	void Start () {
		// Needs a TrailRenderer on the same object; the values apply once in Start.
		TrailRenderer trail = GetComponent<TrailRenderer>();
		trail.sortingLayerName = m_SortingLayerName;
		trail.sortingOrder = m_SortingOrder;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
