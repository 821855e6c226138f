/*
 * Lets the player place one McFreedom restaurant by tapping the planet, with a cooldown that runs
 * only after the restaurant is gone. While the restaurant exists it raises happiness, and an
 * obesity value climbs toward 1 over obesityGainTime seconds. Obesity fattens a country ball
 * through a shader value and scale, and pushes its table outward. Without the restaurant, obesity
 * falls over obesityLoseTime seconds and the cooldown runs down. Holding full obesity for
 * dyingTime seconds ends the game. Start must find the drinkUSParent object, its table and ball
 * before Update can run.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class McFreedomSystem : PlayerWeapon
{
	public McFreedom restaurantSource;
	McFreedom restaurant;
	public float coolDownDuration = 15;
	float coolDown;
	public Shader obesityShader;
	Material obesityMaterial;
	public AudioClip tapSound;
	public GameObject drinkUS;
	public Vector3 drinkUSpos;
	public Vector3 drinkUSRot;
	public string drinkUSParent;
	GameObject currentDrink;
	Transform parent;
	Transform table;
	Vector3 tableOriPos;
	CountryBallBase usBall;
	float obesity;
	public float obesityGainTime = 60;
	public float obesityLoseTime = 30;
	public float dyingTime = 3;
	float dyingTimer;

	[Range(0,1)]
	public float happinessPerSecond = 0.1f;

	public string[] speech = new string[] { "You're lovin' it!" , "We do freedom right!" };
	public string[] speechFail = new string[] { "One McFreedom Only" };
	// Use this for initialization
	void Start ()
	{
		parent = GameObject.Find(drinkUSParent).transform;
		table = parent.Find("table");
		tableOriPos = table.localPosition;
		usBall = parent.GetComponentInChildren<CountryBallBase>();
		var face = usBall.GetComponentInChildren<SkinnedMeshRenderer>();
		var originMaterial = face.sharedMaterials[0];
		// The face gets a new material using obesityShader, with the original's properties copied,
		// so only this instance receives the _Obesity value.
		obesityMaterial = new Material(obesityShader);
		obesityMaterial.CopyPropertiesFromMaterial(originMaterial);
		face.material = obesityMaterial;
	}


	public override void onEarthTap(BaseEventData baseEvent)
	{
		var eventData = baseEvent as PointerEventData;
		if (eventData.dragging)
		{
			return;
		}
		// A tap while cooling down and with no restaurant only plays the fail sound.
		if (!restaurant && getProgress() < 1)
		{
			MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap, 1);
			return;
		}
		if (restaurant)
		{
			GameController.instance.commonLibrary.upperTextBubble.showText(
				speechFail[Random.Range(0, speechFail.Length)], false);
			return;
		}
		else if (Random.value < 0.6f)
		{
			// When placement goes ahead, a speech line is shown first: 60% from the US list,
			// otherwise from the common lines plus the avatar country's. The line appears even if
			// the ground raycast below misses.
			var usaList = TextManager.GetList(data.name, "united_state_america");
			GameController.instance.commonLibrary.upperTextBubble.showText(
			usaList[Random.Range(0, usaList.Count)], false
			);
		}
		else
		{
			var groupList = TextManager.GetList(data.name, "common");
			var localList = TextManager.GetList(data.name, MainData.avatarCountry.name);
			if (localList != null)
			{
				groupList.AddRange(localList);
			}
			GameController.instance.commonLibrary.upperTextBubble.showText(
				groupList[Random.Range(0, groupList.Count)],
				true
			);
		}


		RaycastHit hitInfo;
		if (raycastGround(eventData.pressPosition, out hitInfo))
		{
			MusicSoundController.playSound(tapSound, 1);
			restaurant = createTapEffect(restaurantSource.gameObject, hitInfo).GetComponent<McFreedom>();
			// The cooldown is armed here, but Update counts it down only once the restaurant has
			// been destroyed.
			coolDown = coolDownDuration;
			currentDrink = GameObject.Instantiate(drinkUS);
			currentDrink.transform.SetParent(table);
			// The drink starts 15 units above its spot and drops into place over half a second.
			currentDrink.transform.localPosition = drinkUSpos + new Vector3(0, 15, 0);
			currentDrink.transform.DOLocalMove(drinkUSpos, 0.5f).SetEase(Ease.Linear);
			currentDrink.transform.localEulerAngles = drinkUSRot ;

			foreach(var i in currentDrink.GetComponentsInChildren<Transform>())
			{
				// Every child of the drink is moved to the parent's layer, so the whole drink is
				// on the same layer as the rest of that scene group.
				i.gameObject.layer = parent.gameObject.layer;
			}
		}
	}


	// Update is called once per frame
	void Update()
	{
		// A destroyed restaurant tests false here, which frees the drink and starts the cooldown.
		if (restaurant)
		{
			GameController.instance.happiness  += happinessPerSecond * Time.deltaTime;
		}
		else
		{
			if (currentDrink)
			{
				GameObject.Destroy(currentDrink);
			}
			if (coolDown > 0)
			{
				coolDown -= Time.deltaTime;
			}
		}

		if (restaurant)
		{
			// Obesity rises by deltaTime over obesityGainTime each frame. With 60 seconds, it
			// takes a minute of the restaurant standing to reach 1.
			obesity = Mathf.MoveTowards(obesity, 1, Time.deltaTime / obesityGainTime);
		}
		else
		{
			obesity = Mathf.MoveTowards(obesity, 0, Time.deltaTime / obesityLoseTime);
		}
		obesityMaterial.SetFloat("_Obesity", obesity * 5.6f);
		// Scale is reset from obesity every frame, from 1 up to 1.3, so the random jitter added
		// below never builds up.
		usBall.transform.localScale = Vector3.one * ( 1 + obesity * 0.3f);

		if (obesity >= 1)
		{
			dyingTimer += Time.deltaTime;
			if(dyingTimer > dyingTime)
			{
				MainData.gameoverType = MainData.GameOverType.Obesity;
				GameController.instance.goGameOver(string.Empty);
			}
			usBall.transform.localScale += new Vector3(Random.value, Random.value, Random.value) * 0.1f;
		}
		else
		{
			dyingTimer = 0;
		}
		// The table moves away from its parent's origin in step with the ball's growth. At obesity
		// 0.5 it sits at 1.15 times its original local position.
		table.localPosition = tableOriPos * (1 + obesity * 0.3f);
	}
	public override float getProgress()
	{
		// With coolDownDuration 15 and 6 seconds left, this gives 0.6. Taps succeed only once it
		// reaches 1.
		return 1 - coolDown / coolDownDuration;
	}
}
