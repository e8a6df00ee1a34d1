/*
 * Drives an AddonsController over the TTSAddon DLL copied into an addons folder beside the test
 * binaries, then checks what the add-on wrote to TTSAddon.log and what a second controller reads
 * back through FindAddon. Every test builds its controllers through Loaded, which calls InitDll
 * before Start. The constructor recopies the DLL and icon and deletes addons.ini and the log, so
 * no earlier test leaves either behind.
 */
using System;
using System.IO;
using Addons;
using SelneDex;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// The add-on controller with the stand-in TTS add-on in addons\ beside the tests.
    /// </summary>
    public class AddonsTests : IDisposable
    {
        // As the controller names it: under the test host the base directory has no final separator.
        private static readonly string folder = AppDomain.CurrentDomain.BaseDirectory + "addons";
        /// <summary>
        /// The TTSAddon stub appends one line per call beside its own DLL, so the copy loaded from
        /// folder writes its log here.
        /// </summary>
        private static readonly string log = Path.Combine(folder, "TTSAddon.log");

        public AddonsTests()
        {
            // The folder must exist before the deletes below, because File.Delete throws for a
            // missing directory but not for a missing file.
            Directory.CreateDirectory(folder);
            // Overwrite is true because every test's constructor copies into the same folder.
            foreach (string f in new[] { "TTSAddon.dll", "tts.png" })
                File.Copy(StandIn.Output("stubs/TTSAddon", f), Path.Combine(folder, f), true);
            File.Delete(Path.Combine(folder, "addons.ini"));
            File.Delete(log);
        }

        public void Dispose()
        {
            File.Delete(Path.Combine(folder, "addons.ini"));
        }

        /// <summary>
        /// Start here makes the add-on write "start", which is why that line leads the expected
        /// log.
        /// </summary>
        private static AddonsController Loaded()
        {
            AddonsController controller = new AddonsController();
            controller.InitDll();
            controller.Start();
            return controller;
        }

        [Fact]
        public void The_add_on_receives_logs_commands_and_admin_calls()
        {
            AddonsController controller = Loaded();
            controller.SendActionLog(new DanmuInfo { nickname = "小明", logtext = "主播好" });
            controller.SendCommand("TTS语音", "speak");
            controller.Admin("TTS语音");
            controller.Stop();

            // The add-on writes "admin" only for the command text admin, so this line shows that
            // Admin reached ReceiveCommand with that text.
            Assert.Equal(new[] { "start", "log 小明: 主播好", "command speak", "admin", "stop" }, File.ReadAllLines(log));
            Assert.EndsWith("tts.png", controller.FindAddon("TTS语音").icon_filename);
        }

        [Fact]
        public void A_quick_start_slot_is_kept_across_a_new_controller()
        {
            AddonsController first = Loaded();
            first.SetQuickStart(first.FindAddon("TTS语音"), true);

            // A fresh controller reads the slot back, so the setting must outlive the first
            // controller.
            Assert.Equal(1, Loaded().FindAddon("TTS语音").quickstart);

            first.SetQuickStart(first.FindAddon("TTS语音"), false);
            Assert.Equal(0, Loaded().FindAddon("TTS语音").quickstart);
        }

        [Fact]
        public void A_disabled_add_on_gets_no_logs_and_stays_off()
        {
            AddonsController first = Loaded();
            first.SetEnable(first.FindAddon("TTS语音"), false);
            // The first controller's Start has already written "start"; deleting the log now means
            // any log found later comes from the second controller.
            File.Delete(log);

            AddonsController second = Loaded();
            second.SendActionLog(new DanmuInfo { nickname = "小明", logtext = "主播好" });
            second.SendCommand("TTS语音", "speak");

            Assert.False(second.FindAddon("TTS语音").enable);
            // With no file at all, the second controller never even called Start on the add-on,
            // since Start always writes a line.
            Assert.False(File.Exists(log));
        }
    }
}
