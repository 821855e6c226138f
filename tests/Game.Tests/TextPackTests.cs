using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TextPackTests
{
	[Fact]
	public void ListsAreReadByKey()
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "#a\none\n[b]two\n\n#empty\n#b\nthree\n");
		var pack = TextPack.LoadFromStreamingFolder(file);
		Assert.Equal(new[] { "one", "[b]two" }, pack.GetList("a"));
		Assert.Empty(pack.GetList("empty"));
		Assert.Equal("three", pack.GetOne("b"));
		Assert.True(pack.HasList("empty"));
		Assert.False(pack.HasList("c"));
		Assert.Null(pack.GetList("c"));
		pack.GetList("a").AddRange(pack.GetList("b"));
		Assert.Equal(2, pack.GetList("a").Count);
	}

	[Fact]
	public void EveryWeaponAndCrisisHasItsLines()
	{
		MainDataTests.FreshProfile();
		Assert.Equal(17, MainData.weaponList.Count);
		foreach (var weapon in MainData.weaponList)
		{
			var pack = TextPack.LoadFromStreamingFolder($"weapon/{weapon.name}.txt");
			foreach (string key in MainData.countryList.Select(c => c.name).Append("common"))
				Assert.NotEmpty(pack.GetList(key));
		}
		var crises = Resources.LoadAll<CrisisData>("crisis");
		Assert.Equal(9, crises.Length);
		foreach (var crisis in crises)
		{
			var pack = TextPack.LoadFromStreamingFolder($"crisis/{crisis.name}.txt");
			foreach (string key in new[] { "enemy", "playercommon", "player_failcommon" })
				Assert.NotEmpty(pack.GetList(key));
		}
	}
}
