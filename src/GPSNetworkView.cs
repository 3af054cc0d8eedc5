/*
 * Ties a scene object to a networked session, either as the local owner or as a remote copy.
 * Nothing runs until InitAsMine or InitAsRemote sets initialized. Once every sendingRate seconds
 * of unscaled time, an owned view rebuilds its reused writer with the update header, participant
 * id, network id and clock, lets onSend append its own fields, and sends the message to all;
 * destroying it sends a destroy notice. Received messages are passed to onReceived.
 */
using UnityEngine;

public class GPSNetworkView : MonoBehaviour
{
    public delegate void GPSNetworkViewSendEvent(GPSNetworkStreamWrite writer);
    public delegate void GPSNetworkViewReceivedEvent(GPSNetworkStreamRead reader, float messageTimestamp);

    protected float nextSend;
    protected GPSNetworkStreamWrite writer;

    /// <summary>
    /// buffer size 1400, maka sending rate sebaiknya jangan dibawah 0.035
    /// </summary>
    public float sendingRate = 0.1f;
    public string networkParams = string.Empty;

    protected string remoteParticipantId = string.Empty;

    public bool disabledSendActiveSelf { get; set; }

    public int networkId { get; private set; }

    public string participantId
    {
        get
        {
            if (isMine)
            {
                if (GPSNetwork.me != null)
                {
                    return GPSNetwork.me.ParticipantId;
                }

                return string.Empty;
            }
            else
            {
                return remoteParticipantId;
            }
        }
    }
    
    public bool initialized { get; private set; }

    public bool isMine { get; private set; }

    public string resource { get; private set; }
    
    public float messagesPerSecond
    {
        get
        {
            // e.g. 0.1 gives 10 messages per second; a rate of 0 gives float infinity.
            return 1 / sendingRate;
        }
    }

    public GPSNetworkViewSendEvent onSend { get; set; }

    public GPSNetworkViewReceivedEvent onReceived { get; set; }
        
    protected virtual void Awake()
    {
        initialized = false;
    }

    protected virtual void OnEnable()
    {
        if (!initialized)
        {
            return;
        }
    }

    protected virtual void OnDisable()
    {
        if (!initialized)
        {
            return;
        }
    }

    protected virtual void Update()
    {
        if (!initialized)
        {
            return;
        }

        // Unscaled time keeps sending going when Time.timeScale is 0 or slowed.
        if (isMine && Time.unscaledTime > nextSend)
        {
            // The writer is cleared first because it is reused. The fixed fields go before the
            // ones onSend adds, so a reader can take them in that order.
            writer.Clear(GPSNetwork.GPS_NV_UPDATE_HEADER);
            writer.Write(participantId);
            writer.Write(networkId);
            writer.Write(GPSNetworkTime.clock);

            if(onSend != null)
            {
                onSend(writer);
            }

            GPSNetwork.SendMessageToAll(false, writer);

            // The next send is set from now rather than from the old deadline, so a late frame
            // pushes back every later send.
            nextSend = Time.unscaledTime + sendingRate;
        }
    }

    protected virtual void OnDestroy()
    {
        if (!initialized)
        {
            return;
        }

        if (isMine)
        {
            GPSNetwork.SendDestroy(this);
        }
    }
        
    public virtual void OnRealTimeMessageReceived(GPSNetworkStreamRead reader, float messageTimestamp)
    {
        if (!initialized)
        {
            return;
        }
        
        if (onReceived != null)
        {
            onReceived(reader, messageTimestamp);
        }
    }

    public virtual void InitAsMine(string participantId, string resource)
    {
        // The local instance id becomes the network id; a remote copy gets its id through
        // InitAsRemote.
        networkId = GetInstanceID();
        this.resource = resource;

        writer = new GPSNetworkStreamWrite(GPSNetwork.GPS_NV_UPDATE_HEADER);
        isMine = true;
        initialized = true;
    }

    public virtual void InitAsRemote(string participantId, int networkId, string resource)
    {
        remoteParticipantId = participantId;
        this.networkId = networkId;
        this.resource = resource;

        isMine = false;
        initialized = true;
    }
}
