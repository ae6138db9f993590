// Stand-in for UnityEngine.Camera (Unity engine): screen/viewport/world mapping of a camera at its transform position
// looking along +Z (rotation is not applied); screen (0,0) is the bottom-left pixel.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		// Normalised viewport rect on the screen.
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// Enabled cameras of active objects, lowest depth first (drawing order).
		public static Camera[] allCameras
		{
			get
			{
				return FindObjectsOfType<Camera>()
					.Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy)
					.OrderBy(c => c.depth)
					.ToArray();
			}
		}

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				return cameras.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
			}
		}

		public Rect pixelRect
		{
			get
			{
				float xMin = Mathf.Clamp01(rect.xMin), yMin = Mathf.Clamp01(rect.yMin);
				float xMax = Mathf.Clamp01(rect.xMax), yMax = Mathf.Clamp01(rect.yMax);
				return Rect.MinMaxRect(xMin * Screen.width, yMin * Screen.height, xMax * Screen.width, yMax * Screen.height);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get { return (float)pixelWidth / pixelHeight; }
		}

		// Half the height and width of the view at the given distance in front of the camera.
		private Vector2 HalfExtents(float distance)
		{
			float halfHeight = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		// z of the argument is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 eye = transform.position;
			return new Vector3(eye.x + (position.x * 2f - 1f) * half.x, eye.y + (position.y * 2f - 1f) * half.y, eye.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float distance = position.z - eye.z;
			Vector2 half = HalfExtents(distance);
			return new Vector3(((position.x - eye.x) / half.x + 1f) * 0.5f, ((position.y - eye.y) / half.y + 1f) * 0.5f, distance);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		// Starts on the near clip plane; straight ahead for an orthographic camera, away from the eye otherwise.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? Vector3.forward : origin - transform.position);
		}
	}
}
