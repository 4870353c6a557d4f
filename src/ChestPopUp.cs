/*
 * Drops a chest sprite onto a landing height. It starts half a unit above m_EndPosition.y and
 * moves under a fixed downward acceleration while its sprite scale pulses. It then snaps to the
 * landing height and stays there.
 */
using UnityEngine;

public class ChestPopUp : MonoBehaviour {
	
	public Vector3 m_EndPosition;
	public Vector3 m_StartPosition;
	public Vector3 m_Velocity;
	
	private float m_Time;
	private float m_Scale = 1.0f;
	
	public tk2dSprite m_ChestSprite;
	
	private bool m_landed;
	
	// Use this for initialization
	void Start () {
		// Only y is reset; x and z keep the placed position.
		transform.position = new Vector3(transform.position.x, m_EndPosition.y + 0.5f, transform.position.z);
	}
	
	// Update is called once per frame
	void Update () {
		if (transform.position.y <= m_EndPosition.y) {
			transform.position = new Vector3(transform.position.x, m_EndPosition.y, transform.position.z);
			
			m_landed = true;
		}
		else {
			transform.position += m_Velocity * Time.deltaTime;
			// Gravity is 400 units per second squared. The position moves before the velocity is
			// reduced, so the first frame uses the launch velocity unchanged.
			m_Velocity += new Vector3(0, -400, 0) * Time.deltaTime;
			
			m_ChestSprite.scale = new Vector3(m_Scale, m_Scale, m_Scale);
			// Scale swings between 1.0 and 1.15, because (1 + cos) ranges over 0..2 and is
			// multiplied by 0.075. The new value is applied on the next frame.
			m_Scale = (1 + Mathf.Cos(m_Time * 7)) * 0.075f + 1.0f;
			m_Time += Time.deltaTime;
		}
	}
}
