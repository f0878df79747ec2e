/*
 * These tests drive the tutorial scene through a scripted runner: Play.Start begins a new game,
 * Play.Do runs text commands (waits, taps, tilts, holds), Play.Look returns a text dump of the
 * visible UI, and Engine.Frame steps a single frame. Each test starts with Play.Start before any
 * command, then checks camera objects, control components, sprites, audio, PlayerPrefs and the
 * loaded scene as game time passes. Timings are measured with Time.realtimeSinceStartup. The story
 * test points PLAYERPREFS at a fresh temp file so that the stored TUT flag carries into its second
 * Play.Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The tutorial over its first race, and the story cut-scene, from a new game through the runner.</summary>
public class TutorialTests
{
	/// <summary>
	/// Keeps the order of Engine.Objects; the first test skips the first car and treats the rest as
	/// AI, so it relies on the player's car coming first.
	/// </summary>
	static GameObject[] Cars => Engine.Objects.Where(o => o.GetComponent<CarCustomScript>() != null).ToArray();

	/// <summary>A new game in the tutorial, skipped, its race started and driven by the README's steering until the countdown's GO.</summary>
	static void Racing() => Play.Do("wait 0.1", "tap SkipTutorial", "tap taptostart", "wait 3.1", "tilt 0.6", "hold accel");

	/// <summary>Plays frames until the condition holds (or the seconds run out); the seconds it took.</summary>
	static float Until(Func<bool> done, float seconds)
	{
		// Elapsed time includes the last check, so a condition that is already true returns about
		// zero without stepping a frame.
		float start = Time.realtimeSinceStartup;
		while (!done() && Time.realtimeSinceStartup - start < seconds) Engine.Frame();
		Play.NoErrors();
		return Time.realtimeSinceStartup - start;
	}

	// The tutorial, then its race until the AI takes the player's car over.
	[Fact]
	public void TutorialTeachesCameraAndTiltThenTheRaceHandsThePlayersCarToTheAi()
	{
		Play.Start();
		// At 1.9 seconds the camera button is still locked; by 2.1 the prompt and its arrow are
		// shown.
		Play.Do("wait 1.9");
		Assert.Contains("[CamPosition] (locked)", Play.Look());
		Play.Do("wait 0.2");
		Assert.Contains("tuttext: TRY TO CHANGE YOUR CAMERA VIEW\n  image arrow0: arrow0\n  [CamPosition]\n", Play.Look());
		Play.Do("tap CamPosition", "wait 0.1");
		Assert.True(Obj("CockpitCamera").activeSelf && !Obj("ChaseCamera").activeSelf && !Obj("CutsceneCamera").activeSelf);
		Assert.Contains("tuttext: TILT LEFT", Play.Look());
		Play.Do("tilt -0.6", "wait 0.3");
		Assert.Contains("tuttext: TILT RIGHT", Play.Look());
		Play.Do("tilt 0.6", "wait 0.3");
		string s = Play.Look();
		Assert.Contains("tuttext: USE HANDBRAKE FOR DRIFT THE CAR", s);
		Assert.Contains("[tutFinishButton]", s);
		Play.Do("tap tutFinishButton");
		s = Play.Look();
		Assert.Contains("[taptostart]", s);
		Assert.Contains("image accel", s);
		Assert.DoesNotContain("tuttext", s);
		Play.Do("tap taptostart", "wait 3.1", "hold accel", "wait 1");
		// Every car after the first drives under AIControlTUT, while the player still has
		// UserControlTUT.
		Assert.All(Cars.Skip(1), c => Assert.True(c.GetComponent<AIControlTUT>().enabled));
		GameObject player = Obj("PlayerCar");
		Assert.True(player.GetComponent<UserControlTUT>().enabled);
		Assert.All(Cars, c => Assert.True(c.GetComponent<CarCustomScript>().speed > 5));
		// Waits up to 20 seconds for the handover; the asserts below fail if it never comes.
		Until(() => player.GetComponent<AIControlTUT>().enabled, 20);
		Assert.False(player.GetComponent<UserControlTUT>().enabled);
		// The handover happens within 8 units of the FinishwithAI object.
		Assert.InRange(Vector3.Distance(player.transform.position, Obj("FinishwithAI").transform.position), 0, 8);
	}

	// The story, from the StartStory trigger to the menu.
	[Fact]
	public void StoryRunsInItsTimedOrderThenStoresTheTutorialDoneAndTheNextStartOpensTheMenu()
	{
		// A unique file per run keeps the stored TUT flag from leaking into other runs; the
		// finally block clears the variable and deletes the file.
		string file = Path.Combine(Path.GetTempPath(), "tuttests-" + Guid.NewGuid() + ".prefs");
		Environment.SetEnvironmentVariable("PLAYERPREFS", file);
		try
		{
			Play.Start();
			Racing();
			var trigger = Get<StartStory>("StartStory");
			// Reads the private instance flag by reflection; if the field is renamed, GetField
			// returns null and GetValue throws.
			FieldInfo story = typeof(StartStory).GetField("story", BindingFlags.NonPublic | BindingFlags.Instance);
			Until(() => (bool)story.GetValue(trigger), 30);
			Text sub = Get<Text>("subtitle");
			CanvasGroup fader = Get<CanvasGroup>("Fader");
			// The fader starts rising about 2 seconds after the flag is set, and the subtitle
			// appears about 1 second after that, showing BUSTED with the fader back at 0.
			Assert.InRange(Until(() => fader.alpha > 0, 5), 1.9f, 2.1f);
			Assert.InRange(Until(() => sub.gameObject.activeInHierarchy, 5), 0.9f, 1.1f);
			Assert.Equal("BUSTED", sub.text);
			Assert.Equal(0, fader.alpha);
			Image pic = Get<Image>("StoryPicture");
			float busted = Time.realtimeSinceStartup;
			var seen = new List<string>();
			string text = sub.text, sprite = null;
			bool fading = false;
			// Logs each change of subtitle (its first 12 characters) and of picture sprite, plus
			// the first fade, each stamped with seconds since BUSTED at one decimal. The loop ends
			// on a scene change, a destroyed subtitle or after 45 seconds.
			while (Application.loadedLevelName == "Tutorial" && Time.realtimeSinceStartup - busted < 45)
			{
				Engine.Frame();
				string at = (Time.realtimeSinceStartup - busted).ToString("0.0") + " ";
				// Unity's overloaded null check is true once the subtitle object is destroyed by
				// the scene change.
				if (!sub) break;
				if (sub.text != text) seen.Add(at + string.Concat((text = sub.text).Take(12)));
				if (pic.overrideSprite?.name != sprite) seen.Add(at + (sprite = pic.overrideSprite.name));
				if (fader.alpha > 0 && !fading) { fading = true; seen.Add(at + "fade"); }
			}
			// The last entry is the scene the loop ended in, for example "38.2 Menu".
			seen.Add((Time.realtimeSinceStartup - busted).ToString("0.0") + " " + Application.loadedLevelName);
			Assert.Equal(new[]
			{
				"2.2 StoryPic0", "2.4 Officer: Mar", "4.5 Banned from ", "6.4 Hit and Run ", "7.5 and yesterda", "9.5 mark: Look!",
				"9.9 that was a f", "13.5 Stop it mark", "16.7 I will leave", "20.2 Mark : Okay!", "22.7 Officer: GOO",
				"23.2 StoryPic1", "23.4 This is Deni", "25.2 Every year h", "29.2 StoryPic0", "29.4 Your Job is ",
				"34.2 StoryPic2", "34.4 We will prov", "37.2 fade", "38.2 Menu",
			}, seen);
			Assert.Equal(1, PlayerPrefs.GetInt("TUT"));
			// The second start reuses the same prefs file, so the stored flag sends it straight to
			// the menu.
			Play.Start();
			Play.Do("wait 0.1");
			Assert.Equal("Menu", Application.loadedLevelName);
		}
		finally { Environment.SetEnvironmentVariable("PLAYERPREFS", null); File.Delete(file); }
	}

	// The rules the jobs rest on.
	[Fact]
	public void TiltCountsOnlyAfterTheCameraChange_LeftThenRight_EachPast25Degrees()
	{
		Play.Start();
		// A tilt before the camera change is ignored, and a tap while the button is locked is only
		// logged.
		Play.Do("tilt -0.6", "wait 1", "tap CamPosition", "wait 1.1");
		Assert.Contains("CamPosition is locked", Play.Output.ToString());
		Assert.Contains("tuttext: TRY TO CHANGE YOUR CAMERA VIEW", Play.Look());
		// 0.5 is 22.5 degrees; 0.57 is 25.65.
		Play.Do("tilt -0.5", "tap CamPosition", "wait 1", "tap CamPosition");
		Assert.Contains("CamPosition is locked", Play.Output.ToString());
		Assert.Contains("tuttext: TILT LEFT", Play.Look());
		// Tilting right first does not count; left must come before right.
		Play.Do("tilt 0.6", "wait 1");
		Assert.Contains("tuttext: TILT LEFT", Play.Look());
		Play.Do("tilt -0.57", "wait 1");
		Assert.Contains("tuttext: TILT RIGHT", Play.Look());
		Play.Do("tilt 0.5", "wait 1");
		Assert.Contains("tuttext: TILT RIGHT", Play.Look());
		Play.Do("tilt 0.57", "wait 1");
		Assert.Contains("tuttext: USE HANDBRAKE FOR DRIFT THE CAR", Play.Look());
		// The tutorial leaves the chase camera on and the cockpit camera off.
		Assert.True(Obj("ChaseCamera").activeSelf && !Obj("CockpitCamera").activeSelf);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void SkipTutorialAtAnyPointLeavesOnlyTheRaceControls(int stage)
	{
		Play.Start();
		// Stage 0 skips before the camera prompt, stage 1 after the camera change, stage 2 after
		// the left tilt.
		Play.Do(new[] { new[] { "wait 0.1" }, new[] { "wait 2.1", "tap CamPosition" }, new[] { "wait 2.1", "tap CamPosition", "tilt -0.6", "wait 0.5" } }[stage]);
		// After a skip the camera prompt never comes, and tilting steers without the tutorial's steps.
		Play.Do("tap SkipTutorial", "wait 2.5");
		// The view at the time of the skip is recorded to show that later tilts do not switch it.
		bool chase = Obj("ChaseCamera").activeSelf;
		Play.Do("tilt -0.6", "wait 0.5", "tilt 0.6", "wait 0.5");
		Assert.False(Get<Button>("CamPosition").interactable || Obj("arrow0").activeSelf || Obj("arrow1").activeSelf);
		Assert.Equal(chase, Obj("ChaseCamera").activeSelf);
		string s = Play.Look();
		foreach (string shown in new[] { "[taptostart]", "image accel", "image handbrake", "[pause]" }) Assert.Contains(shown, s);
		foreach (string gone in new[] { "tuttext", "arrow", "tuthand", "[CamPosition]", "[SkipTutorial]", "[tutFinishButton]" }) Assert.DoesNotContain(gone, s);
		Assert.False(Obj("CutsceneCamera").activeSelf);
		Assert.NotEqual(Obj("ChaseCamera").activeSelf, Obj("CockpitCamera").activeSelf);
	}

	/// <summary>
	/// The player's car is released by enabling UserControlTUT; every other car by enabling
	/// AIControlTUT.
	/// </summary>
	static bool Released(GameObject c) => c.name == "PlayerCar" ? c.GetComponent<UserControlTUT>().enabled : c.GetComponent<AIControlTUT>().enabled;

	[Fact]
	public void CountdownShowsASpriteEachSecondAndReleasesEveryCarAtThree()
	{
		Play.Start();
		Play.Do("wait 0.1", "tap SkipTutorial", "tap taptostart", "wait 0.5");
		// Exactly one one-shot, named Countdown, has played by 0.5 seconds.
		Assert.Equal("Countdown", Get<AudioSource>("Racemanager").shots.Single().name);
		// The sprites are checked at 0.5, 1.5, 2.5 and 3.5 seconds after the tap; the cars are
		// released only when GO shows.
		foreach (string sprite in new[] { "Count3", "Count2", "Count1", "CountGo" })
		{
			string s = Play.Look();
			Assert.Contains("image Countdown: " + sprite + "\n  image ApplyAccel", s);
			Assert.All(Cars, c => Assert.Equal(sprite == "CountGo", Released(c)));
			Play.Do("wait 1");
		}
		Assert.DoesNotContain("Countdown", Play.Look());
		Assert.DoesNotContain("ApplyAccel", Play.Look());
		// The manager stays on while the theme comes back up, and turns itself off at 0.9.
		AudioSource theme = Get<AudioSource>("ThemeSong");
		Assert.True(Obj("Racemanager").activeSelf && theme.volume < 0.9f);
		Play.Do("wait 3");
		Assert.True(!Obj("Racemanager").activeSelf && theme.volume >= 0.9f);
	}

	[Fact]
	public void PauseOrLeavingTheAppStopsTheCountdownUntilResume_RestartReloadsTheTutorial()
	{
		Play.Start();
		// Going to the background pauses the game with timeScale 0, so Count3 is still shown 2
		// seconds later.
		Play.Do("wait 0.1", "tap SkipTutorial", "tap taptostart", "wait 0.5", "background", "wait 2");
		Assert.Equal(0, Time.timeScale);
		string s = Play.Look();
		Assert.Contains("image Countdown: Count3", s);
		Assert.Contains("[Resume]", s);
		// The countdown is at 0.5 seconds when paused, and 0.5 + 0.6 after the resume gives
		// Count2.
		Play.Do("foreground", "tap Resume", "wait 0.6");
		Assert.Contains("image Countdown: Count2", Play.Look());
		Assert.DoesNotContain("[Resume]", Play.Look());
		Play.Do("wait 3", "tap pause");
		Assert.Equal(0, Time.timeScale);
		// Restart reloads scene index 2 and sets timeScale back to 1.
		Play.Do("tap Restart", "wait 0.1");
		Assert.Contains("scene 2 Tutorial loaded", Play.Output.ToString());
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("[SkipTutorial]", Play.Look());
	}

	[Fact]
	public void ATippedCarComesBackTwoSecondsLaterAtTheStart_OrAtTheRespawnPointOnceItCameNear()
	{
		Play.Start();
		Racing();
		Play.Do("wait 1");
		GameObject car = Obj("PlayerCar"), boom = Obj("Explosion");
		// A 40 degree roll tips the car; the explosion is parented to it.
		car.transform.Rotate(0, 0, 40);
		Play.Do("wait 0.1", "release accel", "tilt 0");
		Vector3 at = car.transform.position;
		Assert.True(boom.activeSelf && boom.transform.parent == car.transform);
		// At 1.9 seconds after the tip the car has not moved; by 2.1 it is back in the player's
		// slot, upright and facing +z.
		Play.Do("wait 1.8");
		Assert.Equal(at, car.transform.position);
		Play.Do("wait 0.2");
		Assert.Equal(Track.PlayerSlot, car.transform.position);
		Assert.True(car.transform.forward.z > 0.999f && car.transform.up.y > 0.999f);
		Assert.False(boom.activeSelf);
		// A 40 degree pitch counts as tipped too.
		car.transform.Rotate(40, 0, 0);
		Play.Do("wait 0.1");
		Assert.True(boom.activeSelf);
		Play.Do("wait 2");
		Vector3 respawn = Obj("RespawnPosition").transform.position;
		// Placing the car 30 units short of the respawn point counts as having come near it, so
		// the next tip returns it there.
		car.transform.position = respawn + new Vector3(0, 0, -30);
		Play.Do("wait 0.1");
		car.transform.Rotate(0, 0, 40);
		Play.Do("wait 2.2");
		Assert.Equal(respawn, car.transform.position);
	}

	[Fact]
	public void StorySkipFadesOutAtOnceStoresTheTutorialDoneAndOpensTheMenu()
	{
		Play.Start();
		Racing();
		Text sub = Get<Text>("subtitle");
		Until(() => sub.gameObject.activeInHierarchy, 30);
		// Banned shows from 4.5 seconds after BUSTED and changes at 6.4, so 6.3 seconds after the
		// subtitle appears it is still shown.
		Play.Do("wait 6.3");
		Assert.StartsWith("Banned", sub.text);
		CanvasGroup fader = Get<CanvasGroup>("Fader");
		Play.Do("tap skip", "wait 0.5");
		// About half faded 0.5 seconds after the skip, so the fade takes about a second.
		Assert.InRange(fader.alpha, 0.45f, 0.55f);
		Play.Do("wait 0.4");
		Assert.StartsWith("Banned", sub.text);
		// At 0.9 seconds the flag is not yet stored; by 1.1 it is stored and the menu is loaded.
		Assert.Equal(0, PlayerPrefs.GetInt("TUT"));
		Play.Do("wait 0.2");
		Assert.Equal(1, PlayerPrefs.GetInt("TUT"));
		Assert.Equal("Menu", Application.loadedLevelName);
	}
}
