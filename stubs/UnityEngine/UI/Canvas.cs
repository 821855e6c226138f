// Stand-in for UnityEngine's Canvas and CanvasGroup (Unity is not available here): nothing is drawn; the canvas holds
// its render mode, camera and sorting order (used to order UI hits) and a CanvasGroup's alpha, interactable and
// blocksRaycasts act on the UI below it.
using System;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public int sortingOrder;

		// Nothing is laid out or drawn, so there is nothing to bring up to date.
		public static void ForceUpdateCanvases() { }

		// The camera that renders this canvas and answers its events; null for an overlay canvas.
		internal Camera EventCamera
		{
			get
			{
				if (renderMode == RenderMode.ScreenSpaceOverlay || renderMode == RenderMode.ScreenSpaceCamera && worldCamera == null) return null;
				return worldCamera != null ? worldCamera : Camera.main;
			}
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;

		// Whether every enabled group above t (itself included) lets the test through.
		internal static bool AllAllow(Transform t, Func<CanvasGroup, bool> test)
		{
			// Walks all the way to the root; Unity stops at a group with ignoreParentGroups set,
			// which this stub lacks.
			for (; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
					if (g.enabled && !test(g)) return false;
			return true;
		}
	}
}
