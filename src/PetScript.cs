/*
 * Moves a pet toward a destination that HeroScript.PetLogic sets each frame from the pet's
 * m_State, and runs the pet's use cycle. UsePet moves the state through fetch, goback and cooldown
 * on timers, then back to follow, and re-enables the pet's button. SetPower and SetCooldown store
 * values for that cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetScript : MonoBehaviour {
	private GameObject m_Hero;
	private Vector3 m_FinalDestination = new Vector3(0, 0, 0);
	
	public bool m_Used;
	private string _power;
	private float _cooldown = 25;
	
	public string m_State = "follow";
	
	public UIButton _thisButton;
	
	// Use this for initialization
	void Start () {
		 m_Hero = HeroScript.Instance.gameObject;
		 m_FinalDestination = transform.position;
		 
		tk2dSpriteAnimator animator = this.GetComponent<tk2dSpriteAnimator>();
		// Starting on a random frame from 0 to 3 keeps the pets from animating in step.
		animator.PlayFromFrame(UnityEngine.Random.Range(0, 4));
	}
	
	// Update is called once per frame
	void Update () {
		if (m_State == "goback") {
			// The sprite is flipped on x while the pet heads back.
			transform.localScale = new Vector3(-1, 1, 1);
		}
		else {
			transform.localScale = new Vector3(1, 1, 1);
		}
			// Eases toward the destination by a fixed 0.05 each frame, so the rate depends on
			// frame rate.
			transform.position = Vector3.Slerp(transform.position, m_FinalDestination, .05f);

	}
	
	public void SetDestination(Vector3 newDestination) {
		m_FinalDestination = newDestination;
	}
	
	public void UsePet () {
		m_Used = true;
		StartCoroutine(UseSequence());
	}
	
	public void SetPower(string power){
		_power = power;
	}
	
	public string GetPower() {
		return _power;
	}
	
	public void SetCooldown(float cooldown){
		_cooldown = cooldown;
	}
	
	public float GetCooldown() {
		return _cooldown;
	}
	
	IEnumerator UseSequence()
    {
        m_State = "fetch";
        yield return new WaitForSeconds(1f);
        m_State = "goback";
        yield return new WaitForSeconds(1f);
		m_State = "cooldown";
		// The cooldown is read when this step starts: 25 seconds unless SetCooldown changed it.
		yield return new WaitForSeconds(_cooldown);
		m_State = "follow";
		m_Used = false;
		// _thisButton must be assigned; this code re-enables the button but never disables it.
		_thisButton.isEnabled = true;
    }
	
}
