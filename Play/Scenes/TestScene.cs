// The test sandbox's scene ("test"): what every game mode's scene holds around a TestGameController, the main mode's
// setting, and the hidden spawn button (with its label) that the controller copies once per crisis into the list.
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterTest() { Register("test", TestScene.Build); }
	}

	public static class TestScene
	{
		public static void Build()
		{
			var game = MainScene.Shared<TestGameController>("test", out RectTransform hud);
			game.gameSetting = Resources.Load<MainGameSetting>("setting/main");
			RectTransform list = Common.Rect("crisisButtons", hud, 560, 0, 160, 600);
			var button = Common.Button("spawnButton", list, null, 0, 0, 160, 50);
			Common.Text("spawnLabel", button.transform, "", 0, 0, 160, 50);
			game.uiLibrary = new TestGameController.UILibrary { crisisButton = button };
		}
	}
}
