/*
 * Gives plain conf.ini access: reads fall back to path + "conf.ini" when filePath is empty or
 * whitespace, writes pass straight through, and Load and Save do nothing.
 */
namespace UPassistant.Models
{
    public class IniIO : IniHelper
    {
        public override void WriteIniKeys(string section, string key, string value, string filePath)
        {
            base.WriteIniKeys(section, key, value, filePath);
        }

        public override string ReadIniKeys(string section, string keys, string filePath = "")
        {
            return base.ReadIniKeys(section, keys, string.IsNullOrWhiteSpace(filePath) ? path + "conf.ini" : filePath);
        }
        public override void Load() { }
        public override void Save(string[] Args) { }
    }
}
