/*
 * Checks the game-over and ending scenes. The Play helper seeds fixed records, captures printed
 * lines and every text shown on each frame, and taps the screen every quarter second to hurry
 * things along. Tests then check which ending played, the result labels, the totals folded into
 * MainData and prefs, and where Retry, Home and Share lead. Dispose restores console output and
 * clears the gallery preview flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GameOverTests : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "gameover-" + Guid.NewGuid());
	readonly List<string> output = new List<string>();

	// Starts a scene as Play does after a run of the given reason, with a tap every quarter second, and gathers every
	// text shown on the way and every line printed.
	HashSet<string> Play(string scene, float seconds, MainData.GameOverType reason = MainData.GameOverType.Normal)
	{
		MainData.gameoverType = reason;
		TempData.startNew();
		TempData.current.scoreRecord = 1234;
		TempData.current.timeRecord = 65;
		TempData.current.crisisFixedRecord = 3;
		TempData.current.tapRecord = 2;
		EngineLoop.Reset();
		EngineLoop.Output = output.Add;
		global::Play.Game.Start(scene, 1, data, false);
		var shown = new HashSet<string>();
		EngineLoop.FrameHooks += () => shown.UnionWith(UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.text));
		EngineLoop.FixedStep = 0.05f;
		// For 9 seconds this builds 36 taps at (5, 5), at 0.25, 0.5 and so on up to 9 s; invariant
		// formatting keeps a dot in the times.
		global::Play.Game.Run(seconds, global::Play.ScriptInput.Parse(string.Join(";", Enumerable.Range(1, (int)(seconds * 4)).Select(i => FormattableString.Invariant($"{i / 4f} tap 5 5")))));
		EngineLoop.FixedStep = 1f / 30f;
		return shown;
	}

	public void Dispose()
	{
		EngineLoop.Output = Console.WriteLine;
		MainData.gameoverPreview = false;
	}

	static string Shown(string name) { return GameObject.Find(name)?.GetComponent<Text>().text; }

	static void Click(string name, float seconds)
	{
		EventSystem.Click(GameObject.Find(name));
		global::Play.Game.Run(seconds);
	}

	[Fact]
	public void EveryReasonPlaysItsEndingThenTheResultAndKeepsTheTotals()
	{
		// Indexed by the enum's integer value, so the order must follow GameOverType; the first
		// two reasons share BurnEnding.
		var expected = new[] { ("BurnEnding", "burn"), ("BurnEnding", "burn"), ("SanctionEnding", "sanction"), ("VaultEnding", "vault"),
			("ObesityEnding", "obesity"), ("EmuEnding", "emu"), ("NoWallEnding", "no_wall"), ("KillUsaEnding", "kill_usa") };
		foreach (MainData.GameOverType reason in Enum.GetValues(typeof(MainData.GameOverType)))
		{
			var (ending, key) = expected[(int)reason];
			HashSet<string> shown = Play("gameover", 9, reason);
			Assert.Equal(ending, Assert.Single(UnityEngine.Object.FindObjectsOfType<EndingBase>()).GetType().Name);
			// Lines ending in "]" are skipped, and a leading bracketed tag is cut off, so
			// "[a]text" must appear as "text".
			foreach (string line in TextManager.endings.GetList(key).Where(l => !l.EndsWith("]")))
				Assert.Contains(line.Substring(line.StartsWith("[") ? line.IndexOf(']') + 1 : 0), shown);
			// The records set in Play: 1234 padded to six digits, and 65 s shown as minutes and
			// seconds.
			Assert.Equal("001234", Shown("score"));
			Assert.Equal("1:05", Shown("time"));
		}
		Assert.DoesNotContain(output, l => l.Contains("Error") || l.Contains("Exception"));
		// Each of the eight runs adds its records, so the totals are eight times 65 s, 3 fixes and
		// 2 taps.
		Assert.Equal(8 * 65f, MainData.gameTime);
		Assert.Equal(8 * 3, MainData.problemSolves);
		Assert.Equal(8 * 2, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("tapRecord"));
		Assert.Equal(Enum.GetNames(typeof(MainData.GameOverType)), MainData.contentUnlockedList);
	}

	[Fact]
	public void AGalleryReplayGoesBackInsteadOfTheResult()
	{
		bool back = false;
		MainData.gameoverPreview = true;
		// A gallery replay leaves through this fallback, so no result is shown and nothing is
		// added to the totals.
		MainData.gameoverPreviewFallback = () => back = true;
		Play("gameover", 3, MainData.GameOverType.TooDepressive);
		Assert.True(back);
		Assert.False(MainData.gameoverPreview);
		Assert.Null(UnityEngine.Object.FindObjectOfType<GameOverController>());
		Assert.Equal(0f, MainData.gameTime);
		Assert.Empty(MainData.contentUnlockedList);
	}

	[Fact]
	public void TheEndingTestPlaysItsEndingAlone()
	{
		HashSet<string> shown = Play("ending_test", 3);
		Assert.Contains("Sanctions. So lonely.", shown);
		Assert.Contains(output, l => l.EndsWith("] test end"));
	}

	[Fact]
	public void RetryLoadsThePlayedModeAndHomeTheMenu()
	{
		foreach (var (button, scene) in new[] { ("Retry", "wall"), ("Home", "menu") })
		{
			Play("gameover", 3, MainData.GameOverType.TooDepressive);
			MainData.settingData.selectedGameMode = "wall";
			// A stub builder makes the loaded scene visible as a named object.
			EngineLoop.SceneBuilders[scene] = () => new GameObject(scene + " scene");
			Click(button, 1.5f);
			Assert.NotNull(GameObject.Find(scene + " scene"));
			Assert.Null(UnityEngine.Object.FindObjectOfType<GameOverController>());
		}
	}

	[Fact]
	public void TheShareImageIsHandedOnAsATexture()
	{
		Play("gameover", 3, MainData.GameOverType.TooDepressive);
		Click("Share", 0.2f);
		Assert.Contains(output, l => l.EndsWith("] share image 512x512"));
		Assert.Equal("1234", Shown("shareScore"));
	}

	[Fact]
	public void WhereMericaWritesItsPicture()
	{
		// Deleted first, so the read below proves that this run wrote the file.
		File.Delete("whereMerica.png");
		global::Play.Game.Start("where_merica", 1, data, false);
		EngineLoop.FixedStep = 0.1f;
		global::Play.Game.Run(6.5f);
		EngineLoop.FixedStep = 1f / 30f;
		Assert.Single(UnityEngine.Object.FindObjectsOfType<CountryBallBackground>(), b => b.name == "usa" && b.getCountry().name == "united_state_america");
		byte[] png = File.ReadAllBytes("whereMerica.png");
		// Compares the first four bytes and the eight bytes from offset 16 with the expected
		// values.
		Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 8, 0, 0, 0, 8, 0 }, png.Take(4).Concat(png.Skip(16).Take(8)).ToArray());
	}
}
