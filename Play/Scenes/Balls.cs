// The country ball's body as its prefabs hold it: the joints CountryBallBase finds by name ("bottom/center/..."),
// and a skinned renderer whose first material is the flag with a face texture. The planet's country ball and the
// upper panel's desk balls built on it. Art is blank; the faces CountryBall loads ("eyes/...") are blank textures.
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
	
		// The ball of the planet: a collider on "Objects" over its body, its clips (an extra dance of its AdditionalAI)
		// and the corpse it leaves.
		public static CountryBall CountryBallPrefab()
		{
			return Common.Prefab<CountryBall>(null, () =>
			{
				var ball = Common.Add<CountryBall>("countryBall");
				ball.gameObject.layer = LayerMask.NameToLayer("Objects");
				ball.renderer = Body(ball.gameObject);
				var collider = ball.gameObject.AddComponent<SphereCollider>();
				collider.center = new Vector3(0, 4, 0);
				collider.radius = 4;
				ball.gameObject.AddComponent<Animation>();
				ball.animations = new CountryBall.Animations
				{
					idleAnimations = new[] { Common.Clip("idle_look", 2f), Common.Clip("idle_blink", 1.5f) },
					walkAnimation = Common.Clip("walk", 1f),
					jumpAnimation = Common.Clip("jump", 0.8f),
					pressAnimation = Common.Clip("press", 0.5f),
					hitAnimation = Common.Clip("hit", 0.6f),
				};
				var daily = ball.gameObject.AddComponent<DailyAnimationBehaviour>();
				daily.animation = Common.Clip("dance", 2f);
				daily.weight = 0.3f;
				ball.corpseSource = Resources.Load<Corpse>("Prefabs/Corpse");
				return ball;
			});
		}

		// A ball at a desk of the upper panel (the player's avatar or the USA) with its key and remote clips.
		public static UpperPanelCountryBall UpperBall(string name, Transform parent, Vector3 position, bool isPlayer)
		{
			var ball = Common.Add<UpperPanelCountryBall>(name, parent, position);
			ball.renderer = Body(ball.gameObject);
			ball.isPlayer = isPlayer;
			ball.gameObject.AddComponent<Animation>();
			ball.animations = new UpperPanelCountryBall.Animations
			{
				idleAnimations = new[] { Common.Clip("desk_idle", 2f) },
				keyUp = Common.Clip("key_up", 0.5f),
				keyDown = Common.Clip("key_down", 0.5f),
				remotePick = Common.Clip("remote_pick", 0.6f),
				remoteControl = Common.Clip("remote_control", 1f),
			};
			foreach (AnimationClip clip in new[] { ball.animations.idleAnimations[0], ball.animations.keyUp, ball.animations.keyDown, ball.animations.remotePick, ball.animations.remoteControl })
				ball.GetComponent<Animation>().AddClip(clip, clip.name);
			ball.equipmentsForAnimation = new[] { Common.Go("remote", ball.transform) };
			return ball;
		}
	}
}
