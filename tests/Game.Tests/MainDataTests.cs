using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainDataTests
{
	// A fresh engine, an empty data folder and the profile loaded from it.
	public static void FreshProfile()
	{
		EngineLoop.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "profile-" + Guid.NewGuid());
		PlayerPrefs.Reload();
		MainData.load();
	}

	static void Restart()
	{
		EngineLoop.Reset();
		PlayerPrefs.Reload();
		MainData.load();
	}

	[Fact]
	public void ProfileSurvivesARestart()
	{
		FreshProfile();
		Assert.Equal("united_state_america", MainData.avatarCountry.name);
		Assert.Equal(new[] { "united_state_america" }, MainData.countryUnlockedList.Select(c => c.name));
		Assert.All(MainData.weaponSelectedList, w => Assert.Equal(0, w.price));
		Assert.Equal(3, MainData.weaponSelectedList.Count);

		MainData.earnCoin(500);
		MainData.coins -= 120;
		var drone = MainData.weaponList.Find(w => w.name == "drone");
		MainData.unlockWeapon(drone);
		MainData.unlockGameMode("wall");
		MainData.unlockContent("emu");
		MainData.unlockContent("emu");
		MainData.weaponSelectedList.Reverse();
		MainData.weaponSelectedList[0] = drone;
		MainData.saveSelectedWeapons();
		var selected = MainData.weaponSelectedList.Select(w => w.name).ToArray();
		MainData.avatarCountry = MainData.countryExtraList[0];
		MainData.avatarDecoration = MainData.decorationAllList[1];
		MainData.saveSelectedAvatar();
		MainData.settingData.controlType = SettingData.ControlType.FixedAxis;
		MainData.settingData.skipTutor = true;
		MainData.markShownTutor("alien");
		MainData.gameTime += 90;

		Restart();
		Assert.Equal(380, (int)MainData.coins);
		Assert.Equal(new[] { "drone" }, MainData.weaponUnlockedList.Select(w => w.name));
		Assert.Equal(new[] { "wall" }, MainData.unlockedGameModes);
		Assert.Equal(new[] { "emu" }, MainData.contentUnlockedList);
		Assert.Equal(selected, MainData.weaponSelectedList.Select(w => w.name));
		Assert.Same(MainData.countryExtraList[0], MainData.avatarCountry);
		Assert.Same(MainData.decorationAllList[1], MainData.avatarDecoration);
		Assert.Equal(SettingData.ControlType.FixedAxis, MainData.settingData.controlType);
		Assert.True(MainData.settingData.skipTutor);
		Assert.True(MainData.didShowTutor("alien"));
		Assert.False(MainData.didShowTutor("kaiju"));
		Assert.Equal(90, MainData.gameTime);
	}

	[Fact]
	public void RandomPicksOnlyLockedOnesUntilAllAreOwned()
	{
		FreshProfile();
		ObjectData hat;
		while ((hat = MainData.getRandomLockedHat()) != null)
		{
			Assert.DoesNotContain(hat, MainData.decorationUnlockedList);
			MainData.unlockDecoration(hat);
		}
		Assert.Equal(MainData.decorationAllList.Count, MainData.decorationUnlockedList.Count);

		var country = MainData.getRandomLockedCountry();
		Assert.DoesNotContain(country, MainData.countryUnlockedList);
		MainData.unlockAllCountrys();
		Assert.Null(MainData.getRandomLockedCountry());
		Restart();
		Assert.Null(MainData.getRandomLockedCountry());
	}

	[Fact]
	public void RewardedAdsHaveADailyLimit()
	{
		FreshProfile();
		for (int i = 0; i < MainData.dailyMovieLimit; i++)
			Assert.True(MainData.RegisteradMovieTimes());
		Assert.False(MainData.RegisteradMovieTimes());
		PlayerPrefs.SetString("movieDate", "2000-01-01");
		Assert.True(MainData.RegisteradMovieTimes());
	}

	[Fact]
	public void RunRecordStartsEmptyAndKeepsDepressionTimes()
	{
		EngineLoop.Reset();
		TempData.current.tapRecord++;
		TempData.current.recordPlayerDepression(0.3f);
		TempData.startNew();
		Assert.Equal(0, TempData.current.tapRecord);
		Assert.Empty(TempData.current.playerDepressRecord);
		EngineLoop.Run(1);
		TempData.current.recordPlayerDepression(0.3f);
		var depression = Assert.Single(TempData.current.playerDepressRecord);
		Assert.Equal(0.3f, depression.happiness);
		Assert.Equal(Time.time, depression.time);
		Assert.True(depression.time > 0.9f);
	}
}
