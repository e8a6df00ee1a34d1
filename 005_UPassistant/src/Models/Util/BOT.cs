namespace UPassistant.Models.Util
{
    /// <summary>
    /// 秘书机器人
    /// </summary>
    public static class BOT
    {
        /// <summary>
        /// The bot's name (conf.ini bot_name).
        /// </summary>
        public static string BName = "";
    }
}
