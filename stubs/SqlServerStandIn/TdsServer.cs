// Part of SqlServerStandIn, a stand-in for SQL Server that runs only this project's own statements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Speaks TDS 7.4 (MS-TDS) to System.Data.SqlClient without encryption: PRELOGIN, LOGIN7 (any
    /// login is accepted), SQL batches and RPC sp_executesql with NVARCHAR and table-valued
    /// parameters. Each connection has its own thread.
    /// </summary>
    public class TdsServer
    {
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly Engine _engine;
        private readonly TcpListener _listener;

        private TdsServer(Database database, int port)
        {
            _engine = new Engine(database);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Listens on 127.0.0.1 at the port (0 takes a free one) and serves in the background.
        /// </summary>
        public static TdsServer Start(Database database, int port)
        {
            var server = new TdsServer(database, port);
            server._listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = server._listener.AcceptTcpClient();
                    new Thread(() => server.Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return server;
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (ReadMessage(stream, out byte type, out byte[] message))
                    {
                        var reply = new Writer();
                        switch (type)
                        {
                            case 0x12: PreLogin(reply); break;
                            case 0x10: Login(reply); break;
                            case 0x01: Run(reply, false, () => (Encoding.Unicode.GetString(message, AfterHeaders(message), message.Length - AfterHeaders(message)), new Dictionary<string, object>())); break;
                            case 0x03: Run(reply, true, () => ReadRpc(new Reader(message, AfterHeaders(message)))); break;
                            case 0x06: reply.Done(0xFD, 0x0020, 0); break;
                            // Any other message type gets this error, transaction manager requests
                            // among them, so clients cannot begin, commit or roll back
                            // transactions here as they can with SQL Server.
                            default: Error(reply, 0xFD, new SqlError(40000, $"The stand-in does not take TDS message type {type}.")); break;
                        }
                        Send(stream, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static bool ReadMessage(Stream stream, out byte type, out byte[] message)
        {
            var body = new MemoryStream();
            type = 0;
            while (true)
            {
                var header = new byte[8];
                if (!ReadFully(stream, header))
                {
                    message = null;
                    return false;
                }
                type = header[0];
                var data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, data))
                {
                    message = null;
                    return false;
                }
                body.Write(data);
                if ((header[1] & 0x01) != 0)
                {
                    message = body.ToArray();
                    return true;
                }
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0) return false;
                read += count;
            }
            return true;
        }

        /// <summary>
        /// Sends a reply as tabular result packets of at most the negotiated size.
        /// </summary>
        private static void Send(Stream stream, byte[] data)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                // The bytes for the session id and window stay zero, where SQL Server puts its
                // session id.
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, length);
                stream.Write(packet);
                offset += length;
            } while (offset < data.Length);
        }

        /// <summary>
        /// Answers with the version and that this server does not encrypt, so the whole session,
        /// login included, stays plain.
        /// </summary>
        private static void PreLogin(Writer reply)
        {
            var options = new (byte token, byte[] data)[]
            {
                (0x00, new byte[] { 16, 0, 0x10, 0x00, 0, 0 }),
                (0x01, new byte[] { 0x02 }),
                (0x02, new byte[] { 0x00 }),
                (0x03, new byte[0]),
                (0x04, new byte[] { 0x00 }),
            };
            int offset = options.Length * 5 + 1;
            foreach (var (token, data) in options)
            {
                reply.Byte(token);
                reply.Bytes((byte)(offset >> 8), (byte)offset, (byte)(data.Length >> 8), (byte)data.Length);
                offset += data.Length;
            }
            reply.Byte(0xFF);
            foreach (var option in options)
            {
                reply.Bytes(option.data);
            }
        }

        private static void Login(Writer reply)
        {
            // The LOGIN7 body is never read, so every login reports the same database and packet
            // size. SQL Server switches to the database the client asks for and can agree to a
            // different packet size.
            reply.EnvChange(1, w => { w.BVarchar("FireForms"); w.BVarchar("master"); });
            reply.EnvChange(7, w => { w.Byte((byte)Collation.Length); w.Bytes(Collation); w.Byte(0); });
            reply.EnvChange(4, w => { w.BVarchar(PacketSize.ToString()); w.BVarchar(PacketSize.ToString()); });
            var ack = new Writer();
            ack.Byte(1);
            ack.Bytes(0x74, 0x00, 0x00, 0x04);
            ack.BVarchar("SqlServerStandIn");
            ack.Bytes(16, 0, 0, 1);
            reply.Byte(0xAD);
            reply.UShort(ack.Length);
            reply.Bytes(ack.ToArray());
            reply.Done(0xFD, 0, 0);
        }

        /// <summary>
        /// Runs one statement and writes its result set, if any, and its DONE tokens. An RPC ends
        /// with a return status and DONEPROC, a batch with DONE.
        /// </summary>
        private void Run(Writer reply, bool rpc, Func<(string sql, Dictionary<string, object> parameters)> read)
        {
            byte final = (byte)(rpc ? 0xFE : 0xFD);
            StatementResult result;
            try
            {
                var (sql, parameters) = read();
                result = _engine.Execute(sql, parameters);
            }
            catch (SqlError error)
            {
                Error(reply, final, error);
                return;
            }
            if (result.Columns != null)
            {
                ColumnMetadata(reply, result.Columns);
                foreach (var row in result.Rows)
                {
                    reply.Byte(0xD1);
                    for (int i = 0; i < row.Length; i++)
                    {
                        Value(reply, result.Columns[i].Type, row[i]);
                    }
                }
            }
            if (rpc)
            {
                reply.Done(0xFF, 0x0011, result.RowCount);
                reply.Byte(0x79);
                reply.Int(0);
                reply.Done(0xFE, 0, 0);
            }
            else
            {
                reply.Done(0xFD, 0x0010, result.RowCount);
            }
        }

        private static void Error(Writer reply, byte doneToken, SqlError error)
        {
            var body = new Writer();
            body.Int(error.Number);
            body.Byte(1);
            body.Byte(16);
            body.UShort(error.Message.Length);
            body.Bytes(Encoding.Unicode.GetBytes(error.Message));
            body.BVarchar("SqlServerStandIn");
            body.BVarchar("");
            body.Int(1);
            reply.Byte(0xAA);
            reply.UShort(body.Length);
            reply.Bytes(body.ToArray());
            reply.Done(doneToken, 0x0002, 0);
        }

        private static void ColumnMetadata(Writer reply, List<Column> columns)
        {
            reply.Byte(0x81);
            reply.UShort(columns.Count);
            foreach (var column in columns)
            {
                // Every column is sent as nullable, so every type is the one with a length prefix.
                reply.Int(0);
                reply.UShort(0x0009);
                var type = column.Type;
                switch (type.Kind)
                {
                    case "bigint": reply.Bytes(0x26, 8); break;
                    case "bit": reply.Bytes(0x68, 1); break;
                    case "decimal": reply.Bytes(0x6A, DecimalSize(type.Precision), type.Precision, type.Scale); break;
                    default:
                        reply.Byte(0xE7);
                        reply.UShort(type.Length < 0 ? 0xFFFF : type.Length * 2);
                        reply.Bytes(Collation);
                        break;
                }
                reply.BVarchar(column.Name);
            }
        }

        private static byte DecimalSize(byte precision)
        {
            return (byte)(precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17);
        }

        private static void Value(Writer reply, ColumnType type, object value)
        {
            switch (type.Kind)
            {
                case "bigint":
                    if (value == null) { reply.Byte(0); break; }
                    reply.Byte(8);
                    reply.Bytes(BitConverter.GetBytes((long)value));
                    break;
                case "bit":
                    if (value == null) { reply.Byte(0); break; }
                    reply.Bytes(1, (byte)((bool)value ? 1 : 0));
                    break;
                case "decimal":
                    if (value == null) { reply.Byte(0); break; }
                    var amount = (decimal)value;
                    byte size = DecimalSize(type.Precision);
                    var magnitude = new BigInteger(Math.Round(Math.Abs(amount) * (decimal)Math.Pow(10, type.Scale))).ToByteArray();
                    reply.Bytes(size, (byte)(amount < 0 ? 0 : 1));
                    reply.Bytes(magnitude.Concat(new byte[size]).Take(size - 1).ToArray());
                    break;
                default:
                    var text = value == null ? null : Encoding.Unicode.GetBytes((string)value);
                    if (type.Length >= 0)
                    {
                        reply.UShort(text == null ? 0xFFFF : text.Length);
                    }
                    else if (text == null)
                    {
                        reply.Bytes(Enumerable.Repeat((byte)0xFF, 8).ToArray());
                    }
                    else
                    {
                        // A MAX value goes as one chunk and the zero-length terminator chunk.
                        reply.Bytes(BitConverter.GetBytes((ulong)text.Length));
                        if (text.Length > 0) reply.Int(text.Length);
                    }
                    if (text != null) reply.Bytes(text);
                    if (type.Length < 0 && text != null) reply.Int(0);
                    break;
            }
        }

        private static int AfterHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        /// <summary>
        /// Reads an sp_executesql call: the statement, its parameter declarations (not needed, the
        /// values carry their types) and the named values.
        /// </summary>
        private static (string, Dictionary<string, object>) ReadRpc(Reader reader)
        {
            int nameLength = reader.UShort();
            string procedure = nameLength == 0xFFFF ? (reader.UShort() == 10 ? "sp_executesql" : "?") : reader.Text(nameLength);
            if (!string.Equals(procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                throw new SqlError(2812, $"Could not find stored procedure '{procedure}'.");
            }
            // The declaration string is read but never checked against the values. A value whose
            // name it does not declare is still accepted, which sp_executesql in SQL Server
            // refuses.
            reader.UShort();
            string sql = null;
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int index = 0; !reader.AtEnd; index++)
            {
                string name = reader.Text(reader.Byte());
                reader.Byte();
                object value = reader.Byte() == 0xF3 ? ReadTableValue(reader) : ReadValue(reader, ReadTypeInfo(reader, reader.Last));
                if (index == 0) sql = (string)value;
                else if (index > 1) parameters[name.StartsWith("@") ? name : "@" + name] = value;
            }
            return (sql, parameters);
        }

        private class TypeInfo
        {
            public byte Type;
            public int MaxLength;
        }

        private static TypeInfo ReadTypeInfo(Reader reader, byte type)
        {
            switch (type)
            {
                case 0xE7:
                    var info = new TypeInfo { Type = type, MaxLength = reader.UShort() };
                    reader.Skip(5);
                    return info;
                case 0x63:
                    var text = new TypeInfo { Type = type, MaxLength = reader.Int() };
                    reader.Skip(5);
                    return text;
                default:
                    throw new SqlError(8016, $"The stand-in takes NVARCHAR and table-valued parameters only, not TDS type 0x{type:X2}.");
            }
        }

        /// <summary>
        /// An NVARCHAR value, sized or MAX (sent in chunks), or an NTEXT value; null when the client
        /// sent NULL.
        /// </summary>
        private static string ReadValue(Reader reader, TypeInfo info)
        {
            if (info.Type == 0x63)
            {
                int length = reader.Int();
                return length == -1 ? null : reader.Text(length / 2);
            }
            if (info.MaxLength != 0xFFFF)
            {
                int length = reader.UShort();
                return length == 0xFFFF ? null : reader.Text(length / 2);
            }
            if (reader.ULong() == ulong.MaxValue)
            {
                return null;
            }
            var value = new StringBuilder();
            for (int chunk = reader.Int(); chunk != 0; chunk = reader.Int())
            {
                value.Append(reader.Text(chunk / 2));
            }
            return value.ToString();
        }

        /// <summary>
        /// A table-valued parameter: its type name, column metadata, optional ordering tokens and
        /// rows, each row holding one value per column.
        /// </summary>
        private static TableValue ReadTableValue(Reader reader)
        {
            reader.Text(reader.Byte());
            var value = new TableValue { Schema = reader.Text(reader.Byte()), TypeName = reader.Text(reader.Byte()) };
            var columns = new List<TypeInfo>();
            int count = reader.UShort();
            for (int i = 0; count != 0xFFFF && i < count; i++)
            {
                reader.Int();
                reader.UShort();
                columns.Add(ReadTypeInfo(reader, reader.Byte()));
                reader.Text(reader.Byte());
            }
            for (byte token = reader.Byte(); token != 0x00; token = reader.Byte())
            {
                int entries = reader.UShort();
                reader.Skip(entries * (token == 0x10 ? 3 : 2));
            }
            while (reader.Byte() == 0x01)
            {
                value.Rows.Add(columns.Select(c => (object)ReadValue(reader, c)).ToArray());
            }
            return value;
        }

        private class Reader
        {
            private readonly byte[] _data;
            private int _position;

            public Reader(byte[] data, int position)
            {
                _data = data;
                _position = position;
            }

            public bool AtEnd => _position >= _data.Length;
            public byte Last => _data[_position - 1];
            public byte Byte() => _data[_position++];
            public void Skip(int count) => _position += count;
            public int UShort() { _position += 2; return BitConverter.ToUInt16(_data, _position - 2); }
            public int Int() { _position += 4; return BitConverter.ToInt32(_data, _position - 4); }
            public ulong ULong() { _position += 8; return BitConverter.ToUInt64(_data, _position - 8); }
            public string Text(int characters) { _position += characters * 2; return Encoding.Unicode.GetString(_data, _position - characters * 2, characters * 2); }
        }

        private class Writer
        {
            private readonly MemoryStream _stream = new MemoryStream();

            public int Length => (int)_stream.Length;
            public byte[] ToArray() => _stream.ToArray();
            public void Byte(byte value) => _stream.WriteByte(value);
            public void Bytes(params byte[] values) => _stream.Write(values);
            public void UShort(int value) => Bytes((byte)value, (byte)(value >> 8));
            public void Int(int value) => Bytes(BitConverter.GetBytes(value));

            public void BVarchar(string value)
            {
                Byte((byte)value.Length);
                Bytes(Encoding.Unicode.GetBytes(value));
            }

            public void Done(byte token, int status, long rowCount)
            {
                Byte(token);
                UShort(status);
                UShort(0);
                Bytes(BitConverter.GetBytes(rowCount));
            }

            public void EnvChange(byte type, Action<Writer> values)
            {
                var body = new Writer();
                body.Byte(type);
                values(body);
                Byte(0xE3);
                UShort(body.Length);
                Bytes(body.ToArray());
            }
        }
    }
}
