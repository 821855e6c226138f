// Stand-in for UnityEngine.RectTransformUtility (Unity is not available here): screen/UI conversions. With no camera
// the canvas is a screen-space overlay, whose world coordinates are screen pixels.
using System;

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}

		// Where the screen point's ray meets the plane of the rectangle.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
			Vector3 normal = rect.rotation * Vector3.back;
			float facing = Vector3.Dot(ray.direction, normal);
			if (Math.Abs(facing) < 1e-7f) return false;
			float t = Vector3.Dot(rect.position - ray.origin, normal) / facing;
			if (t < 0f && cam != null) return false;
			worldPoint = ray.GetPoint(t);
			return true;
		}
	}
}
