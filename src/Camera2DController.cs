using UnityEngine;

/// <summary>
/// Camera controller for cut scenes
/// </summary>
public class Camera2DController : MonoBehaviour
{
	// Reference to tk2dCamera 
	private tk2dCamera _camera;
	
	/// <summary>
	/// Init stuffs
	/// </summary>
	void Awake()
	{
		// Cached once here, so SetTransparencyMode expects this object to carry a tk2dCamera
		// before Awake runs.
		_camera = transform.GetComponent<tk2dCamera>();
	}
	
	/// <summary>
	/// Change sprite sort mode for the scene
	/// </summary>
	public void SetTransparencyMode()
	{
		// Orthographic mode sorts transparent sprites by depth along the view axis rather than by
		// distance from the camera.
		_camera.CameraSettings.transparencySortMode = TransparencySortMode.Orthographic;
	}
}
