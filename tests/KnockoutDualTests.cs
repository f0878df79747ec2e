using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The knockout and dual levels, played through the runner's scenes and commands.</summary>
public class KnockoutDualTests
{
	static int Pref(string key) => PlayerPrefs.GetInt(key);
	static int AisLeft => Enumerable.Range(1, 5).Count(i => Engine.Objects.Any(o => o.name == "AICar" + i && o.activeSelf));

	static void Until(Func<bool> done, float seconds)
	{
		for (int f = 0; f < seconds * 60 && !done(); f++) Engine.Frame();
		Play.NoErrors();
		Assert.True(done(), "not within " + seconds + " s");
	}

	/// <summary>A saved game at the menu that has reached the level (first-run cars), the level's flag and Go tapped.</summary>
	static void FromMap(int level)
	{
		Play.AtMenu();
		PlayerPrefs.SetInt("Level", level);
		PlayerPrefs.SetInt("Level" + level, 1);
		Play.Do("tap StoryModeButton", "tap MapTour" + level, "tap Go", "wait 0.2");
		Assert.Equal("Level" + level, Application.loadedLevelName);
	}

	/// <summary>The scene loaded as Go loads it, on a saved game at this level with the scene's level at this status, its countdown run out.</summary>
	static void Started(int scene, int level = 0, int status = 1, bool go = true)
	{
		Play.AtMenu();
		if (level > 0) PlayerPrefs.SetInt("Level", level);
		PlayerPrefs.SetInt("Level" + (scene - 2), status);
		Application.LoadLevel(scene);
		Play.Do("wait 0.1");
		if (go) Play.Do("tap TapToSTartButton", "wait 3.1");
	}

	/// <summary>Puts the car on the lap line, as having done these laps, for two frames, and back where it was.</summary>
	static void Cross(string car, int laps)
	{
		Transform t = Obj(car).transform;
		Vector3 was = t.position;
		if (Get<AICarControlKnockout>(car) is AICarControlKnockout ai && ai.enabled) { ai.lap_count = laps; ai.nextrackpos = 0; }
		else Get<UserCarControlKnockout>(car).lap_count = laps;
		t.position = Vector3.zero;
		Engine.Frames(2);
		t.position = was;
		Engine.Frame();
	}

	static void Laps(params int[] laps)
	{
		string[] cars = { "PlayerCar", "AICar1", "AICar2", "AICar3", "AICar4", "AICar5" };
		for (int i = 0; i < 6; i++) Get<Knockouthelper>(cars[i]).lapCount = laps[i];
	}

	// Knockout level 3 from the map, driven by the README's steering.
	[Fact]
	public void Level3KnocksOutTheLastCarEachLapAndPaysThePlayerByTheLapsDone()
	{
		FromMap(3);
		Assert.Equal(new[] { "9000", "6000", "3000" }, new[] { Text("PrizeFirst1"), Text("PrizeFirst2"), Text("PrizeFirst3") });
		Play.Do("tap TapToSTartButton", "hold accel", "tilt 0.6", "wait 3.1");
		Assert.Equal("0/5", Text("Lap"));
		Assert.Equal("1/6", Text("Position"));
		// The first knockout comes when all but one have done their second lap: an AI car leaves the track.
		Until(() => AisLeft < 5, 45);
		Assert.Equal(4, AisLeft);
		Play.Do("wait 0.1");
		Assert.Matches("^[1-5]/5$", Text("Position"));
		Until(() => Shown("Leaderboard"), 60);
		// The player is knocked out with two AI cars left, after three laps: third.
		Assert.Equal(2, AisLeft);
		Assert.Equal("3/5", Text("Lap"));
		Assert.Equal("3rd", Text("Result"));
		Assert.Equal("$3000", Text("Prize"));
		Assert.Equal(new[] { 3000, 2, 4, 1 }, new[] { Pref("coins"), Pref("Level3"), Pref("Level"), Pref("Level4") });
		Assert.True(Get<AICarControlKnockout>("PlayerCar").enabled && !Get<UserCarControlKnockout>("PlayerCar").enabled);
		Play.Do("tap Next", "wait 0.1");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	// Dual level 4 from the map, won by the README's steering.
	[Fact]
	public void Level4DualWonPaysThreeTimesTheLevelAndUnlocksLevel5()
	{
		FromMap(4);
		Assert.Equal("4000", Text("PrizeFirst1"));
		Assert.False(Shown("PrizeFirst2"));
		Play.Do("tap TapToSTartButton", "hold accel", "tilt 0.6", "wait 3.1");
		Assert.Equal("1/2", Text("Position"));
		Assert.Single(Engine.Objects, o => o.GetComponent<AIControlDual>() != null && o.name.StartsWith("AICar"));
		Until(() => Shown("Leaderboard"), 80);
		Assert.Equal("3/3", Text("Lap"));
		Assert.Equal("YOU WIN!", Text("Result"));
		Assert.Equal("$12000", Text("Prize"));
		Assert.Equal(new[] { 12000, 4, 5, 1 }, new[] { Pref("coins"), Pref("Level4"), Pref("Level"), Pref("Level5") });
		Assert.True(Get<AIControlDual>("PlayerCar").enabled && !Get<UserControlDual>("PlayerCar").enabled);
		// The rival finishing later changes nothing.
		Play.Do("wait 20");
		Assert.Equal("YOU WIN!", Text("Result"));
		Assert.Equal(12000, Pref("coins"));
	}

	// Knockout: the one car that has not done the lap the others have is knocked out; the player's place follows the laps done.
	[Theory]
	[InlineData(2, false, "KNOCKOUT", 0)]
	[InlineData(5, false, "3rd", 3000)]
	[InlineData(6, false, "2nd", 6000)]
	[InlineData(6, true, "1st", 9000)]
	public void ThePlayerKnockedOutOrLastLeftIsPlacedByTheLapsDone(int lap, bool playerLast, string result, int prize)
	{
		Started(5, 3);
		Laps(lap - 1, lap, lap, lap, lap, lap);
		if (playerLast) { Laps(lap - 1, lap - 1, lap, lap, lap, lap); Cross("PlayerCar", lap - 1); }
		else { Get<UserCarControlKnockout>("PlayerCar").lap_count = lap - 1; Cross("AICar1", lap - 1); }
		Play.NoErrors();
		Assert.True(Shown("Leaderboard"));
		Assert.Equal(result, Text("Result"));
		Assert.Equal("$" + prize, Text("Prize"));
		Assert.Equal(prize, Pref("coins"));
		Assert.Equal(playerLast ? 4 : 5, AisLeft);
		Assert.True(Get<AICarControlKnockout>("PlayerCar").enabled && !Get<UserCarControlKnockout>("PlayerCar").enabled);
	}

	[Fact]
	public void TwoLaggardsKnockNoneAndTheFieldStaysPackedAfterAKnockout()
	{
		Started(5, 3);
		Laps(3, 2, 2, 3, 3, 2);
		Cross("AICar1", 2);
		Assert.Equal(5, AisLeft);
		Cross("AICar5", 2);
		Assert.False(Shown("AICar2"));
		Assert.EndsWith("/5", Text("Position"));
		// AICar5 has moved down into the fifth slot, within the cars left.
		Laps(4, 4, 2, 4, 3, 3);
		Cross("AICar4", 3);
		Assert.False(Shown("AICar5"));
		Assert.Equal(3, AisLeft);
		Assert.EndsWith("/4", Text("Position"));
		Assert.True(Get<UserCarControlKnockout>("PlayerCar").enabled);
	}

	// KnockOutManager's reckoning: the full rate the first time a place is reached, half after; a level below
	// the highest unlocked unlocks nothing; a knockout pays and writes nothing.
	[Theory]
	[InlineData(3, 3, 1, "3rd", 3000, 2, 4)]
	[InlineData(5, 3, 4, "1st", 4500, 4, 4)]
	[InlineData(4, 5, 2, "2nd", 6000, 3, 5)]
	[InlineData(4, 5, 3, "2nd", 3000, 3, 5)]
	[InlineData(2, 3, 1, "KNOCKOUT", 0, 1, 3)]
	public void KnockoutPrizesAndUnlocks(int rank, int level, int status, string result, int prize, int newStatus, int newLevel)
	{
		Started(5, level, status, false);
		Get<KnockOutManager>("RaceManager").Ranking(rank);
		Assert.Equal(result, Text("Result"));
		Assert.Equal("$" + prize, Text("Prize"));
		Assert.Equal(new[] { prize, newStatus, newLevel, newLevel > level ? 1 : 0 }, new[] { Pref("coins"), Pref("Level3"), Pref("Level"), Pref("Level4") });
	}

	// DualRaceManager's reckoning: a win pays 3 x Level_Count x 1000, or x 500 once the level is won, and unlocks
	// the next level unless a later one is open; the rival's win is the player's loss and pays nothing.
	[Theory]
	[InlineData(0, 4, 4, "YOU WIN!", 6000, 5)]
	[InlineData(0, 6, 1, "YOU WIN!", 12000, 6)]
	[InlineData(1, 4, 1, "YOU LOSE!", 0, 4)]
	public void DualPrizesAndUnlocks(int winner, int level, int status, string result, int prize, int newLevel)
	{
		Started(6, level, status);
		Get<DualRaceManager>("RaceManager").Ranking(winner);
		Assert.Equal(result, Text("Result"));
		Assert.Equal("$" + prize, Text("Prize"));
		Assert.Equal(new[] { prize, winner == 0 ? 4 : status, newLevel, newLevel > level ? 1 : 0 }, new[] { Pref("coins"), Pref("Level4"), Pref("Level"), Pref("Level5") });
		Assert.Equal(winner == 1, Get<AIControlDual>("PlayerCar").enabled && !Get<UserControlDual>("PlayerCar").enabled);
	}

	// In both modes: a tipped player's car waits 2 s under the explosion, then goes back on the last marker facing the next.
	[Theory]
	[InlineData(5)]
	[InlineData(6)]
	public void ATippedPlayerCarIsPutBackOnTheLastMarker(int scene)
	{
		Started(scene);
		Transform car = Obj("PlayerCar").transform;
		car.eulerAngles = new Vector3(0, 0, 40);
		Vector3 at = car.position;
		Play.Do("hold accel", "wait 1.9");
		Assert.True(Shown("Explosion"));
		Assert.True(Vector3.Distance(at, car.position) < 0.1f);
		Play.Do("wait 0.2");
		Assert.False(Shown("Explosion"));
		Vector3 last = Obj("marker11").transform.position, next = Obj("marker0").transform.position;
		Assert.True(Vector3.Distance(car.position, last) < 1, car.position.ToString());
		Assert.True(Vector3.Dot(car.forward, (next - last).normalized) > 0.99f);
		car.eulerAngles = new Vector3(40, 0, 0);
		Play.Do("wait 0.1");
		Assert.True(Shown("Explosion"));
	}

	// In both modes: full steering on the buttons held past 0.7 s pulls the handbrake, which shows the skids.
	[Theory]
	[InlineData(5)]
	[InlineData(6)]
	public void FullSteeringHeldPullsTheHandbrake(int scene)
	{
		Started(scene);
		GameObject skid = Obj("PlayerCar").transform.FindChild("skid0").gameObject;
		Play.Do("tap Contoller", "hold accel", "hold right", "wait 0.6");
		Assert.False(skid.activeSelf);
		Play.Do("wait 0.3");
		Assert.True(skid.activeSelf);
		Play.Do("release right", "wait 0.2");
		Assert.False(skid.activeSelf);
		// Throttle held all along does not slow the steering to full left.
		Play.Do("hold left", "wait 0.95");
		Assert.True(skid.activeSelf);
	}

	// In both modes: an AI car brakes in the Brake60 zone, brakes for what its centre sensor sees, backs away when
	// it stays stuck, and is put back on the path when it rolls over.
	[Theory]
	[InlineData(5)]
	[InlineData(6)]
	public void AnAiCarBrakesBacksAwayWhenStuckAndRespawnsWhenRolled(int scene)
	{
		Started(scene);
		Transform ai = Obj("AICar1").transform;
		CarCustomScript car = ai.GetComponent<CarCustomScript>();
		ai.position = Obj("Brake60").transform.position;
		car.speed = 40;
		Play.Do("wait 0.2");
		Assert.True(car.speed < 37, "speed " + car.speed);
		Vector3 before = Obj("Obstacle").transform.position - new Vector3(0, 0, 8);
		ai.position = before;
		ai.rotation = Quaternion.identity;
		car.speed = 0;
		Play.Do("wait 1.5");
		Assert.Equal(before, ai.position);
		Play.Do("wait 1.5");
		Assert.True(car.speed < 0 && ai.position.z < before.z - 1, "speed " + car.speed);
		Play.Do("wait 2");
		Assert.True(car.speed > 0, "speed " + car.speed);
		ai.eulerAngles = new Vector3(0, 0, 90);
		Engine.Frame();
		int target = scene == 5 ? Get<AICarControlKnockout>("AICar1").currentPathObj : Get<AIControlDual>("AICar1").currentPathObj;
		Transform back = Obj("path" + (target == 0 ? Track.PathPoints : target - 1)).transform;
		Assert.Equal(back.position, ai.position);
		Assert.Equal(back.rotation.eulerAngles, ai.eulerAngles);
		ai.eulerAngles = new Vector3(88, 0, 0);
		Engine.Frame();
		Assert.Equal(0, ai.eulerAngles.x);
	}
}
