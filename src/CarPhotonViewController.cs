using UnityEngine;

/// <summary>
/// Sits on each car beside its PhotonView. The owner's copy sends siren and pause changes to the
/// other copies of the car by RPC; a copy that another player instantiated is set up as a remote car.
/// </summary>
public class CarPhotonViewController : MonoBehaviour
{
    protected Car car;

    public PhotonView photonView { get; private set; }

    protected virtual void Awake()
    {
        car = GetComponent<Car>();
        photonView = GetComponent<PhotonView>();
    }

    /// <summary>
    /// PUN sends this when the car is instantiated; another player's car arrives here not mine. Its
    /// setting is looked up with the prefab name, as Car.InstantiateNetworkCar does for the owner.
    /// </summary>
    protected virtual void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (!photonView.isMine)
        {
            car.RemoveCloneInName();
            Car.InitializeCar(ref car, car.name, Car.Mode.Remote);
        }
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
        Debug.Log(string.Format("{0}: owner {1}", name, paused ? "paused" : "resumed"));
    }
}
