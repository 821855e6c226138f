// Stand-in for UnityEngine.UI's layout groups and LayoutRebuilder (Unity is not available here): a horizontal group
// puts its active children in a row from its left edge (at their widths, with its spacing, centred in its height) as
// Unity's layout pass does each frame; the others lay nothing out. Nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class LayoutGroup : MonoBehaviour { }

	public class GridLayoutGroup : LayoutGroup { }

	public class HorizontalLayoutGroup : LayoutGroup
	{
		public float spacing;

		void LateUpdate()
		{
			float x = -((RectTransform)transform).rect.width / 2;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf || !(child is RectTransform rt)) continue;
				rt.localPosition = new Vector3(x + rt.sizeDelta.x / 2, 0, rt.localPosition.z);
				x += rt.sizeDelta.x + spacing;
			}
		}
	}

	public static class LayoutRebuilder
	{
		// There is no layout pass to schedule.
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
