// Stand-in for the Google Play Games plug-in's utilities (GooglePlayGames.OurUtils): its debug
// Logger, and the queue that brings the plug-in's callbacks onto the game's main thread, run
// between frames from the engine's frame-end hook.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace GooglePlayGames.OurUtils
{
	public static class Logger
	{
		/// <summary>A debug line in the device's log, when PlayGamesPlatform.DebugLogEnabled.</summary>
		public static void d(string msg)
		{
			if (PlayGamesPlatform.DebugLogEnabled) Debug.Log("[Play Games] " + msg);
		}
	}

	/// <summary>
	/// Callbacks posted from any thread run on the main thread at the end of the next frame
	/// (Engine.FrameEnded), in the order posted. Engine.Resetting drops the plug-in's state.
	/// </summary>
	internal static class GameThread
	{
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

		static GameThread()
		{
			Engine.FrameEnded += Drain;
			Engine.Resetting += OnResetting;
		}

		/// <summary>Makes sure the hooks are in place (called on the main thread before anything is posted).</summary>
		internal static void Hook() { }

		internal static void Post(Action action) => queue.Enqueue(action);

		static void Drain()
		{
			// Only what is queued now: what these calls post runs at the end of the next frame.
			for (int n = queue.Count; n > 0 && queue.TryDequeue(out Action action); n--)
			{
				try { action(); }
				// As the engine does with a script's exception: logged, and the frame goes on.
				catch (Exception e) { Engine.Errors.Add(e); Debug.Log(e); }
			}
		}

		static void OnResetting()
		{
			PlayGamesPlatform.Drop();
			GooglePlayGames.Android.AndroidClient.ForgetRecords();
			queue.Clear();
		}
	}
}
