// Stand-in for UnityEngine.Camera (Unity is not available here): nothing is drawn, but the perspective projection is
// real (looks along the transform's +Z, screen origin bottom-left) for the screen/viewport/world conversions and rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Camera settings are kept for code that reads them, and points are turned between world,
	/// viewport and screen space. cullingMask, backgroundColor, depth and targetTexture are only
	/// held. pixelRect always scales by the Screen size, unlike Unity, which uses the target
	/// texture's size when one is set.
	/// </summary>
	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor;
		public int cullingMask = -1;
		public float depth;
		public RenderTexture targetTexture;
		Rect viewRect = new Rect(0f, 0f, 1f, 1f);
		bool customProjection;
		Matrix4x4 customMatrix;
		[NonSerialized] internal Shader replacementShader;

		public Camera() { cameras.Add(this); }

		static List<Camera> Active()
		{
			cameras.RemoveAll(c => c.destroyed || c.go != null && (c.go.destroyed || c.go.isAsset));
			var list = new List<Camera>();
			foreach (Camera c in cameras)
				if (c.go != null && c.enabled && c.go.activeInHierarchy) list.Add(c);
			return list;
		}

		// The enabled camera tagged "MainCamera", else the first enabled one.
		public static Camera main
		{
			// Unity returns null when no enabled camera carries the MainCamera tag, where this
			// stub falls back to the first active camera.
			get
			{
				List<Camera> list = Active();
				foreach (Camera c in list)
					if (c.go.tag == "MainCamera") return c;
				return list.Count > 0 ? list[0] : null;
			}
		}
		public static Camera[] allCameras { get { return Active().ToArray(); } }

		public Rect pixelRect
		{
			get { return new Rect(viewRect.x * Screen.width, viewRect.y * Screen.height, viewRect.width * Screen.width, viewRect.height * Screen.height); }
			set { viewRect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float aspect
		{
			get
			{
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get { return customProjection ? customMatrix : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
			set { customMatrix = value; customProjection = true; }
		}
		public void ResetProjectionMatrix() { customProjection = false; }

		// World to camera space, where the camera looks down -Z (as Unity's worldToCameraMatrix).
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
				return m;
			}
		}

		/// <summary>
		/// The replacement tag is ignored here; Unity uses it to choose which subshaders of the
		/// replacement shader are drawn.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; }
		public void ResetReplacementShader() { replacementShader = null; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
			float w = clip.w == 0f ? 1e-7f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 vp = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + vp.x * r.width, r.y + vp.y * r.height, vp.z);
		}

		// The world points of a viewport position on the near and far planes.
		void Unproject(float vx, float vy, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			near = inv.MultiplyPoint(new Vector3(vx * 2f - 1f, vy * 2f - 1f, -1f));
			far = inv.MultiplyPoint(new Vector3(vx * 2f - 1f, vy * 2f - 1f, 1f));
		}

		// z is the distance from the camera along its view direction.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Unproject(position.x, position.y, out Vector3 near, out Vector3 far);
			Vector3 dir = far - near, forward = transform.forward;
			float along = Vector3.Dot(dir, forward);
			if (Math.Abs(along) < 1e-12f) return near;
			float nearDepth = Vector3.Dot(near - transform.position, forward);
			return near + dir * ((position.z - nearDepth) / along);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Unproject(position.x, position.y, out Vector3 near, out Vector3 far);
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect r = pixelRect;
			return ViewportPointToRay(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, 0f));
		}
	}
}
