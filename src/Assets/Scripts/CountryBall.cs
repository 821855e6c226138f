/*
 * Drives one ball character on a spherical planet centred at the origin. While enabled, each ball
 * sits in a shared static list and runs exactly one behaviour coroutine at a time, held in
 * currentCoroutine. Each behaviour ends by calling doNextAction, which picks the next one by
 * weighted random, with AdditionalAI children adding choices and animation clips. damage() runs
 * hits through IHitFilter children, may interrupt the current behaviour unless actionLock is set,
 * lowers hp, and below hpRealDeath starts die and goDie. Update slowly restores hp, and setFace
 * picks eye textures from hp and happiness through a shared texture cache.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;


public class CountryBall : CountryBallBase, IHittable {
	/// <summary>
	/// Enabled balls only: OnEnable adds and OnDisable removes, and doWander scans it for
	/// neighbours.
	/// </summary>
	public static List<CountryBall> list = new List<CountryBall>();
	/// <summary>
	/// Keyed by resource path; LoadFromResources fills an entry on first request, so each face
	/// texture is loaded once per path.
	/// </summary>
	protected static Dictionary<string, Texture2D> faceCache = new Dictionary<string, Texture2D>();

	public class Action {
		public bool skippable = false;
		public Dictionary<string, object> data = new Dictionary<string, object>();
		public string func;

		private Action () {
		}
	}

	[System.Serializable]
	public class Animations {
		public AnimationClip[] idleAnimations;
		public AnimationClip walkAnimation;
		public AnimationClip jumpAnimation;
		public AnimationClip pressAnimation;
		public AnimationClip hitAnimation;
	}

	public Animations animations;

	/// <summary>
	/// Builds a fresh list each call, so callers may change it without touching the shared list.
	/// </summary>
	public static List <CountryBall> getInnocentList () {
		List <CountryBall> innocentList = new List <CountryBall> ();
		foreach (var i in CountryBall.list) {
			if (i.isInnocent ()) innocentList.Add (i);
		}
		return innocentList;
	}

	public bool isInnocent () {
		// GetComponentInChildren also checks this object, so a RepulsiveObject or ZombieBehaviour
		// on the ball itself makes it non-innocent.
		if (GetComponentInChildren<RepulsiveObject> ()) return false;
		if (GetComponentInChildren<ZombieBehaviour> ()) return false;
		return true;
	}


	protected override void Awake () {
		base.Awake ();
		// A new ball starts at full health, and its clip set is synced before OnEnable starts the
		// first action.
		hp = 1f;
		updateAnimation ();
	}

	void Update () {
		// With hpRecoverTime 10, hp rises 0.1 per second, so -0.3 climbs back to 1 in 13 s;
		// MoveTowards never passes 1.
		hp = Mathf.MoveTowards (hp, 1, Time.deltaTime / hpRecoverTime);

		// While flying, spins the "bottom" child about the point "center" by up to 360 degrees per
		// second, rotating both its rotation and its offset from that pivot so it turns in place.
		if (freeFalling) {
			var bottom = transform.Find ("bottom");
			var center = bottom.Find ("center");
			var innerAxis = transform.InverseTransformPoint (center.position);
			var delta = Quaternion.RotateTowards (Quaternion.identity, freeFallingRotation, 360 * Time.deltaTime);
			bottom.localRotation = delta * bottom.localRotation;
			bottom.localPosition = (delta * (bottom.localPosition - innerAxis) + innerAxis);
		}
		// A negative dot means local up points into the planet, so up is realigned with the
		// outward radial direction; in the editor this correction is skipped.
		if (Vector3.Dot(transform.up, transform.position) < 0) {
			if (Application.isEditor) return;
			transform.up = transform.position;
		}
	}

	void OnEnable () {
		list.Add (this);
		// Starting doWait begins the behaviour loop, and storing the handle lets doNextAction and
		// damage stop it later.
		currentCoroutine = StartCoroutine ("doWait");
	}

	void OnDisable () {
		list.Remove (this);
	}

	/// <summary>
	/// Syncs the Animation component with the clips this ball needs: wanted clips missing from it
	/// are added by name, and clips no longer wanted are removed. Removal is collected first so the
	/// component is not changed while it is being enumerated.
	/// </summary>
	public void updateAnimation () {
		var requestClips = new List <AnimationClip> ();
		var removeClips = new List <AnimationClip> ();
		requestClips.AddRange (animations.idleAnimations);
		if (animations.walkAnimation) requestClips.Add (animations.walkAnimation);
		if (animations.jumpAnimation) requestClips.Add (animations.jumpAnimation);
		if (animations.pressAnimation) requestClips.Add (animations.pressAnimation);
		if (animations.hitAnimation) requestClips.Add (animations.hitAnimation);

		foreach (var i in GetComponentsInChildren <AdditionalAI> (true)) {
			i.addAnimation (this, requestClips);
		}

		var animation = GetComponent <Animation> ();
		foreach (AnimationState i in animation) {
			// A clip already present is struck from the request list, so it is not added a second
			// time.
			if (requestClips.Contains (i.clip)) requestClips.Remove (i.clip);
			else removeClips.Add (i.clip);
		}

		foreach (var i in requestClips) {
			animation.AddClip (i, i.name);
		}
		foreach (var i in removeClips) {
			animation.RemoveClip (i);
		}

	}

	/// <summary>
	/// Drops RepulsiveObject components tied to an item of the same slot type, or all item-tied
	/// ones when the new item is Full. Clips are then re-synced so AdditionalAI children can
	/// request clips again.
	/// </summary>
	public new virtual void setObject (ObjectData data) {
		foreach (var i in GetComponents <RepulsiveObject> ()) {
			if (i.relative is ObjectData) {
				var d = i.relative as ObjectData;
				if (d.objectType == data.objectType || data.objectType == ObjectData.ObjectType.Full) {
					Destroy (i);
				}
			}
		}
		base.setObject (data);
		updateAnimation ();
	}

	public virtual new void removeObject (ObjectData.ObjectType objectType) {
		ObjectData destroying = null;
		// A Full decoration is the default target; a Decoration or Tool request then picks that
		// slot's item instead.
		if (decoration && decoration.objectType == ObjectData.ObjectType.Full) {
			destroying = decoration;
		}
		if (objectType == ObjectData.ObjectType.Decoration) {
			destroying = decoration;
		} else if (objectType == ObjectData.ObjectType.Tool) {
			destroying = toolInHand;
		}
		foreach (var i in GetComponents <RepulsiveObject> ()) {
			// When nothing is picked, destroying is null and the "is ObjectData" test fails for
			// every component, so none are removed.
			if (i.relative is ObjectData && i.relative == destroying) {
				Destroy (i);
			}
		}
		base.removeObject (objectType);
	}

	public void doNextAction () {
		// Clears every state an interrupted behaviour may have left: the lock, the running
		// coroutine, the flight spin and the pose.
		actionLock = false;
		if (currentCoroutine != null) StopCoroutine (currentCoroutine);
		freeFalling = false;
		resetPose ();

		var actions = new List <RandomChoice> ();

		// Below zero the only built-in choice is playing dead; AdditionalAI children can still add
		// or change choices.
		if (hp < 0) {
			actions.Add (new RandomChoice { name = "doPlayDead", weight = 1 });
		} else {
			actions.Add (new RandomChoice { name = "doIdle", weight = 1 });
			actions.Add (new RandomChoice { name = "doWait", weight = 0.5f });
			actions.Add (new RandomChoice { name = "doRotate", weight = 0.8f });
			actions.Add (new RandomChoice { name = "doWander", weight = 1f });
		}

		foreach (var i in GetComponentsInChildren <AdditionalAI> (true)) {
			i.decideAI (this, actions);
		}

		{
			// Only choices with the highest permission survive, ties included, so one
			// high-permission AI choice overrides all the built-in ones.
			var topPermission = 0f;
			foreach (var i in actions) {
				if (i.permission > topPermission) topPermission = i.permission;
			}
			for (var i = 0; i < actions.Count; i++) {
				if (actions [i].permission != topPermission) {
					actions.RemoveAt (i);
					// Steps back after RemoveAt, because the next item has shifted into this
					// index.
					i--;
				}
			}
		}
		var sum = 0f;
		foreach (var i in actions) {
			sum += i.weight;
		}

		// Roulette pick: with weights 1, 0.5, 0.8 and 1 the sum is 3.3; rv 1.2 drops to 0.2 after
		// doIdle and -0.3 after doWait, so doWait runs.
		var rv = UnityEngine.Random.Range ( 0, sum );
		RandomChoice nextFunc = null;
		foreach (var i in actions) {
			rv -= i.weight;
			if (rv <= 0) {
				nextFunc = i;
				break;	
			}
		}

		if (nextFunc.name == "doIdle") {
			currentCoroutine = StartCoroutine ("doIdle");
		} else if (nextFunc.name == "doRotate") {
			currentCoroutine = StartCoroutine ("doRotate");
		} else if (nextFunc.name == "doWander") {
			currentCoroutine = StartCoroutine ("doWander");
		} else if (nextFunc.name == "doPlayDead") {
			currentCoroutine = StartCoroutine ("doPlayDead");
		} else if (nextFunc.data is AdditionalAI) {
			currentCoroutine = (nextFunc.data as AdditionalAI).doAction (this);
		} else {
			currentCoroutine = StartCoroutine ("doWait");
		}
	}

	IEnumerator doPlayDead () {
		test = "doPlayDead";
		// Shows the dead face each frame until Update has raised hp above zero.
		while (hp <= 0) {
			setFace (null);
			yield return null;
		}
		doNextAction ();
	}

	IEnumerator doWait () {
		test = "doWait";
		yield return new WaitForSeconds (UnityEngine.Random.Range (0.5f, 1.2f));
		doNextAction ();
	}

	IEnumerator doIdle () {
		test = "doIdle";
		// The int Range excludes its upper bound, so any idle clip can be picked and the index
		// stays in range.
		GetComponent <Animation> ().Play (animations.idleAnimations [UnityEngine.Random.Range (0, animations.idleAnimations.Length)].name);
		while (GetComponent <Animation> ().isPlaying) {
			yield return null;
		}
		doNextAction ();
	}

	IEnumerator doRotate () {
		test = "doRotate";
		GetComponent <Animation> ().Play (animations.jumpAnimation.name);
		var delayTimer = animations.jumpAnimation.length;
		// Random turn about the ball's own up axis, taken over the length of the jump clip.
		var faceQ = transform.rotation * Quaternion.Euler (0, UnityEngine.Random.Range (0, 360), 0);
		var lastQangle = Quaternion.Angle (faceQ, transform.rotation);
		while (delayTimer > 0) {
			delayTimer -= Time.deltaTime;
			// The step is the whole angle divided by the time left, so it speeds up near the end;
			// the Max keeps the divisor from reaching zero, and RotateTowards stops at the target.
			transform.rotation = Quaternion.RotateTowards (transform.rotation, faceQ, lastQangle / Mathf.Max (delayTimer, Time.deltaTime) * Time.deltaTime);
			yield return null;
		}
		while (GetComponent <Animation> ().isPlaying) {
			yield return null;
		}
		doNextAction ();
	}

	IEnumerator doWander () {
		test = "doWander";
		GetComponent <Animation> ().Play (animations.walkAnimation.name);
		var delayTimer = animations.walkAnimation.length;
		// Splits the rotation into a surface frame (up toward the ball's radial direction) and a
		// heading within that frame, so they can be blended apart.
		var prevRotation = Quaternion.FromToRotation (Vector3.up, transform.position);
		var innerRotation = Quaternion.Inverse (prevRotation) * transform.rotation;
		// Tilts the frame up to 90 degrees on x and z to choose a destination; walkDuration is the
		// tilt angle over 10, so a 45 degree tilt walks for 4.5 s.
		var randomV3 = new Vector3 (UnityEngine.Random.Range (-90, 90), 0, UnityEngine.Random.Range (-90, 90));
		var randomQ = Quaternion.Euler (randomV3);
		var postRotation = prevRotation * randomQ;
		// The horizontal part of the tilted up vector is the travel heading in the local frame,
		// and innerQ turns forward toward it.
		var randomPos = randomQ * Vector3.up;
		randomPos.y = 0;
		var innerQ = Quaternion.FromToRotation (Vector3.forward, randomPos);
		var walkDuration = Quaternion.Angle (Quaternion.identity, randomQ) / 10;
		var timer = 0f;
		var stop = false;
		while (timer < walkDuration) {
			test = "doWander " + timer / walkDuration;
			testRotation = new Quaternion[] {prevRotation, innerRotation, randomQ, innerQ};
			testVector3 = new Vector3[] {randomV3, randomPos};
			// Travel direction, estimated by turning the current position 1 degree toward the
			// destination's radial direction.
			var dir = (Quaternion.RotateTowards (
				Quaternion.identity,
				Quaternion.FromToRotation (
					prevRotation * Vector3.up,
					postRotation * Vector3.up
				),
				1f
			) * transform.position - transform.position).normalized;
			foreach (var i in CountryBall.list) {
				if (i == this) continue;
				if (Vector3.Distance (i.transform.position, transform.position) < 12f) {
					// Stops when another ball is within 12 units and roughly ahead, meaning the
					// cosine of the angle to it is above 0.2.
					if (Vector3.Dot ((i.transform.position - transform.position).normalized, dir) > 0.2f) {
						stop = true;
						break;
					}
				}
			}
			if (stop) break;

			timer += Time.deltaTime;

			var r1 = Quaternion.Lerp (prevRotation, postRotation, timer / walkDuration);
			// Lerp clamps t, so the heading finishes turning to innerQ within the first half
			// second while the frame keeps moving.
			var r2 = Quaternion.Lerp (innerRotation, innerQ, timer / 0.5f);
			transform.rotation = r1 * r2;
			// Holds the ball on the surface at planet radius along the blended radial direction.
			transform.position = r1 * Vector3.up * GameController.instance.planet.radius;
			yield return null;
		}
		// The walk can end before the clip, so this waits for the clip before choosing again.
		while (GetComponent <Animation> ().isPlaying) {
			yield return null;
		}
		doNextAction ();
	}
		
	IEnumerator doShock () {
		test = "doShock";
		// Jitters up to 10 degrees of yaw around the starting rotation for 10 s; actionLock stays
		// off, so a new hit can interrupt it.
		var shockTimer = 10f;
		resetPose ();
		var startRotation = transform.rotation;
		setFace (Resources.Load<Texture2D> ("eyes/shocked"));
		while (shockTimer > 0) {
			shockTimer -= Time.deltaTime;
			transform.rotation = startRotation * Quaternion.Euler (0, UnityEngine.Random.Range (-10, 10), 0);
			yield return null;
		}
		doNextAction ();
	}

	IEnumerator doBounceOut (DamageData damage) {
		test = "doBounceOut";
		// actionLock stops damage from restarting the behaviour, and freeFalling makes damage
		// return at once and makes Update spin the body.
		actionLock = true;
		freeFalling = true;
		freeFallingRotation = Quaternion.FromToRotation (Vector3.up, Quaternion.Euler (0, UnityEngine.Random.Range (0f, 360f), 0) * Vector3.forward);
		setFace (Resources.Load<Texture2D> ("eyes/shocked"));
		var prevRotation = Quaternion.FromToRotation (Vector3.up, transform.position);
		var innerRotation = Quaternion.Inverse (prevRotation) * transform.rotation;
		// Both arc size and flight time scale with the push: a magnitude of 10 gives a 72 degree
		// arc over the planet that lasts 2.5 s.
		var flyAngle = damage.direction.magnitude * 7.2f;
		var flyDuration = damage.direction.magnitude * 0.25f;
		// The rotation axis is at right angles to both the radial direction and the push, so the
		// ball is carried along the push.
		var flyDir = Vector3.Cross (transform.position, damage.direction.normalized);
		var startPos = transform.position;
		var centerPos = Quaternion.AngleAxis (flyAngle / 2, flyDir) * transform.position;
		var destPos = Quaternion.AngleAxis (flyAngle / 2, flyDir) * centerPos;

		// The apex is lifted 2 units above the surface, while the landing point sits on it.
		centerPos = centerPos.normalized * (GameController.instance.planet.radius + 2);
		destPos = destPos.normalized * GameController.instance.planet.radius;

		var randomV3 = UnityEngine.Random.rotation * Vector3.forward;
		var timer = 0f;
		while (timer < flyDuration) {
			timer += Time.deltaTime;
			var angle = 360 - Vector3.Angle (startPos - centerPos, destPos - centerPos);
			var dirVec = Vector3.Cross (destPos - centerPos, startPos - centerPos);
			// Swings the start offset about the apex point by 360 degrees minus the angle between
			// the offsets, reaching destPos when timer equals flyDuration.
			transform.position = (Quaternion.AngleAxis (angle * timer / flyDuration, dirVec)) * (startPos - centerPos) + centerPos;
			transform.rotation = Quaternion.FromToRotation (Vector3.up, transform.position) * innerRotation;
			yield return null;
		}
		// The last frame can overshoot flyDuration, so the ball is snapped onto the landing point.
		transform.position = destPos;
		freeFalling = false;
		resetPose ();

		actionLock = false;
		doNextAction ();
	}

	IEnumerator waitAnimation (AnimationState animationState) {	
		test = "waitAnimation";
		var animation = GetComponent <Animation> ();
		// Polls the named clip, so other clips playing on the component do not hold the wait.
		while (animation.IsPlaying (animationState.clip.name)) {
			yield return null;
		}
		doNextAction ();
	}


	public void damage (DamageData damageData) {
		// Dead balls and balls in flight ignore hits entirely.
		if (isDead) return;
		if (freeFalling) return;
		// A hit without a sender gets a fixed sin of 0.02 before filters run; such hits also feed
		// innocentKillRecord below.
		if (damageData.sender == null) damageData.sin = 0.02f;
		foreach (var i in GetComponentsInChildren (typeof(IHitFilter))) {
			var j = (IHitFilter)i;
			// Each filter gets the previous filter's output and may replace it or mark it used.
			damageData = j.processDamage (damageData);
		}
		if (!actionLock && !damageData.used) {
			// Kills DOTween tweens on the transform so they cannot fight the reaction's own
			// movement.
			transform.DOKill ();
			if (damageData.type == DamageData.DamageType.Electric) {
				var animation = GetComponent <Animation> ();
				animation.Stop ();
				if (currentCoroutine != null) StopCoroutine (currentCoroutine);
				currentCoroutine = StartCoroutine (doShock ());
			} else if (damageData.type == DamageData.DamageType.Bounce) {
				var animation = GetComponent <Animation> ();
				animation.Stop ();
				if (currentCoroutine != null) StopCoroutine (currentCoroutine);
				currentCoroutine = StartCoroutine (doBounceOut (damageData));
			} else {
				var animation = GetComponent <Animation> ();
				animation.Play (animations.pressAnimation.name);
				// Rewinds the press clip so repeated hits replay it from the start.
				animation [animations.pressAnimation.name].time = 0;
				if (currentCoroutine != null) StopCoroutine (currentCoroutine);
				currentCoroutine = StartCoroutine (waitAnimation (GetComponent <Animation> () [animations.pressAnimation.name]));
			}
		}


		var repulsiveObject = GetComponentInChildren <RepulsiveObject> ();
		// A repulsive ball takes no hp loss; only sender-less damage is passed on to the
		// RepulsiveObject.
		if (repulsiveObject) {
			if (damageData.sender == null) repulsiveObject.damage (damageData.damage);
			return;
		}

		// Happiness and depression are charged only while the ball is still above real death, so
		// hitting a dying ball costs nothing more.
		if (hp > hpRealDeath) {
			GameController.instance.changeHappiness (-damageData.depress);
			TempData.current.recordPlayerDepression (damageData.sin);
		}

		hp -= damageData.damage;

		// With hp 0.1 and damage 0.6, hp becomes -0.5, below -0.4, so the ball dies; between -0.4
		// and 0 it only plays dead and can recover.
		if (hp < hpRealDeath) {
			GameController.instance.OnCountryKill (this, damageData);
			if (damageData.sender == null) {
				TempData.current.innocentKillRecord++;
			}
			die ();
		}
	}

	public void die () {
		if (currentCoroutine != null) StopCoroutine (currentCoroutine);
		// The coroutine is stopped even on a repeat call, and isDead makes goDie start only once.
		if (isDead) return;
		isDead = true;
		StartCoroutine ("goDie");
	}

	[System.NonSerialized]
	public Coroutine currentCoroutine;
	[System.NonSerialized]
	public bool actionLock;

	IEnumerator goDie () {
		// Waits one frame before spawning smoke and a corpse and destroying the object.
		yield return null;
		if (!MainData.settingData.downgradeGraphic) Instantiate (Resources.Load ("Prefabs/Smoke"), transform.position + transform.up * 4, Quaternion.identity);

		if (!avoidCorpse && !MainData.settingData.downgradeGraphic) {
			var cp = GameObject.Instantiate (corpseSource);
			cp.initWithCountry (this);
		}
		Destroy (gameObject);
	}
	/// <summary>
	/// hp above hpInjury shows a normal face, above 0 an injured one, otherwise a dead one, and
	/// below hpRealDeath the ball dies.
	/// </summary>
	public float hpInjury = 0.4f;
	public float hpRealDeath = -0.4f;
	public float hp;
	public float hpRecoverTime = 10f;
	public Corpse corpseSource;
	bool isDead;
	Texture permanentFace;

	bool freeFalling;
	Quaternion freeFallingRotation;

	public string test;
	public Quaternion[] testRotation;
	public Vector3[] testVector3;

	public static bool avoidCorpse;

	public void setFaceForAnimation (Texture texture = null) {
		setFace (texture);
	}
	public override void setFace (Texture texture = null) {
		setFace (texture, false);
	}
	public void setFace (Texture texture, bool permanent) {
		// A permanent texture overrides every later face until it is replaced, and a permanent
		// null clears it.
		if (permanent) permanentFace = texture;
		if (permanentFace) texture = permanentFace;
		if (texture == null) {
			if (hp > hpInjury) {
				// When happiness is below 0.5, each call picks at random among normal, angry and
				// sad eyes.
				if (GameController.instance.happiness < 0.5f) {
					string[] nextFaceFiles = new string [] {"eyes/normal", "eyes/angry", "eyes/sad"};
					texture = LoadFromResources (nextFaceFiles [UnityEngine.Random.Range (0, nextFaceFiles.Length)]);
				} else {
					texture = LoadFromResources ("eyes/normal");
				}
			} else if (hp > 0) texture = LoadFromResources ("eyes/injury");
			else texture = LoadFromResources ("eyes/dead");
		}
		base.setFace (texture);
	}

	public void animationMessage (string msg) {
		foreach (var i in GetComponentsInChildren <AdditionalAI> (true)) {
			// Forwards the message by SendMessage to every AdditionalAI child, inactive ones
			// included.
			i.SendMessage  ("animationMessage", msg);
		}
	}

	/// <summary>
	/// Returns only the heading inside the target's surface frame that turns its forward toward
	/// look's position, in the form of innerQ in doWander, not a world rotation.
	/// </summary>
	public static Quaternion faceTo (Transform target, Transform look) {
		var prevRotation = Quaternion.FromToRotation (Vector3.up, target.position);
		var innerRotation = Quaternion.Inverse (prevRotation) * target.rotation;
		var postRotation = Quaternion.FromToRotation (Vector3.up, look.position);
		var lookDirection = Quaternion.Inverse (prevRotation) * postRotation * Vector3.up;
		lookDirection.y = 0;
		var innerQ = Quaternion.FromToRotation (Vector3.forward, lookDirection);
		return innerQ;
	}

	public float getHealthRate () {
		// Raw hp: at most 1, below zero while playing dead, and under hpRealDeath on a killing
		// hit.
		return hp;
	}

	protected static Texture2D LoadFromResources (string name) {
		if (!faceCache.ContainsKey (name)) faceCache.Add (name, Resources.Load<Texture2D> (name));
		return faceCache[name];
	}
}
