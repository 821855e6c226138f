// The wall mode ("wall") and its opening ("wall_opening"), as their scene files hold them. Wall: what every mode shares
// (MainScene.Shared) around the WallGameController, the wall bar in place of the happiness bar, the wall at the north
// pole with its destruction shader, dust and sound, the US ball guarding it with its clips and gun, the prefabs the mode
// spawns (immigrant, money bag, sombrero UFO, Mexican cannon and its taco), the falling bricks and the sun effects.
// Opening: a GameController with its music and retry page, the layers, the balls at the wall, their talks, the car and
// the weapons' balls on the earth behind. Art and sound are blank.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterWall()
		{
			Register("wall", WallScene.Build);
			Register("wall_opening", WallScene.BuildOpening);
		}
	}

	public static class WallScene
	{
		/// <summary>
		/// The layer is looked up by name on every read rather than cached; the US ball, the UFO's
		/// saucer and the cannon below are all put on it.
		/// </summary>
		static int Objects { get { return LayerMask.NameToLayer("Objects"); } }

		public static void Build()
		{
			// MainScene.Shared builds what every mode shares and returns the WallGameController;
			// the rest of this method only fills the wall mode's own fields on it.
			var game = MainScene.Shared<WallGameController>("wall", out RectTransform hud);
			Transform view = game.camera.transform;
			// Normalizing and then scaling keeps the direction but fixes the distance. The vector
			// (0, 140, -60) has length about 152.3, so the camera lands near (0, 137.9, -59.1),
			// exactly 150 from the origin.
			view.position = new Vector3(0, 140, -60).normalized * 150;
			// Looking along the negative of its own position aims the camera straight at the world
			// origin.
			view.rotation = Quaternion.LookRotation(-view.position);

			// The happiness bar is only deactivated, and the wall bar is built in the same upper
			// panel in its place.
			game.upperPanel.happinessBar.gameObject.SetActive(false);
			var bar = Common.Ui<WallBar>("wallBar", game.upperPanel.transform, 0, 10, 400, 30);
			bar.barBack = (RectTransform)Common.Image("wallBarBack", bar.transform, 0, 0, 400, 30).transform;
			bar.icon = Common.Image("wallIcon", bar.transform, 200, 0, 40, 40);
			bar.icons = new[] { Resources.Load<Sprite>("ui/wall") };
			bar.barFront = (RectTransform)Common.Image("wallBarFront", bar.transform, -200, 0, 400, 30).transform;
			// With the pivot on its left edge, the front bar's anchor point at x = -200 coincides
			// with the back bar's left edge, since the back is 400 wide and centred on 0. A front
			// bar narrowed or scaled along x then shrinks toward the left, and both bars stay
			// aligned.
			bar.barFront.pivot = new Vector2(0, 0.5f);
			bar.reducingEffect = Common.Ui<RawImage>("wallReducing", bar.transform, 0, 0, 400, 30);
			// The reducing effect covers the whole bar. With raycasts off, it does not catch
			// pointer events meant for what lies under it.
			bar.reducingEffect.raycastTarget = false;
			// The score text is the upper panel's existing one, reused rather than created again.
			game.uiLibrary = new WallGameController.UILibrary { scoreText = game.upperPanel.score, wallBar = bar };
			// Each curve comes from Curve, so it runs from its first value at time 0 to its second
			// at time 1. For example, spawnTimeCurve starts at 3, ends at 1.2 and passes 2.1 at
			// time 0.5.
			game.difficultySetting = new WallGameController.DifficultySetting
			{
				spawnTimeCurve = Curve(3, 1.2f), walkSpeedCurve = Curve(8, 12), moneySpawnCurce = Curve(0.5f, 0.3f),
				ufoSpawnCurce = Curve(0.1f, 0.5f), cannonSpawnCurce = Curve(0.1f, 0.5f), learningCurveDuration = 120,
			};

			// The wall: a ring around the north pole at the invasion angle.
			var wall = game.wallRenderer = Common.Add<MeshRenderer>("wall", null, Vector3.up * 68 * Mathf.Cos(25 * Mathf.Deg2Rad));
			// The wall's root sits on the y axis at 68 × cos 25° ≈ 61.6, the height of a ring 25°
			// from the pole on a sphere of radius 68. Its material is a fresh instance of the
			// Wall/Destruction shader.
			wall.sharedMaterial = new Material(Shader.Find("Wall/Destruction")) { name = "wall" };
			// The crumble loop lives on the wall and does not play on awake, so it is heard only
			// once the controller starts it.
			game.destructionSound = Loop(wall.gameObject, "wall_crumble", 2);
			// The dust is a child of the wall, and Effect leaves it waiting to be played.
			game.destructionDustEffect = Effect("wallDust", wall.transform);
			// The UFO hum gets its own scene object, so it belongs to no single UFO instance.
			game.ufoAudio = Loop(Common.Go("ufoAudio"), "ufo_hum", 4);
			game.moneySound = Common.Sound("money", 1);
			game.moneyParticle = Common.Prefab<GameObject>(null, () => Common.Add<ParticleSystem>("moneyParticle").gameObject);
			game.moneyEffect = Common.Prefab<GameObject>(null, () => Common.Add<ParticleSystem>("moneyEffect").gameObject);
			// The money bag is an ObjectData made at runtime by MoneyBag, not a loaded asset.
			game.moneyEquips = new[] { MoneyBag() };
			// Each country list holds one loaded asset: Mexico in the high-chance list and the
			// United States in the exceptions list.
			game.highChanceCountrys = new[] { Resources.Load<CountryData>("country/mexico") };
			game.exceptionsCountrys = new[] { Resources.Load<CountryData>("country/united_state_america") };
			// Each immigrant carries a score of 10, a moneyScore of 20 and hit_wall as its attack
			// clip.
			game.immigrantSource = Common.Prefab<ImmigrantBehaviour>(null, () =>
			{
				var immigrant = Common.Add<ImmigrantBehaviour>("immigrant");
				immigrant.score = 10;
				immigrant.moneyScore = 20;
				immigrant.attackAnimation = Common.Clip("hit_wall", 1);
				return immigrant;
			});
			// USBall takes the controller because it stores it as the ball's main.
			game.us = USBall(game);
			game.ufoSource = UFO();
			game.cannonSource = Cannon();

			// Turning Vector3.up by -25° about x gives (0, 0.906, -0.423). Times 68, the bricks
			// sit near (0, 61.6, -28.7): on the radius-68 sphere, at the wall's height, on the -z
			// side where the camera also stands.
			var bricks = Common.Add<BrickBuild>("brickBuild", null, Quaternion.Euler(-25, 0, 0) * Vector3.up * 68);
			bricks.brickSource = Common.Prefab<Renderer>(null, () =>
			{
				var brick = Common.Add<MeshRenderer>("brick");
				brick.sharedMaterial = new Material(Shader.Find("Standard")) { name = "brick" };
				return brick;
			});
			bricks.mainColor = new Color(0.8f, 0.45f, 0.3f);
			bricks.rareColor = new Color(0.6f, 0.6f, 0.6f);
			// A Rect is x, y, width, height, so bricks spawn from x = -12 to 12 and from y = 0 to
			// 8.
			bricks.spawnArea = new Rect(-12, 0, 24, 8);
			var deco = Common.Add<WallGameExtraDeco>("wallDeco");
			// Both sun effects sit 90 above the deco object.
			deco.sunshine = Common.Add<ParticleSystem>("sunshine", deco.transform, new Vector3(0, 90, 0));
			deco.sunspark = Common.Add<ParticleSystem>("sunspark", deco.transform, new Vector3(0, 90, 0));
		}

		// The US ball at the north pole: an ally on "Objects" with its idle and shoot clips (the shoot clip's events
		// fire the shot and the reload) and its shotgun.
		static WalledUSABall USBall(WallGameController game)
		{
			// At (0, 68, 0) the ball stands on the pole, at the same radius of 68 that the wall
			// and bricks use.
			var us = Common.Add<WalledUSABall>("usBall", null, new Vector3(0, 68, 0));
			us.gameObject.layer = Objects;
			// Balls.Body has to run before the gun is placed, because the gun's parent is looked
			// up under this object by the path bottom/center/virtualHandR. If that path is
			// missing, Transform.Find returns null and the shotgun ends up at the scene root.
			us.renderer = Balls.Body(us.gameObject);
			var collider = us.gameObject.AddComponent<SphereCollider>();
			// A radius-4 sphere centred 4 up spans local y from 0 to 8, so its bottom touches the
			// ball's origin.
			collider.center = new Vector3(0, 4, 0);
			collider.radius = 4;
			us.gameObject.AddComponent<Ally>();
			us.main = game;
			us.country = Resources.Load<CountryData>("country/united_state_america");
			us.outfit = Resources.Load<ObjectData>("decoration/cowboy_hat");
			var animation = us.gameObject.AddComponent<Animation>();
			AnimationClip shoot = Common.Clip("shotgun_shoot", 1);
			// The events call OnAnimationMessage on the ball's object: "shoot" at time 0.25 and
			// "reload" at 0.6. They are added before the loop below registers the clip.
			shoot.AddEvent(new AnimationEvent { time = 0.25f, functionName = "OnAnimationMessage", stringParameter = "shoot" });
			shoot.AddEvent(new AnimationEvent { time = 0.6f, functionName = "OnAnimationMessage", stringParameter = "reload" });
			// Idle holds two clips, guard_idle and guard_look. Shoot is the same clip object that
			// carries the events.
			us.animationSetting = new WalledUSABall.AnimationSetting { animation = animation, idle = new[] { Common.Clip("guard_idle", 2), Common.Clip("guard_look", 1.5f) }, shoot = shoot };
			// Append yields the idle clips followed by shoot, and each is registered under its own
			// name so the Animation can play it by that name.
			foreach (AnimationClip clip in us.animationSetting.idle.Append(shoot)) animation.AddClip(clip, clip.name);
			us.gunDamage = new DamageData { damage = 1, type = DamageData.DamageType.Bounce };
			Transform gun = Common.Add<MeshRenderer>("shotgun", us.transform.Find("bottom/center/virtualHandR")).transform;
			// The shell point sits 0.5 up the gun and the smoke 2 along its z axis. Both are
			// children of the gun, so they follow the hand.
			us.shotShellPoint = Common.Go("shellPoint", gun, new Vector3(0, 0.5f, 0)).transform;
			us.shotgunSmoke = Effect("shotgunSmoke", gun, new Vector3(0, 0, 2));
			us.shotShellSource = Common.Prefab<Transform>(null, () => Common.Add<MeshRenderer>("shotShell").transform);
			us.shootSound = Common.Sound("shotgun", 0.5f);
			us.reloadSound = Common.Sound("shotgun_reload", 0.4f);
			return us;
		}

		// The sombrero UFO: the saucer (hit on "Objects") rises over its root and fires its death ray at allies.
		static SombreroUFO UFO()
		{
			return Common.Prefab<SombreroUFO>(null, () =>
			{
				var ufo = Common.Add<SombreroUFO>("sombreroUFO");
				// The saucer child floats 18 above the root. The saucer, not the root, carries the
				// Objects layer and the radius-5 collider, so hits register on the saucer.
				ufo.entity = Common.Go("saucer", ufo.transform, new Vector3(0, 18, 0)).transform;
				ufo.entity.gameObject.layer = Objects;
				ufo.entity.gameObject.AddComponent<SphereCollider>().radius = 5;
				ufo.ufoRenderer = ufo.entity.gameObject.AddComponent<MeshRenderer>();
				ufo.ufoRenderer.sharedMaterial = new Material(Shader.Find("Sombrero/UFO")) { name = "sombrero" };
				// SimpleRotate goes on the saucer, not the root that holds the death ray.
				ufo.simpleRotate = ufo.entity.gameObject.AddComponent<SimpleRotate>();
				ufo.deathRay = Common.Add<LineRenderer>("deathRay", ufo.transform);
				// The rise curve eases from 0 at time 0 to 1 at time 1.
				ufo.riseAnimation = Curve(0, 1);
				ufo.floatSpeed = 12;
				// The UFO's hit range of 40 is larger than the cannon's 28.
				ufo.hitRange = 40;
				ufo.shootDamage = 1;
				ufo.chargeSound = Common.Sound("ufo_charge", 1);
				ufo.shootSound = Common.Sound("ufo_shoot", 0.5f);
				ufo.dieSFX = Common.Sound("ufo_die", 1.5f);
				ufo.dieEffect = Common.Prefab<GameObject>(null, () => Common.Add<ParticleSystem>("ufoExplosion").gameObject);
				return ufo;
			});
		}

		// The Mexican cannon: its clip (played while it has a target) fires a taco at its "onShoot" event.
		static MexicanCannon Cannon()
		{
			// The taco prefab is built first and captured by the cannon's factory below, which
			// hands it to the cannon as tacoSource.
			var taco = Common.Prefab<MexicanCannonTaco>(null, () =>
			{
				var t = Common.Add<MexicanCannonTaco>("taco");
				t.gameObject.AddComponent<MeshRenderer>();
				t.rotationType = Projectile.RotationType.Random;
				t.throwDuration = 1.5f;
				t.particle = Common.Add<ParticleSystem>("tacoTrail", t.transform);
				t.hitSFX = Common.Sound("taco_hit", 0.5f);
				t.hitVFX = Common.Prefab<GameObject>(null, () => Common.Add<ParticleSystem>("tacoSplash").gameObject);
				// One point of damage, with the default damage type.
				t.damage = new DamageData { damage = 1 };
				return t;
			});
			return Common.Prefab<MexicanCannon>(null, () =>
			{
				var cannon = Common.Add<MexicanCannon>("mexicanCannon");
				cannon.gameObject.layer = Objects;
				var collider = cannon.gameObject.AddComponent<SphereCollider>();
				collider.center = new Vector3(0, 3, 0);
				collider.radius = 4;
				// The barrel sits 3 up, level with the collider's centre. The shoot point and the
				// muzzle effect share (0, 5, 2), so the taco leaves from where the flash plays.
				Common.Add<MeshRenderer>("barrel", cannon.transform, new Vector3(0, 3, 0));
				var animation = cannon.gameObject.AddComponent<Animation>();
				// With playAutomatically off, the fire clip does not play when the cannon spawns;
				// it runs only when started.
				animation.playAutomatically = false;
				animation.clip = Common.Clip("cannon_fire", 2, (1, "onShoot"));
				cannon.moveSpeed = 6;
				cannon.hitRange = 28;
				cannon.shotSFX = Common.Sound("cannon_shot", 0.6f);
				cannon.dieSFX = Common.Sound("cannon_die", 1);
				cannon.dieEffect = Common.Prefab<GameObject>(null, () => Common.Add<ParticleSystem>("cannonExplosion").gameObject);
				cannon.shootPoint = Common.Go("shootPoint", cannon.transform, new Vector3(0, 5, 2)).transform;
				cannon.shootParticle = Effect("muzzle", cannon.transform, new Vector3(0, 5, 2));
				cannon.tacoSource = taco;
				return cannon;
			});
		}

		// The bag a paying immigrant holds in its right hand.
		static ObjectData MoneyBag()
		{
			// CreateInstance makes an in-memory ObjectData, so its name and title are set by hand
			// here.
			var bag = ScriptableObject.CreateInstance<ObjectData>();
			bag.name = "money_bag";
			bag.formalTitle = "Money";
			bag.objectType = ObjectData.ObjectType.Tool;
			GameObject model = Common.Prefab<GameObject>(null, () => Common.Add<MeshRenderer>("moneyBag").gameObject);
			// A single addition: the bag model, fixed to the right-hand joint.
			bag.additions = new[] { new ObjectData.Addition { model = model, joint = CountryBallBase.Joint.HandRight } };
			return bag;
		}

		public static void BuildOpening()
		{
			// The US camera at (-14, 8, -26) looks along (4, -6, 30). One step along that
			// direction reaches (-10, 2, 4), just above the avatar at (-10, 0, 2).
			Camera cameraUS = Common.Camera();
			cameraUS.transform.position = new Vector3(-14, 8, -26);
			cameraUS.transform.rotation = Quaternion.LookRotation(new Vector3(4, -6, 30));
			// In the same way, (8, 8, 40) plus (-4, -6, -26) gives (4, 2, 14), just above the
			// Mexico ball. This camera starts disabled, so only the US camera renders at first.
			var cameraMexico = Common.Add<Camera>("cameraMexico", null, new Vector3(8, 8, 40));
			cameraMexico.transform.rotation = Quaternion.LookRotation(new Vector3(-4, -6, -26));
			cameraMexico.enabled = false;
			Common.Add<MeshRenderer>("ground", null, new Vector3(0, -1, 0));
			// The wall strip is 120 wide, 8 high and 1 deep at z = 8. It stands between the US
			// balls (z from 0 to 2) and the Mexico ball (z = 14).
			Common.Add<MeshRenderer>("wall", null, new Vector3(0, 3, 8)).transform.localScale = new Vector3(120, 8, 1);

			var game = Common.Add<GameController>("gameController");
			game.gameID = "wall_opening";
			var lib = game.commonLibrary = new GameController.CommonLibrary();
			// The global sound data is an empty instance made here, not a loaded asset.
			lib.globalSound = ScriptableObject.CreateInstance<GlobalSoundData>();
			// Three tracks, with beats of 120, 140 and 128, each built by Music.
			lib.backgroundMusic = new[] { Music("music_peace", 120), Music("music_crisis", 140), Music("music_wall", 128) };
			RectTransform hud = Common.Canvas("HUD");
			var hitbox = Common.Image("hitbox", hud, 0, 0, 1280, 720, true);
			// A clear colour hides the full-screen hitbox, but a UI Image still takes raycasts at
			// zero alpha, so pointer input reaches the InputHandler and the drag EventTrigger on
			// it.
			hitbox.color = Color.clear;
			hitbox.gameObject.AddComponent<InputHandler>();
			lib.dragArea = hitbox.gameObject.AddComponent<EventTrigger>();
			lib.losingAlertRed = Common.Image("losingAlertRed", hud, 0, 0, 1280, 720);

			var layers = Common.Add<LayerTransitioner>("layerTransitioner");
			// The game menu canvas, at sort order 10, starts inactive and is the only entry in the
			// transitioner's layers.
			RectTransform menuGame = Common.Canvas("menuGame", 10);
			menuGame.gameObject.SetActive(false);
			layers.layers = new[] { menuGame.gameObject };
			// The cover has its own canvas at sort order 30, above the menu, and starts fully
			// transparent and inactive.
			layers.cover = Common.Image("cover", Common.Canvas("coverCanvas", 30), 0, 0, 1280, 720);
			layers.cover.color = new Color(0, 0, 0, 0);
			layers.cover.gameObject.SetActive(false);
			// The retry page is a full-screen backdrop, 60% black, on the menu canvas. The page
			// and its 700×400 main page both start hidden, and Button places Retry and Home 160
			// left and right of centre.
			var retry = game.retryPage = Common.Image("retryPage", menuGame, 0, 0, 1280, 720, true).gameObject.AddComponent<RetryPage>();
			retry.GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
			retry.gameObject.SetActive(false);
			retry.mainPage = Common.Rect("mainPage", retry.transform, 0, 0, 700, 400).gameObject;
			retry.mainPage.SetActive(false);
			retry.retryButton = Button("retryButton", retry.mainPage.transform, "Retry", -160);
			retry.homeButton = Button("homeButton", retry.mainPage.transform, "Home", 160);

			var opening = Common.Add<WallOpeningController>("WallOpeningController");
			opening.cameraUS = cameraUS;
			opening.cameraMexico = cameraMexico;
			CountryData usa = Resources.Load<CountryData>("country/united_state_america");
			// The avatar and the usa ball share the US country data; the Mexico ball stands across
			// the wall.
			opening.avatar = Ball("avatar", new Vector3(-10, 0, 2), usa);
			opening.usa = Ball("usa", new Vector3(-16, 0, 0), usa);
			opening.mexico = Ball("mexico", new Vector3(4, 0, 14), Resources.Load<CountryData>("country/mexico"));
			// Each bubble sits 10 above its ball, sharing that ball's x and z.
			opening.talkUS = Talk("talkUS", new Vector3(-10, 10, 2));
			opening.talkMexico = Talk("talkMexico", new Vector3(4, 10, 14));
			opening.talkSound = Common.Sound("wall_talk", 4);
			opening.car = Common.Add<MeshRenderer>("car", null, new Vector3(-47, 1, 0)).transform;
			opening.driveSound = Common.Sound("car_drive", 4.5f);
			RectTransform end = Common.Canvas("endPage", 5);
			opening.endPage = end.gameObject;
			// The logo and the unlock text sit on the end page canvas, at sort order 5, which
			// starts inactive.
			opening.logo = Common.Text("logo", end, "THE GREAT WALL", 0, 120, 600, 80).gameObject;
			opening.unlockText = Common.Text("unlockText", end, "New mode unlocked", 0, 40, 600, 60).gameObject;
			end.gameObject.SetActive(false);
			// This string must match the name the wall scene is registered under.
			opening.mainScene = "wall";

			// The earth behind, with a hidden ball for each weapon.
			Transform earth = Common.Add<MeshRenderer>("earth", null, new Vector3(0, 30, 140)).transform;
			// Each ball is named after its weapon asset and placed i/Length of a full turn about
			// z, at radius 40 in the earth's space. With four weapons, for example, they sit at
			// 0°, 90°, 180° and 270°. The float 360f keeps the division from truncating, and with
			// no weapons the loop never runs.
			PlayerWeaponData[] weapons = Resources.LoadAll<PlayerWeaponData>("playerWeapon");
			for (int i = 0; i < weapons.Length; i++)
			{
				var ball = Common.Add<EarthBackground>(weapons[i].name, earth, Quaternion.Euler(0, 0, 360f * i / weapons.Length) * Vector3.up * 40);
				ball.gameObject.AddComponent<MeshRenderer>();
				// A zero scale hides each ball until something scales it up.
				ball.transform.localScale = Vector3.zero;
			}
		}

		static CountryBallBackground Ball(string name, Vector3 position, CountryData country)
		{
			// MenuScene.Ball builds the ball with no parent; this method adds the country and the
			// two clips.
			CountryBallBackground ball = MenuScene.Ball(name, null, position);
			ball.country = country;
			ball.lookAndPickAnimation = Common.Clip("look_and_pick", 1.2f);
			ball.crossAnimation = Common.Clip("cross_wall", 2);
			return ball;
		}

		// A speech bubble over a ball, off until the talk: its text renders the talk's text key.
		static Canvas Talk(string name, Vector3 position)
		{
			var canvas = Common.Add<Canvas>(name, null, position);
			// A world-space canvas places the bubble in the scene. It starts disabled, so nothing
			// shows until the talk.
			canvas.renderMode = RenderMode.WorldSpace;
			canvas.enabled = false;
			Common.Text(name + "Text", canvas.transform, "", 0, 0, 400, 100).gameObject.AddComponent<UI_LenovaFormat_RenderDoubleLanguage>();
			return canvas;
		}

		static GameObject Button(string name, Transform parent, string label, float x)
		{
			// Each button is 260×80 at y = -100, with a 240×60 label inset inside it.
			var button = Common.Image(name, parent, x, -100, 260, 80, true).gameObject;
			button.AddComponent<BasicButton>();
			Common.Text(name + "Label", button.transform, label, 0, 0, 240, 60);
			return button;
		}

		static BackgroundMusic Music(string name, float beat)
		{
			// Every track gets a 90-length clip, paired with the beat the caller gives.
			return new BackgroundMusic { clip = Common.Sound(name, 90), beat = beat };
		}

		static AnimationCurve Curve(float start, float end)
		{
			// new Keyframe(time, value) has zero tangents, so the curve eases out of its start and
			// into its end. Halfway through it gives the average of the two values: for Curve(3,
			// 1.2f), that is 2.1 at time 0.5.
			return new AnimationCurve(new Keyframe(0, start), new Keyframe(1, end));
		}

		static AudioSource Loop(GameObject go, string clip, float length)
		{
			// Unlike Source in the weapons file, this helper always loops; it never plays on
			// awake.
			var source = go.AddComponent<AudioSource>();
			source.clip = Common.Sound(clip, length);
			source.loop = true;
			source.playOnAwake = false;
			return source;
		}

		// A particle effect that plays only when the code plays it.
		static ParticleSystem Effect(string name, Transform parent, Vector3 position = default(Vector3))
		{
			var effect = Common.Add<ParticleSystem>(name, parent, position);
			var main = effect.main;
			// main is a struct, but setting a field on it writes through to the particle system,
			// so it needs no assigning back.
			main.playOnAwake = false;
			return effect;
		}
	}
}
