// The game-over scene as its scene file holds it: the controller with one ending per game-over reason (in the enum's
// order), each ending's set (balls, cameras, bubbles, clips), the result page and the share image rig; the ending test
// scene with one ending; the "Where's America" picture scene. Art is blank.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>
		/// Binds the three scene names to their builders, so each name can be asked for like any
		/// other registered scene.
		/// </summary>
		static partial void RegisterGameOver()
		{
			Register("gameover", GameOverSets.BuildGameOver);
			Register("ending_test", GameOverSets.BuildEndingTest);
			Register("where_merica", GameOverSets.BuildWhereMerica);
		}
	}

	/// <summary>
	/// Each ending is built as its own tree under an object named after its type, with cameras,
	/// balls and canvases as children, so switching that root on or off shows or hides the whole
	/// set.
	/// </summary>
	static class GameOverSets
	{
		/// <summary>
		/// The sanction set is built alone and left active, unlike in BuildGameOver, where every
		/// ending starts off.
		/// </summary>
		public static void BuildEndingTest()
		{
			Common.Add<EndingTester>("EndingTester").soundLibrary = EndingSounds();
			Sanction();
		}

		public static void BuildGameOver()
		{
			var controller = Common.Add<GameOverController>("GameOverController");
			controller.soundLibrary = EndingSounds();
			// One burn object fills both the Normal and the NotEnoughPopulation slots, so those
			// two reasons play the same ending; the array has eight entries in the enum's order,
			// and reordering it changes which reason gets which set.
			EndingBase burn = Burn();
			// Normal, NotEnoughPopulation, PlayerDamageTooMuch, TooDepressive, Obesity, Emu, WallDestroy, YouKillUS
			controller.endings = new EndingBase[] { burn, burn, Sanction(), Vault(), Obesity(), Emu(), NoWall(), KillUsa() };
			// Every ending starts inactive, including the shared burn set, which is switched off
			// twice without harm.
			foreach (EndingBase ending in controller.endings) ending.gameObject.SetActive(false);
			// Sorting order 10 puts the result page above the endings' canvases, which keep order
			// 0; the page is hidden once its children are made.
			RectTransform page = Common.Canvas("ResultPage", 10);
			controller.resultPage = page.gameObject;
			controller.scoreText = Common.Text("score", page, "", 0, 100);
			controller.timeText = Common.Text("time", page, "", 0, 40);
			// The three buttons sit 200 pixels below the page centre at x -200, 0 and 200, each
			// with a persistent call to one of the controller's handlers.
			Common.Button("Retry", page, controller.onRetryTap, -200, -200);
			Common.Button("Home", page, controller.onHomeTap, 0, -200);
			Common.Button("Share", page, controller.onShareTap, 200, -200);
			page.gameObject.SetActive(false);
			controller.shareSetup = Share();
		}

		/// <summary>
		/// Each call makes new clips, so the test scene and the game-over controller never share
		/// one AudioClip.
		/// </summary>
		static GameOverController.SoundLibrary EndingSounds()
		{
			return new GameOverController.SoundLibrary { music = Common.Sound("music_gameover", 60), talk = Common.Sound("talk", 0.3f) };
		}

		/// <summary>
		/// The root's name comes from the type, for example "BurnEnding", and scriptKey holds the
		/// ending's own key, such as "burn".
		/// </summary>
		static T Ending<T>(string scriptKey) where T : EndingBase
		{
			var ending = Common.Add<T>(typeof(T).Name);
			ending.scriptKey = scriptKey;
			return ending;
		}

		/// <summary>
		/// With no country given, the CountryData field is left unset and no resource is loaded.
		/// </summary>
		static CountryBallBackground Ball(string name, Transform parent, Vector3 position, string country = null)
		{
			var ball = Common.Add<CountryBallBackground>(name, parent, position);
			ball.renderer = Balls.Body(ball.gameObject);
			if (country != null) ball.country = Resources.Load<CountryData>("country/" + country);
			return ball;
		}

		/// <summary>
		/// Every call builds a separate prefab with no Resources path, so KillUsa, NoWall and
		/// WhereMerica each hold their own.
		/// </summary>
		static CountryBallBackground BallPrefab()
		{
			return Common.Prefab<CountryBallBackground>(null, () => Ball("country", null, Vector3.zero));
		}

		/// <summary>
		/// The camera aims at its parent's world position, so parent must not be null; at (0,3,-12)
		/// under a parent at the origin it looks along (0,-3,12). Passing active as false leaves it
		/// switched off.
		/// </summary>
		static Camera Cam(string name, Transform parent, Vector3 position, bool active = true)
		{
			var camera = Common.Add<Camera>(name, parent, position);
			camera.transform.forward = parent.position - camera.transform.position;
			camera.gameObject.SetActive(active);
			return camera;
		}

		// A canvas of the ending's set; its bubbles are images with their text.
		static RectTransform Ui(Transform parent, string name = "Canvas")
		{
			// The canvas is made at the root and reparented without keeping its world position, so
			// its centring offset and screen size stay relative to the new parent.
			RectTransform canvas = Common.Canvas(name);
			canvas.SetParent(parent, false);
			return canvas;
		}

		/// <summary>
		/// A 420 by 120 image with a centred 400 by 100 text; the image's object is returned, so
		/// hiding it hides the text as well.
		/// </summary>
		static GameObject Bubble(string name, Transform parent, float x = 0, float y = 200, string text = "")
		{
			Image bubble = Common.Image(name, parent, x, y, 420, 120);
			Common.Text(name + "Text", bubble.transform, text, 0, 0, 400, 100);
			return bubble.gameObject;
		}

		/// <summary>
		/// The names chain from the canvas: "canvasUK" holds "canvasUKBubble", which holds
		/// "canvasUKBubbleText".
		/// </summary>
		static Canvas BubbleCanvas(string name, Transform parent, float x, string text = "")
		{
			RectTransform canvas = Ui(parent, name);
			Bubble(name + "Bubble", canvas, x, 200, text);
			return canvas.GetComponent<Canvas>();
		}

		/// <summary>
		/// The black fade is made before both bubbles, so as earlier siblings on one canvas the
		/// bubbles draw over it.
		/// </summary>
		static BurnEnding Burn()
		{
			var e = Ending<BurnEnding>("burn");
			e.camera = Cam("camera", e.transform, new Vector3(0, 3, -12));
			e.player = Ball("player", e.transform, Vector3.zero);
			e.knotMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = "knot" };
			RectTransform ui = Ui(e.transform);
			e.fade = Common.Image("fade", ui, 0, 0, 1280, 720);
			e.fade.color = Color.black;
			e.textBubble1 = Bubble("bubble1", ui, -300);
			e.textBubble2 = Bubble("bubble2", ui, 300);
			return e;
		}

		/// <summary>
		/// The gun sits one unit up, right and forward of the ball, with its muzzle fire a unit
		/// ahead of it and hidden at the start.
		/// </summary>
		static CountryBallBackground Gunner(string name, Transform parent, Vector3 position, string country)
		{
			CountryBallBackground ball = Ball(name, parent, position, country);
			var gun = Common.Add<GunFire>("gun", ball.transform, new Vector3(1, 1, 1));
			gun.fire = Common.Go("fire", gun.transform, new Vector3(0, 0, 1));
			gun.fire.SetActive(false);
			return ball;
		}

		/// <summary>
		/// The avatar gunner has no country, and the final camera starts off. Forty emus are placed
		/// in a 60 by 20 rectangle centred on the group at z 40, and birdsFinalPos lies at z 200.
		/// </summary>
		static EmuEnding Emu()
		{
			var e = Ending<EmuEnding>("emu");
			Transform t = e.transform;
			e.stepSound = Common.Add<AudioSource>("steps", t);
			e.stepSound.clip = Common.Sound("emu_steps", 2);
			e.stepSound.loop = true;
			e.shootSound = Common.Sound("shoot", 0.2f);
			e.emuSound = new[] { Common.Sound("emu", 0.5f) };
			e.australiaBall = Gunner("australia", t, new Vector3(-3, 0, 0), "australia");
			e.avatarBall = Gunner("avatar", t, new Vector3(3, 0, 0), null);
			e.subtitle = Common.Text("subtitle", Ui(t), "", 0, -300, 1000, 60);
			e.playerCameras = new[] { Cam("playerCamera1", t, new Vector3(-6, 2, -8)), Cam("playerCamera2", t, new Vector3(6, 2, -8)) };
			e.emuCameras = new[] { Cam("emuCamera1", t, new Vector3(-10, 2, 20)), Cam("emuCamera2", t, new Vector3(10, 2, 20)) };
			e.finalCamera = Cam("finalCamera", t, new Vector3(0, 5, -20), false);
			e.finalCameraDst = Common.Go("finalCameraDst", t, new Vector3(0, 40, -60)).transform;
			e.ground = Common.Add<MeshRenderer>("ground", t).gameObject;
			var emus = Common.Add<EmuGroup>("emus", t, new Vector3(0, 0, 40));
			emus.emuSource = Common.Prefab<MeshRenderer>(null, () => Common.Add<MeshRenderer>("emu"));
			emus.spawnRect = new Rect(-30, -10, 60, 20);
			emus.number = 40;
			e.birds = emus.transform;
			e.birdsFinalPos = new Vector3(0, 0, 200);
			return e;
		}

		/// <summary>
		/// Only the first camera is live at the start; the rings have radii 12 and 28, and
		/// cameraRingPos matches camera2's x and y.
		/// </summary>
		static KillUsaEnding KillUsa()
		{
			var e = Ending<KillUsaEnding>("kill_usa");
			Transform t = e.transform;
			e.camera1 = Cam("camera1", t, new Vector3(0, 3, -10));
			e.camera2 = Cam("camera2", t, new Vector3(40, 15, 0), false);
			e.player = Ball("player", t, Vector3.zero);
			e.ballSource = BallPrefab();
			e.canvasPlayer = BubbleCanvas("canvasPlayer", t, -300);
			e.canvasUK = BubbleCanvas("canvasUK", t, 300);
			e.canvasJob = BubbleCanvas("canvasJob", t, 0, "WANTED: a new world police");
			e.music = Common.Sound("music_war", 60);
			e.firstRingRadius = 12;
			e.secondRingRadius = 28;
			e.cameraRingPos = new Vector2(40, 15);
			e.firstRingCountrys = new[] { Resources.Load<CountryData>("country/united_kingdom") };
			e.exceptionCountrys = new[] { Resources.Load<CountryData>("country/united_state_america"), Resources.Load<CountryData>("country/france") };
			e.cameraTarget = Common.Go("cameraTarget", t).transform;
			// Every equipment item except the baguette goes into the shared weapon list; the
			// baguette is kept apart as France's own weapon.
			e.weapons = Resources.LoadAll<ObjectData>("equipment").Where(o => o.name != "baguette").ToArray();
			e.franceData = Resources.Load<CountryData>("country/france");
			e.franceWeapon = Resources.Load<ObjectData>("equipment/baguette");
			return e;
		}

		static NoWallEnding NoWall()
		{
			var e = Ending<NoWallEnding>("no_wall");
			Transform t = e.transform;
			e.camera1 = Cam("camera1", t, new Vector3(0, 3, -12));
			e.camera2 = Cam("camera2", t, new Vector3(8, 3, -6));
			e.camera2Spot2 = Common.Go("camera2Spot2", t, new Vector3(4, 2, -4)).transform;
			e.player = Ball("player", t, new Vector3(-2, 0, 0));
			e.america = Ball("america", t, new Vector3(2, 0, 0), "united_state_america");
			e.americaAnimation = e.america.gameObject.AddComponent<Animation>();
			e.america.idleAnimations = new[] { Common.Clip("Idle01", 2) };
			// Both events call "trigger"; the string parameters "pick" and "reload" set on them
			// tell the two apart, and the edited array is written back through events.
			AnimationClip pullGun = Common.Clip("usa_pullGun", 1, (0.3f, "trigger"), (0.7f, "trigger"));
			AnimationEvent[] pullGunEvents = pullGun.events;
			pullGunEvents[0].stringParameter = "pick";
			pullGunEvents[1].stringParameter = "reload";
			pullGun.events = pullGunEvents;
			e.americaAnimation.AddClip(pullGun, pullGun.name);
			e.americaAnimation.AddClip(Common.Clip("Idle02", 2), "Idle02");
			// Messages from the USA ball's animation events reach the ending through a persistent
			// listener on OnUSAnimationMessage.
			e.america.gameObject.AddComponent<AnimationMessager>().onTriggered.AddPersistentListener(e.OnUSAnimationMessage);
			e.countrySource = BallPrefab();
			// The spawn references are scaled to 60 by 10 in front and 80 by 15 behind, set beside
			// counts of 6 and 10 countries.
			e.spawnFrontRef = Common.Go("spawnFront", t, new Vector3(-30, 0, 10)).transform;
			e.spawnFrontRef.localScale = new Vector3(60, 1, 10);
			e.spawnBackRef = Common.Go("spawnBack", t, new Vector3(-40, 0, 25)).transform;
			e.spawnBackRef.localScale = new Vector3(80, 1, 15);
			e.countryFrontNum = 6;
			e.countryBackNum = 10;
			e.canvas1player = BubbleCanvas("canvas1player", t, -300);
			e.canvas1usa = BubbleCanvas("canvas1usa", t, 300, "...");
			e.canvas2player = BubbleCanvas("canvas2player", t, -300);
			e.canvas2usa = BubbleCanvas("canvas2usa", t, 300);
			e.pickSound = Common.Sound("gun_pick", 0.3f);
			e.reloadSound = Common.Sound("gun_reload", 0.4f);
			e.music = Common.Sound("music_wall", 60);
			return e;
		}

		/// <summary>
		/// Two shots, each a camera with its own canvas of bubbles; the avatar's first bubble sits
		/// at the canvas centre (y 0), and the others sit 200 pixels up.
		/// </summary>
		static ObesityEnding Obesity()
		{
			var e = Ending<ObesityEnding>("obesity");
			Transform t = e.transform;
			e.countryUS = Ball("us", t, new Vector3(-3, 0, 0), "united_state_america");
			e.countrySwiss = Ball("swiss", t, new Vector3(3, 0, 0), "switzerland");
			e.countryAvatar = Ball("avatar", t, new Vector3(0, 0, -2));
			e.camera1 = Cam("camera1", t, new Vector3(0, 3, -12));
			e.canvas1 = Ui(t, "canvas1").GetComponent<Canvas>();
			e.text1BubbleUS = Bubble("bubble1US", e.canvas1.transform, -300);
			e.text1BubbleSwiss = Bubble("bubble1Swiss", e.canvas1.transform, 300);
			e.text1BubbleAvatar = Bubble("bubble1Avatar", e.canvas1.transform, 0, 0);
			e.camera2 = Cam("camera2", t, new Vector3(6, 2, -6));
			e.canvas2 = Ui(t, "canvas2").GetComponent<Canvas>();
			e.text2BubbleSwiss = Bubble("bubble2Swiss", e.canvas2.transform, 300);
			e.text2BubbleAvatar = Bubble("bubble2Avatar", e.canvas2.transform, -300);
			e.faceSad = new Texture2D(8, 8) { name = "face_sad" };
			e.faceWorry = new Texture2D(8, 8) { name = "face_worry" };
			var heart = Common.Add<MeshRenderer>("heartbeat", t, new Vector3(0, 6, 0));
			heart.sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = "heartbeat" };
			// The heartbeat is one renderer 6 units above the set, given as a one-element array.
			e.heartBeat = new Renderer[] { heart };
			e.black = Common.Image("black", Ui(t, "blackCanvas"), 0, 0, 1280, 720).gameObject;
			e.black.GetComponent<Image>().color = Color.black;
			return e;
		}

		static SanctionEnding Sanction()
		{
			var e = Ending<SanctionEnding>("sanction");
			Transform t = e.transform;
			e.camera1 = Cam("camera1", t, new Vector3(0, 3, -10));
			e.camera2 = Cam("camera2", t, new Vector3(0, 12, -30));
			e.player = Ball("player", t, Vector3.zero);
			// The world turning its back is shown with the second camera, the player's home with the first; the first shot is home.
			GameObject home = Common.Go("home", t), world = Common.Go("world", t);
			Ball("china", world.transform, new Vector3(-8, 0, 8), "china");
			Ball("russia", world.transform, new Vector3(8, 0, 8), "russia");
			Common.Go("house", home.transform, new Vector3(0, 0, 4));
			e.camera1.gameObject.AddComponent<bririnor.ActiveSync>().list = new[] { home };
			e.camera2.gameObject.AddComponent<bririnor.ActiveSync>().list = new[] { world };
			// The second camera and the world group are both switched off here, so only home's
			// objects are live until the second shot begins.
			e.camera2.gameObject.SetActive(false);
			world.SetActive(false);
			RectTransform ui = Ui(t);
			e.textBubble1 = Bubble("bubble1", ui, -300);
			e.textBubble2 = Bubble("bubble2", ui, 300);
			return e;
		}

		/// <summary>
		/// cameraPos1 equals the camera's starting position (0,2,-20), and cameraPos2 is 12 units
		/// nearer on z. The 6 by 6 door centred at y 3 spans y 0 to 6, and doorStartX is 8.
		/// </summary>
		static VaultEnding Vault()
		{
			var e = Ending<VaultEnding>("vault");
			Transform t = e.transform;
			e.camera = Cam("camera", t, new Vector3(0, 2, -20));
			e.textField = Common.Text("vaultText", Ui(t), "", 0, -280, 1000, 60);
			e.player = Ball("player", t, new Vector3(0, 0, 4));
			e.cameraPos1 = new Vector3(0, 2, -20);
			e.cameraPos2 = new Vector3(0, 2, -8);
			e.door = Common.Add<MeshRenderer>("door", t, new Vector3(0, 3, 0)).transform;
			e.door.localScale = new Vector3(6, 6, 1);
			e.doorStartX = 8;
			return e;
		}

		// The share image: a camera rendering the avatar and the score into its texture, away from the scene.
		static ResultShareSetUp Share()
		{
			// At y -1000 the rig is far below the ending sets; the share camera aims at that point
			// and renders into a 512 by 512 texture with a 24-bit depth buffer.
			var share = Common.Add<ResultShareSetUp>("ShareSetup", null, new Vector3(0, -1000, 0));
			share.camera = Cam("shareCamera", share.transform, new Vector3(0, 2, -8));
			share.camera.targetTexture = new RenderTexture(512, 512, 24) { name = "share" };
			Canvas canvas = Ui(share.transform, "shareCanvas").GetComponent<Canvas>();
			// Switching the canvas to camera space through the share camera puts the score text
			// into the same render texture as the avatar.
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = share.camera;
			share.canvas = canvas;
			share.text = Common.Text("shareScore", canvas.transform, "", 0, 200);
			share.avatar = Ball("avatar", share.transform, Vector3.zero);
			share.white = new Texture2D(4, 4) { name = "white" };
			share.alphaErase = new Material(Shader.Find("Hidden/AlphaErase")) { name = "alphaErase" };
			return share;
		}

		public static void BuildWhereMerica()
		{
			Camera cam = Common.Camera();
			cam.transform.position = new Vector3(0, 400, 0);
			// An x rotation of 90 degrees points the camera straight down from 400 units up.
			cam.transform.rotation = Quaternion.Euler(90, 0, 0);
			// The Waldo hat is made in code as a Decoration with an empty additions array; 400 is
			// stored as the total and 250 by 250 as the area, next to a 720 by 720 test display.
			var where = Common.Add<WhereMerica>("WhereMerica");
			where.cam = cam;
			where.countrySource = BallPrefab();
			where.america = Resources.Load<CountryData>("country/united_state_america");
			where.waldoHat = ScriptableObject.CreateInstance<ObjectData>();
			where.waldoHat.name = "waldo_hat";
			where.waldoHat.objectType = ObjectData.ObjectType.Decoration;
			where.waldoHat.additions = new ObjectData.Addition[0];
			where.testDisplay = Common.Ui<RawImage>("testDisplay", Common.Canvas(), 0, 0, 720, 720);
			where.iconLayer = new Texture2D(256, 256) { name = "iconLayer" };
			where.alphaShader = Shader.Find("Hidden/AlphaBlit");
			where.area = new Vector2(250, 250);
			where.total = 400;
		}
	}
}
