/*
 * Decodes a payload from the matching writer: UTF-8 text whose part before the first '#' is the
 * header and whose rest is '|'-separated fields. Deserialize queues those fields and each Read
 * overload dequeues the next one, so callers must read in the order the sender wrote. An exhausted
 * queue yields a default value, and a numeric field that fails to parse becomes 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

public class GPSNetworkStreamRead
{
	public string header { get; private set; }
	/// <summary>
	/// Null until Deserialize runs, so the parameterless constructor must be followed by
	/// Deserialize before any Read.
	/// </summary>
	private Queue<string> readerQueue;
	
	public GPSNetworkStreamRead ()
	{
	}
	
	public GPSNetworkStreamRead (byte[] data)
	{
		this.Deserialize(data);
	}
	
	////	VALUES	////

	public virtual void Read(out float value)
	{
		if(this.readerQueue.Count == 0) {
			value = 0;
			return;
		}

		string current = this.readerQueue.Dequeue();
		// InvariantCulture makes "1.5" parse the same on devices whose locale uses a comma as the
		// decimal separator.
		if(!float.TryParse(current, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
			value = 0;
		}
	}

	public virtual void Read(out int value)
	{
		if(this.readerQueue.Count == 0) {
			value = 0;
			return;
		}
		string current = this.readerQueue.Dequeue();
		if(!int.TryParse(current, out value)) {
			value = 0;
		}
	}

	public virtual void Read(out bool value)
	{
		int v;
		if(this.readerQueue.Count == 0) {
			v = 0;
		}
		else {
			string current = this.readerQueue.Dequeue();
			if(!int.TryParse(current, out v)) {
				v=0;
			}
		}
		// Only a field that parses to exactly 1 gives true.
		value = (v==1);
	}

	public virtual void Read(out string value)
	{
		if(this.readerQueue.Count == 0) {
			value = string.Empty;
			return;
		}
		// "\p" and "\\" are the writer's escapes for "|" and "\".
		value = Regex.Replace(this.readerQueue.Dequeue(), @"\\(.)", m => (m.Groups[1].Value == "p" ? "|" : m.Groups[1].Value));
	}

	public virtual void Read(out Vector3 value)
	{

		if(this.readerQueue.Count == 0) {
			value = Vector3.zero;
			return;
		}

		string current = this.readerQueue.Dequeue();
		// Components are comma-separated in x, y, z order; the invariant culture keeps those
		// commas from clashing with decimal separators.
		string[] xyz = current.Split(',');

		value = new Vector3();
		if(!float.TryParse(xyz[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value.x)) {
			value.x = 0;
		}
		if(!float.TryParse(xyz[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value.y)) {
			value.y = 0;
		}
		if(!float.TryParse(xyz[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value.z)) {
			value.z = 0;
		}
	}
	
	public virtual void Read(out Quaternion value)
	{
		
		if(this.readerQueue.Count == 0) {
			value = Quaternion.identity;
			return;
		}		

		string current = this.readerQueue.Dequeue();
		string[] xyzw = current.Split(',');
		
		value = new Quaternion();
		if(!float.TryParse(xyzw[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value.x)) {
			value.x = 0;
		}
		if(!float.TryParse(xyzw[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value.y)) {
			value.y = 0;
		}
		if(!float.TryParse(xyzw[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value.z)) {
			value.z = 0;
		}
		if(!float.TryParse(xyzw[3], NumberStyles.Float, CultureInfo.InvariantCulture, out value.w)) {
			value.w = 0;
		}
	}

	////	SERIALIZATION / READ WRITE	////
	
	public virtual void Deserialize (byte[] data)
	{
		string message = Encoding.UTF8.GetString(data);
		
		// For "GPS_READY#abc|1.5", the header is "GPS_READY" and the queue holds "abc" then "1.5".
		int headerIndex = message.IndexOf("#");
		this.header = message.Substring(0, headerIndex);
		message = message.Remove(0, headerIndex+1);
		
		// Pipes inside strings travel as the escape undone in Read(out string), so splitting on
		// every '|' gives one field per written value.
		string[] values = message.Split("|".ToCharArray());
		if(this.readerQueue != null) {
			this.readerQueue.Clear();
		}
		
		this.readerQueue = new Queue<string>(values);
	}
}
