// Stand-in server for what the program reaches on the internet and cannot reach here: the music
// sites (pages and audio files that Downer fetches, the music search), the live site (room API over
// HTTP, comment server over TCP on the next port), the sign-in service and the cloud socket (TCP on
// the port after that). It listens on loopback only, on the port given on its command
// line, and answers from its data folder (data/ beside the exe) and from what it is sent.
using System;
using System.Collections.Specialized;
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
            LiveRoom.StartDanmuServer(port + 1);
            SignIn.StartCloud(port + 2);
            Console.WriteLine("stand-in listening on http://127.0.0.1:" + port + "/, comment server on port " + (port + 1) + ", cloud on port " + (port + 2));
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
                if (!MusicSite.Handle(ctx, path) && !LiveRoom.Handle(ctx, path) && !SignIn.Handle(ctx, path))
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

        /// <summary>
        /// The fields of a form POST (application/x-www-form-urlencoded, UTF-8).
        /// </summary>
        public static NameValueCollection Form(HttpListenerContext ctx)
        {
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                return System.Web.HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
            }
        }

        /// <summary>
        /// Text escaped for a JSON string.
        /// </summary>
        public static string Json(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public static void Reply(HttpListenerContext ctx, string type, string text)
        {
            Reply(ctx, 200, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }
    }
}
