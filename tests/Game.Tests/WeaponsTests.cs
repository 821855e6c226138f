/*
 * Drives each weapon through scripted input in "MainScene" and checks what it does: damage, score,
 * records, speech and cooldowns. Each test calls Start, which writes a fresh prefs file, loads the
 * scene, replaces the crisis list, steps once and returns the weapon component. Run and Act then
 * advance time with timed input, while Ball, Riot and Part stage targets on the planet. The static
 * game field and EngineLoop.FixedStep are shared across tests, so Start resets the former and
 * Dispose restores the latter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The seventeen weapons (W1-W17) in the main mode, each on its own input, through Play's "MainScene" scene.
public class WeaponsTests : IDisposable
{
	/// <summary>
	/// xUnit disposes the class instance after each test, so a test that coarsens the fixed step
	/// (troopers, liberty star, obesity) does not carry that step into the next test.
	/// </summary>
	public void Dispose() { EngineLoop.FixedStep = 1 / 30f; }

	/// <summary>
	/// Builds one JSON fragment of "tutor_&lt;name&gt;":1 pairs, each led by a comma, e.g.
	/// ,"tutor_alien":1,"tutor_bomb_vest":1, so it can be pasted after weaponSelected inside the
	/// prefs object.
	/// </summary>
	static readonly string Played = string.Concat(new[] { "alien", "bomb_vest", "cyclone", "enemy_nuke", "kaiju", "littering",
		"oil_pollution", "rioter", "zombie_apocalypse" }.Select(c => ",\"tutor_" + c + "\":1"));
	/// <summary>
	/// Set by every Start; Said and the score and happiness checks read it, so it is only
	/// meaningful after Start in the same test.
	/// </summary>
	static MainGameController game;

	// "MainScene" past the tutorials with these weapons selected (the first in hand) and only these crises in its waves.
	static T Start<T>(string weapons, string more = "", params string[] crises) where T : PlayerWeapon
	{
		// A new directory per call, named by a GUID, so one test's prefs file is never read by
		// another.
		string dir = Path.Combine(Path.GetTempPath(), "weapons-" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		// weapons goes in verbatim as a comma-separated list, and more must begin with a comma
		// like Played; Start("taser", ",\"avatarCountry\":\"poland\"") yields
		// {"skipTutor":1,"weaponSelected":"taser",...,"avatarCountry":"poland"}.
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"skipTutor\":1,\"weaponSelected\":\"" + weapons + "\"" + Played + more + "}");
		Play.Game.Start("MainScene", 1, dir, false);
		game = (MainGameController)GameController.instance;
		// With no crises passed this is an empty array, leaving the waves nothing to spawn; a test
		// that wants one (the satellite) names it.
		game.crisises = crises.Select(c => Resources.Load<CrisisData>("crisis/" + c)).ToArray();
		// One step so the scene's weapon objects exist before the lookup; FindObjectOfType returns
		// null when no object of type T is present.
		EngineLoop.Step();
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// The script is parsed into timed input; the default empty script just lets time pass.
	/// </summary>
	static void Run(float seconds, string script = "") { Play.Game.Run(seconds, Play.ScriptInput.Parse(script)); }
	// An input action now, then the given seconds.
	static void Act(string action, float seconds = 0.3f) { Run(seconds, Time.unscaledTime.ToString(CultureInfo.InvariantCulture) + " " + action); }
	/// <summary>
	/// Truncates to whole pixels, e.g. (640.7, 359.9) gives "640 359".
	/// </summary>
	static string At(Vector3 screen) { return ((int)screen.x) + " " + ((int)screen.y); }
	/// <summary>
	/// Aims at a point up units along the component's own up axis (4 by default) rather than at its
	/// pivot, which Ball puts on the ground, so the tap lands on the body.
	/// </summary>
	static string On(Component c, float up = 4) { return At(Camera.main.WorldToScreenPoint(c.transform.position + c.transform.up * up)); }

	// The innocent ball nearest the camera, held still; put on the ground under a screen point (a crosshair) if given.
	static CountryBall Ball(float x = -1, float y = -1)
	{
		// First throws if there are no innocents; the nearest to the camera is the one most likely
		// to be on screen.
		var ball = CountryBall.getInnocentList().OrderBy(b => Vector3.Distance(b.transform.position, Camera.main.transform.position)).First();
		ball.StopAllCoroutines();
		// The ray only meets the BG layer, out to 999 units; a negative x skips placement and
		// leaves the ball where it stands.
		if (x >= 0 && Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(x, y)), out RaycastHit hit, 999, 1 << LayerMask.NameToLayer("BG")))
			ball.transform.up = ball.transform.position = hit.point;
		return ball;
	}

	// A rioter crisis on that ball, as the waves make one.
	static RepulsiveObject Riot(CountryBall ball)
	{
		var crisis = Resources.Load<CrisisData>("crisis/rioter");
		// The ball takes the crisis source's object first, then gets a RepulsiveObject with the
		// same data and relative, and the component is returned so tests can read its hp.
		ball.setObject((ObjectData)crisis.source);
		var riot = ball.gameObject.AddComponent<RepulsiveObject>();
		riot.data = crisis;
		riot.relative = crisis.source;
		return riot;
	}

	// A second collider on the ball, a child's, as a body of several parts has.
	static void Part(CountryBall ball)
	{
		// The child shares the ball's layer and sits 2 units up, so a weapon's area check meets
		// the ball through two colliders; tests assert it is still hit once.
		var part = new GameObject("part");
		part.transform.SetParent(ball.transform, false);
		part.layer = ball.gameObject.layer;
		part.AddComponent<SphereCollider>().center = new Vector3(0, 2, 0);
	}

	// Every line the weapon's text pack gives the US ball and the avatar.
	static List<string> Quips(string weapon)
	{
		// Concatenates the lists for three keys, keeping duplicates, so Assert.Contains accepts a
		// line from any of them.
		return new[] { "united_state_america", "common", MainData.avatarCountry.name }.SelectMany(k => TextManager.GetList(weapon, k)).ToList();
	}
	static string Said() { return game.commonLibrary.upperTextBubble.text.text; }

	/// <summary>
	/// True if any AudioSource currently on the music controller holds the fail_tap clip.
	/// </summary>
	static bool Failed() { return MusicSoundController.instance.GetComponents<AudioSource>().Any(s => s.clip.name == "fail_tap"); }

	[Fact]
	public void TapHitsWithTheBatteryBoost()
	{
		Start<TapSystem>("tap,battery");
		Run(1);
		var ball = Ball();
		Act("tap " + On(ball), 0.1f);
		// One tap takes hp from 1 to about 0.71 with the battery selected.
		Assert.InRange(ball.hp, 0.7f, 0.72f);
		Assert.Equal(1, TempData.current.tapRecord);
		Act("tap 640 200", 0.1f); // on the ground: a ring
		var ring = UnityEngine.Object.FindObjectOfType<TapEffect>().GetComponent<Renderer>().material;
		Run(1);
		// Unity's overloaded bool is false for a destroyed object, so the material must have been
		// destroyed along with the ring.
		Assert.False(ring); // the ring's own material goes with it
	}

	[Fact]
	public void NuclearMissileFliesToTheTapAndItsBlastHitsAndPushes()
	{
		Start<NuclearSystem>("nuclear");
		Run(1);
		var ball = Ball(640, 360);
		Riot(ball);
		// Stored before the tap so the final check can tell that the blast pushed the ball.
		Vector3 at = ball.transform.position;
		Act("tap " + On(ball), 1.5f);
		Assert.Contains(Said(), Quips("nuclear"));
		var missile = UnityEngine.Object.FindObjectOfType<NuclearMissile>();
		// 1.5 s after the tap the missile is still over 10 units from its target, so it is flying
		// rather than striking at once.
		Assert.True(Vector3.Distance(missile.transform.position, at) > 10);
		Run(2);
		Assert.False(missile);
		Assert.Equal(60, game.score);
		Assert.True(TempData.current.nukeHitRecord > 0);
		Assert.True(Vector3.Distance(ball.transform.position, at) > 10);
	}

	[Fact]
	public void SniperShootsThroughItsCrosshairThenReloads()
	{
		Start<SniperSysten>("sniper");
		Run(1);
		Riot(Ball(640, 360));
		// Taps at 200,200, away from the ball at the centre: the shot goes through the crosshair,
		// not the tap point; the second tap lands in the reload and fails.
		Act("tap 200 200");
		Assert.Equal(60, game.score);
		Act("tap 200 200");
		Assert.Equal(1, TempData.current.sniperRecord);
		Assert.True(Failed());
	}

	[Fact]
	public void SatelliteShowsTheCrisesOnItsRadarAndCannotAttack()
	{
		var satellite = Start<Satellite>("satellite", "", "littering");
		// Long enough for the littering wave to produce crises, with one radar particle per crisis
		// checked next.
		Run(7.5f);
		Assert.NotEmpty(GameController.getCrisisList());
		Assert.Equal(GameController.getCrisisList().Length, satellite.particles.particleCount);
		Act("tap 640 360");
		Assert.Contains(Said(), satellite.speech);
		Assert.True(Failed());
	}

	[Fact]
	public void DroneDropsATinyMissileOnTheTap()
	{
		Start<DroneSystem>("drone");
		Run(1);
		var ball = Ball();
		Riot(ball);
		Act("tap " + On(ball));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Drone>());
		Assert.Contains(Said(), Quips("drone"));
		Vector3 flown = Vector3.zero;
		// The hook stores the missile's position every frame, so once it is gone flown holds the
		// last spot it reached.
		EngineLoop.FrameHooks += () => { var m = UnityEngine.Object.FindObjectOfType<TinyMissile>(); if (m) flown = m.transform.position; };
		Run(1);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TinyMissile>()); // it fires past its shootTiming of the flight
		Run(2);
		// Precision 2 rounds to two decimals, so the blast must be within about 0.005 of the
		// missile's last position.
		Assert.Equal(0, Vector3.Distance(flown, UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "tinyExplosion(Clone)").transform.position), 2); // the missile reaches its blast
		Assert.Equal(60, game.score);
		Assert.Equal(1, TempData.current.droneRecord);
	}

	[Fact]
	public void TaserShocksEveryoneNearTheTapOnly()
	{
		Start<ElectricShock>("taser", ",\"avatarCountry\":\"poland\"");
		Run(1);
		var near = Ball(640, 360);
		var far = CountryBall.getInnocentList().First(b => b != near);
		far.StopAllCoroutines();
		// Rotating the position about the y axis keeps its distance from the origin, putting far
		// 15° and close 6° around the planet from near.
		far.transform.up = far.transform.position = Quaternion.Euler(0, 15, 0) * near.transform.position;
		var close = CountryBall.getInnocentList().First(b => b != near && b != far);
		close.StopAllCoroutines();
		close.transform.up = close.transform.position = Quaternion.Euler(0, 6, 0) * near.transform.position;
		Part(near); // shocked once all the same
		Act("tap " + On(near), 0.1f);
		Assert.InRange(near.hp, 0.5f, 0.52f);
		Assert.InRange(close.hp, 0.5f, 0.52f);
		Assert.Equal(1, far.hp);
		Assert.Equal("doShock", near.test);
		// Two shocked balls, near and close, with near's extra collider not counted again.
		Assert.Equal(2, TempData.current.taserRecord);
		Assert.Contains(Said(), Quips("taser"));
		var taser = UnityEngine.Object.FindObjectOfType<ElectricShock>();
		// A tiny cooldown lets the loop keep tapping, up to 30 times, until one of the avatar's
		// poland lines is spoken.
		taser.coolDownDuration = 0.01f;
		for (int i = 0; i < 30 && !TextManager.GetList("taser", "poland").Contains(Said()); i++) Act("tap 100 300", 0.1f);
		Assert.Contains(Said(), TextManager.GetList("taser", "poland")); // the avatar's own quips
	}

	[Fact]
	public void FireworksHitNearTheTapAndCheerEveryoneUp()
	{
		Start<FireworkSystem>("fireworks");
		Run(1);
		var riot = Riot(Ball());
		Part(riot.GetComponent<CountryBall>()); // hit once all the same
		Run(0.1f);
		game.happiness = 0.5f;
		Act("tap " + On(riot));
		// Precision 3: the riot drops to 0.5 hp, and happiness rises from 0.5 to about 0.6.
		Assert.Equal(0.5f, riot.hp, 3);
		Assert.InRange(game.happiness, 0.59f, 0.61f);
		Assert.Equal(1, TempData.current.fireworkRecord);
	}

	[Fact]
	public void BoomerangCirclesWhileHeldAndHitsWhatItMeets()
	{
		var boomerang = Start<BoomerangSystem>("boomerang", ",\"soundVolume\":0"); // its swoosh and hit sounds off
		Run(1);
		var ball = Ball();
		// Holds at 100,300 for 3 s; after 1.5 s of it the boomerang's position is sampled.
		Run(1.5f, Time.unscaledTime.ToString(CultureInfo.InvariantCulture) + " hold 100 300 3");
		Vector3 was = boomerang.boomerang.position;
		// The ball is moved under the boomerang at distance 68 from the origin, the planet surface
		// used elsewhere here.
		ball.transform.up = ball.transform.position = was.normalized * 68;
		Run(0.5f);
		Assert.True(Vector3.Distance(was, boomerang.boomerang.position) > 5);
		Assert.InRange(ball.hp, 0.5f, 0.56f);
		Assert.Equal(1, TempData.current.boomerangRecord);
		Run(2);
		// After the hold ends the boomerang comes back close to the camera.
		Assert.True(Vector3.Distance(boomerang.boomerang.position, Camera.main.transform.position) < 5);
	}

	[Fact]
	public void BoomerangSwingsBetweenItsRadii()
	{
		var boomerang = Start<BoomerangSystem>("boomerang", ",\"soundVolume\":0");
		Run(1);
		var hold = Play.ScriptInput.Parse(Time.unscaledTime.ToString(CultureInfo.InvariantCulture) + " hold 640 360 4");
		Play.Game.Run(1.5f, hold);
		int atMin = 0;
		for (int i = 0; i < 60; i++) // a swing in and out, held
		{
			Play.Game.Run(1 / 30f, hold);
			// The reference axis is the camera's backward direction tilted by targetAngle about
			// its right axis.
			var axis = Quaternion.AngleAxis(boomerang.targetAngle, Camera.main.transform.right) * -Camera.main.transform.forward;
			// The angle to the boomerang is turned into arc length on the planet: 10° at radius 68
			// is 10 × 0.01745 × 68 ≈ 11.9 units, counted as at the minimum when under radiusMin +
			// 0.5.
			if (Vector3.Angle(axis, boomerang.boomerang.position) * Mathf.Deg2Rad * game.planet.radius < boomerang.radiusMin + 0.5f)
				atMin++;
		}
		// Between 1 and 20 of the 60 frames, so the swing touches the inner radius without staying
		// on it.
		Assert.InRange(atMin, 1, 20);
	}

	[Fact]
	public void MagnetCollectsAVisibleCoinEveryFewSeconds()
	{
		var magnet = Start<Electromagnet>("magnet,tap");
		// Zero coin time stops the scene's own spawner interfering; the test places each coin at
		// (5, 5, -71).
		UnityEngine.Object.FindObjectOfType<CoinSpawnModule>().coinTime = 0;
		Func<GameObject> coin = () => { var c = UnityEngine.Object.Instantiate(game.commonLibrary.coinSource); c.transform.position = new Vector3(5, 5, -71); return c; };
		var first = coin();
		Run(0.2f);
		// Collected within 0.2 s; the second coin survives 4.5 s and is gone a second later,
		// giving the spacing between collections.
		Assert.False(first);
		Assert.True(magnet.coin.gameObject.activeSelf);
		var second = coin();
		Run(4.5f);
		Assert.True(second);
		Run(1);
		Assert.False(second);
		Assert.Equal(2, TempData.current.coinRecord);
	}

	[Fact]
	public void FlamethrowerArcsFlamesToItsCrosshairAndBurns()
	{
		var flame = Start<FlameThrowSystem>("flamethrower,battery");
		Run(1);
		Assert.True(flame.crosshair.gameObject.activeInHierarchy);
		var ball = Ball(640, 360);
		Act("hold 100 300 2.5", 3);
		Assert.NotNull(ball.GetComponentInChildren<FlameBurn>());
		Assert.True(ball.hp < 0.6f);
		Assert.Equal(1, TempData.current.flamethrowRecord);
	}

	[Fact]
	public void InternetMonitoringDrainsHappinessAndItsRippleHitsInRange()
	{
		Start<InternetMonitoringSystem>("internet_monitoring");
		Run(1);
		game.happiness = 0.5f;
		var near = Ball(640, 360);
		var far = CountryBall.getInnocentList().First(b => b != near);
		far.StopAllCoroutines();
		far.transform.up = far.transform.position = Quaternion.Euler(0, 20, 0) * near.transform.position;
		Part(near); // hit once all the same
		Act("tap " + On(near), 1);
		Assert.InRange(near.hp, 0.5f, 0.6f);
		Assert.Equal(1, far.hp);
		// Precision 2: 0.5 − 0.02 − 0.01 = 0.47.
		Assert.Equal(0.5f - 0.02f - 0.01f, game.happiness, 2); // its hit's depress, then a second of its drain (past recovery)
	}

	[Fact]
	public void LaTomatinaThrowsATomatoThatMarksInnocents()
	{
		Start<LaTomatinaSystem>("la_tomatina");
		Run(1);
		var ball = Ball();
		Act("tap " + On(ball), 1.2f);
		Assert.InRange(ball.hp, 0.5f, 0.55f);
		Assert.Equal("tomato_splash", ball.renderer.sharedMaterials.Last().mainTexture.name);
		Assert.Equal(1, TempData.current.tomatoRecord);
		var splash = ball.renderer.sharedMaterials.Last();
		Riot(ball); // the marked ball is drawn again
		Run(0.1f);
		// The first splash material is destroyed when the ball is redrawn as a rioter, yet the new
		// last material is a splash again.
		Assert.False(splash);
		Assert.Equal("tomato_splash", ball.renderer.sharedMaterials.Last().mainTexture.name);
	}

	[Fact]
	public void TroopersLandWalkToTapsAndShootCrisesInRange()
	{
		EngineLoop.FixedStep = 0.1f;
		Start<TrooperSystem>("troopers");
		Run(1);
		Act("tap 640 360", 6);
		var trooper = UnityEngine.Object.FindObjectOfType<TrooperCountryBall>();
		// Precision 0, so the trooper lands within about half a unit of (0, 0, -68), the point
		// under the centre tap.
		Assert.Equal(0, Vector3.Distance(trooper.transform.position, new Vector3(0, 0, -68)), 0);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<HealthUI>());
		var target = Ball(700, 360);
		Riot(target);
		Run(3);
		Assert.Equal(60, game.score);
		Act("tap 500 360", 2);
		Assert.True(trooper.transform.position.x < -10);
		Assert.Equal(1, TempData.current.troopersRecord);
		int corpses = UnityEngine.Object.FindObjectsOfType<Corpse>().Length;
		// Two lethal blows before a frame runs must still yield a single corpse.
		for (int i = 0; i < 2; i++) trooper.damage(new DamageData { damage = 99 }); // two blows in one frame
		Run(0.1f);
		Assert.False(trooper);
		Assert.Equal(corpses + 1, UnityEngine.Object.FindObjectsOfType<Corpse>().Length);
	}

	[Fact]
	public void TroopersLandWithoutARangeCircle()
	{
		EngineLoop.FixedStep = 0.1f;
		Start<TrooperSystem>("troopers").rangeCircle = null;
		Run(1);
		Act("tap 640 360", 6);
		Assert.Equal(0, Vector3.Distance(UnityEngine.Object.FindObjectOfType<TrooperCountryBall>().transform.position, new Vector3(0, 0, -68)), 0);
	}

	[Fact]
	public void LibertyStarChargesWhileHeldAndFiresInItsRange()
	{
		EngineLoop.FixedStep = 0.25f;
		Start<LibertyStarSystem>("liberty_star");
		// A coarse step reaches 13.5 s cheaply, then the normal step returns before the timed
		// holds.
		Run(13.5f); // its star comes over the front
		EngineLoop.FixedStep = 1 / 30f;
		Riot(Ball(640, 360));
		// A 0.8 s hold does not fire; the 2 s hold that follows scores the riot's 60.
		Act("hold 640 360 0.8", 0.8f);
		Assert.Equal(0, game.score);
		Act("hold 640 360 2", 2);
		Assert.Equal(60, game.score);
		var far = Ball(900, 150);
		float hp = far.hp;
		Act("hold 900 150 1", 1); // out of its range
		Assert.True(far.hp >= hp);
	}

	[Fact]
	public void McFreedomBuildsOneRestaurantThatFeedsAndFattens()
	{
		Start<McFreedomSystem>("mcfreedom");
		Run(1);
		Act("tap 640 360");
		var shop = UnityEngine.Object.FindObjectOfType<McFreedom>();
		Assert.NotNull(shop);
		Assert.Contains(Said(), Quips("mcfreedom"));
		Act("tap 640 360");
		Assert.Equal("One McFreedom Only", Said());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<McFreedom>());
		Assert.Equal("table", UnityEngine.Object.FindObjectsOfType<Transform>().Single(t => t.name == "drinkUS(Clone)").parent.name); // the US ball's drink
		game.happiness = 0.5f;
		Run(5);
		Assert.Equal(1, TempData.current.mcFreedomRecord);
		Assert.True(game.happiness > 0.9f);
		Assert.True(game.upperPanel.rightBall.transform.localScale.x > 1);
		// Destroys the restaurant, so the following tap finds none and plays the fail sound.
		shop.damage(new DamageData { damage = 20 }); // exactly its hp
		Run(0.5f);
		Act("tap 640 360");
		Assert.Null(UnityEngine.Object.FindObjectOfType<McFreedom>());
		Assert.True(Failed());
	}

	[Fact]
	public void McFreedomObesityEndsTheGame()
	{
		EngineLoop.FixedStep = 0.1f;
		var mc = Start<McFreedomSystem>("mcfreedom");
		// A short gain time lets obesity end the game within the 7 s after the tap.
		mc.obesityGainTime = 2;
		Act("tap 640 360", 7);
		Assert.Equal(MainData.GameOverType.Obesity, MainData.gameoverType);
		Assert.Equal("Heart Attack", game.commonLibrary.gameOver.message.text);
	}

	[Fact]
	public void MinigunSpinsUpAndFiresThroughItsCrosshair()
	{
		var gun = Start<Minigun>("minigun,tap", ",\"soundVolume\":0.5");
		Run(1);
		Act("tap 640 60");
		Act("tap 460 60");
		// The prefs' soundVolume of 0.5 reaches the gun's fire sound.
		Assert.Equal(0.5f, gun.fireSound.volume);
		Riot(Ball(640, 360));
		// A 0.8 s hold only spins up without a shot counted; holding 1.5 s fires more than five.
		Act("hold 100 300 0.8", 0.8f);
		Assert.Equal(0, TempData.current.minigunRecord);
		Act("hold 100 300 1.5", 1.5f);
		Assert.True(TempData.current.minigunRecord > 5);
		Assert.Equal(60, game.score);
		Assert.Contains(Said(), Quips("minigun"));
	}

	// A second use within the cooldown is refused with the fail sound.
	[Theory]
	[InlineData("nuclear")]
	[InlineData("drone")]
	[InlineData("taser")]
	[InlineData("fireworks")]
	[InlineData("internet_monitoring")]
	[InlineData("la_tomatina")]
	public void CooldownRefusesASecondUse(string weapon)
	{
		// Looked up by the base type, so every weapon named in InlineData is checked the same way.
		var w = Start<PlayerWeapon>(weapon);
		Run(1);
		Act("tap 640 360");
		// Progress below 1 right after a use shows the cooldown has begun, and the quick second
		// tap must then fail.
		Assert.True(w.getProgress() < 1);
		Assert.False(Failed());
		Act("tap 640 360", 0.1f);
		Assert.True(Failed());
	}
}
