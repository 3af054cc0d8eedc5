// Stand-in for the Google Play Games plugin's (0.9.x) real-time multiplayer API (BasicApi.Multiplayer), plain: the client is a loopback room, joined only when signed in, that the host can add peers and messages to.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant
    {
        public string ParticipantId { get; private set; }
        public string DisplayName { get; private set; }
        public bool IsConnectedToRoom { get; internal set; }

        /// <summary>Not in the plugin's Participant; the game's own ready flag.</summary>
        public bool Ready { get; set; }

        public Participant(string participantId, string displayName)
        {
            ParticipantId = participantId;
            DisplayName = displayName;
        }
    }

    public class Invitation
    {
        public string InvitationId { get; private set; }
        public Participant Inviter { get; private set; }

        public Invitation(string invitationId, Participant inviter)
        {
            InvitationId = invitationId;
            Inviter = inviter;
        }
    }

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

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener);
        void GetAllInvitations(System.Action<Invitation[]> callback);
        void AcceptFromInbox(RealTimeMultiplayerListener listener);
        void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
        void DeclineInvitation(string invitationId);
        void ShowWaitingRoomUI();
        void SendMessage(bool reliable, string participantId, byte[] data);
        void SendMessageToAll(bool reliable, byte[] data);
        List<Participant> GetConnectedParticipants();
        Participant GetSelf();
        void LeaveRoom();
        bool IsRoomConnected();
    }

    /// <summary>
    /// A room on this device only: it connects at once with the local player; sent messages are
    /// recorded; the host adds peers, invitations and incoming messages. Callbacks run at once.
    /// </summary>
    public class LoopbackRealTimeClient : IRealTimeMultiplayerClient
    {
        public class SentMessage
        {
            public bool reliable;
            /// <summary>Null when sent to all.</summary>
            public string participantId;
            public byte[] data;
        }

        public readonly List<SentMessage> sentMessages = new List<SentMessage>();
        public readonly List<Invitation> invitations = new List<Invitation>();
        public bool waitingRoomShown;

        private readonly InvitationReceivedDelegate invitationDelegate;
        private readonly Participant self;
        private readonly List<Participant> participants = new List<Participant>();
        private RealTimeMultiplayerListener listener;
        private bool connected;

        public LoopbackRealTimeClient(string selfId, string selfName, InvitationReceivedDelegate invitationDelegate)
        {
            self = new Participant(selfId, selfName);
            this.invitationDelegate = invitationDelegate;
        }

        /// <summary>
        /// In this stub the opponent counts and variant are ignored, and the room connects at once
        /// with the local player alone. The plugin instead looks for opponents online and reports
        /// setup progress over time.
        /// </summary>
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Connect(listener);
        }

        /// <summary>
        /// This stub shows no player-picking screen, unlike the plugin. It connects at once with
        /// only the local player and ignores the counts and variant.
        /// </summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Connect(listener);
        }

        public void GetAllInvitations(System.Action<Invitation[]> callback)
        {
            callback(invitations.ToArray());
        }

        /// <summary>Takes the oldest pending invitation, if any, and joins its room.</summary>
        public void AcceptFromInbox(RealTimeMultiplayerListener listener)
        {
            if (Connect(listener) && invitations.Count > 0)
            {
                invitations.RemoveAt(0);
            }
        }

        public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
        {
            if (Connect(listener))
            {
                DeclineInvitation(invitationId);
            }
        }

        /// <summary>
        /// In this stub the invitation is only dropped from the local list. The plugin declines it
        /// with the server.
        /// </summary>
        public void DeclineInvitation(string invitationId)
        {
            invitations.RemoveAll(i => i.InvitationId == invitationId);
        }

        /// <summary>
        /// In this stub the call only sets waitingRoomShown, while the plugin displays its
        /// waiting-room screen.
        /// </summary>
        public void ShowWaitingRoomUI()
        {
            waitingRoomShown = true;
        }

        public void SendMessage(bool reliable, string participantId, byte[] data)
        {
            // In this stub the message reaches no peer and is only added to sentMessages. The
            // plugin sends it over the network.
            sentMessages.Add(new SentMessage { reliable = reliable, participantId = participantId, data = data });
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            SendMessage(reliable, null, data);
        }

        /// <summary>Sorted by participant id, self included, as every peer sees the same order.</summary>
        public List<Participant> GetConnectedParticipants()
        {
            List<Participant> result = new List<Participant>(participants);
            result.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
            return result;
        }

        public Participant GetSelf()
        {
            return connected ? self : null;
        }

        public void LeaveRoom()
        {
            if (listener == null)
            {
                return;
            }
            RealTimeMultiplayerListener left = listener;
            listener = null;
            connected = false;
            self.IsConnectedToRoom = false;
            participants.Clear();
            left.OnLeftRoom();
        }

        public bool IsRoomConnected()
        {
            return connected;
        }

        /// <summary>Stand-in extra: another player joins the connected room.</summary>
        public void AddPeer(string participantId, string displayName)
        {
            participants.Add(new Participant(participantId, displayName) { IsConnectedToRoom = true });
            listener.OnPeersConnected(new string[] { participantId });
        }

        /// <summary>Stand-in extra: a player leaves the room.</summary>
        public void RemovePeer(string participantId)
        {
            Participant peer = participants.Find(p => p.ParticipantId == participantId);
            participants.Remove(peer);
            peer.IsConnectedToRoom = false;
            listener.OnParticipantLeft(peer);
            listener.OnPeersDisconnected(new string[] { participantId });
        }

        /// <summary>Stand-in extra: a message from another player arrives.</summary>
        public void Receive(string senderId, byte[] data, bool reliable = true)
        {
            listener.OnRealTimeMessageReceived(reliable, senderId, data);
        }

        /// <summary>Stand-in extra: an invitation arrives; it is pending and goes to the configured invitation delegate.</summary>
        public void AddInvitation(string invitationId, string inviterName)
        {
            Invitation invitation = new Invitation(invitationId, new Participant(invitationId + "-inviter", inviterName));
            invitations.Add(invitation);
            if (invitationDelegate != null)
            {
                invitationDelegate(invitation, false);
            }
        }

        /// <summary>Only a signed-in player joins; otherwise the room fails.</summary>
        private bool Connect(RealTimeMultiplayerListener listener)
        {
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                listener.OnRoomConnected(false);
                return false;
            }
            this.listener = listener;
            participants.Clear();
            self.IsConnectedToRoom = true;
            participants.Add(self);
            listener.OnRoomSetupProgress(100f);
            connected = true;
            listener.OnRoomConnected(true);
            return true;
        }
    }
}
