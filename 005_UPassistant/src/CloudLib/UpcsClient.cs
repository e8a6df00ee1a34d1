using System;
using System.Net;
using SelneDex;

namespace UPassistant.CloudLib
{
    /// <summary>
    /// 云服务连接设置
    /// </summary>
    public class CloudConfig
    {
        public IPAddress sIp;
        public string heartBeat;
        public int port = 9527;
    }

    /// <summary>
    /// 云服务客户端
    /// </summary>
    public class UpcsClient
    {
        public event EventHandler Socket_Disconnected;

        public UpcsClient(CloudConfig config) { }

        public bool IsConnected { get; private set; }

        public void Connect() { }
        public void Disconnect() { }
        public void SendMessage(DanmuInfo danmu) { }
    }
}
