/*
 * Plays the single-player race scenes through Play's runner commands and frame stepping, then
 * checks UI texts, PlayerPrefs and component state. Every test starts from Play.AtMenu or
 * Play.Start, and both reset the engine first. Race puts prefs in place, loads a scene and starts
 * the player driving. Until steps frames at 60 a second of game time and fails only after NoErrors
 * has had a chance to report a script exception. Scenes are only ever reached by frame stepping,
 * never by waiting on the clock.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The race levels and quick races, played through the runner's scenes and commands.</summary>
public class RaceTests
{
	/// <summary>
	/// Reads the Place1 to Place6 texts in that order, so index 0 is first place.
	/// </summary>
	static string[] Places() => Enumerable.Range(1, 6).Select(i => Text("Place" + i)).ToArray();
	static CarCustomScript Car(string name) => Get<CarCustomScript>(name);
	/// <summary>
	/// Looked up again on every use rather than cached, so it always reads the current PlayerCar
	/// object.
	/// </summary>
	static Transform Player => Obj("PlayerCar").transform;

	/// <summary>A new game's first-run values, the race scene loaded as Go loads it, the countdown tapped; the player drives by the README's steering.</summary>
	static void Race(string scene, bool steer = true, params string[] prefs)
	{
		Play.AtMenu();
		// Extra prefs come as name and value pairs, with the value parsed as an int. For example,
		// "mycar", "4" sets mycar to 4. They are set after AtMenu and before LoadLevel, so they
		// are in place when the race scene loads.
		for (int i = 0; i < prefs.Length; i += 2) PlayerPrefs.SetInt(prefs[i], int.Parse(prefs[i + 1]));
		Application.LoadLevel(scene);
		// The 0.1 s wait lets the loaded scene come up before its start button is tapped. The
		// accelerator then stays held for the rest of the test unless released.
		Play.Do("wait 0.1", "tap TapToSTartButton", "hold accel");
		if (steer) Play.Do("tilt 0.6");
	}

	/// <summary>Plays frames until the condition holds, at most the seconds given.</summary>
	static void Until(Func<bool> done, float seconds)
	{
		// Each second allows 60 frames, so a 40 s limit allows up to 2400 frames, and the loop
		// ends early once done holds. NoErrors runs before the final assert, so a script exception
		// is reported in place of a timeout.
		for (int f = 0; f < seconds * 60 && !done(); f++) Engine.Frame();
		Play.NoErrors();
		Assert.True(done(), "not within " + seconds + " s");
	}

	// A story race from the map, finished third by the README's steering.
	[Fact]
	public void Level1FromTheMapCountsDownLapsAndFinishesThirdUnlockingLevel2()
	{
		Play.AtMenu();
		Play.Do("tap StoryModeButton", "tap MapTour1", "tap Go", "wait 0.5");
		Assert.Equal("Level1", Application.loadedLevelName);
		Assert.Equal(new[] { "3000", "2000", "1000" }, new[] { Text("PrizeFirst1"), Text("PrizeFirst2"), Text("PrizeFirst3") });
		Play.Do("tap TapToSTartButton", "hold accel", "tilt 0.6", "wait 1.1");
		Image count = Get<Image>("Countdown");
		Assert.True(count.enabled && !Shown("TapToStart") && !Shown("PrizePanel") && Shown("ChaseCamera") && !Shown("StartCamera"));
		// One second is 60 frames, so the countdown sprite is checked at 1.1 s, then at 2.1 s,
		// after tapping start.
		Assert.Equal("count3", count.overrideSprite.name);
		Play.Do("wait 1");
		Assert.Equal("count2", count.overrideSprite.name);
		Play.Do("wait 0.7");
		// At 2.8 s every car still stands. By 3.1 s the sprite is count1 and each car has a speed
		// above zero.
		Assert.All(Engine.Objects.Select(o => o.GetComponent<CarCustomScript>()).Where(c => c != null), c => Assert.Equal(0, c.speed));
		Play.Do("wait 0.3");
		Assert.Equal("count1", count.overrideSprite.name);
		Assert.All(Engine.Objects.Select(o => o.GetComponent<CarCustomScript>()).Where(c => c != null), c => Assert.True(c.speed > 0));
		Play.Do("tap CamPosition");
		Assert.True(Shown("CockpitCamera") && !Shown("ChaseCamera"));
		// After 35 s the player is still on the first lap, third of six.
		Play.Do("wait 35");
		Assert.Equal("1/3", Text("Lap"));
		Assert.Equal("3/6", Text("Position"));
		Assert.False(Get<Image>("WrongWay").enabled);
		Until(() => Shown("Leaderboard"), 40);
		Assert.Equal("3/3", Text("Lap"));
		// When the leaderboard first shows, the three cars still racing show "On Race!".
		Assert.Equal(new[] { "Blaze", "Nitro", "You", "On Race!", "On Race!", "On Race!" }, Places());
		Assert.Equal(1000, PlayerPrefs.GetInt("coins"));
		// Finishing third on Level1 leaves Level at 2 and Level1's status at 2, and sets Level2 to
		// 1.
		Assert.Equal(new[] { 2, 2, 1 }, new[] { PlayerPrefs.GetInt("Level"), PlayerPrefs.GetInt("Level1"), PlayerPrefs.GetInt("Level2") });
		// At the finish the player's car is handed from UserControl to AIcontrol.
		Assert.True(Get<AIcontrol>("PlayerCar").enabled && !Get<UserControl>("PlayerCar").enabled);
		Play.Do("wait 15");
		Assert.Equal(new[] { "Blaze", "Nitro", "You", "Viper", "Ghost", "Rook" }, Places());
		// The output is cleared so the Contains check sees only what the Next tap printed.
		Play.Output.GetStringBuilder().Clear();
		Play.Do("tap Next", "wait 0.2");
		Assert.Contains("scene 1 Menu loaded", Play.Output.ToString());
		Assert.True(Shown("MapArea"));
	}

	// A quick race from the menu's quick race panel and the garage.
	[Fact]
	public void QuickEasyFromTheGarageRacesTheChosenBodyPaysThirdAndHandsTheCarToItsAi()
	{
		Play.AtMenu();
		Play.Do("tap QuickRace", "tap EasyQuickRace", "tap Go", "wait 0.5");
		Assert.Equal("QuickEasy", Application.loadedLevelName);
		var car = Get<QuickCarCustomSCript>("PlayerCar");
		// With no mycar pref, only the first body is active, and its wheels are the ones raced.
		Assert.Equal(new[] { true, false, false, false, false }, car.choosedCar.Select(b => b.activeSelf));
		Assert.Same(car.DodgeWheel[4], car.wheelTransform[4]);
		Assert.Equal(new[] { "1500", "1000", "500" }, new[] { Text("PrizeFirst1"), Text("PrizeFirst2"), Text("PrizeFirst3") });
		Play.Do("tap TapToSTartButton", "hold accel", "tilt 0.6", "wait 3.5", "tap CamPosition");
		Assert.True(Shown("DodgeCockpit") && !Shown("ChaseCamera"));
		Until(() => Shown("Leaderboard"), 75);
		Assert.Equal(new[] { "Blaze", "Nitro", "You" }, Places().Take(3));
		Assert.Equal(500, PlayerPrefs.GetInt("coins"));
		// After the finish the AI keeps the car moving. It must cover more than 30 units in 2 s
		// and stay within 10 of a circle of radius Track.R centred at (Track.R, 0, 0).
		Vector3 at = Player.position;
		Play.Do("wait 2");
		Assert.True(Get<QuickAIControl>("PlayerCar").enabled && !Get<QuickUserControl>("PlayerCar").enabled);
		Assert.True(Vector3.Distance(at, Player.position) > 30 && Math.Abs(Vector3.Distance(Player.position, new Vector3(Track.R, 0, 0)) - Track.R) < 10);
	}

	[Fact]
	public void QuickRaceBodyWheelsHandAndCockpitFollowMycar()
	{
		string name = "Buggati";
		// mycar 4 is the body whose objects carry the "Buggati" prefix. Steering is off because
		// only the car's set-up is checked.
		Race("QuickHard", false, "mycar", "4");
		var car = Get<QuickCarCustomSCript>("PlayerCar");
		Assert.Equal(new[] { name + "Body" }, car.choosedCar.Where(b => b.activeSelf).Select(b => b.name));
		Assert.Same(Obj(name + "Hand"), car.hand);
		// The wheels are every descendant of the chosen body whose name starts with "wheel", in
		// hierarchy order.
		Assert.Equal(Obj(name + "Body").GetComponentsInChildren<Transform>().Select(t => t.gameObject).Where(g => g.name.StartsWith("wheel")), car.wheelTransform);
		Play.Do("wait 3.5", "tap CamPosition");
		Assert.True(Shown(name + "Cockpit") && !Shown("ChaseCamera"));
	}

	/// <summary>Places 1 to 3 pay; the rate halves once the place's status is reached; a top three on the highest unlocked level unlocks the next.</summary>
	[Theory]
	[InlineData("Level1", 1, 1, 1, 3000, 4, 2, 1)]
	[InlineData("Level2", 3, 4, 1, 3000, 4, 3, 0)]
	[InlineData("Level5", 9, 1, 2, 10000, 3, 9, 0)]
	[InlineData("Level2", 2, 2, 3, 1000, 2, 3, 1)]
	[InlineData("Level1", 1, 1, 4, 0, 1, 1, 0)]
	[InlineData("QuickHard", 1, 0, 2, 3000, 0, 1, 0)]
	public void FinishPaysAndRaisesTheLevelsStatus(string scene, int level, int status, int place, int coins, int statusAfter, int levelAfter, int nextAfter)
	{
		// A story level keys its status by the scene name, and the next level's key is built from
		// the digits after "Level". For example, Level2 gives Level3. A quick race uses "none" for
		// both keys.
		string name = scene.StartsWith("Level") ? scene : "none";
		string next = scene.StartsWith("Level") ? "Level" + (int.Parse(scene.Substring(5)) + 1) : "none";
		Race(scene, false, "Level", level.ToString(), name, status.ToString());
		MonoBehaviour manager = Get<MonoBehaviour>("RaceManager");
		// Ranking is called by reflection, with rival ids first and the player's id 0 last, so the
		// player finishes in the given place. For place 3 the calls are 3, 1, then 0.
		foreach (int id in new[] { 3, 1, 5, 4, 2 }.Take(place - 1).Append(0))
			manager.GetType().GetMethod("Ranking").Invoke(manager, new object[] { id });
		Assert.Equal(new[] { "Viper", "Blaze", "Rook", "Ghost", "Nitro" }.Take(place - 1).Append("You"), Places().Take(place));
		Assert.Equal(coins, PlayerPrefs.GetInt("coins"));
		// Trace of the Level5 row: Level is 9, status 1 and place 2. The player gets 10000 coins,
		// status rises to 3, Level stays 9 and Level6 stays 0. Level5 is not the highest unlocked
		// level, so nothing is unlocked.
		Assert.Equal(new[] { statusAfter, levelAfter, nextAfter }, new[] { PlayerPrefs.GetInt(name), PlayerPrefs.GetInt("Level"), PlayerPrefs.GetInt(next) });
	}

	[Fact]
	public void WrongWayShowsOnlyWhileDrivingBackwards()
	{
		Race("Level1");
		// For the first 25 s of forward driving the sign is checked once a second and must never
		// show.
		for (int s = 0; s < 25; s++)
		{
			Play.Do("wait 1");
			Assert.False(Get<Image>("WrongWay").enabled, "wrong way at " + s + " s");
		}
		// Back past the distance it had at the last marker, the sign shows; forward again, it goes.
		Player.Rotate(0, 180, 0);
		// Turned round, the sign must show within 120 frames, and within another 120 once turned
		// back.
		Until(() => Get<Image>("WrongWay").enabled, 2);
		Player.Rotate(0, 180, 0);
		Until(() => !Get<Image>("WrongWay").enabled, 2);
	}

	[Fact]
	public void TheObstacleCutsThePlayersSpeedByAThird()
	{
		Race("Level1", false);
		CarCustomScript car = Car("PlayerCar");
		AudioSource crash = Obj("PlayerCar").transform.FindChild("crashAudio").GetComponent<AudioSource>();
		float before = 0;
		// The lambda keeps the last speed in before until speed drops, so before holds the speed
		// just before the hit. The limit is 8 s.
		Until(() => { bool cut = car.speed < before; if (!cut) before = car.speed; return cut; }, 8);
		// About two thirds of the speed is left after the hit. There is one crash clip, and the
		// hit happens between z 70 and 77.
		Assert.InRange(car.speed / before, 0.64f, 0.67f);
		Assert.StartsWith("crash", crash.shots.Single().name);
		Assert.True(Player.position.z > 70 && Player.position.z < 77, "hit at " + Player.position);
	}

	[Fact]
	public void PauseResumeBackgroundRestartAndGoHome()
	{
		Race("Level1");
		Play.Do("wait 5", "tap pause");
		Vector3 at = Player.position;
		Play.Do("wait 2");
		// Pause sets timeScale to 0, so the car stays put through two seconds of frames.
		Assert.True(Shown("PausePanel") && at == Player.position && Time.timeScale == 0);
		Play.Do("tap Resume", "wait 1");
		Assert.True(!Shown("PausePanel") && at != Player.position);
		// Going to the background and back brings the pause panel up by itself.
		Play.Do("background", "foreground");
		at = Player.position;
		Play.Do("wait 1");
		Assert.True(Shown("PausePanel") && at == Player.position);
		Play.Do("tap Restart", "wait 0.5");
		// Restart puts the car back on Track.PlayerSlot and restores timeScale to 1.
		Assert.True(Shown("TapToStart") && Player.position == Track.PlayerSlot && Time.timeScale == 1);
		Play.Output.GetStringBuilder().Clear();
		// The output is cleared first, so only the GoHome tap's scene load is matched. Home shows
		// the main menu, not the map.
		Play.Do("tap TapToSTartButton", "tap pause", "tap GoHome", "wait 0.2");
		Assert.Contains("scene 1 Menu loaded", Play.Output.ToString());
		Assert.True(Shown("MainMenu") && !Shown("MapArea"));
	}

	[Fact]
	public void TippedCarsArePutBackOnTheLastMarkerFacingTheNext()
	{
		Race("Level1");
		Play.Do("wait 25");
		var user = Get<UserControl>("PlayerCar");
		// After 25 s the car has passed at least one marker, so next - 1 is a valid marker index.
		int next = user.nextWrongTrack;
		// A 40 degree roll wrecks the car. About a second later it is put on marker next - 1,
		// facing marker next.
		Player.Rotate(0, 0, 40);
		Play.Do("wait 1");
		Assert.True(Shown("Explosion") && Car("PlayerCar").speed == 0);
		Play.Do("wait 1.1");
		Transform[] markers = user.wrongDirgroup.Cast<Transform>().ToArray();
		Assert.False(Shown("Explosion"));
		Assert.True(Vector3.Distance(markers[next - 1].position, Player.position) < 2);
		Assert.True(Vector3.Dot(Player.forward, (markers[next].position - markers[next - 1].position).normalized) > 0.99f);
		// An AI car that falls is put back on a path point at once, facing along the path.
		Transform ai = Obj("AICar3").transform;
		// Dropping the AI 6 units puts it back within 0.05 s, three frames, on its nearest path
		// point.
		ai.position += new Vector3(0, -6, 0);
		Play.Do("wait 0.05");
		Transform point = Get<AIcontrol>("AICar3").pathgroup.Cast<Transform>().OrderBy(p => Vector3.Distance(p.position, ai.position)).First();
		Assert.True(Vector3.Distance(point.position, ai.position) < 1 && Vector3.Dot(point.forward, ai.forward) > 0.99f, "AI at " + ai.position);
		// Pitched past 30 degrees, end over end, the player's car is wrecked too.
		Player.Rotate(40, 0, 0);
		Play.Do("wait 0.1");
		Assert.True(Shown("Explosion"));
	}

	[Fact]
	public void ButtonControlsSteerAndFullSteerHeldPastSevenTenthsPullsTheHandbrake()
	{
		Race("Level1", false);
		Play.Do("tap Contoller");
		Assert.True(Shown("ButtonControls") && !Shown("TiltControls"));
		// Full right is held for 0.5 s with no skid. By 0.9 s, past seven tenths of a second, skid
		// marks and brake audio are on and speed falls. Releasing clears the skid.
		Play.Do("wait 8", "hold right", "wait 0.5");
		CarCustomScript car = Car("PlayerCar");
		Assert.False(car.skidObject[0].activeSelf);
		float speed = car.speed;
		Play.Do("wait 0.4");
		Assert.True(car.skidObject[0].activeSelf && car.audiobrake.enabled && car.speed < speed);
		Play.Do("release right", "wait 0.2");
		Assert.False(car.skidObject[0].activeSelf);
		Play.Do("tap Contoller");
		Assert.True(Shown("TiltControls") && !Shown("ButtonControls"));
	}

	// The keyboard drives the scripts' editor path, which the phone's scene leaves off.
	[Fact]
	public void KeyboardDrivesWhenTheSceneIsSetForTheEditor()
	{
		Race("Level1", false);
		// Turning mobile off switches to the keyboard axes. The held accelerator is released so
		// the Vertical axis alone drives.
		Get<UserControl>("PlayerCar").mobile = false;
		Play.Do("release accel", "wait 3", "key Vertical 1", "key Horizontal 0.5", "wait 2");
		CarCustomScript car = Car("PlayerCar");
		Assert.True(car.speed > 5 && Player.eulerAngles.y > 10 && Player.eulerAngles.y < 90, "speed " + car.speed + " yaw " + Player.eulerAngles.y);
		// Holding space stops the car, and Vertical -1 then drives it backwards, giving a negative
		// speed.
		Play.Do("key space down", "wait 2");
		Assert.Equal(0, car.speed);
		Play.Do("key space up", "key Vertical -1", "wait 1");
		Assert.True(car.speed < 0);
	}

	[Fact]
	public void AiBrakesForWhatItsSensorsSeeBacksAwayWhenStuckAndBrakesInBrake60()
	{
		Race("Level1", false);
		Transform ai = Obj("AICar5").transform, obstacle = Obj("Obstacle").transform;
		// The obstacle goes 8 units straight ahead of AICar5. That car stays put at speed 0, and
		// two seconds later it has backed away more than 4 units.
		obstacle.position = ai.position + ai.forward * 8;
		CarCustomScript car1 = Car("AICar1"), car5 = Car("AICar5");
		Vector3 at = ai.position;
		Play.Do("wait 4.5");
		Assert.True(car5.speed == 0 && ai.position == at && car1.speed > 10);
		Play.Do("wait 2");
		Assert.True(car5.speed < 0 && Vector3.Dot(ai.position - at, ai.forward) < -4);
		// AI car 1 comes round to the Brake60 zone fast and brakes there to under 30 (shown 100).
		Vector3 zone = Obj("Brake60").transform.position;
		// The zone is a box reaching 15 units in x and 20 in z around Brake60. The car must first
		// leave it, so the entry that is checked comes on a later pass, at speed above 40.
		Func<bool> inZone = () => Math.Abs(car1.transform.position.x - zone.x) <= 15 && Math.Abs(car1.transform.position.z - zone.z) <= 20;
		Until(() => !inZone(), 10);
		Until(inZone, 20);
		Assert.True(car1.speed > 40);
		Until(() => car1.carcurrspeed < 100, 2);
		Assert.True(inZone());
	}

	// Heading along -z, the centre sensor sees the near side of a wall ahead on the car's right, a face turned
	// toward the car's left: the AI steers left, away from it.
	[Fact]
	public void AiSteersAwayFromTheFaceItsCentreSensorSees()
	{
		Race("Level1", false);
		Transform ai = Obj("AICar5").transform, wall = Obj("Obstacle").transform;
		Vector3 at = new Vector3(Track.R, 0, 0);
		ai.position = at;
		ai.rotation = Track.Heading(200);
		wall.position = at + new Vector3(-6.5f, 0, -12.5f);
		wall.GetComponent<BoxCollider>().size = new Vector3(7, 3, 15);
		Play.Do("wait 3.1");
		float wheel = Car("AICar5").wheelTransform[4].transform.localEulerAngles.y;
		// localEulerAngles wraps negative angles to 360 minus the angle, so a wheel yaw above 180
		// means the wheel is turned left.
		Assert.True(wheel > 180, "wheel at " + wheel);
	}

	// Each AI drives to every path point in turn, the last included, then round again; with stop set it holds
	// the handbrake on its way to the last point.
	[Theory]
	[InlineData("Level1")]
	[InlineData("Level3")]
	[InlineData("Level4")]
	[InlineData("QuickEasy")]
	[InlineData("Tutorial")]
	public void AnAiCarDrivesToTheLastPathPointAndBrakesOnItsWayThereWhenToldToStop(string scene)
	{
		// The tutorial is entered from a fresh start and skipped, not loaded through Race.
		if (scene == "Tutorial") { Play.Start(); Play.Do("wait 0.1", "tap SkipTutorial", "tap taptostart"); }
		else Race(scene, false);
		GameObject ai = Obj("AICar1");
		// Scenes use different AI control types, so the one with a stop field is found by
		// reflection and set through dynamic.
		dynamic control = ai.GetComponentsInChildren<MonoBehaviour>().First(b => b.GetType().GetField("stop") != null);
		control.stop = true;
		// The car script is either type. Both are cast to MonoBehaviour so ?? has one type to work
		// with.
		dynamic car = (MonoBehaviour)ai.GetComponent<CarCustomScript>() ?? ai.GetComponent<QuickCarCustomSCript>();
		// Speed is sampled once the path index reaches Track.PathPoints. By the time the index
		// wraps to 0 the car must be more than 5 slower.
		Until(() => control.currentPathObj == Track.PathPoints, 20);
		float speed = car.speed;
		Until(() => control.currentPathObj == 0, 2);
		Assert.True(car.speed < speed - 5, "speed " + speed + " to " + car.speed);
	}

	// Started at once, before the theme has faded out, the theme still comes back up to 0.9 after the start.
	[Theory]
	[InlineData("Level1")]
	[InlineData("Level3")]
	[InlineData("Level4")]
	[InlineData("QuickEasy")]
	public void TheThemeComesBackUpAfterAQuickStart(string scene)
	{
		Race(scene, false);
		// Ten seconds of frames pass before the theme's volume is checked.
		Play.Do("wait 10");
		Assert.InRange(Get<AudioSource>("ThemeSong").volume, 0.9f, 0.91f);
	}
}
