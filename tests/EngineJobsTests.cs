/*
 * Tests that build a scene from plain game objects and components, run it with Engine.Frame or
 * Engine.Play, and then check transforms, active flags, quality level or the gizmos that were
 * recorded. The constructor calls Engine.Reset, and xUnit builds a new instance for each test, so
 * every test starts from a reset engine. Each test then loads its own scene 0 through Scene.
 * Objects made inside the build callback are caught in locals so the asserts can read them after
 * frames have run.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Each component run as a scene holds it, through the engine's frames.</summary>
public class EngineJobsTests
{
	public EngineJobsTests() => Engine.Reset();

	/// <summary>
	/// Registers the callback as scene 0, named Test, and loads it. The tests read the locals that
	/// the callback assigns as soon as this returns.
	/// </summary>
	static void Scene(System.Action build)
	{
		Engine.AddScene(0, "Test", build);
		Engine.LoadScene(0);
	}

	/// <summary>
	/// Looks up a non-public instance field by name. GetField returns null for a name it doesn't
	/// find, so a misspelt field ends in a NullReferenceException here.
	/// </summary>
	static void SetPrivate(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

	/// <summary>
	/// Choices 0, 1 and 2 map to quality levels 0, 3 and 5. Choice 7 has no mapping, so it leaves
	/// the level at 4, the value set before the scene loads.
	/// </summary>
	[Theory]
	[InlineData(0, 0)]
	[InlineData(1, 3)]
	[InlineData(2, 5)]
	[InlineData(7, 4)]
	public void GraphicManagerMapsTheSavedChoiceOnAwake(int choice, int level)
	{
		PlayerPrefs.SetInt("graphic", choice);
		QualitySettings.SetQualityLevel(4);
		Scene(() => new GameObject("GraphicManager").AddComponent<GraphicManager>());
		Assert.Equal(level, QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void ChaseCameraSitsOnItsTargetAndEasesItsYaw()
	{
		Transform target = null, cam = null;
		Scene(() =>
		{
			target = new GameObject("target").transform;
			target.position = new Vector3(5, 1, 3);
			target.eulerAngles = new Vector3(0, 350, 0);
			var follow = new GameObject("camera").AddComponent<CameraSmoothFollow>();
			follow.target = target;
			cam = follow.transform;
			cam.eulerAngles = new Vector3(0, 20, 0);
		});
		// A single frame puts the camera on its target. The yaw only eases, though: starting from
		// 20, it turns the short way toward 350 and so is still between 0 and 20.
		Engine.Frame();
		Assert.Equal(target.position, cam.position);
		float yaw = cam.eulerAngles.y;
		// The short way round from 20 to 350 goes down through 0.
		Assert.True(yaw < 20 && yaw > 0, "yaw " + yaw);
		// Three seconds is enough for the eased yaw to settle at 350, to the nearest degree.
		Engine.Play(3);
		Assert.Equal(350, cam.eulerAngles.y, 0);
		// Moving the target again shows that position is copied every frame and is not eased.
		target.position = new Vector3(-2, 0, 8);
		Engine.Frame();
		Assert.Equal(target.position, cam.position);
	}

	/// <summary>
	/// The asserted end points fit local z = -7 × speed / MaxSpeed. For example, 60/60 gives -7,
	/// 40/80 gives -3.5, and 30/60 gives -3.5 after the car slows.
	/// </summary>
	[Fact]
	public void CameraTargetsEaseBackWithSpeed()
	{
		CarCustomScript car = null;
		QuickCarCustomSCript quick = null;
		Transform t1 = null, t2 = null;
		Scene(() =>
		{
			car = new GameObject("car").AddComponent<CarCustomScript>();
			car.MaxSpeed = 60;
			car.speed = 60;
			t1 = new GameObject("target").transform;
			t1.parent = car.transform;
			t1.gameObject.AddComponent<TargetCameraHelper>();
			quick = new GameObject("quick").AddComponent<QuickCarCustomSCript>();
			quick.AIcar = true;
			quick.MaxSpeed = 80;
			quick.speed = 40;
			t2 = new GameObject("target").transform;
			t2.parent = quick.transform;
			t2.gameObject.AddComponent<TargetHelperQuick>();
		});
		Engine.Frame();
		// After one frame the target has started back but has not yet reached -7.
		Assert.InRange(t1.localPosition.z, -7f, -0.01f);
		Engine.Play(2);
		Assert.Equal(-7, t1.localPosition.z, 2);
		Assert.Equal(-3.5f, t2.localPosition.z, 2);
		car.speed = 30;
		Engine.Play(2);
		Assert.Equal(-3.5f, t1.localPosition.z, 2);
	}

	[Fact]
	public void SkidTrailGoesPersistTimeAfterItLeavesItsWheel()
	{
		GameObject wheel = null, skid = null, trail = null;
		Scene(() =>
		{
			wheel = new GameObject("wheel");
			skid = new GameObject("skid");
			skid.transform.parent = wheel.transform;
			trail = new GameObject("trail");
			trail.transform.parent = skid.transform;
			// A persist time of 1 s lets the checks at 0.9 s and 1.1 s land on either side of it.
			SetPrivate(trail.AddComponent<SkidTrail>(), "m_PersistTime", 1f);
		});
		Engine.Play(2);
		// A GameObject converts to false once it has been destroyed, and that is what these
		// asserts test.
		Assert.True(trail);
		// The two seconds before this show the trail lasts as long as its skid stays under the
		// wheel. Detaching the skid is what starts the countdown.
		skid.transform.parent = null;
		Engine.Play(0.9f);
		Assert.True(trail);
		Engine.Play(0.2f);
		Assert.False(trail);
		Assert.True(skid);
	}

	[Fact]
	public void DestroyAfterHidesItsObjectAfterTimeOnEachEnable()
	{
		GameObject skid = null;
		Scene(() =>
		{
			skid = new GameObject("skid");
			// Because the object starts inactive, the second that follows shows the timer does
			// nothing until the object is enabled.
			skid.SetActive(false);
			skid.AddComponent<DestroyAfter>().time = 0.5f;
		});
		Engine.Play(1);
		Assert.False(skid.activeSelf);
		skid.SetActive(true);
		Engine.Play(0.4f);
		Assert.True(skid.activeSelf);
		Engine.Play(0.2f);
		Assert.False(skid.activeSelf);
		// The object is only deactivated, not destroyed.
		Assert.True(skid);
	}

	[Fact]
	public void NeverDestroyKeepsItsObjectThroughASceneLoad()
	{
		GameObject kept = null, other = null, child = null;
		Engine.AddScene(1, "Next", () => new GameObject("next"));
		Scene(() =>
		{
			kept = new GameObject("song");
			kept.AddComponent<NeverDestroy>();
			child = new GameObject("child");
			child.transform.parent = kept.transform;
			other = new GameObject("other");
		});
		Application.LoadLevel(1);
		Engine.Frame();
		Assert.True(kept);
		Assert.True(child);
		Assert.False(other);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void TestCodeTurnsThirtyPercentFromAToB()
	{
		TestCode code = null;
		Scene(() =>
		{
			code = new GameObject("test").AddComponent<TestCode>();
			code.a = new Vector3(10, 0, 0);
			// The asserts fit a 30 % step from a toward b in each Euler component: 10 + 0.3 × (20
			// − 10) = 13, 0.3 × 90 = 27, and z stays 0.
			code.b = new Vector3(20, 90, 0);
		});
		Engine.Frame();
		Vector3 e = code.transform.eulerAngles;
		Assert.Equal(13, e.x, 2);
		Assert.Equal(27, e.y, 2);
		Assert.Equal(0, e.z, 2);
	}

	[Fact]
	public void PathMakerDrawsTheOpenPathOfItsChildren()
	{
		Scene(() =>
		{
			GameObject path = new GameObject("path");
			path.AddComponent<PathMaker>().raycolor = Color.red;
			for (int i = 0; i < 3; i++)
			{
				GameObject p = new GameObject("p" + i);
				p.transform.parent = path.transform;
				p.transform.position = new Vector3(i * 10, 0, 0);
			}
		});
		Engine.DrawGizmos();
		// Three points give two segments and no closing segment back to the first point. The
		// spheres start at (10,0,0), one at the end of each segment.
		Assert.Equal(2, Gizmos.Lines.Count);
		Assert.Equal(new Vector3(0, 0, 0), Gizmos.Lines[0].from);
		Assert.Equal(new Vector3(10, 0, 0), Gizmos.Lines[0].to);
		Assert.Equal(new Vector3(20, 0, 0), Gizmos.Lines[1].to);
		Assert.Equal(2, Gizmos.Spheres.Count);
		Assert.Equal(new Vector3(10, 0, 0), Gizmos.Spheres[0].center);
		Assert.Equal(Color.red.r, Gizmos.Lines[0].color.r);
	}
}
