/*
 * Runs the wall-defence mode. After an optional tutorial, it spawns plain or money-carrying
 * immigrant country balls, UFOs and cannons near the bottom pole by weighted random choice. The
 * weights and spawn intervals come from difficulty curves read at the elapsed-time learning
 * offset. Money carriers that arrive restore wall HP through richReach, and damage comes in
 * through changeHealth. The game ends when the wall or the US ball's health reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class WallGameController : GameController
{
	public UILibrary uiLibrary;
	[System.Serializable]
	public class UILibrary
	{
		public Text scoreText;
		public WallBar wallBar;
	}

	public float wallHpMax = 50;
	public float wallHpAdd = 1;
	public WalledUSABall us;
	public ObjectData[] cashEquips;
	public float invadeAngle = 25f;

	public Renderer wallRenderer;
	private float wallHp;
	private float lastDamageTime = -999;
	private int spawnNumber = 0;
	public float spawnAngle = 32f;

	public SombreroUFO ufoSource;
	public MexicanCannon cannonSource;

	[System.Serializable]
	public class DifficultySetting
	{
		public AnimationCurve spawnTimeCurve;
		public AnimationCurve walkSpeedCurve;
		public AnimationCurve moneySpawnCurce;
		public AnimationCurve ufoSpawnCurce;
		public AnimationCurve cannonSpawnCurce;
		public float learningCurveDuration = 60;
	}


	public DifficultySetting difficultySetting;

	protected override void Start()
	{
		base.Start();
		// This is a static flag set for this mode, so OnDestroy clears it again.
		CountryBall.avoidCorpse = true;

		wallHp = wallHpMax;

		destructionSound.volume = MusicSoundController.soundVolume;

		availableWeapons = new PlayerWeapon[MainData.weaponSelectedList.Count];
		for (int i = 0; i < MainData.weaponSelectedList.Count; i++)
		{
			// Each selected weapon is instantiated as a new object, and its use is reported as an
			// analytics event tagged with the mode.
			availableWeapons[i] = Instantiate(MainData.weaponSelectedList[i].entity);
			Analytics.CustomEvent("use_weapon", new Dictionary<string, object>
			{
				{"mode", gameID },
				{"weapon", MainData.weaponSelectedList[i].name }
			});
		}
		commonLibrary.bottomWeaponPanel.setWeapons(availableWeapons);
		switchWeapon(0);

		StartCoroutine("doGameProcess");

		if (MusicSoundController.soundVolume > 0)
		{
			ufoAudio.Play();
		}
		StartCoroutine("clearCheat");
	}

	IEnumerator clearCheat()
	{
		DamageData cheatDamage = new DamageData();
		cheatDamage.damage = 0.5f;
		cheatDamage.sender = this;
		while (true)
		{

			// Once a second, every Objects-layer collider within cheatClearRadius of the bottom
			// pole takes 0.5 damage if its parents include an Ally and an IHittable.
			Collider[] colliders = Physics.OverlapSphere(Vector3.down * GameController.instance.planet.radius, cheatClearRadius, 1 << LayerMask.NameToLayer("Objects"));
			foreach (Collider c in colliders)
			{
				var component = c.GetComponentInParent(typeof(IHittable)) as IHittable;
				if (component != null && c.GetComponentInParent<Ally>())
				{
					component.damage(cheatDamage);
				}
			}
			yield return new WaitForSeconds(1);
		}

	}
	public float cheatClearRadius = 60;
	private float gameTime = 0;


	void Update()
	{
		if (isGameOver)
		{
			return;
		}
		base.Update();
		// For two seconds after the last damage the sound plays. It stays at full volume for the
		// first second and then fades linearly, so 1.5 s after a hit the clamp gives half of
		// soundVolume.
		if (Time.time - lastDamageTime < 2)
		{
			if (MusicSoundController.soundVolume > 0)
			{
				if (!destructionSound.isPlaying) destructionSound.Play();
				destructionSound.volume = Mathf.Clamp01(2 - (Time.time - lastDamageTime)) * MusicSoundController.soundVolume;
			}
			if (!destructionDustEffect.isPlaying && MainData.settingData.downgradeGraphic == false)
			{
				destructionDustEffect.Play();
			}
		}
		else
		{
			if (MusicSoundController.soundVolume > 0)
			{
				if (destructionSound.isPlaying)
				{
					destructionSound.Stop();
				}
			}
			if (destructionDustEffect.isPlaying)
			{
				destructionDustEffect.Stop();
			}
		}

		// _Destruction runs from 0 at full HP to 1 at zero HP.
		wallRenderer.material.SetFloat("_Destruction", 1 - wallHp / wallHpMax);
		// In debug builds, hotkeys spawn a country, a money carrier, a UFO or a cannon.
		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.A))
		{
			spawnCountry();
		}
		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.D))
		{
			spawnCountry(true);
		}
		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.S))
		{
			spawnUFO();
		}
		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F))
		{
			spawnCannon();
		}

		uiLibrary.wallBar.value = wallHp / wallHpMax;
		uiLibrary.wallBar.reducing = Time.time - lastDamageTime < 0.5f;
		gameTime += Time.deltaTime;

		if (us.getHealthRate() <= 0)
		{
			MainData.gameoverType = MainData.GameOverType.YouKillUS;
			goGameOver(string.Empty);
		}
		if (ufoAudio.isPlaying)
		{
			if (SombreroUFO.list.Count > 0)
			{
				// Volume follows the UFO with the smallest angle to the camera position: 1 at 30°
				// or less, 0.3 at 180°. For example, 105° gives a lerp factor of 0.5 and a volume
				// of 0.65.
				float angle = 180;
				foreach (SombreroUFO u in SombreroUFO.list)
				{
					float ang = Vector3.Angle(u.transform.localPosition, Camera.main.transform.position);
					if (ang < angle)
						angle = ang;
				}
				ufoAudio.volume = Mathf.Lerp(1.0f, 0.3f, (angle - 30) / 150);
			}
			else
			{
				ufoAudio.volume = 0;
			}
		}
		upperPanel.score.text = score.ToString("000000");

	}
	private void spawnCannon()
	{
		MexicanCannon cannon = Instantiate(cannonSource);
		cannon.transform.parent = transform;
		// Euler(spawnAngle, yaw, 0) applied to down gives a point spawnAngle degrees from the
		// bottom pole at a random longitude. UFOs and cannons sit at 0.9 of the planet radius, and
		// the rotation points their local up away from the centre.
		Vector3 spawnPos = (Quaternion.Euler(spawnAngle, Random.Range(0f, 360f), 0) * Vector3.down) * GameController.instance.planet.radius * 0.9f;

		cannon.transform.position = spawnPos;
		cannon.transform.rotation = Quaternion.FromToRotation(Vector3.up, spawnPos);
	}
	private void spawnUFO()
	{
		SombreroUFO ufo = Instantiate(ufoSource);
		ufo.transform.parent = transform;
		Vector3 spawnPos = (Quaternion.Euler(spawnAngle, Random.Range(0f, 360f), 0) * Vector3.down) * GameController.instance.planet.radius * 0.9f;

		ufo.transform.position = spawnPos;
		ufo.transform.rotation = Quaternion.FromToRotation(Vector3.up, spawnPos);
	}



	private void spawnCountry(bool withMoney = false)
	{
		CountryBall cb = Instantiate(commonLibrary.countrySource);

		cb.transform.parent = transform;
		// One spawn in five picks from the high-chance list. Otherwise it picks from
		// MainData.countryList after removing the exceptions.
		if (Random.value < 0.2f)
			cb.setCountry(highChanceCountrys[Random.Range(0, highChanceCountrys.Length)]);
		else
		{
			List<CountryData> countries = new List<CountryData>();
			countries.AddRange(MainData.countryList);
			foreach (CountryData c in exceptionsCountrys)
			{
				countries.Remove(c);
			}
			cb.setCountry(countries[Random.Range(0, countries.Count)]);
		}
		cb.name = cb.getCountry().name;
		ImmigrantBehaviour immi = Instantiate(immigrantSource);
		immi.transform.SetParent(cb.transform);
		immi.transform.localPosition = Vector3.zero;

		Vector3 spawnPos = (Quaternion.Euler(spawnAngle, Random.Range(0f, 360f), 0) * Vector3.down) * GameController.instance.planet.radius;
		cb.updateAnimation();
		cb.transform.position = spawnPos;
		cb.transform.rotation = Quaternion.FromToRotation(Vector3.up, spawnPos);
		// Money carriers are flagged on the immigrant and get a random money equip plus a particle
		// model 5 units above the ball.
		if (withMoney)
		{
			immi.money = true;
			cb.setObject(moneyEquips[Random.Range(0, moneyEquips.Length)]);
			GameObject model = Instantiate(moneyParticle);
			model.transform.parent = cb.transform;
			model.transform.localPosition = new Vector3(0, 5, 0);
			model.transform.localEulerAngles = new Vector3(-90, 0, 0); ;
		}
	}
	public void richReach(ImmigrantBehaviour immigrant)
	{
		if (isGameOver)
		{
			return;
		}
		// The whole carrier ball is removed. The wall then regains wallHpAdd, capped at wallHpMax,
		// and the investment count rises.
		Destroy(immigrant.GetComponentInParent<CountryBallBase>().gameObject);
		if (MusicSoundController.soundVolume > 0)
			MusicSoundController.playSound(moneySound, 1);
		Instantiate(moneyEffect, immigrant.transform.position, Quaternion.identity);

		wallHp = Mathf.Min(wallHp + wallHpAdd, wallHpMax);
		TempData.current.investmentRecord++;
	}
	public bool devSkipTutor = false;

	private void OnDrawGizmosSelected()
	{
		// Draws the spawn ring around the bottom pole and the invade ring around the top pole,
		// each as 24 segments, plus the cheat-clear sphere.
		for (int i = 0; i < 24; i++)
		{
			Vector3 from = (Quaternion.Euler(spawnAngle, 360 * (i + 0) / 24, 0) * Vector3.down) * GameController.instance.planet.radius;
			Vector3 to = (Quaternion.Euler(spawnAngle, 360 * (i + 1) / 24, 0) * Vector3.down) * GameController.instance.planet.radius;

			Gizmos.DrawLine(from, to);

			from = (Quaternion.Euler(invadeAngle, 360 * (i + 0) / 24, 0) * Vector3.up) * GameController.instance.planet.radius;
			to = (Quaternion.Euler(invadeAngle, 360 * (i + 1) / 24, 0) * Vector3.up) * GameController.instance.planet.radius;

			Gizmos.DrawLine(from, to);
		}
		Gizmos.DrawWireSphere(Vector3.down * GameController.instance.planet.radius, cheatClearRadius);
	}

	public CountryData[] highChanceCountrys;
	public CountryData[] exceptionsCountrys;

	/// <summary>
	/// The argument is added to wallHp as raw HP and is not scaled by wallHpMax. A negative value
	/// stamps lastDamageTime, which drives the sound, dust and bar animation.
	/// </summary>
	public void changeHealth(float percentage)
	{
		if (isGameOver)
		{
			return;
		}
		if (percentage < 0)
		{
			lastDamageTime = Time.time;
		}
		wallHp += percentage;
		if (wallHp > wallHpMax)
			wallHp = wallHpMax;
		if (wallHp <= 0)
		{
			MainData.gameoverType = MainData.GameOverType.WallDestroy;
			goGameOver(string.Empty);
		}
	}

	IEnumerator doGameProcess()
	{
		// The tutorial is skipped only when devSkipTutor is set and the game runs in the editor.
		// Each line shows for 6 s with 8 s between lines, and a 4 s pause follows the last one.
		if (!(devSkipTutor && Application.isEditor))
		{
			var tutorList = TextManager.general.GetList("tutor_wall");
			for (int i = 0; i < tutorList.Count; i++)
			{
				if (i < tutorList.Count - 1)
				{
					commonLibrary.upperTextBubble.showText(tutorList[i], false, 6f);
					yield return new WaitForSeconds(8);
				}
				else
				{
					commonLibrary.upperTextBubble.showText(tutorList[i], false, 6f);
				}
			}
			yield return new WaitForSeconds(4);
		}



		while (true)
		{
			float[] weight = { difficultySetting.moneySpawnCurce.Evaluate(getLearningOffset()),
			difficultySetting.ufoSpawnCurce.Evaluate(getLearningOffset()),difficultySetting.cannonSpawnCurce.Evaluate(getLearningOffset()),1};
			float totalWeight = 0;
			for (int i = 0; i < weight.Length; i++)
			{
				totalWeight += weight[i];
			}

			// The fourth weight, fixed at 1, is the plain immigrant. With weights 0.5, 0.25, 0.25
			// and 1 the total is 2. A roll of 0.6 minus 0.5 leaves 0.1, which is under 0.25, so a
			// UFO spawns.
			float value = Random.Range(0, totalWeight);
			if (value < weight[0])
			{
				spawnCountry(true);
			}
			else
			{
				value = value - weight[0];
				if (value < weight[1])
				{
					spawnUFO();
				}
				else
				{
					value = value - weight[1];
					if (value < weight[2])
					{
						spawnCannon();
					}
					else
					{
						value = value - weight[2];
						spawnCountry(false);
					}
				}
			}




			// The next spawn waits for the spawn-time curve read at the current learning offset.
			yield return new WaitForSeconds(difficultySetting.spawnTimeCurve.Evaluate(getLearningOffset()));
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		CountryBall.avoidCorpse = false;
	}

	public AudioSource destructionSound;
	public ParticleSystem destructionDustEffect;
	public AudioClip moneySound;

	public GameObject moneyParticle;
	public GameObject moneyEffect;
	public ObjectData[] moneyEquips;
	public ImmigrantBehaviour immigrantSource;
	public virtual float getLearningOffset()
	{
		// Elapsed play time over learningCurveDuration, so 30 s of a 60 s duration gives 0.5.
		// gameTime stops advancing at game over because Update returns early.
		return gameTime / difficultySetting.learningCurveDuration;
	}
	public AudioSource ufoAudio;
}
