// Stand-in for the live site: the room API (room id, comment server, fans, from data/rooms.txt:
// "short id|room id|fans|popularity") and the comment server on the next port (join, heartbeat
// with a popularity reply). What is POSTed to /room/<id>/danmu (nickname, text) or
// /room/<id>/gift (nickname, gift, num) is relayed to every client joined to that room;
// /room/<id>/drop closes their connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandIn
{
    /// <summary>
    /// Handle answers the room API and the posted relays over HTTP, and the comment server gives
    /// each TCP connection its own thread, so the shared joined list is only touched under its
    /// lock. Each room lookup rereads data/rooms.txt. A comment packet is a 16-byte big-endian
    /// header, with the total length at offset 0 and the operation at offset 8, followed by the
    /// body. A join (operation 7) naming a known room adds the connection under its long room id,
    /// and a heartbeat (operation 2) gets operation 3 with the room's popularity as four bytes.
    /// Relayed comments and gifts go out as operation 5.
    /// </summary>
    static class LiveRoom
    {
        static int danmuPort;
        static readonly List<KeyValuePair<long, TcpClient>> joined = new List<KeyValuePair<long, TcpClient>>();

        /// <summary>
        /// One room of data/rooms.txt by its short or long id, or null.
        /// </summary>
        static string[] Room(string id)
        {
            foreach (string line in File.ReadAllLines(Program.DataDir + "rooms.txt"))
            {
                string[] f = line.Split('|');
                if (f.Length >= 4 && (f[0] == id || f[1] == id))
                    return f;
            }
            return null;
        }

        public static void StartDanmuServer(int port)
        {
            danmuPort = port;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public static bool Handle(HttpListenerContext ctx, string path)
        {
            string id = ctx.Request.QueryString["id"] ?? ctx.Request.QueryString["room_id"];
            string[] room = id == null ? null : Room(id);
            if (path.StartsWith("/room/v1/") && room == null)
            {
                Program.Reply(ctx, "application/json", "{\"code\":60004,\"msg\":\"room not found\"}");
                return true;
            }
            switch (path)
            {
                case "/room/v1/Room/room_init":
                    Program.Reply(ctx, "application/json", "{\"code\":0,\"data\":{\"room_id\":" + room[1] + ",\"short_id\":" + room[0] + "}}");
                    return true;
                case "/room/v1/Danmu/getConf":
                    Program.Reply(ctx, "application/json", "{\"code\":0,\"data\":{\"host\":\"127.0.0.1\",\"port\":" + danmuPort + ",\"token\":\"" + Guid.NewGuid().ToString("N") + "\"}}");
                    return true;
                case "/room/v1/Room/get_info":
                    Program.Reply(ctx, "application/json", "{\"code\":0,\"data\":{\"room_id\":" + room[1] + ",\"attention\":" + room[2] + ",\"online\":" + room[3] + "}}");
                    return true;
            }
            Match post = Regex.Match(path, "^/room/([0-9]+)/(danmu|gift|drop)$");
            if (!post.Success || ctx.Request.HttpMethod != "POST" || (room = Room(post.Groups[1].Value)) == null)
                return false;
            var form = Program.Form(ctx);
            string notice = null;
            if (post.Groups[2].Value == "danmu")
                notice = "{\"cmd\":\"DANMU_MSG\",\"info\":[[0,1,25,16777215],\"" + Program.Json(form["text"]) + "\",[1,\"" + Program.Json(form["nickname"]) + "\",0,0,0]]}";
            else if (post.Groups[2].Value == "gift")
                notice = "{\"cmd\":\"SEND_GIFT\",\"data\":{\"uname\":\"" + Program.Json(form["nickname"]) + "\",\"giftName\":\"" + Program.Json(form["gift"]) + "\",\"num\":" + int.Parse(form["num"] ?? "1") + "}}";
            int sent = 0;
            lock (joined)
            {
                foreach (var c in joined.ToArray())
                {
                    if (c.Key.ToString() != room[1])
                        continue;
                    try
                    {
                        if (notice == null)
                        {
                            c.Value.Close();
                            joined.Remove(c);
                        }
                        else
                            Send(c.Value, 5, Encoding.UTF8.GetBytes(notice));
                        sent++;
                    }
                    catch (Exception) { joined.Remove(c); }
                }
            }
            Program.Reply(ctx, "text/plain", post.Groups[2].Value + " to " + sent + " client(s)\n");
            return true;
        }

        static void Serve(TcpClient client)
        {
            try
            {
                Stream stream = client.GetStream();
                byte[] header = new byte[16];
                while (true)
                {
                    ReadFully(stream, header);
                    int length = ReadInt(header, 0), op = ReadInt(header, 8);
                    byte[] body = new byte[length - 16];
                    ReadFully(stream, body);
                    if (op == 7)
                    {
                        Match m = Regex.Match(Encoding.UTF8.GetString(body), "\"roomid\"\\s*:\\s*([0-9]+)");
                        if (!m.Success || Room(m.Groups[1].Value) == null)
                            break;
                        lock (joined)
                        {
                            joined.Add(new KeyValuePair<long, TcpClient>(long.Parse(Room(m.Groups[1].Value)[1]), client));
                            Send(client, 8, Encoding.UTF8.GetBytes("{\"code\":0}"));
                        }
                        Console.WriteLine("comment client joined room " + m.Groups[1].Value);
                    }
                    else if (op == 2)
                    {
                        string[] room = null;
                        lock (joined)
                            foreach (var c in joined)
                                if (c.Value == client)
                                    room = Room(c.Key.ToString());
                        int popularity = room == null ? 0 : int.Parse(room[3]);
                        lock (joined)
                            Send(client, 3, new[] { (byte)(popularity >> 24), (byte)(popularity >> 16), (byte)(popularity >> 8), (byte)popularity });
                    }
                }
            }
            catch (Exception) { }
            lock (joined)
                joined.RemoveAll(c => c.Value == client);
            client.Close();
        }

        static void Send(TcpClient client, int op, byte[] body)
        {
            byte[] packet = new byte[16 + body.Length];
            WriteInt(packet, 0, packet.Length);
            packet[5] = 16;
            WriteInt(packet, 8, op);
            WriteInt(packet, 12, 1);
            body.CopyTo(packet, 16);
            client.GetStream().Write(packet, 0, packet.Length);
        }

        static void ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) <= 0)
                    throw new EndOfStreamException();
        }

        static int ReadInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        static void WriteInt(byte[] b, int at, int value)
        {
            for (int i = 0; i < 4; i++)
                b[at + i] = (byte)(value >> (24 - 8 * i));
        }
    }
}
