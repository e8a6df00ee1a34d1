/*
 * Plain data holder with four string properties, all freely readable and writable.
 */
namespace UPassistant
{
    public class MusicItem
    {
        public string name { get; set; }
        public string status { get; set; }
        public string nowmode { get; set; }
        public string Xowner { get; set; }

    }
}
