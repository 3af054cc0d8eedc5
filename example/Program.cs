// The example host: it plays Unity's part for the game's scripts. It registers the project's layers,
// the prefabs and the scene builders (World.cs), loads the first scene, then obeys the commands read
// from standard input, one a line ('#' at the start of a word starts a comment), and prints what happens.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        World.Register();
        SceneManager.LoadScene(World.FirstScene);
        EngineLoop.Frame();
        EngineLoop.Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A '#' that starts a word starts a comment (messages hold '#' inside words).
            line = Regex.Replace(line, @"(^|\s)#.*$", "").Trim();
            if (line.Length == 0)
                continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                    break;
            }
            catch (Exception e)
            {
                // Unity logs an exception thrown by a handler and goes on.
                Debug.LogException(e);
            }
        }
        return 0;
    }

    /// <summary>
    /// Runs one command; false once the application quits.
    /// </summary>
    public static bool Run(string[] a)
    {
        switch (a[0])
        {
            case "scene":
                World.OpenScene(a.Skip(1).ToArray());
                EngineLoop.Frame();
                EngineLoop.Frame();
                Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
                break;
            case "wait":
                EngineLoop.Run(float.Parse(a[1]));
                break;
            case "drive":
                World.Drive(float.Parse(a[1]), float.Parse(a[2]), a.Length > 3 ? float.Parse(a[3]) : 0f);
                break;
            case "tap":
                Find(a[1]).GetComponent<Button>().onClick.Invoke();
                EngineLoop.Frame();
                break;
            case "toggle":
                Find(a[1]).GetComponent<Toggle>().isOn = a[2] == "on";
                EngineLoop.Frame();
                break;
            case "show":
                Show();
                break;
            case "leave":
                // The player is taken out of the multiplayer room (the game has no leave button).
                PhotonNetwork.LeaveRoom();
                EngineLoop.Frame();
                break;
            case "room":
                // A Google Play real-time quick game (the game has no button for it).
                GPSNetwork.CreateQuickGame();
                EngineLoop.Frame();
                Console.WriteLine(GPSNetwork.isRoomConnected ? "room connected" : "no room");
                break;
            case "receive":
                Receive(a[1], string.Join(" ", a.Skip(2)));
                break;
            case "peer":
                Peer(a[1], a.Length > 2 && a[2] == "on");
                break;
            case "pause":
                EngineLoop.ApplicationPause(a[1] == "on");
                EngineLoop.ApplicationFocus(a[1] != "on");
                break;
            case "quit":
                Application.Quit();
                return false;
            default:
                Console.WriteLine("unknown command " + a[0]);
                break;
        }
        return true;
    }

    /// <summary>
    /// Delivers a message from another participant of the room (who joins it first if needed) and
    /// prints what the game sends during that frame.
    /// </summary>
    static void Receive(string participantId, string message)
    {
        LoopbackRealTimeClient room = PlayGamesPlatform.Instance.RealTime;
        int sent = room.sentMessages.Count;
        if (!room.GetConnectedParticipants().Exists(p => p.ParticipantId == participantId))
            room.AddPeer(participantId, participantId);
        room.Receive(participantId, Encoding.UTF8.GetBytes(message));
        EngineLoop.Frame();
        foreach (LoopbackRealTimeClient.SentMessage m in room.sentMessages.Skip(sent))
            Console.WriteLine("  sent to {0}: {1}", m.participantId ?? "all", Encoding.UTF8.GetString(m.data));
    }

    static PhotonView peerView;

    /// <summary>
    /// Another player of the Photon room: joins with that car (peer &lt;CarName&gt;), or that car
    /// sends its siren or pause RPC (peer siren|pause on|off), as the server would relay them.
    /// </summary>
    static void Peer(string what, bool on)
    {
        if (what == "siren" || what == "pause")
            peerView.ReceiveRPC(what == "siren" ? "RemoteTogglePoliceSiren" : "RemotePaused", on);
        else
            peerView = PhotonNetwork.InstantiateForOtherPlayer(GameSettings.GetCarResourcePath(what), new Vector3(6, 0.4f, -150), Quaternion.identity).GetComponent<PhotonView>();
        EngineLoop.Frame();
    }

    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
            throw new ArgumentException("no active object named " + name);
        return go;
    }

    /// <summary>
    /// Prints the screen: every active Text and Image, the credits and the cars (sirens and lights on).
    /// </summary>
    public static void Show()
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled))
            Console.WriteLine("  {0}: \"{1}\"{2}", text.name, text.text.Replace("\n", " | "), text.color == Color.red ? " (red)" : "");
        foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.enabled))
            Console.WriteLine("  {0}: image fill {1:0.00} alpha {2:0.00}", image.name, image.fillAmount, image.color.a);
        Console.WriteLine("  credits: {0}", PlayerPrefsObject.credits());
        foreach (Car car in UnityEngine.Object.FindObjectsOfType<Car>())
            Console.WriteLine("  car {0} ({1}): {2:0.0} m/s at ({3:0.0}, {4:0.0}){5}{6}", car.name, car.mode, car.controller.speed,
                car.transform.position.x, car.transform.position.z, car.IsPoliceSirenPlaying() ? ", siren" : "",
                car.policeLights.Any(l => l.gameObject.activeSelf) ? ", lights" : "");
    }
}
