// Stand-in for the Google Play Games plug-in's Android client and, behind it, the Play Games
// service: sign-in as the player that PLAYER_NAME names, scores and achievements kept per player
// in memory and printed to standard output by the "service's screens", and the real-time room
// (RealTimeRoom.cs) that links two running copies of the game on this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.Android
{
	public class AndroidClient : IPlayGamesClient
	{
		static int clients;
		// The service's records, per player name: the best score per leaderboard, the progress per achievement.
		static readonly Dictionary<string, Dictionary<string, long>> scores = new Dictionary<string, Dictionary<string, long>>();
		static readonly Dictionary<string, Dictionary<string, double>> achievements = new Dictionary<string, Dictionary<string, double>>();

		readonly string userId;
		readonly RealTimeRoom room;
		string userName;
		bool authenticated;

		public AndroidClient(PlayGamesClientConfiguration config)
		{
			// An id of its own for each running copy (and each client made in it).
			userId = "g" + Environment.ProcessId + "-" + Interlocked.Increment(ref clients);
			InvitationDelegate = config.InvitationDelegate;
			room = new RealTimeRoom(this);
		}

		internal InvitationReceivedDelegate InvitationDelegate { get; private set; }

		/// <summary>Forgets every player's records (when the engine resets).</summary>
		internal static void ForgetRecords()
		{
			scores.Clear();
			achievements.Clear();
		}

		public void Authenticate(Action<bool> callback)
		{
			GameThread.Post(() =>
			{
				if (!authenticated)
				{
					string name = Environment.GetEnvironmentVariable("PLAYER_NAME");
					if (name == null) name = "Player";
					if (name.Trim().Length == 0)
						Logger.d("Sign-in refused: PLAYER_NAME is empty.");
					else
					{
						userName = name;
						authenticated = true;
						Logger.d("Signed in as " + userName + " (" + userId + ")");
						room.Open();
					}
				}
				callback?.Invoke(authenticated);
			});
		}

		public bool IsAuthenticated() => authenticated;

		public void SignOut()
		{
			if (!authenticated) return;
			room.Close();
			authenticated = false;
		}

		public void Dispose() => SignOut();

		public string GetUserId() => userId;
		public string GetUserDisplayName() => userName;

		public void SubmitScore(string leaderboardId, long score, Action<bool> callback)
		{
			Dictionary<string, long> best = Records(scores, userName);
			if (!best.TryGetValue(leaderboardId, out long old) || score > old) best[leaderboardId] = score;
			if (callback != null) GameThread.Post(() => callback(authenticated));
		}

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			Dictionary<string, double> mine = Records(achievements, userName);
			if (!mine.TryGetValue(achievementId, out double old) || progress > old) mine[achievementId] = progress;
			if (callback != null) GameThread.Post(() => callback(authenticated));
		}

		static Dictionary<string, T> Records<T>(Dictionary<string, Dictionary<string, T>> all, string player)
		{
			if (!all.TryGetValue(player, out Dictionary<string, T> mine)) all[player] = mine = new Dictionary<string, T>();
			return mine;
		}

		/// <summary>The service's leaderboard screen: one line per leaderboard, best first, e.g. "Leaderboard ID: Ann 5000, Bob 300".</summary>
		public void ShowLeaderboardUI()
		{
			var boards = scores.SelectMany(p => p.Value.Select(s => (board: s.Key, player: p.Key, score: s.Value)))
				.GroupBy(e => e.board).OrderBy(g => g.Key, StringComparer.Ordinal).ToList();
			if (boards.Count == 0) Console.WriteLine("Leaderboard: no scores");
			foreach (var g in boards)
				Console.WriteLine("Leaderboard " + g.Key + ": " + string.Join(", ",
					g.OrderByDescending(e => e.score).ThenBy(e => e.player, StringComparer.Ordinal).Select(e => e.player + " " + e.score)));
		}

		/// <summary>The service's achievements screen: the signed-in player's progress, e.g. "Achievement ID: Ann 100".</summary>
		public void ShowAchievementsUI()
		{
			Dictionary<string, double> mine = Records(achievements, userName);
			if (mine.Count == 0) Console.WriteLine("Achievements: none for " + userName);
			foreach (var a in mine.OrderBy(a => a.Key, StringComparer.Ordinal))
				Console.WriteLine("Achievement " + a.Key + ": " + userName + " " + a.Value.ToString(CultureInfo.InvariantCulture));
		}

		public void RegisterInvitationDelegate(InvitationReceivedDelegate invitationDelegate) => InvitationDelegate = invitationDelegate;

		public IRealTimeMultiplayerClient GetRtmpClient() => room;
	}
}
