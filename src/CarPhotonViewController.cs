using UnityEngine;

/// <summary>
/// Sits on each car beside its PhotonView. The owner's copy sends siren and pause changes to the
/// other copies of the car by RPC.
/// </summary>
public class CarPhotonViewController : MonoBehaviour
{
    protected Car car;

    public PhotonView photonView { get; private set; }

    /// <summary>
    /// On a remote copy: whether the car's owner has the game paused.
    /// </summary>
    protected bool ownerPaused;

    protected virtual void Awake()
    {
        car = GetComponent<Car>();
        photonView = GetComponent<PhotonView>();
    }

    public virtual void TogglePoliceSiren(bool on)
    {
        photonView.RPC("RemoteTogglePoliceSiren", PhotonTargets.Others, on);
    }

    public virtual void Paused(bool paused)
    {
        photonView.RPC("RemotePaused", PhotonTargets.Others, paused);
    }

    /// <summary>
    /// Runs on the remote copies. Car.TogglePoliceSiren only sends again on the owner's copy.
    /// </summary>
    [PunRPC]
    protected virtual void RemoteTogglePoliceSiren(bool on)
    {
        car.TogglePoliceSiren(on);
    }

    [PunRPC]
    protected virtual void RemotePaused(bool paused)
    {
        ownerPaused = paused;
        Debug.Log(string.Format("{0}: owner {1}", name, paused ? "paused" : "resumed"));
    }
}
