/*
 * Tests for the start-up scene and the menu. They are driven by Play commands such as tap, wait
 * and pinch, and they check which objects are shown, sprites, slider values, texts, player prefs
 * and what was printed. Menu writes its integer prefs after Play.AtMenu and then waits, so the
 * menu's start code sees them. It then clears Play.Output, so Asked and the empty-output check
 * only see what the test's own commands print. Tests that restart with Play.Start keep their prefs
 * in a temporary file through WithPrefsFile. Screens captures Console output to read what the
 * Google Play screens print.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>Scene 0's start and the menu scene, played through the runner's scenes and commands.</summary>
public class MenuTests
{
	/// <summary>
	/// Cars in garage order. Each RightGo tap moves one place along, and LeftGo from Dodge wraps
	/// round to Buggati.
	/// </summary>
	static readonly string[] cars = { "Dodge", "Mustang", "Camaro", "Lamb", "Buggati" };
	/// <summary>
	/// Colour-button prefixes, matched by index to cars. They are spelt differently from the car
	/// names, so they are kept in a separate list.
	/// </summary>
	static readonly string[] colours = { "DodgeColor", "MustangColor", "CamaroColor", "lambColor", "BuggattiColor" };

	/// <summary>
	/// The sprite shown right now. The menu swaps it to show state such as sound, graphic choice,
	/// lock or flag status.
	/// </summary>
	static string Sprite(string name) => Get<Image>(name).overrideSprite.name;
	static float Value(string slider) => Get<Slider>(slider).value;
	static string[] Prices() => new[] { Text("EnginePrice"), Text("BrakePrice"), Text("TyrePrice") };

	/// <summary>A new game at the menu with these settings ("key=value ..."), its Start run, then the commands.</summary>
	static void Menu(string prefs, params string[] commands)
	{
		Play.AtMenu();
		// Each entry must be key=value with an integer value. An entry without '=' throws
		// IndexOutOfRangeException, a value that isn't an integer throws FormatException, and an
		// empty string sets nothing.
		foreach (string p in prefs.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			PlayerPrefs.SetInt(p.Split('=')[0], int.Parse(p.Split('=')[1]));
		Play.Do("wait 0.1");
		// Clearing here means Asked and the colour test's empty-output check only see what the
		// commands print.
		Play.Output.GetStringBuilder().Clear();
		Play.Do(commands);
	}

	/// <summary>The scene was asked for: loaded, or reported as not in the build.</summary>
	static void Asked(int index, string name) =>
		Assert.Matches("scene (" + index + " " + name + " loaded|(index " + index + "|" + name + ") is not in the build)", Play.Output.ToString());

	/// <summary>Settings kept in a PLAYERPREFS file, so that they last from one start of the app to the next.</summary>
	static void WithPrefsFile(Action run)
	{
		// A GUID in the file name gives every call its own file, so runs don't share prefs.
		string file = Path.Combine(Path.GetTempPath(), "menutests-" + Guid.NewGuid() + ".prefs");
		Environment.SetEnvironmentVariable("PLAYERPREFS", file);
		// The finally block clears the variable and deletes the file even when the test fails, so
		// the tests that follow aren't run against this file.
		try { run(); }
		finally { Environment.SetEnvironmentVariable("PLAYERPREFS", null); File.Delete(file); }
	}

	/// <summary>What the Google Play stand-in's screens print while the commands run.</summary>
	static string Screens(params string[] commands)
	{
		// Console.Out is swapped only around the commands and is put back in finally, so a failing
		// command doesn't leave later output captured.
		TextWriter old = Console.Out;
		var screens = new StringWriter();
		Console.SetOut(screens);
		try { Play.Do(commands); }
		finally { Console.SetOut(old); }
		return screens.ToString();
	}

	// Start.
	[Fact]
	public void NewGameStoresFirstRunValuesAndOpensTheTutorial_ThenTheMenuOnceItIsDone() => WithPrefsFile(() =>
	{
		// With no prefs, the start asks for scene 2, Tutorial, and writes the first-run level and
		// Dodge values.
		Play.Start();
		Play.Do("wait 0.1");
		Asked(2, "Tutorial");
		Assert.Equal((1, 1), (PlayerPrefs.GetInt("Level"), PlayerPrefs.GetInt("Level1")));
		Assert.Equal(new[] { 50, 0.2f, 0.1f, 25 }, new[] { "Speed", "Accel", "Brake", "Handling" }.Select(s => PlayerPrefs.GetFloat("Dodge" + s)));
		PlayerPrefs.SetInt("TUT", 1);
		// Changing a stored stat before the second start checks that the start doesn't overwrite
		// it. With TUT set, that start goes to the Menu instead.
		PlayerPrefs.SetFloat("DodgeSpeed", 55);
		Play.Start();
		Play.Do("wait 0.1");
		Assert.Contains("scene 1 Menu loaded", Play.Output.ToString());
		Assert.Equal(55, PlayerPrefs.GetFloat("DodgeSpeed"));
	});

	[Fact]
	public void ThemeSongOutlivesLoadsAndTheMenuFadesItBackIn()
	{
		Play.AtMenu();
		AudioSource theme = GameObject.FindGameObjectWithTag("ThemeSong").GetComponent<AudioSource>();
		theme.volume = 0;
		Play.Do("wait 5");
		// Five seconds from 0 brings the volume to about 0.5. After the reload it has settled
		// between 0.9 and 0.91 and stays there.
		Assert.Equal(0.5f, theme.volume, 1);
		Application.LoadLevel(1);
		Play.Do("wait 5");
		// Assert.Single shows the load added no second ThemeSong object, and Assert.Same shows the
		// source is still the original one.
		Assert.Same(theme, Assert.Single(Engine.Objects, o => o.tag == "ThemeSong").GetComponent<AudioSource>());
		Assert.True(theme.isPlaying);
		Assert.InRange(theme.volume, 0.9f, 0.91f);
		Play.Do("wait 2");
		Assert.InRange(theme.volume, 0.9f, 0.91f);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	public void FirstRunStatsReachFullyUpgradedAtTheCeilingsAfterFourUpgradesOfEachKind(int car)
	{
		Menu("coins=1000000", "tap MultiplayerButton");
		// Each RightGo tap moves one car along, so car taps reach cars[car].
		for (int i = 0; i < car; i++) Play.Do("tap RightGo");
		Assert.True(Shown(cars[car]));
		foreach (string kind in new[] { "Engine", "Brake", "Tyre" })
			for (int n = 0; n < 4; n++)
			{
				Assert.StartsWith("$", Text(kind + "Price"));
				// Each paid upgrade opens UpgradeDone, and it is closed before the next tap.
				Play.Do("tap " + kind + "Upgrade", "tap CloseUpgradeDone");
			}
		Assert.All(Prices(), p => Assert.Equal("FULLY UPGRADED", p));
		Assert.All(new[] { "EngineUpgrade", "BrakeUpgrade", "TyreUpgrade" }, b => Assert.False(Get<Button>(b).interactable));
		Assert.Equal(Value("MaxSpeedBGSlider"), Value("MaxSpeedSlider"));
		// Accel and brake are float sums built up over four steps, so they are compared to 4
		// decimal places.
		Assert.Equal(Value("AccelBGSlider"), Value("AccelSlider"), 4);
		Assert.Equal(Value("BrakeBGSlider"), Value("BrakeSlider"), 4);
		Assert.Equal(Value("HandlingBGSlider"), Value("HandlingSlider"));
	}

	// Sound.
	[Fact]
	public void SoundButtonMutesAllAudioAndTheChoiceHoldsAtTheNextStart() => WithPrefsFile(() =>
	{
		Menu("", "tap SoundButton");
		Assert.Equal((1, true, "SoundOff"), (PlayerPrefs.GetInt("Sound"), AudioListener.pause, Sprite("SoundButton")));
		// The restart reads the prefs file, so the mute and the SoundOff sprite must come back
		// from the saved Sound value.
		Play.Start();
		Play.Do("wait 0.1");
		Assert.Equal((true, "SoundOff"), (AudioListener.pause, Sprite("SoundButton")));
		Play.Do("tap SoundButton");
		Assert.Equal((0, false, "SoundOn"), (PlayerPrefs.GetInt("Sound"), AudioListener.pause, Sprite("SoundButton")));
	});

	// Graphics.
	[Fact]
	public void GraphicSettingStepsThroughThreeChoicesAndTheNextSceneAppliesIt()
	{
		Menu("", "tap GraphicSetting");
		// The quality level stays 0 in this scene. The choice only takes effect when the next
		// scene loads.
		Assert.Equal((1, "GraphicMedium", 0), (PlayerPrefs.GetInt("graphic"), Sprite("GraphicSetting"), QualitySettings.GetQualityLevel()));
		Application.LoadLevel(1);
		Play.Do("wait 0.1");
		// Choice 1 becomes quality level 3, matching the mapping checked for GraphicManager.
		Assert.Equal((3, "GraphicMedium"), (QualitySettings.GetQualityLevel(), Sprite("GraphicSetting")));
		Play.Do("tap GraphicSetting");
		Assert.Equal((2, "GraphicHigh"), (PlayerPrefs.GetInt("graphic"), Sprite("GraphicSetting")));
		Play.Do("tap GraphicSetting");
		Assert.Equal((0, "GraphicLow"), (PlayerPrefs.GetInt("graphic"), Sprite("GraphicSetting")));
	}

	// The story map.
	[Fact]
	public void StoryMapOpensAndClosesAndAPinchScalesItBetweenOneAndTwo()
	{
		Menu("", "tap StoryModeButton");
		Assert.True(Shown("MapArea") && !Shown("MainMenu"));
		Transform maps = Obj("Maps").transform;
		// The scale changes by pinch / 3000 and is clamped to the range 1 to 2. From 1, -100 stays
		// at 1. +1500 gives 1.5. +3000 would reach 2.5 but stops at 2. -150 then gives 1.95.
		Play.Do("pinch -100", "wait 0.1");
		Assert.Equal(new Vector3(1, 1, 0), maps.localScale);
		Play.Do("pinch 1500", "wait 0.1");
		Assert.Equal(1.5f, maps.localScale.x, 3);
		Play.Do("pinch 3000", "wait 0.1");
		Assert.Equal(new Vector3(2, 2, 0), maps.localScale);
		Play.Do("pinch -150", "wait 0.1");
		Assert.Equal(1.95f, maps.localScale.y, 3);
		Play.Do("tap MapBackButton");
		Assert.True(Shown("MainMenu") && !Shown("MapArea"));
	}

	[Theory]
	[InlineData(4, -640, 360)]
	[InlineData(5, 640, 360)]
	[InlineData(12, 640, -360)]
	[InlineData(13, -640, -360)]
	[InlineData(16, -640, -360)]
	public void MapSitsAtTheCurrentLevelsQuarterWithTheFlagsUpToItOpen(int level, float x, float y)
	{
		Menu("Level=" + level, "tap StoryModeButton");
		Assert.Equal(new Vector3(x, y, 0), Obj("Maps").transform.localPosition);
		// Flags 1 to level can be tapped, and every later flag cannot.
		Assert.Equal(Enumerable.Range(1, 16).Select(i => i <= level), Enumerable.Range(1, 16).Select(i => Get<Button>("MapTour" + i).interactable));
	}

	[Fact]
	public void EachFlagShowsItsLevelsStatusByTheRaceRaceKnockoutDualPattern()
	{
		string[] kinds = { "FlagRace", "FlagRace", "FlagKnockOut", "FlagDual" };
		// Level i gets status i % 5, and its sprite is the kind for (i − 1) % 4 followed by that
		// status. For example, level 3 shows FlagKnockOut3 and level 5 shows FlagRace0.
		Menu(string.Join(" ", Enumerable.Range(1, 16).Select(i => "Level" + i + "=" + i % 5)), "tap StoryModeButton");
		Assert.Equal(Enumerable.Range(1, 16).Select(i => kinds[(i - 1) % 4] + i % 5), Enumerable.Range(1, 16).Select(i => Sprite("MapTour" + i)));
	}

	[Theory]
	[InlineData(0, "MainMenu")]
	[InlineData(1, "MapArea")]
	public void StoredStartOneOpensTheMapAtOnce(int start, string panel)
	{
		Menu("Start=" + start);
		// Exactly one of the two panels is shown, chosen by the stored Start value.
		Assert.Equal(new[] { panel }, new[] { "MainMenu", "MapArea" }.Where(Shown));
	}

	// A story level, its garage, its race.
	[Theory]
	[InlineData(1, 0, "Level1")]
	[InlineData(8, 1, "Level8")]
	[InlineData(9, 3, "Level9")]
	[InlineData(16, 4, "Level16")]
	public void FlagOpensTheGarageWithItsLevelsCarAndGoLoadsTheLevel(int level, int car, string scene)
	{
		Menu("Level=16", "tap StoryModeButton", "tap MapTour" + level);
		// Filtering a fixed list of names checks both what is shown and what is hidden. In a story
		// garage, for instance, neither LeftGo nor RightGo is shown.
		Assert.Equal(new[] { "GarageMenu", "GarageCamera", cars[car], cars[car] + "Colors", "Go" },
			new[] { "MainMenu", "MapArea", "GarageMenu", "MenuCamera", "GarageCamera" }.Concat(cars).Concat(cars.Select(c => c + "Colors")).Concat(new[] { "LeftGo", "RightGo", "Go" }).Where(Shown));
		Assert.Equal(car, PlayerPrefs.GetInt("mycar"));
		Play.Do("tap Go", "wait 0.1");
		// Story level n is scene n + 2, so Level8 is scene 10.
		Asked(level + 2, scene);
	}

	[Theory]
	[InlineData("GaragePage", "MainMenu")]
	[InlineData("StoryModeButton MapTour1", "MapArea")]
	[InlineData("QuickRace EasyQuickRace", "QuickPanel")]
	[InlineData("MultiplayerButton", "MainMenu")]
	public void GarageBackButtonReturnsWhereTheGarageWasOpenedFrom(string taps, string panel)
	{
		Menu("", taps.Split(' ').Select(t => "tap " + t).Append("tap GarageBackButton").ToArray());
		// Whatever route opened the garage, going back leaves only the panel it came from, plus
		// MenuCamera.
		Assert.Equal(new[] { panel, "MenuCamera" }, new[] { "MainMenu", "MapArea", "QuickPanel", "GarageMenu", "MenuCamera", "GarageCamera" }.Where(Shown));
	}

	// Quick races.
	[Fact]
	public void LockedQuickRacesShowTheLockAndDoNothing_EasyGoesToItsRace()
	{
		Menu("", "tap QuickRace");
		Assert.True(Shown("QuickPanel") && !Shown("MainMenu"));
		Assert.All(new[] { "MedQuickRace", "HardQuickRace", "VeryHardQuickRace" }, b => Assert.Equal("Lock", Sprite(b)));
		Assert.True(Shown("LockText1") && Shown("LockText2") && Shown("LockText3"));
		// Tapping locked buttons doesn't change the panel and doesn't open the garage.
		Play.Do("tap MedQuickRace", "tap HardQuickRace", "tap VeryHardQuickRace");
		Assert.True(Shown("QuickPanel") && !Shown("GarageMenu"));
		Play.Do("tap EasyQuickRace");
		Assert.True(Shown("Dodge") && Shown("Go") && Shown("LeftGo") && !Shown("QuickPanel"));
		Play.Do("tap Go", "wait 0.1");
		Asked(19, "QuickEasy");
	}

	[Theory]
	[InlineData("Level5", "MedQuickRace", "QuickMedium", 1, 20)]
	[InlineData("Level9", "HardQuickRace", "QuickHard", 3, 21)]
	[InlineData("Level13", "VeryHardQuickRace", "QuickVeryHard", 4, 22)]
	public void AQuickRaceOpensOnceItsStoryLevelHasAStatus(string level, string button, string scene, int car, int index)
	{
		Menu(level + "=1", "tap QuickRace");
		Assert.Equal(scene, Sprite(button));
		// Opening one quick race removes only its own lock text, leaving two of the three.
		Assert.Equal(2, new[] { "LockText1", "LockText2", "LockText3" }.Count(Shown));
		Play.Do("tap " + button);
		Assert.True(Shown(cars[car]) && Shown("Go") && !Shown("CarLock"));
		Play.Do("tap Go", "wait 0.1");
		Asked(index, scene);
	}

	// The garage.
	[Fact]
	public void GarageShowsStatsAndPricesAndPaysUpgradesFromCoins()
	{
		Menu("coins=30000", "tap GaragePage");
		Assert.True(!Shown("Go") && Shown("LeftGo") && Shown("RightGo") && Shown("Dodge"));
		// Pairs of background value and current value: max speed 70 and 50, accel 0.3 and 0.2,
		// brake 0.3 and 0.1, handling 35 and 25. Four upgrade steps (+5 speed, +0.025 accel, +2.5
		// handling) reach those ceilings.
		Assert.Equal(new[] { 70, 50, 0.3f, 0.2f, 0.3f, 0.1f, 35, 25 },
			new[] { "MaxSpeed", "Accel", "Brake", "Handling" }.SelectMany(s => new[] { Value(s + "BGSlider"), Value(s + "Slider") }));
		Assert.Equal(new[] { ":  $30000", "$20000", "$5000", "$5000" }, Prices().Prepend(Text("Coins")));
		Play.Do("tap EngineUpgrade");
		Assert.True(Shown("UpgradeDone"));
		// The engine upgrade costs 20000, so 30000 leaves 10000. It lifts speed from 50 to 55 and
		// accel from 0.2 to 0.225, and the next engine price becomes 22000.
		Assert.Equal((":  $10000", 55f, "$22000"), (Text("Coins"), Value("MaxSpeedSlider"), Text("EnginePrice")));
		Assert.Equal(0.225f, PlayerPrefs.GetFloat("DodgeAccel"), 4);
		Play.Do("tap CloseUpgradeDone", "tap EngineUpgrade");
		// 10000 is less than 22000, so this tap shows LowBalance and changes neither coins nor
		// speed.
		Assert.True(Shown("LowBalance") && !Shown("UpgradeDone"));
		Assert.Equal((10000, 55f), (PlayerPrefs.GetInt("coins"), PlayerPrefs.GetFloat("DodgeSpeed")));
		Play.Do("tap CloseLowBalance", "tap TyreUpgrade");
		// A tyre upgrade at 5000 leaves 5000 coins and lifts handling from 25 to 27.5.
		Assert.Equal((5000, 27.5f, false), (PlayerPrefs.GetInt("coins"), PlayerPrefs.GetFloat("DodgeHandling"), Shown("LowBalance")));
		Play.Do("tap LeftGo");
		Assert.True(Shown("Buggati") && !Shown("Dodge"));
		Play.Do("tap RightGo");
		Assert.True(Shown("Dodge") && !Shown("Buggati"));
	}

	[Fact]
	public void LockedCarShowsItsLockHidesGoAndOnlyPlaysTheLockAnimation()
	{
		Menu("coins=100000", "tap QuickRace", "tap EasyQuickRace", "tap RightGo");
		Assert.True(Shown("Mustang") && Shown("CarLock") && !Shown("Go"));
		Assert.Equal("Complete All Red Zone Race in Story Mode To Unlock It!", Text("LockInfo"));
		Play.Do("tap EngineUpgrade", "tap BrakeUpgrade", "tap TyreUpgrade");
		Assert.Equal("carlock", Get<Animator>("CarLock").playing);
		// On a locked car, coins and MustangSpeed stay unchanged and no UpgradeDone opens.
		Assert.Equal((100000, 55f, false), (PlayerPrefs.GetInt("coins"), PlayerPrefs.GetFloat("MustangSpeed"), Shown("UpgradeDone")));
		Play.Do("tap LeftGo");
		Assert.True(Shown("Go") && !Shown("CarLock"));
	}

	[Theory]
	[InlineData(1, "Level5", "Red")]
	[InlineData(2, "Level9", "Yellow")]
	[InlineData(3, "Level9", "Yellow")]
	[InlineData(4, "Level13", "Blue")]
	public void EachCarUnlocksWithItsZonesFirstLevel(int car, string level, string zone)
	{
		// Starting from Dodge, 5 − car LeftGo taps reach the car. For car 1 that is four taps:
		// Buggati, Lamb, Camaro, Mustang.
		string[] browse = Enumerable.Repeat("tap LeftGo", 5 - car).Prepend("tap GaragePage").ToArray();
		Menu("", browse);
		Assert.True(Shown(cars[car]) && Shown("CarLock"));
		Assert.Contains(zone + " Zone", Text("LockInfo"));
		// Giving the zone's first level a status removes the lock on the same car.
		Menu(level + "=1", browse);
		Assert.True(Shown(cars[car]) && !Shown("CarLock"));
	}

	[Fact]
	public void ColourButtonsPaintTheShownCarsBodyAndStoreItsColourKey()
	{
		string[] keys = { "CarColor", "CarColor1", "CarColor2", "CarColor3", "CarColor4" };
		Menu("", "tap GaragePage");
		// Each car's six colour buttons are tapped before RightGo moves to the next car. Colour k
		// stores k − 1 under that car's key.
		for (int c = 0; c < 5; c++, Play.Do("tap RightGo"))
			for (int k = 1; k <= 6; k++)
			{
				Play.Do("tap " + colours[c] + k);
				Assert.Equal(cars[c] + "Paint" + k, Get<Renderer>(cars[c] + "Body").sharedMaterial.mainTexture.name);
				Assert.Equal(k - 1, PlayerPrefs.GetInt(keys[c]));
			}
		// Painting and browsing print nothing, not even a scene request.
		Assert.Equal("", Play.Output.ToString());
	}

	// Google Play.
	[Fact]
	public void MenuStartSignsInAndReportsCoinsAndAchievements_TheButtonsShowTheScreens()
	{
		Menu("coins=5000 Level1=4 Level2=4 Level3=4 Level4=4");
		Assert.True(PlayGamesPlatform.Instance.IsAuthenticated());
		// The next start has less to report; the service keeps what this one reported.
		PlayerPrefs.SetInt("coins", 100);
		PlayerPrefs.SetInt("Level1", 3);
		// Loading the menu again with lower values checks that the screens still show what the
		// first start reported.
		Application.LoadLevel(1);
		string screens = Screens("wait 0.1", "tap Leaderboard", "tap Achievement", "wait 0.1");
		Assert.Matches("Leaderboard YOUR_LEADERBOARD_ID: \\S+ 5000", screens);
		Assert.Matches("Achievement YOUR_ACHIEVEMENT_ID_1: \\S+ 100", screens);
		// Levels 5 to 8 have no status, so achievement 2 is never reported.
		Assert.DoesNotContain("ID_2", screens);
	}

	[Theory]
	[InlineData(4, 1)]
	[InlineData(5, 2)]
	[InlineData(12, 3)]
	[InlineData(15, 4)]
	[InlineData(16, 4, 5)]
	public void EachAchievementNeedsFirstPlaceInAllItsLevels(int second, int achievement, int last = 0)
	{
		// Status 4 is first place and 3 is second. The one second place blocks every achievement
		// that covers its level. Level 16 blocks both 4 and 5.
		Menu(string.Join(" ", Enumerable.Range(1, 16).Select(i => "Level" + i + "=" + (i == second ? 3 : 4))));
		string screens = Screens("tap Achievement");
		for (int a = 1; a <= 5; a++) Assert.Equal(a != achievement && a != last, screens.Contains("YOUR_ACHIEVEMENT_ID_" + a + ":"));
	}

	[Fact]
	public void RefusedSignInReportsNothingAndShowsNoScreen()
	{
		// An empty player name makes sign-in fail. The variable is cleared in finally so the tests
		// that follow sign in again.
		Environment.SetEnvironmentVariable("PLAYER_NAME", "");
		try
		{
			Menu("coins=5000");
			Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
			Assert.Equal("", Screens("tap Leaderboard", "tap Achievement", "wait 0.1"));
		}
		finally { Environment.SetEnvironmentVariable("PLAYER_NAME", null); }
	}

	// The tutorial again, and quitting.
	[Fact]
	public void TutorialButtonAsksForTheTutorialAndQuitEndsTheRun()
	{
		Menu("", "tap Quit");
		// Quit only raises the engine's quit flag, so the next Menu call can carry on in the same
		// run.
		Assert.True(Engine.QuitRequested);
		Menu("", "tap TutorialButton", "wait 0.1");
		Asked(2, "Tutorial");
	}
}
