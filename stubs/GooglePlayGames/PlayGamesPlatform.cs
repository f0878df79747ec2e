// Stand-in for the Google Play Games plug-in's PlayGamesPlatform: the engine's social platform
// (Social.Active once activated) for sign-in, scores, achievements, invitations and the real-time
// room. Its client comes from PlayGamesClientFactory (in src/GooglePlayGames).
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform sInstance;

		readonly IPlayGamesClient client;
		readonly LocalUser user;

		PlayGamesPlatform(PlayGamesClientConfiguration config)
		{
			GameThread.Hook();
			client = PlayGamesClientFactory.GetPlatformPlayGamesClient(config);
			user = new LocalUser(client);
		}

		public static bool DebugLogEnabled { get; set; }

		/// <summary>The platform, made with the default configuration on first use.</summary>
		public static PlayGamesPlatform Instance
		{
			get
			{
				if (sInstance == null)
				{
					Logger.d("Instance was not initialized, using default configuration.");
					sInstance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
				}
				return sInstance;
			}
		}

		/// <summary>A new platform with a new client for config; the old one's client is signed out and closed.</summary>
		public static void InitializeInstance(PlayGamesClientConfiguration config)
		{
			Drop();
			sInstance = new PlayGamesPlatform(config);
		}

		/// <summary>Makes the platform Social.Active, so that the engine's Social calls come here.</summary>
		public static void Activate()
		{
			Logger.d("Activating PlayGamesPlatform.");
			Social.Active = Instance;
		}

		/// <summary>Forgets the instance (on InitializeInstance, and when the engine resets).</summary>
		internal static void Drop()
		{
			if (sInstance == null) return;
			if (Social.Active == sInstance) Social.Active = null;
			sInstance.client.Dispose();
			sInstance = null;
		}

		public ILocalUser localUser => user;
		public IRealTimeMultiplayerClient RealTime => client.GetRtmpClient();

		public bool IsAuthenticated() => client.IsAuthenticated();

		public void SignOut()
		{
			Logger.d("SignOut");
			client.SignOut();
		}

		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg) => client.RegisterInvitationDelegate(deleg);

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Logger.d("ReportScore: " + score + " to " + board);
			if (IsAuthenticated()) client.SubmitScore(board, score, callback);
			else if (callback != null) GameThread.Post(() => callback(false));
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Logger.d("ReportProgress: " + achievementID + " " + progress);
			if (IsAuthenticated()) client.ReportProgress(achievementID, progress, callback);
			else if (callback != null) GameThread.Post(() => callback(false));
		}

		public void ShowLeaderboardUI()
		{
			if (IsAuthenticated()) client.ShowLeaderboardUI();
			else Logger.d("ShowLeaderboardUI can only be called after authentication.");
		}

		public void ShowAchievementsUI()
		{
			if (IsAuthenticated()) client.ShowAchievementsUI();
			else Logger.d("ShowAchievementsUI can only be called after authentication.");
		}

		class LocalUser : ILocalUser
		{
			readonly IPlayGamesClient client;
			public LocalUser(IPlayGamesClient client) { this.client = client; }
			public void Authenticate(Action<bool> callback) => client.Authenticate(callback);
			public bool authenticated => client.IsAuthenticated();
			public string userName => authenticated ? client.GetUserDisplayName() : "";
			public string id => authenticated ? client.GetUserId() : "0";
		}
	}
}
