// The main mode's scene ("MainScene") and what every game mode's scene holds (MainScene.Shared): the planet, the main camera
// with its orbit control and camera set, the HUD (drag area wired to the camera as the scene file did, upper panel,
// speech bubbles, crisis icons, comic, pause, losing alert, game-over screen, weapon bar), the health-bar, coin and
// country-ball prefabs and the shared sounds, around the mode's own GameController. Art is blank.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterMain() { Register("MainScene", MainScene.Build); }
	}

	public static class MainScene
	{
		public static void Build()
		{
			// The shared scene comes first, under game ID "main"; the tutorial pieces below are
			// added to its HUD and to the world afterwards.
			var game = Shared<MainGameController>("main", out RectTransform hud);
			game.gameSetting = Resources.Load<MainGameSetting>("setting/main");
			// The crises this build has the prefab (or the ball's object) of.
			game.crisises = Resources.LoadAll<CrisisData>("crisis").Where(c => c.source != null).ToArray();
			var tutor = game.tutorLibrary = new MainGameController.TutorLibrary();
			tutor.tutorCrisis = Resources.Load<CrisisData>("crisis/rioter");
			// The tutorial's black block covers the whole 1280 by 720 HUD; the leading path and
			// the arrow are world objects, not UI, and the arrow starts inactive with a 14-unit
			// upward offset.
			tutor.blackBlock1 = Common.Image("tutorBlack", hud, 0, 0, 1280, 720);
			tutor.blackBlock1.color = Color.black;
			tutor.ring = Common.Image("tutorRing", hud, 0, 0, 200, 160).gameObject;
			tutor.leadingPath = Common.Add<LeadingPath>("leadingPath");
			tutor.leadingPath.gameObject.AddComponent<MeshFilter>();
			tutor.leadingPath.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Path"));
			tutor.leadingPath.textureOffset = new Vector2(0, 1);
			tutor.arrow = Common.Add<EarthObjectMarker>("tutorArrow");
			tutor.arrow.relativeOffset = new Vector3(0, 14, 0);
			tutor.arrow.gameObject.SetActive(false);
		}

		// What every game mode's scene holds, around its controller T (and upper panel P); hud is the overlay canvas for the mode's own UI.
		public static T Shared<T>(string gameID, out RectTransform hud) where T : GameController { return Shared<T, UpperPanel>(gameID, out hud); }
		public static T Shared<T, P>(string gameID, out RectTransform hud) where T : GameController where P : UpperPanel
		{
			// Built in order of use: the planet and the camera come first because the controller,
			// the orbit control and the drag triggers all take references to them, and the HUD
			// canvas exists before anything is parented to it.
			var planet = Common.Add<Planet>("planet");
			// The planet's radius and its ground collider's are both 68 but set separately, so
			// changing one means changing the other (the emu farms sit at 68 too).
			planet.radius = 68;
			// The planet is on "BG", not on "Objects", the layer of the tappable colliders.
			planet.gameObject.layer = LayerMask.NameToLayer("BG");
			var ground = planet.gameObject.AddComponent<SphereCollider>();
			ground.radius = 68;
			planet.gameObject.AddComponent<MeshRenderer>();

			Camera camera = Common.Camera();
			// At z = -150 the camera starts 82 units from the planet's surface (150 - 68).
			camera.transform.position = new Vector3(0, 0, -150);
			var orbit = camera.gameObject.AddComponent<CameraController>();
			orbit.dragSpeed = 180;
			orbit.groundCollider = ground;
			orbit.rollSound = camera.gameObject.AddComponent<AudioSource>();
			orbit.rollSound.clip = Common.Sound("roll", 2f);
			orbit.rollSound.loop = true;
			var set = Common.Add<CameraSet>("cameraSet");
			set.mainCamera = camera;
			// The background and foreground cameras are children at zero offset, so they follow
			// every move of the main camera.
			set.backgroundCamera = Common.Add<Camera>("backgroundCamera", camera.transform);
			set.foregroundCamera = Common.Add<Camera>("foregroundCamera", camera.transform);

			var game = Common.Add<T>("gameController");
			game.gameID = gameID;
			game.planet = planet;
			game.camera = orbit;
			var lib = game.commonLibrary = new GameController.CommonLibrary();

			hud = Common.Canvas("HUD");
			// A transparent full-screen image that takes raycasts; since it is made first,
			// everything added to the HUD later is drawn above it and gets touches before it, so
			// drags reach the camera only where no later raycast target covers it.
			var drag = Common.Image("dragArea", hud, 0, 0, 1280, 720, true);
			drag.color = Color.clear;
			lib.dragArea = drag.gameObject.AddComponent<EventTrigger>();
			Trigger(lib.dragArea, EventTriggerType.BeginDrag, orbit.onEarthDragStart);
			Trigger(lib.dragArea, EventTriggerType.Drag, orbit.onEarthDrag);
			Trigger(lib.dragArea, EventTriggerType.EndDrag, orbit.onEarthDragEnd);

			// The canvas origin is its centre, so y = 310 with height 100 puts the upper panel on
			// the band from 260 to 360, the top edge.
			var upper = game.upperPanel = Common.Ui<P>("upperPanel", hud, 0, 310, 1280, 100);
			upper.score = Common.Text("score", upper.transform, "000000", 480, 0, 200, 40);
			var bar = upper.happinessBar = Common.Ui<HappinessBar>("happinessBar", upper.transform, 0, 10, 400, 30);
			bar.barBack = (RectTransform)Common.Image("barBack", bar.transform, 0, 0, 400, 30).transform;
			// The front bar's pivot is its left edge, placed at -200, the back bar's left edge, so
			// changes to its width grow and shrink it from the left end.
			bar.barFront = (RectTransform)Common.Image("barFront", bar.transform, -200, 0, 400, 30).transform;
			bar.barFront.pivot = new Vector2(0, 0.5f);
			bar.icon = Common.Image("happinessIcon", bar.transform, 200, 0, 40, 40);
			bar.icons = Enumerable.Range(0, 5).Select(i => Resources.Load<Sprite>("ui/happiness_" + i)).ToArray();
			bar.reducingEffect = Common.Ui<RawImage>("reducingEffect", bar.transform, 0, 0, 400, 30);
			bar.reducingEffect.raycastTarget = false;
			// The desk balls stand 1000 units up, far from the planet at the origin.
			Transform desk = Common.Go("upperPanelBalls", null, new Vector3(0, 1000, 0)).transform;
			upper.leftBall = Balls.UpperBall("avatarBall", desk, new Vector3(-10, 0, 0), true);
			Transform usaDesk = Common.Go("usaDesk", desk, new Vector3(10, 0, 0)).transform; // the US ball at its table
			Common.Go("table", usaDesk, new Vector3(0, 0, -2));
			upper.rightBall = Balls.UpperBall("usaBall", usaDesk, Vector3.zero, false);
			// Body makes a new flag material for every ball, so setting this texture changes the
			// USA ball alone, not the avatar.
			upper.rightBall.renderer.sharedMaterial.mainTexture = Resources.Load<Texture2D>("flag/united_state_america");
			// Centred at (-590, 310) and 80 wide, the pause button ends 10 pixels from the left
			// edge (-640) and from the top (360).
			Common.Button("pauseButton", hud, game.onPauseTap, -590, 310, 80, 80);

			var bubble = lib.upperTextBubble = Common.Ui<UpperPanelTextBubble>("textBubble", hud, 0, 220, 700, 90);
			bubble.text = Common.Text("bubbleText", bubble.transform, "", 0, 0, 600, 80);
			bubble.usaSide = Common.Image("usaSide", bubble.transform, 320, 0, 60, 60).gameObject;
			bubble.avatarSide = Common.Image("avatarSide", bubble.transform, -320, 0, 60, 60).gameObject;
			bubble.gameObject.SetActive(false);
			var npc = game.npcSpeak = Common.Ui<NpcSpeakSystem>("npcSpeak", hud, -420, 0, 400, 400);
			npc.root = npc.transform;
			npc.bubbleSource = NpcBubble();
			lib.crisisIcons = Common.Ui<GridLayoutGroup>("crisisIcons", hud, -560, 180, 120, 260);

			var weapons = lib.bottomWeaponPanel = Common.Ui<BottomWeaponPanel>("bottomWeaponPanel", hud, 0, -300, 520, 120);
			weapons.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 20;
			var button = weapons.sourceButton = Common.Image("weaponButton", weapons.transform, 0, 0, 160, 120, true).gameObject.AddComponent<BottomWeaponButton>();
			button.buttonBase = button.GetComponent<Image>();
			button.image1 = Common.Image("weaponIcon", button.transform, 0, 0, 100, 100);
			button.buttonDark = Common.Image("weaponDark", button.transform, 0, 0, 160, 120);
			button.spriteOff = Resources.Load<Sprite>("ui/weapon_off");
			button.spriteOn = Resources.Load<Sprite>("ui/weapon_on");
			button.spritePassive = Resources.Load<Sprite>("ui/weapon_passive");
			button.clickSound = Common.Sound("click", 0.2f);
			// The weapon button is a template: made inactive, it takes no place in the horizontal
			// layout and is not shown.
			button.gameObject.SetActive(false);

			// The red overlay starts fully transparent and, like every Image here not asked for
			// raycasts, lets touches through to the drag area.
			lib.losingAlertRed = Common.Image("losingAlertRed", hud, 0, 0, 1280, 720);
			lib.losingAlertRed.color = new Color(1, 0, 0, 0);
			lib.losingAlert = Common.Add<AudioSource>("losingAlert");
			lib.losingAlert.clip = Common.Sound("alert", 1f);
			lib.losingAlert.loop = true;
			lib.losingAlert.playOnAwake = false;

			// Each panel comes from Panel, so it starts hidden, and its buttons call the panel's
			// own methods as persistent calls.
			var comic = lib.InfoComicPanel = Panel<InfoComicPanel>("infoComicPanel", hud);
			comic.title = Common.Text("comicTitle", comic.transform, "", 0, 250, 600, 60);
			comic.comicArea = Common.Rect("comicArea", comic.transform, 0, 20, 800, 360).gameObject;
			comic.image = Common.Image("comicImage", comic.comicArea.transform, 0, 0, 800, 360);
			comic.iconImage = Common.Image("comicIcon", comic.transform, 0, 20, 200, 200);
			comic.instruction = Common.Text("comicText", comic.transform, "", 0, -220, 800, 80);
			Common.Button("comicLast", comic.transform, comic.onLastTap, -500, 20, 100, 100);
			Common.Button("comicNext", comic.transform, comic.onNextTap, 500, 20, 100, 100);
			Common.Button("comicClose", comic.transform, comic.onExitTap, 0, -310, 200, 70);

			var pause = lib.pausePanel = Panel<PausePanel>("pausePanel", hud);
			pause.menuScene = "menu";
			Common.Text("pauseTitle", pause.transform, "Paused", 0, 150, 300, 60);
			Common.Button("resumeButton", pause.transform, pause.onResumeTap, 0, 0, 240, 80);
			Common.Button("homeButton", pause.transform, pause.onHomeTap, 0, -120, 240, 80);

			var over = lib.gameOver = Panel<GameOverScreen>("gameOverScreen", hud);
			over.message = Common.Text("gameOverMessage", over.transform, "", 0, 0, 800, 80);

			// Two separate health-bar prefabs built the same way, each with its own material.
			lib.healthEnemy = HealthBar("healthEnemy");
			lib.healthFriend = HealthBar("healthFriend");
			lib.countrySource = Balls.CountryBallPrefab();
			var coins = Common.Add<CoinSpawnModule>("coinSpawn");
			// The coin and piggy prefabs go both to the spawn module and to the library, so both
			// refer to the same assets; a coin pays 1 and a piggy 10.
			coins.coinSource = lib.coinSource = CoinPrefab("coin", 1);
			coins.piggySource = lib.piggySource = CoinPrefab("piggy", 10);
			coins.dateSets = new CoinSpawnModule.DateSet[0];
			coins.coinTime = 3;
			lib.globalSound = Sounds();
			return game;
		}

		static void Trigger(EventTrigger trigger, EventTriggerType id, UnityAction<BaseEventData> call)
		{
			// One entry per event type, each with a persistent listener, as a scene file stores
			// it.
			var entry = new EventTrigger.Entry { eventID = id };
			entry.callback.AddPersistentListener(call);
			trigger.triggers.Add(entry);
		}

		// A hidden full-screen panel over the HUD whose backdrop takes the touches.
		static T Panel<T>(string name, Transform hud) where T : Component
		{
			// A 60% black backdrop that takes raycasts, so while a panel is shown, touches stop at
			// it instead of reaching the drag area; the component sits on the backdrop object, so
			// showing the panel means activating that object.
			var panel = Common.Image(name, hud, 0, 0, 1280, 720, true);
			panel.color = new Color(0, 0, 0, 0.6f);
			panel.gameObject.SetActive(false);
			return panel.gameObject.AddComponent<T>();
		}

		static CountryOnEarthTextBubble NpcBubble()
		{
			return Common.Prefab<CountryOnEarthTextBubble>(null, () =>
			{
				// Both sides of the bubble are built alike, each with its own text named "npcText"
				// and its own profile.
				var b = Common.Rect("npcBubble", null, 0, 0, 400, 80).gameObject.AddComponent<CountryOnEarthTextBubble>();
				b.canvasGroup = b.gameObject.AddComponent<CanvasGroup>();
				b.leftRoot = Common.Rect("left", b.transform).gameObject;
				b.rightRoot = Common.Rect("right", b.transform).gameObject;
				b.leftText = Common.Text("npcText", b.leftRoot.transform);
				b.rightText = Common.Text("npcText", b.rightRoot.transform);
				b.leftProfile = Profile(b.leftRoot.transform);
				b.rightProfile = Profile(b.rightRoot.transform);
				return b;
			});
		}

		static CountryOnEarthTextBubble.CountryProfile Profile(Transform side)
		{
			// The flag sits inside the ball rect, while the unique profile hangs straight from the
			// side; neither takes raycasts.
			var profile = new CountryOnEarthTextBubble.CountryProfile { ball = Common.Rect("ball", side).gameObject, line = Common.Rect("line", side).gameObject };
			profile.flag = Common.Ui<RawImage>("flag", profile.ball.transform);
			profile.uniqueProfile = Common.Ui<RawImage>("uniqueProfile", side);
			profile.flag.raycastTarget = profile.uniqueProfile.raycastTarget = false;
			return profile;
		}

		static HealthUI HealthBar(string name)
		{
			return Common.Prefab<HealthUI>(null, () =>
			{
				var health = Common.Add<HealthUI>(name);
				health.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("UI/HealthBar"));
				return health;
			});
		}

		// A coin (or piggy bank) hovering over the planet: tapped on layer "Objects", it pays its coins.
		static GameObject CoinPrefab(string name, int earn)
		{
			// Each kind gets its own sparkle prefab, made before the coin so the coin's build can
			// point to it.
			GameObject sparkle = Common.Prefab<GameObject>(null, () => Common.Add<ParticleSystem>(name + "Sparkle").gameObject);
			return Common.Prefab<GameObject>(null, () =>
			{
				var coin = Common.Add<Coin>(name);
				coin.coinEarn = earn;
				coin.hitEffect = sparkle;
				coin.gameObject.layer = LayerMask.NameToLayer("Objects");
				coin.gameObject.AddComponent<SphereCollider>().radius = 3;
				coin.gameObject.AddComponent<MeshRenderer>();
				return coin.gameObject;
			});
		}

		static GlobalSoundData Sounds()
		{
			// The sound set is made in code as a fresh ScriptableObject instance rather than
			// loaded from Resources.
			var sounds = ScriptableObject.CreateInstance<GlobalSoundData>();
			sounds.name = "globalSound";
			sounds.musicNormal = Common.Sound("music_normal", 120f);
			sounds.musicUrgent = Common.Sound("music_urgent", 90f);
			sounds.switchAttack = Common.Sound("switch_attack", 0.3f);
			sounds.coins = Common.Sound("coins", 0.5f);
			sounds.failTap = Common.Sound("fail_tap", 0.3f);
			return sounds;
		}
	}
}
