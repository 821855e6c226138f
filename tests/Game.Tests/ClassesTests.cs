using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClassesTests
{
	class Controller : GameController { protected override void Awake() { } protected override void Start() { } }

	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

	[Fact]
	public void SphereGeometryStaysOnThePlanet()
	{
		var position = new Vector3(0, 68, 0);
		var tangent = MathUtil.direction2Tangent(new Vector3(3, 5, 4), position);
		Near(new Vector3(3, 0, 4), tangent);
		var rotation = MathUtil.direction2Rotation(new Vector3(3, 5, 4), position);
		Near(Vector3.up, rotation * Vector3.up);
		Near(new Vector3(0.6f, 0, 0.8f), rotation * Vector3.forward);

		Assert.True(SphereDetect.raycast(new Ray(new Vector3(0, 0, -200), Vector3.forward), Vector3.zero, 68, out Ray hit));
		Near(new Vector3(0, 0, -68), hit.origin);
		Near(Vector3.back, hit.direction);
		Assert.False(SphereDetect.raycast(new Ray(new Vector3(0, 70, -200), Vector3.forward), Vector3.zero, 68, out hit));
		Assert.False(SphereDetect.raycast(new Ray(new Vector3(0, 0, -200), Vector3.back), Vector3.zero, 68, out hit));
	}

	[Fact]
	public void ClosestPointOnMeshAndShuffle()
	{
		var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward, new Vector3(5, 0, 0), new Vector3(7, 0, 0), new Vector3(5, 0, 2) } };
		mesh.triangles = new[] { 0, 1, 2, 3, 4, 5 };
		var finder = new BaryCentricDistance(mesh);
		var result = finder.GetClosestTriangleAndPoint(new Vector3(5.5f, 3, 0.5f));
		Assert.Equal(1, result.triangle);
		Near(new Vector3(5.5f, 0, 0.5f), result.closestPoint);
		result = finder.GetClosestTriangleAndPoint(new Vector3(-1, 1, -1));
		Assert.Equal(0, result.triangle);
		Near(Vector3.zero, result.closestPoint);
		Near(new Vector3(0.5f, 0, 0.5f), finder.GetClosestTriangleAndPoint(new Vector3(1, -2, 1)).closestPoint);

		var list = Enumerable.Range(0, 20).ToList();
		RandomMisc.RandomSort(list);
		Assert.NotEqual(Enumerable.Range(0, 20), list);
		Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(i => i));
	}

	[Fact]
	public void PrefabSingletonMakesOneCopy()
	{
		EngineLoop.Reset();
		var prefab = EngineLoop.MakePrefab(new GameObject("gunFire").AddComponent<SingletonGunFire>());
		var first = prefab.GetOrCreate();
		Assert.NotSame(prefab, first);
		Assert.Same(first, prefab.GetOrCreate());
	}

	[Fact]
	public void TextBubbleHidesAfterItsDurationInGameTime()
	{
		EngineLoop.Reset();
		UpperPanelTextBubble bubble = null;
		EngineLoop.Build(() => {
			bubble = new GameObject("bubble").AddComponent<UpperPanelTextBubble>();
			bubble.text = bubble.gameObject.AddComponent<Text>();
			bubble.usaSide = new GameObject("usa");
			bubble.avatarSide = new GameObject("avatar");
		});
		bubble.showText("hi", true, 1f);
		Assert.True(bubble.avatarSide.activeSelf && !bubble.usaSide.activeSelf);
		Assert.Equal("hi", bubble.text.text);
		EngineLoop.Run(0.5f);
		Assert.True(bubble.isShowingText());
		Time.timeScale = 0;
		EngineLoop.Run(2f);
		Time.timeScale = 1;
		Assert.True(bubble.isShowingText());
		EngineLoop.Run(0.6f);
		Assert.False(bubble.isShowingText());

		bubble.showText("stay", false, -1);
		Assert.True(bubble.usaSide.activeSelf && !bubble.avatarSide.activeSelf);
		EngineLoop.Run(10f);
		Assert.True(bubble.isShowingText());
	}

	[Fact]
	public void ZombieBitesTheHealthyBall()
	{
		EngineLoop.Reset();
		Random.InitState(1);
		var clip = new AnimationClip { name = "clip" };
		var balls = new List<CountryBall>();
		ZombieApocalypse apocalypse = null;
		EngineLoop.Build(() => {
			new GameObject("game").AddComponent<Controller>().planet = new GameObject("planet").AddComponent<Planet>();
			GameController.instance.planet.radius = 68;
			foreach (var position in new[] { new Vector3(0, 68, 0), new Vector3(13, 66.75f, 0) }) {
				var go = new GameObject("ball");
				go.AddComponent<Animation>();
				var ball = go.AddComponent<CountryBall>();
				ball.renderer = go.AddComponent<SkinnedMeshRenderer>();
				ball.renderer.sharedMaterials = new[] { new Material((Shader)null) };
				ball.animations = new CountryBall.Animations { idleAnimations = new[] { clip }, walkAnimation = clip, jumpAnimation = clip, pressAnimation = clip, hitAnimation = clip };
				go.transform.position = position;
				balls.Add(ball);
			}
			apocalypse = new GameObject("zombies").AddComponent<ZombieApocalypse>();
			apocalypse.transformAnimation = apocalypse.idleAnimation = apocalypse.walkAnimation = apocalypse.biteAnimation = clip;
			apocalypse.attackSFX = new AudioClip();
			apocalypse.particleEffect = new GameObject("effect");
			apocalypse.moaningSFX = apocalypse.gameObject.AddComponent<AudioSource>();
		});
		EngineLoop.Run(6f);
		Assert.All(balls, b => Assert.NotNull(b.GetComponent<ZombieBehaviour>()));
		Assert.Empty(CountryBall.getInnocentList());
		Assert.Equal(2, apocalypse.patientList.Count);
	}
}
