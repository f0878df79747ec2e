// The build's scenes in build order, and scene 0. A scene that has no builder yet is left out of
// the build, so that loading it reports it missing.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public static readonly string[] Names =
	{
		"Start", "Menu", "Tutorial",
		"Level1", "Level2", "Level3", "Level4", "Level5", "Level6", "Level7", "Level8",
		"Level9", "Level10", "Level11", "Level12", "Level13", "Level14", "Level15", "Level16",
		"QuickEasy", "QuickMedium", "QuickHard", "QuickVeryHard", "Multiplayer",
	};

	/// <summary>The builders that exist, by build index.</summary>
	public static readonly Dictionary<int, Action> Builders = new Dictionary<int, Action>
	{
		[0] = StartScene,
		[1] = MenuScene.Make,
		[2] = TutorialScene.Make,
		[3] = () => RaceScene.Level(1), [4] = () => RaceScene.Level(2), [7] = () => RaceScene.Level(5), [8] = () => RaceScene.Level(6),
		[11] = () => RaceScene.Level(9), [12] = () => RaceScene.Level(10), [15] = () => RaceScene.Level(13), [16] = () => RaceScene.Level(14),
		[5] = () => DuelScenes.Knockout(3), [9] = () => DuelScenes.Knockout(7), [13] = () => DuelScenes.Knockout(11), [17] = () => DuelScenes.Knockout(15),
		[6] = () => DuelScenes.Dual(4), [10] = () => DuelScenes.Dual(8), [14] = () => DuelScenes.Dual(12), [18] = () => DuelScenes.Dual(16),
		[19] = () => RaceScene.Quick(1), [20] = () => RaceScene.Quick(2), [21] = () => RaceScene.Quick(3), [22] = () => RaceScene.Quick(4),
		[23] = MultiplayerScene.Make,
	};

	public static void Register()
	{
		foreach (var b in Builders) Engine.AddScene(b.Key, Names[b.Key], b.Value);
	}

	/// <summary>Scene 0: the start script and the theme song that every other scene finds by its tag.</summary>
	static void StartScene()
	{
		Build.Obj("StartScript").With<StartScript>();
		Build.Obj("GraphicManager").With<GraphicManager>();
		GameObject theme = Build.Obj("ThemeSong");
		theme.tag = "ThemeSong";
		theme.With<AudioSource>(a => { a.clip = Build.Clip("ThemeSong"); a.loop = true; a.volume = 0.9f; a.Play(); });
		theme.With<NeverDestroy>();
	}
}
