// The runner's scene-building helpers: objects, UI elements and blank named assets.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every scene object is made through Obj, so a parent is set only when one is given and the active
/// flag is applied last. The asset helpers make fresh named assets and load nothing.
/// </summary>
public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.SetActive(active);
		return go;
	}

	public static GameObject At(string name, Transform parent, Vector3 localPosition, bool active = true)
	{
		GameObject go = Obj(name, parent, active);
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>
	/// Adds a T to the object and runs the optional setter on it at once, before returning, so a
	/// setter lambda sees the caller's loop variables as they are now. It returns the component,
	/// not the object, so a chain ends here.
	/// </summary>
	public static T With<T>(this GameObject go, Action<T> set = null) where T : Component, new()
	{
		T c = go.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	public static Text Text(string name, Transform parent, string text = "", bool active = true) =>
		Obj(name, parent, active).With<Text>(t => t.text = text);

	public static Image Image(string name, Transform parent, Sprite sprite = null, bool active = true) =>
		Obj(name, parent, active).With<Image>(i => i.sprite = sprite ?? Sprite(name));

	/// <summary>A button named after the method it calls, with an Image of its own.</summary>
	public static Button Button(string name, Transform parent, Action onClick, bool interactable = true, bool active = true)
	{
		GameObject go = Obj(name, parent, active);
		go.With<Image>(i => i.sprite = Sprite(name));
		// When interactable is false, Runner's Tap prints "is locked" instead of calling onClick.
		Button b = go.With<Button>(x => x.interactable = interactable);
		b.onClick.AddListener(onClick);
		return b;
	}

	public static GameObject Hold(string name, Transform parent, Action press, Action release)
	{
		GameObject go = Obj(name, parent);
		go.With<Image>(i => i.sprite = Sprite(name));
		// Runner's hold and release commands call these press and release actions.
		go.With<HoldButton>(h => { h.press = press; h.release = release; });
		return go;
	}

	public static Slider Slider(string name, Transform parent) => Obj(name, parent).With<Slider>();

	public static Sprite Sprite(string name) => new Sprite(name);
	/// <summary>
	/// Names run from prefix plus 0, so Sprites("FlagRace", 5) gives FlagRace0 to FlagRace4. A
	/// count of 0 gives an empty array.
	/// </summary>
	public static Sprite[] Sprites(string prefix, int count)
	{
		var s = new Sprite[count];
		for (int i = 0; i < count; i++) s[i] = Sprite(prefix + i);
		return s;
	}
	public static AudioClip Clip(string name) => new AudioClip(name);
	public static AudioClip[] Clips(string prefix, int count)
	{
		var c = new AudioClip[count];
		for (int i = 0; i < count; i++) c[i] = Clip(prefix + i);
		return c;
	}
}
