// The runner's commands: what a person does with the phone, and `look` for what the screen shows.
// Tests drive the same commands, playing frames without waiting for the clock.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Runner
{
	static Runner current;
	readonly TextWriter output;

	static Runner()
	{
		Engine.SceneLoaded += (index, name) => current?.output.WriteLine("scene " + index + " " + name + " loaded");
		Engine.SceneMissing += name => current?.output.WriteLine("scene " + name + " is not in the build");
	}

	public Runner(TextWriter output) { this.output = output; current = this; }

	/// <summary>Registers the build's scenes and loads scene 0.</summary>
	public void Start()
	{
		Scenes.Register();
		Engine.LoadScene(0);
	}

	/// <summary>Carries out one command line; returns the frames that a wait asks to play before the next.</summary>
	public int Do(string line)
	{
		int hash = line.IndexOf('#');
		if (hash >= 0) line = line.Substring(0, hash);
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return 0;
		string arg = w.Length > 1 ? w[1] : "";
		switch (w[0])
		{
			case "tap": Tap(arg); break;
			case "hold": Hold(arg, true); break;
			case "release": Hold(arg, false); break;
			case "tilt": Input.SetAcceleration(new Vector3(Number(arg), 0, -1)); break;
			case "key" when w.Length > 2 && arg == "space": Input.SetKey(KeyCode.Space, w[2] == "down"); break;
			case "key" when w.Length > 2: Input.SetAxis(arg, Number(w[2])); break;
			case "pinch": Pinch(Number(arg)); break;
			case "wait": return (int)Math.Round(Number(arg) / Engine.FrameTime);
			case "background": Engine.ApplicationPause(true); break;
			case "foreground": Engine.ApplicationPause(false); break;
			case "look": Look(); break;
			default: output.WriteLine("unknown command: " + line.Trim()); break;
		}
		return 0;
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static GameObject Active<T>(string name) where T : Component
	{
		foreach (GameObject go in Engine.Objects)
			if (go.name == name && go.activeInHierarchy && go.GetComponent<T>() != null) return go;
		return null;
	}

	public void Tap(string name)
	{
		GameObject go = Active<Button>(name);
		if (go == null) { output.WriteLine("no button " + name + " on screen"); return; }
		Button b = go.GetComponent<Button>();
		if (!b.interactable) { output.WriteLine(name + " is locked"); return; }
		b.onClick.Invoke();
	}

	public void Hold(string name, bool down)
	{
		GameObject go = Active<HoldButton>(name);
		if (go == null) { output.WriteLine("no hold button " + name + " on screen"); return; }
		HoldButton h = go.GetComponent<HoldButton>();
		(down ? h.press : h.release)?.Invoke();
	}

	/// <summary>Two fingers move d pixels apart (together when negative) over one frame.</summary>
	static void Pinch(float d)
	{
		// The fingers end 600 pixels apart, plus d when they move apart.
		Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
		float half = 300 + Math.Max(d, 0) / 2;
		Input.SetTouches(new[]
		{
			new Touch { fingerId = 0, position = c - new Vector2(half, 0), deltaPosition = new Vector2(-d / 2, 0), phase = TouchPhase.Moved },
			new Touch { fingerId = 1, position = c + new Vector2(half, 0), deltaPosition = new Vector2(d / 2, 0), phase = TouchPhase.Moved },
		}, true);
	}

	public void Look()
	{
		output.WriteLine("scene: " + Application.loadedLevelName);
		output.WriteLine("  sound: " + (AudioListener.pause ? "off" : "on"));
		output.WriteLine("  quality: " + QualitySettings.GetQualityLevel());
		foreach (GameObject go in Engine.Objects)
		{
			// An object shrunk to nothing across the screen is off it, as the races hide their position
			// text; depth does not count, as the map's zoom sets it to zero.
			Vector3 scale = go.transform.lossyScale;
			if (!go.activeInHierarchy || scale.x == 0 || scale.y == 0) continue;
			if (go.GetComponent<Text>() is Text t && t.enabled) output.WriteLine("  " + go.name + ": " + t.text);
			if (go.GetComponent<Button>() is Button b && b.enabled) output.WriteLine("  [" + go.name + "]" + (b.interactable ? "" : " (locked)"));
			if (go.GetComponent<Image>() is Image i && i.enabled && (i.overrideSprite ?? i.sprite) is Sprite s) output.WriteLine("  image " + go.name + ": " + s.name);
			if (go.GetComponent<Slider>() is Slider sl && sl.enabled) output.WriteLine("  slider " + go.name + ": " + sl.value.ToString(CultureInfo.InvariantCulture));
			if (go.GetComponent<MapScript>() is MapScript m && m.enabled)
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  map: at ({0}, {1}) zoom {2}", m.Maps.localPosition.x, m.Maps.localPosition.y, m.Maps.localScale.x));
			if (IsCar(go)) output.WriteLine("  car " + go.name + " at " + go.transform.position);
		}
	}

	static bool IsCar(GameObject go) => go.GetComponent<CarCustomScript>() != null || go.GetComponent<QuickCarCustomSCript>() != null
		|| go.GetComponent<MultiCarCustomScript>() != null || go.GetComponent<MultiplayerCar>() != null;
}

/// <summary>An on-screen button held down by a finger (accel, brake, handbrake, left, right).</summary>
public class HoldButton : MonoBehaviour
{
	public Action press, release;
}
