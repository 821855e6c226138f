// The intro ("opening", the start scene): the USA ball on a turning chair in a spotlight, with a cigar and a speech
// bubble, filmed by the main camera; it goes on to the menu. Art and sound are blank.
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterOpening()
		{
			Register("opening", () =>
			{
				var opening = Common.Add<OpeningController>("OpeningController");
				opening.mainCamera = Common.Camera();
				opening.mainCamera.transform.localPosition = new Vector3(0, 1.96f, -10);
				opening.chair = Common.Go("chair").transform;
				opening.usa = Common.Add<CountryBallBackground>("usa", opening.chair);
				opening.usa.renderer = Balls.Body(opening.usa.gameObject);
				opening.usa.country = Resources.Load<CountryData>("country/united_state_america");
				opening.cigar = Common.Go("cigar", opening.usa.transform);
				RectTransform canvas = Common.Canvas();
				opening.speakRoot = Common.Image("bubble", canvas, 200, 200, 600, 200).gameObject;
				opening.speakText = Common.Text("speech", opening.speakRoot.transform, "", 0, 0, 560, 160);
				var localised = opening.speakText.gameObject.AddComponent<LocalisedText>();
				localised.text = opening.speakText;
				localised.textKey = "opening";
				opening.soundLibrary = new OpeningController.SoundLibrary
				{
					music = Common.Sound("opening_music", 30), spotlight = Common.Sound("spotlight"),
					chairSpin = Common.Sound("chair_spin"), chatBubble = Common.Sound("chat_bubble", 0.5f),
				};
				opening.nextScene = "menu";
			});
		}
	}
}
