/*
 * Scrolls the object from its start position at xSpeed and ySpeed units per second. Each time it
 * passes a threshold it jumps back by a whole set of panels, which makes tiled panels look
 * endless.
 */
using UnityEngine;

public class ScrollingScript : MonoBehaviour
{
	private float xValue = 0;
	private float yValue = 0;
	public float xSpeed = 50;
	public float ySpeed = 50;
	public float xSize = 640;
	public float ySize = 320;
	
	Vector3 originalLoc = new Vector3(0,0,0); 
	public float numXPanels = 2;
	public float numYPanels = 2;

    //---------------------------------------------------------------------
    // Monobehaviour methods
    //---------------------------------------------------------------------

	void Start(){
		originalLoc = transform.localPosition;
	}

    void Update ()
    {
		xValue += xSpeed * Time.deltaTime;
		yValue += ySpeed * Time.deltaTime;
		if(transform.localPosition.x >= (xSize))
		{
			// With xSize 640 and two panels, reaching x 640 moves it back by 1280.
			xValue -= numXPanels * xSize;
		}
		// The vertical threshold is 1.5 panel heights, for example 480 when ySize is 320.
		if(transform.localPosition.y >= (ySize*1.5f))
		{
			yValue -= numYPanels * ySize;
		}
		transform.localPosition = new Vector3(xValue, yValue, 0) + originalLoc;
    }
	
	void OnEnable(){
		// Motion is built on Time.deltaTime, so the scale is forced to 1 to keep the scroll at
		// normal speed.
		Time.timeScale = 1;
	}
}
