using UnityEngine;

/// <summary>
/// Connects to Photon and joins a random room, creating one when none is open, and tells the local
/// player's join and leave through onLocalJoinedRoom and onLocalLeftRoom. The game scene holds one;
/// Photon's callbacks reach it as messages.
/// </summary>
public class PhotonManager : MonoBehaviour
{
    public delegate void PhotonManagerEvent(bool success);

    public static event PhotonManagerEvent onLocalJoinedRoom;
    public static event PhotonManagerEvent onLocalLeftRoom;

    /// <summary>
    /// Set once the room is joined, so a disconnection tells a left room rather than a failed join.
    /// </summary>
    protected bool joined;

    /// <summary>
    /// Already connected (e.g. after leaving a room) it only joins; otherwise OnConnectedToMaster joins.
    /// </summary>
    public static void Connect()
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.JoinRandomRoom();
        }
        else
        {
            PhotonNetwork.ConnectUsingSettings(Application.version);
        }
    }

    /// <summary>
    /// The room belongs to the game scene: leaving the scene leaves the room, so the next game can join one.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    protected virtual void OnConnectedToMaster()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    protected virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // A null name lets the server name the room.
        PhotonNetwork.CreateRoom(null);
    }

    protected virtual void OnJoinedRoom()
    {
        joined = true;
        if (onLocalJoinedRoom != null)
        {
            onLocalJoinedRoom(true);
        }
    }

    protected virtual void OnLeftRoom()
    {
        joined = false;
        if (onLocalLeftRoom != null)
        {
            onLocalLeftRoom(true);
        }
    }

    protected virtual void OnDisconnectedFromPhoton()
    {
        if (joined)
        {
            joined = false;
            if (onLocalLeftRoom != null)
            {
                onLocalLeftRoom(false);
            }
        }
        else if (onLocalJoinedRoom != null)
        {
            onLocalJoinedRoom(false);
        }
    }
}
