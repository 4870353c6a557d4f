/*
 * Lays out decorative props across a stretch of x. Each PropProperty added through AddProp gives a
 * sprite name, a spacing and a jitter range. CreateAllProps then places copies of a prefab from
 * the start location toward the end location. Callers set the start and end locations, and the
 * background and ground sprites, before the props are created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PropProperty {
	public string m_SpriteName = "Forest_prop2";
	/// <summary>
	/// Distance along x between successive props. At zero or below the cursor never advances, so
	/// only m_MaxEachPropCount ends the loop.
	/// </summary>
	public float m_IntervalSpace = 10f;
	public float m_IntervalVariance_x;
	public float m_IntervalVariance_z;
	
	public void SetPropProperty(string sprite, float intervalSpace, float varianceX, float varianceZ) {
		m_SpriteName = sprite;
		m_IntervalSpace = intervalSpace;
		m_IntervalVariance_x = varianceX;
		m_IntervalVariance_z = varianceZ;
	}
}

public class ScenePropManager : MonoBehaviour {
	
	public tk2dTiledSprite m_BackgroundTexture;
	public tk2dTiledSprite m_GroundTexture;
	public tk2dSprite m_PropPrefab;
	
	private List<PropProperty> m_Props = new List<PropProperty>();
	
	private float m_StartLoc = -200.0f;
	private float m_EndLoc = 3000.0f;
	/// <summary>
	/// Caps the instances per prop type, which bounds the loop whatever the spacing is.
	/// </summary>
	private int m_MaxEachPropCount = 100;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void AddProp(PropProperty thisProperty) {
		m_Props.Add(thisProperty);
	}
	
	public void SetStartLoc(float startLoc){ m_StartLoc = startLoc; }
	public void SetEndLoc(float endLoc) { m_EndLoc = endLoc; }
	
	public void SetBackgroundTexture(string textureName){
		// Looks the sprite up by name in the tiled sprite's own collection.
		m_BackgroundTexture.SetSprite(m_BackgroundTexture.GetSpriteIdByName(textureName));
	}
	
	public void SetGroundTexture(string textureName){
		m_GroundTexture.SetSprite(m_GroundTexture.GetSpriteIdByName(textureName));
	}
	
	public void CreateAllProps() {
		foreach (PropProperty prop in m_Props) {
			
			float startCursor = m_StartLoc;
			
			// Example: a start of -200, an end of 3000 and a spacing of 10 would give 320
			// positions, but the cap of 100 stops the loop with the last prop at x = 790.
			for (int i = 0; startCursor < m_EndLoc && i < m_MaxEachPropCount; ++i) {
				
				float varianceX = UnityEngine.Random.Range(-prop.m_IntervalVariance_x, prop.m_IntervalVariance_x);
				float varianceZ = UnityEngine.Random.Range(-prop.m_IntervalVariance_z, prop.m_IntervalVariance_z);
				// Depth jitter is centred on z = 60, and every prop sits at y = -30.
				varianceZ += 60;
				
				// Jitter shifts each instance but not the cursor, so offsets do not build up along
				// the row.
				tk2dSprite propInstance = GameObject.Instantiate(m_PropPrefab, new Vector3(startCursor + varianceX, -30, varianceZ), Quaternion.identity);
				propInstance.SetSprite(propInstance.GetSpriteIdByName(prop.m_SpriteName));
				
				startCursor += prop.m_IntervalSpace;
			}
		}
	}
}
