// The menu's shop and gallery pages as the menu scene holds them. Shop (MenuShopController): the coin text, the draw,
// ad and store buttons (RealMoneyLibrary, prices "$$$" filled on entering), the alert and result panels, the flags
// in the background, and in the page's set the gacha machine and the box whose clips' events reach spawnCountry and
// spawnHat through an AnimationMessager. Gallery (MenuComicController): a comic per crisis asset, a replay per ending
// (the "gameover" scene as a preview) and per opening, a music list, the item prefab and the comic panel. Art is blank.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// Builds the shop and gallery pages for MenuScene.Build. Each page receives the menu
	/// controller and the page's own objects.
	/// </summary>
	static class MenuShopGallery
	{
		public static void Shop(MainMenuController menu, MenuPage page, Transform set, RectTransform ui, Purchaser purchaser)
		{
			var shop = page.gameObject.AddComponent<MenuShopController>();
			shop.main = menu;
			shop.purchaser = purchaser;
			// The flag profile spans a full-screen Flags rect with the profile at its centre.
			shop.countryBall = Profile("Flag", Common.Rect("Flags", ui, 0, 0, 1280, 720), 0, 0);
			shop.decoSpawnArea = new Vector3(600, 320, 100);
			shop.coinText = Common.Text("Coins", ui, "", 480, 310, 200);
			Common.Button("DrawCountry", ui, shop.onCountryTap, -250, -250, 220, 70);
			Common.Button("DrawHat", ui, shop.onHatTap, 0, -250, 220, 70);
			Common.Button("WatchAd", ui, shop.onAdTap, 250, -250, 220, 70);
			var store = shop.realMoneyLibrary = new MenuShopController.RealMoneyLibrary();
			store.unlockButton = Common.Button("UnlockAll", ui, shop.onUnlockTap, -450, 100, 260, 70);
			store.unlockText = Common.Text("UnlockAllText", store.unlockButton.transform, "Unlock all for $$$", 0, 0, 240);
			store.beerButton = Common.Button("Beer", ui, shop.onBeerTap, -450, 10, 260, 70);
			store.beerText = Common.Text("BeerText", store.beerButton.transform, "Buy us a beer for $$$", 0, 0, 240);
			Common.Button("Restore", ui, shop.onRefreshTap, -450, -80, 260, 50);
			shop.alertPanel = Common.Image("Alert", ui, 0, 150, 600, 80).gameObject.AddComponent<CanvasGroup>();
			shop.alertText = Common.Text("AlertText", shop.alertPanel.transform, "", 0, 0, 560);
			shop.resultPanel = Common.Image("Result", ui, 0, 0, 500, 400, true).gameObject;
			// The result panel reuses the same profile builder as the flags, placed 60 above the
			// panel's title.
			shop.resultCountrProfile = Profile("ResultProfile", shop.resultPanel.transform, 0, 60);
			shop.resultCountryText = Common.Text("ResultTitle", shop.resultPanel.transform, "", 0, -80);
			Common.Button("ResultOkay", shop.resultPanel.transform, shop.onResultOkayTap, 0, -150);
			shop.drawSound = Common.Sound("gacha_loop", 2);

			// Both machines get a 2.5-long clip carrying the pair (1.5, "trigger"). The gashapon
			// routes its event to spawnCountry and the box routes its event to spawnHat.
			shop.gashapon = Machine("Gashapon", set, new Vector3(-2, 0, 0), Common.Clip("gashapon_draw", 2.5f, (1.5f, "trigger")), shop.spawnCountry);
			shop.tf2box = Machine("TF2Box", set, new Vector3(2, 0, 0), Common.Clip("box_open", 2.5f, (1.5f, "trigger")), shop.spawnHat);
			// The spawn points are an ordered pair: DropStart at (-2, 2, 0) and DropEnd at (-2,
			// 0.5, 1) in set space.
			shop.countrySpawnPoints = new[] { Common.Go("DropStart", set, new Vector3(-2, 2, 0)).transform, Common.Go("DropEnd", set, new Vector3(-2, 0.5f, 1)).transform };
			shop.countrySource = MenuScene.Ball("DrawnCountry", set, new Vector3(0, 0, 1));
			// Decoration root sits one unit above the TF2 box and moves with it.
			shop.decorationRoot = Common.Go("DecorationRoot", shop.tf2box.transform, new Vector3(0, 1, 0)).transform;
			// The dummy source comes from Common.Prefab with a null first argument and a factory.
			// The factory builds a ball with a body renderer and an Animation component.
			shop.dummySource = Common.Prefab<CountryBallBase>(null, () =>
			{
				var dummy = Common.Add<CountryBallBase>("HatStand");
				dummy.renderer = Balls.Body(dummy.gameObject);
				dummy.gameObject.AddComponent<Animation>();
				return dummy;
			});
			// The blank country is created at runtime rather than loaded, and is given the name
			// "blank".
			shop.blankCountry = ScriptableObject.CreateInstance<CountryData>();
			shop.blankCountry.name = "blank";
		}

		// A flag profile (as the avatar page's) that takes no pointer.
		static MenuAvatarControllerProfile Profile(string name, Transform parent, float x, float y)
		{
			// The profile is a plain 100x100 rect with no Button or lock icon, unlike the avatar
			// page's template.
			var profile = Common.Rect(name, parent, x, y, 100, 100).gameObject.AddComponent<MenuAvatarControllerProfile>();
			profile.ball = Common.Image("ProfileBall", profile.transform, 0, 0, 80, 80).gameObject;
			profile.line = Common.Image("Line", profile.transform, 0, 0, 80, 4).gameObject;
			profile.flag = Common.Ui<RawImage>("Flag", profile.transform, 0, 0, 80, 80);
			profile.uniqueProfile = Common.Ui<RawImage>("Unique", profile.transform, 0, 0, 80, 80);
			// Only the two raw images are turned off as raycast targets. The ball and line images
			// keep whatever Common.Image gives them.
			profile.flag.raycastTarget = profile.uniqueProfile.raycastTarget = false;
			return profile;
		}

		// A machine of the set whose clip's event ("trigger") calls the shop.
		static Animation Machine(string name, Transform set, Vector3 position, AnimationClip clip, UnityEngine.Events.UnityAction onEvent)
		{
			var machine = Common.Add<Animation>(name, set, position);
			machine.clip = clip;
			// With playAutomatically off, the clip runs only when something plays it. The
			// AnimationMessager's onTriggered then calls the shop callback.
			machine.playAutomatically = false;
			machine.gameObject.AddComponent<AnimationMessager>().onTriggered.AddPersistentListener(onEvent);
			return machine;
		}

		public static MenuComicController Gallery(MainMenuController menu, MenuPage page, RectTransform ui, Camera uiCamera)
		{
			var gallery = page.gameObject.AddComponent<MenuComicController>();
			gallery.menu = menu;
			// One comic is made per CrisisData asset under "crisis", titled from its instruction
			// data. The order is whatever Resources.LoadAll returns.
			gallery.comics = Resources.LoadAll<CrisisData>("crisis").Select(c => new MenuComicController.ComicData { title = c.instructionData.title, crisis = c }).ToArray();
			// The endings are indexed by each type's integer value. Slot 0 is empty for the first
			// enum value, which Skip(1) drops. A type with a value above 7 would index past this
			// array and throw.
			string[] endings = { "", "Not enough people", "Sanctions", "The vault", "Obesity", "The emu war", "The wall fell", "You killed the USA" };
			// Enum.GetValues returns values sorted by their underlying number. Ending entries come
			// first, followed by the three openings, which carry an id and a scene instead of a
			// gameover type.
			gallery.animations = Enum.GetValues(typeof(MainData.GameOverType)).Cast<MainData.GameOverType>().Skip(1)
				.Select(t => new MenuComicController.AnimationData { title = endings[(int)t], gameover = t })
				.Concat(new[] { ("The opening", "opening", "opening"), ("The emu war opening", "emu", "emu_opening"), ("The wall opening", "wall", "wall_opening") }
				.Select(o => new MenuComicController.AnimationData { title = o.Item1, id = o.Item2, scene = o.Item3 })).ToArray();
			// The first two entries reuse menu.musicList[0] and [1], so Build must fill that list
			// before calling Gallery.
			gallery.musics = new[]
			{
				new MenuComicController.MusicData { title = "Menu theme 1", clip = menu.musicList[0] },
				new MenuComicController.MusicData { title = "Menu theme 2", clip = menu.musicList[1] },
				new MenuComicController.MusicData { title = "World peace", clip = Common.Sound("music_normal", 120) },
				new MenuComicController.MusicData { title = "Crisis!", clip = Common.Sound("music_urgent", 120) },
			};
			gallery.comicIcon = Resources.Load<Sprite>("ui/icon_comic");
			gallery.movieIcon = Resources.Load<Sprite>("ui/icon_movie");
			gallery.musicIcon = Resources.Load<Sprite>("ui/icon_music");
			gallery.buttonRoot = Common.Rect("GalleryItems", ui, 0, -20, 1000, 560);
			// The gallery item is built by a factory: a 300x60 image with a Button, an icon, a
			// title and a "(locked)" text.
			gallery.menubuttonSource = Common.Prefab<MenuComicControllerButton>(null, () =>
			{
				var item = Common.Image("GalleryItem", null, 0, 0, 300, 60, true).gameObject.AddComponent<MenuComicControllerButton>();
				item.gameObject.AddComponent<Button>();
				item.icon = Common.Image("Icon", item.transform, -120, 0, 50, 50);
				item.text = Common.Text("Title", item.transform, "", 30, 0, 230);
				item.lockIcon = Common.Text("Locked", item.transform, "(locked)", 110, 0, 80).gameObject;
				return item;
			});
			gallery.comicPanel = Common.Image("ComicPanel", ui, 0, 0, 900, 640, true).gameObject;
			gallery.image = Common.Image("ComicPage", gallery.comicPanel.transform, 0, 20, 800, 540);
			Common.Button("ComicLast", gallery.comicPanel.transform, gallery.onLastTap, -400, 0, 60, 100);
			Common.Button("ComicNext", gallery.comicPanel.transform, gallery.onNextTap, 400, 0, 60, 100);
			Common.Button("ComicClose", gallery.comicPanel.transform, gallery.onExitTap, 420, 290, 50, 50);
			// The comic panel starts hidden.
			gallery.comicPanel.SetActive(false);
			// The list covers the page UI, the page's camera and the shared UI camera.
			gallery.disableObjects = new[] { ui.gameObject, page.GetComponentInChildren<Camera>().gameObject, uiCamera.gameObject };
			return gallery;
		}
	}
}
