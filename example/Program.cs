// The runner's start: registers the scenes, loads scene 0 and plays 60 frames a second of
// wall-clock time while it takes commands from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

static class Program
{
	static void Main()
	{
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		var runner = new Runner(Console.Out);
		runner.Start();
		var clock = Stopwatch.StartNew();
		long framesPlayed = 0;
		int waitFrames = 0;
		while (!Engine.QuitRequested)
		{
			// Commands are taken between frames, unless a wait holds them back.
			while (waitFrames == 0 && lines.TryTake(out string line))
				waitFrames = runner.Do(line);
			if (waitFrames == 0 && lines.IsCompleted) break;
			long due = (long)(clock.Elapsed.TotalSeconds / Engine.FrameTime);
			if (framesPlayed >= due) { Thread.Sleep(2); continue; }
			Engine.Frame();
			framesPlayed++;
			if (waitFrames > 0) waitFrames--;
		}
		Console.Out.Flush();
	}
}
