using UnityEngine;

public class HealthLostOscilate : MonoBehaviour {
	
	public UISlider m_Slider;
	
	public float m_timer = 0;

	// Use this for initialization
	void Start(){
	}

	// Update is called once per frame
	void Update(){
		m_timer += Time.deltaTime;
		// Keeps the timer bounded; alpha pulses between 0 and 1.
		if(m_timer >= 6.28f){
			m_timer -= 6.28f;
		}
		m_Slider.alpha = 0.5f + 0.5f * Mathf.Sin(m_timer * 20);
	}
}
