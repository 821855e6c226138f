/*
 * Runs one round of a game played on a planet. A scene-wide controller, found lazily, holds scene
 * references, the round timer, score and happiness, and sends pointer and drag input from a UI
 * area to whichever weapon is active. Start wires those input listeners and Update advances the
 * timer until the round ends. Countries are spawned at random points on the planet's surface, at
 * least 10 units from existing ones. Ending the round freezes time, shows a reason on the
 * game-over panel, then switches to a preloaded gameover scene, while virtual hooks let each
 * mode's subclass change the rules.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;

public class GameController : MonoBehaviour {
	/// <summary>
	/// Scene references and prefabs grouped for the inspector; countrySource and the two HealthUI
	/// prefabs are cloned by the spawn and health-bar methods below.
	/// </summary>
	[System.Serializable]
	public class CommonLibrary
	{
		public UpperPanelTextBubble upperTextBubble;
		public GridLayoutGroup crisisIcons;
		public InfoComicPanel InfoComicPanel;
		public PausePanel pausePanel;
		public Graphic losingAlertRed;
		public EventTrigger dragArea;
		public GameOverScreen gameOver;
		public BottomWeaponPanel bottomWeaponPanel;
		public HealthUI healthEnemy;
		public HealthUI healthFriend;
		public CountryBall countrySource;
		public GameObject coinSource;
		public GameObject piggySource;
		public GlobalSoundData globalSound;
		public AudioSource losingAlert;
		public BackgroundMusic[] backgroundMusic;
	}

	public string gameID;
	public CommonLibrary commonLibrary;

	public Planet planet;

    protected static GameController _instance = null;
    /// <summary>
    /// Returns the cached controller while the Unity object is alive, since a destroyed object
    /// tests false, and otherwise searches the scene again; yields null if none exists.
    /// </summary>
    public static GameController instance
    {
        get
        {
            if (_instance)
                return _instance;

            _instance = FindObjectOfType<GameController>();
            return _instance;
        }
    }

    /// <summary>
    /// A direct cast, so it throws InvalidCastException when the scene's controller is not a T.
    /// </summary>
    public static T getInstance<T>() where T : GameController
    {
        return (T)instance;
    }

    public enum GameMode
    {
        Ready,
        Gaming,
        Pause,
        End
    }
    protected GameMode gameMode;

	/// <summary>
	/// Static, so registrations outlive a scene; registering twice adds two entries and Remove
	/// drops one, while getCrisisList prunes destroyed entries before copying.
	/// </summary>
	private static List<MonoBehaviour> crisisRegisterList = new List<MonoBehaviour> ();
	public static void registerCrisis(MonoBehaviour target){
		crisisRegisterList.Add (target);
	}
	public static void unregisterCrisis(MonoBehaviour target){
		crisisRegisterList.Remove (target);
	}
	public static MonoBehaviour[] getCrisisList(){
		crisisRegisterList.RemoveAll (item => item == null);
		return crisisRegisterList.ToArray ();
	}

	public event System.Action<object, DamageData> onDamageModify;
	/// <summary>
	/// Reads _instance directly, so the instance property must have been used once before this is
	/// called; every handler gets the same DamageData and may change it in place.
	/// </summary>
	public static void DoDamageModify(object weapon, DamageData data){
		if (_instance.onDamageModify != null)
			_instance.onDamageModify (weapon, data);
	}

	protected float gameTimer = 0;
	protected float worldPeaceTimer = 0;
	protected float regenerateTimer = 0;
	protected float coinTimer = 0;
	protected bool isGameOver = false;

	[HeaderAttribute("DEV DISPLAY")]
	public int score;
	[Range(0,1)]
	public float happiness;
	public bool testDecorationSpawn = false;
	public bool testToolSpawn = false;

	public CameraController camera;
	public UpperPanel upperPanel;
	public NpcSpeakSystem npcSpeak;

	protected PlayerWeapon[] availableWeapons;
	/// <summary>
	/// -1 means no weapon is active, and every input handler checks for it.
	/// </summary>
	protected int currentWeaponIndex = -1;

	/// <summary>
	/// Per-round temporary data is reset here, before any Start runs.
	/// </summary>
	protected virtual void Awake(){
		TempData.startNew ();
		MusicSoundController.playMusic (commonLibrary.globalSound.musicNormal, true);
	}
	protected virtual void Start(){
		if (MainData.settingData.everyPlayEnabled) {
		}
		// Only logged when an avatar was chosen; a missing decoration is sent as an empty string.
		if (MainData.avatarCountry != null) {
			Analytics.CustomEvent ("start_game", new Dictionary<string, object> {
				{"mode",gameID},
				{"avatar",MainData.avatarCountry.name},
				{"decoration",MainData.avatarDecoration==null?string.Empty:MainData.avatarDecoration.name},
				{"controlType", MainData.settingData.controlType.ToString()}
			});
		}
		
		{
			// Each input type gets its own TriggerEvent, so one entry maps to exactly one handler.
			EventTrigger.TriggerEvent callback = new EventTrigger.TriggerEvent ();
			callback.AddListener(OnEarthDragStart);
			commonLibrary.dragArea.triggers.Add(new EventTrigger.Entry{callback=callback, eventID=EventTriggerType.BeginDrag});
		}
		{
			EventTrigger.TriggerEvent callback = new EventTrigger.TriggerEvent ();
			callback.AddListener(OnEarthDragEnd);
			commonLibrary.dragArea.triggers.Add(new EventTrigger.Entry{callback=callback, eventID=EventTriggerType.EndDrag});
		}
		{
			EventTrigger.TriggerEvent callback = new EventTrigger.TriggerEvent ();
			callback.AddListener(OnEarthPointerStart);
			commonLibrary.dragArea.triggers.Add(new EventTrigger.Entry{callback=callback, eventID=EventTriggerType.PointerDown});
		}
		{
			EventTrigger.TriggerEvent callback = new EventTrigger.TriggerEvent ();
			callback.AddListener(OnEarthPointerEnd);
			commonLibrary.dragArea.triggers.Add(new EventTrigger.Entry{callback=callback, eventID=EventTriggerType.PointerUp});
		}
		{
			EventTrigger.TriggerEvent callback = new EventTrigger.TriggerEvent ();
			callback.AddListener(OnEarthTap);
			commonLibrary.dragArea.triggers.Add(new EventTrigger.Entry{callback=callback, eventID=EventTriggerType.PointerClick});
		}

		commonLibrary.losingAlertRed.enabled = false;
		// With the timer at 0, isReady stays false until the first Update frame adds time.
		gameTimer = 0;
	}
	protected virtual void Update(){
		if (isGameOver)
			return;

		// Uses scaled time, so it stops while timeScale is 0 and after isGameOver is set.
		gameTimer += Time.deltaTime;
	}

	/// <summary>
	/// Rejection sampling: picks random rotations, placing the ball at radius along its rotated up
	/// axis, and retries with no attempt limit until no other ball is within 10 units. Every clone
	/// comes from commonLibrary.countrySource.
	/// </summary>
	public List<CountryBall> createCountrys(CountryBall source, int number, bool withHat = false, bool withTool = false){
		List<CountryBall> results = new List<CountryBall> ();
		for (int i = 0; i < number; i++) {
			CountryBall player = Instantiate (commonLibrary.countrySource);
			player.transform.parent = transform;
			bool spaceFree = true;
			do{
				spaceFree = true;
				player.transform.rotation = Random.rotation;
				player.transform.position = player.transform.rotation * Vector3.up * instance.planet.radius;
				foreach (CountryBall ball in CountryBall.list) {
					if (ball != player && Vector3.Distance (ball.transform.position, player.transform.position) < 10f) {
						spaceFree = false;
						break;
					}
				}
			} while(!spaceFree);
			// The country is chosen uniformly, so repeats are possible.
			player.setCountry (MainData.countryList [Random.Range (0, MainData.countryList.Count)]);
			player.name = player.getCountry().name;
			if (withHat)
				MainData.setRandomDecorationOnCountry (player);
			if (withTool)
				MainData.setRandomEquipmentOnCountry (player);
			results.Add (player);
		}
		return results;
	}

	public CountryBall tryCreateCountryOutOfView(CountryBall source, bool withHat = false, bool withTool = false){
		// Aims up at the point opposite the camera, which is the planet's far side when the planet
		// sits at the origin as the placement assumes, then tilts up to 90 degrees on two axes. It
		// tries once and returns null when the spot is within 10 units of a ball.
		Quaternion rotation = Quaternion.FromToRotation (Vector3.up, - Camera.main.transform.position) * Quaternion.Euler (Random.Range (-90f, 90f), Random.Range (-90f, 90f), 0);
		Vector3 pos = rotation * Vector3.up * instance.planet.radius;
		foreach (CountryBall ball in CountryBall.list) {
			if (Vector3.Distance (ball.transform.position, pos) < 10f)
				return null;
		}
		CountryBall player = Instantiate (commonLibrary.countrySource);
		player.transform.parent = transform;
		player.transform.rotation = rotation;
		player.transform.position = pos;
		player.setCountry (MainData.countryList [Random.Range (0, MainData.countryList.Count)]);
		player.name = player.getCountry().name;
		// Hat and tool each have an independent 80% chance.
		if (withHat && Random.value < 0.8f)
			MainData.setRandomDecorationOnCountry (player);
		if (withTool && Random.value < 0.8f)
			MainData.setRandomEquipmentOnCountry (player);
		return player;
	}

	/// <summary>
	/// The flag makes repeat calls return at once, so the coroutine starts only once.
	/// </summary>
	public void goGameOver(string message = ""){
		if (isGameOver)
			return;

		isGameOver = true;
		StartCoroutine (doGameOver(message));
	}

	/// <summary>
	/// The gameover scene loads in the background with activation held. Because timeScale is 0, the
	/// waits use real time: 1 second before the panel, 3 seconds of message, one more frame, then
	/// activation and unloading this scene, whose OnDestroy restores timeScale.
	/// </summary>
	public IEnumerator doGameOver(string message = "")
	{
		Scene thisScene = SceneManager.GetActiveScene ();
		AsyncOperation async = SceneManager.LoadSceneAsync ("gameover");
		async.allowSceneActivation = false;

		Analytics.CustomEvent ("game_over", new Dictionary<string, object> {
			{ "mode", gameID },
			{ "happiness", happiness },
			{ "score", score },
			{ "timer", gameTimer }
		});

		TempData.current.scoreRecord = score;
		TempData.current.timeRecord = gameTimer;
		TempData.current.worldPeaceRecord = worldPeaceTimer;

		float startTime = Time.realtimeSinceStartup;
		Time.timeScale = 0;
		while (Time.realtimeSinceStartup - startTime < 1f)
			yield return null;
		commonLibrary.gameOver.gameObject.SetActive (true);
		commonLibrary.gameOver.message.text = string.Empty;

		startTime = Time.realtimeSinceStartup;
		// An explicit message wins; otherwise gameoverType picks the text, and an unmatched type
		// logs an error and leaves the text empty.
		if (!string.IsNullOrEmpty (message))
            commonLibrary.gameOver.message.text = message;
        else if (MainData.gameoverType == MainData.GameOverType.NotEnoughPopulation)
			commonLibrary.gameOver.message.text = "Not Enough Population";
		else if (MainData.gameoverType == MainData.GameOverType.PlayerDamageTooMuch)
			commonLibrary.gameOver.message.text = "Too Much Friendly Fire";
		else if (MainData.gameoverType == MainData.GameOverType.TooDepressive)
			commonLibrary.gameOver.message.text = "Too Much Depression";
		else if (MainData.gameoverType == MainData.GameOverType.Obesity)
			commonLibrary.gameOver.message.text = "Heart Attack";
		else if (MainData.gameoverType == MainData.GameOverType.Emu)
			commonLibrary.gameOver.message.text = "All Farms Destroyed";
		else if (MainData.gameoverType == MainData.GameOverType.WallDestroy)
			commonLibrary.gameOver.message.text = "Wall Destroyed";
		else if (MainData.gameoverType == MainData.GameOverType.YouKillUS)
			commonLibrary.gameOver.message.text = "You Killed US";
		else
			Debug.LogError ("No Correct Game Over");
		while (Time.realtimeSinceStartup - startTime < 3f)
			yield return null;
		yield return null;

		async.allowSceneActivation = true;
		SceneManager.UnloadSceneAsync (thisScene);
	}

    /// <summary>
    /// The default of 1 makes getLearningLerp return b; Mathf.Lerp clamps the offset, so with a=2,
    /// b=6 and an offset of 0.25 the result is 3.
    /// </summary>
    public virtual float getLearningOffset() { return 1; }
	public virtual float getLearningLerp(float a, float b){
		// Goes through instance, so the scene controller's override applies.
		return Mathf.Lerp (a, b, instance.getLearningOffset ());
	}
	public float getTimer(){
		return gameTimer;
	}

	/// <summary>
	/// Only the top is clamped: 0.9 + 0.3 gives 1, but subtraction can go below 0, since Range only
	/// limits the inspector.
	/// </summary>
	public virtual void changeHappiness(float value){
		happiness += value;
		if (happiness > 1)
			happiness = 1;
	}

	/// <summary>
	/// The created bar is not returned; it follows target through the fields set before init.
	/// </summary>
	public virtual void setHealthUI(Transform target, float radius = 10f, bool isFriendly = false){
		HealthUI prefab = isFriendly ? commonLibrary.healthFriend : commonLibrary.healthEnemy;
		HealthUI result = Instantiate (prefab);
		result.target = target;
		result.radius = radius;
		result.init ();
	}

	/// <summary>
	/// Returns false only when not instant and a bubble is already showing. Half the time it uses
	/// the fixed list, otherwise the common list plus the avatar's own lines, and an empty chosen
	/// list would make the index throw.
	/// </summary>
	public virtual bool doControlTalk(string listName, bool instant){
		if (!instant && commonLibrary.upperTextBubble.isShowingText ())
			return false;
		if (Random.value < 0.5f) {
			List<string> scriptList = TextManager.GetList (listName, "united_state_america");
			commonLibrary.upperTextBubble.showText (scriptList [Random.Range (0, scriptList.Count)], false);
		} else {
			List<string> scriptList = TextManager.GetList (listName, "common");
			List<string> scriptList2 = TextManager.GetList (listName, MainData.avatarCountry.name);
			if (scriptList2 != null)
				scriptList.AddRange (scriptList2);
			commonLibrary.upperTextBubble.showText (scriptList [Random.Range (0, scriptList.Count)], true);
		}
		return true;
	}

	public void switchWeapon(PlayerWeapon weapon){
		// IndexOf gives -1 for an unknown weapon, which deactivates the current one and leaves
		// none active.
		switchWeapon (System.Array.IndexOf (availableWeapons, weapon));
	}
	/// <summary>
	/// The old weapon is deactivated before the new one activates; passing the current index
	/// reactivates it.
	/// </summary>
	public void switchWeapon(int index){
		if (currentWeaponIndex != -1)
			availableWeapons [currentWeaponIndex].deactivite ();
		currentWeaponIndex = index;
		if (currentWeaponIndex != -1)
			availableWeapons [currentWeaponIndex].activite ();
	}

	public void OnEarthDragStart (BaseEventData baseEvent){
		if (currentWeaponIndex >= 0)
			availableWeapons[currentWeaponIndex].onEarthDragStart(baseEvent);
	}
	public void OnEarthDrag (BaseEventData baseEvent){
		if (currentWeaponIndex >= 0)
			availableWeapons[currentWeaponIndex].onEarthDrag(baseEvent);
	}
	public void OnEarthDragEnd (BaseEventData baseEvent){
		if (currentWeaponIndex >= 0)
			availableWeapons[currentWeaponIndex].onEarthDragEnd(baseEvent);
	}
	public void OnEarthPointerStart (BaseEventData baseEvent){
		if (currentWeaponIndex >= 0)
			availableWeapons[currentWeaponIndex].onEarthPointerStart(baseEvent);
	}
	public void OnEarthPointerEnd (BaseEventData baseEvent){
		if (currentWeaponIndex >= 0)
			availableWeapons[currentWeaponIndex].onEarthPointerEnd(baseEvent);
	}
	public void OnEarthTap (BaseEventData baseEvent){
		if (currentWeaponIndex >= 0)
			availableWeapons[currentWeaponIndex].onEarthTap(baseEvent);
	}

	/// <summary>
	/// Losing focus opens the pause panel; regaining focus does nothing here.
	/// </summary>
	protected virtual void OnApplicationFocus(bool value){
		if (isGameOver)
			return;
		
		if(!value)
			onPauseTap ();
	}

	public virtual void onPauseTap(){
		if (isGameOver)
			return;
		commonLibrary.pausePanel.gameObject.SetActive (true);
		AdManager.RequestBanner ();
	}
	public virtual void onResumeTap(){
		AdManager.clearAdRequest ();
	}

	/// <summary>
	/// Restores timeScale, which doGameOver leaves at 0.
	/// </summary>
	protected virtual void OnDestroy(){
		AdManager.clearAdRequest ();
		Time.timeScale = 1;
	}

    public virtual void OnCountryKill(CountryBall ball, DamageData damage) { }

	public RetryPage retryPage;
	public bool isReady() { return gameTimer > 0; }
	/// <summary>
	/// Sets the game-over flag without the coroutine, so the timer and pause stop and goGameOver
	/// returns early; setUp then runs at once.
	/// </summary>
	public void doIntermission(System.Action setUp) { isGameOver = true; setUp(); }
}
