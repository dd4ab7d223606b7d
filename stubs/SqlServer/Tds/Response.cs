// Part of the SQL Server stand-in (a host program that cannot run here, replaced for this project).
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;
using SqlServerStandIn.Engine;

namespace SqlServerStandIn.Tds;

/// <summary>
/// A connection's responses: the tokens of one request, buffered until it is done. Before each DONE
/// it tells the client when the session's database or transaction changed (ENVCHANGE), as SQL
/// Server does, so the client's SqlTransaction and Database follow the session.
/// </summary>
sealed class Response(string serverName) : IResults
{
    /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, case/accent/kana/width flags, sort id 52.</summary>
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];

    readonly MemoryStream buffer = new();
    IReadOnlyList<ColumnInfo> columns;
    int lastDone = -1; // the status of the last DONE/DONEPROC while no token follows it
    ISqlSession session;
    string database;
    bool inTransaction;
    long transaction, transactions;

    /// <summary>Follows the session from its state now (after login or RESETCONNECTION, of which the client expects no ENVCHANGE).</summary>
    public void Track(ISqlSession session)
    {
        this.session = session;
        database = session.Database;
        inTransaction = session.InTransaction;
    }

    /// <summary>ENVCHANGE for what changed in the session: database (1), transaction begun (8) or ended (9 commit, 10 rollback).</summary>
    public void SyncState(byte endType = 9)
    {
        if (session == null) return;
        if (session.Database != database) { EnvChange(1, session.Database, database); database = session.Database; }
        if (session.InTransaction == inTransaction) return;
        inTransaction = !inTransaction;
        if (inTransaction) EnvChange(8, BitConverter.GetBytes(transaction = ++transactions), []);
        else EnvChange(endType, [], BitConverter.GetBytes(transaction));
    }

    public void Columns(IReadOnlyList<ColumnInfo> columns)
    {
        this.columns = columns;
        Token(0x81);
        Write((ushort)columns.Count);
        foreach (var column in columns)
        {
            Write(0);
            Write((ushort)(column.Nullable ? 1 : 0));
            TypeInfo(column.Type, column.Nullable);
            BVarChar(column.Name);
        }
    }

    public void Row(object[] values) => Whole(() =>
    {
        Token(0xD1);
        for (int i = 0; i < columns.Count; i++) Value(columns[i].Type, columns[i].Nullable, values[i]);
    });

    /// <summary>Writes a token whole or, when a value cannot be written, not at all.</summary>
    void Whole(Action write)
    {
        long start = buffer.Length;
        try { write(); }
        catch { buffer.SetLength(start); throw; }
    }

    public void Done(DoneKind kind, ushort curCmd, long? rowCount, bool error = false)
    {
        SyncState();
        int status = (rowCount.HasValue ? 0x10 : 0) | (error ? 0x02 : 0) | (kind == DoneKind.DoneInProc ? 0x01 : 0);
        WriteDone(kind == DoneKind.Done ? (byte)0xFD : kind == DoneKind.DoneProc ? (byte)0xFE : (byte)0xFF, (ushort)status, curCmd, rowCount ?? 0);
    }

    /// <summary>The answer to an ATTENTION: DONE with DONE_ATTN.</summary>
    public void AttentionDone() => WriteDone(0xFD, 0x20, 0, 0);

    void WriteDone(byte token, ushort status, ushort curCmd, long rowCount)
    {
        Token(token);
        int at = (int)buffer.Position;
        Write(status);
        Write(curCmd);
        Write(rowCount);
        if (token != 0xFF) lastDone = at;
    }

    public void ReturnStatus(int status)
    {
        Token(0x79);
        Write(status);
    }

    public void OutputParameter(int ordinal, string name, SqlType type, object value) => Whole(() =>
    {
        Token(0xAC);
        Write((ushort)ordinal);
        BVarChar(name.StartsWith('@') ? name : "@" + name);
        buffer.WriteByte(0x01);
        Write(0);
        Write((ushort)1);
        TypeInfo(type, true);
        Value(type, true, value);
    });

    public void Error(SqlError error) =>
        Message(0xAA, error.Number, error.State, error.Class, error.Message, error.Procedure, error.LineNumber);

    public void Info(int number, string message) => Message(0xAB, number, 1, 0, message, "", 0);

    /// <summary>An exception of the engine or of the request: ERROR (50000 class 16 unless SqlError) and DONE with DONE_ERROR.</summary>
    public void Fail(Exception e)
    {
        Error(e as SqlError ?? new SqlError(50000, e.Message));
        Done(DoneKind.Done, 0, null, error: true);
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        Token(0xE3);
        int start = BeginLength();
        buffer.WriteByte(type);
        BVarChar(newValue);
        BVarChar(oldValue);
        EndLength(start);
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        Token(0xE3);
        int start = BeginLength();
        buffer.WriteByte(type);
        buffer.WriteByte((byte)newValue.Length);
        buffer.Write(newValue);
        buffer.WriteByte((byte)oldValue.Length);
        buffer.Write(oldValue);
        EndLength(start);
    }

    /// <summary>LOGINACK: SQL interface, TDS 7.4, the program's name and version (major, minor, build in two bytes).</summary>
    public void LoginAck(Version version)
    {
        Token(0xAD);
        int start = BeginLength();
        buffer.Write([0x01, 0x74, 0x00, 0x00, 0x04]);
        BVarChar("Microsoft SQL Server");
        buffer.Write([(byte)version.Major, (byte)version.Minor, (byte)(version.Build >> 8), (byte)version.Build]);
        EndLength(start);
    }

    /// <summary>Sends the response, ended by a DONE unless it ends with a DONE or DONEPROC.</summary>
    public void Send(Packets packets)
    {
        if (lastDone < 0) Done(DoneKind.Done, 0, null);
        packets.Write(0x04, buffer.GetBuffer(), (int)buffer.Length);
        buffer.SetLength(0);
        if (buffer.Capacity > 1 << 20) buffer.Capacity = 0; // a pooled connection keeps no large buffer
        lastDone = -1;
    }

    /// <summary>Starts a token; a DONE before it is then not the last one and gets DONE_MORE.</summary>
    void Token(byte token)
    {
        if (lastDone >= 0) buffer.GetBuffer()[lastDone] |= 0x01;
        lastDone = -1;
        buffer.WriteByte(token);
    }

    void Message(byte token, int number, byte state, byte @class, string text, string procedure, int line)
    {
        Token(token);
        int start = BeginLength();
        Write(number);
        buffer.WriteByte(state);
        buffer.WriteByte(@class);
        Write((ushort)text.Length);
        buffer.Write(Encoding.Unicode.GetBytes(text));
        BVarChar(serverName);
        BVarChar(procedure ?? "");
        Write(line);
        EndLength(start);
    }

    int BeginLength()
    {
        Write((ushort)0);
        return (int)buffer.Position;
    }

    void EndLength(int start) =>
        BinaryPrimitives.WriteUInt16LittleEndian(buffer.GetBuffer().AsSpan(start - 2), (ushort)(buffer.Position - start));

    void Write(ushort v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, v); buffer.Write(b); }
    void Write(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); buffer.Write(b); }
    void Write(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); buffer.Write(b); }

    void BVarChar(string s)
    {
        buffer.WriteByte((byte)s.Length);
        buffer.Write(Encoding.Unicode.GetBytes(s));
    }

    /// <summary>
    /// The TDS type of a SqlType and its size: fixed size, max bytes, or 0xFFFF for PLP (max). A column
    /// that is not nullable has the fixed-length type where there is one, as the client expects.
    /// </summary>
    static (byte Type, int Size) Wire(SqlType t, bool nullable)
    {
        var wire = Wire(t);
        byte fixedType = nullable ? (byte)0 : (byte)(t.Kind switch
        {
            SqlTypeKind.Bit => 0x32, SqlTypeKind.TinyInt => 0x30, SqlTypeKind.SmallInt => 0x34, SqlTypeKind.Int => 0x38,
            SqlTypeKind.BigInt => 0x7F, SqlTypeKind.Real => 0x3B, SqlTypeKind.Float => 0x3E, SqlTypeKind.Money => 0x3C,
            SqlTypeKind.DateTime => 0x3D, _ => 0,
        });
        return fixedType == 0 ? wire : (fixedType, wire.Size);
    }

    static bool IsFixed(byte type) => type is 0x32 or 0x30 or 0x34 or 0x38 or 0x7F or 0x3B or 0x3E or 0x3C or 0x3D;

    static (byte Type, int Size) Wire(SqlType t) => t.Kind switch
    {
        SqlTypeKind.Bit => (0x68, 1),
        SqlTypeKind.TinyInt => (0x26, 1),
        SqlTypeKind.SmallInt => (0x26, 2),
        SqlTypeKind.Int => (0x26, 4),
        SqlTypeKind.BigInt => (0x26, 8),
        SqlTypeKind.Real => (0x6D, 4),
        SqlTypeKind.Float => (0x6D, 8),
        SqlTypeKind.Decimal => (0x6A, Precision(t) switch { <= 9 => 5, <= 19 => 9, <= 28 => 13, _ => 17 }),
        SqlTypeKind.Money => (0x6E, 8),
        SqlTypeKind.DateTime => (0x6F, 8),
        SqlTypeKind.Date => (0x28, 3),
        SqlTypeKind.UniqueIdentifier => (0x24, 16),
        SqlTypeKind.NVarChar => (0xE7, Var(t, 2)),
        SqlTypeKind.NChar => Var(t, 2) == 0xFFFF ? ((byte)0xE7, 0xFFFF) : ((byte)0xEF, Var(t, 2)),
        SqlTypeKind.VarChar => (0xA7, Var(t, 1)),
        SqlTypeKind.Char => Var(t, 1) == 0xFFFF ? ((byte)0xA7, 0xFFFF) : ((byte)0xAF, Var(t, 1)),
        _ => (0xA5, Var(t, 1)),
    };

    static int Var(SqlType t, int bytesPerChar) =>
        t.Length <= 0 || t.Length * bytesPerChar > 8000 ? 0xFFFF : t.Length * bytesPerChar;

    static byte Precision(SqlType t) => t.Precision == 0 ? (byte)18 : t.Precision;

    void TypeInfo(SqlType t, bool nullable)
    {
        var (type, size) = Wire(t, nullable);
        buffer.WriteByte(type);
        switch (type)
        {
            case var _ when type == 0x28 || IsFixed(type): break;
            case 0x6A: buffer.Write([(byte)size, Precision(t), t.Scale]); break;
            case 0xE7 or 0xEF or 0xA7 or 0xAF: Write((ushort)size); buffer.Write(Collation); break;
            case 0xA5: Write((ushort)size); break;
            default: buffer.WriteByte((byte)size); break;
        }
    }

    void Value(SqlType t, bool nullable, object v)
    {
        if (v is DBNull) v = null;
        var (type, size) = Wire(t, nullable);
        if (type is 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5)
        {
            byte[] bytes = v == null ? null : t.Kind switch
            {
                SqlTypeKind.VarBinary => (byte[])v,
                SqlTypeKind.NVarChar or SqlTypeKind.NChar => Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture)),
                _ => Encoding.Latin1.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture)),
            };
            if (size == 0xFFFF && bytes == null) Write(-1L);
            else if (size == 0xFFFF)
            {
                // PLP: the total length, one chunk, the terminating empty chunk.
                Write((long)bytes.Length);
                if (bytes.Length > 0) { Write(bytes.Length); buffer.Write(bytes); }
                Write(0);
            }
            else if (bytes == null) Write((ushort)0xFFFF);
            else if (bytes.Length > 8000) throw new SqlError(8152, "String or binary data would be truncated.");
            else { Write((ushort)bytes.Length); buffer.Write(bytes); }
            return;
        }
        if (v == null && IsFixed(type)) throw new SqlError(50000, "The engine gave NULL for a column it declared not nullable.");
        if (v == null) { buffer.WriteByte(0); return; }
        if (!IsFixed(type)) buffer.WriteByte((byte)size);
        switch (t.Kind)
        {
            case SqlTypeKind.Bit: buffer.WriteByte(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
            case SqlTypeKind.TinyInt: buffer.WriteByte(Convert.ToByte(v)); break;
            case SqlTypeKind.SmallInt: Write((ushort)Convert.ToInt16(v)); break;
            case SqlTypeKind.Int: Write(Convert.ToInt32(v)); break;
            case SqlTypeKind.BigInt: Write(Convert.ToInt64(v)); break;
            case SqlTypeKind.Real: Write(BitConverter.SingleToInt32Bits(Convert.ToSingle(v))); break;
            case SqlTypeKind.Float: Write(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); break;
            case SqlTypeKind.Decimal: DecimalValue(Convert.ToDecimal(v), t.Scale, size - 1); break;
            case SqlTypeKind.Money:
                long money = (long)Math.Round(Convert.ToDecimal(v) * 10000, MidpointRounding.AwayFromZero);
                Write((int)(money >> 32));
                Write((int)money);
                break;
            case SqlTypeKind.DateTime:
                // Days since 1900-01-01 and the time in 1/300 s, rounded as SQL Server does.
                var d = Convert.ToDateTime(v);
                long ticks = (d.TimeOfDay.Ticks * 3 + 50000) / 100000;
                int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                if (ticks == 300L * 86400) { days++; ticks = 0; }
                Write(days);
                Write((int)ticks);
                break;
            case SqlTypeKind.Date:
                int day = (int)(Convert.ToDateTime(v).Ticks / TimeSpan.TicksPerDay);
                buffer.Write([(byte)day, (byte)(day >> 8), (byte)(day >> 16)]);
                break;
            default: buffer.Write((v is Guid g ? g : Guid.Parse(Convert.ToString(v, CultureInfo.InvariantCulture))).ToByteArray()); break;
        }
    }

    /// <summary>A sign byte (1 positive) and the value unscaled by the column's scale, little-endian in length bytes.</summary>
    void DecimalValue(decimal value, byte scale, int length)
    {
        value = Math.Round(value, Math.Min((int)scale, 28), MidpointRounding.AwayFromZero);
        int[] bits = decimal.GetBits(value);
        var mantissa = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0])
            * BigInteger.Pow(10, scale - ((bits[3] >> 16) & 0xFF));
        var bytes = new byte[length];
        if (!mantissa.TryWriteBytes(bytes, out _, isUnsigned: true))
            throw new SqlError(8115, "Arithmetic overflow error converting numeric to data type numeric.");
        buffer.WriteByte(value < 0 ? (byte)0 : (byte)1);
        buffer.Write(bytes);
    }
}
