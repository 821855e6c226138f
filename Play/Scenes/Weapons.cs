// The weapons' prefabs under the path their data assets name ("Prefabs/Weapons/<name>"): each a PlayerWeapon with its
// data, icon, effects, sounds and damage, and the objects it sends (missiles, drone, trooper, restaurant). Art is blank.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterWeapons()
		{
			// Each Weapon call builds one prefab under Prefabs/Weapons/ plus the name. The tap
			// hits for 0.25 damage and 0.03 depress.
			Weapon<TapSystem>("tap", tap =>
			{
				tap.tapEffect = TapEffect("tapEffect");
				tap.tapCountry = Common.Sound("tap_country", 0.3f);
				tap.tapGround = Common.Sound("tap_ground", 0.3f);
				tap.hitDamage = new DamageData { damage = 0.25f, depress = 0.03f };
			});
			// The missile prefab holds its own explosion prefab, so the factories nest three deep:
			// weapon, missile, explosion.
			Weapon<NuclearSystem>("nuclear", nuke =>
			{
				nuke.tapEffect = TapEffect("nukeTarget");
				nuke.nukeSiren = Common.Sound("nuke_siren", 2f);
				nuke.coolDownDuration = 8;
				nuke.missileSource = Common.Prefab<NuclearMissile>(null, () =>
				{
					var missile = Common.Add<NuclearMissile>("nuclearMissile");
					Common.Add<ParticleSystem>("trail", missile.transform);
					missile.damage = new DamageData { damage = 1.5f, depress = 0.1f, type = DamageData.DamageType.Bounce };
					missile.explosionSource = Common.Prefab<GameObject>(null, () =>
					{
						var explosion = Common.Add<NuclearExplosion>("nuclearExplosion");
						explosion.mushroomTop = Common.Add<ParticleSystem>("mushroomTop", explosion.transform);
						return explosion.gameObject;
					});
					return missile;
				});
			});
			Weapon<SniperSysten>("sniper", sniper =>
			{
				// The scope canvas, at sort order 5, is parented with worldPositionStays false, so
				// it keeps its own layout and is active only while the weapon's object is.
				RectTransform canvas = Common.Canvas("sniperScope", 5);
				canvas.SetParent(sniper.transform, false);
				sniper.black = Common.Image("scopeBlack", canvas, 0, 0, 1280, 720);
				sniper.mask = Common.Rect("scopeMask", canvas, 0, 0, 400, 400);
				// The crosshair is a child of the 400×400 mask rect, while the black image spans
				// the full 1280×720.
				sniper.crosshair = Common.Image("crosshair", sniper.mask, 0, 0, 400, 400);
				sniper.shootSound = Common.Sound("sniper_shoot", 0.5f);
				sniper.reloadSound = Common.Sound("sniper_reload", 0.8f);
				sniper.reloadTime = 2;
				sniper.reloadSoundMoment = 0.5f;
				// The reload offset falls from 1 to 0 with ease at both ends, over a 2-second
				// reload with its sound at 0.5.
				sniper.reloadOffset = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
				sniper.damage = new DamageData { damage = 1.5f, depress = 0.1f };
			});
			Weapon<Satellite>("satellite", s =>
			{
				// The hierarchy runs radar → cameraLocater, which is tilted -30 about x →
				// satellite 90 up. The radar circle at 78 up and the radar line hang off the
				// locater.
				s.root = Common.Go("radar", s.transform);
				s.cameraLocater = Common.Add<FaceToCamera>("cameraLocater", s.root.transform);
				s.cameraLocater.rotation = new Vector3(-30, 0, 0);
				Transform locater = s.cameraLocater.transform;
				s.satellite = Common.Add<MeshRenderer>("satellite", locater, new Vector3(0, 90, 0)).transform;
				s.ceilRootPositive = Common.Go("ceilsPositive", s.satellite).transform;
				s.ceilRootNegative = Common.Go("ceilsNegative", s.satellite).transform;
				// Panels at x = 3 and 6 go under the positive root, and at -3 and -6 under the
				// negative root, two per side.
				s.ceilsPositive = new[] { 3, 6 }.Select(x => Common.Add<MeshRenderer>("ceil", s.ceilRootPositive, new Vector3(x, 0, 0)).transform).ToArray();
				s.ceilsNegative = new[] { -3, -6 }.Select(x => Common.Add<MeshRenderer>("ceil", s.ceilRootNegative, new Vector3(x, 0, 0)).transform).ToArray();
				s.line = Line("radarLine", locater, 2);
				s.particles = Particles("radarDots", s.transform, 3);
				s.radarCircle = Common.Add<MeshRenderer>("radarCircle", locater, new Vector3(0, 78, 0));
				s.radarCircle.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
			});
			Weapon<DroneSystem>("drone", d =>
			{
				d.coolDownDuration = 3;
				d.tapEffect = TapEffect("droneTarget");
				// The flight sound loops on the weapon's own object and does not play on awake.
				d.droneFlight = Source(d.gameObject, "drone_flight", 3, true);
				d.droneSource = Common.Prefab<Drone>(null, () =>
				{
					var drone = Common.Add<Drone>("drone");
					drone.gameObject.AddComponent<MeshRenderer>();
					drone.damage = new DamageData { damage = 1, depress = 0.05f };
					drone.missileSource = Common.Prefab<TinyMissile>(null, () =>
					{
						var missile = Common.Add<TinyMissile>("tinyMissile");
						missile.trail = missile.gameObject.AddComponent<TrailRenderer>();
						// The trail starts switched off. The tiny missile's effective radius is 8.
						missile.trail.enabled = false;
						missile.effectiveRadius = 8;
						missile.hitEffectSource = Common.Prefab<GameObject>(null, () => Common.Add<ParticleSystem>("tinyExplosion").gameObject);
						return missile;
					});
					return drone;
				});
			});
			Weapon<ElectricShock>("taser", t =>
			{
				t.coolDownDuration = 2;
				t.tapEffect = TapEffect("taserRing");
				t.tapSound = Common.Sound("taser_zap", 0.6f);
				t.damage = new DamageData { damage = 0.5f, depress = 0.03f, type = DamageData.DamageType.Electric };
			});
			Weapon<FireworkSystem>("fireworks", f =>
			{
				f.coolDownDuration = 2;
				f.fireworkSource = Common.Prefab<ParticleSystem>(null, () => Common.Add<ParticleSystem>("firework"));
				f.sound = Common.Sound("firework_bang", 1.5f);
				f.radius = 12;
				f.damage = new DamageData { damage = 0.5f, depress = 0.02f };
			});
			Weapon<BoomerangSystem>("boomerang", b =>
			{
				// The weapon's own object is the flying boomerang: its collider meets what it passes.
				b.boomerang = b.transform;
				// A radius-2 collider on the weapon's object makes that object the thing that
				// hits.
				b.gameObject.AddComponent<SphereCollider>().radius = 2;
				b.gameObject.AddComponent<MeshRenderer>();
				b.spinTime = 3;
				b.particleVFX = Particles("boomerangHit", b.transform, 2);
				b.swoshSound = Common.Sound("boomerang_swoosh", 0.3f);
				b.hitSound = Common.Sound("boomerang_hit", 0.3f);
				b.damage = new DamageData { damage = 0.5f, depress = 0.03f };
			});
			Weapon<Electromagnet>("magnet", m =>
			{
				RectTransform canvas = Overlay("magnetUI", m);
				m.magnet = Common.Image("magnet", canvas, 560, -180, 120, 120).transform;
				m.coin = Common.Image("magnetCoin", canvas, 560, -100, 60, 60);
				// Range(0, 4) loads the four frames ui/coin_0 to ui/coin_3, in that order.
				m.coinFrames = Enumerable.Range(0, 4).Select(i => Resources.Load<Sprite>("ui/coin_" + i)).ToArray();
				m.collectSound = Common.Sound("magnet_collect", 0.5f);
			});
			// An empty fill, so the battery prefab carries only the icon and data that Weapon
			// sets.
			Weapon<BatteryEmpowerSystem>("battery", b => { });
			Weapon<FlameThrowSystem>("flamethrower", f =>
			{
				RectTransform canvas = Overlay("flameUI", f);
				f.crosshair = (RectTransform)Common.Image("flameCrosshair", canvas, 0, 0, 80, 80).transform;
				f.flameSound = Source(f.gameObject, "flame", 2, true);
				f.flameParticle = Particles("flames", f.transform, 3);
				// Burns left behind deal 0.05 damage against the stream's 0.2; both are of Burn
				// type.
				f.flameSource = Common.Prefab<FlameBurn>(null, () =>
				{
					var burn = Common.Add<FlameBurn>("flameBurn");
					burn.gameObject.AddComponent<ParticleSystem>();
					burn.damage = new DamageData { damage = 0.05f, depress = 0.005f, type = DamageData.DamageType.Burn };
					return burn;
				});
				f.damage = new DamageData { damage = 0.2f, depress = 0.01f, type = DamageData.DamageType.Burn };
			});
			Weapon<InternetMonitoringSystem>("internet_monitoring", w =>
			{
				w.effectShader = Shader.Find("Hidden/MatrixView");
				w.effectTexture = Resources.Load<Texture2D>("fx/matrix");
				w.letterTexture = Resources.Load<Texture2D>("fx/matrix_letters");
				// GetMask combines the BG and Objects layers into one bitmask.
				w.layers = LayerMask.GetMask("BG", "Objects");
				w.coolDownDuration = 3;
				w.blackOutRange = 40;
				w.attackRange = 12;
				w.loopSound = Source(w.gameObject, "matrix_loop", 4, true);
				w.attackSound = Common.Sound("matrix_attack", 1f);
				w.depressPerSecond = 0.03f;
				w.damageHit = new DamageData { damage = 0.5f, depress = 0.02f, type = DamageData.DamageType.Electric };
			});
			Weapon<LaTomatinaSystem>("la_tomatina", t =>
			{
				t.tomatoSource = Common.Prefab<Transform>(null, () => Common.Add<MeshRenderer>("tomato").transform);
				t.sound = Common.Sound("tomato_splat", 0.5f);
				t.tomatoEffect = Resources.Load<ObjectData>("object/tomato");
				t.tomatoPuddle = Particles("tomatoPuddle", t.transform, 4);
				t.tomatoSplash = Particles("tomatoSplash", t.transform, 2);
				t.damage = new DamageData { damage = 0.5f };
			});
			// One gun fire prefab is shared: the troopers get it through Trooper and the minigun
			// takes it directly, so it has to be declared before both.
			SingletonGunFire gunFire = Common.Prefab<SingletonGunFire>(null, () =>
			{
				var fire = Common.Add<SingletonGunFire>("gunFire");
				fire.particle = fire.gameObject.AddComponent<ParticleSystem>();
				return fire;
			});
			Weapon<TrooperSystem>("troopers", t =>
			{
				// The range circle is a 37-point line.
				t.rangeCircle = Line("trooperRange", t.transform, 37);
				t.tapEffect = TapEffect("trooperTarget");
				t.headgear = Resources.Load<ObjectData>("object/trooper_helmet");
				t.handgear = Resources.Load<ObjectData>("object/trooper_rifle");
				t.parachuteSource = Common.Prefab<GameObject>(null, () => Common.Add<MeshRenderer>("parachute").gameObject);
				t.ballSource = Trooper(gunFire);
				t.trooperOutSound = Common.Sound("trooper_out", 1f);
				t.closeParachuteSound = Common.Sound("parachute_close", 0.5f);
				t.redeploySound = Common.Sound("trooper_redeploy", 0.5f);
			});
			Weapon<LibertyStarSystem>("liberty_star", l =>
			{
				l.star = Common.Add<MeshRenderer>("star", l.transform).transform;
				// Each of the three range circles is a separate 37-point line.
				l.rangeCircles = Enumerable.Range(0, 3).Select(i => Line("rangeCircle", l.transform, 37)).ToArray();
				l.shadow = Common.Add<MeshRenderer>("starShadow", l.transform).transform;
				// With x = -1 and 1, the beams' second points sit at (-4, -8, 0) and (4, -8, 0) in
				// the star's space, one to each side below it.
				l.lightBeams = new[] { -1, 1 }.Select(x =>
				{
					var beam = Line("lightBeam", l.star, 2);
					beam.SetPosition(1, new Vector3(x * 4, -8, 0));
					return beam;
				}).ToArray();
				l.lightSpot = Common.Add<MeshRenderer>("lightSpot", l.star).gameObject;
				l.mainLineBeam = Line("mainBeam", l.star, 8);
				l.particlesSystem = Particles("beamSparks", l.transform, 2);
				var sparks = l.particlesSystem.main;
				// The copy of main writes through to the sparks' particle system, giving them a
				// start speed of 10.
				sparks.startSpeed = 10;
				l.smoke = Particles("beamSmoke", l.transform, 4);
				l.sound = Source(l.gameObject, "liberty_beam", 2, true);
				l.damageRange = 10;
				l.depressPerSecond = 0.002f;
				l.idealCamPosition = new Vector3(-20, 20, 0);
				l.shootDamage = new DamageData { damage = 0.2f, depress = 0.01f, type = DamageData.DamageType.Burn };
			});
			Weapon<McFreedomSystem>("mcfreedom", m =>
			{
				m.restaurantSource = Common.Prefab<McFreedom>(null, () =>
				{
					var shop = Common.Add<McFreedom>("mcFreedom");
					// The restaurant is hit on Objects through a radius-5 collider centred 4 up.
					shop.gameObject.layer = LayerMask.NameToLayer("Objects");
					var collider = shop.gameObject.AddComponent<SphereCollider>();
					collider.center = new Vector3(0, 4, 0);
					collider.radius = 5;
					shop.gameObject.AddComponent<MeshRenderer>();
					shop.happinessPerSecond = 0.005f;
					// The food list holds object/burger and object/soda, in that order.
					shop.foodList = new[] { "burger", "soda" }.Select(f => Resources.Load<ObjectData>("object/" + f)).ToArray();
					return shop;
				});
				m.obesityShader = Shader.Find("CountryBall/Obesity");
				m.tapSound = Common.Sound("mcfreedom_open", 1f);
				m.drinkUS = Common.Prefab<GameObject>(null, () => Common.Add<MeshRenderer>("drinkUS").gameObject);
				m.drinkUSpos = new Vector3(0, 2, -1);
				m.drinkUSParent = "usaDesk";
			});
			Weapon<Minigun>("minigun", g =>
			{
				RectTransform canvas = Overlay("minigunUI", g);
				g.uiRoot = canvas.gameObject;
				g.crosshair = (RectTransform)Common.Image("minigunCrosshair", canvas, 0, 0, 100, 100).transform;
				g.crosshairFill = Common.Image("crosshairFill", g.crosshair, 0, 0, 100, 100);
				// The start sound plays once and the fire sound loops. Both live on the weapon's
				// object and neither plays on awake.
				g.startSound = Source(g.gameObject, "minigun_start", 1, false);
				g.fireSound = Source(g.gameObject, "minigun_fire", 0.5f, true);
				g.gunFire = gunFire;
				g.damage = new DamageData { damage = 0.2f, depress = 0.01f };
			});
		}

		// The paratrooper: a country ball body on "Objects" with its clips, a rifle with its muzzle flash in the right
		// hand, and an Ally mark (allies are what emus and bosses attack).
		static TrooperCountryBall Trooper(SingletonGunFire gunFire)
		{
			return Common.Prefab<TrooperCountryBall>(null, () =>
			{
				var t = Common.Add<TrooperCountryBall>("trooper");
				t.gameObject.layer = LayerMask.NameToLayer("Objects");
				// As with the US ball, Body runs before Find looks up the hand path that the rifle
				// is parented to.
				t.renderer = Balls.Body(t.gameObject);
				var collider = t.gameObject.AddComponent<SphereCollider>();
				collider.center = new Vector3(0, 4, 0);
				collider.radius = 4;
				var animation = t.gameObject.AddComponent<Animation>();
				t.walkAnimation = Common.Clip("walk", 1f);
				t.hitAnimation = Common.Clip("hit", 0.6f);
				foreach (AnimationClip clip in new[] { t.walkAnimation, t.hitAnimation }) animation.AddClip(clip, clip.name);
				var rifle = Common.Add<GunFire>("rifle", t.transform.Find("bottom/center/virtualHandR"));
				// The muzzle flash sits 3 along the rifle's z axis and stays inactive until shown.
				rifle.fire = Common.Add<MeshRenderer>("muzzleFlash", rifle.transform, new Vector3(0, 0, 3)).gameObject;
				rifle.fire.SetActive(false);
				t.gunFire = gunFire;
				t.shootSound = Common.Sound("trooper_shoot", 0.2f);
				t.attackRadius = 25;
				t.damageShoot = new DamageData { damage = 0.1f, depress = 0.01f };
				// The Ally mark goes on the trooper's root object, which also holds its collider.
				t.gameObject.AddComponent<Ally>();
				return t;
			});
		}

		// The weapon's own overlay canvas (its crosshair or gauge), above the HUD.
		static RectTransform Overlay(string name, Component weapon)
		{
			RectTransform canvas = Common.Canvas(name, 4);
			// With worldPositionStays false the canvas keeps its local layout, and it follows the
			// weapon's object when that object is activated or deactivated.
			canvas.SetParent(weapon.transform, false);
			return canvas;
		}

		static AudioSource Source(GameObject on, string clip, float length, bool loop)
		{
			// The helper never plays on awake; the caller decides whether it loops.
			var source = on.AddComponent<AudioSource>();
			source.clip = Common.Sound(clip, length);
			source.loop = loop;
			source.playOnAwake = false;
			return source;
		}

		static ParticleSystem Particles(string name, Transform parent, float size)
		{
			var particles = Common.Add<ParticleSystem>(name, parent);
			var main = particles.main;
			// startSize is set through the main module struct, which writes through to the system.
			main.startSize = size;
			main.playOnAwake = false;
			return particles;
		}

		static LineRenderer Line(string name, Transform parent, int points)
		{
			var line = Common.Add<LineRenderer>(name, parent);
			line.positionCount = points;
			return line;
		}

		// The prefab under the path the weapon's data names, then the data on it (the data's entity is this prefab).
		static T Weapon<T>(string name, Action<T> fill) where T : PlayerWeapon
		{
			T weapon = Common.Prefab("Prefabs/Weapons/" + name, () =>
			{
				// The weapon's object is named after the weapon and loads its icon from
				// icon/weapon/<name>. fill runs last inside the factory, so it can overwrite
				// anything set before it.
				var w = Common.Add<T>(name);
				w.icon = Resources.Load<Sprite>("icon/weapon/" + name);
				fill(w);
				return w;
			});
			// The data is assigned only after the factory returns, so inside fill the weapon's
			// data is still unset. For "tap", the data loads from playerWeapon/tap.
			weapon.data = Resources.Load<PlayerWeaponData>("playerWeapon/" + name);
			return weapon;
		}

		// A ring on the ground where a tap lands, fading by itself.
		static GameObject TapEffect(string name)
		{
			return Common.Prefab<GameObject>(null, () =>
			{
				var effect = Common.Add<TapEffect>(name);
				// Every tap ring prefab gets its own material instance of Unlit/TapRing and a
				// lifespan of 0.6.
				effect.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/TapRing"));
				effect.lifespan = 0.6f;
				return effect.gameObject;
			});
		}
	}
}
