/*
 * Drives the shop and gallery pages of the menu through Play's game loop. Menu writes a fresh
 * profile whose news date is now, boots the menu with printed lines captured, clicks the named
 * page button and gives the page 1.5 seconds to open. Run then feeds scripted input whose times
 * count from the call. Tests check coins, unlock lists and shown text after draws, store answers
 * and rewarded ads, and follow gallery items into comics, ending replays and openings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopGalleryTests : IDisposable
{
	static List<string> lines;

	// The menu on a profile of the given PlayerPrefs (news already seen), entered into the given page.
	static void Menu(string prefs, string page)
	{
		string data = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid());
		Directory.CreateDirectory(data);
		// prefs is appended after the news member, so it starts with a comma: ,"coins":250 yields
		// the news member followed by "coins":250, and an empty string leaves the news date alone.
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"newsNotificationDate\":\"" + DateTime.Now.Ticks + "\"" + prefs + "}");
		lines = new List<string>();
		EngineLoop.Output = lines.Add;
		global::Play.Game.Start("menu", 1, data, false);
		Run(1.5f, "0.1 click " + page);
	}

	public void Dispose()
	{
		EngineLoop.Output = Console.WriteLine;
		// MainData.gameoverPreview is static and is reset here so it does not carry into the next
		// test.
		MainData.gameoverPreview = false;
		StoreStandIn.ClearBoughtForTest();
	}

	// Runs the given seconds with the script's times counted from now.
	static void Run(float seconds, string script = "")
	{
		float now = Time.unscaledTime;
		// Script times are offset by the current unscaled time, so 0.1 means a tenth of a second
		// after this call.
		global::Play.Game.Run(seconds, global::Play.ScriptInput.Parse(string.Join(";", script.Split(';', StringSplitOptions.RemoveEmptyEntries)
			.Select(a => a.Trim().Split(' ', 2)).Select(p => FormattableString.Invariant($"{float.Parse(p[0], CultureInfo.InvariantCulture) + now} {p[1]}")))));
	}
	static string Shown(string name) { return GameObject.Find(name)?.GetComponent<Text>().text; }
	static bool Printed(string text) { return lines.Any(l => l.Contains(text)); }
	static MenuComicControllerButton[] Items() { return UnityEngine.Object.FindObjectsOfType<MenuComicControllerButton>(); }
	/// <summary>
	/// Clip name on the music controller's last AudioSource, which these tests read as the current
	/// track.
	/// </summary>
	static string Music() { return MusicSoundController.instance.GetComponents<AudioSource>().Last().clip.name; }
	/// <summary>
	/// Every country and extra country name but the given one, comma-joined for countryUnlocked, so
	/// exactly that one stays locked.
	/// </summary>
	static string AllCountriesBut(string name) { return string.Join(",", Resources.LoadAll<CountryData>("country").Concat(Resources.LoadAll<CountryData>("countryExtra")).Select(c => c.name).Where(n => n != name)); }

	[Fact]
	public void ADrawSpendsCoinsAndShowsTheNewOneWhenTheClipReachesItsEvent()
	{
		Menu(",\"coins\":250", "ShopButton");
		// A country draw costs 100, so 250 becomes 150 at once. The drawn ball appears only 0.3
		// seconds later, at the clip's event, and is gone when the result title shows 4.5 seconds
		// after that.
		Run(1.4f, "0.1 click DrawCountry");
		Assert.Equal("150", Shown("Coins"));
		// The drawn country is the one unlocked country besides the default.
		CountryData drawn = MainData.countryUnlockedList.Single(c => c.name != MainData.defaultCountry);
		Assert.Null(GameObject.Find("DrawnCountry(Clone)"));
		Run(0.3f);
		Assert.Equal(drawn, GameObject.Find("DrawnCountry(Clone)").GetComponent<CountryBallBackground>().getCountry());
		Run(4.5f);
		Assert.Equal(drawn.getTitle(), Shown("ResultTitle"));
		Assert.Null(GameObject.Find("DrawnCountry(Clone)"));
		// A hat draw then takes another 100, leaving 50, and unlocks one decoration.
		Run(1.9f, "0.1 click ResultOkay; 0.2 click DrawHat");
		Assert.NotNull(GameObject.Find("HatStand(Clone)"));
		Run(4.5f);
		Assert.Equal(Assert.Single(MainData.decorationUnlockedList).getTitle(), Shown("ResultTitle"));
		Assert.Equal(50, (int)MainData.coins);
		Assert.Single(UnityEngine.Object.FindObjectOfType<MenuShopController>().GetComponents<AudioSource>()); // the draw sound's, kept
	}

	[Fact]
	public void ADrawPicksTheLockedOneAndIsRefusedWhenShortOrAllAreOwned()
	{
		// Only poland is locked, so the first draw must unlock it.
		Menu(",\"coins\":250,\"countryUnlocked\":\"" + AllCountriesBut("poland") + "\"", "ShopButton");
		Run(0.2f, "0.1 click DrawCountry");
		Assert.Contains(MainData.countryUnlockedList, c => c.name == "poland");
		// At 6.8 seconds the first draw is over; a second country draw is refused because all are
		// owned, and it takes no coins.
		Run(7, "6.8 click DrawCountry");
		Assert.Equal("You already collected all countrys", Shown("AlertText"));
		Run(0.2f, "0.1 click DrawHat");
		Assert.Equal("50", Shown("Coins"));
		// With 50 left, a second hat draw is refused and takes nothing, and the alert is gone
		// within 5 seconds.
		Run(0.2f, "0.1 click DrawHat");
		Assert.Equal("Not enough money", Shown("AlertText"));
		Assert.Equal(50, (int)MainData.coins);
		Assert.Single(MainData.decorationUnlockedList);
		Run(5);
		Assert.Null(GameObject.Find("Alert"));
	}

	[Fact]
	public void TheStoreAnswersUnpaidSoNothingUnlocksAndTheButtonsStay()
	{
		// The store fails both purchases, so each product prints OnPurchaseFailed, nothing unlocks
		// and both buttons stay white.
		Menu("", "ShopButton");
		Run(0.5f, "0.1 click UnlockAll; 0.2 click Beer; 0.3 click Restore");
		Assert.True(Printed("OnPurchaseFailed: FAIL. Product: 'unlock_basic'") && Printed("OnPurchaseFailed: FAIL. Product: 'beer'"));
		Assert.Equal("Unlock all for $0.99", Shown("UnlockAllText"));
		Assert.Equal(new[] { Color.white, Color.white }, new[] { "UnlockAll", "Beer" }.Select(b => GameObject.Find(b).GetComponent<Image>().color));
		Assert.Single(MainData.countryUnlockedList);
		// Once beer is marked bought, a fresh menu greys only the Beer button.
		StoreStandIn.MarkBoughtForTest(Purchaser.ProductBeer);
		Menu("", "ShopButton");
		Assert.Equal(Color.gray, GameObject.Find("Beer").GetComponent<Image>().color);
		Assert.Equal(Color.white, GameObject.Find("UnlockAll").GetComponent<Image>().color);
	}

	[Fact]
	public void TheRewardedAdGivesCoinsUntilTheDailyLimit()
	{
		Menu(",\"coins\":10,\"movieDate\":\"2000-01-01\",\"movieTimes\":5", "ShopButton"); // a day at the limit, but not today
		// Five ads take 10 coins to 310, so 60 each. The count saved for an older day does not
		// block them.
		Run(0.5f, "0.1 click WatchAd; 0.15 click WatchAd; 0.2 click WatchAd; 0.25 click WatchAd; 0.3 click WatchAd");
		Assert.True(Printed("ads: rewardedVideo shown"));
		Assert.Equal("310", Shown("Coins"));
		// A sixth ad on the same day is refused and gives no coins.
		Run(0.2f, "0.1 click WatchAd");
		Assert.Equal("Please wait for tomorrow", Shown("AlertText"));
		Assert.Equal(310, (int)MainData.coins);
	}

	[Fact]
	public void AComicOpensOnceItsTutorialWasSeenAndShowsItsPages()
	{
		// With tutor_alien seen, the first comic opens. The second stays locked, and clicking it
		// opens no panel.
		Menu(",\"tutor_alien\":1", "GalleryButton");
		MenuComicControllerButton[] items = Items();
		Assert.Equal(new[] { true, false }, items.Take(2).Select(i => i.button.interactable));
		Assert.Equal(new[] { "Alien UFO", "Bomb Vest" }, items.Take(2).Select(i => i.text.text));
		Assert.True(items[1].lockIcon.activeSelf);
		Run(0.3f, "0.1 click GalleryItem(Clone) #2");
		Assert.Null(GameObject.Find("ComicPanel"));
		Run(0.3f, "0.1 click GalleryItem(Clone) #1");
		Assert.Equal("alien_1", GameObject.Find("ComicPage").GetComponent<Image>().sprite.name);
		// After two ComicNext clicks the second page shows, and Escape closes the panel back to
		// the gallery.
		Run(0.3f, "0.1 click ComicNext; 0.2 click ComicNext");
		Assert.Equal("alien_2", GameObject.Find("ComicPage").GetComponent<Image>().sprite.name);
		Run(0.3f, "0.1 key Escape");
		Assert.Null(GameObject.Find("ComicPanel"));
		Assert.NotNull(GameObject.Find("GalleryUI"));
	}

	[Fact]
	public void AnEndingReplayPlaysThePreviewAndReturnsToTheGallery()
	{
		// Only TooDepressive is unlocked, and item #12 replays it as a gameover preview.
		Menu(",\"contentUnlocked\":\"TooDepressive\"", "GalleryButton");
		Assert.False(Items()[9].button.interactable);
		Run(0.2f, "0.1 click GalleryItem(Clone) #12");
		Assert.True(Printed("scene loaded: gameover"));
		Assert.Equal(MainData.GameOverType.TooDepressive, MainData.gameoverType);
		Assert.Null(GameObject.Find("GalleryUI"));
		// Twelve taps a quarter second apart carry the ending through. gameover unloads, and the
		// gallery comes back with the menu's UI camera, music and active scene.
		Run(3, string.Join(";", Enumerable.Range(1, 12).Select(i => FormattableString.Invariant($"{i / 4f} tap 5 5"))));
		Assert.True(Printed("scene unloaded: gameover"));
		Assert.Null(UnityEngine.Object.FindObjectOfType<GameOverController>());
		Assert.NotNull(GameObject.Find("GalleryUI"));
		Assert.NotNull(GameObject.Find("UI Camera"));
		Assert.Equal(UnityEngine.Object.FindObjectOfType<MainMenuController>().music.name, Music());
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void AKillUsaReplayTakesEveryBallItMadeAway()
	{
		Menu(",\"contentUnlocked\":\"YouKillUS\"", "GalleryButton");
		Run(0.2f, "0.1 click GalleryItem(Clone) #16");
		// Sixteen taps end the YouKillUS replay; afterwards no country(Clone) ball made during it
		// remains.
		Run(4, string.Join(";", Enumerable.Range(1, 16).Select(i => FormattableString.Invariant($"{i / 4f} tap 5 5"))));
		Assert.True(Printed("scene unloaded: gameover"));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<CountryBallBackground>(), b => b.name == "country(Clone)");
	}

	[Fact]
	public void AnOpeningReplayLoadsTheOpeningAndAMusicButtonPlaysItsTrack()
	{
		Menu(",\"contentUnlocked\":\"opening\"", "GalleryButton");
		// Item #22 plays music_normal. Of the next two clicks, 0.05 seconds apart, only the
		// opening scene loads and emu_opening does not.
		Run(0.2f, "0.1 click GalleryItem(Clone) #22");
		Assert.Equal("music_normal", Music());
		Run(0.2f, "0.1 click GalleryItem(Clone) #18; 0.15 click GalleryItem(Clone) #17");
		Assert.False(Printed("scene loaded: emu_opening"));
		Assert.True(Printed("scene loaded: opening"));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<OpeningController>());
	}
}
