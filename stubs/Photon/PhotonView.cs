// Stand-in for Photon PUN classic's (v1) PhotonView and [PunRPC] (global namespace), plain: RPCs are recorded and printed with "[Photon] ", and those meant for everyone also run here; another player's RPC arrives through ReceiveRPC.
using System.Reflection;
using UnityEngine;

public class PunRPC : System.Attribute
{
}

public class PhotonView : MonoBehaviour
{
    public bool isMine { get; set; }

    public int viewID { get; set; }

    /// <summary>Records the call; for All/AllBuffered it also runs here.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.sentRPCs.Add(new PhotonNetwork.RPCRecord { viewID = viewID, methodName = methodName, target = target, parameters = parameters });
        System.Console.Out.WriteLine("[Photon] RPC {0} {1} to {2} ({3})", viewID, methodName, target, string.Join(", ", parameters));
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered)
        {
            ReceiveRPC(methodName, parameters);
        }
    }

    /// <summary>Stand-in extra (and the RPC's own run here): the RPC this view's owner sent, as the server relays it; calls the [PunRPC] method of that name on this object's behaviours.</summary>
    public void ReceiveRPC(string methodName, params object[] parameters)
    {
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && method.GetParameters().Length == parameters.Length)
                {
                    method.Invoke(behaviour, parameters);
                }
            }
        }
    }
}
