/*
 * Keeps one live room's comment stream open and turns its packets into events. Start hands the
 * work to a worker thread: connect resolves the room and the server over HTTP, then
 * ITCPClient.start opens the socket and sends the join packet. A timer then sends heartbeats while
 * a reader thread parses each packet into RPCHasChanged or ReceivedDanmu through hand. A failed
 * connect or read goes to lost, which closes the socket, marks the client dropped and asks
 * RetryConnector to retry. Its CallRetry handler, reconnect, loops until connect succeeds or Stop
 * clears InProcess.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SelneDex.BiliBili
{
    /// <summary>
    /// 直播间弹幕客户端
    /// Bilibili live comment protocol: the room id is resolved over HTTP, then a TCP connection to
    /// the comment server carries packets of a 16-byte big-endian header (total length, header
    /// length, version, operation, sequence) and a body. Join (7) and heartbeat (2) go out; the
    /// heartbeat reply (3) holds the popularity, notices (5) hold JSON (comments and gifts).
    /// Addresses come from conf.ini, section user: LiveApi and DanmuServer (host:port, used when
    /// the room API names none).
    /// </summary>
    public class LiveDanmuClient : ITCPClient
    {
        public delegate void rpcChanged(int RPC);
        public delegate void danmuReceived(DanmuInfo info);

        /// <summary>
        /// 人气值变化
        /// </summary>
        public event rpcChanged RPCHasChanged;

        /// <summary>
        /// 收到弹幕、礼物或系统消息
        /// </summary>
        public event danmuReceived ReceivedDanmu;

        /// <summary>
        /// 禁用方式2 (kept as a setting; conf.ini ForbiddenWay2)
        /// </summary>
        public bool forbidden_way2;

        /// <summary>
        /// True from Start until Stop.
        /// </summary>
        public bool InProcess { get; private set; }

        /// <summary>
        /// 当前人气值 (from the last heartbeat reply)
        /// </summary>
        public int RoomPeopleCount { get; private set; }

        private const int OP_HEARTBEAT = 2, OP_HEARTBEAT_REPLY = 3, OP_NOTICE = 5, OP_JOIN = 7;
        private const int HEARTBEAT_MS = 30000;

        private string roomid;
        /// <summary>
        /// This is the id that room_init returns for roomid. It stays 0 until the first connect, so
        /// GetRoomFans falls back to roomid.
        /// </summary>
        private long realRoomId;
        private string token = "";
        private TcpClient tcp;
        private Timer heartbeat;
        /// <summary>
        /// It is set and read on different threads (reader, worker, retry handler). It is true from
        /// a drop until the next socket opens.
        /// </summary>
        private volatile bool dropped;
        /// <summary>
        /// Heartbeats from the timer thread and the join packet of a new connection both write to
        /// the stream, so this lock keeps two packets from interleaving.
        /// </summary>
        private readonly object sendLock = new object();

        private static string ConfPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + "conf.ini"; }
        }

        private static string ApiBase
        {
            get
            {
                string api = IniHelper.ReadIniKeys("user", "LiveApi", ConfPath);
                return (api == "" ? "https://api.live.bilibili.com" : api).TrimEnd('/');
            }
        }

        /// <summary>
        /// 连接房间 (returns at once; the connection is made on a worker thread)
        /// </summary>
        public void Start(string roomid)
        {
            // A second Start while running is ignored, so reconnect is attached once per
            // Start/Stop pair.
            if (InProcess)
                return;
            this.roomid = roomid;
            InProcess = true;
            RetryConnector.CallRetry += reconnect;
            new Thread(() =>
            {
                try
                {
                    connect();
                }
                catch (Exception ex)
                {
                    // A failure of the first connect is handled like a drop, so it is retried too.
                    lost(ex);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 断开 (no reconnect follows)
        /// </summary>
        public void Stop()
        {
            InProcess = false;
            RetryConnector.CallRetry -= reconnect;
            ((ITCPClient)this).stop();
        }

        /// <summary>
        /// 获取粉丝数 (-1 when it cannot be had)
        /// </summary>
        public int GetRoomFans()
        {
            try
            {
                // Before the first connect, realRoomId is 0 and the id given to Start is used
                // instead.
                JObject info = getJson("/room/v1/Room/get_info?room_id=" + (realRoomId > 0 ? realRoomId.ToString() : roomid));
                return (int)info["data"]["attention"];
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        void ITCPClient.start(IPAddress ip, int port)
        {
            TcpClient client = new TcpClient();
            client.Connect(ip, port);
            // tcp is set only after Connect succeeds. readLoop and beat compare their own client
            // with it, so those of a replaced connection fall silent.
            tcp = client;
            // Clearing dropped lets the next lost start a new retry.
            dropped = false;
            send(OP_JOIN, "{\"roomid\":" + realRoomId + ",\"uid\":0,\"protover\":1,\"platform\":\"web\",\"token\":\"" + token + "\"}");
            // A due time of 0 sends the first heartbeat at once and then one every 30 seconds, so
            // popularity arrives soon after joining.
            heartbeat = new Timer(_ => beat(client), null, 0, HEARTBEAT_MS);
            new Thread(() => readLoop(client)) { IsBackground = true }.Start();
        }

        void ITCPClient.stop()
        {
            if (heartbeat != null)
                heartbeat.Dispose();
            if (tcp != null)
                tcp.Close();
        }

        /// <summary>
        /// Resolves the room and the comment server, then connects.
        /// </summary>
        private void connect()
        {
            // The id given to Start may differ from the one the server expects; the join packet
            // and getConf use the id that room_init returns.
            realRoomId = (long)getJson("/room/v1/Room/room_init?id=" + roomid)["data"]["room_id"];
            string host = null;
            int port = 0;
            try
            {
                JToken conf = getJson("/room/v1/Danmu/getConf?room_id=" + realRoomId)["data"];
                host = (string)conf["host"];
                port = (int)conf["port"];
                token = (string)conf["token"] ?? "";
            }
            catch (Exception ex)
            {
                // the room API names no server: the configured one is used
            }
            // With no host from the API, the DanmuServer setting or the built-in default is split
            // at ':'. A setting of "host:2243" connects to port 2243.
            if (string.IsNullOrEmpty(host))
            {
                string server = IniHelper.ReadIniKeys("user", "DanmuServer", ConfPath);
                string[] hp = (server == "" ? "broadcastlv.chat.bilibili.com:2243" : server).Split(':');
                host = hp[0];
                port = int.Parse(hp[1]);
            }
            IPAddress ip;
            // A host name is resolved, and its first IPv4 address is taken.
            if (!IPAddress.TryParse(host, out ip))
                ip = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
            ((ITCPClient)this).start(ip, port);
            notice("已连接到直播间 " + roomid);
        }

        /// <summary>
        /// Handler of RetryConnector.CallRetry: reconnects this client after a drop, until it
        /// connects or Stop is called.
        /// </summary>
        private void reconnect()
        {
            // CallRetry may reach a client that never dropped; it then does nothing.
            if (!dropped)
                return;
            // Each failed attempt waits two seconds. Stop ends the loop by clearing InProcess.
            while (InProcess)
            {
                try
                {
                    connect();
                    RetryConnector.getConnector().setRetryOver();
                    return;
                }
                catch (Exception ex)
                {
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// An unexpected end of the connection: reconnect through RetryConnector.
        /// </summary>
        private void lost(Exception ex)
        {
            ((ITCPClient)this).stop();
            // Stop closes the socket, which also ends in here through readLoop. InProcess being
            // false then keeps that from counting as a drop, and a true dropped keeps one drop
            // from asking for two retries.
            if (!InProcess || dropped)
                return;
            dropped = true;
            notice("连接中断，正在重连");
            RetryConnector.getConnector().retry();
        }

        private void readLoop(TcpClient client)
        {
            try
            {
                Stream stream = client.GetStream();
                byte[] header = new byte[16];
                while (true)
                {
                    readFully(stream, header);
                    int length = readInt(header, 0);
                    // The header length is the 16-bit value in bytes 4–5. Any header beyond 16
                    // bytes is read and discarded before the body.
                    int headerLength = (header[4] << 8) | header[5];
                    int op = readInt(header, 8);
                    // The body is the total length minus the header: a total of 20 with a 16-byte
                    // header leaves a 4-byte body, the size of a popularity reply.
                    byte[] body = new byte[length - headerLength];
                    if (headerLength > 16)
                        readFully(stream, new byte[headerLength - 16]);
                    readFully(stream, body);
                    if (op == OP_HEARTBEAT_REPLY && body.Length >= 4)
                    {
                        RoomPeopleCount = readInt(body, 0);
                        if (RPCHasChanged != null)
                            RPCHasChanged(RoomPeopleCount);
                    }
                    else if (op == OP_NOTICE)
                    {
                        onNotice(Encoding.UTF8.GetString(body));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the end of the current connection counts as a drop; a socket replaced by a
                // reconnect ends its loop silently.
                if (client == tcp)
                    lost(ex);
            }
        }

        private void onNotice(string json)
        {
            JObject msg = JObject.Parse(json);
            // Only the part before the first ':' is compared, so a cmd that carries suffixes after
            // colons still matches. Other commands are ignored.
            string cmd = ((string)msg["cmd"] ?? "").Split(':')[0];
            if (cmd == "DANMU_MSG")
            {
                JToken info = msg["info"];
                // In a DANMU_MSG, info[1] is the text and info[2][1] is the sender's name.
                hand(new DanmuInfo { nickname = (string)info[2][1], logtext = (string)info[1], type = "danmu" });
            }
            else if (cmd == "SEND_GIFT")
            {
                JToken data = msg["data"];
                hand(new DanmuInfo { nickname = (string)data["uname"], logtext = "赠送 " + (string)data["giftName"] + " x" + (string)data["num"], type = "gift" });
            }
        }

        private void notice(string text)
        {
            hand(new DanmuInfo { nickname = "系统消息", logtext = text, type = "system" });
        }

        private void hand(DanmuInfo info)
        {
            info.datetime = DateTime.Now.ToString();
            // Messages that threads still deliver after Stop are dropped here.
            if (InProcess && ReceivedDanmu != null)
                ReceivedDanmu(info);
        }

        private void beat(TcpClient client)
        {
            try
            {
                // A timer left over from a replaced connection sends nothing.
                if (client == tcp)
                    send(OP_HEARTBEAT, "[object Object]");
            }
            catch (Exception ex)
            {
                // the read loop sees the drop
            }
        }

        private void send(int op, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            byte[] packet = new byte[16 + data.Length];
            // The header bytes are: 0–3 total length, 4–5 header length 16, 6–7 version 1, 8–11
            // the op, and 12–15 sequence 1. A 50-byte body gives a total of 66.
            writeInt(packet, 0, packet.Length);
            packet[5] = 16;
            packet[7] = 1;
            writeInt(packet, 8, op);
            writeInt(packet, 12, 1);
            Array.Copy(data, 0, packet, 16, data.Length);
            lock (sendLock)
            {
                tcp.GetStream().Write(packet, 0, packet.Length);
            }
        }

        private static JObject getJson(string path)
        {
            using (WebClient web = new WebClient { Encoding = Encoding.UTF8 })
            {
                return JObject.Parse(web.DownloadString(ApiBase + path));
            }
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops. A return of 0 means the
        /// peer closed; it becomes an EndOfStreamException that ends readLoop.
        /// </summary>
        private static void readFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
        }

        private static int readInt(byte[] b, int at)
        {
            // Big-endian order: the bytes 00 00 01 02 give 258.
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        private static void writeInt(byte[] b, int at, int value)
        {
            // This is the inverse of readInt: 66 is written as 00 00 00 42.
            b[at] = (byte)(value >> 24);
            b[at + 1] = (byte)(value >> 16);
            b[at + 2] = (byte)(value >> 8);
            b[at + 3] = (byte)value;
        }
    }
}
