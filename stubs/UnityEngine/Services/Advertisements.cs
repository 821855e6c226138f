// Stand-in for Unity Ads (UnityEngine.Advertisements; the service is not available here): once initialized every
// placement is ready; showing an ad prints a line and, on the next frame, reports that it played to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized;

		public static void Initialize(string gameId, bool testMode = false)
		{
			initialized = true;
			EngineLoop.Print("ads: unity ads initialized (" + gameId + ")");
		}

		public static bool IsReady(string placementId) { return initialized; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = initialized ? ShowResult.Finished : ShowResult.Failed;
			EngineLoop.Print("ads: " + placementId + (initialized ? " shown" : " not ready, not shown"));
			Action<ShowResult> callback = showOptions?.resultCallback;
			if (callback == null) return;
			int due = Time.frameCount + 1;
			Action hook = null;
			hook = () =>
			{
				if (Time.frameCount < due) return;
				EngineLoop.FrameHooks -= hook;
				try { callback(result); }
				catch (Exception e) { Debug.LogException(e); }
			};
			EngineLoop.FrameHooks += hook;
		}
	}
}
