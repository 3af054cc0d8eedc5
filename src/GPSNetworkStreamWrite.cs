/*
 * Builds one outgoing message as UTF-8 bytes: a header ending in "#", then each written value as
 * text, joined by "|". Each Write queues a byte chunk and adds its length to a running total, so
 * Serialize can allocate one array and copy the header and then the chunks in order. Serialize
 * empties the queue, so Clear is called to reset the total and write a fresh header before the
 * next message is built.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class GPSNetworkStreamWrite
{
    private byte[] headerBuffer;

    private Queue<byte[]> bufferQueue;

    private int bufferSize;

    public GPSNetworkStreamWrite(string header)
    {
        bufferQueue = new Queue<byte[]>(4);
        bufferSize = 0;

        // WriteHeader adds the header's length to bufferSize, so the header counts toward what
        // Serialize allocates.
        WriteHeader(header);
    }

    public virtual void Clear(string header)
    {
        bufferQueue.Clear();
        // The total is reset before WriteHeader adds the new header's length to it.
        bufferSize = 0;
        WriteHeader(header);
    }

    public virtual void WriteHeader(string header)
    {
        headerBuffer = Encoding.UTF8.GetBytes(header + "#");
        bufferSize += headerBuffer.Length;                
    }

    public virtual void Write(float value)
    {
        // Floats always carry four decimals and a point whatever the device's culture, e.g. 1.5f
        // becomes "1.5000".
        string str = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", value);
        Enqueue(str);
    }

    public virtual void Write(int value)
    {
        string str = string.Format("{0}", value);
        Enqueue(str);
    }

    public virtual void Write(bool value)
    {
        // Booleans go out as 1 or 0.
        string str = string.Format("{0}", value ? 1 : 0);
        Enqueue(str);
    }

    public virtual void Write(string value)
    {
        if (value == null)
        {
            value = string.Empty;
        }

        // A "|" goes out as "\p" (and a "\" as "\\"), so it cannot split the field; the reader
        // turns them back.
        Enqueue(value.Replace("\\", "\\\\").Replace("|", "\\p"));
    }

    public virtual void Write(UnityEngine.Vector3 value)
    {
        // The components share one field, separated by commas, e.g. (1, 2, 3) becomes
        // "1.0000,2.0000,3.0000".
        string str = string.Format(CultureInfo.InvariantCulture, "{0:0.0000},{1:0.0000},{2:0.0000}", value.x, value.y, value.z);
        Enqueue(str);
    }

    public virtual void Write(UnityEngine.Quaternion value)
    {
        string str = string.Format(CultureInfo.InvariantCulture, "{0:0.0000},{1:0.0000},{2:0.0000},{3:0.0000}", value.x, value.y, value.z, value.w);
        Enqueue(str);
    }

    protected virtual void Enqueue(string str)
    {
        // The separator goes before every value but the first, e.g. writing 1 and then true gives
        // "1|1" after the header.
        if (bufferQueue.Count > 0)
        {
            str = "|" + str;
        }

        byte[] buffer = Encoding.UTF8.GetBytes(str);
        bufferSize += buffer.Length;
        bufferQueue.Enqueue(buffer);
    }

    public virtual byte[] Serialize()
    {
        // The array is sized from the running total, which already counts the header and every
        // queued chunk with its separator.
        byte[] buffer = new byte[bufferSize];
        
        byte[] selectedBuffer;
        int offset = 0;

        // HEADER
        headerBuffer.CopyTo(buffer, offset);
        offset += headerBuffer.Length;

        while (bufferQueue.Count > 0)
        {
            selectedBuffer = bufferQueue.Dequeue();
            selectedBuffer.CopyTo(buffer, offset);
            offset += selectedBuffer.Length;
        }        

        return buffer;
    }
}
