/*
 * Each late update fits this camera's viewport to the screen rectangle between two world markers,
 * as seen by the source camera. It also scales the orthographic size with the rect height.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1.0f;
	
	Camera mCam;
	
	// Use this for initialization
	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen points are normalized to the 0-1 range. With markers at y 600 and 200 on an
			// 800-high screen, y is 0.25 and height is 0.5.
			Rect rect = new Rect(
				tl.x / Screen.width,
				br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);
				
			// this will be sensitive to aspect ratio
			float orthoSize = fullSize * rect.height;

			// Values are assigned only when they change, not rewritten every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != orthoSize) mCam.orthographicSize = orthoSize;
		}
	}
}
