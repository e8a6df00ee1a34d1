namespace UPassistant.Models.Util
{
    /// <summary>
    /// 公共配置 of the bot (the TTS add-on).
    /// </summary>
    public static class PubConf
    {
        /// <summary>
        /// True while an add-on named for TTS is loaded and enabled.
        /// </summary>
        public static bool TTS_Enable
        {
            get
            {
                return App.addonsController != null && App.addonsController.addonsn.Exists(a => a.enable && a.name.ToUpper().Contains("TTS"));
            }
        }

        /// <summary>
        /// The bot switch of the main window.
        /// </summary>
        public static bool TTS_Switch = false;
    }
}
