// The country ball's body as its prefabs hold it: the joints CountryBallBase finds by name ("bottom/center/..."),
// and a skinned renderer whose first material is the flag with a face texture. Art is blank.
using UnityEngine;

namespace Play
{
	public static class Balls
	{
		public static SkinnedMeshRenderer Body(GameObject root)
		{
			var renderer = Common.Add<SkinnedMeshRenderer>("body", root.transform);
			var flag = new Material(Shader.Find("CountryBall/Flag")) { name = "flag" };
			flag.SetTexture("_FaceTex", new Texture2D(8, 8) { name = "face" });
			renderer.sharedMaterials = new[] { flag };
			Transform bottom = Common.Go("bottom", root.transform).transform;
			Transform center = Common.Go("center", bottom, new Vector3(0, 1, 0)).transform;
			Common.Go("top", center, new Vector3(0, 1, 0));
			Common.Go("left", center, new Vector3(-1, 0, 0));
			Common.Go("right", center, new Vector3(1, 0, 0));
			Common.Go("front", center, new Vector3(0, 0, 1));
			Common.Go("back", center, new Vector3(0, 0, -1));
			Common.Go("virtualHandL", center, new Vector3(-1, -0.5f, 0.5f));
			Common.Go("virtualHandR", center, new Vector3(1, -0.5f, 0.5f));
			return renderer;
		}
	}
}
