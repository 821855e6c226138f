/*
 * A soldier unit on a spherical planet that walks along great circles, locks onto the nearest
 * hittable crisis object within an arc distance, aims its right hand at it and fires at a fixed
 * rate, and leaves a corpse when its health runs out. The field specialMove holds the running walk
 * or hit coroutine, and while it is set Update only regenerates health. setWorking must be called
 * first, because until then the unit neither searches for targets nor accepts damage.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class TrooperCountryBall : CountryBallBase,IHittable {
	public AnimationClip[] idleAnimations;
	public AnimationClip walkAnimation;
	public AnimationClip hitAnimation;
	public Vector3 gunRotation;
	public float moveSpeed = 25f;
	bool goTarget;

	private Vector3 targetPosition;
	bool working;
	public float attackRadius;
	private IHittable currentTarget;
	/// <summary>
	/// Fractional shot count; each time it passes 1, one shot fires and 1 is subtracted.
	/// </summary>
	private float gunTimer;

	public GameObject[] hitEffect;

	public float shootDamage = 0.6f;
	[System.NonSerialized]
	public float hp;
	/// <summary>
	/// Shots per second: with 6, gunTimer grows by 6 each second, so six shots; zero or less stops
	/// firing.
	/// </summary>
	public float frequency = 6;
	public float hpMax = 10;
	public float hpRecover = 1;

	/// <summary>
	/// The walk or hit coroutine in progress; null means Update may target and shoot.
	/// </summary>
	Coroutine specialMove;
	void Start()
	{
		hp = hpMax;
		GameController.instance.setHealthUI(transform,16f,true);
		_gunFire = gunFire.GetOrCreate();
	}
	public void setTarget(Vector3 target)
	{
		// Starting a walk cancels any walk or hit reaction still running.
		if (specialMove!=null) StopCoroutine(specialMove);
		specialMove = StartCoroutine(doMove(target));
	}
	public void setWorking()
	{
		working = true;
	}
		
	/// <summary>
	/// Recoil, set to 1 on each shot and brought back to 0 over half a second; it pulls the gun
	/// hand up to 2 units back.
	/// </summary>
	float reflex;
	bool idle;
	public AudioClip shootSound;

	void Update()
	{
		if (hp < hpMax)
		{
			hp += Time.deltaTime * hpRecover;
		}
		// Targeting and shooting are suspended while walking or reacting to a hit.
		if (specialMove!=
			null) return;

		var crisisObject = GameController.getCrisisList();

		// A destroyed target's interface reference is not null, so the cast to MonoBehaviour uses
		// Unity's null check to clear it.
		if (currentTarget!=null && (currentTarget as MonoBehaviour) == null) currentTarget = null;
		
		if (working == true)
		{
			
			if (currentTarget ==null || (currentTarget as MonoBehaviour) == null)
			{
				
				float minimumDistance = float.MaxValue;
				foreach (var e in crisisObject)
				{
					// Hittable components are looked up on the crisis object's parents first, and
					// on its children only when none are found.
					var objs = e.GetComponentsInParent (typeof(IHittable));
					if (objs.Length == 0) {
						objs = e.GetComponentsInChildren(typeof(IHittable));
					}
					foreach(var i in objs){
												
					// The angle in degrees becomes an arc length on the planet: with radius 100,
					// 18 degrees gives 18/360 × 628.3 ≈ 31.4.
					float distance = Vector3.Angle(i.transform.position, transform.position);
						distance = distance / 360 * (GameController.instance.planet.radius * 2 * Mathf.PI);
						if (distance < this.attackRadius)
						{
							if (distance < minimumDistance)
							{
								minimumDistance = distance;
								currentTarget = i as IHittable;
							}
						}
					}
				}
			}
			else
			{
				float distance = Vector3.Angle((currentTarget as MonoBehaviour).transform.position,transform.position);
				distance = distance/ 360 * (GameController.instance.planet.radius * 2 * Mathf.PI);
				// A kept target is dropped only once it leaves the attack radius, and a new one is
				// searched for next frame.
				if (distance > attackRadius) currentTarget = null;
			}
		}


		reflex = Mathf.MoveTowards(reflex,0,Time.deltaTime / 0.5f);

		if (currentTarget!=null){
			var target = (currentTarget as MonoBehaviour).transform;
			var collider = target.GetComponentInChildren<Collider>();
			
			var rotation = MathUtil.direction2Tangent(target.position - transform.position, transform.position);
			transform.rotation = Quaternion.LookRotation(rotation, transform.position);
			var handRight = getJoint(Joint.HandRight);
			var center = getJoint(Joint.Center);
			var gunDirection = target.position - center.position;
			// Averaging with the body's forward keeps the gun between facing straight ahead and
			// pointing exactly at the target.
			gunDirection = (gunDirection.normalized + transform.forward)/2;
			var gunlookat = Quaternion.LookRotation(gunDirection, transform.position);
			handRight.transform.rotation = gunlookat * Quaternion.Euler(gunRotation);
			handRight.transform.position = center.position + gunlookat*new Vector3(0,0,10-reflex*2);
			
			if (frequency>0)gunTimer+=Time.deltaTime*frequency;
			
			// A long frame can fire several shots: at frequency 6, a 0.5 second frame fires three.
			while (gunTimer > 1)
			{
				reflex = 1;
				gunTimer--;
				GetComponentInChildren<GunFire>().shoot();
				MusicSoundController.playSound(shootSound,0.4f);
				if(collider==null){
					Debug.Log("no collider!");
				}else{
					Ray ray;
					// The ray is aimed from the target's up direction turned up to 90 degrees
					// toward the trooper, then moved outside the collider by its squared size and
					// reversed, so it strikes the surface facing the trooper.
					ray = new Ray(collider.bounds.center, Vector3.RotateTowards(target.up, transform.position - target.position, Mathf.PI / 2, 0));
					ray = new Ray(ray.GetPoint(collider.bounds.size.sqrMagnitude), -ray.direction);

					RaycastHit hit;
					if(collider.Raycast(ray,out hit,float.MaxValue)){
						for(int i=0;i<5;i++){
							_gunFire.Emit(hit.point,hit.normal,60);
						}
					}else{
						Debug.Log("miss collider!");
					}
				}
				
				// Damage is dealt on every shot, whether or not the spark raycast found the
				// collider.
				currentTarget.damage(damageShoot);
			}
			
			idle = false;
		}
		else
		{
			// The pose is reset only on the first frame without a target.
			if (idle == false) resetPose();
			gunTimer = 0;
			idle = true;
		}
		



	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		var rot = Quaternion.FromToRotation (Vector3.up, transform.position);
		int repeat = 12;
		// attackRadius is turned back into degrees using the trooper's own distance from the
		// origin, so the circle marks the same arc as the targeting check.
		var attackRotation = Quaternion.Euler(360 * attackRadius/(transform.position.magnitude*2*Mathf.PI),0,0);
		for (int i=0;i<repeat;i++){
			var pos = rot*Quaternion.Euler(0,360*i/repeat, 0)* attackRotation *new Vector3(0,transform.position.magnitude,0);
			Vector3 pos2 = rot*Quaternion.Euler(0,360*(i+1)/repeat, 0) * attackRotation *new Vector3(0,transform.position.magnitude,0);
			Gizmos.DrawLine(pos, pos2);
		}
	}

    public SingletonGunFire gunFire;
    private SingletonGunFire _gunFire;
    public DamageData damageShoot;
    public float getHealthRate()
    {
        return hp / hpMax;
    }

    public void damage(DamageData damageData){
		if (working==false)return;
		hp -= damageData.damage;
		// Being hit by a sender with a hittable component makes that sender the new target.
		if (damageData.sender!=null)
		{
			var target = (damageData.sender as MonoBehaviour).GetComponentInChildren<IHittable>();
			if(target!=null)currentTarget = target;
		}
		
		if (hp < 0)
		{
			Instantiate(Resources.Load("Prefabs/Smoke"),transform.position + transform.up * 4,Quaternion.identity);
			
			var corpse = Instantiate(Resources.Load<Corpse>("Prefabs/Corpse"));
			print(corpse);
			// The corpse is placed on the planet surface below the unit.
			corpse.transform.position = transform.position.normalized*GameController.instance.planet.radius;
			corpse.transform.rotation = transform.rotation;
			working = false;
			Destroy(gameObject);
		}
		else
		{
			// A hit interrupts any walk, so the unit stops where it was hit.
			if (specialMove!=null) StopCoroutine(specialMove);
			specialMove = StartCoroutine(doHit());
		}
	}

	IEnumerator doMove(Vector3 target)
	{
		resetPose();
		var animation = GetComponent<Animation>();
		animation.Play(walkAnimation.name);
		animation[walkAnimation.name].speed = 2;
		yield return null;

		var lastFrameAxisRotation = Quaternion.FromToRotation(Vector3.up, transform.position);
		var targetRotation = Quaternion.FromToRotation(Vector3.up,target);
		var lastUpRotation = Quaternion.Inverse(lastFrameAxisRotation) * transform.rotation;
		var up = target;
		up.y = 0;
		var targetupRotation = Quaternion.FromToRotation(Vector3.forward,up);
		
		// Degrees per second along the surface: moveSpeed 25 on radius 100 gives 25/628.3 × 360 ≈
		// 14.3, so a 90 degree trip takes about 6.3 seconds.
		var speedRotation = moveSpeed/(GameController.instance.planet.radius * 2 * Mathf.PI)*360;
		var travelTime = Vector3.Angle(transform.position,target)/speedRotation;
		var curTime = 0f;
		bool adjustedRotation = false;
		while (curTime < travelTime)
		{
			// A step of at most 1 degree along the great circle toward the target gives the facing
			// direction.
			var direction = (Quaternion.RotateTowards(Quaternion.identity,Quaternion.FromToRotation(lastFrameAxisRotation*Vector3.up,targetRotation*Vector3.up),1)*transform.position) - transform.position;;
			curTime += Time.deltaTime;

			// Position is interpolated between the start and target rotations and projected back
			// onto the planet radius.
			var referenceTransformRotation = Quaternion.Lerp(lastFrameAxisRotation,targetRotation,curTime / travelTime);
			Quaternion nextUpRotation = Quaternion.Lerp(lastUpRotation,targetupRotation,curTime/0.5f);
			transform.rotation = MathUtil.direction2Rotation(direction, transform.position);
			transform.position = referenceTransformRotation * Vector3.up *GameController.instance.planet.radius;
			yield return null;
		}
		animation.Stop();
		resetPose();
		// Clearing specialMove lets Update resume targeting.
		specialMove = null;
	}

	IEnumerator doHit(){
		resetPose();
		var animation = GetComponent<Animation>();
		animation.Play(hitAnimation.name);
		while(animation.IsPlaying(hitAnimation.name))yield return null;
		specialMove = null;
	}

}
