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
