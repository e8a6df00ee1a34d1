using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using SelneDex;

namespace UPassistant.CloudLib
{
    /// <summary>
    /// 云服务连接设置
    /// </summary>
    public class CloudConfig
    {
        public IPAddress sIp;
        /// <summary>
        /// The line sent as heartbeat.
        /// </summary>
        public string heartBeat;
        public int port = 9527;
    }

    /// <summary>
    /// 云服务客户端: a TCP connection to the cloud that carries text lines, UTF-8: the heartbeat
    /// line every few seconds, and one JSON line per comment.
    /// </summary>
    public class UpcsClient
    {
        /// <summary>
        /// The cloud dropped the connection (not raised after Disconnect).
        /// </summary>
        public event EventHandler Socket_Disconnected;

        private const int HEARTBEAT_MS = 5000;

        private readonly CloudConfig config;
        private TcpClient tcp;
        private StreamWriter writer;
        private Timer heartbeat;
        private readonly object sendLock = new object();
        private volatile bool connecting;

        public UpcsClient(CloudConfig config)
        {
            this.config = config;
        }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// 连接 (returns at once; the connection is made on a worker thread)
        /// </summary>
        public void Connect()
        {
            if (IsConnected || connecting)
                return;
            connecting = true;
            new Thread(() =>
            {
                try
                {
                    TcpClient client = new TcpClient();
                    client.Connect(config.sIp, config.port);
                    lock (sendLock)
                    {
                        tcp = client;
                        writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                        IsConnected = true;
                    }
                    heartbeat = new Timer(_ => send(config.heartBeat), null, 0, HEARTBEAT_MS);
                    new Thread(() => readLoop(client)) { IsBackground = true }.Start();
                }
                catch (Exception ex)
                {
                    LogHelper.WirteLog("云服务连接失败", ex);
                }
                finally
                {
                    connecting = false;
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 断开
        /// </summary>
        public void Disconnect()
        {
            lock (sendLock)
            {
                IsConnected = false;
                close();
            }
        }

        /// <summary>
        /// Sends one comment as a JSON line.
        /// </summary>
        public void SendMessage(DanmuInfo danmu)
        {
            send(JsonConvert.SerializeObject(danmu));
        }

        private void send(string line)
        {
            try
            {
                lock (sendLock)
                {
                    if (IsConnected)
                        writer.WriteLine(line);
                }
            }
            catch (Exception ex)
            {
                // the read loop sees the drop
            }
        }

        /// <summary>
        /// Reads until the connection ends; the cloud sends nothing the client needs.
        /// </summary>
        private void readLoop(TcpClient client)
        {
            try
            {
                byte[] buffer = new byte[1024];
                while (client.GetStream().Read(buffer, 0, buffer.Length) > 0)
                {
                }
            }
            catch (Exception ex)
            {
            }
            bool dropped;
            lock (sendLock)
            {
                dropped = IsConnected && client == tcp;
                if (dropped)
                {
                    IsConnected = false;
                    close();
                }
            }
            if (dropped && Socket_Disconnected != null)
                Socket_Disconnected(this, EventArgs.Empty);
        }

        private void close()
        {
            if (heartbeat != null)
                heartbeat.Dispose();
            if (tcp != null)
                tcp.Close();
        }
    }
}
