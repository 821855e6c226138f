// The weapons' prefabs under the path their data assets name ("Prefabs/Weapons/<name>"): each a PlayerWeapon with its
// data, icon, effects, sounds and damage. Art is blank.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterWeapons()
		{
			Weapon<TapSystem>("tap", tap =>
			{
				tap.tapEffect = TapEffect("tapEffect");
				tap.tapCountry = Common.Sound("tap_country", 0.3f);
				tap.tapGround = Common.Sound("tap_ground", 0.3f);
				tap.hitDamage = new DamageData { damage = 0.25f, depress = 0.03f };
			});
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
				RectTransform canvas = Common.Canvas("sniperScope", 5);
				canvas.SetParent(sniper.transform, false);
				sniper.black = Common.Image("scopeBlack", canvas, 0, 0, 1280, 720);
				sniper.mask = Common.Rect("scopeMask", canvas, 0, 0, 400, 400);
				sniper.crosshair = Common.Image("crosshair", sniper.mask, 0, 0, 400, 400);
				sniper.shootSound = Common.Sound("sniper_shoot", 0.5f);
				sniper.reloadSound = Common.Sound("sniper_reload", 0.8f);
				sniper.reloadTime = 2;
				sniper.reloadSoundMoment = 0.5f;
				sniper.reloadOffset = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
				sniper.damage = new DamageData { damage = 1.5f, depress = 0.1f };
			});
		}

		// The prefab under the path the weapon's data names, then the data on it (the data's entity is this prefab).
		static T Weapon<T>(string name, Action<T> fill) where T : PlayerWeapon
		{
			T weapon = Common.Prefab("Prefabs/Weapons/" + name, () =>
			{
				var w = Common.Add<T>(name);
				w.icon = Resources.Load<Sprite>("icon/weapon/" + name);
				fill(w);
				return w;
			});
			weapon.data = Resources.Load<PlayerWeaponData>("playerWeapon/" + name);
			return weapon;
		}

		// A ring on the ground where a tap lands, fading by itself.
		static GameObject TapEffect(string name)
		{
			return Common.Prefab<GameObject>(null, () =>
			{
				var effect = Common.Add<TapEffect>(name);
				effect.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/TapRing"));
				effect.lifespan = 0.6f;
				return effect.gameObject;
			});
		}
	}
}
