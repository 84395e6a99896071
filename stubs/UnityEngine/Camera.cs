// Stand-in for the Unity engine's Camera (UnityEngine): perspective and orthographic projection between world,
// viewport and screen points, looking along transform.forward; the screen is Screen.width x Screen.height.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		float? fixedAspect;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in Engine.SceneObjects)
				{
					if (!go.active) continue;
					foreach (Camera c in go.GetComponents<Camera>())
					{
						if (!c.enabled) continue;
						if (go.tag == "MainCamera") return c;
						// With no enabled camera tagged MainCamera, this falls back to the first
						// enabled camera found; Unity's Camera.main gives null then.
						if (first == null) first = c;
					}
				}
				return first;
			}
		}

		public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return fixedAspect ?? (pixelHeight > 0f ? pixelWidth / pixelHeight : 1f); } set { fixedAspect = value; } }

		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		Vector2 HalfSize
		{
			get
			{
				float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(h * aspect, h);
			}
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 half = HalfSize;
			float scale = orthographic ? 1f : v.z;
			Transform t = transform;
			return t.position + t.forward * v.z + t.right * ((v.x * 2f - 1f) * half.x * scale) + t.up * ((v.y * 2f - 1f) * half.y * scale);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 d = p - t.position;
			float z = Vector3.Dot(d, t.forward);
			Vector2 half = HalfSize;
			float scale = orthographic ? 1f : z;
			return new Vector3((Vector3.Dot(d, t.right) / (half.x * scale) + 1f) * 0.5f, (Vector3.Dot(d, t.up) / (half.y * scale) + 1f) * 0.5f, z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}
}
