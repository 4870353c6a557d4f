// Stand-in for 2D Toolkit's tk2dCamera: keeps its zoom and settings.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public class Settings
	{
		public TransparencySortMode transparencySortMode;
	}

	public float ZoomFactor = 1f;
	public Settings CameraSettings = new Settings();
}
