// The crises' prefabs under the path their data assets name ("Prefabs/Crisis/<name>"). Crises whose source is an
// object put on a ball (e.g. "object/rioter") need none. Art is blank.
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		static partial void RegisterCrises()
		{
			var littering = Common.Prefab("Prefabs/Crisis/littering", () =>
			{
				var l = Common.Add<Littering>("littering");
				l.rubbishSources = new[] { Rubbish("can", LitteringRubbish.Rotation.XY), Rubbish("bag", LitteringRubbish.Rotation.Y) };
				return l;
			});
			littering.data = Resources.Load<CrisisData>("crisis/littering");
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
