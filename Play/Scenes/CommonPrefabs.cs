// The prefabs and assets every scene shares, under the Resources paths the code loads them by: the smoke puff, the
// corpse a dead ball leaves, the material of a face addition, the scene transition. Art is blank.
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterCommonPrefabs()
		{
			Common.Prefab("Prefabs/Smoke", () => Common.Add<ParticleSystem>("smoke").gameObject);
			Common.Prefab("Prefabs/Corpse", () =>
			{
				var corpse = Common.Add<Corpse>("corpse");
				corpse.boneSource = Common.Add<MeshRenderer>("bone", corpse.transform).gameObject;
				corpse.skullSource = Common.Add<MeshRenderer>("skull", corpse.transform).gameObject;
				corpse.skeletonSource = Common.Add<MeshRenderer>("skeleton", corpse.transform).gameObject;
				corpse.mexicoData = Resources.Load<CountryData>("country/mexico");
				corpse.mexicoMaterial = new Material(Shader.Find("Standard")) { name = "mexicoBone" };
				return corpse;
			});
			Common.Prefab("Prefabs/Transition", () =>
			{
				var transition = Common.Canvas("Transition", 100).gameObject.AddComponent<SceneTransition>();
				transition.colorBackground = Common.Ui<UnityEngine.UI.RawImage>("rings", transition.transform, 0, 0, 1280, 720);
				transition.colorMaterial = new Material(Shader.Find("UI/Default")) { name = "ring" };
				transition.white = new Texture2D(4, 4) { name = "white" };
				transition.bomb = Common.Image("bomb", transition.transform, 0, 0, 200, 200).transform;
				transition.text = Common.Text("loading", transition.transform, "Loading...", 0, -160).gameObject;
				transition.colorList = new[] { Color.red, Color.white, Color.blue };
				return transition;
			});
			EngineLoop.Prefabs["Material/FaceAddition"] = new Material(Shader.Find("CountryBall/FaceAddition")) { name = "FaceAddition" };
		}
	}
}
