/*
 * Walks a byte array with one cursor: ReadInt32 takes four little-endian bytes, ReadBytes takes an
 * int32 length and then that many bytes, and ReadString decodes those bytes as UTF-8.
 */
using System;
using System.Buffers.Binary;
using System.Text;

/// <summary>
/// Reads one received message: little-endian ints, and strings and byte blocks each led by an
/// int32 length.
/// </summary>
public class BufferReader
{
    byte[] m_data;
    int m_pos = 0;

    public BufferReader(byte[] data)
    {
        // A null message reads as empty, so every read on it throws.
        m_data = data ?? new byte[0];
    }

    public int ReadInt32()
    {
        Check(4);
        int value = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(m_data, m_pos, 4));
        m_pos += 4;
        return value;
    }

    public byte[] ReadBytes()
    {
        int len = ReadInt32();
        Check(len);
        byte[] ret = new byte[len];
        Array.Copy(m_data, m_pos, ret, 0, len);
        m_pos += len;
        return ret;
    }

    public string ReadString()
    {
        return Encoding.UTF8.GetString(ReadBytes());
    }

    void Check(int len)
    {
        // Runs before the cursor moves, so a failed read leaves m_pos where it was, and a negative
        // length prefix also fails; e.g. 03 00 00 00 followed by three bytes reads them and
        // advances m_pos by 7.
        if (len < 0 || m_pos + len > m_data.Length)
        {
            throw new IndexOutOfRangeException("BufferReader: read past the end of the message");
        }
    }
}
