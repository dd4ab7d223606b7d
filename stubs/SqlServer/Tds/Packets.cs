// Part of the SQL Server stand-in (a host program that cannot run here, replaced for this project).
using System.Buffers.Binary;

namespace SqlServerStandIn.Tds;

/// <summary>
/// A connection's TDS packets: each piece of a message follows an 8-byte header (type, status,
/// big-endian length with the header, SPID, packet id, window); status bit 0x01 ends a message.
/// </summary>
sealed class Packets(Stream stream, ushort spid)
{
    /// <summary>The size of the packets written, header included: 4096 until LOGIN7 asks for another.</summary>
    public int Size = 4096;

    /// <summary>Reads a whole message, with the status of its first packet; false when the client has closed.</summary>
    public bool Read(out byte type, out byte status, out byte[] data)
    {
        type = status = 0;
        data = null;
        var header = new byte[8];
        var message = new MemoryStream();
        for (bool first = true; ; first = false)
        {
            int got = stream.ReadAtLeast(header, 8, throwOnEndOfStream: false);
            if (got == 0 && first) return false;
            if (got < 8) throw new EndOfStreamException();
            if (first) { type = header[0]; status = header[1]; }
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            if (length < 8) throw new InvalidDataException($"packet length {length}");
            var body = new byte[length - 8];
            stream.ReadExactly(body);
            message.Write(body);
            if ((header[1] & 0x01) != 0) break;
        }
        data = message.ToArray();
        return true;
    }

    /// <summary>Writes a message, split into packets of Size bytes.</summary>
    public void Write(byte type, byte[] data, int count)
    {
        int chunk = Size - 8, packets = Math.Max(1, (count + chunk - 1) / chunk);
        var output = new byte[count + 8 * packets];
        int at = 0;
        for (int i = 0; i < packets; i++)
        {
            int n = Math.Min(chunk, count - i * chunk);
            output[at] = type;
            output[at + 1] = (byte)(i == packets - 1 ? 0x01 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(output.AsSpan(at + 2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(output.AsSpan(at + 4), spid);
            output[at + 6] = (byte)(i + 1);
            Buffer.BlockCopy(data, i * chunk, output, at + 8, n);
            at += n + 8;
        }
        stream.Write(output, 0, at);
    }
}
