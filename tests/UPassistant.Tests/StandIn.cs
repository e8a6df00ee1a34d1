/*
 * Starts the StandIn server program once, serves its HTTP base address to the test classes, and
 * stops it when done. xUnit builds StandIn as a collection fixture, so every class in the
 * "StandIn" collection receives the same instance. The constructor finds a free loopback port,
 * starts Server.exe on it, records its console output, and returns only once a page request
 * succeeds. Run and Output also find and start other built programs by folder name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// Starts the stand-in server (stubs/Server) once for the tests that need it, on a free loopback port.
    /// </summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// Five levels up from bin/&lt;configuration&gt;/net48 of the test project is the folder
        /// that holds every project.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        /// <summary>
        /// The name of the folder above net48, that is the build configuration the tests were built
        /// with.
        /// </summary>
        public static readonly string Config = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;

        public readonly int Port;
        public readonly string Base;
        private readonly Process server;
        private readonly List<string> printed = new List<string>();

        public StandIn()
        {
            // Binding port 0 lets the OS pick a free port; the listener is stopped at once so the
            // server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Base = "http://127.0.0.1:" + Port + "/";
            server = Run(Output("stubs/Server", "Server.exe"), Port.ToString());
            // Output lines arrive on another thread, so the list is locked here and in Printed. A
            // null Data marks the end of the stream and is skipped.
            server.OutputDataReceived += (s, e) => { lock (printed) if (e.Data != null) printed.Add(e.Data); };
            server.BeginOutputReadLine();
            // Up to 100 attempts, 100 ms apart (about ten seconds). A WebException means the
            // server is not listening yet.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new WebClient().DownloadString(Base + "page/qqmusic/1001");
                    return;
                }
                catch (WebException) { Thread.Sleep(100); }
            }
            throw new Exception("the stand-in did not start");
        }

        /// <summary>
        /// Waits until the stand-in has printed a line that starts with the text; true when it did.
        /// </summary>
        public bool Printed(string start, int seconds = 10)
        {
            // Checks every 100 ms, so the default of 10 seconds gives 100 checks.
            for (int i = 0; i < seconds * 10; i++)
            {
                lock (printed)
                    if (printed.Exists(l => l.StartsWith(start)))
                        return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// The build output folder of a part, e.g. Output("001_Downer", "Downer.exe").
        /// </summary>
        public static string Output(string part, string file)
        {
            return Path.Combine(Root, part, "bin", Config, "net48", file);
        }

        /// <summary>
        /// Runs a .NET program under mono (on Windows, directly).
        /// </summary>
        public static Process Run(string exe, string args)
        {
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // UseShellExecute must be false for standard output to be redirected. The exe path is
            // quoted because it is passed to mono as one argument.
            ProcessStartInfo info = new ProcessStartInfo(windows ? exe : "mono", windows ? args : "\"" + exe + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public void Dispose()
        {
            // Errors from Kill, for instance when the process has already exited, are ignored.
            try { server.Kill(); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Ties the "StandIn" collection name to the fixture, so every class in the collection shares
    /// one server.
    /// </summary>
    [CollectionDefinition("StandIn")]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
