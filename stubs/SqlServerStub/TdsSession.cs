// Stand-in for SQL Server written for this project: one client connection. It answers the TDS 7.4
// requests that System.Data.SqlClient sends for LANBERIO's calls (login, SQL batches, sp_executesql
// RPCs, transactions) and runs their SQL on its own SQLite connection; @@IDENTITY reads SQLite's
// last_insert_rowid(). No TLS, MARS, attention, bulk copy or output parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
    /// <summary>
    /// TDS conversation of one client connection
    /// </summary>
    internal sealed class TdsSession : IDisposable
    {
        private static readonly byte[] m_abCollation = { 0x09, 0x04, 0xd0, 0x00, 0x34 };
        private static readonly DateTime m_dtBase = new DateTime(1900, 1, 1);
        private readonly NetworkStream m_stream;
        private readonly SqliteConnection m_con;
        /// <summary>
        /// Descriptor of the open transaction
        /// </summary>
        private long m_nTransaction;

        public TdsSession(NetworkStream stream, string strDatabase)
        {
            m_stream = stream;
            m_con = new SqliteConnection("Data Source=" + strDatabase);
            m_con.Open();
        }

        public void Dispose()
        {
            m_con.Dispose();
        }

        /// <summary>
        /// Answers requests until the client closes the connection
        /// </summary>
        public void Run()
        {
            byte nType;
            byte[] abRequest;
            while ((abRequest = ReadMessage(out nType)) != null)
            {
                BinaryReader r = new BinaryReader(new MemoryStream(abRequest), Encoding.Unicode);
                MemoryStream ms = new MemoryStream();
                BinaryWriter w = new BinaryWriter(ms, Encoding.Unicode);
                switch (nType)
                {
                    case 0x12:
                        // PRELOGIN: version, and encryption not supported.
                        w.Write(new byte[] { 0x00, 0x00, 0x0b, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xff, 0x0f, 0x00, 0x07, 0xd0, 0x00, 0x00, 0x02 });
                        break;
                    // The login record is never read, so the user, password and database named
                    // there change nothing and every connection works on the server's one SQLite
                    // file; the reply holds only the collation change and the acknowledgement,
                    // where SQL Server also reports database, language and packet size changes.
                    case 0x10:
                        // LOGIN7: any login is taken.
                        WriteEnvChange(w, 7, m_abCollation, new byte[0]);
                        MemoryStream msAck = new MemoryStream();
                        BinaryWriter wAck = new BinaryWriter(msAck, Encoding.Unicode);
                        wAck.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
                        WriteBVarChar(wAck, "SqlServerStub");
                        wAck.Write(new byte[] { 0x0f, 0x00, 0x07, 0xd0 });
                        WriteToken(w, 0xad, msAck.ToArray());
                        WriteDone(w, 0, 0, 0);
                        break;
                    case 0x01:
                        SkipAllHeaders(r);
                        Execute(w, Encoding.Unicode.GetString(abRequest, (int)r.BaseStream.Position, abRequest.Length - (int)r.BaseStream.Position), new List<SqliteParameter>());
                        break;
                    case 0x03:
                        ExecuteRpc(r, w);
                        break;
                    case 0x0E:
                        SkipAllHeaders(r);
                        Transact(w, r.ReadUInt16());
                        break;
                    // Any other request type, an attention included, throws out of Run and so ends
                    // the connection with no reply, where SQL Server acknowledges an attention and
                    // keeps the connection open.
                    default:
                        throw new NotSupportedException("TDS packet type " + nType);
                }
                Send(ms.ToArray());
            }
        }

        #region Packets
        /// <summary>
        /// Reads one request, joined from its packets; null when the client has gone
        /// </summary>
        private byte[] ReadMessage(out byte nType)
        {
            MemoryStream ms = new MemoryStream();
            byte[] abHeader = new byte[8];
            nType = 0;
            do
            {
                if (!ReadFully(abHeader))
                {
                    return null;
                }
                nType = abHeader[0];
                byte[] abData = new byte[(abHeader[2] << 8 | abHeader[3]) - 8];
                if (!ReadFully(abData))
                {
                    return null;
                }
                ms.Write(abData, 0, abData.Length);
            }
            while ((abHeader[1] & 0x01) == 0);

            return ms.ToArray();
        }

        private bool ReadFully(byte[] abData)
        {
            for (int nRead = 0, n; nRead < abData.Length; nRead += n)
            {
                n = m_stream.Read(abData, nRead, abData.Length - nRead);
                if (n <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends a reply (type 4) in packets of at most 4096 bytes
        /// </summary>
        private void Send(byte[] abData)
        {
            int nOffset = 0;
            do
            {
                // The packet size stays 4096 whatever size the client asked for at login, unlike
                // SQL Server, which uses the negotiated size.
                int nLength = Math.Min(4096 - 8, abData.Length - nOffset);
                byte[] abPacket = new byte[nLength + 8];
                abPacket[0] = 0x04;
                abPacket[1] = (byte)(nOffset + nLength == abData.Length ? 0x01 : 0x00);
                abPacket[2] = (byte)(abPacket.Length >> 8);
                abPacket[3] = (byte)abPacket.Length;
                abPacket[6] = 1;
                Buffer.BlockCopy(abData, nOffset, abPacket, 8, nLength);
                m_stream.Write(abPacket, 0, abPacket.Length);
                nOffset += nLength;
            }
            while (nOffset < abData.Length);
        }

        private static void SkipAllHeaders(BinaryReader r)
        {
            r.BaseStream.Position = r.ReadUInt32();
        }
        #endregion

        #region Requests
        /// <summary>
        /// sp_executesql: the statement, the declarations, then the values bound by name
        /// </summary>
        private void ExecuteRpc(BinaryReader r, BinaryWriter w)
        {
            SkipAllHeaders(r);
            // The procedure id (0xffff, 10) and the option flags.
            r.ReadBytes(6);
            // The procedure id is skipped unread, so every RPC runs as sp_executesql, unlike SQL
            // Server, which runs the procedure the request names.
            List<SqliteParameter> aParameters = new List<SqliteParameter>();
            string strSQL = null;
            for (int i = 0; r.BaseStream.Position < r.BaseStream.Length; i++)
            {
                string strName = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadByte();
                object value = ReadValue(r);
                // The second parameter, the declaration list, is read and dropped: values reach
                // SQLite with their .NET types, and no declared type is applied or checked as SQL
                // Server would.
                if (i == 0)
                {
                    strSQL = (string)value;
                }
                else if (i > 1)
                {
                    aParameters.Add(new SqliteParameter(strName, value));
                }
            }
            Execute(w, strSQL, aParameters);
        }

        /// <summary>
        /// Reads a parameter's TYPE_INFO and value
        /// </summary>
        private static object ReadValue(BinaryReader r)
        {
            byte nType = r.ReadByte();
            switch (nType)
            {
                case 0xe7:
                case 0xa5:
                    {
                        // NVARCHAR, VARBINARY; a maximum length of 0xffff marks (max), sent in chunks.
                        int nMax = r.ReadUInt16();
                        byte[] abData = null;
                        if (nType == 0xe7)
                        {
                            r.ReadBytes(5);
                        }
                        if (nMax == 0xffff)
                        {
                            if (r.ReadUInt64() != ulong.MaxValue)
                            {
                                MemoryStream ms = new MemoryStream();
                                for (int n; (n = r.ReadInt32()) > 0; )
                                {
                                    ms.Write(r.ReadBytes(n), 0, n);
                                }
                                abData = ms.ToArray();
                            }
                        }
                        else
                        {
                            int n = r.ReadUInt16();
                            abData = n == 0xffff ? null : r.ReadBytes(n);
                        }
                        if (abData == null)
                        {
                            return DBNull.Value;
                        }

                        return nType == 0xe7 ? (object)Encoding.Unicode.GetString(abData) : abData;
                    }
                case 0x63:
                    {
                        // NTEXT
                        r.ReadBytes(9);
                        int n = r.ReadInt32();
                        return n < 0 ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(n));
                    }
                case 0x6c:
                case 0x6a:
                    {
                        // NUMERIC, DECIMAL: sign, then the unscaled value.
                        r.ReadBytes(2);
                        byte nScale = r.ReadByte();
                        int n = r.ReadByte();
                        if (n == 0)
                        {
                            return DBNull.Value;
                        }
                        bool bPositive = r.ReadByte() == 1;
                        byte[] abValue = new byte[16];
                        r.Read(abValue, 0, n - 1);
                        return new decimal(BitConverter.ToInt32(abValue, 0), BitConverter.ToInt32(abValue, 4), BitConverter.ToInt32(abValue, 8), !bPositive, nScale);
                    }
                case 0x2a:
                    {
                        // DATETIME2: time in units of 10^-scale s, then days since 0001-01-01.
                        byte nScale = r.ReadByte();
                        int n = r.ReadByte();
                        if (n == 0)
                        {
                            return DBNull.Value;
                        }
                        byte[] abValue = new byte[8];
                        r.Read(abValue, 0, n - 3);
                        byte[] abDays = r.ReadBytes(3);
                        long nTime = BitConverter.ToInt64(abValue, 0);
                        for (int i = nScale; i < 7; i++)
                        {
                            nTime *= 10;
                        }
                        return new DateTime(0).AddDays(abDays[0] | abDays[1] << 8 | abDays[2] << 16).AddTicks(nTime);
                    }
            }
            // The fixed-length types with a length byte: INTN, FLTN, DATETIMN, BITN, GUID.
            r.ReadByte();
            switch (r.ReadByte())
            {
                case 0:
                    return DBNull.Value;
                case 1:
                    return nType == 0x68 ? (object)(r.ReadByte() != 0) : r.ReadByte();
                case 2:
                    return r.ReadInt16();
                case 4:
                    if (nType == 0x6d)
                    {
                        return r.ReadSingle();
                    }
                    if (nType == 0x6f)
                    {
                        return m_dtBase.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
                    }
                    return r.ReadInt32();
                case 8:
                    if (nType == 0x6d)
                    {
                        return r.ReadDouble();
                    }
                    if (nType == 0x6f)
                    {
                        return m_dtBase.AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() / 0.3));
                    }
                    return r.ReadInt64();
                case 16:
                    return new Guid(r.ReadBytes(16));
            }
            throw new NotSupportedException("TDS type " + nType);
        }

        /// <summary>
        /// Transaction manager request: begin (5), commit (7) or rollback (8)
        /// </summary>
        private void Transact(BinaryWriter w, ushort nRequest)
        {
            try
            {
                // Only the request type is read: a begin's isolation level and name, and a
                // commit's or rollback's request to start a new transaction, are ignored; SQLite's
                // plain BEGIN is used at any level, and every request but 5 and 7, save points
                // included, runs ROLLBACK.
                byte[] abDescriptor = BitConverter.GetBytes(nRequest == 5 ? ++m_nTransaction : m_nTransaction);
                using (SqliteCommand cmd = new SqliteCommand(nRequest == 5 ? "BEGIN" : nRequest == 7 ? "COMMIT" : "ROLLBACK", m_con))
                {
                    cmd.ExecuteNonQuery();
                }
                if (nRequest == 5)
                {
                    WriteEnvChange(w, 8, abDescriptor, new byte[0]);
                }
                else
                {
                    WriteEnvChange(w, (byte)(nRequest == 7 ? 9 : 10), new byte[0], abDescriptor);
                }
                WriteDone(w, 0, 0, 0);
            }
            catch (SqliteException ex)
            {
                WriteError(w, ex.Message);
            }
        }

        /// <summary>
        /// Runs the SQL on SQLite and writes each result set, then the count of rows changed
        /// </summary>
        private void Execute(BinaryWriter w, string strSQL, List<SqliteParameter> aParameters)
        {
            try
            {
                strSQL = Regex.Replace(strSQL, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
                using (SqliteCommand cmd = new SqliteCommand(strSQL, m_con))
                {
                    cmd.Parameters.AddRange(aParameters.ToArray());
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        bool bResult = false;
                        do
                        {
                            if (reader.FieldCount > 0)
                            {
                                WriteResult(w, reader);
                                bResult = true;
                            }
                        }
                        while (reader.NextResult());
                        // The whole batch gets one closing DONE carrying the reader's
                        // RecordsAffected, where SQL Server sends a DONE for each statement.
                        int nCount = reader.RecordsAffected;
                        WriteDone(w, (ushort)(bResult || nCount < 0 ? 0x00 : 0x10), 0xc3, Math.Max(nCount, 0));
                    }
                }
            }
            catch (Exception ex)
            {
                WriteError(w, ex.Message);
            }
        }
        #endregion

        #region Replies
        /// <summary>
        /// COLMETADATA, the rows and a DONE with their count, written once every row is read
        /// </summary>
        private static void WriteResult(BinaryWriter w, SqliteDataReader reader)
        {
            int nColumns = reader.FieldCount;
            List<object[]> aRows = new List<object[]>();
            while (reader.Read())
            {
                object[] aValues = new object[nColumns];
                reader.GetValues(aValues);
                aRows.Add(aValues);
            }

            w.Write((byte)0x81);
            w.Write((ushort)nColumns);
            TypeCode[] aTypes = new TypeCode[nColumns];
            byte[] aScales = new byte[nColumns];
            for (int i = 0; i < nColumns; i++)
            {
                aTypes[i] = Type.GetTypeCode(reader.GetFieldType(i));
                foreach (object[] aValues in aRows)
                {
                    if (aValues[i] is decimal)
                    {
                        aScales[i] = Math.Max(aScales[i], (byte)(decimal.GetBits((decimal)aValues[i])[3] >> 16));
                    }
                }
                // User type, flags (nullable, updatable), TYPE_INFO, name.
                w.Write(0);
                w.Write((ushort)0x09);
                // Types follow the .NET type the reader gives each column, unlike SQL Server,
                // which sends the column's own SQL type: smaller integers widen to a 4-byte int,
                // Single to double, decimals get precision 38 at the largest scale in the rows,
                // dates go out as datetime, and anything else as nvarchar(max).
                switch (aTypes[i])
                {
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                        aTypes[i] = TypeCode.Int32;
                        w.Write(new byte[] { 0x26, 4 });
                        break;
                    case TypeCode.Int64:
                        w.Write(new byte[] { 0x26, 8 });
                        break;
                    case TypeCode.Decimal:
                        w.Write(new byte[] { 0x6a, 17, 38, aScales[i] });
                        break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                        aTypes[i] = TypeCode.Double;
                        w.Write(new byte[] { 0x6d, 8 });
                        break;
                    case TypeCode.DateTime:
                        w.Write(new byte[] { 0x6f, 8 });
                        break;
                    case TypeCode.Boolean:
                        w.Write(new byte[] { 0x68, 1 });
                        break;
                    default:
                        aTypes[i] = TypeCode.String;
                        w.Write(new byte[] { 0xe7, 0xff, 0xff });
                        w.Write(m_abCollation);
                        break;
                }
                WriteBVarChar(w, reader.GetName(i));
            }

            foreach (object[] aValues in aRows)
            {
                w.Write((byte)0xd1);
                for (int i = 0; i < nColumns; i++)
                {
                    WriteValue(w, aTypes[i], aScales[i], aValues[i]);
                }
            }
            WriteDone(w, 0x11, 0xc1, aRows.Count);
        }

        private static void WriteValue(BinaryWriter w, TypeCode nType, byte nScale, object value)
        {
            if (value == null || value is DBNull)
            {
                // A null is a zero length, or for (max) text the PLP null length.
                if (nType == TypeCode.String)
                {
                    w.Write(ulong.MaxValue);
                }
                else
                {
                    w.Write((byte)0);
                }
                return;
            }
            switch (nType)
            {
                case TypeCode.Int32:
                    w.Write((byte)4);
                    w.Write(Convert.ToInt32(value));
                    break;
                case TypeCode.Int64:
                    w.Write((byte)8);
                    w.Write(Convert.ToInt64(value));
                    break;
                case TypeCode.Decimal:
                    {
                        // Brought to the column's scale: the digits as a 16-byte integer.
                        decimal d = (decimal)value;
                        d *= new decimal(1, 0, 0, false, (byte)(nScale - (decimal.GetBits(d)[3] >> 16 & 0xff)));
                        int[] aBits = decimal.GetBits(d);
                        w.Write((byte)17);
                        w.Write((byte)(d < 0 ? 0 : 1));
                        w.Write(aBits[0]);
                        w.Write(aBits[1]);
                        w.Write(aBits[2]);
                        w.Write(0);
                        break;
                    }
                case TypeCode.Double:
                    w.Write((byte)8);
                    w.Write(Convert.ToDouble(value));
                    break;
                case TypeCode.DateTime:
                    {
                        DateTime dt = (DateTime)value;
                        w.Write((byte)8);
                        w.Write((dt.Date - m_dtBase).Days);
                        w.Write((uint)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    }
                case TypeCode.Boolean:
                    w.Write((byte)1);
                    w.Write((bool)value);
                    break;
                default:
                    {
                        // nvarchar(max): the total length, one chunk, the terminator.
                        byte[] abText = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                        w.Write((ulong)abText.Length);
                        if (abText.Length > 0)
                        {
                            w.Write(abText.Length);
                            w.Write(abText);
                        }
                        w.Write(0);
                        break;
                    }
            }
        }

        private static void WriteBVarChar(BinaryWriter w, string str)
        {
            w.Write((byte)str.Length);
            w.Write(Encoding.Unicode.GetBytes(str));
        }

        private static void WriteToken(BinaryWriter w, byte nToken, byte[] abBody)
        {
            w.Write(nToken);
            w.Write((ushort)abBody.Length);
            w.Write(abBody);
        }

        private static void WriteEnvChange(BinaryWriter w, byte nType, byte[] abNew, byte[] abOld)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte(nType);
            ms.WriteByte((byte)abNew.Length);
            ms.Write(abNew, 0, abNew.Length);
            ms.WriteByte((byte)abOld.Length);
            ms.Write(abOld, 0, abOld.Length);
            WriteToken(w, 0xe3, ms.ToArray());
        }

        private static void WriteDone(BinaryWriter w, ushort nStatus, ushort nCommand, long nCount)
        {
            w.Write((byte)0xfd);
            w.Write(nStatus);
            w.Write(nCommand);
            w.Write(nCount);
        }

        /// <summary>
        /// ERROR (number 50000, class 16) and a DONE with the error flag: the client raises SqlException
        /// </summary>
        private static void WriteError(BinaryWriter w, string strMessage)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter wError = new BinaryWriter(ms, Encoding.Unicode);
            wError.Write(50000);
            // The state here and the line number after the names are fixed at 1, where SQL Server
            // reports those of the actual error.
            wError.Write((byte)1);
            wError.Write((byte)16);
            wError.Write((ushort)strMessage.Length);
            wError.Write(Encoding.Unicode.GetBytes(strMessage));
            WriteBVarChar(wError, "SqlServerStub");
            WriteBVarChar(wError, "");
            wError.Write(1);
            WriteToken(w, 0xaa, ms.ToArray());
            WriteDone(w, 0x02, 0, 0);
        }
        #endregion
    }
}
