// Stand-in server for what the program reaches on the internet and cannot reach here: the music
// sites (pages and audio files that Downer fetches). It listens on loopback only, on the port given
// on its command line, and answers from its data folder (data/ beside the exe).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace StandIn
{
    static class Program
    {
        public static string DataDir = AppDomain.CurrentDomain.BaseDirectory + "data" + Path.DirectorySeparatorChar;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("stand-in listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (!MusicSite.Handle(ctx, path))
                    Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                try { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message)); } catch (Exception) { }
            }
        }

        public static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        public static void Reply(HttpListenerContext ctx, string type, string text)
        {
            Reply(ctx, 200, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }
    }
}
