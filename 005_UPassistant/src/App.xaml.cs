using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Addons;
using SelneDex;
using SelneDex.BiliBili;
using UPassistant.Models;
using UPassistant.NewCLIB;
using UPassistant.UI;
using UPassistant.ViewModels;

namespace UPassistant
{
    /// <summary>
    /// App.xaml 的交互逻辑: the program's start and the objects every window shares.
    /// </summary>
    public partial class App : Application
    {
        public static MainController DoMC;
        public static danmushow osd;
        public static LiveDanmuClient B_eg;
        public static RQMEngine RQM;
        public static MusicPlayer musicPlayer;
        public static AddonsController addonsController;
        public static EGconfig egc;
        public static ENGconfig engc;
        public static UIconfig uic;
        public static RQMconfig rqmc;

        public static string accessid = "";
        /// <summary>
        /// Documents\UP主助手\
        /// </summary>
        public static string mydocdir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\UP主助手\\";
        public static bool isLogin = false;
        public static bool NeedAutoCloud = false;
        public static bool NeedAutoLogin = false;
        public static bool osdShow = true;
        /// <summary>
        /// The output of ConfigWindow's OutPutMode: 0 WaveOut, 1 DirectSound, 2 WASAPI.
        /// </summary>
        public static int audioOutPut = 0;
        public static double SystemSoundVol = 50;
        public static int botStwich = 0;
        public static short botRate = 0;
        /// <summary>
        /// Comments received since the start.
        /// </summary>
        public static int dmCount = 0;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            System.IO.Directory.CreateDirectory(mydocdir);

            B_eg = new LiveDanmuClient();
            engc = new ENGconfig();
            uic = new UIconfig();
            rqmc = new RQMconfig();
            egc = new EGconfig();
            musicPlayer = new MusicPlayer();
            RQM = new RQMEngine();
            addonsController = new AddonsController();
            engc.Load();
            rqmc.Load();
            musicPlayer.LoadPlugin();

            // The overlay starts with no display: uic.Load gives it the stored mode once its
            // settings are in.
            osd = new danmushow(DMTypeEnum.Null);
            DoMC = new MainController();
            egc.Load();
            uic.Load();
            NewDanMuConfig.getInstance().Load();
            NewDanMuWindow.Apply();

            B_eg.ReceivedDanmu += B_eg_ReceivedDanmu;

            MainWindow login = new MainWindow();
            login.Show();
            if (NeedAutoLogin && !String.IsNullOrEmpty(accessid))
            {
                login.button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        /// <summary>
        /// Hands each message of the live room on to the windows, the cloud, the add-ons and the
        /// song engine.
        /// </summary>
        private static void B_eg_ReceivedDanmu(DanmuInfo info)
        {
            if (info.type != "system" && info.type != "gift")
                dmCount++;
            DoMC.AddDMToInterface(info);
            DoMC.SendDMToCloud(info);
            string shown = UserNameMap.Map(info.nickname);
            osd.Dispatcher.Invoke(new Action(() => osd.ShowDM(shown, info.logtext, true)));
            NewDanMuWindow.ShowDM(shown, info.logtext);
            addonsController.SendActionLog(info);
            RQM.ReceiveDanmu(info);
        }

        /// <summary>
        /// true: pause or continue the song playing; false: cut to the next song.
        /// </summary>
        public static void PNPplayback(bool pauseOrContinue)
        {
            if (musicPlayer.wavePlayer == null)
                return;
            if (!pauseOrContinue)
            {
                musicPlayer._doStop();
            }
            else if (musicPlayer.GetPlayerStu() == MusicPlayer.PlayerStatus.Playing)
            {
                musicPlayer.wavePlayer.Pause();
            }
            else if (musicPlayer.GetPlayerStu() == MusicPlayer.PlayerStatus.Paused)
            {
                musicPlayer.wavePlayer.Play();
            }
        }
    }
}
