// SQL Server stand-in: not SQL Server, but a plain stand-in that lets SqlPersister's code run here.
// It speaks just enough of SQL Server's protocol (TDS) for System.Data.SqlClient to log in, run SQL
// batches and begin, commit or roll back transactions, and hands each SQL text to SQLite, on the file
// <folder>/<database>.db, database being the client's Initial Catalog. It returns no result sets.
// Usage: SqlServerStandIn [port, default 1433] [folder, default the working folder]
using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DBShardTools.Stubs {
    /// <summary>
    /// The SQL Server stand-in: TDS on 127.0.0.1, SQL run on SQLite
    /// </summary>
    public class Program {
        private const int PacketSize = 4096;

        /// <summary>
        /// Listens on 127.0.0.1 and serves each client on its own thread.
        /// </summary>
        /// <param name="args">The port and the folder of the database files.</param>
        public static void Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string folder = args.Length > 1 ? args[1] : ".";
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, databases in {1}", port, Path.GetFullPath(folder));
            while (true) {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, folder)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client, string folder) {
            SQLiteConnection db = null;
            long transactionId = 0;
            try {
                using (client)
                using (NetworkStream stream = client.GetStream()) {
                    byte type;
                    byte[] data;
                    while ((data = ReadMessage(stream, out type)) != null) {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                        int count;
                        switch (type) {
                            case 0x12: // PRELOGIN
                                PreLogin(w);
                                break;
                            case 0x10: // LOGIN7: any user and password
                                int offset = BitConverter.ToUInt16(data, 68), length = BitConverter.ToUInt16(data, 70);
                                string database = Encoding.Unicode.GetString(data, offset, length * 2);
                                // SQLite creates the file when it is missing, so a login naming an
                                // unknown Initial Catalog starts an empty database here, where SQL
                                // Server would refuse the login.
                                db = new SQLiteConnection(string.Format("Data Source={0};Version=3", Path.Combine(folder, database + ".db")));
                                db.Open();
                                LoginAck(w);
                                Done(w, 0, 0);
                                break;
                            case 0x01: // SQL batch
                                int headers = BitConverter.ToInt32(data, 0);
                                if (Execute(db, Encoding.Unicode.GetString(data, headers, data.Length - headers), w, out count)) {
                                    Done(w, 0x10, count);
                                }
                                break;
                            case 0x0E: // transaction manager request: 5 begin, 7 commit, 8 rollback
                                int request = BitConverter.ToUInt16(data, BitConverter.ToInt32(data, 0));
                                string sql = request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK";
                                if (Execute(db, sql, w, out count)) {
                                    if (request == 5) {
                                        transactionId++;
                                    }
                                    EnvChange(w, request == 5 ? (byte)8 : request == 7 ? (byte)9 : (byte)10, request == 5, transactionId);
                                    Done(w, 0, 0);
                                }
                                break;
                            case 0x06: // attention
                                // Each batch is run to its end before the next message is read, so
                                // this only acknowledges the attention and cancels nothing, unlike
                                // SQL Server, which stops the running request.
                                Done(w, 0x20, 0);
                                break;
                        }
                        w.Flush();
                        WriteMessage(stream, reply.ToArray());
                    }
                }
            } catch (IOException) {
            } finally {
                if (db != null) {
                    db.Dispose();
                }
            }
        }

        private static bool Execute(SQLiteConnection db, string sql, BinaryWriter w, out int count) {
            count = 0;
            try {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, db)) {
                    count = Math.Max(cmd.ExecuteNonQuery(), 0);
                }
                return true;
            } catch (Exception e) {
                WriteError(w, e.Message);
                Done(w, 0x02, 0);
                return false;
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type) {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do {
                if (stream.ReadAtLeast(header, 8, false) < 8) {
                    return null;
                }
                type = header[0];
                byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(payload);
                message.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static void WriteMessage(Stream stream, byte[] message) {
            byte packetId = 1;
            int offset = 0;
            do {
                int length = Math.Min(PacketSize - 8, message.Length - offset);
                bool last = offset + length == message.Length;
                byte[] header = { 0x04, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(message, offset, length);
                offset += length;
            } while (offset < message.Length);
        }

        private static void PreLogin(BinaryWriter w) {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off)
            byte[][] values = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++) {
                w.Write((byte)i);
                WriteBigEndian(w, offset);
                WriteBigEndian(w, values[i].Length);
                offset += values[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] value in values) {
                w.Write(value);
            }
        }

        private static void LoginAck(BinaryWriter w) {
            const string program = "SqlServerStandIn";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteBVarChar(w, program);
            w.Write(new byte[] { 16, 0, 0, 0 });
        }

        private static void EnvChange(BinaryWriter w, byte type, bool isNew, long transactionId) {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + 8 + 1));
            w.Write(type);
            if (!isNew) {
                w.Write((byte)0);
            }
            w.Write((byte)8);
            w.Write(transactionId);
            if (isNew) {
                w.Write((byte)0);
            }
        }

        private static void WriteError(BinaryWriter w, string message) {
            const string server = "SqlServerStandIn";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            WriteBVarChar(w, server);
            WriteBVarChar(w, string.Empty);
            w.Write(1);
        }

        private static void Done(BinaryWriter w, ushort status, int count) {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write((ulong)count);
        }

        private static void WriteBVarChar(BinaryWriter w, string value) {
            w.Write((byte)value.Length);
            w.Write(Encoding.Unicode.GetBytes(value));
        }

        private static void WriteBigEndian(BinaryWriter w, int value) {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }
    }
}
