// Stand-in for the sign-in service and the cloud socket. Accounts are the lines
// "user|password|access id|state" of data/accounts.txt (state 1: active, 2: blocked).
// /ucenter/softwareapi/soft_login is the login page; do_soft_login.html answers a right password
// with the access id in #sec_content and "true" in #accept_content, a wrong one with neither;
// accesslogin answers ["True","1"] for an active access id, ["True","<state>"] for another state
// and ["F","0"] for an unknown one. The cloud socket (third port) prints every line it gets;
// POST /cloud/drop closes its connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    static class SignIn
    {
        static readonly List<TcpClient> cloudClients = new List<TcpClient>();

        static string[] Account(Func<string[], bool> match)
        {
            foreach (string line in File.ReadAllLines(Program.DataDir + "accounts.txt"))
            {
                string[] f = line.Split('|');
                if (f.Length >= 4 && match(f))
                    return f;
            }
            return null;
        }

        public static bool Handle(HttpListenerContext ctx, string path)
        {
            switch (path)
            {
                case "/ucenter/softwareapi/soft_login":
                    Program.Reply(ctx, "text/html", "<html><body><form method=\"post\" action=\"do_soft_login.html\">" +
                        "<input name=\"username\"/><input name=\"password\" type=\"password\"/><button type=\"submit\">登录</button></form></body></html>");
                    return true;
                case "/ucenter/softwareapi/do_soft_login.html":
                    var login = Program.Form(ctx);
                    string[] user = Account(f => f[0] == login["username"] && f[1] == login["password"]);
                    Program.Reply(ctx, "text/html", user == null
                        ? "<html><body><p>用户名或密码错误</p></body></html>"
                        : "<html><body><p>登录成功</p><div id=\"sec_content\">" + user[2] + "</div><div id=\"accept_content\">true</div></body></html>");
                    return true;
                case "/ucenter/softwareapi/accesslogin":
                    string id = Program.Form(ctx)["access_id"];
                    string[] known = Account(f => f[2] == id);
                    Program.Reply(ctx, "application/json", known == null ? "[\"F\",\"0\"]" : "[\"True\",\"" + known[3] + "\"]");
                    return true;
                case "/cloud/drop":
                    lock (cloudClients)
                    {
                        foreach (TcpClient c in cloudClients)
                            c.Close();
                        cloudClients.Clear();
                    }
                    Program.Reply(ctx, "text/plain", "dropped\n");
                    return true;
            }
            return false;
        }

        public static void StartCloud(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (cloudClients)
                        cloudClients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Serve(TcpClient client)
        {
            Console.WriteLine("cloud client connected");
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                    Console.WriteLine((line.StartsWith("{") ? "cloud message: " : "cloud heartbeat: ") + line);
            }
            catch (Exception) { }
            Console.WriteLine("cloud client gone");
        }
    }
}
