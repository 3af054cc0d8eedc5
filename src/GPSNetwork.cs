/*
 * Wraps Google Play Games real-time multiplayer in a lazily created singleton component that is
 * also the platform's room listener. Static wrappers forward room creation and invitation calls
 * into virtual instance methods, and the platform's connection, peer and message callbacks are
 * re-raised as static C# events. Incoming payloads are decoded by GPSNetworkStreamRead and handled
 * by header: network-view instantiate, update and destroy, plus ready, paused and resumed signals.
 * Local and remote network views are kept in two lists, so they can be resent to peers that become
 * ready and torn down when peers disconnect or the room is left. The network clock and ping
 * advance each frame from a successful connection until the room is left.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class GPSNetwork : MonoBehaviour, RealTimeMultiplayerListener
{
	private const string RESOURCE_NAME = "Core/GPSNetwork";
	/// <summary>
	/// Backing field for the singleton; every static member reaches the component through the
	/// instance getter below.
	/// </summary>
	protected static GPSNetwork _instance;
	/// <summary>
	/// The first access to any static member creates the object, from the prefab if one exists or
	/// as a bare component otherwise. Unity runs Awake during Instantiate or AddComponent, so the
	/// lists exist before the getter returns.
	/// </summary>
	public static GPSNetwork instance
	{
		get
		{
			if(GPSNetwork._instance == null) {
				// 1. Try to load the prefab from Resources
				GPSNetwork prefab = Resources.Load<GPSNetwork>(GPSNetwork.RESOURCE_NAME);
				if(prefab != null) {
					GPSNetwork._instance = GameObject.Instantiate(prefab);
					GameObjectHelper.RemoveCloneInName(GPSNetwork._instance);
				}					

				// 2. Not found? Let's create it...
				else {
					GameObject go = new GameObject();
					GPSNetwork._instance = go.AddComponent<GPSNetwork>();
					GPSNetwork._instance.name = "GPSNetwork";
				}
			}
			return GPSNetwork._instance;
		}
	}

	/// <summary>
	/// Together with maxRoomOpponents, bounds the opponent counts passed to the create methods.
	/// </summary>
	[Range(1,7)] public int minRoomOpponents = 1;
	[Range(1,7)] public int maxRoomOpponents = 3;
	/// <summary>
	/// Added to GPSNetworkTime.timestamp after each ping to schedule the next one.
	/// </summary>
	public float pingRate = 0.1f;
	/// <summary>
	/// Minimum gap, on the GPSNetworkTime.timestamp scale, between two invitation reloads.
	/// </summary>
	public float invitationsUpdateRate = 5;

	/// <summary>
	/// Each payload starts with one of these headers, the text before its first '#', and
	/// OnRealTimeMessageReceived branches on it.
	/// </summary>
	protected const string GPS_PING_RQ_HEADER = "GPS_PING_RQ";
	protected const string GPS_PING_RSP_HEADER = "GPS_PING_RSP";
	public const string GPS_NV_UPDATE_HEADER = "GPS_NV_UPDATE";
	public const string GPS_NV_ENABLED_HEADER = "GPS_NV_ENABLED";
	public const string GPS_NV_DISABLED_HEADER = "GPS_NV_DISABLED";
	public const string GPS_NV_DESTROY_HEADER = "GPS_NV_DESTROY";
	protected const string GPS_NV_INSTANTIATE_HEADER = "GPS_NV_INSTANTIATE";
	protected const string GPS_READY_HEADER = "GPS_READY";
	protected const string GPS_PAUSED_HEADER = "GPS_PAUSED";
	protected const string GPS_RESUMED_HEADER = "GPS_RESUMED";

	/// <summary>
	/// Null outside a room; set in OnRoomConnected and cleared in OnLeftRoom.
	/// </summary>
	protected Participant _me;
	protected Participant _master;
	protected bool _updateNetworkTime;
	/// <summary>
	/// Set by LeaveRoom when it has already raised onLeftRoom, so OnLeftRoom does not raise it a
	/// second time; reset after each leave.
	/// </summary>
	protected static bool leftRoomEventSent;
	protected bool _updateParticipantsList;
	/// <summary>
	/// Next GPSNetworkTime.timestamp at which UpdateNetworkTime sends a ping.
	/// </summary>
	protected float nextPing;
	protected List<Participant> _participants;

	protected List<GPSNetworkView> _remoteNetworkViews;
	protected List<GPSNetworkView> _myNetworkViews;

	protected float invitationsNextUpdateTime;
	protected Coroutine invitationsUpdateCoroutine;
	/// <summary>
	/// Starts as an empty array and is only ever replaced by a non-null array, so the invitations
	/// getter can always clone it.
	/// </summary>
	protected Invitation[] _invitations = new Invitation[0];
	/// <summary>
	/// True once SendReady has run in the current room; it gates sending local views to peers and
	/// is cleared by OnLeftRoom.
	/// </summary>
	protected bool _ready;
	/// <summary>
	/// Maps participant id to whether a READY message from that peer has been handled. It survives
	/// UpdateParticipantsList, which replaces the Participant objects, so their Ready flags can be
	/// restored from it.
	/// </summary>
	protected Dictionary<string,bool> participantsReady;
	
	public delegate void GPSNetworkEvent();
	public delegate void GPSNetworkInvitationDeclinedEvent (Participant participant);
	public delegate void GPSNetworkInvitationReceivedEvent (Invitation invitation);
	public delegate void GPSNetworkParticipantEvent (string participantId);
	public delegate void GPSNetworkViewInstantiatedEvent (GPSNetworkView nv);
	public delegate void GPSNetworkWaitingRoomEvent (float progress);

	/// <summary>
	/// All events are static and raised only when they have subscribers.
	/// </summary>
	public static event GPSNetworkWaitingRoomEvent onWaitingRoom;
	public static event GPSNetworkInvitationReceivedEvent onInvitationReceived;
	public static event GPSNetworkInvitationDeclinedEvent onInvitationDeclined;
	public static event GPSNetworkEvent onJoinedRoom;
	public static event GPSNetworkEvent onJoinedRoomFailed;
	public static event GPSNetworkEvent onLeftRoom;	
	public static event GPSNetworkParticipantEvent onParticipantReady;
	public static event GPSNetworkParticipantEvent onParticipantPaused;
	public static event GPSNetworkParticipantEvent onParticipantResumed;
	public static event GPSNetworkViewInstantiatedEvent onNetworkViewInstantiated;

	public static Participant me {
		get {
			return GPSNetwork.instance._me;
		}
	}
	/// <summary>
	/// Outside a room _master is null, so this falls back to me, which is also null then.
	/// </summary>
	public static Participant master {
		get {
			if(GPSNetwork.instance._master != null) {
				return GPSNetwork.instance._master;
			}
			else {
				return GPSNetwork.instance._me;
			}
		}
	}
	/// <summary>
	/// True when either side is unknown, which includes every moment outside a room.
	/// </summary>
	public static bool isMaster {
		get {
			if(GPSNetwork.instance._master == null || GPSNetwork.instance._me == null) {
				return true;
			}
			else {
				return (GPSNetwork.instance._master.ParticipantId == GPSNetwork.instance._me.ParticipantId);
			}
		}
	}

	/// <summary>
	/// Each read queries the platform again and recomputes the master, so callers should cache the
	/// list inside loops.
	/// </summary>
	public static List<Participant> participants {
		get {
			GPSNetwork.instance.UpdateParticipantsList();
			return GPSNetwork.instance._participants;
		}
	}

	public static bool isRoomConnected {
		get {
			if(!PlayGamesPlatform.Instance.IsAuthenticated()) {
				return false;
			}
			return PlayGamesPlatform.Instance.RealTime.IsRoomConnected();
		}
	}

	public static List<GPSNetworkView> myNetworkViews {
		get {
			return GPSNetwork.instance._myNetworkViews;
		}
	}

	public static List<GPSNetworkView> remoteNetworkViews {
		get {
			return GPSNetwork.instance._remoteNetworkViews;
		}
	}

	/// <summary>
	/// Each read may start a rate-limited reload, but the load finishes asynchronously, so the
	/// returned array holds the result of an earlier load.
	/// </summary>
	public static Invitation[] invitations {
		get {
			GPSNetwork.instance.InvitationsUpdate();
			// A copy, so the next refresh cannot wipe an array a caller holds.
			return (Invitation[]) GPSNetwork.instance._invitations.Clone();
		}
	}

	/// <summary>
	/// DontDestroyOnLoad keeps the room state and network views across scene loads.
	/// </summary>
	protected virtual void Awake ()
	{
		DontDestroyOnLoad(this);
		this._participants = new List<Participant>();
		this.participantsReady = new Dictionary<string, bool>();
		this._remoteNetworkViews = new List<GPSNetworkView>();
		this._myNetworkViews = new List<GPSNetworkView>();
	}

	protected virtual void OnEnable ()
	{
	}
	
	/// <summary>
	/// Disabling the component also leaves any room it is in.
	/// </summary>
	protected virtual void OnDisable ()
	{
		LeaveRoom();
	}

	protected virtual void Update()
	{
		if(this._updateNetworkTime) {
			this.UpdateNetworkTime();
		}
	}

	/// <summary>
	/// Static entry point; the work happens in the overridable instance method.
	/// </summary>
	public static void CreateQuickGame (int minOpponents = 1, int maxOpponents = 7, int gameVariant = 0)
	{
		GPSNetwork.instance._CreateQuickGame(minOpponents, maxOpponents, gameVariant);
	}
	/// <summary>
	/// Clamps the requested counts into the inspector range. With a range of 1 to 3, a request of
	/// (1, 7) becomes (1, 3) and (5, 7) becomes (3, 3). Views already destroyed in Unity are pruned
	/// from the local list first. This component is passed as the listener for the room callbacks.
	/// </summary>
	protected virtual void _CreateQuickGame (int minOpponents = 1, int maxOpponents = 7, int gameVariant = 0)
	{
		maxOpponents = Mathf.Clamp(maxOpponents, this.minRoomOpponents, this.maxRoomOpponents);
		minOpponents = Mathf.Clamp(minOpponents, this.minRoomOpponents, maxOpponents);
		_myNetworkViews.RemoveAll(nv => (nv == null));
		PlayGamesPlatform.Instance.RealTime.CreateQuickGame((uint) minOpponents, (uint) maxOpponents, (uint) gameVariant, this);
	}

	public static void CreateWithInvitationScreen (int minOpponents = 1, int maxOpponents = 7, int gameVariant = 0)
	{
		GPSNetwork.instance._CreateWithInvitationScreen(minOpponents, maxOpponents, gameVariant);
	}
	/// <summary>
	/// Same clamping and pruning as _CreateQuickGame, but the platform's invitation screen chooses
	/// the opponents.
	/// </summary>
	protected virtual void _CreateWithInvitationScreen (int minOpponents = 1, int maxOpponents = 7, int gameVariant = 0)
	{
		maxOpponents = Mathf.Clamp(maxOpponents, this.minRoomOpponents, this.maxRoomOpponents);
		minOpponents = Mathf.Clamp(minOpponents, this.minRoomOpponents, maxOpponents);
		_myNetworkViews.RemoveAll(nv => (nv == null));
		PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen((uint) minOpponents, (uint) maxOpponents, (uint) gameVariant, this);
	}

	/// <summary>
	/// _master is seeded with _me before UpdateParticipantsList, because UpdateMasterParticipant
	/// reads _master.ParticipantId, and UpdateParticipantsList needs _me for a participant with no
	/// ready entry. Network time starts only after both are set.
	/// </summary>
	public virtual void OnRoomConnected (bool success)
	{
		if(success) {
			_me = PlayGamesPlatform.Instance.RealTime.GetSelf();
			_master = _me;
			// The master is the first of the sorted participants, the same one on every device.
			this.UpdateParticipantsList();
			_updateNetworkTime = true;
			if(GPSNetwork.onJoinedRoom != null) {
				GPSNetwork.onJoinedRoom();
			}
		}
		else {
			if(GPSNetwork.onJoinedRoomFailed != null) {
				GPSNetwork.onJoinedRoomFailed();
			}
		}
	}
	
	/// <summary>
	/// Forwards the platform's setup progress value unchanged to waiting-room listeners.
	/// </summary>
	public virtual void OnRoomSetupProgress (float percent)
	{
		if(GPSNetwork.onWaitingRoom != null) {
			GPSNetwork.onWaitingRoom(percent);
		}
	}

	/// <summary>
	/// With true, listeners get onLeftRoom at once, before the platform reports the leave;
	/// otherwise they get it from OnLeftRoom.
	/// </summary>
	public static void LeaveRoom (bool triggerEventBeforSend = false)
	{
		if(triggerEventBeforSend) {
			if(GPSNetwork.onLeftRoom != null) {
				GPSNetwork.onLeftRoom();
			}
		}
		// The event, once raised here, is not raised again when the room is left.
		GPSNetwork.leftRoomEventSent = triggerEventBeforSend;
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}

	/// <summary>
	/// Resets every piece of room state. Remote views are destroyed, but local views are only
	/// dropped from tracking, so their objects stay in the scene.
	/// </summary>
	public void OnLeftRoom ()
	{
		this._me = null;
		this._master = null;
		this.DestroyAndRemoveAllRemoteNetworkViews();
		this.RemoveAllMyNetworkViews();
		this._participants.Clear();
		this.participantsReady.Clear();
		this._ready = false;
		this._updateNetworkTime = false;
		if(GPSNetwork.onLeftRoom != null && !GPSNetwork.leftRoomEventSent) {
			GPSNetwork.onLeftRoom();
		}
		GPSNetwork.leftRoomEventSent = false;
	}
	
	/// <summary>
	/// A participant leaving the room is reported to listeners through onInvitationDeclined.
	/// </summary>
	public virtual void OnParticipantLeft (Participant participant)
	{
		if(GPSNetwork.onInvitationDeclined != null) {
			GPSNetwork.onInvitationDeclined(participant);
		}
	}

	/// <summary>
	/// If this device has already announced it is ready, each newly connected peer gets its own
	/// READY message, which also resends local views to that peer if it is already marked ready.
	/// </summary>
	public virtual void OnPeersConnected (string[] participantIds)
	{
		this.UpdateParticipantsList();
		if(this._ready) {
			foreach(string participantId in participantIds) {
				GPSNetwork.SendReady(participantId);
			}
		}
	}
	
	/// <summary>
	/// Destroys the views owned by each disconnected peer, refreshing the participant list after
	/// each one.
	/// </summary>
	public virtual void OnPeersDisconnected (string[] participantIds)
	{
		foreach(string participantId in participantIds) {
			this.DestroyAndRemoveRemoteNetworkViews(participantId);
			this.UpdateParticipantsList();
		}
	}

	/// <summary>
	/// Fields are read in the exact order the sender wrote them. Ping traffic is offered to
	/// GPSNetworkPing first and consumes the message if it is handled there. In every branch, a
	/// payload whose embedded participant id differs from the platform-reported sender is dropped.
	/// </summary>
	public virtual void OnRealTimeMessageReceived (bool isReliable, string senderId, byte[] data)
	{
		GPSNetworkStreamRead stream = new GPSNetworkStreamRead(data);
		if(GPSNetworkPing.OnRealTimeMessageReceived(senderId, stream)) {
		}
		else if(stream.header == GPS_NV_INSTANTIATE_HEADER) {
			string participantId;
			int networkId;
			stream.Read(out participantId);
			stream.Read(out networkId);
			float timeStamp;
			stream.Read(out timeStamp);
			string resource;
			stream.Read(out resource);
			Vector3 position;
			stream.Read(out position);
			Quaternion rotation;
			stream.Read(out rotation);
			string networkParams;
			stream.Read(out networkParams);
			if(participantId != senderId) {
				return;
			}

			// Instantiate messages are resent whenever a peer becomes ready, so a view already
			// tracked for this participant and network id is not created again.
			GPSNetworkView nv = this._remoteNetworkViews.FirstOrDefault(rnv => (rnv.participantId == participantId && rnv.networkId == networkId));
			if(nv == null) {
				nv = this.InstantiateNetworkView(resource, position, rotation, participantId, networkId, networkParams);
				if(GPSNetwork.onNetworkViewInstantiated != null) {
					GPSNetwork.onNetworkViewInstantiated(nv);
				}
			}
		}
		else if(stream.header == GPS_NV_UPDATE_HEADER) {
			string participantId;
			int networkId;
			stream.Read(out participantId);
			stream.Read(out networkId);
			float timeStamp;
			stream.Read(out timeStamp);

			if(participantId != senderId) {
				return;
			}

			GPSNetworkView nv = this._remoteNetworkViews.FirstOrDefault(rnv => (rnv.participantId == participantId && rnv.networkId == networkId));
			if(nv != null) {
				// The fields after the timestamp stay in the stream for the view to read itself.
				nv.OnRealTimeMessageReceived(stream, timeStamp);
			}
		}
		else if(stream.header == GPS_NV_ENABLED_HEADER || stream.header == GPS_NV_DISABLED_HEADER) {
		}
		else if(stream.header == GPS_NV_DESTROY_HEADER) {
			string participantId;
			stream.Read(out participantId);
			int networkId;
			stream.Read(out networkId);
			float timeStamp;
			stream.Read(out timeStamp);

			if(participantId != senderId) {
				return;
			}

			// Only remote views are looked up, so a destroy message can only remove objects owned
			// by the peer that sent it.
			GPSNetworkView nv = this._remoteNetworkViews.FirstOrDefault(rnv => (rnv.participantId == participantId && rnv.networkId == networkId));
			if(nv != null) {
				GameObject.Destroy(nv.gameObject);
				this._remoteNetworkViews.Remove(nv);
			}
		}
		else if(stream.header == GPS_READY_HEADER) {
			string participantId;
			stream.Read(out participantId);
			float timeStamp;
			stream.Read(out timeStamp);

			if(participantId != senderId) {
				return;
			}

			// Going through the participants property refreshes the list, so a peer that connected
			// moments ago can still be found.
			Participant p = GPSNetwork.participants.FirstOrDefault(_p => _p.ParticipantId == participantId);
			if(p != null) {
				p.Ready = true;
				// The entry is added as false and then flipped, so the event and the view resend
				// run once per participant until OnLeftRoom clears the map; repeated READY
				// messages change nothing.
				if(!this.participantsReady.ContainsKey(p.ParticipantId))
					this.participantsReady.Add(p.ParticipantId, false);

				if(!this.participantsReady[p.ParticipantId]) {
					this.participantsReady[p.ParticipantId] = true;
					if(GPSNetwork.onParticipantReady != null) {
						GPSNetwork.onParticipantReady(participantId);
					}
					// If this device is not ready yet, SendReady sends the views later, because
					// this peer is now marked ready.
					if(this._ready) {
						this.SendAllMyNetworkViews(participantId);
					}
				}
			}
		}
		else if(stream.header == GPS_PAUSED_HEADER) {
			string participantId;
			stream.Read(out participantId);
			float timeStamp;
			stream.Read(out timeStamp);

			if(participantId != senderId) {
				return;
			}

			// A paused peer's remote views are deactivated locally; a RESUMED message reactivates
			// them.
			this._SetActive(participantId, false);

			if(GPSNetwork.onParticipantPaused != null) {
				GPSNetwork.onParticipantPaused(participantId);
			}
		}
		else if(stream.header == GPS_RESUMED_HEADER) {
			string participantId;
			stream.Read(out participantId);
			float timeStamp;
			stream.Read(out timeStamp);

			if(participantId != senderId) {
				return;
			}

			this._SetActive(participantId, true);

			if(GPSNetwork.onParticipantResumed != null) {
				GPSNetwork.onParticipantResumed(participantId);
			}
		}
	}

	/// <summary>
	/// Serialises the stream and sends it to one participant.
	/// </summary>
	public static void SendMessage (bool reliable, string participantId, GPSNetworkStreamWrite stream)
	{
		byte[] data = stream.Serialize();
		PlayGamesPlatform.Instance.RealTime.SendMessage(reliable, participantId, data);
	}

	/// <summary>
	/// Serialises the stream once and sends it to every participant.
	/// </summary>
	public static void SendMessageToAll (bool reliable, GPSNetworkStreamWrite stream)
	{
		byte[] data = stream.Serialize();
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, data);
	}

	/// <summary>
	/// Pings run on the network clock. With pingRate 0.1, a timestamp of 5.03 passing nextPing 5.0
	/// sends a ping and moves nextPing to 5.13.
	/// </summary>
	protected virtual void UpdateNetworkTime ()
	{
		GPSNetworkTime.Update();
		if(GPSNetworkTime.timestamp > this.nextPing) {
			GPSNetworkPing.Send();
			this.nextPing = GPSNetworkTime.timestamp + this.pingRate;
		}
	}

	/// <summary>
	/// The platform returns fresh Participant objects, so Ready is copied back from
	/// participantsReady, and this device's own entry falls back to _ready. Expects _me to be
	/// non-null whenever a participant has no entry in the map.
	/// </summary>
	protected virtual void UpdateParticipantsList ()
	{
		this._participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
		foreach(Participant p in this._participants) {
			if(this.participantsReady.ContainsKey(p.ParticipantId)) {
				p.Ready = this.participantsReady[p.ParticipantId];
			}
			else {
				if(this._me.ParticipantId == p.ParticipantId) {
					p.Ready = this._ready;
				}
			}
		}
		this.UpdateMasterParticipant();
	}

	/// <summary>
	/// The master is the first entry of the connected list. An empty or null list keeps the
	/// previous master, and _master must already be non-null, which OnRoomConnected ensures.
	/// </summary>
	protected virtual void UpdateMasterParticipant ()
	{
		if(this._participants != null && this._participants.Count > 0) {
			if(this._master.ParticipantId != this._participants[0].ParticipantId) {
				this._master = this._participants[0];
			}
		}
	}

	/// <summary>
	/// Creates a local view. It is announced to everyone only once this device is ready; before
	/// that, SendReady announces it.
	/// </summary>
	public static GameObject Instantiate (string resource, Vector3 position, Quaternion rotation, string networkParams = null)
	{
		GPSNetworkView nv = GPSNetwork.instance.InstantiateNetworkView(resource, position, rotation, null, 0, networkParams);
		if(nv == null) {
			return null;
		}
		if(GPSNetwork.instance._ready) {
			GPSNetwork.instance.SendMyNetworkView(nv);
		}
		return nv.gameObject;
	}
	/// <summary>
	/// An empty participantId makes a local view; otherwise a remote view keyed by participantId
	/// and networkId is made. The object is deactivated while networkParams and the Init call are
	/// applied, so SetActive(true) at the end re-enables its components with that state in place.
	/// </summary>
	protected virtual GPSNetworkView InstantiateNetworkView (string resource, Vector3 position, Quaternion rotation, string participantId = null, int networkId = 0, string networkParams = null)
	{
		// Load the resource...
		UnityEngine.Object resourceObject = Resources.Load(resource);
		// Instantiate Object, then disable it...
		GameObject instance = (GameObject) GameObject.Instantiate(resourceObject, position, rotation);
		GPSNetworkView nv = instance.GetComponent<GPSNetworkView>();
		// A prefab without a GPSNetworkView is destroyed and null is returned, which Instantiate
		// passes to its caller.
		if(nv == null) {
			Debugger.LogError("nv == null");
			GameObject.Destroy(instance);
			return null;
		}
		instance.SetActive(false);

		// Network Parameters...
		if(!SystemHelper.IsNullOrEmpty(networkParams)) {
			nv.networkParams = networkParams;
		}

		// Enqueue...
		if(string.IsNullOrEmpty(participantId)) {
			this._myNetworkViews.Add(nv);
			nv.InitAsMine(participantId, resource);
		}
		else {
			bool exist = this._remoteNetworkViews.Exists(nvv => (nvv.participantId == participantId && nvv.networkId == networkId));
			if(!exist) {
				this._remoteNetworkViews.Add(nv);
				nv.InitAsRemote(participantId, networkId, resource);
			}
		}


		// Create...
		instance.SetActive(true);

		return nv;
	}
	/// <summary>
	/// The write order must match what the GPS_NV_INSTANTIATE branch reads: owner, network id,
	/// clock, resource, position, rotation and parameters. The message is reliable and goes to
	/// everyone when no participant is given.
	/// </summary>
	protected virtual void SendMyNetworkView (GPSNetworkView nv, string participantId = null)
	{
		GPSNetworkStreamWrite stream = new GPSNetworkStreamWrite(GPS_NV_INSTANTIATE_HEADER);
		stream.Write(nv.participantId);
		stream.Write(nv.networkId);
		stream.Write(GPSNetworkTime.clock);
		stream.Write(nv.resource);
		stream.Write(nv.transform.position);
		stream.Write(nv.transform.rotation);
		stream.Write(nv.networkParams);

		if(string.IsNullOrEmpty(participantId)) {
			SendMessageToAll(true, stream);
		}
		else {
			SendMessage(true, participantId, stream);
		}
	}
	/// <summary>
	/// Prunes views destroyed in Unity, then sends an instantiate message for each remaining one.
	/// </summary>
	protected virtual void SendAllMyNetworkViews (string participantId = null)
	{
		this._myNetworkViews.RemoveAll((nv) => (nv == null));
		foreach(GPSNetworkView nv in this._myNetworkViews) {
			this.SendMyNetworkView(nv, participantId);
		}
	}

	/// <summary>
	/// Where is lazy, so the objects are destroyed while enumerating before RemoveAll changes the
	/// list. GameObject.Destroy takes effect at the end of the frame.
	/// </summary>
	protected virtual void DestroyAndRemoveRemoteNetworkViews (string participantId)
	{
		IEnumerable<GPSNetworkView> nvs = _remoteNetworkViews.Where(nv => (nv.participantId == participantId));
		foreach(GPSNetworkView nv in nvs) {
			if(nv != null) {
				GameObject.Destroy(nv.gameObject);
			}
		}
		_remoteNetworkViews.RemoveAll(nv => (nv.participantId == participantId));
	}
	protected virtual void DestroyAndRemoveAllRemoteNetworkViews ()
	{
		foreach(GPSNetworkView nv in this._remoteNetworkViews) {
			if(nv != null) {
				GameObject.Destroy(nv.gameObject);
			}
		}
		this._remoteNetworkViews.Clear();
	}

	/// <summary>
	/// Drops tracking only; the GameObjects are left alone.
	/// </summary>
	protected virtual void RemoveAllMyNetworkViews ()
	{
		this._myNetworkViews.Clear();
	}

	/// <summary>
	/// Sends the view's current activeSelf state as an enabled or disabled header to all peers.
	/// </summary>
	public static void SendActiveSelf (GPSNetworkView nv)
	{
		GPSNetworkStreamWrite stream = new GPSNetworkStreamWrite(nv.gameObject.activeSelf ? GPS_NV_ENABLED_HEADER : GPS_NV_DISABLED_HEADER);
		stream.Write(nv.participantId);
		stream.Write(nv.networkId);
		stream.Write(GPSNetworkTime.clock);

		GPSNetwork.SendMessageToAll(true, stream);
	}
	/// <summary>
	/// Tells peers to destroy their copy and stops tracking the local view, so later resends skip
	/// it. The local object is not destroyed here.
	/// </summary>
	public static void SendDestroy (GPSNetworkView nv)
	{
		GPSNetworkStreamWrite stream = new GPSNetworkStreamWrite(GPS_NV_DESTROY_HEADER);
		stream.Write(nv.participantId);
		stream.Write(nv.networkId);
		stream.Write(GPSNetworkTime.clock);

		GPSNetwork.SendMessageToAll(true, stream);
		GPSNetwork.instance._myNetworkViews.RemoveAll(my_nv => (my_nv == nv));
	}

	protected static IEnumerator LoadInvitations () {
		return GPSNetwork.instance._LoadInvitations();
	}
	/// <summary>
	/// Requests all invitations from the platform and replaces the cached array with the result, or
	/// with an empty array on null. WaitUntil keeps the coroutine alive until the callback runs.
	/// </summary>
	protected virtual IEnumerator _LoadInvitations ()
	{
		bool isDone = false;
		PlayGamesPlatform.Instance.RealTime.GetAllInvitations((Invitation[] invites) => {
			// The previous array is cleared in place before being replaced.
			Array.Clear(this._invitations, 0, this._invitations.Length);
			this._invitations = new Invitation[0];
			if(invites != null) {
				this._invitations = invites;
			}
			isDone = true;
		});
		if(isDone) {
			this.invitationsUpdateCoroutine = null;
		}

		yield return new WaitUntil(()=>(isDone));
	}
	/// <summary>
	/// Rate-limits reloads. With invitationsUpdateRate 5, a timestamp of 12 passing a next time of
	/// 10 stops any running load, starts a new one and moves the next time to 17.
	/// </summary>
	protected virtual void InvitationsUpdate ()
	{
		if(GPSNetworkTime.timestamp > this.invitationsNextUpdateTime) {
			if(this.invitationsUpdateCoroutine != null) {
				StopCoroutine(this.invitationsUpdateCoroutine);
			}
			this.invitationsUpdateCoroutine = StartCoroutine(_LoadInvitations());
			this.invitationsNextUpdateTime = GPSNetworkTime.timestamp + this.invitationsUpdateRate;
		}
	}

	public static void OnInvitationReceived (Invitation invitation, bool shouldAutoAccept)
	{
		GPSNetwork.instance._OnInvitationReceived(invitation, shouldAutoAccept);
	}
	/// <summary>
	/// An auto-accepted invitation joins the room with this component as listener; otherwise
	/// listeners decide through onInvitationReceived.
	/// </summary>
	protected virtual void _OnInvitationReceived (Invitation invitation, bool shouldAutoAccept)
	{
		if(shouldAutoAccept) {
			PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitation.InvitationId, this);
		}
		else {
			if(GPSNetwork.onInvitationReceived != null) {
				GPSNetwork.onInvitationReceived(invitation);
			}
		}
	}

	public static void ShowDefaultWaitingRoomUI ()
	{
		PlayGamesPlatform.Instance.RealTime.ShowWaitingRoomUI();
	}

	public static void AcceptInvitation (string invitationId)
	{
		GPSNetwork.instance._AcceptInvitation(invitationId);
	}
	protected virtual void _AcceptInvitation (string invitationId)
	{
		PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitationId, this);
	}
	public static void DeclineInvitation (string invitationId)
	{
		GPSNetwork.instance._DeclineInvitation(invitationId);
	}
	protected virtual void _DeclineInvitation (string invitationId)
	{
		PlayGamesPlatform.Instance.RealTime.DeclineInvitation(invitationId);
	}
	public static void AcceptFromInbox ()
	{
		GPSNetwork.instance._AcceptFromInbox();
	}
	protected virtual void _AcceptFromInbox ()
	{
		PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(this);
	}

	/// <summary>
	/// Marks this device ready, then sends READY with its id and clock to one participant or to
	/// all. Local views are sent to each target already marked ready; with a specific id, the loop
	/// stops after that participant. Needs me to be set, so it only works inside a room.
	/// </summary>
	public static void SendReady (string participantId = null)
	{
		GPSNetwork.instance._ready = true;
		GPSNetworkStreamWrite stream = new GPSNetworkStreamWrite(GPS_READY_HEADER);
		stream.Write(GPSNetwork.me.ParticipantId);
		stream.Write(GPSNetworkTime.clock);
		if(participantId == null) {
			GPSNetwork.SendMessageToAll(true, stream);
		}
		else {
			GPSNetwork.SendMessage(true, participantId, stream);
		}

		foreach(Participant p in GPSNetwork.participants) {
			if(participantId == null || participantId == p.ParticipantId) {
				if(p.Ready)
					GPSNetwork.instance.SendAllMyNetworkViews(p.ParticipantId);

				if(participantId != null) {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Receivers deactivate this device's views on their side.
	/// </summary>
	public static void SendPaused ()
	{
		GPSNetworkStreamWrite stream = new GPSNetworkStreamWrite(GPS_PAUSED_HEADER);
		stream.Write(GPSNetwork.me.ParticipantId);
		stream.Write(GPSNetworkTime.clock);
		GPSNetwork.SendMessageToAll(true, stream);
	}
	/// <summary>
	/// Receivers reactivate this device's views on their side.
	/// </summary>
	public static void SendResume ()
	{
		GPSNetworkStreamWrite stream = new GPSNetworkStreamWrite(GPS_RESUMED_HEADER);
		stream.Write(GPSNetwork.me.ParticipantId);
		stream.Write(GPSNetworkTime.clock);
		GPSNetwork.SendMessageToAll(true, stream);
	}

	public static void SetActive (string participantId, bool value)
	{
		GPSNetwork.instance._SetActive(participantId, value);
	}
	/// <summary>
	/// Toggles one participant's remote views locally without sending any message.
	/// </summary>
	protected void _SetActive (string participantId, bool value)
	{
		IEnumerable<GPSNetworkView> nvs = GPSNetwork.instance._remoteNetworkViews.Where(nv => (nv.participantId == participantId));
		foreach(GPSNetworkView nv in nvs) {
			nv.gameObject.SetActive(value);
		}
	}

	public static void Enable ()
	{
	}
	public static void Disable ()
	{
	}
}
