// Stand-in for SQL Server: speaks as much of TDS as System.Data.SqlClient uses to log in and run a
// batch, and runs each batch's text on an SQLite database built at start from a .sql script.
// Usage: SqlServer <port> <script.sql>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// Serves each connection on its own task, and every batch runs on one shared in-memory SQLite
    /// database under a lock. Unlike SQL Server, batch text must be SQLite SQL, so T-SQL and stored
    /// procedure calls fail. Only the first result set's rows are sent back.
    /// </summary>
    class Program
    {
        private static readonly SqliteConnection database = new SqliteConnection("Data Source=:memory:");

        static void Main(string[] args)
        {
            database.Open();
            using (var command = database.CreateCommand())
            {
                command.CommandText = File.ReadAllText(args[1]);
                command.ExecuteNonQuery();
            }
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        var (type, message) = ReadMessage(stream);
                        if (type == 0x12)
                        {
                            Send(stream, new byte[] { 0x01, 0x00, 0x0B, 0x00, 0x01, 0x04, 0x00, 0x0C, 0x00, 0x01, 0xFF, 0x02, 0x00 });
                        }
                        else if (type == 0x10)
                        {
                            // The incoming message is never read, so any login name and password
                            // is accepted, unlike SQL Server, which checks them.
                            var reply = new List<byte> { 0xAD };
                            var ack = new List<byte> { 0x01, 0x74, 0x00, 0x00, 0x04 };
                            ack.AddRange(BVarChar("SqlServer"));
                            ack.AddRange(new byte[] { 1, 0, 0, 0 });
                            reply.AddRange(BitConverter.GetBytes((ushort)ack.Count));
                            reply.AddRange(ack);
                            reply.AddRange(Done(0, 0));
                            Send(stream, reply.ToArray());
                        }
                        else if (type == 0x01)
                        {
                            var headers = BitConverter.ToInt32(message, 0);
                            Send(stream, Run(Encoding.Unicode.GetString(message, headers, message.Length - headers)));
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Reads packets until the one whose status has the end-of-message bit.
        /// </summary>
        private static (byte, byte[]) ReadMessage(Stream stream)
        {
            var message = new List<byte>();
            var header = new byte[8];
            while (true)
            {
                stream.ReadExactly(header);
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                message.AddRange(body);
                if ((header[1] & 0x01) != 0)
                {
                    return (header[0], message.ToArray());
                }
            }
        }

        private static void Send(Stream stream, byte[] reply)
        {
            byte packetId = 1;
            for (int offset = 0; offset == 0 || offset < reply.Length; offset += 4088)
            {
                var size = Math.Min(4088, reply.Length - offset);
                var last = offset + size >= reply.Length;
                var packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[6] = packetId++;
                Array.Copy(reply, offset, packet, 8, size);
                stream.Write(packet);
            }
        }

        private static byte[] Run(string sql)
        {
            var reply = new List<byte>();
            try
            {
                lock (database)
                {
                    using (var command = database.CreateCommand())
                    {
                        command.CommandText = sql;
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.FieldCount == 0)
                            {
                                reply.AddRange(Done(0x0010, Math.Max(reader.RecordsAffected, 0)));
                                return reply.ToArray();
                            }
                            var rows = new List<object[]>();
                            while (reader.Read())
                            {
                                var values = new object[reader.FieldCount];
                                reader.GetValues(values);
                                rows.Add(values);
                            }
                            // SQLite types values, not columns: a column is real if any value is,
                            // else integer if any value is, else text.
                            var kinds = Enumerable.Range(0, reader.FieldCount)
                                .Select(i => rows.Any(r => r[i] is double) ? 'f' : rows.Any(r => r[i] is long) ? 'i' : 't').ToArray();
                            reply.Add(0x81);
                            reply.AddRange(BitConverter.GetBytes((ushort)kinds.Length));
                            for (int i = 0; i < kinds.Length; i++)
                            {
                                reply.AddRange(new byte[] { 0, 0, 0, 0, 0x01, 0x00 });
                                reply.AddRange(kinds[i] == 'f' ? new byte[] { 0x6D, 8 } : kinds[i] == 'i' ? new byte[] { 0x26, 4 }
                                    : new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                                reply.AddRange(BVarChar(reader.GetName(i)));
                            }
                            foreach (var row in rows)
                            {
                                reply.Add(0xD1);
                                for (int i = 0; i < kinds.Length; i++)
                                {
                                    reply.AddRange(Value(kinds[i], row[i]));
                                }
                            }
                            reply.AddRange(Done(0x0010, rows.Count));
                        }
                    }
                }
            }
            catch (SqliteException ex)
            {
                reply.Clear();
                var error = new List<byte>();
                // Error numbers are 50000 plus SQLite's error code, not SQL Server's own numbers.
                error.AddRange(BitConverter.GetBytes(50000 + ex.SqliteErrorCode));
                error.AddRange(new byte[] { 1, 16 });
                error.AddRange(BitConverter.GetBytes((ushort)ex.Message.Length));
                error.AddRange(Encoding.Unicode.GetBytes(ex.Message));
                error.AddRange(BVarChar("SqlServer"));
                error.AddRange(BVarChar(""));
                error.AddRange(BitConverter.GetBytes(1));
                reply.Add(0xAA);
                reply.AddRange(BitConverter.GetBytes((ushort)error.Count));
                reply.AddRange(error);
                reply.AddRange(Done(0x0002, 0));
            }
            return reply.ToArray();
        }

        private static byte[] Value(char kind, object value)
        {
            if (value is DBNull)
            {
                return kind == 't' ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 };
            }
            if (kind == 'f')
            {
                return new byte[] { 8 }.Concat(BitConverter.GetBytes(Convert.ToDouble(value))).ToArray();
            }
            if (kind == 'i')
            {
                return new byte[] { 4 }.Concat(BitConverter.GetBytes(Convert.ToInt32(value))).ToArray();
            }
            var text = Encoding.Unicode.GetBytes(Convert.ToString(value));
            return BitConverter.GetBytes((ushort)text.Length).Concat(text).ToArray();
        }

        private static byte[] BVarChar(string text)
        {
            return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
        }

        private static byte[] Done(ushort status, long rows)
        {
            return new byte[] { 0xFD }.Concat(BitConverter.GetBytes(status)).Concat(new byte[] { 0, 0 }).Concat(BitConverter.GetBytes(rows)).ToArray();
        }
    }
}
