// Stand-in for UnityEngine.UI's layout groups and LayoutRebuilder (Unity is not available here): nothing is laid out or
// drawn.
namespace UnityEngine.UI
{
	public abstract class LayoutGroup : MonoBehaviour { }

	public class GridLayoutGroup : LayoutGroup { }

	public static class LayoutRebuilder
	{
		// There is no layout pass to schedule.
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
