// Stand-in for the Google Play Games plug-in's basic API (GooglePlayGames.BasicApi): the client
// configuration and its Builder, the invitation delegate, what PlayGamesPlatform needs of a client,
// and the editor's DummyClient.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi
{
	/// <summary>Called, on the main thread, when an invitation to a room arrives.</summary>
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

	public class PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		PlayGamesClientConfiguration(Builder builder) { InvitationDelegate = builder.invitationDelegate; }

		public InvitationReceivedDelegate InvitationDelegate { get; }

		public class Builder
		{
			internal InvitationReceivedDelegate invitationDelegate;

			public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
			{
				this.invitationDelegate = invitationDelegate;
				return this;
			}

			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(this);
		}
	}

	/// <summary>What PlayGamesPlatform needs of a client. Callbacks come on the main thread, between frames.</summary>
	public interface IPlayGamesClient : IDisposable
	{
		void Authenticate(Action<bool> callback);
		bool IsAuthenticated();
		void SignOut();
		string GetUserId();
		string GetUserDisplayName();
		void SubmitScore(string leaderboardId, long score, Action<bool> callback);
		void ReportProgress(string achievementId, double progress, Action<bool> callback);
		void ShowLeaderboardUI();
		void ShowAchievementsUI();
		void RegisterInvitationDelegate(InvitationReceivedDelegate invitationDelegate);
		IRealTimeMultiplayerClient GetRtmpClient();
	}

	/// <summary>The editor's client: there is no service, so sign-in fails and nothing else happens.</summary>
	public class DummyClient : IPlayGamesClient, IRealTimeMultiplayerClient
	{
		public void Authenticate(Action<bool> callback)
		{
			Logger.d("DummyClient.Authenticate: no Play Games services in the editor");
			if (callback != null) GameThread.Post(() => callback(false));
		}

		public bool IsAuthenticated() => false;
		public void SignOut() { }
		public string GetUserId() => "DummyID";
		public string GetUserDisplayName() => "Player";
		public void SubmitScore(string leaderboardId, long score, Action<bool> callback) { }
		public void ReportProgress(string achievementId, double progress, Action<bool> callback) { }
		public void ShowLeaderboardUI() { }
		public void ShowAchievementsUI() { }
		public void RegisterInvitationDelegate(InvitationReceivedDelegate invitationDelegate) { }
		public IRealTimeMultiplayerClient GetRtmpClient() => this;
		public void Dispose() { }

		public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) { }
		public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) { }
		public void AcceptFromInbox(RealTimeMultiplayerListener listener) { }
		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener) { }
		public void DeclineInvitation(string invitationId) { }
		public void SendMessageToAll(bool reliable, byte[] data) { }
		public List<Participant> GetConnectedParticipants() => new List<Participant>();
		public Participant GetSelf() => null;
		public void LeaveRoom() { }
	}
}
