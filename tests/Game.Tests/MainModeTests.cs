/*
 * Exercises the main planet mode through MainScene. Start writes a profile to a temp directory and
 * boots the scene. Helpers turn transforms into screen points so that taps, drags and holds can be
 * scripted at the right pixels. Many tests empty game.crisises to get a quiet run, then check
 * balls, weapons, the camera, pause and comics, coins, waves, happiness, game over and music. Look
 * drives the camera by searching for the drag angles that bring a target under a fixed view point.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The main mode and what every mode shares (G0, G1, S3), through Play's "MainScene" scene and scripted input.
public class MainModeTests : IDisposable
{
	// A profile past the tutorials, the finger first, as the menu leaves it.
	static readonly string Played = "\"skipTutor\":1,\"weaponSelected\":\"tap,nuclear,sniper\"" + string.Concat(new[] { "alien", "bomb_vest", "cyclone",
		"enemy_nuke", "kaiju", "littering", "oil_pollution", "rioter", "zombie_apocalypse" }.Select(c => ",\"tutor_" + c + "\":1"));

	/// <summary>
	/// Kept static so that Start(fresh: false) reuses the last directory and the prefs saved there.
	/// </summary>
	static string dir;
	static MainGameController game;

	/// <summary>
	/// prefs replaces the Played profile as a whole rather than adding to it; with fresh false the
	/// previous directory and its saved prefs stay as they are, as after a restart.
	/// </summary>
	static MainGameController Start(string prefs = null, float step = 1 / 30f, bool fresh = true)
	{
		if (fresh) dir = Path.Combine(Path.GetTempPath(), "mainmode-" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		if (fresh) File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{" + (prefs ?? Played) + "}");
		EngineLoop.FixedStep = step;
		Play.Game.Start("MainScene", 1, dir, false);
		return game = (MainGameController)GameController.instance;
	}

	public void Dispose() { EngineLoop.FixedStep = 1 / 30f; }

	static void Run(float seconds, string script = "") { Play.Game.Run(seconds, Play.ScriptInput.Parse(script)); }
	// An input action now (times are unscaled seconds).
	static void Act(string action, float seconds = 0.3f) { Run(seconds, Time.unscaledTime.ToString(CultureInfo.InvariantCulture) + " " + action); }
	static AudioSource[] Music() { return MusicSoundController.instance.GetComponents<AudioSource>().Where(s => s.loop).ToArray(); } // the music sources, the current last
	/// <summary>
	/// Truncates to whole pixels for the script.
	/// </summary>
	static string At(Vector3 screen) { return ((int)screen.x) + " " + ((int)screen.y); }
	/// <summary>
	/// Projects the point lying up units along the target's own up axis, 4 by default.
	/// </summary>
	static Vector3 Screen(Transform t, float up = 4) { return Camera.main.WorldToScreenPoint(t.position + t.up * up); }
	static CountryBall FrontBall() { return CountryBall.getInnocentList().OrderBy(b => Vector3.Distance(b.transform.position, Camera.main.transform.position)).First(); }
	/// <summary>
	/// Stops early once the target is destroyed, through Unity's bool operator; each tap runs for
	/// 0.25 s.
	/// </summary>
	static void TapOn(Component target, int times, float up = 4) { for (int i = 0; i < times && target; i++) Act("tap " + At(Screen(target.transform, up)), 0.25f); }
	static void Solve(RepulsiveObject crisis)
	{
		// A ball crisis is killed with 10 damage, and each littering rubbish below the crisis
		// takes a default hit.
		if (crisis.GetComponent<CountryBall>()) crisis.GetComponent<CountryBall>().damage(new DamageData { damage = 10 });
		foreach (var rubbish in crisis.GetComponentsInChildren<LitteringRubbish>()) rubbish.damage(new DamageData());
	}

	[Fact]
	public void BallsWanderReactToTapsDieAndLeaveCorpses()
	{
		Start();
		game.crisises = new CrisisData[0];
		Run(1);
		Assert.Equal(15, CountryBall.list.Count);
		var was = CountryBall.list.ToDictionary(b => b, b => b.transform.position);
		Run(4);
		Assert.Contains(CountryBall.list, b => Vector3.Distance(was[b], b.transform.position) > 5);
		// Each ball's point 4 units up its axis lies 72 from the centre, rounded to whole units.
		Assert.All(CountryBall.list, b => Assert.Equal(72, (b.transform.position + b.transform.up * 4).magnitude, 0));
		var ball = FrontBall();
		TapOn(ball, 1);
		Assert.True(ball.GetComponent<Animation>().IsPlaying("press"));
		// One tap leaves hp between 0.75 and 0.8; six more kill the ball, and all seven taps count
		// as tap records and depression entries.
		Assert.InRange(ball.hp, 0.75f, 0.8f);
		TapOn(ball, 6);
		Run(0.2f);
		Assert.False(ball);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Corpse>());
		Assert.Equal(1, TempData.current.innocentKillRecord);
		Assert.Equal(7, TempData.current.tapRecord);
		Assert.Equal(7, TempData.current.playerDepressRecord.Count);
		Assert.InRange(game.happiness, 0.75f, 0.85f);
	}

	[Fact]
	public void DailyAnimationPlaysAndTheBallGoesOn()
	{
		Start();
		Run(0.5f);
		var ball = CountryBall.list[0];
		ball.StopAllCoroutines();
		ball.test = "before";
		// The ball's own coroutines are stopped and the dance is handed to it directly; test
		// changes from "before" only if the ball goes on to a later action.
		ball.currentCoroutine = ball.GetComponent<DailyAnimationBehaviour>().doAction(ball);
		Run(0.1f);
		Assert.True(ball.GetComponent<Animation>().IsPlaying("dance"));
		Run(2.5f);
		Assert.NotEqual("before", ball.test);
	}

	[Fact]
	public void BallTurnsToItsNewHeadingThroughALongFrame()
	{
		Start(step: 1 / 60f);
		Run(0.5f);
		var ball = CountryBall.list[0];
		ball.StopAllCoroutines();
		Quaternion was = ball.transform.rotation;
		// Seeding 7 twice makes turn the same first Range(0, 360) draw that doRotate is expected
		// to make after the reseed.
		UnityEngine.Random.InitState(7);
		int turn = UnityEngine.Random.Range(0, 360);
		UnityEngine.Random.InitState(7);
		ball.currentCoroutine = ball.StartCoroutine("doRotate");
		Run(28 / 60f);
		EngineLoop.FixedStep = 1 / 3f; // a long frame past the end of its jump clip
		Run(1 / 3f);
		// Despite the overshoot, the ball must end on the drawn heading, the angle rounding to
		// zero degrees.
		Assert.Equal(0, Quaternion.Angle(was * Quaternion.Euler(0, turn, 0), ball.transform.rotation), 0);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void CameraOrbitsByDragInEachControlType(int controlType)
	{
		Start(Played + ",\"controlType\":" + controlType);
		Run(0.5f);
		Vector3 from = Camera.main.transform.position;
		// A drag of 300 by 60 pixels then a hold; the camera must move 20 to 90° about the centre,
		// stay 150 away and face it.
		Act("drag 500 360 800 420 0.5", 0.5f);
		Act("hold 800 420 0.2", 1);
		Vector3 to = Camera.main.transform.position;
		Assert.InRange(Vector3.Angle(from, to), 20, 90);
		Assert.Equal(150, to.magnitude, 1);
		Assert.Equal(0, Vector3.Angle(Camera.main.transform.forward, -to), 0);
	}

	[Fact]
	public void WeaponBarSwitchesWeaponsShowsCooldownAndZooms()
	{
		Start();
		Run(0.5f);
		var buttons = game.commonLibrary.bottomWeaponPanel.getButtonList();
		Assert.Equal(new[] { "tap", "nuclear", "sniper" }, buttons.Select(b => b.target.data.name));
		Assert.All(buttons, b => Assert.Same(b.target.icon, b.image1.sprite));
		Assert.True(buttons[0].target.isActiviated());
		// On the bar, x 640 picks the nuclear button and 820 the sniper, which zooms to 30°; 460
		// brings the zoom back to 60°.
		Act("tap 640 60");
		Assert.True(buttons[1].target.isActiviated() && !buttons[0].target.isActiviated());
		Assert.True(game.upperPanel.rightBall.GetComponent<Animation>().IsPlaying("key_up"));
		Assert.Same(MainData.avatarCountry, game.upperPanel.leftBall.getCountry());
		Act("tap 640 300");
		Assert.Equal(1, TempData.current.nukeRecord);
		// The dark cooldown overlay is almost full just after firing and is gone within 8 s.
		Assert.True(buttons[1].buttonDark.enabled && buttons[1].buttonDark.fillAmount > 0.9f);
		Run(8);
		Assert.False(buttons[1].buttonDark.enabled);
		Act("tap 820 60", 1);
		Assert.Equal(30, Camera.main.fieldOfView, 1);
		Assert.Equal(30, CameraSet.instance.foregroundCamera.fieldOfView, 1);
		Act("tap 460 60", 1);
		Assert.Equal(60, Camera.main.fieldOfView, 1);
	}

	[Fact]
	public void PauseAndTheCrisisComicHoldTheGame()
	{
		Start("\"skipTutor\":1");
		Run(1);
		Act("click pauseButton");
		Assert.Equal(0, Time.timeScale);
		Assert.True(game.commonLibrary.pausePanel.gameObject.activeSelf);
		float paused = Time.time;
		Run(1);
		Assert.Equal(paused, Time.time);
		Act("click resumeButton");
		Assert.Equal(1, Time.timeScale);
		// The first crisis arrives within 4.5 s, and its comic pauses the game with a line from
		// that crisis's playercommon list.
		Run(4.5f);
		var crisis = RepulsiveObject.list.Last().data;
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(crisis.instructionData.title, game.commonLibrary.InfoComicPanel.title.text);
		Assert.Contains(game.commonLibrary.upperTextBubble.text.text, TextManager.GetList(crisis.name, "playercommon"));
		Run(5);
		Assert.True(game.commonLibrary.upperTextBubble.isShowingText()); // its time is game time
		Act("click comicClose");
		Assert.Equal(1, Time.timeScale);
		Assert.True(MainData.didShowTutor(crisis.name));
		Run(4);
		Assert.False(game.commonLibrary.upperTextBubble.isShowingText());
	}

	// Coins spawned often, tapped where nothing is in front of them and above the weapon bar, which takes the taps below it.
	static bool InSight(Coin c)
	{
		var screen = Screen(c.transform, 0);
		return screen.y > 150 && Physics.Raycast(Camera.main.ScreenPointToRay(screen), out RaycastHit hit) && hit.collider.GetComponentInParent<Coin>() == c;
	}

	[Fact]
	public void CoinsAndPiggyBanksAreCollectedByTapping()
	{
		Start();
		var spawner = UnityEngine.Object.FindObjectOfType<CoinSpawnModule>();
		// Coins spawn every 0.25 s; round 0 looks for a 1-coin coin, round 1 with piggyChance 1
		// for a 10-coin one, each giving up after 40 s.
		spawner.coinTime = 0.25f;
		for (int i = 0; i < 2; i++)
		{
			if (i == 1) spawner.piggyChance = 1;
			int before = TempData.current.coinRecord;
			Coin coin = null;
			for (int s = 0; s < 40 && !coin; s++) { Run(1); coin = Coin.list.FirstOrDefault(c => InSight(c) && c.coinEarn == (i == 0 ? 1 : 10)); }
			Assert.Equal(i == 0 ? 1 : 10, coin.coinEarn);
			// up 0 taps the coin's own pivot, the point InSight tested.
			TapOn(coin, 1, 0);
			Assert.False(coin);
			Assert.Equal(before + coin.coinEarn, TempData.current.coinRecord);
		}
	}

	[Fact]
	public void HealthBarsFollowTheirTargetsAndBallsSpeak()
	{
		Start();
		Run(0.5f);
		var ball = CountryBall.list[0];
		game.setHealthUI(ball.transform, 10, true);
		Run(3);
		var bar = UnityEngine.Object.FindObjectOfType<HealthUI>();
		// The bar must sit on the point 10 units up the ball's axis, compared to two decimals.
		Assert.Equal(0, Vector3.Distance(ball.transform.position + ball.transform.up * 10, bar.transform.position), 2);
		game.npcSpeak.talk(ball, Resources.Load<CrisisData>("crisis/rioter"), "enemy");
		var bubble = UnityEngine.Object.FindObjectOfType<CountryOnEarthTextBubble>();
		Assert.Contains(bubble.leftText.text, TextManager.GetList("rioter", "enemy"));
		// The ball's death takes its health bar and speech bubble with it within 3 s.
		ball.die();
		Run(3);
		Assert.False(bar);
		Assert.False(bubble);
	}

	// Drags the yaw then the pitch (AxisBased, 180° a screen width) that bring the target under the view point (0.5, 0.4).
	static void Look(Transform target)
	{
		Quaternion view = Camera.main.transform.rotation;
		SphereDetect.raycast(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.4f)), Vector3.zero, 68, out Ray hit);
		Vector3 b = Quaternion.Inverse(view) * target.position, t = Quaternion.Inverse(view) * hit.origin;
		// Tries pitch from -90 to 90° and yaw from -180 to 180° in 2° steps on the hit point in
		// camera space; 0.01 per degree breaks ties toward the smallest turn.
		var best = Enumerable.Range(-90, 181).SelectMany(y => Enumerable.Range(-45, 91).Select(x => new Vector2(x * 2, y * 2)))
			.OrderBy(e => Vector3.Angle(Quaternion.Euler(e.x, e.y, 0) * t, b) + 0.01f * (Mathf.Abs(e.x) + Mathf.Abs(e.y))).First();
		foreach (Vector2 d in new[] { new Vector2(best.y, 0), new Vector2(0, best.x) })
		{
			// 180° spans the 1280 px width, so 90° is 640 px; at 500 px a drag at most, that takes
			// n = 2 drags of 320 px centred on the screen middle.
			Vector2 px = d / 180 * 1280;
			int n = Mathf.CeilToInt((Mathf.Abs(px.x) + Mathf.Abs(px.y)) / 500); // presses stay on the planet (off it a drag rolls)
			for (int i = 0; i < n; i++)
			{
				Vector2 half = px / n / 2;
				Act($"drag {At(new Vector2(640, 360) - half)} {At(new Vector2(640, 360) + half)} 0.4", 0.4f);
				Act($"hold {At(new Vector2(640, 360) + half)} 0.1", 0.2f);
			}
		}
	}

	[Fact]
	public void TutorialRunsToItsEnd()
	{
		// Only the weapons are set, so the tutorial plays from its start.
		Start("\"weaponSelected\":\"tap,nuclear,sniper\"");
		Run(16);
		Assert.Equal("Drag to turn the planet.", game.commonLibrary.upperTextBubble.text.text);
		Act("drag 400 300 1100 300 1", 1);
		// Once the drag prompt is followed, a crisis comic pauses the game within 8 s.
		Act("hold 1100 300 0.2", 8);
		Assert.Equal(0, Time.timeScale);
		Act("click comicClose");
		var target = RepulsiveObject.list.Single().transform;
		// Up to four Look passes, until the third tutorial line appears.
		for (int i = 0; i < 4 && game.commonLibrary.upperTextBubble.text.text != TextManager.general.GetOne("tutor_3"); i++) Look(target);
		Assert.Equal(TextManager.general.GetOne("tutor_3"), game.commonLibrary.upperTextBubble.text.text);
		Act("tap 460 60");
		Look(target);
		TapOn(target, 5);
		Assert.True(target.GetComponent<CountryBall>().isInnocent());
		Run(0.5f);
		// Five taps on the innocent ball bring the first tutor_5a line and 60 points.
		Assert.Equal(TextManager.general.GetList("tutor_5a")[0], game.commonLibrary.upperTextBubble.text.text);
		Assert.Equal(60, game.score);
		Run(7);
		Assert.True(MainData.settingData.skipTutor);
	}

	[Fact]
	public void WavesGrowWithSolvedWavesAndHappinessFollowsThem()
	{
		Start(step: 0.1f);
		game.crisises = new[] { "rioter", "littering" }.Select(c => Resources.Load<CrisisData>("crisis/" + c)).ToArray();
		Run(6);
		Assert.NotEmpty(RepulsiveObject.list);
		Assert.True(game.upperPanel.happinessBar.reducing);
		float low = game.happiness;
		Assert.True(low < 1);
		// Solves every live crisis once a second, up to 10 times, until one wave counts as solved.
		for (int i = 0; i < 10 && game.solvedSpawns == 0; i++) { RepulsiveObject.list.ToList().ForEach(Solve); Run(1); }
		Assert.Equal(1, game.solvedSpawns);
		// One solved wave raises the spawn budget to 3, compared to two decimals.
		Assert.Equal(3, game.spawnPowerMax, 2);
		Assert.True(game.score > 0 && game.happiness > low);
		Assert.Equal(game.score.ToString("000000"), game.upperPanel.score.text);
		Run(7);
		Assert.NotEmpty(RepulsiveObject.list);
	}

	[Fact]
	public void WaveBudget()
	{
		Start(step: 0.1f);
		game.crisises = new[] { Resources.Load<CrisisData>("crisis/rioter") };
		Run(5.5f);
		// With the rioter alone, one or two crises are live at 5.5 s and again at 9.5 s.
		Assert.InRange(RepulsiveObject.list.Count, 1, 2);
		Run(4);
		Assert.InRange(RepulsiveObject.list.Count, 1, 2);
	}

	[Fact]
	public void HappinessIsClampedAndRecoversWithoutCrises()
	{
		Start();
		game.crisises = new CrisisData[0];
		Run(1);
		game.happiness = 0.5f;
		Run(5);
		// Recovery from 0.5 to 0.6 in 5 s is 0.02 a second.
		Assert.Equal(0.6f, game.happiness, 2);
		game.happiness = 3;
		Run(0.1f);
		Assert.Equal(1, game.happiness);
		new GameObject("riot").AddComponent<RepulsiveObject>().data = Resources.Load<CrisisData>("crisis/rioter");
		Run(10);
		// One live rioter for 10 s holds happiness between 0.9 and 0.96, and the bar shows the
		// same value.
		Assert.InRange(game.happiness, 0.9f, 0.96f);
		Assert.Equal(game.happiness, game.upperPanel.happinessBar.value);
	}

	[Fact]
	public void PopulationRegenerates()
	{
		Start();
		game.crisises = new CrisisData[0];
		Run(1);
		// With game as sender these are not the player's kills, and the population regrows from 12
		// to 15 within 16 s.
		foreach (var ball in CountryBall.list.Take(3).ToList()) ball.damage(new DamageData { damage = 2, sender = game });
		Run(1);
		Assert.Equal(12, CountryBall.list.Count);
		Run(16);
		Assert.Equal(15, CountryBall.list.Count);
		Assert.Equal(0, TempData.current.innocentKillRecord);
	}

	[Theory]
	[InlineData(MainData.GameOverType.TooDepressive, "Too Much Depression")]
	[InlineData(MainData.GameOverType.PlayerDamageTooMuch, "Too Much Friendly Fire")]
	[InlineData(MainData.GameOverType.NotEnoughPopulation, "Not Enough Population")]
	public void GameOverPicksItsReasonAndLoadsTheGameOverScene(MainData.GameOverType reason, string message)
	{
		Start();
		game.crisises = new CrisisData[0];
		Run(1);
		if (reason == MainData.GameOverType.NotEnoughPopulation)
			foreach (var ball in CountryBall.list.Take(13).ToList()) ball.damage(new DamageData { damage = 2, sender = game });
		else
		{
			if (reason == MainData.GameOverType.PlayerDamageTooMuch) TempData.current.recordPlayerDepression(0.5f);
			game.happiness = -1;
		}
		Run(2);
		Assert.Equal(reason, MainData.gameoverType);
		Assert.Equal(message, game.commonLibrary.gameOver.message.text);
		// Game over pauses the game, and the gameover scene loads 3 s later.
		Assert.Equal(0, Time.timeScale);
		Run(3);
		Assert.Equal("gameover", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void MusicCrossFadesOnChangeAndVolumesAreKept()
	{
		Start();
		game.crisises = new CrisisData[0];
		Run(1.5f);
		var music = Music().Last();
		Assert.Equal("music_normal", music.clip.name);
		Assert.Equal(1, music.volume, 2);
		var boss = new GameObject("kaiju").AddComponent<RepulsiveObject>();
		boss.data = Resources.Load<CrisisData>("crisis/kaiju");
		Run(0.5f);
		// During this half second the urgent track fades in over the normal one.
		var sources = Music().TakeLast(2).ToArray();
		Assert.Equal(new[] { "music_normal", "music_urgent" }, sources.Select(s => s.clip.name));
		Assert.True(sources[0].volume < 1 && sources[1].volume > 0 && sources[1].isPlaying);
		Run(1);
		Assert.True(sources[0].volume == 0 && sources[1].volume == 1);
		Assert.False(sources[0]); // the faded one is gone

		MusicSoundController.musicVolume = 0.4f;
		MusicSoundController.soundVolume = 0.2f;
		foreach (string f in new[] { "_musicVolume", "_soundVolume" }) // as a new process has them
			typeof(MusicSoundController).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1f);
		Start(fresh: false);
		Run(1.5f);
		Assert.Equal(0.4f, MusicSoundController.musicVolume);
		Assert.Equal(0.2f, MusicSoundController.soundVolume);
		Assert.Equal(0.4f, Music().Last().volume, 2);
	}
}
