// The main menu ("menu"): MainMenuController with its list of page buttons (MainMenuButton, each showing its page's
// camera) and the pages (MenuPage: a 3D set with its camera and an overlay UI with a Back button): game (modes and
// weapons), avatar, shop, gallery, credits, achievements, settings. Also the avatar balls, the music list, the version
// text, the news panel (NewsPanelV2, reading the news file in Play/news through a file URL), the store (Purchaser) and,
// in a development build only, DevMode. The shop and gallery pages are built in MenuShopGallery.cs. Art is blank.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>
		/// Maps the scene name "menu" to Build, so loading that name runs the builder below.
		/// </summary>
		static partial void RegisterMenu() { Register("menu", MenuScene.Build); }
	}

	/// <summary>
	/// Builds the menu scene in code, wiring each component's fields and callbacks to objects it
	/// creates in the same pass.
	/// </summary>
	public static class MenuScene
	{
		// The weapons in the order the menu lists them.
		static readonly string[] weaponOrder = { "tap", "nuclear", "sniper", "satellite", "drone", "taser", "fireworks", "boomerang", "magnet", "battery", "flamethrower", "internet_monitoring", "la_tomatina", "troopers", "liberty_star", "mcfreedom", "minigun" };

		// The news folder beside this file's folder (Play/news), as a file URL ending in '/'.
		public static string NewsUrl([CallerFilePath] string here = "")
		{
			return new Uri(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), "news") + "/").AbsoluteUri;
		}

		/// <summary>
		/// The order of steps matters. musicList is set before Gallery, which reads entries 0 and
		/// 1. The page loop fills buttonScenePairs before Page and Set read it back. All page
		/// builders run before the avatar balls are placed into the Game and Achievements sets.
		/// </summary>
		public static void Build()
		{
			// A camera that sees the UI plane (z = 0) in screen pixels: the menu's UI camera and the buttons' reference.
			Camera uiCamera = Common.Camera("UI Camera");
			// The camera stands at the screen centre and is pulled back by (h/2)/tan(30°). With
			// Unity's default 60-degree vertical field of view, the plane z = 0 then fills the
			// view with one unit per pixel. For a 1280x720 screen this gives (640, 360, about
			// -623.5).
			uiCamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -Screen.height / 2f / (float)Math.Tan(Math.PI / 6));
			// A depth of 1 draws this camera after cameras with a lower depth, so the base UI
			// lands over the page cameras' output.
			uiCamera.depth = 1;

			var menu = Common.Add<MainMenuController>("MainMenuController");
			menu.uiCamera = uiCamera;
			// Resources.Load returns null when no asset exists at "country/" plus the default
			// country name.
			menu.defaultCountry = Resources.Load<CountryData>("country/" + MainData.defaultCountry);
			// Gallery copies both of these clips into its music list by index, so this array must
			// keep at least two entries.
			menu.musicList = new[] { Common.Sound("menu_theme_1", 90), Common.Sound("menu_theme_2", 90) };
			RectTransform baseUI = Common.Canvas("BaseUI", 1);
			menu.baseUI = baseUI.GetComponent<Canvas>();
			// In ScreenSpaceCamera mode the canvas is drawn by uiCamera, placed on the
			// pixel-scaled plane set up above.
			menu.baseUI.renderMode = RenderMode.ScreenSpaceCamera;
			menu.baseUI.worldCamera = uiCamera;
			baseUI.gameObject.AddComponent<AddButtonSound>().sound = Common.Sound("button", 0.2f);
			// The scroll only moves vertically. Its 1400-high content holds the seven page
			// buttons, which do not fit in the 720-high view.
			var scroll = Common.Image("Scroll", baseUI, 0, 0, 1280, 720, true).gameObject.AddComponent<ScrollRect>();
			scroll.horizontal = false;
			scroll.content = Common.Rect("Content", scroll.transform, 0, 0, 1280, 1400);
			menu.scrollContent = scroll.content.gameObject;
			menu.versionText = Common.Text("Version", baseUI, "", 500, -330);
			Common.Button("Kickstarter", baseUI, menu.OnKickstarterTap, 540, 320, 160, 50);

			// The transition layer has its own canvas and a CanvasGroup. It is switched off at the
			// end of this block, so nothing of it shows until it is activated.
			RectTransform transition = Common.Canvas("TransitionRoot", 5);
			transition.gameObject.AddComponent<CanvasGroup>();
			menu.transitionRoot = transition.gameObject;
			// The transition view gets a reference camera but no target camera here, unlike the
			// page buttons built in the loop.
			menu.transitionView = Common.Rect("TransitionView", transition, 0, 0, 1000, 170).gameObject.AddComponent<MainMenuButton>();
			menu.transitionView.referenceCamera = uiCamera;
			transition.gameObject.SetActive(false);

			// The indices of this array are fixed further down: 0 Game, 1 Avatar, 2 Shop, 3
			// Gallery, 4 Credits, 5 Achievements, 6 Settings. Reordering it changes which page
			// Page(i) and the AndroidButton on index 6 refer to.
			var pages = new[] { "Game", "Avatar", "Shop", "Gallery", "Credits", "Achievements", "Settings" };
			menu.buttonScenePairs = new MainMenuController.ButtonScenePair[pages.Length];
			var uis = new RectTransform[pages.Length];
			for (int i = 0; i < pages.Length; i++)
			{
				// Pages sit 100 units apart along x at y = -500, so page 6 ends up at (600, -500,
				// 0).
				MenuPage page = Common.Add<MenuPage>(pages[i] + "Page", null, new Vector3(100 * i, -500, 0));
				Transform set = Common.Go("set", page.transform).transform;
				Camera camera = Common.Add<Camera>("camera", page.transform, new Vector3(0, 0, -10));
				// Only the page's "set" child is listed to move, between y = 2 and y = -2 relative
				// to its parent.
				page.moveObject = new[] { new MenuPage.MoveObject { target = set, positionWhenTop = new Vector3(0, 2, 0), positionWhenBottom = new Vector3(0, -2, 0) } };
				// Each page's UI canvas is drawn by that page's own camera, not by uiCamera. Its
				// contents therefore appear only through that camera.
				page.uiCanvas = uis[i] = Common.Canvas(pages[i] + "UI", 2);
				Canvas pageCanvas = page.uiCanvas.GetComponent<Canvas>();
				pageCanvas.renderMode = RenderMode.ScreenSpaceCamera;
				pageCanvas.worldCamera = camera;
				page.uiCanvas.gameObject.AddComponent<CanvasGroup>();
				page.uiCanvas.gameObject.AddComponent<AddButtonSound>().sound = Common.Sound("button", 0.2f);
				Common.Button("Back", page.uiCanvas, menu.onBackTap, -560, 310, 120, 60);
				// page is declared inside the loop body, so each lambda captures its own page.
				// Button y positions run 260, 80, -100 … -820, which places 160-high buttons 180
				// apart with 20-pixel gaps.
				Button button = Common.Button(pages[i] + "Button", scroll.content, () => menu.onPageTap(page), 0, 260 - 180 * i, 1000, 160);
				Common.Text("label", button.transform, pages[i]);
				var view = button.gameObject.AddComponent<MainMenuButton>();
				view.targetCamera = camera;
				view.referenceCamera = uiCamera;
				// Pair i links the scroll button's view to its page. The controller and the local
				// Page function both reach pages through this array.
				menu.buttonScenePairs[i] = new MainMenuController.ButtonScenePair { button = view, scene = page };
			}
			// Page and Set read back what the loop stored. Set looks up the child by the name
			// "set" given above, so renaming that child makes Find return null.
			MenuPage Page(int i) { return menu.buttonScenePairs[i].scene; }
			Transform Set(int i) { return Page(i).transform.Find("set"); }
			// Only the Settings button (index 6) gets an AndroidButton, flagged with menuButton =
			// true.
			menu.buttonScenePairs[6].button.gameObject.AddComponent<AndroidButton>().menuButton = true;

			MenuGameController game = GamePage(Page(0), Set(0), uis[0]);
			Avatar(menu, Page(1), Set(1), uis[1]);
			// The shop gets a Purchaser created on its own object, not under any page.
			MenuShopGallery.Shop(menu, Page(2), Set(2), uis[2], Common.Add<Purchaser>("Purchaser"));
			MenuComicController gallery = MenuShopGallery.Gallery(menu, Page(3), uis[3], uiCamera);
			Credits(Page(4), Set(4), uis[4]);
			Achievements(Page(5), uis[5]);
			Settings(Page(6), uis[6]);
			// The two avatar balls are added after the page builders, into the Game set and the
			// Achievements set.
			menu.avatars = new[] { Ball("PlayerBall", Set(0)), Ball("TrophyBall", Set(5)) };

			menu.newsPanel = News();
			// The news panel's url already ends in '/', so plain concatenation yields a file
			// inside the news folder.
			menu.newsAPI = menu.newsPanel.url + "news_v2.php";

			// Debug.isDebugBuild is true in the editor and in development builds. DevMode is
			// handed the game and gallery controllers built above.
			if (Debug.isDebugBuild)
			{
				var dev = Common.Add<DevMode>("DevMode");
				dev.gameContrl = game;
				dev.comicContrl = gallery;
			}
		}

		/// <summary>
		/// Shared by the avatar page, the shop and Build. The ball gets a body renderer, a 1.5-long
		/// idle clip and an Animation component, and position defaults to the parent's origin.
		/// </summary>
		internal static CountryBallBackground Ball(string name, Transform parent, Vector3 position = default(Vector3))
		{
			var ball = Common.Add<CountryBallBackground>(name, parent, position);
			ball.renderer = Balls.Body(ball.gameObject);
			ball.idleAnimations = new[] { Common.Clip("idle_look", 1.5f) };
			ball.gameObject.AddComponent<Animation>();
			return ball;
		}

		/// <summary>
		/// The toggle starts off and its listener is added persistently. The label shows the
		/// toggle's name.
		/// </summary>
		static Toggle Toggle(string name, Transform parent, UnityAction onChange, float x, float y)
		{
			var toggle = Common.Image(name, parent, x, y, 300, 50, true).gameObject.AddComponent<Toggle>();
			toggle.isOn = false;
			toggle.onValueChanged.AddPersistentListener(onChange);
			Common.Text("label", toggle.transform, name);
			return toggle;
		}

		static MenuGameController GamePage(MenuPage page, Transform set, RectTransform ui)
		{
			var game = page.gameObject.AddComponent<MenuGameController>();
			// At this point the page's only Camera is the "camera" child created in Build, so this
			// lookup finds it.
			game.camera = page.GetComponentInChildren<Camera>();
			game.bigScreenCanvas = Common.Add<Canvas>("BigScreen", set);
			game.bigScreenCanvas.renderMode = RenderMode.WorldSpace;
			// The world-space big-screen canvas holds a child Animation whose clip is a 2-long
			// loop.
			Common.Add<Animation>("screen", game.bigScreenCanvas.transform).clip = Common.Clip("screen_loop", 2);
			game.soundAdd = Common.Sound("add", 0.3f); game.soundRemove = Common.Sound("remove", 0.3f);
			game.soundFail = Common.Sound("fail", 0.3f); game.soundUnlock = Common.Sound("unlock", 1);
			game.episodeTitle = Common.Text("EpisodeTitle", ui, "", 0, 310);
			Common.Button("EpisodeLast", ui, game.onEpisodeLast, -250, 310, 80, 60);
			Common.Button("EpisodeNext", ui, game.onEpisodeNext, 250, 310, 80, 60);
			GameObject unlock = game.unlockBlock = Common.Image("UnlockBlock", ui, 0, 190, 700, 80).gameObject;
			// The {coins} token is kept literally in the text, as are the tokens in the info panel
			// below.
			game.unlockBlockText = Common.Text("UnlockText", unlock.transform, "Unlock this mode for {coins} coins", -150, 0, 380);
			game.unlockBlockCoin = Common.Text("UnlockCoins", unlock.transform, "", 120, 0, 120);
			game.unlockBlockButton = Common.Button("UnlockMode", unlock.transform, game.onEpisodeUnlock, 270, 0, 140, 60);
			// Each episode pairs a title with its scene name, an unlock scene, a price and a
			// background colour. World Peace and Sandbox cost 0 and have no unlock scene.
			game.gameEpisodes = new[]
			{
				Episode("World Peace", "MainScene", "", 0, set, ui, new Color(0.3f, 0.5f, 0.8f)),
				Episode("The Great Wall", "wall", "wall_opening", 500, set, ui, new Color(0.8f, 0.6f, 0.3f)),
				Episode("The Emu War", "emu", "emu_opening", 800, set, ui, new Color(0.8f, 0.4f, 0.2f)),
				Episode("Sandbox", "test", "", 0, set, ui, Color.gray),
			};
			// The flags are set by index: 2 is The Emu War and 3 is Sandbox. Reordering the array
			// moves them onto other episodes.
			game.gameEpisodes[2].prefixWeapons = true;
			game.gameEpisodes[3].developOnly = true;

			game.slots = new Image[3];
			for (int i = 0; i < 3; i++)
			{
				// A C# for loop has one shared variable, so lambdas capturing i would all see 3.
				// The copy gives slots 0, 1 and 2 their own index, at x = -150, 0 and 150.
				int slot = i;
				game.slots[i] = Common.Image("Slot" + (i + 1), ui, -150 + 150 * i, 90, 100, 100, true);
				game.slots[i].gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => game.onSelectedWeaponRemove(slot));
			}
			RectTransform grid = Common.Rect("Weapons", ui, 0, -110, 1000, 240);
			// This weapon button is a template inside the grid. Its info button gets a null
			// callback, so no listener is wired to it here.
			var source = game.buttonSource = Common.Image("Weapon", grid, 0, 0, 100, 100, true).gameObject.AddComponent<MenuGameControllerButton>();
			source.mainButton = source.gameObject.AddComponent<Button>();
			source.icon = Common.Image("Icon", source.transform, 0, 0, 80, 80);
			source.infoButton = Common.Button("WeaponInfo", source.transform, null, 35, 35, 30, 30);
			source.locked = Common.Image("Locked", source.transform, 0, 0, 40, 40).gameObject;
			// Each name becomes a load from "playerWeapon/". A missing asset leaves a null entry,
			// so indices still follow weaponOrder.
			game.weaponList = weaponOrder.Select(n => Resources.Load<PlayerWeaponData>("playerWeapon/" + n)).ToArray();
			// The preset is the first three list entries (tap, nuclear, sniper), one per slot.
			game.presetWeapons = game.weaponList.Take(3).ToArray();
			game.playButton = Common.Button("Play", ui, game.onPlayTap, 500, -300, 200, 80);

			var info = game.infoPanel = new MenuGameController.InfoPanel();
			info.root = Common.Image("WeaponInfoPanel", ui, 0, 0, 700, 420, true).gameObject;
			info.title = Common.Text("WeaponTitle", info.root.transform, "", 0, 160);
			info.description = Common.Text("WeaponDescription", info.root.transform, "", 0, 80, 600, 80);
			info.normalSet = Common.Text("Owned", info.root.transform, "Yours. Pick it from the list.", 0, -60).gameObject;
			info.sellSet = Common.Go("ForSale", info.root.transform);
			info.priceText = Common.Text("Price", info.sellSet.transform, "Unlock for {coins} coins", -120, -60);
			info.moneyText = Common.Text("Money", info.sellSet.transform, "", -120, -120);
			info.buyButton = Common.Button("Buy", info.sellSet.transform, null, 200, -90, 140, 60);
			// The local copy lets the close button's lambda capture the panel object itself rather
			// than the info object.
			GameObject infoRoot = info.root;
			Common.Button("CloseInfo", info.root.transform, () => infoRoot.SetActive(false), 320, 180, 50, 50);

			var tutor = game.tutorLibrary = new MenuGameController.TutorLibrary();
			tutor.root = Common.Rect("Tutor", ui, 0, 0, 1280, 720).gameObject;
			tutor.black = Common.Image("TutorBlack", tutor.root.transform, 0, 0, 1280, 720, true);
			tutor.usa = Common.Image("TutorUSA", tutor.root.transform, -450, -200, 200, 200).transform as RectTransform;
			tutor.bubble = Common.Image("TutorBubble", tutor.root.transform, -100, -120, 500, 160).transform;
			tutor.bubbleText = Common.Text("TutorSpeech", tutor.bubble, "", 0, 0, 460, 140);
			return game;
		}

		/// <summary>
		/// The 3D root is named after the scene, for example "wallSet", under the page's set. The
		/// UI root is a title text at y = 250.
		/// </summary>
		static MenuGameController.GameEpisode Episode(string title, string scene, string unlockScene, int price, Transform set, Transform ui, Color background)
		{
			return new MenuGameController.GameEpisode
			{
				title = title, sceneName = scene, unlockSceneName = unlockScene, unlockPrice = price, backgroundColor = background,
				root3D = Common.Go(scene + "Set", set), rootUI = Common.Text(scene + "Info", ui, title, 0, 250).gameObject,
			};
		}

		static void Avatar(MainMenuController menu, MenuPage page, Transform set, RectTransform ui)
		{
			var avatar = page.gameObject.AddComponent<MenuAvatarController>();
			avatar.main = menu;
			avatar.chair = Common.Go("chair", set).transform;
			// The avatar ball is parented to the chair, so moving or turning the chair carries it
			// along.
			avatar.avatar = Ball("Avatar", avatar.chair);
			avatar.unitedNations = Ball("UnitedNations", set, new Vector3(3, 0, 0));
			avatar.haircutPoint = new Vector3(1, 1, 0);
			avatar.haircutRotation = new Vector3(0, 0, 20);
			avatar.haircutEffect = Common.Add<ParticleSystem>("haircutEffect", set);
			avatar.haircutAnimation = Common.Clip("haircut", 0.6f);
			avatar.haircutSource = Common.Sound("scissors", 0.6f);
			avatar.defaultBallModel = new Mesh { name = "ball" };
			avatar.countrLabel = Common.Text("CountryLabel", ui, "", 0, 310);
			avatar.searchField = Common.Image("Search", ui, -200, 230, 300, 50, true).gameObject.AddComponent<InputField>();
			avatar.searchField.onValueChanged.AddPersistentListener(avatar.onSearchChange);
			Common.Button("SearchCancel", ui, avatar.onSearchCancel, -20, 230, 50, 50);
			// The lambda reads lockToggle.isOn when it runs. By then this line has assigned the
			// field.
			avatar.lockToggle = Toggle("LockFilter", ui, () => avatar.onLockToggleChange(avatar.lockToggle.isOn), 200, 230);
			avatar.modeButtonIcon = Common.Button("Mode", ui, avatar.onModeTap, 450, 230, 80, 80).GetComponent<Image>();
			avatar.modeCountryIcon = Resources.Load<Sprite>("ui/mode_country");
			avatar.modeDecortionIcon = Resources.Load<Sprite>("ui/mode_hat");
			avatar.nullIcon = new Texture2D(4, 4) { name = "no_hat" };
			Common.Button("PageLeft", ui, avatar.onLeftTap, -280, -40, 60, 100);
			Common.Button("PageRight", ui, avatar.onRightTap, 280, -40, 60, 100);
			avatar.buttonsPanel = Common.Rect("Profiles", ui, 0, -40, 400, 290);
			// The profile template lives on the UI canvas and is switched off at the end of the
			// block. Unlike the shop's profiles, it has a Button and a lock icon.
			var profile = avatar.buttonSource = Common.Image("Profile", ui, -500, -300, 100, 100, true).gameObject.AddComponent<MenuAvatarControllerProfile>();
			profile.gameObject.AddComponent<Button>();
			profile.ball = Common.Image("ProfileBall", profile.transform, 0, 0, 80, 80).gameObject;
			profile.line = Common.Image("Line", profile.transform, 0, 0, 80, 4).gameObject;
			profile.flag = Common.Ui<RawImage>("Flag", profile.transform, 0, 0, 80, 80);
			profile.uniqueProfile = Common.Ui<RawImage>("Unique", profile.transform, 0, 0, 80, 80);
			profile.lockIcon = Common.Image("Lock", profile.transform, 30, 30, 30, 30).gameObject;
			profile.gameObject.SetActive(false);
			// The drag area's EventTrigger forwards only Drag events to onAvatarDrag.
			var drag = Common.Image("AvatarDrag", ui, 400, -40, 300, 400, true).gameObject.AddComponent<EventTrigger>();
			var entry = new EventTrigger.Entry { eventID = EventTriggerType.Drag };
			entry.callback.AddPersistentListener(avatar.onAvatarDrag);
			drag.triggers.Add(entry);
		}

		static void Credits(MenuPage page, Transform set, RectTransform ui)
		{
			var credits = page.gameObject.AddComponent<MenuCreditController>();
			credits.hongkong = Common.Add<CountryBallBase>("HongKong", set);
			credits.hongkong.renderer = Balls.Body(credits.hongkong.gameObject);
			credits.britishHongKong = Resources.Load<CountryData>("country/united_kingdom");
			credits.beer = Resources.Load<ObjectData>("equipment/beer");
			credits.websiteURL = "https://www.example.com/polandball";
			credits.twitterURL = "https://twitter.com/example";
			credits.facebookURL = "https://www.facebook.com/example";
			credits.computer = Common.Add<Animation>("computer", set);
			credits.computer.clip = Common.Clip("computer_tap", 0.5f);
			// The developer message sits in a CanvasGroup with one empty text. The unlock and
			// relock strings are set on the controller separately.
			credits.messageCanvas = Common.Rect("DevMessage", ui, 0, 0, 600, 100).gameObject.AddComponent<CanvasGroup>();
			Common.Text("DevMessageText", credits.messageCanvas.transform, "", 0, 0, 560);
			credits.messageUnlock = "Develop mode on";
			credits.messageRelock = "Develop mode off";
			Common.Button("Website", ui, credits.onWebsiteTap, -300, 200);
			Common.Button("Twitter", ui, credits.onTwitterTap, 0, 200);
			Common.Button("Facebook", ui, credits.onFacebookTap, 300, 200);
			Common.Button("Computer", ui, credits.onSecretTap, 0, -150, 200, 120);
		}

		/// <summary>
		/// Both a normal and an iOS set of counters are built. Each text keeps {0} and {1}
		/// placeholders.
		/// </summary>
		static void Achievements(MenuPage page, RectTransform ui)
		{
			var achievements = page.gameObject.AddComponent<MenuAchievementController>();
			achievements.normalRoot = Common.Rect("Normal", ui, 0, 0, 1280, 720).gameObject;
			achievements.timer = Common.Text("PlayTime", achievements.normalRoot.transform, "Played {0} min, {1} min of world peace", 0, 200, 800);
			achievements.counter = Common.Text("Counter", achievements.normalRoot.transform, "{0} crises solved, {1} innocents killed", 0, 140, 800);
			achievements.iosRoot = Common.Rect("IOS", ui, 0, 0, 1280, 720).gameObject;
			achievements.timerIOS = Common.Text("PlayTimeIOS", achievements.iosRoot.transform, "Played {0} min ({1} min peaceful)", 0, 200, 800);
			achievements.counterIOS = Common.Text("CounterIOS", achievements.iosRoot.transform, "{0} problems solved, {1} accidents", 0, 140, 800);
			string[] records = { "tap", "drone", "minigun", "nuke" };
			// Lines are placed at y = 40, -20, -80 and -140 for tap, drone, minigun and nuke.
			Text[] uses = records.Select((r, i) => Common.Text(r + "Use", achievements.normalRoot.transform, r + " used {0} times", 0, 40 - 60 * i)).ToArray();
			// These assignments depend on the order of records.
			achievements.tapUse = uses[0]; achievements.droneUse = uses[1]; achievements.minigunUse = uses[2]; achievements.nukeUse = uses[3];
			// Each replace item pairs a use text with the key made from its record name, for
			// example "tapRecord" for the tap line.
			achievements.replaceList = records.Select((r, i) => new MenuAchievementController.ReplaceItem { target = uses[i], key = r + "Record" }).ToArray();
		}

		static void Settings(MenuPage page, RectTransform ui)
		{
			var settings = page.gameObject.AddComponent<MenuController>();
			settings.buttonAxisBased = Common.Button("AxisBased", ui, settings.onAxisBasedTap, -300, 250);
			settings.buttonPointBased = Common.Button("PointBased", ui, settings.onPointBasedTap, 0, 250);
			settings.buttonFixedAxis = Common.Button("FixedAxis", ui, settings.onFixedAxisTap, 300, 250);
			settings.toggleRoot = Common.Rect("Toggles", ui, -300, 0, 400, 300);
			settings.tutorialToggle = Toggle("SkipTutorial", settings.toggleRoot, settings.onTutorialToggle, 0, 120);
			settings.everyPlayToggle = Toggle("EveryPlay", settings.toggleRoot, settings.onEveryPlayToggle, 0, 60);
			settings.censorshipToggle = Toggle("Censorship", settings.toggleRoot, settings.onCensorshipToggle, 0, 0);
			settings.downgradeToggle = Toggle("LowerGraphics", settings.toggleRoot, settings.onDowngradeToggle, 0, -60);
			settings.musicSlider = Common.Image("Music", ui, 300, 100, 300, 40, true).gameObject.AddComponent<Slider>();
			settings.soundSlider = Common.Image("Sound", ui, 300, 30, 300, 40, true).gameObject.AddComponent<Slider>();
			// Each foreach iteration has its own type variable, so every lambda passes its own
			// value. The button for value 1 sits at y = -130 and for value 2 at y = -160. The
			// Normal type gets no button.
			foreach (MainData.GameOverType type in Enum.GetValues(typeof(MainData.GameOverType)))
				if (type != MainData.GameOverType.Normal)
					Common.Button("Ending" + type, ui, () => settings.onEndingTest((int)type), 300, -100 - 30 * (int)type, 300, 28);
		}

		static NewsPanelV2 News()
		{
			var news = Common.Add<NewsPanelV2>("News");
			// NewsUrl is called from this file, so the folder is resolved beside this file's
			// folder.
			news.url = NewsUrl();
			RectTransform canvas = Common.Canvas("NewsCanvas", 20);
			// Passing true keeps the canvas's world position when it is placed under the news
			// object.
			canvas.SetParent(news.transform, true);
			news.canvas = canvas.GetComponent<Canvas>();
			Common.Image("NewsBackground", canvas, 0, 0, 900, 600, true);
			Common.Button("CloseNews", canvas, news.onCloseTap, 420, 270, 60, 60);
			// The news item is a template inside the NewsItems area. It holds an image, a title,
			// content and a date text.
			var item = news.itemSource = Common.Rect("NewsItem", Common.Rect("NewsItems", canvas, 0, -20, 800, 500), 0, 0, 800, 160).gameObject.AddComponent<NewsPanelV2Item>();
			item.image = Common.Ui<RawImage>("NewsImage", item.transform, -320, 0, 140, 140);
			item.title = Common.Text("NewsTitle", item.transform, "", 80, 50, 600);
			item.content = Common.Text("NewsContent", item.transform, "", 80, -10, 600, 80);
			item.date = Common.Text("NewsDate", item.transform, "", 80, -65, 600);
			return news;
		}
	}
}
