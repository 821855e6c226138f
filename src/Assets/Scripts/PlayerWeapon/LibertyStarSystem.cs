/*
 * Drives a beam weapon fired from a star that orbits the planet while its pitch swings up and
 * down. Holding on the ground charges a progress value from 0 to 1, which grows the light beams
 * and range circles. At full charge the main beam fires each frame at the press position, damaging
 * every hittable within damageRange of the hit point at a rate set by frequency. Pointer start and
 * end set the Status and pressTimer, and Update reads them each frame to run the charge, the
 * visuals, the sound and the return to Idle. Hit points further than attackAngleRange degrees from
 * the star's orbit direction take no damage.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class LibertyStarSystem : PlayerWeapon
{
	/// <summary>
	/// Shooting and Shooted both charge and fire in Update; only Shooted counts pressTimer down and
	/// then returns to Idle.
	/// </summary>
	enum Status
	{
		Idle, Shooted, Shooting,
	}

	public Transform star;
	Renderer starRenderer;
	public LineRenderer[] rangeCircles;
	public Transform shadow;
	public LineRenderer[] lightBeams;
	/// <summary>
	/// Holds the end point each light beam had in Start, which is where that beam reaches at full
	/// charge.
	/// </summary>
	Dictionary<LineRenderer, Vector3> lightBeamsCache;
	public GameObject lightSpot;
	public LineRenderer mainLineBeam;
	public float orbitPeriod = 30;
	public float vibratePeriod = 10;
	public float vibrateAngle = 40;
	public float distanceMultiply = 2;
	public float attackAngleRange = 30;
	public float damageRange = 30;
	public float warmUpTime = 0.5f;
	public float chargeDuration = 1;
	public float camShake = 1f;
	public float frequency = 6;
	/// <summary>
	/// Seconds of firing left after release. It is set to 1 on press, so a quick tap still charges
	/// fully and then fires for about one second.
	/// </summary>
	public float pressTimer = -1;
	[Range(0, 1)]
	public float offsetForVisual = 0.4f;

	List<PointerEventData> touchList = new List<PointerEventData>();
	float timer;
	Vector3 lastMousePosition;
	Status status;
	/// <summary>
	/// Charge level from 0 to 1. Firing, the main beam and the sound need it to equal exactly 1,
	/// which Mathf.MoveTowards reaches exactly.
	/// </summary>
	float progress;
	public ParticleSystem particlesSystem;
	public ParticleSystem smoke;

	/// <summary>
	/// Gains frequency units per second while fully charged, and shoot turns each whole unit into
	/// one damage tick.
	/// </summary>
	float gunTimer;
	public AudioSource sound;
	public float depressPerSecond;
	public Vector3 idealCamPosition;

	public DamageData shootDamage;


	public override void activite()
	{
		base.activite();
		foreach(var i in rangeCircles)
		{
			i.gameObject.SetActive(true);
		}
		sound.volume = MusicSoundController.soundVolume;
		smoke.Clear();
		var emission = smoke.emission;
		emission.enabled = false;
	}
	public override void deactivite()
	{
		base.deactivite();
		foreach (var i in rangeCircles)
		{
			i.gameObject.SetActive(false);
		}
		gunTimer = 0;
	}
	void Start()
	{
		starRenderer = star.GetComponent<Renderer>();
		for (int j = 0; j < rangeCircles.Length; j++)
		{
			var i = rangeCircles[j];
			var positionlist = new Vector3[i.positionCount];
			var localRange = attackAngleRange;
			// Rings shrink from 90% to 100% of attackAngleRange across the array. With three rings
			// the factors are 0.9, 0.95 and 1.0.
			localRange *= 0.9f + 0.1f * (j / (rangeCircles.Length - 1f));
			var pitch = Quaternion.Euler(localRange, 0, 0);
			for (int k = 0; k < positionlist.Length; k++)
			{
				// The last point gets yaw 360, which lands on the first point and closes the ring.
				var yaw = 360f * k / (positionlist.Length - 1);
				// Each point sits on the planet surface at localRange degrees from local up.
				// Update later turns up toward the star, so each ring outlines the cone the star
				// can hit.
				positionlist[k] = Quaternion.Euler(0, yaw, 0) * (pitch * Vector3.up * GameController.instance.planet.radius);
			}
			i.SetPositions(positionlist);
			i.transform.position = Vector3.zero;
			i.gameObject.SetActive(false);
		}
		lightBeamsCache = new Dictionary<LineRenderer, Vector3>();
		foreach (var i in lightBeams)
		{
			lightBeamsCache.Add(i, i.GetPosition(1));
			i.enabled = false;
		}
		lightSpot.gameObject.SetActive(false);
		mainLineBeam.enabled = false;
	}
	public override void onEarthPointerStart(BaseEventData baseEvent)
	{
		base.onEarthPointerStart(baseEvent);

		var eventData = baseEvent as PointerEventData;
		RaycastHit hitInfo;
		if (raycastGround(eventData.position, out hitInfo))
		{
			// The aim is taken once from the press position and is not updated while the pointer
			// drags.
			pressTimer = 1;
			status = Status.Shooting;
			lastMousePosition = eventData.pressPosition;
		}
	}
	public override void onEarthPointerEnd(BaseEventData baseEvent)
	{
		base.onEarthPointerEnd(baseEvent);

		var eventData = baseEvent as PointerEventData;
		status = Status.Shooted;
		sound.Stop();

		// Releasing a drag before full charge cancels the whole shot and resets to Idle.
		if (progress <1 && eventData.dragging)
		{
			progress = 0;
			pressTimer = 0;
			status = Status.Idle;
		}

		// Releasing after full charge clears the grace time, so Update returns to Idle on the next
		// frame.
		if (progress == 1)
		{
			pressTimer = 0;
		}
	}
	public override void onEarthTap(BaseEventData baseEvent)
	{
		base.onEarthTap(baseEvent);

		var eventData = baseEvent as PointerEventData;
		if (!eventData.dragging)
		{


		}
	}

	Vector3 getNormalizedPosition()
	{
		// Yaw turns 360 degrees per orbitPeriod seconds, and pitch swings between plus and minus
		// vibrateAngle once per vibratePeriod seconds. The result is a unit direction from the
		// planet centre.
		Quaternion qua = Quaternion.Euler(vibrateAngle * Mathf.Sin(Time.time / vibratePeriod * Mathf.PI * 2),
			(Time.time / orbitPeriod) * 360, 0);

		return qua * -Vector3.back;
	}
	private void Update()
	{
		// Does nothing while the game is paused or nearly paused.
		if(Time.timeScale <0.1f)
		{
			return;
		}

		var normalizedPosition = getNormalizedPosition();
		var lookRot = Quaternion.LookRotation(-Camera.main.transform.position, Camera.main.transform.up);
		// The star is drawn part of the way toward a direction tied to the camera. With
		// offsetForVisual 0.4 and a 50 degree gap, it turns 20 degrees toward it. Aiming and the
		// shadow still use the unshifted direction.
		var shiftedCamera = lookRot * (Quaternion.Euler(idealCamPosition) * Vector3.forward);
		var starOffset = Vector3.RotateTowards(normalizedPosition,
			shiftedCamera,Vector3.Angle(normalizedPosition, shiftedCamera) * Mathf.Deg2Rad * offsetForVisual ,0
		);
		star.position = starOffset * GameController.instance.planet.radius * distanceMultiply;
		star.rotation = Camera.main.transform.rotation * Quaternion.Euler(0,190, 0);
		// The star is hidden unless it is more than 80 degrees away from the camera's direction
		// from the origin.
		starRenderer.enabled = Vector3.Angle(Camera.main.transform.position , star.position) > 80;
		// Happiness drains every frame this object updates, whether or not the weapon is active.
		GameController.instance.changeHappiness(-depressPerSecond * Time.deltaTime);

		if (isActiviated())
		{
			for (int i = 0; i < rangeCircles.Length; ++i)
			{
				var range = rangeCircles[i];
				range.transform.rotation = Quaternion.FromToRotation(Vector3.up, normalizedPosition);
			}
		}
		shadow.rotation = Quaternion.FromToRotation(Vector3.up, normalizedPosition);
		shadow.position = normalizedPosition * GameController.instance.planet.radius ;
		for (int i = 0; i < lightBeams.Length; i++)
		{
			var lightBeam = lightBeams[i];
			// Each beam's far end slides from its start point to its cached end as progress goes
			// from 0 to 1.
			lightBeam.SetPosition(1, Vector3.Lerp(lightBeam.GetPosition(0), lightBeamsCache[lightBeam], progress));
			lightBeam.enabled = progress > 0;
		}
		lightSpot.SetActive(progress > 0.99f);
		bool isShooting = false;
		if (status != Status.Idle)
		{
			// Charge rises by deltaTime over chargeDuration each frame. With chargeDuration 1,
			// full charge takes one second of holding.
			progress = Mathf.MoveTowards(progress, 1, Time.deltaTime / chargeDuration);
			if (progress == 1)
			{
				if (frequency > 0)
				{
					gunTimer += Time.deltaTime * frequency;
				}
				mainLineBeam.useWorldSpace = true;
				if (shoot(lastMousePosition))
				{
					isShooting = true;
				}
			}
		}

		if (MusicSoundController.soundVolume > 0)
		{
			if (progress != 1 && sound.isPlaying)
			{
				sound.Stop();
			}
			else if (progress == 1 && !sound.isPlaying)
			{
				sound.Play();
			}
		}
		mainLineBeam.enabled = status != Status.Idle && progress == 1;
		var emission = smoke.emission;
		emission.enabled = isShooting;
		// After release at full charge, firing goes on until pressTimer runs out, then progress
		// drops back to 0.
		if (status == Status.Shooted && progress == 1)
		{
			if (pressTimer > 0)
			{
				pressTimer -= Time.deltaTime;
			}
			else
			{
				status = Status.Idle;
				progress = 0;
			}
		}
	}
	bool shoot(Vector2 screenPos)
	{
		RaycastHit hitInfo;
		if (raycastGround(screenPos, out hitInfo))
		{
			// The hit point is used as a direction from the world origin, so this compares it to
			// the star's orbit direction in degrees.
			if (Vector3.Angle(hitInfo.point, getNormalizedPosition()) > attackAngleRange)
			{
				var destinateEndPos = Vector3.RotateTowards(mainLineBeam.transform.position, hitInfo.point, attackAngleRange * Mathf.Deg2Rad, 0);
				destinateEndPos = destinateEndPos.normalized * (GameController.instance.planet.radius + 5);

				var limitedPositionList = new Vector3[mainLineBeam.positionCount];
				// When the target is out of range, the beam is drawn toward a point turned at most
				// attackAngleRange degrees from the beam origin, 5 units above the surface. The
				// method then returns false, so no damage is done and the smoke stays off.
				var limitedMiddlePosition = destinateEndPos + (destinateEndPos - mainLineBeam.transform.position);
				for (int i = 0; i < limitedPositionList.Length; i++)
				{
					limitedPositionList[i] = Vector3.Lerp(mainLineBeam.transform.position,
						Vector3.MoveTowards(limitedMiddlePosition,mainLineBeam.transform.position,0.5f),
						i / (limitedPositionList.Length - 1f));
				}
				mainLineBeam.SetPositions(limitedPositionList);


				return false;
			}
			GameController.instance.camera.shake = new Vector3(
				Random.Range(-camShake, camShake),
				Random.Range(-camShake, camShake),
				Random.Range(-camShake, camShake)
			);
			smoke.transform.position = hitInfo.point;
			// The smoke faces outward along the line from the origin through the hit point.
			smoke.transform.forward = hitInfo.point;

			// One damage tick is used up per whole unit. With frequency 6 at 60 frames per second,
			// gunTimer gains 0.1 a frame, so a tick lands about every ten frames.
			while (gunTimer > 1)
			{
				gunTimer--;
				// The modifier is applied to a new clone on each tick, never to shootDamage
				// itself.
				var damageCurrent = shootDamage.clone();

				GameController.DoDamageModify(this, damageCurrent);
				// A hittable with several colliders in the sphere is still damaged only once per
				// tick.
				var hitObjects = new HashSet<IHittable>();
				foreach (var i in Physics.OverlapSphere(hitInfo.point, damageRange))
				{
					var hitObject = i.GetComponentInParent(typeof(IHittable)) as IHittable;
					if(hitObject != null && hitObjects.Add(hitObject))
					{
						hitObject.damage(damageCurrent);
					}
				}

			}
			var positionlist = new Vector3[mainLineBeam.positionCount];
			var middlePosition = hitInfo.point;
			for (int i = 0; i < positionlist.Length; i++)
			{
				// The beam points are spaced evenly from the origin to 0.5 units short of the hit
				// point.
				positionlist[i] = Vector3.Lerp(mainLineBeam.transform.position,
					Vector3.MoveTowards(middlePosition, mainLineBeam.transform.position, 0.5f),
					i / (positionlist.Length - 1f));
			}
			mainLineBeam.SetPositions(positionlist);
			//emit
			var emitParams = new ParticleSystem.EmitParams();

			// This converts an arc of 0.75 times damageRange on the planet's circumference into
			// degrees. With radius 50 and damageRange 30, it is 22.5 over about 314.16 times 360,
			// or about 25.8 degrees.
			var angle = 360 * (damageRange * 0.75f / (GameController.instance.planet.radius * 2 *Mathf.PI));
			for (int i = 0; i < 3; ++i)
			{
				var appauranceAngle = Random.Range(0, 360f);
				var appaurancePitch = Quaternion.Euler(0, 0, appauranceAngle) * Quaternion.Euler(angle, 0, 0);
				var appauranceNormal = Quaternion.LookRotation(hitInfo.point);
				var finalQuat = appauranceNormal * appaurancePitch;
				emitParams.position = finalQuat * (Vector3.forward * hitInfo.point.magnitude);
				var hitDir = emitParams.position - hitInfo.point;
				var normalDir = hitInfo.point.normalized;
				var incomingDir = hitInfo.point - mainLineBeam.transform.position;
				var outgoingDir = Vector3.Reflect(incomingDir, normalDir);
				// Of the three random spots on that ring, a particle is emitted only at those that
				// pass this dot test against the incoming beam. Each emitted particle flies along
				// a blend of the reflected beam and the outward offset.
				if (Vector3.Dot(incomingDir, hitDir) > 0.6f)
				{
					var rot = Quaternion.Lerp(
						Quaternion.LookRotation(outgoingDir),
						Quaternion.LookRotation(hitDir)
						, 0.5f) *
					Quaternion.Euler(180, 0, 0);
					emitParams.rotation3D = rot.eulerAngles;
					emitParams.velocity = - (rot * Vector3.forward * (particlesSystem.main.startSpeed.constant));
					particlesSystem.Emit(emitParams, 1);
				}
			}

			return true;
		}
		return false;
	}
}
