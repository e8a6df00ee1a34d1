using System;
using SelneDex;
using SelneDex.BiliBili;

namespace LiveRoomExample
{
    /// <summary>
    /// Connects to a live room and prints each comment, gift and viewer count.
    /// Usage: LiveRoom.exe roomid [live api base, kept in conf.ini as user/LiveApi]
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 1)
                IniHelper.WriteIniKeys("user", "LiveApi", args[1], AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
            LiveDanmuClient client = new LiveDanmuClient();
            client.ReceivedDanmu += info => Console.WriteLine("[" + info.datetime + "] " + info.type + " " + info.nickname + ": " + info.logtext);
            client.RPCHasChanged += rpc => Console.WriteLine("viewers: " + rpc);
            client.Start(args[0]);
            Console.WriteLine("fans: " + client.GetRoomFans() + " (Enter to stop)");
            Console.ReadLine();
            client.Stop();
        }
    }
}
