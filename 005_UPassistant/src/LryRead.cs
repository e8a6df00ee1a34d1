using System.IO;

namespace UPassistant
{
    /// <summary>
    /// 歌词输出: the lyrics file for OBS (obs点歌歌词.txt in mydocdir).
    /// </summary>
    public class LryRead
    {
        public static string LrcFile
        {
            get { return App.mydocdir + "obs点歌歌词.txt"; }
        }

        /// <summary>
        /// 清空歌词文件
        /// </summary>
        public void Clear()
        {
            Directory.CreateDirectory(App.mydocdir);
            File.WriteAllText(LrcFile, string.Empty);
        }
    }
}
