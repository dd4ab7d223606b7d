// Stand-in for the SnmpSharpNet library, which no package registry serves. It holds only the
// members the collection service calls to send an alert as an SNMPv1 trap: object identifiers,
// octet strings, IP addresses, a variable binding list, and a trap agent that BER-encodes the
// Trap-PDU (RFC 1157) and sends it over UDP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SnmpSharpNet
{
    /// <summary>A value that can be BER-encoded (tag, length, contents).</summary>
    public abstract class AsnType
    {
        internal abstract void Encode(MemoryStream buffer);

        internal static void EncodeHeader(MemoryStream buffer, byte tag, int length)
        {
            buffer.WriteByte(tag);
            if (length < 0x80)
            {
                buffer.WriteByte((byte)length);
                return;
            }
            List<byte> bytes = new List<byte>();
            for (int l = length; l > 0; l >>= 8)
                bytes.Insert(0, (byte)(l & 0xFF));
            buffer.WriteByte((byte)(0x80 | bytes.Count));
            buffer.Write(bytes.ToArray(), 0, bytes.Count);
        }

        internal static void EncodeValue(MemoryStream buffer, byte tag, byte[] contents)
        {
            EncodeHeader(buffer, tag, contents.Length);
            buffer.Write(contents, 0, contents.Length);
        }

        /// <summary>A two's complement integer in as few bytes as possible.</summary>
        internal static byte[] IntegerBytes(long value)
        {
            List<byte> bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            } while (value != 0 && value != -1);
            if (value == 0 && (bytes[0] & 0x80) != 0)
                bytes.Insert(0, 0);
            if (value == -1 && (bytes[0] & 0x80) == 0)
                bytes.Insert(0, 0xFF);
            return bytes.ToArray();
        }
    }

    /// <summary>An object identifier such as 1.3.6.1.4.1.24117.</summary>
    public class Oid : AsnType
    {
        private uint[] arcs = new uint[0];

        public Oid()
        {
        }

        public Oid(string value)
        {
            Set(value);
        }

        public void Set(string value)
        {
            string[] parts = value.Trim('.').Split('.');
            arcs = new uint[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                arcs[i] = UInt32.Parse(parts[i]);
        }

        public void Reset()
        {
            arcs = new uint[0];
        }

        /// <summary>A copy, so that a binding keeps its identifier when this one is set again.</summary>
        internal Oid Copy()
        {
            return new Oid() { arcs = (uint[])arcs.Clone() };
        }

        public override string ToString()
        {
            return String.Join(".", Array.ConvertAll(arcs, a => a.ToString()));
        }

        internal override void Encode(MemoryStream buffer)
        {
            if (arcs.Length < 2)
                throw new ArgumentException("An object identifier needs at least two arcs.");
            MemoryStream contents = new MemoryStream();
            contents.WriteByte((byte)(arcs[0] * 40 + arcs[1]));
            for (int i = 2; i < arcs.Length; i++)
            {
                List<byte> bytes = new List<byte>();
                uint arc = arcs[i];
                bytes.Insert(0, (byte)(arc & 0x7F));
                for (arc >>= 7; arc > 0; arc >>= 7)
                    bytes.Insert(0, (byte)(0x80 | (arc & 0x7F)));
                contents.Write(bytes.ToArray(), 0, bytes.Count);
            }
            EncodeValue(buffer, 0x06, contents.ToArray());
        }
    }

    /// <summary>A string sent as its UTF-8 bytes.</summary>
    public class OctetString : AsnType
    {
        private readonly byte[] data;

        public OctetString(string value)
        {
            data = Encoding.UTF8.GetBytes(value ?? "");
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(data);
        }

        internal override void Encode(MemoryStream buffer)
        {
            EncodeValue(buffer, 0x04, data);
        }
    }

    /// <summary>An IPv4 address, given as a dotted address or a host name to resolve.</summary>
    public class IpAddress : AsnType
    {
        private readonly IPAddress address;

        public IpAddress(string value)
        {
            IPAddress parsed;
            if (!IPAddress.TryParse(value, out parsed) || parsed.AddressFamily != AddressFamily.InterNetwork)
            {
                parsed = Array.Find(Dns.GetHostAddresses(value), a => a.AddressFamily == AddressFamily.InterNetwork);
                if (parsed == null)
                    throw new ArgumentException("No IPv4 address for " + value);
            }
            address = parsed;
        }

        internal IPAddress Address { get { return address; } }

        public override string ToString()
        {
            return address.ToString();
        }

        internal override void Encode(MemoryStream buffer)
        {
            EncodeValue(buffer, 0x40, address.GetAddressBytes());
        }
    }

    /// <summary>The variable bindings of a PDU, in the order they were added.</summary>
    public class VbCollection
    {
        private readonly List<KeyValuePair<Oid, AsnType>> bindings = new List<KeyValuePair<Oid, AsnType>>();

        public int Count { get { return bindings.Count; } }

        public void Add(Oid oid, AsnType value)
        {
            bindings.Add(new KeyValuePair<Oid, AsnType>(oid.Copy(), value));
        }

        internal void Encode(MemoryStream buffer)
        {
            MemoryStream list = new MemoryStream();
            foreach (KeyValuePair<Oid, AsnType> vb in bindings)
            {
                MemoryStream one = new MemoryStream();
                vb.Key.Encode(one);
                vb.Value.Encode(one);
                AsnType.EncodeValue(list, 0x30, one.ToArray());
            }
            AsnType.EncodeValue(buffer, 0x30, list.ToArray());
        }
    }

    /// <summary>The generic trap codes of SNMPv1.</summary>
    public enum SnmpV1TrapGenericErrorCode
    {
        ColdStart = 0,
        WarmStart = 1,
        LinkDown = 2,
        LinkUp = 3,
        AuthenticationFailure = 4,
        EgpNeighborLoss = 5,
        EnterpriseSpecific = 6
    }

    /// <summary>Sends SNMPv1 traps.</summary>
    public class TrapAgent
    {
        /// <summary>The whole message: version 0, the community, and the Trap-PDU.</summary>
        public static byte[] EncodeV1Trap(string community, Oid enterprise, IpAddress agentAddress,
                                          SnmpV1TrapGenericErrorCode generic, int specific, uint timeStamp, VbCollection bindings)
        {
            MemoryStream pdu = new MemoryStream();
            enterprise.Encode(pdu);
            agentAddress.Encode(pdu);
            AsnType.EncodeValue(pdu, 0x02, AsnType.IntegerBytes((int)generic));
            AsnType.EncodeValue(pdu, 0x02, AsnType.IntegerBytes(specific));
            AsnType.EncodeValue(pdu, 0x43, AsnType.IntegerBytes(timeStamp));
            bindings.Encode(pdu);

            MemoryStream message = new MemoryStream();
            AsnType.EncodeValue(message, 0x02, AsnType.IntegerBytes(0));
            new OctetString(community).Encode(message);
            AsnType.EncodeValue(message, 0xA4, pdu.ToArray());

            MemoryStream whole = new MemoryStream();
            AsnType.EncodeValue(whole, 0x30, message.ToArray());
            return whole.ToArray();
        }

        public void SendV1Trap(IpAddress receiver, int receiverPort, string community, Oid enterprise, IpAddress agentAddress,
                               SnmpV1TrapGenericErrorCode generic, int specific, uint timeStamp, VbCollection bindings)
        {
            byte[] packet = EncodeV1Trap(community, enterprise, agentAddress, generic, specific, timeStamp, bindings);
            using (UdpClient udp = new UdpClient(AddressFamily.InterNetwork))
                udp.Send(packet, packet.Length, new IPEndPoint(receiver.Address, receiverPort));
        }
    }
}
