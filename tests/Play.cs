using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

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
		NoErrors();
	}

	/// <summary>Fails when a script has thrown, as the device's log would show.</summary>
	public static void NoErrors()
	{
		if (Engine.Errors.Count > 0) throw new System.Exception("a script threw", Engine.Errors[0]);
	}

	/// <summary>The scene's first object of that name, one of its components, whether it shows, its text.</summary>
	public static GameObject Obj(string name) => Engine.Objects.First(o => o.name == name);
	public static T Get<T>(string name) where T : class => Obj(name).GetComponent<T>();
	public static bool Shown(string name) => Obj(name).activeInHierarchy;
	public static string Text(string name) => Get<Text>(name).text;

	/// <summary>What `look` prints now.</summary>
	public static string Look()
	{
		NoErrors();
		Output.GetStringBuilder().Clear();
		Runner.Look();
		return Output.ToString();
	}
}
