// Part of the SQL Server stand-in (a host program that cannot run here, replaced for this project).
using System.Buffers.Binary;
using System.Numerics;
using System.Text;
using SqlServerStandIn.Engine;

namespace SqlServerStandIn.Tds;

/// <summary>Reads a request message: little-endian numbers, UCS-2 text, and the parameters of an RPC.</summary>
sealed class Reader(byte[] data)
{
    int at;

    public bool AtEnd => at >= data.Length;
    public byte Byte() => data[at++];
    public ushort UInt16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(at)); at += 2; return v; }
    public int Int32() { var v = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(at)); at += 4; return v; }
    public uint UInt32() => (uint)Int32();
    public long Int64() { var v = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(at)); at += 8; return v; }
    public byte[] Bytes(int count) { var v = data.AsSpan(at, count).ToArray(); at += count; return v; }
    public string Unicode(int chars) { var v = Encoding.Unicode.GetString(data, at, chars * 2); at += chars * 2; return v; }
    public string BVarChar() => Unicode(Byte());
    public string Rest() => Unicode((data.Length - at) / 2);

    /// <summary>Skips ALL_HEADERS (its total length counts itself); the transaction descriptor there is not checked.</summary>
    public void SkipAllHeaders() { int length = Int32(); at += length - 4; }

    /// <summary>An RPC request after ALL_HEADERS: the procedure's name or well-known id, option flags, parameters.</summary>
    public (string Procedure, List<RpcParameter> Parameters) Rpc()
    {
        ushort length = UInt16();
        // Only the well-known id 10, sp_executesql, is taken here; SQL Server also runs the other
        // well-known ids, such as sp_prepare and sp_execute.
        string procedure = length != 0xFFFF ? Unicode(length) : UInt16() switch
        {
            10 => "sp_executesql",
            var id => throw new SqlError(2812, $"Could not find stored procedure with id {id}: the stand-in runs only sp_executesql."),
        };
        // The option flags are skipped, so asking for recompilation or for no metadata has no
        // effect here, unlike in SQL Server.
        UInt16();
        var parameters = new List<RpcParameter>();
        while (!AtEnd)
        {
            string name = BVarChar();
            byte status = Byte();
            var (type, value) = TypedValue();
            // An input left to its default (fDefaultValue without fByRefValue) is as if not given.
            if ((status & 0x03) != 0x02) parameters.Add(new RpcParameter(name, type, value, (status & 0x01) != 0));
        }
        return (procedure, parameters);
    }

    /// <summary>TYPE_INFO and the value after it; null for NULL.</summary>
    (SqlType, object) TypedValue()
    {
        byte type = Byte();
        switch (type)
        {
            case 0x30: return (SqlType.TinyInt, Byte());
            case 0x34: return (SqlType.SmallInt, (short)UInt16());
            case 0x38: return (SqlType.Int, Int32());
            case 0x7F: return (SqlType.BigInt, Int64());
            case 0x26:
            {
                int size = Byte();
                var sqlType = size switch { 1 => SqlType.TinyInt, 2 => SqlType.SmallInt, 4 => SqlType.Int, _ => SqlType.BigInt };
                return (sqlType, Byte() switch { 0 => null, 1 => Byte(), 2 => (short)UInt16(), 4 => (object)Int32(), _ => Int64() });
            }
            case 0x32: return (SqlType.Bit, Byte() != 0);
            case 0x68: Byte(); return (SqlType.Bit, Byte() == 0 ? null : Byte() != 0);
            case 0x3B: return (SqlType.Real, BitConverter.Int32BitsToSingle(Int32()));
            case 0x3E: return (SqlType.Float, BitConverter.Int64BitsToDouble(Int64()));
            case 0x6D:
                return (Byte() == 4 ? SqlType.Real : SqlType.Float, Byte() switch
                {
                    0 => null, 4 => (object)BitConverter.Int32BitsToSingle(Int32()), _ => BitConverter.Int64BitsToDouble(Int64()),
                });
            case 0x3C: return (SqlType.Money, Money(8));
            // SMALLMONEY is typed as Money here and SMALLDATETIME as DateTime, where SQL Server
            // keeps the smaller types.
            case 0x7A: return (SqlType.Money, Money(4));
            case 0x6E: Byte(); return (SqlType.Money, Byte() switch { 0 => null, var n => Money(n) });
            case 0x6A or 0x6C:
            {
                Byte();
                byte precision = Byte(), scale = Byte();
                return (SqlType.Decimal(precision, scale), Byte() switch { 0 => null, var n => Decimal(n, scale) });
            }
            case 0x3D: return (SqlType.DateTime, DateTime(8));
            case 0x3A: return (SqlType.DateTime, DateTime(4));
            case 0x6F: Byte(); return (SqlType.DateTime, Byte() switch { 0 => null, var n => DateTime(n) });
            case 0x28: return (SqlType.Date, Byte() == 0 ? null : new DateTime(Days() * TimeSpan.TicksPerDay));
            // DATETIME2 is typed as DateTime with its scale dropped, where SQL Server keeps
            // datetime2 of that scale.
            case 0x2A:
            {
                byte scale = Byte();
                int length = Byte();
                if (length == 0) return (SqlType.DateTime, null);
                long time = 0;
                for (int i = 0; i < length - 3; i++) time |= (long)Byte() << (8 * i);
                return (SqlType.DateTime, new DateTime(time * (long)Math.Pow(10, 7 - scale) + Days() * TimeSpan.TicksPerDay));
            }
            case 0x24: Byte(); return (SqlType.UniqueIdentifier, Byte() == 0 ? null : new Guid(Bytes(16)));
            case 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD:
            {
                int max = UInt16();
                if (type != 0xA5 && type != 0xAD) Bytes(5);
                byte[] bytes = max == 0xFFFF ? Plp() : UInt16() switch { 0xFFFF => null, var n => Bytes(n) };
                bool unicode = type is 0xE7 or 0xEF;
                var kind = type switch
                {
                    0xE7 => SqlTypeKind.NVarChar, 0xEF => SqlTypeKind.NChar, 0xA7 => SqlTypeKind.VarChar,
                    0xAF => SqlTypeKind.Char, _ => SqlTypeKind.VarBinary,
                };
                return (new SqlType(kind, max == 0xFFFF ? -1 : unicode ? max / 2 : max), Decode(kind, bytes));
            }
            case 0x63 or 0x23 or 0x22:
            {
                Int32();
                if (type != 0x22) Bytes(5);
                var kind = type switch { 0x63 => SqlTypeKind.NVarChar, 0x23 => SqlTypeKind.VarChar, _ => SqlTypeKind.VarBinary };
                int length = Int32();
                return (new SqlType(kind, -1), Decode(kind, length == -1 ? null : Bytes(length)));
            }
            // TIME, DATETIMEOFFSET, XML, SQL_VARIANT and table-valued parameters end here with
            // error 8009, though SQL Server accepts them.
            default:
                throw new SqlError(8009, $"The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Data type 0x{type:X2} is unknown.");
        }
    }

    /// <summary>
    /// CHAR and VARCHAR bytes are read as Latin-1 whatever collation came with them; SQL Server
    /// uses that collation's code page.
    /// </summary>
    static object Decode(SqlTypeKind kind, byte[] bytes) => bytes == null ? null : kind switch
    {
        SqlTypeKind.NVarChar or SqlTypeKind.NChar => Encoding.Unicode.GetString(bytes),
        SqlTypeKind.VarChar or SqlTypeKind.Char => Encoding.Latin1.GetString(bytes),
        _ => bytes,
    };

    /// <summary>A PLP value: its total length (all ones for NULL), then chunks up to a zero-length one.</summary>
    byte[] Plp()
    {
        if (Int64() == -1) return null;
        var value = new MemoryStream();
        for (int n; (n = Int32()) != 0;) value.Write(Bytes(n));
        return value.ToArray();
    }

    decimal Money(int size) => (size == 4 ? Int32() : ((long)Int32() << 32 | UInt32())) / 10000m;

    /// <summary>DATETIME: days since 1900-01-01 and 1/300 s; SMALLDATETIME: days and minutes.</summary>
    DateTime DateTime(int size)
    {
        var day0 = new DateTime(1900, 1, 1);
        if (size == 4) return day0.AddDays(UInt16()).AddMinutes(UInt16());
        return day0.AddDays(Int32()).AddMilliseconds((int)(UInt32() / 0.3 + 0.5));
    }

    /// <summary>Days since 0001-01-01 in 3 bytes.</summary>
    int Days() => Byte() | Byte() << 8 | Byte() << 16;

    /// <summary>A sign byte (1 positive) and the unscaled value in the rest, little-endian.</summary>
    decimal Decimal(int length, byte scale)
    {
        bool negative = Byte() == 0;
        var mantissa = new BigInteger(Bytes(length - 1), isUnsigned: true);
        // Values over 96 bits or with a scale over 28 give error 8115 here, while SQL Server takes
        // up to 38 digits.
        if (mantissa >= BigInteger.One << 96 || scale > 28)
            throw new SqlError(8115, "Arithmetic overflow error converting numeric to data type numeric.");
        var bits = new byte[12];
        mantissa.TryWriteBytes(bits, out _, isUnsigned: true);
        return new decimal(BitConverter.ToInt32(bits, 0), BitConverter.ToInt32(bits, 4), BitConverter.ToInt32(bits, 8), negative, scale);
    }
}
