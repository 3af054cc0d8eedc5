// Stand-in for Photon PUN classic's (v1) PhotonNetwork (global namespace), plain: connecting and creating a room succeed as the only player, with the callbacks on the next frame as Unity messages to every behaviour; the host can bring in another player's network object.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered
}

public static class PhotonNetwork
{
    /// <summary>An RPC a view sent.</summary>
    public class RPCRecord
    {
        public int viewID;
        public string methodName;
        public PhotonTargets target;
        public object[] parameters;
    }

    /// <summary>Stand-in extra: every RPC sent, oldest first.</summary>
    public static readonly List<RPCRecord> sentRPCs = new List<RPCRecord>();

    private static PhotonHandler handler;
    private static int lastViewID = 1000;

    public static bool connected { get; private set; }

    public static bool inRoom { get; private set; }

    public static bool isMasterClient
    {
        get { return inRoom; }
    }

    public static string gameVersion { get; private set; }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected)
        {
            return false;
        }
        PhotonNetwork.gameVersion = gameVersion;
        connected = true;
        SendNextFrame("OnConnectedToMaster");
        return true;
    }

    /// <summary>No other player has a room open, so a random join always fails.</summary>
    public static bool JoinRandomRoom()
    {
        if (!connected || inRoom)
        {
            return false;
        }
        SendNextFrame("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
        return true;
    }

    public static bool CreateRoom(string roomName)
    {
        if (!connected || inRoom)
        {
            return false;
        }
        inRoom = true;
        SendNextFrame("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            return false;
        }
        inRoom = false;
        SendNextFrame("OnLeftRoom");
        return true;
    }

    public static void Disconnect()
    {
        if (!connected)
        {
            return;
        }
        connected = false;
        inRoom = false;
        SendNextFrame("OnDisconnectedFromPhoton");
    }

    /// <summary>Makes the object from its resource path; its views are this player's.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, true);
    }

    /// <summary>Stand-in extra: another player of the room instantiated this object, and the server relays it here: its views are not mine.</summary>
    public static GameObject InstantiateForOtherPlayer(string prefabName, Vector3 position, Quaternion rotation)
    {
        return Instantiate(prefabName, position, rotation, false);
    }

    /// <summary>Each view gets its own id; the object's behaviours then get OnPhotonInstantiate.</summary>
    private static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, bool isMine)
    {
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(prefabName), position, rotation);
        foreach (PhotonView view in obj.GetComponentsInChildren<PhotonView>())
        {
            view.isMine = isMine;
            view.viewID = ++lastViewID;
        }
        EngineLoop.SendToObject(obj, "OnPhotonInstantiate", new PhotonMessageInfo());
        return obj;
    }

    private static void SendNextFrame(string methodName, params object[] args)
    {
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
        handler.StartCoroutine(Send(methodName, args));
    }

    private static IEnumerator Send(string methodName, object[] args)
    {
        yield return null;
        EngineLoop.SendMessageToAll(methodName, args);
    }
}

/// <summary>What OnPhotonInstantiate is sent with.</summary>
public struct PhotonMessageInfo
{
}

/// <summary>Hidden object that runs the callbacks on the frame loop.</summary>
internal class PhotonHandler : MonoBehaviour
{
}
