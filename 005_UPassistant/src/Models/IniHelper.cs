using System;

namespace UPassistant.Models
{
    /// <summary>
    /// 配置基类: a settings holder kept in conf.ini in the program's folder (path), read and
    /// written through the shared static IniHelper.
    /// </summary>
    public abstract class IniHelper
    {
        /// <summary>
        /// The program's folder, ending in a separator.
        /// </summary>
        public string path = AppDomain.CurrentDomain.BaseDirectory;

        public virtual string ReadIniKeys(string section, string keys, string filePath = "")
        {
            return global::IniHelper.ReadIniKeys(section, keys, filePath);
        }

        public virtual void WriteIniKeys(string section, string key, string value, string filePath)
        {
            global::IniHelper.WriteIniKeys(section, key, value, filePath);
        }

        public abstract void Load();

        public abstract void Save(params string[] Args);
    }
}
