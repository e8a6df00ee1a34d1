using System;
using System.IO;
using System.Windows.Forms;

namespace Downer
{
    static class Program
    {
        /// <summary>
        /// True while the one download of this process runs; DownerForm clears it when it closes.
        /// </summary>
        public static bool inPorcess = false;

        private static long nowId;

        /// <summary>
        /// 下载一首歌: Downer.exe id url musicid mode name
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: Downer.exe <id> <page url> <music id> <mode> <name>");
                return;
            }
            Directory.CreateDirectory(Application.StartupPath + "\\cache");
            long.TryParse(args[0], out nowId);
            inPorcess = true;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            DownerForm form = new DownerForm(nowId, args[1], args[2], args[3], args[4]);
            // The qqmusic mode and a bad mode finish inside the constructor: then there is nothing left to run.
            if (inPorcess)
            {
                Application.Run(form);
            }
        }

        /// <summary>
        /// 结束下载 id 的进程
        /// </summary>
        public static void Stop(long id)
        {
            if (id == nowId)
            {
                Application.Exit();
            }
        }
    }
}
