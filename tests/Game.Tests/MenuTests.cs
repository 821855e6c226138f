/*
 * Drives the menu scenes end to end through Play's game loop. Start writes a fresh
 * PlayerPrefs.json profile into a new temporary directory, boots a scene on it and routes printed
 * output into lines. Run then advances the loop by some seconds while feeding scripted input whose
 * times count from the call. Tests read the result through GameObject lookups, MainData state,
 * saved PlayerPrefs and the captured lines. Dispose puts printing back on the console and clears
 * the store's bought marks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : IDisposable
{
	/// <summary>
	/// Class-load time in ticks. Saved as newsNotificationDate, it marks the news as already shown,
	/// so the news panel stays closed; NewsShowsOnceWhenNewerThanTheLastShown leaves it out to get
	/// the panel.
	/// </summary>
	static readonly string seen = DateTime.Now.Ticks.ToString();
	/// <summary>
	/// Printed output since the latest Start here; each Start replaces the list, so Printed never
	/// sees lines from an earlier test.
	/// </summary>
	static List<string> lines;

	// Starts a scene as Play does, on a profile made of the given PlayerPrefs, and keeps the printed lines.
	static void Start(string prefs, string scene = "menu", bool dev = false)
	{
		// A new directory per call keeps profiles apart. prefs is a list of JSON members without
		// braces, so "coins":600 becomes {"coins":600} and an empty string becomes an empty
		// object.
		string data = Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid());
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{" + prefs + "}");
		lines = new List<string>();
		// Sends the engine's printed lines into the list; Dispose puts Console.WriteLine back.
		EngineLoop.Output = lines.Add;
		global::Play.Game.Start(scene, 1, data, dev);
	}

	/// <summary>
	/// Clearing the bought marks stops a purchase marked with MarkBoughtForTest in one test from
	/// showing as owned in the next.
	/// </summary>
	public void Dispose() { EngineLoop.Output = Console.WriteLine; StoreStandIn.ClearBoughtForTest(); }

	// Runs the given seconds with the script's times counted from now.
	static void Run(float seconds, string script = "")
	{
		// Each entry is "time action", and its time is shifted by the current unscaled time, so at
		// now 12.5 the entry 0.1 tap 3 4 becomes 12.6 tap 3 4. The invariant culture keeps the
		// decimal point in any locale, and an empty script passes an empty string to Parse.
		float now = Time.unscaledTime;
		string shifted = string.Join(";", script.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim().Split(' ', 2))
			.Select(p => FormattableString.Invariant($"{float.Parse(p[0], CultureInfo.InvariantCulture) + now} {p[1]}")));
		global::Play.Game.Run(seconds, global::Play.ScriptInput.Parse(shifted));
	}
	/// <summary>
	/// GameObject.Find returns null for a missing or inactive object, so this throws where Shown
	/// would return null.
	/// </summary>
	static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
	static string Shown(string name) { return GameObject.Find(name)?.GetComponent<Text>().text; }
	static bool Printed(string text) { return lines.Any(l => l.Contains(text)); }
	/// <summary>
	/// Counts only instances named Profile(Clone), so the count is the number of entries the avatar
	/// page spawned.
	/// </summary>
	static List<MenuAvatarControllerProfile> Profiles() { return UnityEngine.Object.FindObjectsOfType<MenuAvatarControllerProfile>().Where(p => p.name == "Profile(Clone)").ToList(); }
	/// <summary>
	/// Reads AdManager's private static bannerView; these tests take non-null as a banner shown and
	/// null as cleared.
	/// </summary>
	static object Banner() { return typeof(AdManager).GetField("bannerView", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }

	[Fact]
	public void StartPlaysTheIntroAndGoesToTheMenuThroughTheTransition()
	{
		// Main given a scene and a --seconds flag with no value returns 2.
		Assert.Equal(2, global::Play.Program.Main(new[] { "menu", "--seconds" }));
		// Start("") only sets up capture and a profile; the start that follows, with a null scene,
		// lands in the opening scene.
		Start("");
		global::Play.Game.Start(null, 1, Application.persistentDataPath, false);
		Assert.Equal("opening", SceneManager.GetActiveScene().name);
		Assert.NotEmpty(MainData.weaponList);
		// Seven seconds in, the opening is at stage 4 and shows one of its opening lines. After
		// 9.5 more seconds the menu is active and opening is unloaded, while the transition object
		// lingers for under 1.5 seconds.
		Run(7);
		Assert.Equal(4, Data<MainData>.current.stage);
		Assert.Contains(Shown("speech"), TextManager.general.GetList("opening"));
		Run(9.5f);
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.True(Printed("scene unloaded: opening"));
		Assert.Null(UnityEngine.Object.FindObjectOfType<OpeningController>());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<SceneTransition>());
		Run(1.5f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<SceneTransition>());
	}

	[Fact]
	public void TheIntroFadesInFromABlackScreenThatCoversTheScreen()
	{
		Start("", "opening");
		Run(0.5f);
		// Half a second in, the black cover spans the full screen size; 0.6 seconds later, 1.1 in
		// total, it is gone.
		Assert.Equal(new Vector2(Screen.width, Screen.height), Find<RectTransform>("black").rect.size);
		Run(0.6f);
		Assert.Null(GameObject.Find("black"));
	}

	[Fact]
	public void PageButtonZoomsInAndBackEscapeOrMenuKeyMove()
	{
		// skipTutor keeps the tutorial from starting when the game page opens.
		Start("\"skipTutor\":1,\"newsNotificationDate\":\"" + seen + "\"");
		// Positions are read before any page opens and are then tapped as touches, not clicked by
		// name.
		Vector3 button = GameObject.Find("GameButton").transform.position, back = GameObject.Find("SettingsUI").transform.Find("Back").position;
		Run(1.5f, FormattableString.Invariant($"0.1 tap {button.x} {button.y}")); // a touch: the base menu is in front of the hidden pages
		Assert.True(Printed("menu_in {name=GamePage}"));
		Assert.Null(GameObject.Find("BaseUI"));
		Assert.Equal(1, Find<CanvasGroup>("GameUI").alpha, 2);
		// With no saved settings, control type is AxisBased and censorship stays on.
		Assert.Equal(SettingData.ControlType.AxisBased, MainData.settingData.controlType);
		Assert.False(MainData.settingData.disableCensorship);
		// Escape leaves the page: the base menu returns and the game page fades to alpha 0.
		Run(1.5f, "0.1 key Escape");
		Assert.NotNull(GameObject.Find("BaseUI"));
		Assert.Equal(0, Find<CanvasGroup>("GameUI").alpha, 2);
		// The Menu key opens the settings page and does not quit. The tap on its Back at 1.3
		// seconds brings back the base menu once 1.2 more seconds have run.
		Run(1.5f, FormattableString.Invariant($"0.1 key Menu; 1.3 tap {back.x} {back.y}"));
		Assert.True(Printed("menu_in {name=SettingsPage}"));
		Assert.False(Printed("application quit"));
		Run(1.2f);
		Assert.NotNull(GameObject.Find("BaseUI"));
		Run(2, "0.1 click GameButton; 0.5 key Escape"); // back while the page still zooms in
		Assert.NotNull(GameObject.Find("BaseUI"));
	}

	[Fact]
	public void ModesAndWeaponsAreChosenUnlockedWithCoinsAndPlayLoadsTheMode()
	{
		Start("\"coins\":600,\"skipTutor\":1,\"newsNotificationDate\":\"" + seen + "\"");
		var game = UnityEngine.Object.FindObjectOfType<MenuGameController>();
		// Selectors count from 1, so a weapon at index 4 of the menu's weaponList is clicked as
		// Weapon(Clone) #5.
		string drone = "#" + (Array.FindIndex(game.weaponList, w => w.name == "drone") + 1), minigun = "#" + (Array.FindIndex(game.weaponList, w => w.name == "minigun") + 1);
		// This sequence leaves drone unlocked and in the third slot, index 2, and takes 300 of the
		// 600 coins.
		Run(2.5f, "0.1 click GameButton; 1.5 click Slot3; 1.6 click Weapon(Clone) " + drone + "; 1.7 click Buy; 1.8 click Weapon(Clone) " + drone + "; 1.9 click Weapon(Clone) #1");
		Assert.Equal(300, (int)MainData.coins);
		Assert.Equal(new[] { "drone" }, MainData.weaponUnlockedList.Select(w => w.name));
		Assert.Equal("drone", MainData.weaponSelectedList[2].name);
		Assert.Equal(3, MainData.weaponSelectedList.Count);
		Assert.EndsWith("drone", PlayerPrefs.GetString("weaponSelected"));
		// Minigun costs 800 and only 300 remain, so Buy changes neither the coins nor the unlocked
		// list.
		Run(0.5f, "0.1 click Weapon(Clone) " + minigun + "; 0.2 click Buy");
		Assert.Equal(300, (int)MainData.coins);
		Assert.Equal("Unlock for 800 coins", Shown("Price"));
		Assert.DoesNotContain(MainData.weaponUnlockedList, w => w.name == "minigun");
		// EpisodeNext moves to the wall mode. Its 500-coin price is above the 300 left, so its
		// unlock and Play buttons are both disabled and UnlockMode does nothing.
		Run(0.5f, "0.1 click CloseInfo; 0.2 click EpisodeNext; 0.3 click UnlockMode");
		Assert.Equal("The Great Wall", Shown("EpisodeTitle"));
		Assert.Equal("Unlock this mode for 500 coins", Shown("UnlockText"));
		Assert.False(Find<Button>("UnlockMode").interactable);
		Assert.False(Find<Button>("Play").interactable);
		Assert.Empty(MainData.unlockedGameModes);
		// EpisodeLast goes back to the first mode, whose Play loads MainScene.
		Run(1.5f, "0.1 click EpisodeLast; 0.2 click Play");
		Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void AModeUnlockedWithCoinsGoesToItsOpening()
	{
		// 500 coins exactly meet the wall's 500 price, leaving 0, and the unlock goes straight to
		// wall_opening.
		Start("\"coins\":500,\"skipTutor\":1,\"selectedGameMode\":\"wall\",\"newsNotificationDate\":\"" + seen + "\"");
		Run(1.5f, "0.1 click GameButton; 1.3 click UnlockMode");
		Assert.Equal(0, (int)MainData.coins);
		Assert.Equal(new[] { "wall" }, MainData.unlockedGameModes);
		Assert.Equal("wall_opening", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void FirstVisitGivesTheTutorialSpeechAndItsWeapons()
	{
		// Without skipTutor the tutorial runs, and it replaces the saved drone selection with tap,
		// nuclear and sniper.
		Start("\"weaponSelected\":\"drone\",\"newsNotificationDate\":\"" + seen + "\"");
		Run(2.5f, "0.1 click GameButton");
		Assert.Equal(TextManager.general.GetList("tutor_before_weapon")[0], Shown("TutorSpeech"));
		// Play stays disabled while the tutorial speaks, and each tap at 5,5 moves to the next
		// line.
		Assert.False(Find<Button>("Play").interactable);
		Run(0.2f, "0.1 tap 5 5");
		Assert.Equal(TextManager.general.GetList("tutor_before_weapon")[1], Shown("TutorSpeech"));
		Run(5, "0.1 tap 5 5; 0.3 tap 5 5; 3.5 click Play"); // Play during the lines after the weapons
		Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
		Assert.Equal(new[] { "tap", "nuclear", "sniper" }, MainData.weaponSelectedList.Select(w => w.name));
	}

	[Fact]
	public void AvatarChoiceKeepsLocksSearchesPagesAndIsSavedOnTheMenuBalls()
	{
		// Two countries and one decoration are unlocked; every other entry is locked.
		Start("\"countryUnlocked\":\"united_state_america,poland\",\"decorationUnlocked\":\"crown\",\"newsNotificationDate\":\"" + seen + "\"");
		Run(1.5f, "0.1 click AvatarButton; 1.2 click PageRight");
		// After PageRight the first entry is countryList[6], so the first page ends at index 5.
		Assert.Equal(MainData.countryList[6].name, Profiles()[0].flag.texture.name);
		// The search fra leaves one locked entry, and clicking it keeps the chosen country.
		Run(0.5f, "0.1 type Search fra; 0.2 click Profile(Clone)");
		Assert.Single(Profiles());
		Assert.True(Profiles()[0].lockIcon.activeSelf);
		Assert.Equal("united_state_america", MainData.avatarCountry.name);
		Run(1.5f, "0.1 type Search pol; 0.2 click Profile(Clone)");
		Assert.Equal("poland", MainData.avatarCountry.name);
		Assert.Equal("Poland", Shown("CountryLabel"));
		// Clearing the search and turning on LockFilter leaves the two unlocked countries.
		Run(0.5f, "0.1 type Search; 0.2 click LockFilter");
		Assert.Equal(2, Profiles().Count);
		// Mode switches the list to decorations, where entry #2 is the crown.
		Run(0.5f, "0.1 click Mode; 0.2 click Profile(Clone) #2");
		Assert.Equal(2, Profiles().Count);
		Assert.Equal("crown", MainData.avatarDecoration.name);
		// Back saves the choice to PlayerPrefs and applies it to each avatar ball on the menu.
		Run(0.5f, "0.1 click Back");
		Assert.Equal("poland", PlayerPrefs.GetString("avatarCountry"));
		Assert.Equal("crown", PlayerPrefs.GetString("avatarDecoration"));
		Assert.All(UnityEngine.Object.FindObjectOfType<MainMenuController>().avatars, b => Assert.Equal("poland", b.getCountry().name));
	}

	[Fact]
	public void CreditLinksOpenTheSecretTapsToggleDevelopModeAndTheBoughtBeerIsHeld()
	{
		// Marked before Start, so the beer is already owned when the menu loads.
		StoreStandIn.MarkBoughtForTest(Purchaser.ProductBeer);
		Start("\"newsNotificationDate\":\"" + seen + "\"");
		// 21 clicks on Computer, 0.05 seconds apart, from 0.3 to 1.3 seconds. One batch turns
		// develop mode on and the same batch again turns it off.
		string taps = string.Join(";", Enumerable.Range(0, 21).Select(i => FormattableString.Invariant($"{0.3 + i * 0.05} click Computer")));
		Run(2, "0.1 click CreditsButton; 0.2 click Website; 0.25 click Twitter; " + taps);
		// The two credit links show up only as printed open url lines.
		Assert.True(Printed("open url: https://www.example.com/polandball") && Printed("open url: https://twitter.com/example"));
		Assert.True(MainData.developMode);
		Assert.Equal("Develop mode on", Shown("DevMessageText"));
		Run(1.5f, taps);
		Assert.False(MainData.developMode);
		// The HongKong ball holds the bought beer, read from its private toolInHand.
		Assert.Equal("beer", (typeof(CountryBallBase).GetField("toolInHand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<CountryBallBase>("HongKong")) as ObjectData)?.name);
	}

	[Fact]
	public void AchievementsShowTheSavedTotals()
	{
		// Saved seconds become minutes with one decimal: 600 gives 10.0 and 90 gives 1.5.
		Start("\"gameTime\":600,\"worldPeaceTime\":90,\"problemSolves\":12,\"innocentKills\":3,\"tapRecord\":40,\"nukeRecord\":2,\"newsNotificationDate\":\"" + seen + "\"");
		Run(0.2f);
		Assert.Equal("Played 10.0 min, 1.5 min of world peace", Shown("PlayTime"));
		Assert.Equal("12 crises solved, 3 innocents killed", Shown("Counter"));
		Assert.Equal("tap used 40 times", Shown("tapUse"));
		Assert.Equal("nuke used 2 times", Shown("nukeUse"));
	}

	[Fact]
	public void SettingsAreSavedCensorshipRebuildsTheModesAndTheEndingTestLoadsTheGameOver()
	{
		Start("\"skipTutor\":1,\"selectedGameMode\":\"wall\",\"newsNotificationDate\":\"" + seen + "\"");
		int raised = 0;
		Action once = null;
		once = () => MainEventListener.RemoveEvent("CensorshipToggle", once); // a handler that leaves while raised
		MainEventListener.AddEvent("CensorshipToggle", once);
		// The first handler removes itself during the raise, yet this second handler still runs
		// once, so raised ends at 1.
		MainEventListener.AddEvent("CensorshipToggle", () => raised++);
		Run(0.2f, "0.1 click Censorship");
		Assert.Equal(1, raised);
		Assert.True(MainData.settingData.disableCensorship);
		// Turning censorship off relabels the selected wall mode as World Peace.
		Assert.Equal("World Peace", Shown("EpisodeTitle"));
		// The taps at 865,460 and 1015,390 set music to 0.25 and sound to 0.75. SkipTutorial turns
		// the saved 1 off, and FixedAxis disables its own button once chosen.
		Run(2, "0.1 click SettingsButton; 1.2 click FixedAxis; 1.3 click SkipTutorial; 1.4 click LowerGraphics; 1.5 tap 865 460; 1.6 tap 1015 390");
		// Reload reads PlayerPrefs back, so the volume checks below see the saved values.
		PlayerPrefs.Reload();
		Assert.Equal(SettingData.ControlType.FixedAxis, MainData.settingData.controlType);
		Assert.False(Find<Button>("FixedAxis").interactable);
		Assert.False(MainData.settingData.skipTutor);
		Assert.True(MainData.settingData.downgradeGraphic);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("musicVolume"), 2);
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("soundVolume"), 2);
		// The ending test button loads gameover with that ending's type.
		Run(0.2f, "0.1 click EndingObesity");
		Assert.Equal("gameover", SceneManager.GetActiveScene().name);
		Assert.Equal(MainData.GameOverType.Obesity, MainData.gameoverType);
	}

	[Fact]
	public void MusicChangedWhileMutedPlaysWhenTheVolumeIsRaised()
	{
		foreach (var f in new[] { ("_musicVolume", (object)1f), ("currentMusic", null), ("currentMusicClip", null) }) // as a new process has them
			typeof(MusicSoundController).GetField(f.Item1, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, f.Item2);
		Start("\"musicVolume\":0,\"newsNotificationDate\":\"" + seen + "\"");
		// Gallery item #22 changes the track while music volume is 0, then the settings tap raises
		// music to 0.25. The looping source must then play the new clip at that volume.
		Run(2.5f, "0.1 click GalleryButton; 1.3 click GalleryItem(Clone) #22; 1.4 click Back");
		Run(2, "0.1 click SettingsButton; 1.3 tap 865 460");
		AudioSource music = MusicSoundController.instance.GetComponents<AudioSource>().Last(s => s.loop);
		Assert.Equal("music_normal", music.clip.name);
		Assert.True(music.isPlaying);
		Assert.Equal(0.25f, music.volume, 2);
	}

	[Fact]
	public void NewsShowsOnceWhenNewerThanTheLastShown()
	{
		// With no saved news date the news shows and its date is saved near now; a restart on
		// Application.persistentDataPath then shows no news.
		Start("");
		Run(0.5f);
		Assert.NotNull(GameObject.Find("NewsCanvas"));
		Assert.Equal("Emu War is here", Shown("NewsTitle"));
		Assert.True(MainData.newsNotificationDate > DateTime.Now.AddMinutes(-1));
		global::Play.Game.Start("menu", 1, Application.persistentDataPath, false);
		Run(0.5f);
		Assert.Null(GameObject.Find("NewsCanvas"));
	}

	[Fact]
	public void AFailedNewsRequestShowsNothing()
	{
		Start("\"newsNotificationDate\":\"" + seen + "\"");
		var menu = UnityEngine.Object.FindObjectOfType<MainMenuController>();
		// Stops the menu's running coroutines, its news load among them, before starting that load
		// again against a url that fails.
		menu.StopAllCoroutines();
		// A file url to a directory that was never created; the trailing slash makes news_v2.php
		// resolve inside it.
		menu.newsPanel.url = new Uri(Path.Combine(Path.GetTempPath(), "no-news-" + Guid.NewGuid()) + "/").AbsoluteUri; // offline
		menu.newsAPI = menu.newsPanel.url + "news_v2.php";
		menu.StartCoroutine("loadNews");
		Run(0.5f);
		// The failed request prints no exception, still marks the panel loaded and opens no news
		// canvas.
		Assert.False(Printed("Exception"));
		Assert.True(menu.newsPanel.isLoaded);
		Assert.Null(GameObject.Find("NewsCanvas"));
	}

	[Fact]
	public void TheBannerShowsInTheMenuAndOnPauseAndIsClearedOnExitAndResume()
	{
		Start("\"skipTutor\":1,\"newsNotificationDate\":\"" + seen + "\"");
		// The banner exists in the menu, is cleared when Play moves to MainScene, returns on pause
		// and is cleared again on resume.
		Run(0.2f);
		Assert.NotNull(Banner());
		Run(3, "0.1 click GameButton; 1.5 click Play");
		Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
		Assert.Null(Banner());
		Run(0.3f, "0.1 click pauseButton");
		Assert.NotNull(Banner());
		Run(0.3f, "0.1 click resumeButton");
		Assert.Null(Banner());
	}

	[Fact]
	public void DevModeUnlocksEverythingInADevelopmentBuildOnly()
	{
		Start("\"newsNotificationDate\":\"" + seen + "\"");
		// A release start creates no DevMode object.
		Assert.Null(GameObject.Find("DevMode"));
		// DevMode.first is static and is set back to true before the development start. After 3.2
		// seconds that start has unlocked every weapon, decoration, country and mode.
		DevMode.first = true;
		Start("\"newsNotificationDate\":\"" + seen + "\"", "menu", true);
		Run(3.2f);
		Assert.Equal(MainData.weaponList.Count, MainData.weaponUnlockedList.Count);
		Assert.Equal(MainData.decorationAllList.Count, MainData.decorationUnlockedList.Count);
		Assert.Equal(MainData.countryList.Count + MainData.countryExtraList.Count, MainData.countryUnlockedList.Count);
		Assert.Equal(new[] { "MainScene", "wall", "emu", "test" }, MainData.unlockedGameModes);
	}
}
