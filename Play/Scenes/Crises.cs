// The crises' prefabs under the path their data assets name ("Prefabs/Crisis/<name>"): the Event and Character crises
// (alien, cyclone, kaiju, littering, zombie_apocalypse) and the models that a crisis's ObjectData ("object/<name>")
// puts on a ball (bomb_vest, enemy_nuke, oil_pollution, rioter), each with its serialized values. Art is blank.
using System;
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>
		/// Each crisis goes through Crisis&lt;T&gt;, which makes it a prefab under
		/// "Prefabs/Crisis/&lt;name&gt;"; the vest, nuke, littering and zombie prefabs are kept in
		/// locals because their data fields are set at the end, after every prefab here exists.
		/// </summary>
		static partial void RegisterCrises()
		{
			var alien = Crisis<Alien>("alien", a =>
			{
				// The saucer and its suck light hang from a root 14 units up; the light sits 7
				// below that root, so 7 units above the crisis's own origin, and only the saucer
				// gets the radius-5 collider and is listed for flashing.
				a.root = Common.Go("root", a.transform, new Vector3(0, 14, 0)).transform;
				a.vehicle = Common.Add<MeshRenderer>("saucer", a.root).transform;
				Hittable(a.vehicle.gameObject, 5);
				a.suckLight = Common.Add<MeshRenderer>("suckLight", a.root, new Vector3(0, -7, 0)).gameObject;
				a.flashingGameObject = new[] { a.vehicle.gameObject };
				a.talkIcon = new Texture2D(8, 8) { name = "alien_talk" };
				a.catchphase = "Take me to your leader.";
				a.cannotIntoSpace = Resources.Load<CountryData>("country/poland");
				a.dieEffect = Effect("alienExplosion");
				a.suckSFX = Common.Sound("alien_suck", 1.5f);
				a.dieSFX = Common.Sound("alien_die", 1f);
				a.damageShine = new DamageData { damage = 0.1f, depress = 0.005f };
			});
			var vest = Crisis<BombVest>("bomb_vest", v =>
			{
				// The vest and the nuke are models on a ball, so they get a renderer but no
				// collider, unlike the crises that go through Hittable.
				v.gameObject.AddComponent<MeshRenderer>();
				v.explosionVF = Effect("vestExplosion");
				v.depress = 0.05f;
			});
			var nuke = Crisis<EnemyNuke>("enemy_nuke", n =>
			{
				n.gameObject.AddComponent<MeshRenderer>();
				n.throwAnimation = Common.Clip("throw_nuke", 0.8f); // released at its end (an "animationMessage" event would loop back through an AdditionalAI on the ball)
				n.explosionSource = Effect("enemyNukeExplosion");
			});
			Crisis<Cyclone>("cyclone", c =>
			{
				// A radius-8 collider centred 10 up; the two areas below each get their own
				// material instance from Area, so changing one leaves the other as it is.
				Hittable(c.gameObject, 8, 10);
				c.centerArea = Area("centerArea", c.transform);
				c.edgeArea = Area("edgeArea", c.transform);
				c.shadow = c.gameObject.AddComponent<ShadowObject>();
				c.shadow.size = 20;
				c.damageData = new DamageData { damage = 0.05f, depress = 0.005f, type = DamageData.DamageType.Bounce };
			});
			Crisis<Kaiju>("kaiju", k =>
			{
				Hittable(k.gameObject, 10, 12);
				Common.Add<MeshRenderer>("body", k.transform, new Vector3(0, 12, 0));
				var p = k.parts = new Kaiju.Parts();
				// The tail joints chain backwards, each 4 units behind its parent, so joint3 ends
				// at (0, 8, -12) from the kaiju; the eyes and the beam point hang from the head at
				// (0, 22, 2).
				Transform head = Common.Go("head", k.transform, new Vector3(0, 22, 2)).transform;
				p.joint1 = Common.Go("joint1", k.transform, new Vector3(0, 8, -4)).transform;
				p.joint2 = Common.Go("joint2", p.joint1, new Vector3(0, 0, -4)).transform;
				p.joint3 = Common.Go("joint3", p.joint2, new Vector3(0, 0, -4)).transform;
				p.rightHand = Common.Go("rightHand", k.transform, new Vector3(6, 14, 2)).transform;
				p.leftHand = Common.Go("leftHand", k.transform, new Vector3(-6, 14, 2)).transform;
				p.rightFoot = Common.Go("rightFoot", k.transform, new Vector3(3, 2, 0)).transform;
				p.leftFoot = Common.Go("leftFoot", k.transform, new Vector3(-3, 2, 0)).transform;
				p.rightEye = Common.Go("rightEye", head, new Vector3(1.5f, 1, 2)).transform;
				p.leftEye = Common.Go("leftEye", head, new Vector3(-1.5f, 1, 2)).transform;
				p.beamPoint = Common.Go("beamPoint", head, new Vector3(0, 0, 3)).transform;
				// Tilting the beam point 30 degrees about X also tilts the blow particle, which is
				// added as its child.
				p.beamPoint.localEulerAngles = new Vector3(30, 0, 0);
				k.blowParticle = Common.Add<ParticleSystem>("blow", p.beamPoint);
				k.animation = k.gameObject.AddComponent<Animation>();
				// With playAutomatically off, the blow clip made the default below does not start
				// when the object wakes; its events call onBlowStart at 1 s and onBlowEnd at 3 s
				// of its 4 s, and both clips are added under their names so they can be played by
				// name.
				k.animation.playAutomatically = false;
				k.blowAnimation = k.animation.clip = Common.Clip("kaiju_blow", 4f, (1f, "onBlowStart"), (3f, "onBlowEnd"));
				k.dieAnimation = Common.Clip("kaiju_die", 2f);
				k.animation.AddClip(k.blowAnimation, k.blowAnimation.name);
				k.animation.AddClip(k.dieAnimation, k.dieAnimation.name);
				k.damagePush = new DamageData { damage = 0.05f, depress = 0.005f, type = DamageData.DamageType.Bounce };
				// A shot does six times the push's damage (0.3 against 0.05) and four times its
				// depress (0.02 against 0.005).
				k.damageShoot = new DamageData { damage = 0.3f, depress = 0.02f, type = DamageData.DamageType.Bounce };
				k.shootBounce = 3;
			});
			var littering = Crisis<Littering>("littering", l =>
				l.rubbishSources = new[] { Rubbish("can", LitteringRubbish.Rotation.XY), Rubbish("bag", LitteringRubbish.Rotation.Y), Rubbish("bottle", LitteringRubbish.Rotation.XYZ) });
			Crisis<OilPollution>("oil_pollution", o =>
			{
				// The oil particles are unnamed prefabs (null path), reachable only through these
				// fields; the drop starts 6 units up and the puddle 0.2 over the ground.
				o.dropParticles = Common.Prefab(null, () => Common.Add<ParticleSystem>("oilDrop", null, new Vector3(0, 6, 0)));
				o.puddleParticles = Common.Prefab(null, () => Common.Add<ParticleSystem>("oilPuddle", null, new Vector3(0, 0.2f, 0)));
				o.angleAdjust = new Vector3(90, 0, 0);
			});
			Crisis<Rioter>("rioter", r => Common.Add<MeshRenderer>("sign", r.transform, new Vector3(0, 3, 0)));
			var zombies = Crisis<ZombieApocalypse>("zombie_apocalypse", z =>
			{
				z.zombieLook = new Texture2D(8, 8) { name = "zombie" };
				z.transformAnimation = Common.Clip("zombie_transform", 1.5f);
				z.idleAnimation = Common.Clip("zombie_idle", 2f);
				z.walkAnimation = Common.Clip("zombie_walk", 1f);
				z.biteAnimation = Common.Clip("zombie_bite", 0.8f);
				z.particleEffect = Effect("zombieSmoke");
				// The moan is a looping source on the zombie itself, while the attack is only a
				// clip.
				z.moaningSFX = z.gameObject.AddComponent<AudioSource>();
				z.moaningSFX.clip = Common.Sound("zombie_moan", 3f);
				z.moaningSFX.loop = true;
				z.attackSFX = Common.Sound("zombie_attack", 0.5f);
			});
			// The data last: loading it resolves the prefab and object paths above.
			vest.data = Resources.Load<CrisisData>("crisis/bomb_vest");
			nuke.data = Resources.Load<CrisisData>("crisis/enemy_nuke");
			littering.data = Resources.Load<CrisisData>("crisis/littering");
			zombies.data = Resources.Load<CrisisData>("crisis/zombie_apocalypse");
		}

		static T Crisis<T>(string name, Action<T> fill) where T : Component
		{
			// fill runs inside the prefab's build, so everything it adds or sets ends up in the
			// prefab that is returned.
			return Common.Prefab("Prefabs/Crisis/" + name, () =>
			{
				var c = Common.Add<T>(name);
				fill(c);
				return c;
			});
		}

		// A collider on layer "Objects" that taps and shots hit.
		static void Hittable(GameObject go, float radius, float up = 0)
		{
			go.layer = LayerMask.NameToLayer("Objects");
			var sphere = go.AddComponent<SphereCollider>();
			sphere.radius = radius;
			// up only lifts the sphere's centre; left at 0, as for the saucer, the sphere is
			// centred on the object.
			sphere.center = new Vector3(0, up, 0);
		}

		static Renderer Area(string name, Transform parent)
		{
			var area = Common.Add<MeshRenderer>(name, parent);
			area.sharedMaterial = new Material(Shader.Find("Unlit/Cyclone")) { name = name };
			return area;
		}

		static GameObject Effect(string name)
		{
			// Each call builds a separate unnamed prefab, even if another has the same name.
			return Common.Prefab<GameObject>(null, () => Common.Add<ParticleSystem>(name).gameObject);
		}

		// A piece of rubbish lying on the planet, tapped on layer "Objects".
		static LitteringRubbish Rubbish(string name, LitteringRubbish.Rotation rotation)
		{
			return Common.Prefab<LitteringRubbish>(null, () =>
			{
				var rubbish = Common.Add<LitteringRubbish>(name);
				rubbish.rotation = rotation;
				rubbish.gameObject.layer = LayerMask.NameToLayer("Objects");
				rubbish.sphere = rubbish.gameObject.AddComponent<SphereCollider>();
				rubbish.sphere.radius = 2.5f;
				rubbish.gameObject.AddComponent<MeshRenderer>();
				return rubbish;
			});
		}
	}
}
