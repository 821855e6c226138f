/*
 * Drives the emu war and its opening end to end. Start writes a throwaway prefs file, boots a
 * scene with a seed and a fixed step, and keeps the controller in the static game. Run and
 * RunUntil then advance simulated time with scripted taps and keys. Between runs the tests read
 * the static lists of farms, emus, nests and the Emulk, or damage them directly, and assert on
 * score, happiness, UI text and the active scene. Dispose puts the fixed step back to 1/30 s so a
 * slower step does not leak into the next test.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The emu war (G3) and its opening (O2), through Play's "emu" and "emu_opening" scenes and scripted input.
public class EmuTests : IDisposable
{
	/// <summary>
	/// Set by each Start; the as cast leaves it null when the running controller is not an
	/// EmuGameController.
	/// </summary>
	static EmuGameController game;

	static void Start(string scene, int seed = 2, float step = 0.1f, bool skipTutor = true, bool dev = false)
	{
		string dir = Path.Combine(Path.GetTempPath(), "emu-" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		// An empty object leaves the tutorial on, which TutorialSpeaksBeforeTheFirstNest relies
		// on.
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), skipTutor ? "{\"skipTutor\":1}" : "{}");
		EngineLoop.FixedStep = step;
		Play.Game.Start(scene, seed, dir, dev);
		game = GameController.instance as EmuGameController;
	}

	public void Dispose() { EngineLoop.FixedStep = 1 / 30f; }

	static void Run(float seconds, string script = "") { Play.Game.Run(seconds, Play.ScriptInput.Parse(script)); }
	/// <summary>
	/// Advances one whole second at a time and checks done before each step, so it can overshoot by
	/// under a second and gives up after max seconds; callers assert afterwards.
	/// </summary>
	static void RunUntil(Func<bool> done, float max) { for (float t = 0; t < max && !done(); t += 1) Run(1); }

	[Fact]
	public void EmusEatTheNearestFarmTroopersScoreAndTheEmulkComesFightsAndDies()
	{
		Start("emu");
		Assert.Equal(new[] { "farm1", "farm3", "farm4" }, FarmArea.list.Select(f => f.name));
		Run(2, "0.5 tap 820 60; 1 tap 640 360"); // the troopers, dropped on the front farm
		var trooper = Ally.GetSpecific<TrooperCountryBall>().Single();
		int feathers = 0;
		// Keeps the largest feather particle count of any frame, since a burst could fade before
		// the next check.
		EngineLoop.FrameHooks += () => feathers = Math.Max(feathers, game.feather.particleCount);
		Run(40);
		var emu = EmuEntity.list.First(e => e.action == EmuEntity.Action.Eat);
		// Vector3.Angle between two positions is the angle about the planet centre, so this picks
		// the living farm closest along the surface.
		var nearest = FarmArea.list.Where(f => f.hp > 0).OrderBy(f => Vector3.Angle(f.transform.position, emu.transform.position)).First();
		// The bound turns an arc of 12 * 1.2 = 14.4 units on radius 68 into degrees: 14.4 / 427.3
		// * 360, about 12.1°.
		Assert.True(Vector3.Angle(nearest.transform.position, emu.transform.position) < 12 * 1.2f / (68 * 2 * Mathf.PI) * 360);
		Assert.Contains(FarmArea.list, f => f.hp < 0.9f);
		Assert.True(TempData.current.emuKillRecord > 0 && feathers > 0);
		Assert.Equal(10 * TempData.current.emuKillRecord, game.score);
		Assert.Equal(EmuEntity.list.Count.ToString(), game.uiLibrary.emuNumber.text);
		Assert.True(game.happiness < 1);
		// Compared to three decimals.
		Assert.Equal(FarmArea.list.Average(f => f.hp), game.happiness, 3);

		// 300 lies above the score that the Emulk theory below shows 250 does not reach.
		game.score = 300;
		RunUntil(() => Emulk.list.Count > 0, 90);
		var emulk = Emulk.list.Single();
		Assert.True(game.uiLibrary.emulkIcon.gameObject.activeSelf);
		// A drop of more than 1 hp shows the Emulk has reached the trooper and hit it.
		RunUntil(() => trooper.hp < trooper.hpMax - 1, 60);
		Assert.Equal(Emulk.Action.Attack, emulk.action);
		int score = game.score, kills = TempData.current.emuKillRecord;
		emulk.damage(new DamageData { damage = 10 });
		Assert.True(emulk.animation.IsPlaying("dying"));
		Run(1.6f);
		// Unity's bool operator is false for a destroyed object, so the Emulk must be gone within
		// 1.6 s of dying.
		Assert.False(emulk);
		Assert.True(game.score >= score + 100);
		Assert.True(TempData.current.emuKillRecord > kills);
	}

	[Fact]
	public void TwoHitsInOneFrameKillAnEmuOrANestOnceAndTheEmulkDiesAtZero()
	{
		Start("emu");
		Run(1);
		Vector3 at = FarmArea.list[0].transform.position;
		// FromToRotation(up, at) turns the model's up along the radius through the farm, standing
		// it on the surface.
		var emu = UnityEngine.Object.Instantiate(game.emuNestSource.emuSource, at, Quaternion.FromToRotation(Vector3.up, at));
		var nest = UnityEngine.Object.Instantiate(game.emuNestSource);
		var emulk = UnityEngine.Object.Instantiate(game.emuNestSource.emulkSource, at, Quaternion.FromToRotation(Vector3.up, at));
		Run(0.1f);
		int score = game.score, kills = TempData.current.emuKillRecord;
		// Emu and nest each take two hits in one frame with no Run between; the asserts below
		// require each death to score and count once.
		foreach (IHittable target in new IHittable[] { emu, emu, nest, nest })
			target.damage(new DamageData { damage = 5 });
		// hpMax hits of 1 bring hp exactly to zero, the boundary at which the Emulk must already
		// be in Die.
		for (int i = 0; i < emulk.hpMax; i++) emulk.damage(new DamageData { damage = 1 });
		Assert.Equal(Emulk.Action.Die, emulk.action);
		Run(0.2f);
		Assert.False(emu || nest);
		Assert.Equal(score + emu.score + nest.score, game.score);
		Assert.Equal(kills + 2, TempData.current.emuKillRecord);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheDebugKeysHatchTheEmulkAndSpeakOnlyInADevelopmentBuild(bool dev)
	{
		Start("emu", dev: dev);
		RunUntil(() => game.uiLibrary.nestNumber.text == "1", 30);
		// Script times are unscaled seconds, so both keys fire now; invariant culture keeps a dot
		// as the decimal point.
		string now = Time.unscaledTime.ToString(CultureInfo.InvariantCulture);
		Run(0.3f, now + " key T; " + now + " key R");
		Assert.Equal(dev, Emulk.list.Count == 1);
		Assert.Equal(dev, UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text.StartsWith("test ")));
	}

	[Fact]
	public void TutorialSpeaksBeforeTheFirstNest()
	{
		Start("emu", skipTutor: false);
		var bubble = game.commonLibrary.upperTextBubble.text;
		var lines = TextManager.general.GetList("tutor_emu");
		Run(1);
		Assert.Equal(lines[0], bubble.text);
		Run(8);
		Assert.Equal(lines[1], bubble.text);
		Run(10);
		Assert.Equal(lines[2], bubble.text);
		Assert.Equal("0", game.uiLibrary.nestNumber.text);
		Run(2);
		Assert.Equal("1", game.uiLibrary.nestNumber.text);
	}

	[Theory]
	[InlineData(MainData.GameOverType.Emu, "All Farms Destroyed")]
	[InlineData(MainData.GameOverType.PlayerDamageTooMuch, "Too Much Friendly Fire")]
	public void GameOverComesWhenTheFarmsAreEatenOrAfterThreeInnocentKills(MainData.GameOverType reason, string message)
	{
		Start("emu");
		Run(1);
		if (reason == MainData.GameOverType.Emu)
		{
			// With two farms emptied and the third at 0.003, the mean is 0.001, so one bite by the
			// placed emu empties every farm.
			FarmArea farm = FarmArea.list[2];
			FarmArea.list[0].hp = FarmArea.list[1].hp = 0;
			farm.hp = 0.003f;
			var emu = UnityEngine.Object.Instantiate(game.emuNestSource.emuSource, farm.transform.position, Quaternion.FromToRotation(Vector3.up, farm.transform.position));
			Run(0.3f);
			Assert.Equal(EmuEntity.Action.Eat, emu.action);
			Assert.InRange(game.happiness, 0, 0.001f);
			Assert.Equal("", game.commonLibrary.gameOver.message.text);
			Run(2);
		}
		else
		{
			var balls = CountryBall.getInnocentList().Take(5).ToList();
			// A sender of game marks these deaths as not the player's, so they must not count
			// toward innocentKill.
			foreach (var ball in balls.Take(2)) ball.damage(new DamageData { damage = 10, sender = game }); // not the player's
			foreach (var ball in balls.Skip(2))
			{
				Assert.Equal("", game.commonLibrary.gameOver.message.text);
				ball.damage(new DamageData { damage = 10 });
				Run(0.5f);
				// After balls[3], the player's second kill, happiness must be 1 - 2/4 = 0.5.
				if (ball == balls[3]) Assert.Equal(1 - 2 / 4f, game.happiness, 3);
			}
			Assert.Contains(game.commonLibrary.upperTextBubble.text.text, TextManager.general.GetList("emu_kill"));
			Assert.Equal(3, game.innocentKill);
			Run(1);
		}
		Assert.Equal(reason, MainData.gameoverType);
		Assert.Equal(message, game.commonLibrary.gameOver.message.text);
		Run(4);
		Assert.Equal("gameover", SceneManager.GetActiveScene().name);
	}

	[Theory]
	[InlineData(250, 0)]
	public void TheEmulkIsReadiedEveryPeriodOnlyPastItsScore(int score, int ready)
	{
		Start("emu", step: 0.5f);
		game.StopAllCoroutines(); // no nests to spend it
		game.score = score;
		// At a 0.5 s step, the readying check falls between 29 and 30.5 s.
		Run(29);
		Assert.Equal(0, game.emulkReady);
		Run(1.5f);
		Assert.Equal(ready, game.emulkReady);
	}

	[Fact]
	public void OpeningUnlocksTheEmusSpeaksItsLinesPlaysItsThreeShotsAndGoesOnToTheEmuWar()
	{
		Start("emu_opening");
		var opening = UnityEngine.Object.FindObjectOfType<EmuOpeningController>();
		var lines = TextManager.general.GetList("emu_opening");
		Run(3);
		Assert.Contains("emu", MainData.contentUnlockedList);
		Assert.Equal(lines[0], opening.subtitle.text);
		Assert.True(opening.shot1.gameObject.activeSelf && !opening.shot2.gameObject.activeSelf && !opening.shot3.gameObject.activeSelf);
		Run(1, "0 tap 640 360");
		Assert.Equal(lines[1], opening.subtitle.text);
		Run(27);
		Assert.Equal("", opening.subtitle.text);
		Assert.True(opening.shot2.gameObject.activeSelf && !opening.shot1.gameObject.activeSelf);
		Assert.True(Vector3.Distance(opening.shot1Pos2, opening.shot1.transform.position) < 0.01f);
		Assert.True(opening.flashback.gameObject.activeSelf && opening.flashbackPic.Contains(opening.flashback.sprite));
		Run(32);
		Assert.True(opening.shot3.gameObject.activeSelf && !opening.shot2.gameObject.activeSelf);
		Assert.True(Vector3.Distance(opening.shot3Pos2, opening.shot3.transform.position) < 0.01f);
		Assert.True(opening.logo.activeSelf && opening.unlockText.activeSelf);
		RunUntil(() => SceneManager.GetActiveScene().name == "emu", 10);
		// The opening controller is destroyed with its scene, and an EmuGameController takes over.
		Assert.False(opening);
		Assert.IsType<EmuGameController>(GameController.instance);
	}
}
