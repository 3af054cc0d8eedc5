
/// <summary>
/// Pings the room to measure the round-trip time and to set GPSNetworkTime's offset from the
/// master's clock. Messages: "GPS_PING_RQ#requestTime" and "GPS_PING_RSP#requestTime|clock".
/// </summary>
public static class GPSNetworkPing
{
	// Same values as GPSNetwork's protected headers.
	private const string GPS_PING_RQ_HEADER = "GPS_PING_RQ";
	private const string GPS_PING_RSP_HEADER = "GPS_PING_RSP";

	public static void Send()
	{
		GPSNetworkStreamWrite stream = new GPSNetworkStreamWrite(GPS_PING_RQ_HEADER);
		stream.Write(GPSNetworkTime.timestamp);
		GPSNetwork.SendMessageToAll(true, stream);
	}

	/// <summary>
	/// Answers a ping request with its time and the local clock; from the master's answer takes the
	/// round-trip time and sets the offset so the local clock reads the master's clock plus half of
	/// it. Returns false for any other message.
	/// </summary>
	public static bool OnRealTimeMessageReceived(string senderId, GPSNetworkStreamRead stream)
	{
		float requestTime;
		if (stream.header == GPS_PING_RQ_HEADER)
		{
			stream.Read(out requestTime);
			GPSNetworkStreamWrite response = new GPSNetworkStreamWrite(GPS_PING_RSP_HEADER);
			response.Write(requestTime);
			response.Write(GPSNetworkTime.clock);
			GPSNetwork.SendMessage(true, senderId, response);
			return true;
		}
		else if (stream.header == GPS_PING_RSP_HEADER)
		{
			float remoteClock;
			stream.Read(out requestTime);
			stream.Read(out remoteClock);
			if (!GPSNetwork.isMaster && senderId == GPSNetwork.master.ParticipantId)
			{
				float rtt = GPSNetworkTime.timestamp - requestTime;
				GPSNetworkTime.SetOffset(remoteClock + rtt / 2 - GPSNetworkTime.timestamp);
			}
			return true;
		}
		return false;
	}
}
