using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 23 played by two copies over the Play Games stand-in's room, each test on a
/// ROOM_PORT of its own. This process is Ann's copy; Bob's is a runner process fed commands.
/// </summary>
public class MultiplayerTests : IDisposable
{
	Peer bob;

	public MultiplayerTests() => Environment.SetEnvironmentVariable("PLAYER_NAME", "Ann");

	public void Dispose()
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("PLAYER_NAME", null);
		Environment.SetEnvironmentVariable("ROOM_PORT", null);
		string errors = bob?.Close();
		Assert.True(string.IsNullOrEmpty(errors), "Bob's copy threw: " + errors);
	}

	/// <summary>Ann goes from the menu's MultiplayerButton and Go to scene 23; Bob too (in the Camaro, paint 3) unless told to stay at the menu.</summary>
	void Enter(int port, bool bobEnters = true)
	{
		Environment.SetEnvironmentVariable("ROOM_PORT", port.ToString());
		Play.AtMenu();
		Play.Do("tap MultiplayerButton", "wait 0.1", "tap Go", "wait 0.1");
		bob = new Peer("Bob", port);
		if (bobEnters) BobEnters();
	}

	void BobEnters()
	{
		Until(() => bob.Shows("scene: Menu"), "Bob at the menu");
		bob.Do("tap MultiplayerButton", "wait 0.1", "tap RightGo", "tap RightGo", "tap Go", "wait 0.2");
		Until(() => bob.Shows("[joinRace]"), "Bob in scene 23, signed in");
	}

	/// <summary>Plays Ann's frames in step with the clock (Bob's copy plays 60 a second) until done.</summary>
	void Until(Func<bool> done, string what)
	{
		var clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out: " + what + "\nAnn:" + Play.Look() + "\nBob:" + bob?.Screen());
			Engine.Frame();
			Thread.Sleep(15);
		}
		Play.NoErrors();
	}

	static bool Shows(string text) => Play.Look().Contains(text);

	static MultiplayerUserControl Control => Multiplayermanager.Instance.mycar.GetComponent<MultiplayerUserControl>();

	/// <summary>Both join a quick match and are connected.</summary>
	void Match(int port)
	{
		Enter(port);
		Play.Do("tap joinRace", "tap JoinGame");
		bob.Do("tap joinRace", "tap JoinGame");
		Until(() => Shows("Connected! Loading Scene...") && bob.Shows("Connected! Loading Scene..."), "the match");
	}

	[Fact]
	public void SignInShowsJoinSignOutShowsSignIn()
	{
		Environment.SetEnvironmentVariable("PLAYER_NAME", "");
		Enter(27301);
		Assert.Contains("[SignIn]", Play.Look());
		Play.Do("tap SignIn", "wait 0.1");
		string screen = Play.Look();
		Assert.Contains("LogText: SIGN in failed", screen);
		Assert.Contains("[SignIn]", screen);
		Assert.DoesNotContain("[joinRace]", screen);

		// Bob invites while Ann is off the link: it waits for her sign-in, and fails when she signs out.
		bob.Do("tap SendInvitation");
		Environment.SetEnvironmentVariable("PLAYER_NAME", "Ann");
		Play.Do("tap SignIn", "wait 0.1");
		screen = Play.Look();
		Assert.Contains("LogText: SIGNED IN", screen);
		Assert.Contains("[joinRace]", screen);
		Assert.DoesNotContain("[SignIn]", screen);
		Until(() => Shows("InvitationText: Bob Invite You To Play!"), "Bob's invitation");
		Play.Do("tap SignOut");
		screen = Play.Look();
		Assert.Contains("[SignIn]", screen);
		Assert.DoesNotContain("[joinRace]", screen);
		Until(() => bob.Shows("LogText: Error"), "Bob's room failing");
	}

	[Fact]
	public void QuickMatchConnectsBothOnOppositeSlotsAndCountsDown()
	{
		Enter(27302);
		Play.Do("tap joinRace");
		Assert.Contains("[JoinGame]", Play.Look());
		Play.Do("tap No");
		Assert.DoesNotContain("[JoinGame]", Play.Look());
		Play.Do("tap joinRace", "tap JoinGame");
		Assert.Contains("LogText: Connecting", Play.Look());
		Play.Do("wait 0.1");
		Assert.Contains("LogText: Searching for player...", Play.Look());
		Assert.Contains("image Tyre", Play.Look());

		bob.Do("tap joinRace", "tap JoinGame");
		Until(() => Shows("Connected! Loading Scene..."), "the match");
		string screen = Play.Look();
		Assert.Contains("OpponentName: Bob", screen);
		Assert.True(screen.Contains("PlayerName0: Ann") && screen.Contains("PlayerName1: Bob") || screen.Contains("PlayerName0: Bob") && screen.Contains("PlayerName1: Ann"), screen);
		Vector3 mine = Multiplayermanager.Instance.mycar.transform.position, rival = Multiplayermanager.Instance.cars.transform.position;
		Assert.Contains(mine, MultiplayerScene.Slots);
		Assert.Contains(rival, MultiplayerScene.Slots);
		Assert.NotEqual(mine, rival);
		Until(() => bob.Shows("OpponentName: Ann"), "Bob connected");
		screen = bob.Screen();
		Assert.Contains("Connected! Loading Scene...", screen);
		Assert.Contains("car MyCar at " + rival, screen);
		Assert.Contains("car RivalCar at " + mine, screen);

		Play.Do("wait 1.9");
		Assert.DoesNotContain("image Countdown", Play.Look());
		Play.Do("wait 0.2");
		screen = Play.Look();
		Assert.Contains("image Countdown", screen);
		Assert.Contains("LogText: \n", screen);
		Until(() => bob.Shows("image Countdown"), "Bob's countdown");
	}

	[Fact]
	public void FirstHomeWinsAndTheRivalLosesWhenAnnsCarCrossesTheLine()
	{
		Match(27303);
		int coins = PlayerPrefs.GetInt("coins"), bobCoins = bob.Coins;
		MultiplayerCar rival = Multiplayermanager.Instance.cars.GetComponent<MultiplayerCar>();
		// Bob's car and paint come once, when his race starts: the Camaro in paint 3, texMain[15].
		Until(() => rival.carstype[2].activeSelf && Control.enabled, "the start");
		Assert.Equal("CamaroPaint4", rival.carstype[2].transform.FindChild("body").GetComponent<Renderer>().sharedMaterial.mainTexture.name);

		// Ann's car goes over the line and round its checkpoints three times, Bob's copy following it, then drives over the line.
		Transform me = Multiplayermanager.Instance.mycar.transform;
		Transform[] checks = Engine.Objects.First(o => o.name == "lapanalyzegroup").transform.Cast<Transform>().ToArray();
		for (int lap = 0; lap < 3; lap++)
			foreach (Transform check in checks)
			{
				me.position = check.position + Vector3.right;
				Until(() => bob.Shows("car RivalCar at " + me.position), "Bob's rival car following");
				for (int f = 0; f < 8; f++) { Engine.Frame(); Thread.Sleep(15); }
			}
		Assert.Contains("Position: 2/2", bob.Screen());
		me.position = new Vector3(0, 0, -8);
		me.GetComponent<MultiCarCustomScript>().speed = 50;
		Until(() => Shows("Result: YOU WIN!"), "Ann's finish");
		string screen = Play.Look();
		Assert.Contains("Lap: 3/3", screen);
		Assert.Contains("Result: YOU WIN!", screen);
		Assert.Contains("Prize: $5000", screen);
		Assert.Equal(coins + 5000, PlayerPrefs.GetInt("coins"));
		Assert.False(Control.enabled);
		Until(() => bob.Shows("Result: YOU LOSE!"), "Bob's loss");
		Assert.Contains("Prize: $0", bob.Screen());

		// Bob's rival car crosses the line on Ann's copy too, and Ann leaves: each keeps the result of the finished race.
		RivalLaps(checks);
		screen = Play.Look();
		Assert.Contains("Result: YOU WIN!", screen);
		Assert.Contains("Prize: $5000", screen);
		Assert.Equal(coins + 5000, PlayerPrefs.GetInt("coins"));
		Play.Do("tap GoHome");
		Until(() => bob.Errors.Contains("Room: [Participant: 'Ann'"), "Ann leaving Bob's room");
		screen = bob.Screen();
		Assert.Contains("Result: YOU LOSE!", screen);
		Assert.Contains("Prize: $0", screen);
		Assert.Equal(bobCoins, bob.Coins);
	}

	[Fact]
	public void GiveUpLosesAndTheRivalWinsAsItLeaves()
	{
		Match(27304);
		int coins = PlayerPrefs.GetInt("coins"), bobCoins = bob.Coins;
		Until(() => Control.enabled, "the start");
		Play.Do("tap GiveUp");
		string screen = Play.Look();
		Assert.Contains("Result: YOU LOSE!", screen);
		Assert.Contains("Prize: $0", screen);
		Assert.False(Control.enabled);
		Assert.Equal(coins, PlayerPrefs.GetInt("coins"));
		Until(() => bob.Shows("LogText: You Win! Opponent Left Room!"), "Bob's win");
		Assert.Contains("Result: YOU WIN!", bob.Screen());
		Assert.Equal(bobCoins + 5000, bob.Coins);
	}

	[Fact]
	public void InvitationDeclinedFailsTheRoomAcceptedStartsTheMatch()
	{
		Enter(27305);
		Play.Do("tap SendInvitation");
		Until(() => bob.Shows("InvitationText: Ann Invite You To Play!"), "the invitation");
		bob.Do("tap Decline");
		Until(() => Shows("LogText: Error"), "Ann's room failing");
		Assert.DoesNotContain("[Accept]", bob.Screen());

		Play.Do("tap SendInvitation");
		Until(() => bob.Shows("[Accept]"), "the second invitation");
		bob.Do("tap Accept");
		Until(() => Shows("Connected! Loading Scene...") && bob.Shows("Connected! Loading Scene..."), "the match");
		Assert.Contains("OpponentName: Bob", Play.Look());
		Assert.DoesNotContain("[Accept]", bob.Screen());
	}

	[Fact]
	public void InboxAcceptsAnInvitationThatWaited()
	{
		Enter(27306, false);
		Play.Do("tap SendInvitation");
		// Bob signs in at the menu, where the invitation reaches him; he takes it from the inbox in scene 23.
		Until(() => bob.Errors.Contains("OnInvitationReceived"), "the invitation at Bob's menu");
		BobEnters();
		Assert.DoesNotContain("[Accept]", bob.Screen());
		bob.Do("tap Inbox");
		Until(() => Shows("Connected! Loading Scene...") && bob.Shows("OpponentName: Ann"), "the match");
	}

	/// <summary>What the other copy sends reaches the rival's car: 'C' its body and paint, 'P' where it goes; the last line crossing loses.</summary>
	[Fact]
	public void RivalCarTakesItsBodyAndFollowsMessages()
	{
		Environment.SetEnvironmentVariable("ROOM_PORT", "27307");
		Play.AtMenu();
		Play.Do("tap MultiplayerButton", "wait 0.1", "tap Go", "wait 0.1");
		Multiplayermanager mp = Multiplayermanager.Instance;
		MultiplayerCar rival = mp.cars.GetComponent<MultiplayerCar>();
		mp.OnRealTimeMessageReceived(true, "b", new byte[] { (byte)'C', 3, 0, 0, 0, 5 });
		Assert.DoesNotContain(rival.carstype, c => c.activeSelf);
		mp.OnRealTimeMessageReceived(true, "b", Message('C', BitConverter.GetBytes(3), BitConverter.GetBytes(5)));
		Assert.True(rival.carstype[3].activeSelf);
		Assert.Equal("LambPaint6", rival.carstype[3].transform.FindChild("body").GetComponent<Renderer>().sharedMaterial.mainTexture.name);
		Assert.Equal(rival.LambWheel, rival.WheelTransform);

		mp.StartMultiplayerGame();
		Play.Do("wait 5.1");
		Assert.True(rival.enabled);
		Assert.False(mp.cars.GetComponent<Rigidbody>().isKinematic);
		Transform[] checks = Engine.Objects.First(o => o.name == "lapanalyzegroup").transform.Cast<Transform>().ToArray();
		mp.OnRealTimeMessageReceived(false, "b", P(checks[2].position, 90, 20, 0).Take(24).ToArray());
		Play.Do("wait 0.1");
		Assert.NotEqual(checks[2].position, rival.transform.position);
		// Heading 90, steering 20 and speed 10, tripled: no news next frame moves the car on to nextPosFake.
		mp.OnRealTimeMessageReceived(false, "b", P(checks[2].position, 90, 20, 10));
		Engine.Frame();
		Assert.Equal(checks[2].position, rival.transform.position);
		Assert.Equal(30, rival.recievespeed);
		Assert.Equal(6, rival.WheelTransform[5].transform.localEulerAngles.y, 3);
		Play.Do("wait 0.05");
		Assert.NotEqual(checks[2].position, rival.transform.position);
		// Each frame turns it on toward the heading and steering received, the short way round from 269.
		Play.Do("wait 0.5");
		Assert.InRange(rival.transform.eulerAngles.y, 89.8f, 90.2f);
		Assert.InRange(rival.WheelTransform[5].transform.localEulerAngles.y, 19.8f, 20.2f);

		// Over the line, round three times and over it again: the rival finishes and Ann loses, with no prize.
		int coins = PlayerPrefs.GetInt("coins");
		RivalLaps(checks);
		string screen = Play.Look();
		Assert.Contains("Result: YOU LOSE!", screen);
		Assert.Contains("Prize: $0", screen);
		Assert.Equal(coins, PlayerPrefs.GetInt("coins"));
		Assert.False(Control.enabled);
		// Started before the theme had faded out, the theme comes back up to 0.9.
		Play.Do("wait 3");
		Assert.InRange(Play.Get<AudioSource>("ThemeSong").volume, 0.9f, 0.91f);
	}

	/// <summary>Bob's car, by his messages, over the line, round three times and over it again; each place is sent before each of six frames, over what his copy sends.</summary>
	static void RivalLaps(Transform[] checks)
	{
		for (int lap = 0; lap < 4; lap++)
			for (int i = 0; i < (lap < 3 ? checks.Length : 1); i++)
				for (int f = 0; f < 6; f++)
				{
					Multiplayermanager.Instance.OnRealTimeMessageReceived(false, "b", P(checks[i].position, 0, 0, 0));
					Engine.Frame();
				}
	}

	static byte[] Message(char kind, params byte[][] fields) => new[] { (byte)kind }.Concat(fields.SelectMany(f => f)).ToArray();
	static byte[] P(Vector3 p, float yaw, float steer, float speed) =>
		Message('P', new[] { p.x, p.y, p.z, yaw, steer, speed }.Select(BitConverter.GetBytes).ToArray());

	/// <summary>The other copy: the runner (Example.dll) in its own process, with its own player, PlayerPrefs and the same ROOM_PORT.</summary>
	sealed class Peer
	{
		readonly Process process;
		readonly List<string> lines = new List<string>();
		readonly List<int> looks = new List<int>();
		readonly System.Text.StringBuilder errors = new System.Text.StringBuilder();
		readonly string prefs = Path.GetTempFileName();

		public Peer(string name, int port)
		{
			File.WriteAllText(prefs, "TUT\tint\t1\nCarColor2\tint\t3\n");
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"")
				{ RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			start.Environment["PLAYER_NAME"] = name;
			start.Environment["ROOM_PORT"] = port.ToString();
			start.Environment["PLAYERPREFS"] = prefs;
			process = Process.Start(start);
			process.OutputDataReceived += (s, e) =>
			{
				if (e.Data == null) return;
				lock (lines) { if (e.Data.StartsWith("scene: ")) looks.Add(lines.Count); lines.Add(e.Data); }
			};
			process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
		}

		/// <summary>What the device's log has said so far.</summary>
		public string Errors { get { lock (errors) return errors.ToString(); } }

		public void Do(params string[] commands)
		{
			foreach (string c in commands) process.StandardInput.WriteLine(c);
			process.StandardInput.Flush();
		}

		/// <summary>What Bob's screen shows once the commands sent so far are done: the first of two looks asked for now, complete once the second starts.</summary>
		public string Screen()
		{
			int n;
			lock (lines) n = looks.Count;
			Do("look", "look");
			var clock = Stopwatch.StartNew();
			while (true)
			{
				lock (lines)
					if (looks.Count >= n + 2) return string.Join("\n", lines.GetRange(looks[n], looks[n + 1] - looks[n]));
				if (clock.Elapsed.TotalSeconds > 10 || process.HasExited) return "(no answer) " + string.Join("\n", lines.TakeLast(5));
				Thread.Sleep(5);
			}
		}

		public bool Shows(string text) => Screen().Contains(text);

		/// <summary>Bob's coins, as his copy has saved them.</summary>
		public int Coins => File.ReadAllLines(prefs).Select(l => l.Split('\t')).Where(f => f[0] == "coins").Select(f => int.Parse(f[2])).DefaultIfEmpty(0).Single();

		/// <summary>Ends the input, so the runner quits; returns the exceptions its log shows.</summary>
		public string Close()
		{
			process.StandardInput.Close();
			if (!process.WaitForExit(5000)) process.Kill();
			process.WaitForExit();
			File.Delete(prefs);
			return string.Join("\n", Errors.Split('\n').Where(l => l.Contains("Exception")));
		}
	}
}
