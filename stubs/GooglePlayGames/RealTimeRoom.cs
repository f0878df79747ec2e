// Stand-in for the Play Games service's real-time rooms (the client that
// PlayGamesPlatform.Instance.RealTime gives on a phone): it links two running copies of the game on
// this machine, phone to phone, over a loopback TCP connection on the port that ROOM_PORT names.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.Android
{
	/// <summary>
	/// The room of one signed-in copy. On sign-in the copy joins the link: it connects to
	/// 127.0.0.1:ROOM_PORT (26760 when unset), or listens there when no copy does yet, and takes
	/// the first copy that connects; a paired copy stops listening, and a copy whose peer goes joins
	/// again. Each message on the link is a 4-byte little-endian length and then that many bytes:
	/// a kind byte and its fields as BinaryWriter writes them: H hello (id, name), Q quick game,
	/// I invite (id), A accept (id), D decline (id), M message (reliable, length, data),
	/// L left (the room, the search or the invitation), G gone (the accepted room is no more).
	/// Socket threads only queue what they read; the room's state changes, and every listener
	/// and invitation-delegate call is made, on the main thread between frames (GameThread).
	/// </summary>
	internal class RealTimeRoom : IRealTimeMultiplayerClient
	{
		const int DefaultPort = 26760;
		const byte Hello = (byte)'H', Quick = (byte)'Q', Invite = (byte)'I', Accept = (byte)'A', Decline = (byte)'D',
			Message = (byte)'M', Left = (byte)'L', Gone = (byte)'G';
		enum State { None, Searching, Inviting, Connected, Over }

		readonly AndroidClient owner;
		Link link;
		Session peerSession;
		Participant peer;
		bool peerWantsQuick;
		readonly List<Invitation> inbox = new List<Invitation>();
		State state;
		RealTimeMultiplayerListener listener;
		Participant roomPeer;
		string inviteId;
		bool inviteSent;
		int invitations;

		internal RealTimeRoom(AndroidClient owner) { this.owner = owner; }

		/// <summary>Joins the link (on sign-in).</summary>
		internal void Open()
		{
			if (link != null) return;
			string env = Environment.GetEnvironmentVariable("ROOM_PORT");
			int port = int.TryParse(env, out int p) && p > 0 && p < 65536 ? p : DefaultPort;
			link = new Link(this, port, owner.GetUserId(), owner.GetUserDisplayName());
		}

		/// <summary>Leaves the room and the link (on sign-out).</summary>
		internal void Close()
		{
			if (state != State.None)
			{
				RealTimeMultiplayerListener l = listener;
				LeaveQuietly();
				GameThread.Post(l.OnLeftRoom);
			}
			link?.Close();
			link = null;
			PeerGone();
		}

		public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) => GameThread.Post(() =>
		{
			if (!Begin(listener, State.Searching) || peer == null) return;
			Send(Frame(Quick));
			if (peerWantsQuick) Connect();
		});

		public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) => GameThread.Post(() =>
		{
			if (!Begin(listener, State.Inviting)) return;
			inviteId = owner.GetUserId() + "-i" + ++invitations;
			if (peer != null) SendInvite();
		});

		public void AcceptFromInbox(RealTimeMultiplayerListener listener) => GameThread.Post(() => AcceptNow(inbox.FirstOrDefault(), listener));

		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener) =>
			GameThread.Post(() => AcceptNow(inbox.Find(i => i.InvitationId == invitationId), listener));

		public void DeclineInvitation(string invitationId) => GameThread.Post(() =>
		{
			if (inbox.RemoveAll(i => i.InvitationId == invitationId) > 0) Send(Frame(Decline, invitationId));
		});

		public void SendMessageToAll(bool reliable, byte[] data)
		{
			if (state == State.Connected && data != null) Send(Frame(Message, reliable, data));
		}

		/// <summary>Both participants while the room is connected, ordered by ParticipantId (the same on both copies).</summary>
		public List<Participant> GetConnectedParticipants()
		{
			var list = new List<Participant>();
			if (state == State.Connected) { list.Add(GetSelf()); list.Add(roomPeer); }
			return list.OrderBy(p => p.ParticipantId, StringComparer.Ordinal).ToList();
		}

		public Participant GetSelf() => owner.IsAuthenticated() ? new Participant(owner.GetUserId(), owner.GetUserDisplayName()) : null;

		public void LeaveRoom() => GameThread.Post(() =>
		{
			if (state == State.None) return;
			RealTimeMultiplayerListener l = listener;
			LeaveQuietly();
			l.OnLeftRoom();
		});

		// A new room replaces the one before it (whose peer hears that it was left).
		bool Begin(RealTimeMultiplayerListener l, State s)
		{
			LeaveQuietly();
			listener = l;
			inviteSent = false;
			if (link == null) { Fail(); return false; }
			state = s;
			l.OnRoomSetupProgress(20);
			return true;
		}

		void AcceptNow(Invitation invitation, RealTimeMultiplayerListener l)
		{
			LeaveQuietly();
			listener = l;
			if (invitation == null || peer == null) { Fail(); return; }
			inbox.Remove(invitation);
			Send(Frame(Accept, invitation.InvitationId));
			Connect();
		}

		void LeaveQuietly()
		{
			if (state == State.Searching || state == State.Inviting || state == State.Connected) Send(Frame(Left));
			state = State.None;
			listener = null;
			roomPeer = null;
			inviteId = null;
		}

		void SendInvite()
		{
			Send(Frame(Invite, inviteId));
			inviteSent = true;
		}

		void Connect()
		{
			state = State.Connected;
			roomPeer = peer;
			peerWantsQuick = false;
			Logger.d("Room connected with " + peer);
			listener.OnRoomSetupProgress(100);
			listener.OnPeersConnected(new[] { peer.ParticipantId });
			listener.OnRoomConnected(true);
		}

		void Fail()
		{
			state = State.Over;
			listener.OnRoomConnected(false);
		}

		void PeerLeft()
		{
			Participant p = roomPeer;
			state = State.Over;
			roomPeer = null;
			Logger.d("Room: " + p + " left");
			listener.OnPeersDisconnected(new[] { p.ParticipantId });
			listener.OnParticipantLeft(p);
		}

		void PeerGone()
		{
			peerSession = null;
			peer = null;
			peerWantsQuick = false;
			inbox.Clear();
		}

		// Main thread: a message that a session read.
		void Received(Session from, byte[] frame)
		{
			if (from.Link != link) return;
			var r = new BinaryReader(new MemoryStream(frame));
			byte kind = r.ReadByte();
			if (kind == Hello)
			{
				PeerGone();
				peerSession = from;
				peer = new Participant(r.ReadString(), r.ReadString());
				Logger.d("Room link: joined " + peer);
				if (state == State.Searching) Send(Frame(Quick));
				else if (state == State.Inviting && !inviteSent) SendInvite();
				return;
			}
			if (from != peerSession) return;
			switch (kind)
			{
				case Quick:
					if (state == State.Searching) Connect();
					else peerWantsQuick = true;
					break;
				case Invite:
					var invitation = new Invitation(r.ReadString(), peer);
					inbox.Add(invitation);
					owner.InvitationDelegate?.Invoke(invitation, false);
					break;
				case Accept:
					if (state == State.Inviting && r.ReadString() == inviteId) Connect();
					else Send(Frame(Gone));
					break;
				case Decline:
					if (state == State.Inviting && r.ReadString() == inviteId) Fail();
					break;
				case Message:
					bool reliable = r.ReadBoolean();
					byte[] data = r.ReadBytes(r.ReadInt32());
					if (state == State.Connected) listener.OnRealTimeMessageReceived(reliable, peer.ParticipantId, data);
					break;
				case Left:
					peerWantsQuick = false;
					inbox.Clear();
					// Left behind: say so, so that the leaver forgets any search of ours it still holds.
					if (state == State.Connected) { PeerLeft(); Send(Frame(Left)); }
					break;
				case Gone:
					if (state == State.Connected) PeerLeft();
					break;
			}
		}

		// Main thread: a session ended (the other copy left the link, or ended).
		void Ended(Session session)
		{
			if (session != peerSession) return;
			Logger.d("Room link: " + peer + " is gone");
			PeerGone();
			if (state == State.Connected) PeerLeft();
			else if (state == State.Inviting && inviteSent) Fail();
		}

		void Send(byte[] frame) => peerSession?.Send(frame);

		static byte[] Frame(byte kind, params object[] fields)
		{
			var stream = new MemoryStream();
			var w = new BinaryWriter(stream);
			w.Write(0);
			w.Write(kind);
			foreach (object field in fields)
			{
				if (field is string s) w.Write(s);
				else if (field is bool b) w.Write(b);
				else if (field is byte[] data) { w.Write(data.Length); w.Write(data); }
			}
			w.Flush();
			byte[] frame = stream.ToArray();
			BinaryPrimitives.WriteInt32LittleEndian(frame, frame.Length - 4);
			return frame;
		}

		/// <summary>Joins the link on its own thread, again whenever a session ends, until closed.</summary>
		class Link
		{
			readonly RealTimeRoom room;
			readonly int port;
			internal readonly byte[] hello;
			volatile bool closed;
			Session session;

			internal Link(RealTimeRoom room, int port, string id, string name)
			{
				this.room = room;
				this.port = port;
				hello = Frame(Hello, id, name);
				new Thread(Run) { IsBackground = true, Name = "Play Games room link" }.Start();
			}

			internal RealTimeRoom Room => room;

			void Run()
			{
				while (!closed)
				{
					Socket socket = Connect() ?? Listen();
					if (socket == null) { Thread.Sleep(100); continue; }
					var s = new Session(this, socket);
					lock (this)
					{
						if (closed) { s.Close(); break; }
						session = s;
					}
					s.Run();
					if (!closed) Thread.Sleep(100);
				}
			}

			Socket Connect()
			{
				var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				try { socket.Connect(IPAddress.Loopback, port); return socket; }
				catch (SocketException) { socket.Dispose(); return null; }
			}

			Socket Listen()
			{
				// No ReuseAddress: with it, two copies that start at once could both listen on the port.
				var listening = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				try
				{
					listening.Bind(new IPEndPoint(IPAddress.Loopback, port));
					listening.Listen(4);
					while (!closed)
						if (listening.Poll(100000, SelectMode.SelectRead)) return listening.Accept();
					return null;
				}
				catch (SocketException) { return null; }
				finally { listening.Dispose(); }
			}

			internal void Close()
			{
				closed = true;
				lock (this) session?.Close();
			}
		}

		/// <summary>One connection to the other copy: reads on the link's thread, sends from the main thread.</summary>
		class Session
		{
			const int MaxFrame = 1 << 24;
			readonly Socket socket;
			readonly NetworkStream stream;
			readonly object sendLock = new object();
			internal readonly Link Link;

			internal Session(Link link, Socket socket)
			{
				Link = link;
				this.socket = socket;
				socket.NoDelay = true;
				stream = new NetworkStream(socket, true);
			}

			internal void Run()
			{
				RealTimeRoom room = Link.Room;
				try
				{
					Send(Link.hello);
					var reader = new BinaryReader(stream);
					while (true)
					{
						int length = reader.ReadInt32();
						if (length < 1 || length > MaxFrame) break;
						byte[] frame = reader.ReadBytes(length);
						if (frame.Length < length) break;
						GameThread.Post(() => room.Received(this, frame));
					}
				}
				catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
				Close();
				GameThread.Post(() => room.Ended(this));
			}

			internal void Send(byte[] frame)
			{
				lock (sendLock)
				{
					try { stream.Write(frame, 0, frame.Length); }
					catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
				}
			}

			internal void Close()
			{
				try { socket.Shutdown(SocketShutdown.Both); }
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
				socket.Close();
			}
		}
	}
}
