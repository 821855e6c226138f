/*
 * Runs a placed restaurant. It pops in with a scale tween, adds happiness every frame, and can be
 * damaged and destroyed, leaving smoke. Every foodAddPeriod seconds it gives a random food to a
 * random country ball from the list getInnocentList returns.
 */
using DG.Tweening;
using UnityEngine;

public class McFreedom : MonoBehaviour , IHittable
{
	public int hpMax = 20;
	float hp;
	public float happinessPerSecond;
	public float foodAddPeriod = 5;
	public ObjectData[] foodList;

	float foodAddTime;
	public void damage(DamageData damageData)
	{
		FlashEffect.create(this.gameObject, 0.5f);
		// Once hp reaches zero or below, it spawns smoke 4 units above the object and destroys it.
		hp -= damageData.damage;
		if (hp <= 0)
		{
			Instantiate(Resources.Load("Prefabs/Smoke"),
				transform.position + transform.up * 4, Quaternion.identity);
			Destroy(gameObject);
		}
	}
	// Use this for initialization
	void Start ()
	{
		GameController.instance.setHealthUI(transform, 25, true);
		transform.localScale = Vector3.zero;
		transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
		hp = hpMax;
	}
	
	// Update is called once per frame
	void Update ()
	{
		GameController.instance.changeHappiness(happinessPerSecond * Time.deltaTime);

		foodAddTime += Time.deltaTime;
		if(foodAddTime > foodAddPeriod)
		{
			// The timer resets to zero even when no country ball is available, so the next try
			// waits a full period.
			foodAddTime = 0;
			var list = CountryBall.getInnocentList();
			if(list.Count > 0)
			{
				var target = list[Random.Range(0, list.Count)];

				TempData.current.mcFreedomRecord++;
				target.setObject(foodList[Random.Range(0, foodList.Length)]);
			}
		}
	}
	public float getHealthRate()
	{
		// hp is a float, so this divides as floats. For example, 15 of 20 gives 0.75.
		return hp / hpMax;
	}
}
