// Stand-in for the Google Play Games plug-in's real-time multiplayer API
// (GooglePlayGames.BasicApi.Multiplayer): participants, invitations, the room listener that the
// game implements and the room client that PlayGamesPlatform.RealTime gives.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>A player in a room: the id the room knows them by and their name from sign-in.</summary>
	public class Participant
	{
		public Participant(string participantId, string displayName)
		{
			ParticipantId = participantId;
			DisplayName = displayName;
		}

		public string ParticipantId { get; }
		public string DisplayName { get; }

		public override string ToString() => "[Participant: '" + DisplayName + "' (id " + ParticipantId + ")]";
	}

	/// <summary>An invitation to a room, from the Inviter.</summary>
	public class Invitation
	{
		public Invitation(string invitationId, Participant inviter)
		{
			InvitationId = invitationId;
			Inviter = inviter;
		}

		public string InvitationId { get; }
		public Participant Inviter { get; }

		public override string ToString() => "[Invitation: id " + InvitationId + " from " + Inviter + "]";
	}

	/// <summary>What the game hears of its room. Every call comes on the game's main thread, between frames.</summary>
	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnParticipantLeft(Participant participant);
		void OnPeersConnected(string[] participantIds);
		void OnPeersDisconnected(string[] participantIds);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	/// <summary>The real-time room calls (PlayGamesPlatform.Instance.RealTime).</summary>
	public interface IRealTimeMultiplayerClient
	{
		void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
		void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
		void AcceptFromInbox(RealTimeMultiplayerListener listener);
		void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
		void DeclineInvitation(string invitationId);
		void SendMessageToAll(bool reliable, byte[] data);
		List<Participant> GetConnectedParticipants();
		Participant GetSelf();
		void LeaveRoom();
	}
}
