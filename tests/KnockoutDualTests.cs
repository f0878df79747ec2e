using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 4's knockout and dual levels, played through the runner's scenes and commands.</summary>
public class KnockoutDualTests
{
	static GameObject Obj(string name) => Engine.Objects.First(o => o.name == name);
	static T Get<T>(string name) where T : class => Obj(name).GetComponent<T>();
	static bool Shown(string name) => Obj(name).activeInHierarchy;
	static string Text(string name) => Get<Text>(name).text;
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

	// Job 2: knockout level 3 from the map, driven by the README's steering.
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
		// The race goes on to its last car.
		Until(() => AisLeft == 1, 60);
		Play.Do("tap Next", "wait 0.1");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	// Job 3: dual level 4 from the map, won by the README's steering.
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
}
