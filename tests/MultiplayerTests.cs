/*
 * Exercises two multiplayer layers: the game scene over Photon, with its connecting screen, player
 * car, RPCs, network-test AI and retry splash, and GPSNetwork over a Play Games real-time client
 * that loops messages back to the test. Receive injects a peer's message and sentMessages records
 * each outgoing one; GPSNetwork messages are UTF-8 text shaped HEADER#field|field|..., with the
 * sender's id first. Connections, events and the network clock are static, so Clean runs before
 * and after each test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests : GameTest, System.IDisposable
{
    LoopbackRealTimeClient rt;

    public MultiplayerTests()
    {
        Clean();
        // Gives the "Net/Box" path a prefab, a bare object with a GPSNetworkView, so both local
        // and remote instantiation have something to create.
        Resources.RegisterPrefab("Net/Box", () => new GameObject("Box").AddComponent<GPSNetworkView>().gameObject);
    }

    public void Dispose()
    {
        Clean();
    }

    // Photon's connection, Play Games' room, GPSNetwork's instance and events and the network clock are static.
    static void Clean()
    {
        PhotonNetwork.Disconnect();
        EngineLoop.Reset();
        PhotonNetwork.sentRPCs.Clear();
        // Every non-constant private static of GPSNetwork goes back to null, so handlers
        // subscribed in one test never fire in the next; the GPSNetworkTime loop stores a boxed
        // 0f, so each such field there must be a float.
        foreach (FieldInfo f in typeof(GPSNetwork).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => !f.IsLiteral))
            f.SetValue(null, null);
        foreach (FieldInfo f in typeof(GPSNetworkTime).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => !f.IsLiteral))
            f.SetValue(null, 0f);
    }

    static void Tap(string name)
    {
        Find<Button>(name).onClick.Invoke();
    }

    void Room()
    {
        GPSManager.Init();
        GPSManager.SignIn();
        rt = PlayGamesPlatform.Instance.RealTime;
        GPSNetwork.CreateQuickGame();
    }

    void From(string sender, string message)
    {
        rt.Receive(sender, Encoding.UTF8.GetBytes(message));
    }

    List<string> Sent(string to)
    {
        // A null participant id is how these tests pick out messages sent to the whole room.
        return rt.sentMessages.Where(m => m.participantId == to).Select(m => Encoding.UTF8.GetString(m.data)).ToList();
    }

    [Fact]
    public void MultiplayerConnectsSpawnsTheNetworkCarSendsSirenAndPauseTestsWithTheAIAndRetriesAfterLeaving()
    {
        SelectCar(null, "PoliceCruiser");
        Open("GameScene", "MultiplayerMode");
        Assert.NotNull(GameObject.Find("Connecting"));
        // Connecting completes within 0.1 s of engine time; the splash goes and the selected
        // police car is spawned as this player's own.
        Wait(0.1f);
        Assert.Null(GameObject.Find("Connecting"));
        Car car = Find<Car>("PlayerCar_PoliceCruiser");
        Assert.True(car.photonView.isMine && PhotonNetwork.inRoom);
        Assert.NotNull(GameObject.Find("Radar"));

        Tap("Siren");
        EngineLoop.ApplicationPause(true);
        EngineLoop.ApplicationPause(false);
        // Each RPC goes to Others with the new state as its first parameter, so pausing then
        // resuming sends True then False.
        Assert.Equal(new[] { "RemoteTogglePoliceSiren Others True", "RemotePaused Others True", "RemotePaused Others False" },
            PhotonNetwork.sentRPCs.Select(r => r.methodName + " " + r.target + " " + r.parameters[0]));
        Car remote = PhotonNetwork.InstantiateForOtherPlayer(GameSettings.GetCarResourcePath("PoliceCruiser"), Vector3.zero, Quaternion.identity).GetComponent<Car>();
        remote.photonView.ReceiveRPC("RemoteTogglePoliceSiren", true);
        Assert.True(remote.mode == Car.Mode.Remote && remote.IsPoliceSirenPlaying());
        // The siren RPC turns on the other player's siren without sending anything back, so the
        // count stays at three.
        Assert.Equal(3, PhotonNetwork.sentRPCs.Count);

        Tap("NetworkTest");
        Wait(2);
        // With the test AI on for 2 s the car passes speed 3; after it is switched off, full
        // throttle must add more than 1 to the coasting speed within 1 s.
        Assert.True(car.ntTestAI.enabled && car.controller.speed > 3);
        Tap("NetworkTest");
        Wait(1);
        float coasting = car.controller.speed;
        World.Drive(1, 0, 0);
        Wait(1);
        Assert.True(!car.ntTestAI.enabled && car.controller.speed > coasting + 1);

        PhotonNetwork.LeaveRoom();
        Wait(0.1f);
        Assert.NotNull(GameObject.Find("LeftRoomSplash"));
        // TryAgain rejoins and spawns a new car object rather than reusing the old one.
        Tap("TryAgain");
        Wait(0.2f);
        Car again = Find<Car>("PlayerCar_PoliceCruiser");
        Assert.True(again != car && again.photonView.isMine && PhotonNetwork.inRoom);
        Assert.Null(GameObject.Find("LeftRoomSplash"));

        Open("Menu");
        Assert.False(PhotonNetwork.inRoom);
        Open("GameScene", "MultiplayerMode");
        Wait(0.2f);
        Assert.True(Find<Car>("PlayerCar_PoliceCruiser").photonView.isMine && PhotonNetwork.inRoom);
    }

    [Fact]
    public void AConnectionLostBeforeJoiningSpawnsNothingAndAfterJoiningShowsTheSplash()
    {
        SelectCar("Hatchback", null);
        Open("GameScene", "MultiplayerMode");
        // Losing the connection before the room is joined spawns no car and shows no splash;
        // losing it after a reconnect and a join shows the splash.
        PhotonNetwork.Disconnect();
        Wait(0.1f);
        Assert.Null(GameObject.Find("Connecting"));
        Assert.Empty(Object.FindObjectsOfType<Car>());
        Assert.Null(GameObject.Find("LeftRoomSplash"));

        PhotonManager.Connect();
        Wait(0.1f);
        Assert.Single(Object.FindObjectsOfType<Car>());
        PhotonNetwork.Disconnect();
        Wait(0.1f);
        Assert.NotNull(GameObject.Find("LeftRoomSplash"));
    }

    [Fact]
    public void AQuickGameAnnouncesMyViewsMirrorsThePeersViewAndLeavingClearsTheRoom()
    {
        bool joined = false, left = false;
        GPSNetworkView remote = null;
        GPSNetwork.onJoinedRoom += () => joined = true;
        GPSNetwork.onLeftRoom += () => left = true;
        GPSNetwork.onNetworkViewInstantiated += nv => remote = nv;
        GPSManager.Init();
        GPSNetwork.CreateQuickGame();
        Assert.False(joined || GPSNetwork.isRoomConnected);
        Room();
        Assert.True(joined && GPSNetwork.isRoomConnected);
        GameObject mine = GPSNetwork.Instantiate("Net/Box", new Vector3(1, 2, 3), Quaternion.identity, "blue");
        int id = mine.GetComponent<GPSNetworkView>().networkId;
        rt.AddPeer("peer", "Peer");
        GPSNetwork.SendReady();
        From("peer", "GPS_READY#peer|0");
        // Once both sides are ready, the peer gets exactly one message, the instantiate of my
        // view: sender, network id, time, prefab path, then position and rotation to four decimals
        // and the params string.
        Assert.Matches(@"^GPS_NV_INSTANTIATE#local-player\|" + id + @"\|[\d.]+\|Net/Box\|1.0000,2.0000,3.0000\|0.0000,0.0000,0.0000,1.0000\|blue$", Sent("peer").Single());

        From("peer", "GPS_NV_INSTANTIATE#peer|7|1.5|Net/Box|4,5,6|0,0,0,1|red");
        Assert.True(!remote.isMine && remote.networkParams == "red" && remote.transform.position == new Vector3(4, 5, 6));
        string got = null;
        remote.onReceived = (reader, time) => { string s; reader.Read(out s); got = s + "@" + time; };
        From("peer", "GPS_NV_UPDATE#peer|7|2.5|fast");
        Assert.Equal("fast@2.5", got);
        From("peer", "GPS_NV_DESTROY#peer|7|3");
        Object.Destroy(mine);
        // Destroying my own view broadcasts one last update and a destroy carrying its id.
        Wait(0.1f);
        Assert.True(remote == null && GPSNetwork.remoteNetworkViews.Count == 0 && GPSNetwork.myNetworkViews.Count == 0);
        Assert.Contains(Sent(null), m => m.StartsWith("GPS_NV_UPDATE#local-player|" + id + "|"));
        Assert.Contains(Sent(null), m => m.StartsWith("GPS_NV_DESTROY#local-player|" + id + "|"));

        GPSNetwork.LeaveRoom();
        Assert.True(left && !GPSNetwork.isRoomConnected && GPSNetwork.me == null);
    }

    [Fact]
    public void MessagesRoundTripInTheHeaderAndBarFormat()
    {
        // a device whose culture writes decimal commas
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        // Numbers are written with a decimal point and four places whatever the culture; true
        // becomes 1 and null an empty field, and inside strings a bar becomes \p and a backslash
        // is doubled, so fields can be split on bars.
        GPSNetworkStreamWrite w = new GPSNetworkStreamWrite("H");
        w.Write(1.5f);
        w.Write(-3);
        w.Write(true);
        w.Write((string)null);
        w.Write(new Vector3(1, 2, 3));
        w.Write(new Quaternion(0, 0.5f, 0, 1));
        w.Write("a b|c\\d");
        byte[] data = w.Serialize();
        Assert.Equal("H#1.5000|-3|1||1.0000,2.0000,3.0000|0.0000,0.5000,0.0000,1.0000|a b\\pc\\\\d", Encoding.UTF8.GetString(data));

        GPSNetworkStreamRead r = new GPSNetworkStreamRead(data);
        float f; int i; bool b; string s, t; Vector3 v; Quaternion q;
        r.Read(out f); r.Read(out i); r.Read(out b); r.Read(out s); r.Read(out v); r.Read(out q); r.Read(out t);
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        Assert.Equal("H 1.5 -3 True  (1.0, 2.0, 3.0) 0.5 a b|c\\d", string.Join(" ", r.header, f, i, b, s, v, q.y, t));
        r.Read(out i); r.Read(out b); r.Read(out s); r.Read(out q);
        // Reading past the last field gives defaults: 0, false, an empty string and the identity
        // rotation.
        Assert.True(i == 0 && !b && s == "" && q == Quaternion.identity);

        w.Clear("K");
        w.Write(2);
        Assert.Equal("K#2", Encoding.UTF8.GetString(w.Serialize()));
    }

    [Fact]
    public void ReadyIsRaisedOncePerParticipantAndWhoeverIsReadySecondSendsTheViews()
    {
        List<string> ready = new List<string>();
        GPSNetwork.onParticipantReady += id => ready.Add(id);
        Room();
        GPSNetwork.Instantiate("Net/Box", Vector3.zero, Quaternion.identity);
        rt.AddPeer("peer", "Peer");
        rt.AddPeer("other", "Other");
        // A ready naming peer but sent by other, a repeat from peer and one from an unknown sender
        // are all ignored, so the event fires once; because peer was ready first, it is sent
        // nothing yet.
        From("other", "GPS_READY#peer|0");
        From("peer", "GPS_READY#peer|0");
        From("peer", "GPS_READY#peer|0");
        From("ghost", "GPS_READY#ghost|0");
        Assert.Equal(new[] { "peer" }, ready);
        Assert.Empty(Sent("peer"));

        // Being ready second, this client broadcasts its ready and sends the peer its views; a
        // peer that joins later is sent the ready directly.
        GPSNetwork.SendReady();
        Assert.StartsWith("GPS_READY#local-player|", Sent(null).Last());
        Assert.StartsWith("GPS_NV_INSTANTIATE#local-player|", Sent("peer").Single());
        rt.AddPeer("late", "Late");
        Assert.StartsWith("GPS_READY#local-player|", Sent("late").Single());
    }

    [Fact]
    public void RemoteViewsComeOnlyFromTheirOwnerOncePauseWithThemAndGoWhenTheyLeave()
    {
        List<string> events = new List<string>();
        GPSNetwork.onParticipantPaused += id => events.Add("paused " + id);
        GPSNetwork.onParticipantResumed += id => events.Add("resumed " + id);
        Room();
        rt.AddPeer("peer", "Peer");
        rt.AddPeer("other", "Other");
        // An instantiate whose named owner is not its sender is dropped, and so is an update for
        // an unknown view.
        From("peer", "GPS_NV_INSTANTIATE#other|8|0|Net/Box|0,0,0|0,0,0,1|");
        From("peer", "GPS_NV_UPDATE#peer|7|0");
        Assert.Empty(GPSNetwork.remoteNetworkViews);
        From("peer", "GPS_NV_INSTANTIATE#peer|7|0|Net/Box|0,0,0|0,0,0,1|");
        From("peer", "GPS_NV_INSTANTIATE#peer|7|0|Net/Box|0,0,0|0,0,0,1|");
        // Views are keyed by owner and id: peer's repeat of id 7 is dropped, while other's id 7
        // becomes a second view.
        From("other", "GPS_NV_INSTANTIATE#other|7|0|Net/Box|0,0,0|0,0,0,1|");
        GameObject view = GPSNetwork.remoteNetworkViews.Single(nv => nv.participantId == "peer").gameObject;
        Assert.Equal(2, GPSNetwork.remoteNetworkViews.Count);

        // A pause only counts from the view's owner; it deactivates that owner's views, and a
        // resume reactivates them.
        From("other", "GPS_PAUSED#peer|0");
        Assert.True(view.activeSelf);
        From("peer", "GPS_PAUSED#peer|0");
        Assert.False(view.activeSelf);
        From("peer", "GPS_RESUMED#peer|0");
        Assert.True(view.activeSelf);
        Assert.Equal(new[] { "paused peer", "resumed peer" }, events);

        rt.RemovePeer("peer");
        Wait(0.1f);
        Assert.True(view == null && GPSNetwork.remoteNetworkViews.Single().participantId == "other");
    }

    [Fact]
    public void PingsAreAnsweredAndOnlyTheMastersAnswerSetsTheClock()
    {
        Room();
        rt.AddPeer("peer", "Peer");
        From("peer", "GPS_PING_RQ#3.5");
        // A ping request is answered to its sender, echoing its time to four places; a response
        // from a peer that is not master leaves the clock below 10.
        Assert.StartsWith("GPS_PING_RSP#3.5000|", Sent("peer").Single());
        From("peer", "GPS_PING_RSP#0|500");
        Wait(0.5f);
        Assert.True(GPSNetworkTime.clock < 10);

        rt.AddPeer("a-master", "Master");
        Assert.False(GPSNetwork.isMaster);
        // Once a-master joins, it is listed first and this client is not master, so its response
        // is the one that sets the clock.
        Assert.Equal("a-master", GPSNetwork.participants[0].ParticipantId);
        From("a-master", "GPS_PING_RSP#" + GPSNetworkTime.timestamp + "|500");
        Wait(0.5f);
        // The response echoes the current timestamp and carries 500, so the clock is set near 500;
        // the range allows for the half second waited.
        Assert.InRange(GPSNetworkTime.clock, 499, 502);
    }

    [Fact]
    public void InvitationsAreListedAndAcceptedOrDeclined()
    {
        List<string> received = new List<string>();
        GPSNetwork.onInvitationReceived += invitation => received.Add(invitation.InvitationId);
        GPSManager.Init();
        GPSManager.SignIn();
        rt = PlayGamesPlatform.Instance.RealTime;
        rt.AddInvitation("inv1", "Ann");
        rt.AddInvitation("inv2", "Bob");
        Wait(0.1f);
        Assert.Equal(new[] { "inv1", "inv2" }, received);
        Assert.Equal(received, GPSNetwork.invitations.Select(i => i.InvitationId));

        GPSNetwork.DeclineInvitation("inv2");
        GPSNetwork.AcceptInvitation("inv1");
        // Declining and accepting both remove the invitation from the client, and accepting joins
        // the room as local-player.
        Assert.Empty(rt.invitations);
        Assert.True(GPSNetwork.isRoomConnected && GPSNetwork.me.ParticipantId == "local-player");
    }
}
