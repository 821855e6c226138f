/*
 * Runs the emu game mode. Awake keeps three random farms and hides the rest. Start builds the
 * countries and weapons, then launches doGameProcess, which shows tutorial text, spawns nests in
 * twenty escalating waves and then switches to an endless spawn loop. Each frame, Update prunes
 * destroyed nests and expired kill records, builds up the emulk quota once the score passes a
 * threshold, derives happiness from farm HP, refreshes the HUD counters, and ends the game when
 * total farm HP reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG;
using UnityEngine.UI;
using DG.Tweening;

public class EmuGameController : GameController {

	[Serializable]
	public class UILibrary {
		public Transform emuIcon;
		public Transform nestIcon;
		public Transform emulkIcon;
		public Text emuNumber;
		public Text nestNumber;
		public Text emulkNumber;
		[NonSerialized]
		public int emuCache;
		[NonSerialized]
		public int nestCache;
		[NonSerialized]
		public int emulkCache;
	}
	public UILibrary uiLibrary;

	public PlayerWeapon[] presetWeapons;
	public PlayerWeaponData[] prefabWeapons;

	public FarmArea[] availableFarms;
	public EmuNest emuNestSource;
	List<EmuNest> nests = new List<EmuNest> ();

	public float spawnPeriodStart = 5;
	public float spawnPeriodEnd = 2.5f;
	public float spawnRadius = 20;
	public float learningMaxScore = 1000;
	public int countryNumber = 12;
	public ParticleSystem feather;


	float spawnTimer;

	public int innocentKill = 0;

	/// <summary>
	/// Seconds a KillMemory stays in kills before Update drops it.
	/// </summary>
	public float killRecordTime = 4;
	[Serializable]
	public class Setting {
		public float coinTime = 20;
		[Range(0,1)]
		public float piggyChance = 0.1f;
	}
	public struct KillMemory {
		public Vector3 position;
		public float time;
	}
	public List<KillMemory>kills=new List<KillMemory>();
	float emulkTimer;
	public float emulkStartScore=250;
	public float emulkSpawnPeriod =30;
	[NonSerialized]
	public int emulkReady;
	public Setting setting;

	protected override void Awake () {
		base.Awake ();
		List<FarmArea> unused = new List<FarmArea> ();
		unused.AddRange(this.availableFarms);
		// The three farms removed from this copy are the ones kept; everything still in unused is
		// deactivated below.
		for (int i = 0; i < 3; i++) {
			int index = UnityEngine.Random.Range (0, unused.Count);
			unused.RemoveAt (index);
		}

		for (int i = 0; i < unused.Count; i++) {
			unused [i].gameObject.SetActive (false);
		}
	}
	// Use this for initialization
	protected override void Start () {
		base.Start ();
		this.createCountrys (this.commonLibrary.countrySource, countryNumber, false);
		List<PlayerWeapon> weapons = new List<PlayerWeapon> ();
		// Prefab weapons are instantiated and placed before the presets, so index 0 passed to
		// switchWeapon is the first prefab weapon whenever any exist.
		for (int i = 0; i < this.prefabWeapons.Length; i++) {
			weapons.Add(Instantiate (this.prefabWeapons [i].entity));
		}
		weapons.AddRange (this.presetWeapons);
		availableWeapons=weapons.ToArray();
		switchWeapon (0);

		this.commonLibrary.bottomWeaponPanel.setWeapons (weapons.ToArray ());
		uiLibrary.emuNumber.text = "0";
		uiLibrary.nestNumber.text = "0";
		StartCoroutine("doGameProcess");
	}

	// Update is called once per frame
	protected override void Update () {
		if (this.isGameOver) {
			return;
		}
		base.Update ();
		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.T) &&nests.Count>0) {
			nests [UnityEngine.Random.Range (0, nests.Count)].spawnEmu (true);
		}
		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.R)) {
			GameController.instance.npcSpeak.countrySpeak (testTexutrel,"test "+Time.frameCount );
		}
		if (score > emulkStartScore) {

			emulkTimer += Time.deltaTime;
			if (emulkTimer >= emulkSpawnPeriod) {
				emulkTimer -= emulkSpawnPeriod;
				// Integer Random.Range excludes its maximum. At score 2000, (2000-250)/1600 ≈ 1.09
				// rounds to 1, so Range(1,1) adds 1. At score 5000 the clamped value rounds to 3,
				// so 1 or 2 is added.
				emulkReady += UnityEngine.Random.Range (1, Mathf.RoundToInt(Mathf.Clamp((score-emulkStartScore)/1600,1,3)));
			}
		}
		if (CountryBall.list.Count < this.countryNumber) {
			this.tryCreateCountryOutOfView (this.commonLibrary.countrySource, false);
		}
		// Emu AI is spread over three frames: an emu updates only when its index mod 3 matches the
		// frame count mod 3.
		for (int i = 0; i < EmuEntity.list.Count; i++) {
			if (i % 3 == Time.frameCount % 3) {
				EmuEntity.list [i].updateAI ();
			}
		}
		// Destroyed nests compare equal to null in Unity; stepping i back after RemoveAt keeps the
		// next element from being skipped.
		for (int i = 0; i < this.nests.Count; i++) {
			if (this.nests [i] == null) {
				this.nests.RemoveAt (i);
				i--;
			}
		}
		for (int i = 0; i < this.kills.Count; i++) {
			if (Time.time - this.kills [i].time >this.killRecordTime) {
				this.kills.RemoveAt (i);
				i--;
			}
		}
		float hp = 0;
		for (int i = 0; i < FarmArea.list.Count; i++) {
			hp += FarmArea.list [i].hp;
		}
		// Mean farm HP minus a quarter point per innocent kill. For example, farms at 80 and 60
		// with 2 innocent kills give 70 - 0.5 = 69.5.
		this.happiness = hp / FarmArea.list.Count - this.innocentKill / 4f;
		if (hp <= 0) {
			MainData.gameoverType = MainData.GameOverType.Emu;
			goGameOver ("");
		}
		// Compares against the count cached last frame, so the icon jumps to 1.5 and tweens back
		// to 1 over one second only when the count rises.
		if (uiLibrary.emuCache < EmuEntity.list.Count) {
			this.uiLibrary.emuIcon.localScale = Vector3.one * 1.5f;
			this.uiLibrary.emuIcon.DOScale (1, 1);
		}
		if (uiLibrary.nestCache < this.nests.Count) {
			this.uiLibrary.nestIcon.localScale = Vector3.one * 1.5f;
			this.uiLibrary.nestIcon.DOScale (1, 1);

		}

		// The icon's active state tracks whether any emulk exists, so the music changes only when
		// that presence flips.
		if (this.uiLibrary.emulkIcon.gameObject.activeSelf != ( Emulk.list.Count > 0)) {
			this.uiLibrary.emulkIcon.gameObject.SetActive(( Emulk.list.Count > 0));
			if (Emulk.list.Count > 0) {
				MusicSoundController.playMusic (this.commonLibrary.globalSound.musicUrgent, true);
			} else {
				MusicSoundController.playMusic (this.commonLibrary.globalSound.musicNormal, true);
			}
		}
		if (uiLibrary.emulkCache < Emulk.list.Count) {
			this.uiLibrary.emulkIcon.localScale = Vector3.one * 1.5f;
			this.uiLibrary.emulkIcon.DOScale (1, 1);
		}



		this.uiLibrary.emuNumber.text = EmuEntity.list.Count.ToString ();
		this.uiLibrary.nestNumber.text = this.nests.Count.ToString ();
		this.uiLibrary.emulkNumber.text = Emulk.list.Count.ToString ();
		this.uiLibrary.emuCache = EmuEntity.list.Count;
		this.uiLibrary.nestCache = this.nests.Count;
		this.uiLibrary.emulkCache = Emulk.list.Count;
		this.emuSoundTimer += Time.deltaTime;
		if (EmuEntity.list.Count > 0) {
			// The sound interval shrinks as emus multiply. With 100 emus and a factor of 1 the
			// threshold is 1/(1+1) = 0.5 s. The factor is re-rolled between 0.8 and 1.2 after each
			// sound.
			if (this.emuSoundTimer > 1 / (1 + 0.01f * EmuEntity.list.Count) * this.emuSoundTimerRnd) {
				this.emuSoundTimerRnd =UnityEngine. Random.Range (0.8f, 1.2f);
				MusicSoundController.playSound (this.emuSound [UnityEngine.Random.Range (0, this.emuSound.Length)], 1f);
				this.emuSoundTimer = 0;
			}
		}



	}
	public AudioClip[] emuSound;
	float emuSoundTimer = 0;
	float emuSoundTimerRnd = 1;
	public float getEmuQuota() {
		return 1;
	}
	public float getEmulkQuota() {
		return emulkReady;
	}
	public bool debugUI=false;
	void OnGUI() {
		if (this.debugUI && Debug.isDebugBuild) {
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one *2);
			GUI.Label (new Rect (0, Screen.height / 4, Screen.width / 2, Screen.height / 2),
				"wave: " + wave+"\ngetEmulkQuota(): "+getEmulkQuota());
		}

	}
	public Texture testTexutrel;

	public bool skipFirstPattern=false;
	int wave;
	public bool devSkipTutor=false;
	/// <summary>
	/// The tutorial runs first, then the waved phase (skipped in debug builds by jumping the score
	/// to 8000), then the endless phase, which never ends.
	/// </summary>
	IEnumerator doGameProcess() {
		if (this.devSkipTutor&&Application.isEditor) {
			MainData.settingData.skipTutor = true;
		}
		if (!MainData.settingData.skipTutor) {
			List<string> strs = TextManager.general.GetList ("tutor_emu");
			for (int i = 0; i < strs.Count; i++) {
				// The last tutorial line has no wait after it, so play begins while it is still
				// shown.
				if (i == strs.Count - 1) {
					this.commonLibrary.upperTextBubble.showText( strs [i],false,6);
				} else {
					this.commonLibrary.upperTextBubble.showText( strs [i],false,6);
					yield return new WaitForSeconds (8f);
				}

			}

		}
		if (this.skipFirstPattern && Debug.isDebugBuild) {
			score = 8000;
		} else {
			wave = 0;
			yield return new WaitForSeconds (4);

			this.nests = new List<EmuNest> ();
			while (wave < 20) {
				// Mathf.Lerp clamps t. At wave 0, t is 0 to 0.2, giving 1 to 1.6 nests (rounded to
				// 1 or 2). By wave 19, t reaches 1, giving 4.
				float eggNumber = Mathf.Lerp (1, 4, ((float)wave) * 0.05f + UnityEngine.Random.value * 0.2f);
				for (int i = 0; i < Mathf.Round (eggNumber); i++) {
					this.spawnNest ();
					// t stays negative until about wave 8, so the gap holds at 5 s and then
					// shrinks toward 0.
					yield return new WaitForSeconds (Mathf.Lerp (5, 0, ((float)wave - 10) * 0.1f + UnityEngine.Random.value * 0.2f));
				}

				// A wave ends only after every nest is gone; Update removes destroyed ones from
				// nests.
				while (this.nests.Count > 0) {
					yield return null;
				}
				// The pause between waves falls from 8 s at wave 0 to about 1.35 s at wave 19.
				yield return new WaitForSeconds (Mathf.Lerp (8, 1, (wave) / 20f));
				wave++;
			}
		}
		wave = 0;
		while (true) {
			// The allowed nest count rises from 3 toward 6 over 25 waves, and the spawn gap falls
			// from 10 s to 5 s over 40.
			while (nests.Count > Mathf.Lerp(3f,6f, (wave) / 25f)) {

				yield return null;
			}
			this.spawnNest ();
			yield return new WaitForSeconds (Mathf.Lerp (10f, 5f, wave / 40f));
			wave++;
		}

	}

	/// <summary>
	/// Tries up to 24 random points on the planet surface, rejecting any closer than 1.5 farm radii
	/// to a farm. If none fits, the last try is kept.
	/// </summary>
	void spawnNest() {
		EmuNest nest = Instantiate (emuNestSource);

		for (int i = 0; i < 24; i++) {
			nest.transform.rotation = UnityEngine.Random.rotation;
			nest.transform.position = nest.transform.rotation * new Vector3 (0, 1, 0) * GameController.instance.planet .radius;
			bool fit = true;
			for (int j = 0; j < FarmArea.list.Count; j++) {
				FarmArea a = FarmArea.list [j];
				// Arc length is angle/360 times the circumference, measured from the world origin,
				// which the placement above treats as the planet centre. For example, 18° on
				// radius 10 gives 0.05 × 62.83 ≈ 3.14.
				float length = (Vector3.Angle (nest.transform.position, a.transform.position) / 360) * (GameController.instance.planet.radius * 2 * Mathf.PI);
				if (length < a.radius * 1.5f) {
					fit = false;
				}
			}
			if (fit) {
				break;
			}
		}
		nests.Add(nest);
	}

	/// <summary>
	/// Score as a fraction of learningMaxScore, for example 250/1000 = 0.25. It is not clamped and
	/// can exceed 1.
	/// </summary>
	public static float getLearningCurve() {
		EmuGameController eg = instance as EmuGameController;
		return eg.score / eg.learningMaxScore;
	}

	public override void OnCountryKill(CountryBall ball, DamageData damage) {
		// Only kills with positive sin count as innocent, and the third such kill ends the game.
		if (damage.sin > 0) {
			this.innocentKill++;
			this.commonLibrary.upperTextBubble.showText (TextManager.general.GetOne( "emu_kill"),false,6);

			if (this.innocentKill >= 3) {
				MainData.gameoverType = MainData.GameOverType.PlayerDamageTooMuch;
				goGameOver ("");
			}
		
		}
	}

	/// <summary>
	/// Stamps the kill with the current time; Update expires it after killRecordTime.
	/// </summary>
	public void recordDie(Vector3 position) {
		this.kills.Add (new KillMemory () { position = position, time = Time.time });
	}
}
