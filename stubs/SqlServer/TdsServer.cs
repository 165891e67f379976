/*
 * Stand-in for Microsoft SQL Server for this project's tests and hosts: a TDS 7.4 listener on
 * 127.0.0.1 that System.Data.SqlClient connects to with an ordinary connection string
 * ("Data Source=127.0.0.1,<port>;Initial Catalog=<db>;User ID=sa;Password=x;"), without encryption.
 * Any login is accepted; each Initial Catalog is a SQLite file in the data folder (see SqlDatabase).
 * It answers PRELOGIN, LOGIN7, SQL batches, RPC calls of stored procedures by name and attention.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class TdsServer : IDisposable
    {
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        /// <summary>Requests of all connections run one at a time, so SQLite files are never written at once.</summary>
        internal readonly object Gate = new object();

        internal readonly string DataFolder;

        public TdsServer(string dataFolder, int port)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Port = port;
        }

        /// <summary>The port listened on; after Start the one chosen when 0 was given.</summary>
        public int Port { get; private set; }

        public void Start()
        {
            Directory.CreateDirectory(DataFolder);
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener accepting = listener;
            new Thread(() => Accept(accepting)) { IsBackground = true, Name = "TDS accept" }.Start();
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            listener.Stop();
            listener = null;
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Accept(TcpListener accepting)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = accepting.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                lock (clients)
                {
                    clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "TDS session" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                new TdsSession(this, client.GetStream()).Run();
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException || e is SocketException))
                {
                    Console.Error.WriteLine("SqlServer stand-in: " + e);
                }
            }
            finally
            {
                client.Close();
                lock (clients)
                {
                    clients.Remove(client);
                }
            }
        }
    }

    /// <summary>One client connection: reads request messages and writes token-stream replies.</summary>
    internal sealed class TdsSession
    {
        private const byte Reply = 0x04, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const ushort More = 0x01, Error = 0x02, Count = 0x10, Attention = 0x20;
        // SQL_Latin1_General_CP1_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);

        private readonly TdsServer server;
        private readonly Stream stream;
        private int packetSize = 4096;
        private byte packetId;
        private bool resetRequested;
        private SqlDatabase database;

        public TdsSession(TdsServer server, Stream stream)
        {
            this.server = server;
            this.stream = stream;
        }

        public void Run()
        {
            try
            {
                byte[] payload;
                byte status;
                byte type;
                while ((type = Receive(out payload, out status)) != 0)
                {
                    // 0x08 resets the connection (a pooled connection reused), 0x10 likewise keeping the transaction.
                    resetRequested = (status & 0x18) != 0;
                    lock (server.Gate)
                    {
                        if (resetRequested && database != null)
                        {
                            database.NoCount = false; // the session's SET options go back to their defaults
                        }
                        Handle(type, payload);
                    }
                }
            }
            finally
            {
                if (database != null)
                {
                    database.Dispose();
                }
            }
        }

        private void Handle(byte type, byte[] payload)
        {
            switch (type)
            {
                case 0x12:
                    PreLogin();
                    break;
                case 0x10:
                    Login(payload);
                    break;
                case 0x01:
                    Batch(payload);
                    break;
                case 0x03:
                    Rpc(payload);
                    break;
                case 0x06:
                    // Attention: every reply is already complete, so only acknowledge it.
                    BinaryWriter w = NewReply();
                    WriteDone(w, Done, Attention, 0, 0);
                    Send(w);
                    break;
                default:
                    // Transaction manager requests (type 0x0E, sent by
                    // SqlConnection.BeginTransaction) and bulk loads (0x07) also end here with an
                    // error, whereas SQL Server carries them out.
                    Respond(null, new TdsError(40000, "The SQL Server stand-in does not take TDS messages of type 0x" + type.ToString("X2") + "."), Done, "");
                    break;
            }
        }

        private void PreLogin()
        {
            // VERSION 12.0.2000, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0 (instance matches), MARS = off.
            byte[] data = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                            12, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00 };
            Send(Reply, data);
        }

        private void Login(byte[] login)
        {
            int requested = BitConverter.ToInt32(login, 8);
            int dbOffset = BitConverter.ToUInt16(login, 68), dbLength = BitConverter.ToUInt16(login, 70);
            string name = Encoding.Unicode.GetString(login, dbOffset, dbLength * 2);
            name = name.Length == 0 ? "master" : name;
            BinaryWriter w = NewReply();
            try
            {
                database = new SqlDatabase(server.DataFolder, name);
            }
            catch (Exception e)
            {
                WriteError(w, new TdsError(4060, "Cannot open database \"" + name + "\" requested by the login. " + e.Message), "", 11);
                WriteDone(w, Done, Error, 0, 0);
                Send(w);
                return;
            }
            WriteEnvChange(w, 1, name, "master");
            w.Write(new byte[] { 0xE3, 8, 0, 7, 5 }); // collation
            w.Write(Collation);
            w.Write((byte)0);
            if (requested >= 512 && requested <= 32767)
            {
                WriteEnvChange(w, 4, requested.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));
            }
            const string program = "SQL Server stand-in";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
            WriteBVarChar(w, program);
            w.Write(new byte[] { 12, 0, 0x07, 0xD0 });
            WriteDone(w, Done, 0, 0, 0);
            Send(w);
            if (requested >= 512 && requested <= 32767)
            {
                packetSize = requested;
            }
        }

        private void Batch(byte[] payload)
        {
            int headers = BitConverter.ToInt32(payload, 0);
            string text = Encoding.Unicode.GetString(payload, headers, payload.Length - headers);
            List<StatementResult> results = new List<StatementResult>();
            TdsError error = null;
            try
            {
                database.RunBatch(text, results);
            }
            catch (TdsError e)
            {
                error = e;
            }
            Respond(results, error, Done, "");
        }

        private void Rpc(byte[] payload)
        {
            PayloadReader r = new PayloadReader(payload, BitConverter.ToInt32(payload, 0));
            List<StatementResult> results = new List<StatementResult>();
            TdsError error = null;
            string name = "";
            try
            {
                int nameLength = r.U16();
                // SqlClient sends parameterized text commands as sp_executesql by procedure ID, so
                // those fail here, while SQL Server runs them.
                if (nameLength == 0xFFFF)
                {
                    throw new TdsError(40000, "The SQL Server stand-in runs stored procedures by name only (special procedure " + r.U16() + ").");
                }
                name = r.Text(nameLength);
                r.U16(); // option flags
                List<SentParameter> sent = new List<SentParameter>();
                while (!r.AtEnd && r.Peek != 0x80 && r.Peek != 0xFF)
                {
                    SentParameter p = new SentParameter { Name = r.Text(r.U8()) };
                    // Only the default-value flag is read; the by-reference flag of output
                    // parameters is ignored, and no RETURNVALUE tokens are sent back as SQL Server
                    // does.
                    p.UseDefault = (r.U8() & 0x02) != 0;
                    p.Value = ReadValue(r);
                    sent.Add(p);
                }
                database.RunProcedure(name, sent, results);
            }
            catch (TdsError e)
            {
                error = e;
            }
            Respond(results, error, DoneInProc, name);
        }

        /// <summary>Writes the results of a request, then the error if any, then the final DONE/DONEPROC.</summary>
        private void Respond(List<StatementResult> results, TdsError error, byte doneToken, string procedure)
        {
            BinaryWriter w = NewReply();
            try
            {
                foreach (StatementResult result in results ?? new List<StatementResult>())
                {
                    if (result.Rows != null)
                    {
                        WriteRows(w, result.Rows);
                    }
                    WriteDone(w, doneToken, (ushort)(More | (result.Counted ? Count : 0)), result.Command, result.Counted ? result.Count : 0);
                }
            }
            catch (Exception e)
            {
                if (!(e is FormatException || e is InvalidCastException || e is OverflowException))
                {
                    throw;
                }
                w = NewReply();
                error = new TdsError(241, "Conversion failed: " + e.Message);
            }
            if (error != null)
            {
                // Every statement error gets severity 16 here, whereas SQL Server sends the
                // severity that belongs to the error.
                WriteError(w, error, procedure, 16);
            }
            if (doneToken == DoneInProc && error == null)
            {
                w.Write((byte)0x79);
                // The return status is always 0 here, whereas SQL Server sends the value the
                // procedure's RETURN gave.
                w.Write(0); // return status
            }
            WriteDone(w, doneToken == DoneInProc ? DoneProc : Done, error != null ? Error : (ushort)0, 0, 0);
            Send(w);
        }

        private BinaryWriter NewReply()
        {
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            if (resetRequested)
            {
                w.Write(new byte[] { 0xE3, 3, 0, 18, 0, 0 }); // RESETCONNECTIONACK
            }
            return w;
        }

        /// <summary>COLMETADATA and ROW tokens, each column typed from its declared type or else its values.</summary>
        private static void WriteRows(BinaryWriter w, ResultSet rows)
        {
            int columns = rows.Names.Length;
            char[] kinds = new char[columns];
            bool[] longText = new bool[columns];
            w.Write((byte)0x81);
            w.Write((ushort)columns);
            for (int i = 0; i < columns; i++)
            {
                kinds[i] = Kind(rows.Types[i], rows.Rows, i);
                longText[i] = rows.Rows.Exists(row => Convert.ToString(row[i], CultureInfo.InvariantCulture).Length > 4000);
                w.Write(0u);          // user type
                w.Write((ushort)1);   // nullable
                switch (kinds[i])
                {
                    case 'G': w.Write(new byte[] { 0x24, 16 }); break;
                    case 'D': w.Write(new byte[] { 0x6F, 8 }); break;
                    case 'I': w.Write(new byte[] { 0x26, 4 }); break;
                    case 'L': w.Write(new byte[] { 0x26, 8 }); break;
                    case 'B': w.Write(new byte[] { 0x68, 1 }); break;
                    case 'F': w.Write(new byte[] { 0x6D, 8 }); break;
                    case 'X': w.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                    default:
                        w.Write((byte)0xE7);
                        w.Write((ushort)(longText[i] ? 0xFFFF : 8000));
                        w.Write(Collation);
                        break;
                }
                WriteBVarChar(w, rows.Names[i]);
            }
            foreach (object[] row in rows.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < columns; i++)
                {
                    WriteValue(w, kinds[i], longText[i], row[i] is DBNull ? null : row[i]);
                }
            }
        }

        /// <summary>G guid, D datetime, I int, L bigint, B bit, F float, X varbinary(max), S nvarchar.</summary>
        private static char Kind(string declared, List<object[]> rows, int column)
        {
            string type = declared.ToLowerInvariant().Split('(')[0].Trim();
            switch (type)
            {
                case "uniqueidentifier": return 'G';
                // date, smalldatetime and datetime2 columns all go out as datetime with
                // 1/300-second ticks, unlike SQL Server, which describes each with its own TDS
                // type.
                case "datetime": case "smalldatetime": case "date": case "datetime2": return 'D';
                // smallint and tinyint columns go out as 4-byte int, unlike SQL Server, which
                // sends them with their own lengths.
                case "int": case "integer": case "smallint": case "tinyint": return 'I';
                case "bigint": return 'L';
                case "bit": case "boolean": return 'B';
                case "float": case "real": case "double": return 'F';
                case "image": case "varbinary": case "binary": case "blob": return 'X';
                case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": return 'S';
            }
            object value = rows.Find(row => !(row[column] is DBNull));
            value = value == null ? null : ((object[])value)[column];
            if (value is long || value is int)
            {
                return rows.Exists(row => row[column] is long && ((long)row[column] > int.MaxValue || (long)row[column] < int.MinValue)) ? 'L' : 'I';
            }
            return value is double || value is float || value is decimal ? 'F' : value is byte[] ? 'X' : value is Guid ? 'G'
                : value is DateTime ? 'D' : value is bool ? 'B' : 'S';
        }

        private static void WriteValue(BinaryWriter w, char kind, bool longText, object value)
        {
            if (value == null)
            {
                if (kind == 'X' || (kind == 'S' && longText))
                {
                    w.Write(ulong.MaxValue); // PLP NULL
                }
                else
                {
                    w.Write(kind == 'S' ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
                }
                return;
            }
            switch (kind)
            {
                case 'G':
                    w.Write((byte)16);
                    w.Write((value is Guid ? (Guid)value : Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture))).ToByteArray());
                    break;
                case 'D':
                    DateTime date = value is DateTime ? (DateTime)value : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    w.Write((byte)8);
                    w.Write((int)(date.Date - SqlEpoch).TotalDays);
                    w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                case 'I':
                    w.Write((byte)4);
                    w.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    break;
                case 'L':
                    w.Write((byte)8);
                    w.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    break;
                case 'B':
                    w.Write((byte)1);
                    w.Write((byte)(Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1 : 0));
                    break;
                case 'F':
                    w.Write((byte)8);
                    w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case 'X':
                    WritePlp(w, value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)));
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    if (longText)
                    {
                        WritePlp(w, text);
                    }
                    else
                    {
                        w.Write((ushort)text.Length);
                        w.Write(text);
                    }
                    break;
            }
        }

        private static void WritePlp(BinaryWriter w, byte[] data)
        {
            w.Write((ulong)data.Length);
            if (data.Length > 0)
            {
                w.Write((uint)data.Length);
                w.Write(data);
            }
            w.Write(0u);
        }

        /// <summary>One RPC parameter's TYPE_INFO and value as a .NET value (null for NULL); SqlClient sends the nullable types.</summary>
        private static object ReadValue(PayloadReader r)
        {
            byte type = r.U8();
            switch (type)
            {
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6F:
                    r.U8();
                    int length = r.U8();
                    if (length == 0)
                    {
                        return null;
                    }
                    switch (type)
                    {
                        case 0x24: return new Guid(r.Bytes(16));
                        case 0x68: return r.U8() != 0;
                        case 0x26: return length == 1 ? r.U8() : length == 2 ? (short)r.U16() : length == 4 ? (object)r.I32() : r.I64();
                        case 0x6D: return length == 4 ? (double)BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.Int64BitsToDouble(r.I64());
                        default:
                            return length == 4 ? SqlEpoch.AddDays(r.U16()).AddMinutes(r.U16())
                                : SqlEpoch.AddDays(r.I32()).AddMilliseconds(Math.Round(r.U32() * 10 / 3.0));
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    int max = r.U16();
                    if (type != 0xA5 && type != 0xAD)
                    {
                        r.Bytes(5); // collation
                    }
                    return Decode(type, max == 0xFFFF ? r.Plp() : r.Bytes16());
                case 0x22: case 0x23: case 0x63:
                    r.I32();
                    if (type != 0x22)
                    {
                        r.Bytes(5);
                    }
                    int size = r.I32();
                    return Decode(type, size == -1 ? null : r.Bytes(size));
                default:
                    throw new TdsError(8016, "The SQL Server stand-in does not take parameters of TDS type 0x" + type.ToString("X2") + ".");
            }
        }

        private static object Decode(byte type, byte[] data)
        {
            if (data == null || type == 0xA5 || type == 0xAD || type == 0x22)
            {
                return data;
            }
            return type == 0xE7 || type == 0xEF || type == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.GetEncoding(1252).GetString(data);
        }

        private static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write((ulong)count);
        }

        private static void WriteError(BinaryWriter w, TdsError error, string procedure, byte severity)
        {
            // Errors always name this fixed server, where SQL Server gives its own instance name.
            const string serverName = "127.0.0.1";
            string message = error.Message.Length > 4000 ? error.Message.Substring(0, 4000) : error.Message;
            procedure = procedure.Length > 128 ? procedure.Substring(0, 128) : procedure;
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + serverName.Length * 2 + 1 + procedure.Length * 2 + 4));
            w.Write(error.Number);
            w.Write((byte)1);
            w.Write(severity);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            WriteBVarChar(w, serverName);
            WriteBVarChar(w, procedure);
            // Always 1, unlike SQL Server, which gives the batch line that raised the error.
            w.Write(1); // line number
        }

        private static void WriteEnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2));
            w.Write(type);
            WriteBVarChar(w, newValue);
            WriteBVarChar(w, oldValue);
        }

        private static void WriteBVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>Reads one message (its packets up to end-of-message); type 0 when the client has gone.</summary>
        private byte Receive(out byte[] payload, out byte status)
        {
            MemoryStream data = new MemoryStream();
            byte[] header = new byte[8];
            byte type = 0;
            status = 0;
            payload = null;
            do
            {
                if (!ReadFully(header))
                {
                    return 0;
                }
                if (data.Length == 0)
                {
                    type = header[0];
                    status = header[1];
                }
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(body))
                {
                    return 0;
                }
                data.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);
            payload = data.ToArray();
            return type;
        }

        private bool ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private void Send(BinaryWriter w)
        {
            w.Flush();
            Send(Reply, ((MemoryStream)w.BaseStream).ToArray());
        }

        /// <summary>Sends a message split into packets of the negotiated size.</summary>
        private void Send(byte type, byte[] data)
        {
            int offset = 0;
            do
            {
                int n = Math.Min(packetSize - 8, data.Length - offset);
                bool last = offset + n >= data.Length;
                // Every session puts the same SPID in its packet headers, where SQL Server gives
                // each session its own.
                byte[] header = { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, ++packetId, 0 };
                stream.Write(header, 0, 8);
                stream.Write(data, offset, n);
                offset += n;
            }
            while (offset < data.Length);
            stream.Flush();
        }
    }

    /// <summary>Little-endian reading of a request payload.</summary>
    internal sealed class PayloadReader
    {
        private readonly byte[] data;
        private int position;

        public PayloadReader(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }

        public bool AtEnd => position >= data.Length;
        public byte Peek => data[position];
        public byte U8() => Bytes(1)[0];
        public ushort U16() => BitConverter.ToUInt16(Bytes(2), 0);
        public int I32() => BitConverter.ToInt32(Bytes(4), 0);
        public uint U32() => BitConverter.ToUInt32(Bytes(4), 0);
        public long I64() => BitConverter.ToInt64(Bytes(8), 0);
        public string Text(int characters) => Encoding.Unicode.GetString(Bytes(characters * 2));

        /// <summary>USHORT length, then the bytes; 0xFFFF is NULL.</summary>
        public byte[] Bytes16()
        {
            int length = U16();
            return length == 0xFFFF ? null : Bytes(length);
        }

        /// <summary>A partially length-prefixed value: total length, then chunks up to a zero-length one.</summary>
        public byte[] Plp()
        {
            if ((ulong)I64() == ulong.MaxValue)
            {
                return null;
            }
            MemoryStream value = new MemoryStream();
            int chunk;
            while ((chunk = I32()) > 0)
            {
                value.Write(Bytes(chunk), 0, chunk);
            }
            return value.ToArray();
        }

        public byte[] Bytes(int count)
        {
            if (count < 0 || position + count > data.Length)
            {
                throw new TdsError(40000, "The request ended before its parameters did.");
            }
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(data, position, bytes, 0, count);
            position += count;
            return bytes;
        }
    }
}
