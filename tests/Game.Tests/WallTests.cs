/*
 * Exercises the wall mode and its opening through Play with a 0.1 second fixed step. Start boots a
 * scene on a fresh data directory, runs one step and returns GameController.instance cast to the
 * expected controller. Tests spawn enemies with debug keys, step with Run or Until, and read
 * private state such as wallHp by reflection. The static game field carries the controller to the
 * helpers, and Dispose sets the fixed step back to 1/30.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The wall mode and its opening (G2, O3), through Play's "wall" and "wall_opening" scenes and scripted input.
public class WallTests : IDisposable
{
	/// <summary>
	/// Set by each mode test from Start and read by WallHp, so WallHp works only after that
	/// assignment.
	/// </summary>
	static WallGameController game;

	// A development build by default, for the mode's debug keys.
	static T Start<T>(string scene, bool dev = true) where T : GameController
	{
		// Fixed updates run every 0.1 seconds here; Dispose restores 1/30 after each test,
		// including after the UFO test's 0.25.
		EngineLoop.FixedStep = 0.1f;
		Play.Game.Start(scene, 1, Path.Combine(Path.GetTempPath(), "wall-" + Guid.NewGuid()), dev);
		// One step lets the scene start so GameController.instance is set; the cast throws if the
		// scene made a different controller.
		Run(0.1f);
		return (T)GameController.instance;
	}

	public void Dispose() { EngineLoop.FixedStep = 1 / 30f; }

	/// <summary>
	/// Script times here are absolute unscaled times, so callers add Time.unscaledTime themselves.
	/// </summary>
	static void Run(float seconds, string script = "") { Play.Game.Run(seconds, Play.ScriptInput.Parse(script)); }
	static object Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }
	static float WallHp() { return (float)Field(game, "wallHp"); }
	// Spawns with the mode's debug keys (A: immigrant, D: paying immigrant, S: UFO, F: cannon), during the tutorial's quiet.
	static void Spawn(string keys) { Run(0.5f, string.Concat(keys.Select((k, i) => (Time.unscaledTime + 0.1f * i).ToString(CultureInfo.InvariantCulture) + " key " + k + ";"))); }
	/// <summary>
	/// Steps 0.1 seconds at a time and checks done before each step. After max seconds it gives up
	/// without failing, leaving the verdict to the test's assertions.
	/// </summary>
	static void Until(Func<bool> done, float max) { for (float t = 0; t < max && !done(); t += 0.1f) Run(0.1f); }
	/// <summary>
	/// Single throws unless exactly one live immigrant has that money flag.
	/// </summary>
	static CountryBall Immigrant(bool money) { return ImmigrantBehaviour.list.Single(i => i.money == money).GetComponentInParent<CountryBall>(); }

	[Theory]
	[InlineData("homeButton", "wall")]
	[InlineData("retryButton", "MainScene")]
	public void OpeningPlaysItsSequenceAndHandsOverToTheWallOrTheMainMode(string button, string scene)
	{
		MainData.bonusScores.Clear(); // kept by the game for the whole process
		var controller = Start<GameController>("wall_opening");
		var opening = UnityEngine.Object.FindObjectOfType<WallOpeningController>();
		Run(0.5f);
		// The opening's timeline: at 0.5 seconds the avatar looks and picks, and by 2.5 the US
		// talk shows. By 29.5 all 17 earth backgrounds are at full scale with the car under the
		// wall, by 34 the crossing plays, and by 50 the car has stopped and the end page is up.
		Assert.True(opening.avatar.GetComponent<Animation>().IsPlaying("look_and_pick"));
		Run(2);
		Assert.True(opening.talkUS.enabled);
		Assert.Equal("We build a wall.\nA big, beautiful wall.", opening.talkMexico.GetComponentInChildren<Text>().text);
		Run(27);
		Assert.All(UnityEngine.Object.FindObjectsOfType<EarthBackground>(), b => Assert.Equal(Vector3.one, b.transform.localScale));
		Assert.Equal(17, UnityEngine.Object.FindObjectsOfType<EarthBackground>().Length);
		Assert.True(opening.car.forward == Vector3.forward && opening.car.position.z > 0, "the car drives under the wall");
		Run(4.5f);
		Assert.True(opening.mexico.GetComponent<Animation>().IsPlaying("cross_wall"));
		Run(16);
		Assert.Equal(new Vector3(0, -6, 16.5f), opening.car.position);
		Assert.True(opening.endPage.activeSelf && controller.retryPage.mainPage.activeInHierarchy);
		Assert.Contains(BonusScoreType.wallOpening, MainData.bonusScores);
		// The click is timed at the current unscaled time, because Run does not shift it.
		Run(1.5f, Time.unscaledTime.ToString(CultureInfo.InvariantCulture) + " click " + button);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
		Assert.IsType(scene == "wall" ? typeof(WallGameController) : typeof(MainGameController), GameController.instance);
		// wallOpened is set only when going on to the wall, and the input hitbox ends disabled
		// either way.
		Assert.True(MainData.wallOpened == (scene == "wall") && !InputHandler.HITBOX.enabled);
	}

	[Fact]
	public void ImmigrantsComeThePayerRepairsTheGunShootsTheOtherEnemiesHitTheWall()
	{
		game = Start<WallGameController>("wall");
		// A paying immigrant, an immigrant, a UFO and a cannon spawn; the payer carries a particle
		// system.
		Spawn("DASF");
		CountryBall payer = Immigrant(true), other = Immigrant(false);
		Assert.NotNull(payer.GetComponentInChildren<ParticleSystem>());
		// The plain immigrant is gone within 25 seconds, for 10 points, while the payer is still
		// alive within 40 degrees of the top.
		Until(() => !other, 25);
		Assert.True(payer && Vector3.Angle(Vector3.up, payer.transform.position) < 40);
		Assert.Equal(10, game.score);
		// When the payer is gone it counts one investment and the score goes from 10 to 30.
		Until(() => !payer, 5);
		Assert.Equal(1, TempData.current.investmentRecord);
		Assert.Equal(30, game.score);
		float hp = WallHp();
		// Twelve more seconds of cannon and UFO fire follow. The bar shows hp over max and the
		// shader's _Destruction shows its complement, so a wall at 0.75 of max shows 0.25.
		Run(12);
		Assert.True(UnityEngine.Object.FindObjectOfType<MexicanCannon>().GetComponent<Animation>().IsPlaying("cannon_fire"));
		Assert.True(WallHp() <= hp - 5, "the cannon's tacos and the UFO's ray wear the wall down");
		Assert.Equal(WallHp() / game.wallHpMax, game.uiLibrary.wallBar.value, 3);
		Assert.Equal(1 - game.uiLibrary.wallBar.value, game.wallRenderer.material.GetFloat("_Destruction"), 3);
	}

	[Fact]
	public void TheDebugKeysSpawnNothingInAReleaseBuild()
	{
		// In a release build the debug keys spawn no immigrant, UFO or cannon.
		game = Start<WallGameController>("wall", dev: false);
		Spawn("DASF");
		Assert.Empty(ImmigrantBehaviour.list);
		Assert.Empty(SombreroUFO.list);
		Assert.Null(UnityEngine.Object.FindObjectOfType<MexicanCannon>());
	}

	[Fact]
	public void PayersRepairTheWallByItsAddUpToTheMax()
	{
		game = Start<WallGameController>("wall");
		// With 10 missing and 6 per payer, two payers would add 12, but the wall stops at its max.
		// Each payer counts one investment and two coins.
		game.changeHealth(-10);
		game.wallHpAdd = 6;
		Spawn("DD");
		Until(() => ImmigrantBehaviour.list.Count == 0, 20);
		Assert.Equal(game.wallHpMax, WallHp());
		Assert.Equal(2, TempData.current.investmentRecord);
		Assert.Equal(4, TempData.current.coinRecord);
	}

	[Theory]
	[InlineData(true, MainData.GameOverType.WallDestroy, "Wall Destroyed")]
	[InlineData(false, MainData.GameOverType.YouKillUS, "You Killed US")]
	public void TheGameEndsWhenTheWallFallsOrTheUSBallIsKilled(bool wall, MainData.GameOverType reason, string message)
	{
		game = Start<WallGameController>("wall");
		// Either loss sets the gameover type and message within 2 seconds, and the gameover scene
		// loads 3 seconds later.
		if (wall) game.changeHealth(-game.wallHpMax);
		else game.us.damage(new DamageData { damage = game.us.hpMax });
		Run(2);
		Assert.Equal(reason, MainData.gameoverType);
		Assert.Equal(message, game.commonLibrary.gameOver.message.text);
		Run(3);
		Assert.Equal("gameover", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ImmigrantsTakeMoreDamageAndCostNoHappiness()
	{
		game = Start<WallGameController>("wall");
		Spawn("A");
		game.happiness = 1;
		// Taking 0.4 damage leaves hp 0.4. The depress of 0.5 leaves happiness at 1 and is
		// recorded with a happiness of 0.
		Immigrant(false).damage(new DamageData { damage = 0.4f, depress = 0.5f });
		Assert.Equal(0.4f, Immigrant(false).hp, 2);
		Assert.Equal(1, game.happiness);
		Assert.Equal(0, TempData.current.playerDepressRecord.Single().happiness);
	}

	[Fact]
	public void ElectricHitsStunEnemiesAndAUFOShotDownDoesNotFinishItsAttack()
	{
		game = Start<WallGameController>("wall");
		Spawn("SF");
		var cannon = UnityEngine.Object.FindObjectOfType<MexicanCannon>();
		// An electric hit stuns the cannon: three seconds later it has moved less than one degree
		// around the centre.
		cannon.damage(new DamageData { damage = 1, type = DamageData.DamageType.Electric });
		Vector3 at = cannon.transform.position;
		Run(3);
		Assert.True(Vector3.Angle(at, cannon.transform.position) < 1);
		SombreroUFO ufo = SombreroUFO.list.Single();
		// Once the UFO targets an ally it is shot down. It dies, the wall keeps full hp and one
		// crisis counts as fixed.
		Until(() => Field(ufo, "attackingTarget") as Ally, 20);
		ufo.damage(new DamageData { damage = ufo.hpMax });
		Run(3);
		Assert.False(ufo);
		Assert.Equal(game.wallHpMax, WallHp());
		Assert.Equal(1, TempData.current.crisisFixedRecord);
	}

	[Fact]
	public void AUFOWhoseTargetIsGoneInTheLastFrameOfItsChargeDoesNotShoot()
	{
		game = Start<WallGameController>("wall");
		Spawn("S");
		SombreroUFO ufo = SombreroUFO.list.Single();
		Until(() => Field(ufo, "attackingTarget") as Ally, 20);
		EngineLoop.FixedStep = 0.25f; // the charge's second in four frames
		int frames = 0;
		EngineLoop.FrameHooks += () => { if (++frames == 3) UnityEngine.Object.Destroy(game.us.gameObject); }; // after the charge's check
		// With the US ball destroyed on the third frame, the charge ends without enabling the
		// death ray or harming the wall.
		Run(2);
		Assert.False(ufo.deathRay.enabled);
		Assert.Equal(game.wallHpMax, WallHp());
	}

	[Fact]
	public void ACannonWhoseTargetLeftItsRangeBeforeTheShotFiresNoTaco()
	{
		game = Start<WallGameController>("wall");
		Spawn("F");
		var cannon = UnityEngine.Object.FindObjectOfType<MexicanCannon>();
		// Waits for the fire clip to start before moving the target.
		Until(() => cannon.GetComponent<Animation>().IsPlaying("cannon_fire"), 40);
		game.us.transform.position = -game.us.transform.position; // out of the cannon's range before its shot
		Run(3);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<MexicanCannonTaco>());
	}

	[Fact]
	public void ATacoHitsOnlyWithinItsRange()
	{
		game = Start<WallGameController>("wall");
		Vector3 us = game.us.transform.position;
		foreach (Vector3 at in new[] { Quaternion.Euler(0, 0, 10) * us, us }) // 12 from the US ball, beyond the range, then on it
		{
			// Each taco starts 40 degrees around from the US ball. Only the one aimed at the ball
			// lowers the wall, by one taco's damage.
			UnityEngine.Object.Instantiate(game.cannonSource.tacoSource, Quaternion.Euler(0, 0, 40) * us, Quaternion.identity).shootTo(at, null);
			Run(2);
		}
		Assert.Equal(game.wallHpMax - game.cannonSource.tacoSource.damage.damage, WallHp());
	}
}
