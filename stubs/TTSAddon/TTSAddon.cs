// Stand-in add-on for the TTS add-on (which reads comments aloud and is not part of this program):
// it writes each start, stop, action log, command and admin call it gets into TTSAddon.log beside
// its DLL, so that the host's add-on calls can be followed here.
using System;
using System.IO;
using Addons;
using SelneDex;

namespace TTSAddon
{
    public class TTSAddon : IAddon
    {
        private static string LogFile
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(TTSAddon).Assembly.Location), "TTSAddon.log"); }
        }

        public string Name
        {
            get { return "TTS语音"; }
        }

        public string Icon
        {
            get { return "tts.png"; }
        }

        public void Start()
        {
            write("start");
        }

        public void Stop()
        {
            write("stop");
        }

        public void ReceiveLog(DanmuInfo log)
        {
            write("log " + log.nickname + ": " + log.logtext);
        }

        public void ReceiveCommand(string command)
        {
            write(command == "admin" ? "admin" : "command " + command);
        }

        private static void write(string line)
        {
            lock (typeof(TTSAddon))
            {
                File.AppendAllText(LogFile, line + Environment.NewLine);
            }
        }
    }
}
