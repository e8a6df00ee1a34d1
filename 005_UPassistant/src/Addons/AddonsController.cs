using System.Collections.Generic;
using SelneDex;

namespace Addons
{
    /// <summary>
    /// 插件控制器
    /// </summary>
    public class AddonsController
    {
        public List<addonitem> addonsn = new List<addonitem>();

        public void InitDll() { }
        public void Start() { }
        public void Stop() { }
        public void Shutdown() { }
        public void SendActionLog(DanmuInfo log) { }
        public void SendCommand(string name, string command) { }
        public void Admin(string name) { }
        public addonitem FindAddon(string name) { return addonsn.Find(a => a.name == name); }
        public void SetQuickStart(addonitem item, bool on) { }
    }

    /// <summary>
    /// 插件信息
    /// </summary>
    public class addonitem
    {
        public string name;
        public string icon_filename;
        public int quickstart;
        public bool enable;
    }
}
