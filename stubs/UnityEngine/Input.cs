// Stand-in for the engine's Input and PlayerPrefs. Input is what the host sets; PlayerPrefs are kept
// in memory and, where the PLAYERPREFS environment variable names a file, in that file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Space = 32 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static Touch[] touches = new Touch[0];
		static bool touchesForOneFrame;

		public static Vector3 acceleration { get; private set; }
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		/// <summary>
		/// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis the Input Manager does not define.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
		public static bool GetKey(KeyCode key) => keys.Contains(key);

		// The host's side.
		public static void SetAcceleration(Vector3 a) => acceleration = a;
		public static void SetAxis(string axisName, float value) => axes[axisName] = Mathf.Clamp(value, -1, 1);
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		/// <summary>Puts fingers on the screen; with forOneFrame they lift after the next frame.</summary>
		public static void SetTouches(Touch[] fingers, bool forOneFrame = false) { touches = fingers; touchesForOneFrame = forOneFrame; }

		internal static void EndFrame() { if (touchesForOneFrame) { touches = new Touch[0]; touchesForOneFrame = false; } }
		internal static void Reset() { axes.Clear(); keys.Clear(); touches = new Touch[0]; acceleration = Vector3.zero; }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string File => Environment.GetEnvironmentVariable("PLAYERPREFS");
		static bool loaded;

		static Dictionary<string, object> Values { get { if (!loaded) Reload(); return values; } }

		public static int GetInt(string key) => Values.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static float GetFloat(string key) => Values.TryGetValue(key, out object v) && v is float f ? f : 0;
		/// <summary>
		/// Each setter here rewrites the whole file at once, whereas Unity keeps changes in memory
		/// until PlayerPrefs.Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }

		/// <summary>Reads the settings again from the PLAYERPREFS file, or starts empty without one.</summary>
		public static void Reload()
		{
			loaded = true;
			values.Clear();
			if (string.IsNullOrEmpty(File) || !System.IO.File.Exists(File)) return;
			foreach (string line in System.IO.File.ReadAllLines(File))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				if (p[1] == "int") values[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
				else values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
			}
		}

		public static void Save()
		{
			if (string.IsNullOrEmpty(File)) return;
			var lines = new List<string>();
			foreach (var kv in values)
				lines.Add(kv.Key + "\t" + (kv.Value is int ? "int" : "float") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
			System.IO.File.WriteAllLines(File, lines);
		}
	}
}
