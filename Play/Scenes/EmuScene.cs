// The emu war's scene ("emu"): what every mode shares around EmuGameController with its counters, five farm sites (the
// controller keeps three), the nest with its emu and Emulk prefabs, the feather particles and the Australian upper
// panel with wheat bars and innocent-kill crosses; and the emu opening ("emu_opening"): three moving shots, a black
// cover, subtitles and flashback images. Art and sound are blank.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterEmu()
		{
			Register("emu", EmuScene.Build);
			Register("emu_opening", EmuScene.BuildOpening);
		}
	}

	public static class EmuScene
	{
		public static void Build()
		{
			var game = MainScene.Shared<EmuGameController, EmuUpperPanel>("emu", out RectTransform hud);
			// The weapons this build has the prefab of.
			game.prefabWeapons = new[] { "tap", "minigun", "troopers" }.Select(n => Resources.Load<PlayerWeaponData>("playerWeapon/" + n)).Where(w => w.entity != null).ToArray();
			game.emuSound = new[] { Common.Sound("emu_call_1", 0.5f), Common.Sound("emu_call_2", 0.5f) };
			game.testTexutrel = new Texture2D(8, 8) { name = "test" };
			var ui = game.uiLibrary = new EmuGameController.UILibrary();
			ui.emuIcon = Counter("emuIcon", hud, -560, out ui.emuNumber);
			ui.nestIcon = Counter("nestIcon", hud, -460, out ui.nestNumber);
			ui.emulkIcon = Counter("emulkIcon", hud, -360, out ui.emulkNumber);
			ui.emulkIcon.gameObject.SetActive(false);

			game.availableFarms = new[] { Vector3.back, Vector3.right, -Vector3.right, Vector3.forward, Vector3.up }.Select((d, i) => Farm("farm" + (i + 1), d * 68)).ToArray();
			game.feather = Common.Add<ParticleSystem>("feather");
			var main = game.feather.main;
			main.startSpeed = new ParticleSystem.MinMaxCurve(5, 20);
			main.startLifetime = 3;
			var emission = game.feather.emission;
			emission.enabled = false;
			game.emuNestSource = Common.Prefab<EmuNest>(null, () =>
			{
				var nest = Common.Add<EmuNest>("emuNest");
				Body(nest.gameObject, 3, 5);
				nest.hpMax = 5;
				nest.score = 50;
				nest.emuSource = EmuPrefab();
				nest.emulkSource = EmulkPrefab();
				return nest;
			});

			var panel = (EmuUpperPanel)game.upperPanel;
			panel.australia = Resources.Load<CountryData>("country/australia");
			panel.wheatBars = Enumerable.Range(0, 3).Select(i =>
			{
				var icon = Common.Image("wheatIcon" + (i + 1), panel.transform, -300 + 200 * i, -40, 30, 30);
				var front = (RectTransform)Common.Image("wheatBar" + (i + 1), icon.transform, 20, 0, 140, 16).transform;
				front.pivot = new Vector2(0, 0.5f);
				return new EmuUpperPanel.WheatBar { icon = icon, barFront = front };
			}).ToArray();
			panel.crosses = Enumerable.Range(0, 3).Select(i => (Graphic)Common.Image("cross" + (i + 1), panel.transform, 300 + 40 * i, -40, 30, 30)).ToArray();
		}

		// A counter icon of the HUD with its number.
		static Transform Counter(string name, Transform hud, float x, out Text number)
		{
			var icon = Common.Image(name, hud, x, 250, 60, 60);
			number = Common.Text(name.Replace("Icon", "Number"), icon.transform, "0", 0, -45, 80, 30);
			return icon.transform;
		}

		// A wheat field on the planet, drawn by instancing its stalks (the particle path stays off).
		static FarmArea Farm(string name, Vector3 position)
		{
			var farm = Common.Add<FarmArea>(name, null, position);
			farm.radius = 12;
			farm.tryInstancing = true;
			farm.mesh = new Mesh { name = "wheat" };
			farm.material = new Material(Shader.Find("Standard")) { name = "wheat" };
			farm.particleSystem = Common.Add<ParticleSystem>("wheatParticles", farm.transform);
			return farm;
		}

		// A body on layer "Objects" that weapons hit, of the given radius over the ground.
		static Transform Body(GameObject root, float radius, float height)
		{
			root.layer = LayerMask.NameToLayer("Objects");
			var collider = root.AddComponent<SphereCollider>();
			collider.center = new Vector3(0, height, 0);
			collider.radius = radius;
			return Common.Add<MeshRenderer>("body", root.transform).transform;
		}

		static EmuEntity EmuPrefab()
		{
			return Common.Prefab<EmuEntity>(null, () =>
			{
				var emu = Common.Add<EmuEntity>("emu");
				emu.entity = Body(emu.gameObject, 3, 3);
				emu.hpMax = 1;
				return emu;
			});
		}

		// The boss: its clips run, attack (the hit at onAttack), eat and die (gone at onDie).
		static Emulk EmulkPrefab()
		{
			return Common.Prefab<Emulk>(null, () =>
			{
				var emulk = Common.Add<Emulk>("emulk");
				Body(emulk.gameObject, 8, 8);
				var animation = emulk.animation = emulk.entity = emulk.gameObject.AddComponent<Animation>();
				foreach (AnimationClip clip in new[] { Common.Clip("running", 0.8f), Common.Clip("attacking", 1f, (0.5f, "onAttack")),
					Common.Clip("eating", 1f), Common.Clip("dying", 1.5f, (1.4f, "onDie")) })
				{
					if (clip.name != "dying") clip.wrapMode = WrapMode.Loop;
					animation.AddClip(clip, clip.name);
					if (animation.clip == null) animation.clip = clip;
				}
				emulk.speed = 6;
				emulk.score = 100;
				emulk.damagePerHit = 1.5f;
				emulk.profile = new Texture2D(8, 8) { name = "emulk" };
				emulk.speak = "EMULK HUNGRY!";
				return emulk;
			});
		}

		public static void BuildOpening()
		{
			var opening = Common.Add<EmuOpeningController>("EmuOpeningController");
			opening.music = Common.Sound("emu_opening_music", 60);
			opening.shot1 = Shot("shot1", opening.shot1Pos1 = new Vector3(-20, 5, -40), opening.shot1Pos2 = new Vector3(20, 5, -40));
			opening.shot2 = Shot("shot2", opening.shot2Pos1 = new Vector3(0, 30, -60), opening.shot2Pos2 = new Vector3(0, 10, -30));
			opening.shot3 = Shot("shot3", opening.shot3Pos1 = new Vector3(30, 3, -10), opening.shot3Pos2 = new Vector3(10, 3, -10));
			opening.shot3.gameObject.SetActive(false);
			RectTransform canvas = Common.Canvas();
			opening.flashback = Common.Image("flashback", canvas, 0, 0, 1280, 720);
			opening.flashbackPic = Enumerable.Range(1, 3).Select(i => Resources.Load<Sprite>("emu_flashback_" + i)).ToArray();
			opening.color = Common.Image("cover", canvas, 0, 0, 1280, 720);
			opening.color.color = Color.black;
			opening.subtitle = Common.Text("subtitle", canvas, "", 0, -300, 1000, 60);
			opening.logo = Common.Image("logo", canvas, 0, 100, 600, 300).gameObject;
			opening.unlockText = Common.Text("unlockText", canvas, "The Emu War is unlocked", 0, -200, 600).gameObject;
			opening.mainScene = "emu";
		}

		static Camera Shot(string name, Vector3 from, Vector3 to)
		{
			var camera = Common.Add<Camera>(name, null, from);
			camera.transform.forward = to - from;
			return camera;
		}
	}
}
