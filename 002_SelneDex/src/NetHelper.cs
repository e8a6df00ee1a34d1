using System.Net.Sockets;
using SelneDex.BiliBili;

namespace SelneDex
{
    /// <summary>
    /// Contract for a client that connects to a server address and port and can disconnect.
    /// </summary>
    interface ITCPClient
    {
        /// <summary>
        /// 连接服务器
        /// </summary>
        /// <param name="ip">服务器IP</param>
        /// <param name="port">服务器端口</param>
        void start(System.Net.IPAddress ip, int port);

        /// <summary>
        /// 断开
        /// </summary>
        void stop();
    }

    /// <summary>
    /// POST的内容
    /// 内部结构体
    /// </summary>
    struct postItem
    {
        /// <summary>
        /// Body text sent with the POST to postUrl; Tag lets the caller tell requests apart.
        /// </summary>
        public string postData;
        public string postUrl;
        public string Tag;
    }
}
