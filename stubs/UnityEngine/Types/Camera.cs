// Stand-in for the engine's UnityEngine.Camera: an orthographic camera as plain values (no drawing). Screen and
// world points are converted with orthographic maths for a camera looking along its forward axis.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		// Viewport rectangle in 0..1 screen units.
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		// The first enabled camera (of an active object) tagged "MainCamera", otherwise the first enabled one, otherwise null.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
				{
					if (!c.enabled) continue;
					if (c.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		float pixelWidth { get { return Screen.width * rect.width; } }
		float pixelHeight { get { return Screen.height * rect.height; } }

		public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		// position.x/y in pixels, position.z the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float vx = pixelWidth > 0f ? (position.x - Screen.width * rect.x) / pixelWidth : 0f;
			float vy = pixelHeight > 0f ? (position.y - Screen.height * rect.y) / pixelHeight : 0f;
			Vector3 c = transform.position;
			return new Vector3(c.x + (vx * 2f - 1f) * orthographicSize * aspect,
				c.y + (vy * 2f - 1f) * orthographicSize,
				c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float vx = orthographicSize > 0f ? ((position.x - c.x) / (orthographicSize * aspect) + 1f) * 0.5f : 0f;
			float vy = orthographicSize > 0f ? ((position.y - c.y) / orthographicSize + 1f) * 0.5f : 0f;
			return new Vector3(Screen.width * rect.x + vx * pixelWidth,
				Screen.height * rect.y + vy * pixelHeight,
				position.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
		}
	}
}
