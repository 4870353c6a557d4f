using UnityEngine;

public class BackgroundScript : MonoBehaviour
{
 
     bool _isDragging;

    BoxCollider _collider;

    float _smooth = 0.25f;

    float _zoomFactor = 0.5f;

    Vector3 tempVector = Vector3.zero;
    // Use this for initialization
    void Start ()
    {
        _collider = this.transform.GetComponent<BoxCollider>();	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!GuiGlobals.Instance.IsWorldStarted())
        {
            return;
        }
        _UpdateZooming();
	}


    private void _UpdateZooming()
    {
        if (GuiGlobals.Instance.Get2dCamera() == null)
        {
            return;
        }
        // Zoom is ignored while any window is open, so scrolling a window does not also zoom the
        // map.
        if(GuiGlobals.Instance.GetNumOpenWindows() > 0)
        {
            return;
        }
        // The scroll axis is scaled by 0.5 and clamped to 0.9..1.5. For example, an axis value of
        // 0.1 raises the zoom by 0.05.
        GuiGlobals.Instance.Get2dCamera().ZoomFactor += Input.GetAxis("Mouse ScrollWheel") * _zoomFactor;
        GuiGlobals.Instance.Get2dCamera().ZoomFactor = Mathf.Clamp(GuiGlobals.Instance.Get2dCamera().ZoomFactor, 0.9f, 1.5f);
    }

    /// <summary>
    /// Dragging is switched through the collider because NGUI sends press and drag events only to
    /// objects with a collider.
    /// </summary>
    public void EnableDragging()
    {
        _collider.enabled = true;
    }

    public void DisableDragging()
    {
        _collider.enabled = false;
    }

    /* OnPress
     * Used when the object is initially clicked on
     */
    private void OnPress(bool isPressed)
    {
    }

    /* OnDragStart
     * Used when user is dragging the touch input over the UI
     */
    private void OnDragStart()
    {
        _isDragging = true;
    }

    /* _OnDrag
     * Used when user is dragging the touch input over the UI
     */
    public virtual void _OnDrag(Vector2 delta)
    {
        // The camera moves opposite to the drag at a quarter of its size. A delta of (40, 0) moves
        // it 10 left. x is kept in [-615, 615] and y in [-128, 64].
        tempVector = Camera.main.transform.position - new Vector3(delta.x * _smooth, delta.y * _smooth, 0);
        if(tempVector.x < -615)
        {
            tempVector.x = -615;
        }
        else if(tempVector.x > 615)
        {
            tempVector.x = 615;
        }

        if(tempVector.y < -128)
        {
            tempVector.y = -128;
        }
        else if(tempVector.y > 64)
        {
            tempVector.y = 64;
        }
        Camera.main.transform.position = tempVector;
    }

    /* OnDrag
     * Determines the behaviour of the UI object when dragging
     */
    private void OnDrag(Vector2 delta)
    {
        // Only drags that began with OnDragStart pan the camera.
        if (!_isDragging)
        {
            return;
        }

        _OnDrag(delta);
    }

    public virtual void _OnDragOver(GameObject draggedObject)
    {  
    }

    /*
     *  Used for when mouse drags over another collider object
     */
    private void OnDragOver(GameObject draggedObject)
    {
        _OnDragOver(draggedObject);
    }

    public virtual void _OnDragOut(GameObject draggedObject)
    {
    }
    /*
     *  Used for when mouse exits another collider object
     */
    private void OnDragOut(GameObject draggedObject)
    {
        _OnDragOut(draggedObject);
    }

    /* OnDragEnd
     * Finishes the drag action
     */
    private void OnDragEnd()
    {
        _isDragging = false;
    }

    private void OnDisable()
    {
        
    }
}
