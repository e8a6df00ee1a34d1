// Stand-in for the browser control's request-sniffing hook (NetCut), which hooks the requests of
// the WebBrowser control on Windows. Mono's WebBrowser loads nothing, so while installed this
// stand-in makes the requests that browser would make for the page this process was started on
// (the first http URL on the command line): the page, then each file the page refers to through a
// src or href attribute. RequestComplete is raised for each, on the thread that called Install.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace NetCut
{
    /// <summary>
    /// One finished request: Url is its path on the server, without the leading "/".
    /// </summary>
    public class NetTab
    {
        public string Url;
    }

    public class NetCut
    {
        public event EventHandler<NetTab> RequestComplete;

        private volatile bool installed;

        /// <summary>
        /// Starts watching: the page's requests are made on a worker thread and reported back on
        /// the thread that calls Install (through its synchronization context, when it has one).
        /// </summary>
        public void Install()
        {
            string page = Array.Find(Environment.GetCommandLineArgs(), a => a.StartsWith("http://") || a.StartsWith("https://"));
            installed = true;
            if (page == null)
                return;
            SynchronizationContext context = SynchronizationContext.Current;
            Thread worker = new Thread(() => Browse(new Uri(page), context)) { IsBackground = true };
            worker.Start();
        }

        public void Uninstall()
        {
            installed = false;
        }

        private void Browse(Uri page, SynchronizationContext context)
        {
            string html = Request(page, context);
            if (html == null)
                return;
            List<Uri> files = new List<Uri>();
            foreach (Match m in Regex.Matches(html, "(?:src|href)\\s*=\\s*[\"']([^\"']+)[\"']", RegexOptions.IgnoreCase))
            {
                Uri file;
                if (Uri.TryCreate(page, m.Groups[1].Value, out file) && !files.Contains(file))
                    files.Add(file);
            }
            foreach (Uri file in files)
            {
                if (!installed)
                    return;
                Request(file, context);
            }
        }

        /// <summary>
        /// Makes one request and reports it; returns the text of the answer, or null when it failed.
        /// </summary>
        private string Request(Uri url, SynchronizationContext context)
        {
            string text = null;
            try
            {
                using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    text = client.DownloadString(url);
                }
            }
            catch (WebException)
            {
                // the browser sees failed requests too
            }
            NetTab tab = new NetTab { Url = url.PathAndQuery.TrimStart('/') };
            SendOrPostCallback raise = _ =>
            {
                if (installed && RequestComplete != null)
                    RequestComplete(this, tab);
            };
            if (context != null)
                context.Post(raise, null);
            else
                raise(null);
            return text;
        }
    }
}
