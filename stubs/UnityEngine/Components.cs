// Stand-in for the engine's assets, audio, animation, rendering and UI components. Nothing is
// drawn or heard: each keeps the state the scripts set, for the host to show.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A named blank asset.</summary>
	public class Sprite : Object { public Sprite(string name) { this.name = name; } }
	public class Texture : Object { public Texture(string name) { this.name = name; } }
	public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

	public class Material : Object
	{
		public Texture mainTexture;
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public class Camera : Behaviour { }

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}

	public class Animator : Behaviour
	{
		/// <summary>The state last asked for by Play.</summary>
		public string playing { get; private set; }
		public void Play(string stateName) => playing = stateName;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		/// <summary>Every clip asked for by PlayOneShot, in order.</summary>
		public readonly List<AudioClip> shots = new List<AudioClip>();
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void PlayOneShot(AudioClip clip) { if (enabled) shots.Add(clip); }
	}

	public static class AudioListener
	{
		public static bool pause { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Sprite overrideSprite;
		public Color color = Color.white;
	}

	public class Slider : Behaviour
	{
		/// <summary>Not clamped here.</summary>
		public float value;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public Image image => GetComponent<Image>();
		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();
			public void AddListener(Action call) => listeners.Add(call);
			public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
		}
	}
}
