/*
 * Owns the follower list and broadcasts a state string to the followers. At Start it hides each
 * follower whose index is at or above m_FollowerCount and gives the rest the warrior00 sprite.
 * SetStates then writes a state to the first m_FollowerCount entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowerManager : MonoBehaviour {
	public static FollowerManager Instance;
	
	public List<FollowerScript> m_Followers;
	public int m_FollowerCount;
	
	// Use this for initialization
	void Start () {
		// With the count set to 0 here, the loop deactivates every non-null follower.
		m_FollowerCount = 0;
		Instance = this;
		for(int i = 0; i < m_Followers.Count; ++i){
			if(i >= m_FollowerCount){
				if(m_Followers[i] != null){
					m_Followers[i].gameObject.SetActive(false);
				}
			}
			else{
				CharacterObject curCharacterObject = m_Followers[i].transform.Find("Character").GetComponent<CustomerCharacterObject>();
				if(curCharacterObject != null){
					CharacterData curData = DataGlobals.Instance.GetCharacterDataById("warrior00");	
					curCharacterObject.GetComponent<tk2dSprite>().SetSprite(curData.sprite);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetStates(string state) {
		// Only the first m_FollowerCount entries are updated, and null entries are skipped.
		for(int i = 0; i < m_FollowerCount; ++i){
			if(m_Followers[i] != null) {
				m_Followers[i].m_State = state;
			}
		}
	}
}
