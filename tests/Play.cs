using System.IO;
using UnityEngine;

/// <summary>Plays the game through the runner's scenes and commands, without waiting for the clock.</summary>
public static class Play
{
	public static StringWriter Output;
	public static Runner Runner;

	/// <summary>A fresh start of the app: engine, settings, the runner's scenes, scene 0 loaded.</summary>
	public static void Start()
	{
		Engine.Reset();
		Output = new StringWriter();
		Runner = new Runner(Output);
		Runner.Start();
	}

	/// <summary>A new game's first-run values, with the tutorial done, at the menu.</summary>
	public static void AtMenu()
	{
		Start();
		Engine.Frame();
		PlayerPrefs.SetInt("TUT", 1);
		Application.LoadLevel("Menu");
		Engine.Frame();
	}

	/// <summary>Carries out the commands in order; a wait plays its frames.</summary>
	public static void Do(params string[] commands)
	{
		foreach (string c in commands) Engine.Frames(Runner.Do(c));
	}

	/// <summary>What `look` prints now.</summary>
	public static string Look()
	{
		Output.GetStringBuilder().Clear();
		Runner.Look();
		return Output.ToString();
	}
}
