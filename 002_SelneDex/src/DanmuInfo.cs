namespace SelneDex
{
    /// <summary>
    /// One message of the live room. type: "gift" for a gift, "system" for a notice of the
    /// engine, anything else (here "danmu") for a comment.
    /// </summary>
    public class DanmuInfo
    {
        public string nickname;
        public string logtext;
        public string datetime;
        public string type;
    }
}
