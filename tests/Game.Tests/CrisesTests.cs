/*
 * Plays the game's crises end to end through Play and checks what they do to the balls, happiness
 * and score. Start writes a new PlayerPrefs file into its own temporary directory, resets the
 * engine loop with a 0.1 s fixed step and starts a scene. The tests then advance simulated seconds
 * with Run, inject pointer and key input with Act, or deal a weapon prefab's damage directly with
 * Hit. The static game field holds the running scene's controller until the next Start replaces
 * it. Dispose restores the loop and fails the test when any line printed during it mentions an
 * exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The crises (C1–C9) spawned by the sandbox's buttons and the main mode's waves, and the sandbox itself (G4), through
// Play's "test" and "MainScene" scenes and scripted input.
public class CrisesTests : IDisposable
{
	/// <summary>
	/// Spawn takes each crisis's button number from this order (index plus one), and the first test
	/// expects the spawn labels and crisis icons in this same order.
	/// </summary>
	static readonly string[] Names = { "alien", "bomb_vest", "cyclone", "enemy_nuke", "kaiju", "littering", "oil_pollution", "rioter", "zombie_apocalypse" };
	static GameController game;
	/// <summary>
	/// Gets every line the engine loop prints while the test runs; Dispose checks it.
	/// </summary>
	readonly System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();

	void Start(string scene, string weapons = "tap,nuclear,sniper")
	{
		// A GUID-named directory per call, so no prefs are carried over from an earlier test or an
		// earlier Start in the same test.
		string dir = Path.Combine(Path.GetTempPath(), "crises-" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		// With the default weapons the file reads
		// {"skipTutor":1,"weaponSelected":"tap,nuclear,sniper","tutor_alien":1,...}, with one
		// tutor_ key set to 1 for each name in Names.
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"skipTutor\":1,\"weaponSelected\":\"" + weapons + "\"" + string.Concat(Names.Select(c => ",\"tutor_" + c + "\":1")) + "}");
		EngineLoop.FixedStep = 0.1f;
		EngineLoop.Reset();
		EngineLoop.Output = log.Add;
		Play.Game.Start(scene, 1, dir, false);
		game = GameController.instance;
	}

	// No crisis throws on its way (the scene is torn down outside the log: Littering.OnDestroy reads the game then).
	public void Dispose()
	{
		// The defaults are restored and the loop reset before the assert, so a failing test still
		// leaves the loop clean for the next one.
		EngineLoop.FixedStep = 1 / 30f;
		EngineLoop.Output = Console.WriteLine;
		EngineLoop.Reset();
		Assert.Empty(log.Where(l => l.Contains("Exception")));
	}

	static void Run(float seconds, string script = "") { Play.Game.Run(seconds, Play.ScriptInput.Parse(script)); }
	/// <summary>
	/// The action is stamped with the current unscaled time, written with the invariant culture so
	/// the decimal point is always '.', and the default 0.2 s gives it time to take effect.
	/// </summary>
	static void Act(string action, float seconds = 0.2f) { Run(seconds, Time.unscaledTime.ToString(CultureInfo.InvariantCulture) + " " + action); }
	/// <summary>
	/// For "cyclone" (index 2) this clicks "spawnButton(Clone) #3"; a name missing from Names would
	/// give "#0".
	/// </summary>
	static void Spawn(string crisis) { Act("click spawnButton(Clone) #" + (Array.IndexOf(Names, crisis) + 1)); }

	// The sandbox, happiness kept (not shown per second), with the crisis spawned by its button.
	RepulsiveObject Sandbox(string crisis)
	{
		Start("test");
		((TestGameController)game).happinessPerSecond = false;
		// The scene runs 0.3 s before the button is clicked; Single then requires that exactly one
		// crisis object exists.
		Run(0.3f);
		Spawn(crisis);
		return RepulsiveObject.list.Single();
	}

	// Stands the ball on the planet under that point, where its AI goes on from (a wander would take it back).
	static void Put(Component ball, Vector3 at)
	{
		// The position lies 68 from the centre along at's direction, and the rotation turns the
		// ball's up to point outward there.
		ball.transform.position = at.normalized * 68;
		ball.transform.rotation = Quaternion.FromToRotation(Vector3.up, at);
		(ball as CountryBall)?.doNextAction();
	}
	// n innocent balls (not skip) put around t, d away.
	static CountryBall[] Around(Transform t, float d, int n, Component skip = null)
	{
		var balls = CountryBall.getInnocentList().Where(b => b != skip).Take(n).ToArray();
		// Balls sit at equal angles about the axis through t (n = 3 gives 0°, 120° and 240°),
		// offset d across that axis; Put then projects them onto the surface. Fewer than n
		// innocent balls gives fewer placements.
		for (int i = 0; i < balls.Length; i++) Put(balls[i], t.position + Quaternion.AngleAxis(i * 360f / balls.Length, t.position) * Vector3.Cross(t.position, Vector3.right).normalized * d);
		return balls;
	}
	static DamageData Weapon(string name)
	{
		var w = Resources.Load<PlayerWeapon>("Prefabs/Weapons/" + name);
		// Each weapon type keeps its damage in a different field; any prefab that is neither tap
		// nor sniper must be a NuclearSystem, else the cast throws. The clone gives each hit its
		// own DamageData.
		return (w is TapSystem tap ? tap.hitDamage : w is SniperSysten sniper ? sniper.damage : ((NuclearSystem)w).missileSource.damage).clone();
	}
	/// <summary>
	/// Damage goes straight to the target in the current frame, with no pointer event and no time
	/// passing.
	/// </summary>
	static void Hit(IHittable target, string weapon, int times) { for (int i = 0; i < times; i++) target.damage(Weapon(weapon)); }
	static Transform Mark(Vector3 at) { var mark = new GameObject("mark").transform; Put(mark, at); return mark; }
	/// <summary>
	/// True when the text shows one of the lines TextManager lists for that crisis and key.
	/// </summary>
	static bool Says(string crisis, string key, Text text) { return TextManager.GetList(crisis, key).Contains(text.text); }

	[Fact]
	public void SandboxStartsWithWeaponsAndBallsAndSpawnsEachCrisisByItsButton()
	{
		Start("test", "satellite,tap,nuclear");
		Run(0.5f);
		Assert.Equal(15, CountryBall.list.Count);
		// The bottom panel keeps the weapons in the order the prefs file names them.
		Assert.Equal(new[] { "satellite", "tap", "nuclear" }, game.commonLibrary.bottomWeaponPanel.getButtonList().Select(b => b.target.data.name));
		Assert.Equal(Names, UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.name == "spawnLabel").Select(t => t.text));
		Act("tap 460 60");
		foreach (string crisis in Names)
		{
			Spawn(crisis);
			// Each spawn appends its crisis to the end of the list.
			Assert.Equal(crisis, RepulsiveObject.list.Last().data.name);
			Assert.True(Says(crisis, "playercommon", game.commonLibrary.upperTextBubble.text));
		}
		Run(2.5f);
		Assert.Equal(Names, game.commonLibrary.crisisIcons.transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal(new[] { "Alien", "BombVest", "Cyclone", "EnemyNuke", "Kaiju", "Littering", "OilPollution", "Rioter", "ZombieBehaviour" },
			GameController.getCrisisList().Select(c => c.GetType().Name).Distinct().OrderBy(n => n, StringComparer.Ordinal));
		// The satellite shows one particle for each crisis in the list.
		Assert.Equal(GameController.getCrisisList().Length, UnityEngine.Object.FindObjectOfType<Satellite>().particles.particleCount);
		Act("key Space");
		// Space toggles the time scale between 0 and 1.
		Assert.Equal(0, Time.timeScale);
		Assert.False(float.IsNaN(game.upperPanel.happinessBar.value)); // the happiness per second holds while paused
		Act("key Space");
		Assert.Equal(1, Time.timeScale);
	}

	[Theory]
	[InlineData("alien")]
	[InlineData("bomb_vest")]
	[InlineData("cyclone")]
	[InlineData("kaiju")]
	[InlineData("littering")]
	[InlineData("zombie_apocalypse")]
	public void MainModeWavesSpawnEachCrisisWithItsIconAndDrain(string crisis)
	{
		Start("MainScene");
		var main = (MainGameController)game;
		// The wave list is narrowed to the one crisis; a spawn power equal to its level buys
		// exactly one of it.
		main.crisises = new[] { Resources.Load<CrisisData>("crisis/" + crisis) };
		main.gameSetting.startSpawnPower = main.crisises[0].level; // one of it in the first wave
		Run(6);
		Assert.Equal(crisis, RepulsiveObject.list.Single().data.name);
		Assert.Equal(crisis, game.commonLibrary.crisisIcons.transform.Cast<Transform>().Single().name);
		Assert.NotEmpty(GameController.getCrisisList());
		// Two more seconds with the crisis alive must drain happiness below full.
		Run(2);
		Assert.True(game.happiness < 1);
	}

	[Fact]
	public void AlienBeamsBallsAndFallsToShots()
	{
		var alien = Sandbox("alien").GetComponent<Alien>();
		Around(alien.transform, 12, 15);
		Run(3);
		Assert.True(alien.suckLight.activeSelf);
		Assert.Contains(CountryBall.list, b => b.hp < 0.6f);
		Assert.True(game.happiness < 0.95f);
		// Two sniper hits bring down the alien, for a score of 100.
		Hit(alien, "sniper", 2);
		Assert.Equal(100, game.score);
		Run(2.2f);
		// The destroyed alien converts to false, and it leaves no crisis behind.
		Assert.False(alien);
		Assert.Empty(GameController.getCrisisList());
	}

	[Fact]
	public void AlienSparesBallsThatCannotIntoSpace()
	{
		var alien = Sandbox("alien").GetComponent<Alien>();
		// Every ball gets the country the alien passes over; the beam must still switch on, yet no
		// ball may lose health.
		foreach (var ball in CountryBall.list) ball.setCountry(alien.cannotIntoSpace);
		Around(alien.transform, 12, 15);
		bool beamed = false;
		// The beam state is sampled every 0.1 s for 4 s, since it may be on only briefly.
		for (int i = 0; i < 40; i++) { Run(0.1f); beamed |= alien.suckLight.activeSelf; }
		Assert.True(beamed);
		Assert.All(CountryBall.list, b => Assert.Equal(1, b.hp));
	}

	[Fact]
	public void AlienHuntsAmongTheFewBallsLeft()
	{
		Start("test");
		Run(0.3f);
		// Only two balls are kept; the extra 0.1 s lets the destroys take effect before the alien
		// spawns.
		foreach (var ball in CountryBall.list.Skip(2).ToList()) UnityEngine.Object.Destroy(ball.gameObject);
		Run(0.1f);
		Spawn("alien");
		var alien = UnityEngine.Object.FindObjectOfType<Alien>();
		// Stopping their coroutines keeps both balls where they were put.
		foreach (var ball in Around(alien.transform, 12, 2)) ball.StopAllCoroutines();
		bool beamed = false;
		for (int i = 0; i < 30; i++) { Run(0.1f); beamed |= alien.suckLight.activeSelf; }
		Assert.True(beamed);
	}

	[Fact]
	public void BombVestExplodesOnItsTimerAndKillsItsNeighbours()
	{
		var ball = Sandbox("bomb_vest").GetComponent<CountryBall>();
		Assert.NotNull(ball.GetComponentInChildren<BombVest>());
		Assert.False(ball.isInnocent());
		// At 13.3 s the bomber shows its enemy line; at 14.5 s it still stands.
		Run(13.3f);
		Assert.True(Says("bomb_vest", "enemy", UnityEngine.Object.FindObjectOfType<CountryOnEarthTextBubble>().leftText));
		Run(1.2f);
		Assert.True(ball);
		Around(ball.transform, 6, 3, ball);
		float happiness = game.happiness;
		Run(0.5f);
		Assert.False(ball);
		Assert.True(CountryBall.list.Count <= 11);
		// Happiness must fall by more than 0.08 plus 0.05 for each of the three neighbours.
		Assert.True(game.happiness < happiness - 0.08f - 3 * 0.05f);
		Assert.True(Says("bomb_vest", "player_failcommon", game.commonLibrary.upperTextBubble.text));
	}

	[Fact]
	public void BombVestIsTakenOffByTaps()
	{
		var ball = Sandbox("bomb_vest").GetComponent<CountryBall>();
		Act("tap 460 60");
		for (int i = 0; i < 4; i++)
		{
			// The ball is put on the side facing the camera before each tap, and the tap lands 4
			// units above it along its up.
			Put(ball, Camera.main.transform.position);
			Vector3 at = Camera.main.WorldToScreenPoint(ball.transform.position + ball.transform.up * 4);
			Act($"tap {(int)at.x} {(int)at.y}");
		}
		Assert.Null(ball.GetComponentInChildren<BombVest>());
		Assert.True(ball.isInnocent());
		Assert.Equal(120, game.score);
		// Four taps take off the vest (score 120 and a tap record of 4); the ball then survives 16
		// s more.
		Assert.Equal(4, TempData.current.tapRecord);
		Run(16);
		Assert.True(ball);
	}

	[Fact]
	public void EnemyNukeIsThrownOnItsTimerAndLandsOnBalls()
	{
		var ball = Sandbox("enemy_nuke").GetComponent<CountryBall>();
		var held = ball.GetComponentInChildren<EnemyNuke>();
		Run(19);
		Assert.True(held);
		Vector3 landing = Vector3.zero;
		// Up to 15 s in 0.1 s steps while the nuke is still held, keeping the point 90° on from it
		// about the ball's right axis as the landing spot for the balls.
		for (int i = 0; i < 150 && held; i++) { landing = Quaternion.AngleAxis(90, ball.transform.right) * held.transform.position; Run(0.1f); }
		var flying = UnityEngine.Object.FindObjectOfType<EnemyNuke>();
		// Once thrown, the nuke flies unparented and its ball is innocent again.
		Assert.Null(flying.transform.parent);
		Assert.True(ball.isInnocent());
		Around(Mark(landing), 5, 3, ball);
		float happiness = game.happiness;
		Run(2.2f);
		Assert.False(flying);
		Assert.True(CountryBall.list.Count <= 12);
		Assert.True(game.happiness < happiness); // -0.05, less the recovery without crises

		// Sandbox starts a new scene, so game now refers to the new controller.
		ball = Sandbox("enemy_nuke").GetComponent<CountryBall>();
		Hit(ball, "sniper", 2);
		Run(0.2f);
		Assert.Null(ball.GetComponentInChildren<EnemyNuke>());
		Assert.Equal(200, game.score);
	}

	[Fact]
	public void CycloneBlowsBallsAwayAndCalmsDownUnderShots()
	{
		var cyclone = Sandbox("cyclone").GetComponent<Cyclone>();
		// The material is taken before any hit, so the check at the end sees whether the cyclone's
		// own copy was destroyed.
		var material = cyclone.centerArea.sharedMaterial;
		Run(0.1f);
		var ball = CountryBall.list[0];
		Put(ball, cyclone.transform.position + cyclone.transform.forward * 10);
		Run(0.6f);
		// A ball put 10 ahead of the cyclone must be blown more than 20 away within 0.6 s.
		Assert.True(Vector3.Distance(ball.transform.position, cyclone.transform.position) > 20);
		Assert.True(ball.hp < 1 && game.happiness < 1);
		Hit(cyclone, "sniper", 4);
		Assert.Equal(150, game.score);
		Run(4.2f);
		Assert.False(cyclone);
		Assert.False(material); // its own copy goes with it
	}

	[Fact]
	public void AShotCycloneFlashesAndThenLooksAsBefore()
	{
		var cyclone = Sandbox("cyclone").GetComponent<Cyclone>();
		// Each hit is followed by a full second, so the flash from the first ends before the
		// second.
		for (int i = 0; i < 2; i++) { Hit(cyclone, "sniper", 1); Run(1); }
		Assert.Single(cyclone.centerArea.sharedMaterials);
	}

	[Fact]
	public void KaijuPushesBlowsThroughItsClipAndFallsToNukes()
	{
		var kaiju = Sandbox("kaiju").GetComponent<Kaiju>();
		Run(0.1f);
		var ball = CountryBall.list[0];
		Put(ball, kaiju.transform.position + kaiju.transform.forward * 6);
		Run(0.3f);
		Assert.True(Vector3.Distance(ball.transform.position, kaiju.transform.position) > 7 && ball.hp < 1);
		// Waits up to 50 s, in 0.5 s steps, for the blow animation to start.
		for (int i = 0; i < 100 && !kaiju.animation.IsPlaying("kaiju_blow"); i++) Run(0.5f);
		Assert.True(kaiju.animation.IsPlaying("kaiju_blow"), "the kaiju never blew in 50 s");
		Assert.False(kaiju.blowParticle.isEmitting);
		// The victims are placed 20 ahead, along the blow's line.
		var victims = Around(Mark(kaiju.transform.position + kaiju.transform.forward * 20), 3, 3);
		Run(1.2f);
		Assert.True(kaiju.blowParticle.isEmitting);
		Assert.All(victims, b => Assert.True(b.hp < 0.8f && Vector3.Distance(b.transform.position, kaiju.transform.position) > 30));
		Run(2);
		Assert.False(kaiju.blowParticle.isEmitting);
		// Fourteen nuclear hits bring the kaiju down, for a score of 500.
		Hit(kaiju, "nuclear", 14);
		Assert.Equal(500, game.score);
		Run(4.5f);
		Assert.False(kaiju);
	}

	[Fact]
	public void LitteringStaysUntilAllItsRubbishIsRemoved()
	{
		var littering = Sandbox("littering").GetComponent<Littering>();
		Run(1);
		Assert.Equal(8, littering.rubbishList.Count);
		// The 1 is the precision in decimal places: each rubbish lies 70 from the centre.
		Assert.All(littering.rubbishList, r => Assert.Equal(70, r.transform.position.magnitude, 1));
		Assert.True(game.happiness < 1);
		// Every rubbish but the first is tapped away; the littering, and its score, must wait for
		// the last.
		foreach (var rubbish in littering.rubbishList.Skip(1)) Hit(rubbish, "tap", 1);
		Run(0.5f);
		Assert.True(littering);
		Assert.Equal(0, game.score);
		Hit(littering.rubbishList[0], "tap", 1);
		Run(0.2f);
		Assert.False(littering);
		Assert.Equal(80, game.score);
	}

	[Fact]
	public void LitteringScattersItsRubbishWithinItsRadius()
	{
		Start("test");
		Run(0.3f);
		for (int i = 0; i < 5; i++) Spawn("littering");
		Assert.All(UnityEngine.Object.FindObjectsOfType<Littering>(), l => Assert.All(l.rubbishList, r =>
			Assert.InRange(Vector3.Angle(r.transform.position, l.transform.position) / 360 * 2 * Mathf.PI * game.planet.radius, 0, l.maxRadius)));
	}

	[Theory]
	[InlineData("rioter", typeof(Rioter), 60)]
	public void DepressedBallCrisisIsSolvedByTapsForItsReward(string crisis, Type behaviour, int score)
	{
		var ro = Sandbox(crisis);
		var ball = ro.GetComponent<CountryBall>();
		Assert.NotNull(ball.GetComponentInChildren(behaviour));
		Run(1);
		Assert.True(game.happiness < 1);
		float happiness = game.happiness;
		Hit(ball, "tap", 3);
		// Three taps leave the depressed ball at 0.25 health, checked to three decimal places.
		Assert.Equal(0.25f, ro.hp, 3);
		Hit(ball, "tap", 2); // the second in the same frame counts no more
		Run(0.2f);
		Assert.Null(ball.GetComponentInChildren(behaviour));
		Assert.True(ball.isInnocent() && ball.hp == 1);
		Assert.Equal(score, game.score);
		// Solving the crisis adds 0.05 happiness, capped at 1.
		Assert.Equal(Math.Min(1, happiness + 0.05f), game.happiness, 2);
	}

	[Fact]
	public void OilLeaksFromItsBallAndThePuddleOutlivesIt()
	{
		var ball = Sandbox("oil_pollution").GetComponent<CountryBall>();
		Run(0.2f);
		var drop = ball.transform.Find("oilDrop(Clone)");
		var puddle = ball.transform.Find("oilPuddle(Clone)").GetComponent<ParticleSystem>();
		Hit(ball, "tap", 4);
		Run(0.2f);
		// The drop dies with the crisis, while the puddle is detached and only stops emitting.
		Assert.False(drop);
		Assert.Null(puddle.transform.parent);
		Assert.False(puddle.isEmitting);
	}

	[Fact]
	public void ZombiesBiteAndSpreadUntilAllAreShot()
	{
		var apocalypse = Sandbox("zombie_apocalypse").GetComponent<ZombieApocalypse>();
		var zero = apocalypse.patientList.Single();
		Around(zero.transform, 14, 3, zero);
		Run(6);
		Assert.True(apocalypse.patientList.Count > 1);
		Assert.Equal(apocalypse.patientList.Count, GameController.getCrisisList().Length);
		// Every bitten ball counts as a crisis and is no longer innocent.
		Assert.Equal(15 - apocalypse.patientList.Count, CountryBall.getInnocentList().Count);
		int killed = 0;
		for (int i = 0; i < 10 && apocalypse; i++)
		{
			// The list is copied because killing zombies changes it; each zombie takes one sniper
			// shot and 200 points.
			foreach (var zombie in apocalypse.patientList.ToList()) { Hit(zombie.GetComponent<CountryBall>(), "sniper", 1); killed++; }
			Run(0.5f);
		}
		Assert.False(apocalypse);
		Assert.Equal(200 * killed, game.score);
	}

	[Fact]
	public void BallCrisesGoOnlyOnInnocentBalls()
	{
		Sandbox("rioter");
		// Sixteen rioters are spawned onto 15 balls; the last click must neither add a crisis nor
		// put a second one on a ball.
		for (int i = 1; i < 16; i++) Spawn("rioter");
		Assert.Equal(15, RepulsiveObject.list.Count);
		Assert.Empty(CountryBall.getInnocentList());
		Assert.All(CountryBall.list, b => Assert.Single(b.GetComponents<RepulsiveObject>()));
	}
}
