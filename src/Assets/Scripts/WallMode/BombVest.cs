/*
 * A crisis held under a country ball. Once its scaled timer passes waitTime, it blows up that
 * parent ball, damages every other country ball within radius and lowers global happiness. It
 * registers with GameController in Start and unregisters when destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombVest : MonoBehaviour {


	public CrisisData data;

	public float happiness = 0.08f;
	public float damage = 5;
	public float radius = 18;
	public GameObject explosionVF;

	public float waitTime = 15;
	private float timer = 0;
	bool spoken = false;

	public float depress;
	// Use this for initialization
	void Start () {
		if (GameController.instance == null)
		{
			enabled = false;
		}
		GameController.registerCrisis(this);
	}


	private void OnDestroy()
	{
		GameController.unregisterCrisis(this);
	}

	// Update is called once per frame
	void Update ()
	{
		// The timer advances at a rate scaled by the controller's learning lerp, so waitTime is
		// not counted in plain seconds.
		timer += Time.deltaTime * GameController.instance.getLearningLerp(0.1f,1);
		// The enemy line is spoken once, two scaled units before the blast.
		if (timer > waitTime - 2 && ! spoken) {
			CountryBall cb = GetComponentInParent<CountryBall>();
			List<string> list = new List<string>();
			GameController.instance.npcSpeak.talk(GetComponentInParent<CountryBall>(), data, "enemy");
			spoken = true;
		}
		if (timer > waitTime) {
			List<string> list = TextManager.GetList(data.name, "player_fail","common");
			GameController.instance.commonLibrary.upperTextBubble.showText(list[Random.Range(0, list.Count)],false);
			CountryBall userBall = GetComponentInParent<CountryBall> ();
			foreach (CountryBall cb in CountryBall.list) {
				if (userBall != cb) {
					// Distance is measured from the carrier ball, which is skipped so it takes no
					// damage from its own blast.
					if (Vector3.Distance (userBall.transform.position, cb.transform.position) < radius) {
						cb.damage (new DamageData{ damage = damage, sender = userBall, depress = depress });
					}
				}
			}
			Instantiate (explosionVF, userBall.transform.position, userBall.transform.rotation);
			userBall.die ();
			GameController.instance.changeHappiness (-happiness);
			Destroy (GetComponentInParent<RepulsiveObject> ());
		}
	}
}
