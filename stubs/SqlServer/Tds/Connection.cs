// Part of the SQL Server stand-in (a host program that cannot run here, replaced for this project).
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using SqlServerStandIn.Engine;

namespace SqlServerStandIn.Tds;

/// <summary>One client connection: PRELOGIN and LOGIN7, then requests one at a time until the client closes.</summary>
sealed class Connection
{
    const byte SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;

    readonly ISqlEngine engine;
    readonly TcpClient client;
    readonly int id;
    readonly Packets packets;
    readonly Response response;
    ISqlSession session;

    public Connection(ISqlEngine engine, TcpClient client, int id)
    {
        this.engine = engine;
        this.client = client;
        this.id = id;
        client.NoDelay = true;
        packets = new Packets(client.GetStream(), (ushort)(50 + id % 30000));
        response = new Response(engine.ServerName);
    }

    public void Serve()
    {
        Console.Error.WriteLine($"connection {id} from {client.Client.RemoteEndPoint} opened");
        try
        {
            if (Login()) while (packets.Read(out byte type, out byte status, out byte[] data)) Request(type, status, data);
        }
        catch (Exception e) when (e is IOException or SocketException) { }
        catch (Exception e) { Log(e); }
        finally
        {
            try { session?.Dispose(); } catch (Exception e) { Log(e); }
            client.Close();
            Console.Error.WriteLine($"connection {id} closed");
        }
    }

    void Log(Exception e) =>
        Console.Error.WriteLine($"connection {id}: {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");

    /// <summary>Answers PRELOGIN (no encryption) and LOGIN7; false when the login failed or the client left.</summary>
    bool Login()
    {
        if (!packets.Read(out byte type, out _, out byte[] data)) return false;
        if (type == PreLogin)
        {
            // Options VERSION and ENCRYPTION (0x02, not supported), then the terminator.
            var v = engine.Version;
            byte[] answer = [0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF,
                (byte)v.Major, (byte)v.Minor, (byte)(v.Build >> 8), (byte)v.Build, 0, 0, 0x02];
            packets.Write(0x04, answer, answer.Length);
            if (!packets.Read(out type, out _, out data)) return false;
        }
        if (type != Login7) throw new InvalidDataException($"packet type 0x{type:X2} where LOGIN7 was expected");

        int requested = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(8));
        int packetSize = requested == 0 ? 4096 : Math.Clamp(requested, 512, 32767);
        string user = Field(data, 40, false), password = Field(data, 44, true), database = Field(data, 68, false);

        ISqlSession opened = null;
        if (engine.CheckLogin(user, password))
        {
            try { opened = engine.OpenSession(database); }
            catch (Exception e)
            {
                if (e is not SqlError) Log(e);
                response.Error(e as SqlError ?? new SqlError(50000, e.Message));
            }
        }
        if (opened == null)
        {
            response.Error(new SqlError(18456, $"Login failed for user '{user}'.", 14, 1));
            response.Done(DoneKind.Done, 0, null, error: true);
            response.Send(packets);
            return false;
        }
        session = opened;
        response.Track(session);
        response.EnvChange(1, session.Database, "master");
        response.EnvChange(7, Response.Collation, []);
        response.EnvChange(2, "us_english", "");
        response.LoginAck(engine.Version);
        response.EnvChange(4, packetSize.ToString(), "4096");
        response.Done(DoneKind.Done, 0, null);
        response.Send(packets);
        packets.Size = packetSize;
        return true;
    }

    /// <summary>
    /// A LOGIN7 string from its offset and length in characters at position at; the password's bytes
    /// are XORed with 0xA5 after their nibbles were swapped.
    /// </summary>
    static string Field(byte[] data, int at, bool password)
    {
        int offset = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(at));
        var bytes = data.AsSpan(offset, BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(at + 2)) * 2).ToArray();
        if (password)
            for (int i = 0; i < bytes.Length; i++) { int b = bytes[i] ^ 0xA5; bytes[i] = (byte)(b << 4 | b >> 4); }
        return Encoding.Unicode.GetString(bytes);
    }

    void Request(byte type, byte status, byte[] data)
    {
        // A cancel or timeout: the response of the request was sent whole, and the client waits for DONE_ATTN.
        if (type == Attention)
        {
            response.AttentionDone();
            response.Send(packets);
            return;
        }
        try
        {
            if ((status & 0x08) != 0)
            {
                session.Reset();
                response.Track(session);
            }
            var reader = new Reader(data);
            switch (type)
            {
                case SqlBatch:
                    reader.SkipAllHeaders();
                    session.ExecuteBatch(reader.Rest(), response);
                    break;
                case Rpc:
                    reader.SkipAllHeaders();
                    var (procedure, parameters) = reader.Rpc();
                    session.ExecuteRpc(procedure, parameters, response);
                    break;
                case TransactionManager:
                    reader.SkipAllHeaders();
                    Transaction(reader);
                    break;
                default:
                    throw new SqlError(50000, $"Requests of TDS packet type 0x{type:X2} are not supported by the stand-in.");
            }
        }
        catch (Exception e)
        {
            if (e is not SqlError) Log(e);
            response.Fail(e);
        }
        response.Send(packets);
    }

    /// <summary>
    /// TM_BEGIN_XACT (5): isolation level, name. TM_COMMIT_XACT (7) and TM_ROLLBACK_XACT (8): name, flags
    /// (0x01 begins a new transaction: isolation level, name follow). The ENVCHANGEs come from Response.SyncState.
    /// </summary>
    void Transaction(Reader reader)
    {
        ushort request = reader.UInt16();
        if (request == 5)
        {
            session.BeginTransaction();
            return;
        }
        if (request is not (7 or 8))
            throw new SqlError(50000, $"Transaction manager request {request} is not supported: the stand-in has no distributed transactions.");
        if (reader.BVarChar().Length > 0)
            throw new SqlError(50000, "Named transactions and savepoints are not supported by the stand-in.");
        bool beginNew = (reader.Byte() & 0x01) != 0;
        if (request == 7) session.CommitTransaction();
        else session.RollbackTransaction();
        response.SyncState(request == 7 ? (byte)9 : (byte)10);
        if (beginNew) session.BeginTransaction();
    }
}
