using UnityEngine;

/// <summary>
/// In the event you want to make it so that a certain camera draws into only a portion of the screen, attach
/// this script to it and assign the 'SourceCamera'. You can then use 'topLeft' and 'bottomRight' transforms
/// to specify the portion of the screen the camera will render into.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		// Falls back to the main camera when none is assigned.
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	// Update the camera's viewport rectangle
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Example: tl (100,500) and br (300,200) on a 1000x1000 screen give the rect
			// (0.1,0.2,0.2,0.3).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
 
			// Scales with the rect height, so fullSize 1 and height 0.3 give 0.3.
			float size = fullSize * rect.height;

			// Only modify the camera's properties if we actually need to
			if (rect != mCam.rect ) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
