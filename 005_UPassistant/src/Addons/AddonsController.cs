using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SelneDex;

namespace Addons
{
    /// <summary>
    /// 插件接口: an add-on is a public class in a DLL of addons\ beside the exe.
    /// </summary>
    public interface IAddon
    {
        /// <summary>
        /// The name it is listed and called by.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Its icon for the quick-start bar, a file name in addons\.
        /// </summary>
        string Icon { get; }

        void Start();

        void Stop();

        /// <summary>
        /// One action log: a comment of the live room, or a notice such as "[TTS]Start;".
        /// </summary>
        void ReceiveLog(DanmuInfo log);

        /// <summary>
        /// A command of the host, e.g. "admin" to open its admin screen.
        /// </summary>
        void ReceiveCommand(string command);
    }

    /// <summary>
    /// 插件控制器: loads the add-ons of addons\, keeps each one's enabled state and quick-start
    /// slot in addons\addons.ini, and hands the host's calls on to the enabled ones.
    /// </summary>
    public class AddonsController
    {
        public List<addonitem> addonsn = new List<addonitem>();

        private readonly Dictionary<string, IAddon> addons = new Dictionary<string, IAddon>();
        private readonly List<string> started = new List<string>();
        private readonly object addonsLock = new object();

        private static string Folder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + "addons" + Path.DirectorySeparatorChar; }
        }

        private static string SettingsFile
        {
            get { return Folder + "addons.ini"; }
        }

        /// <summary>
        /// 加载插件 from addons\.
        /// </summary>
        public void InitDll()
        {
            if (!Directory.Exists(Folder))
                return;
            foreach (string dll in Directory.GetFiles(Folder, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(dll).GetExportedTypes();
                }
                catch (Exception ex)
                {
                    // not an add-on, or a library one needs
                    continue;
                }
                foreach (Type t in types)
                {
                    if (!typeof(IAddon).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
                        continue;
                    IAddon addon = (IAddon)Activator.CreateInstance(t);
                    int slot;
                    int.TryParse(IniHelper.ReadIniKeys(addon.Name, "quickstart", SettingsFile), out slot);
                    lock (addonsLock)
                    {
                        if (addons.ContainsKey(addon.Name))
                            continue;
                        addons[addon.Name] = addon;
                        addonsn.Add(new addonitem
                        {
                            name = addon.Name,
                            icon_filename = Folder + addon.Icon,
                            quickstart = slot >= 1 && slot <= 5 ? slot : 0,
                            enable = IniHelper.ReadIniKeys(addon.Name, "enable", SettingsFile) != "0"
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Starts the enabled add-ons.
        /// </summary>
        public void Start()
        {
            foreach (addonitem item in Items())
            {
                if (item.enable)
                    start(item.name);
            }
        }

        /// <summary>
        /// Stops the add-ons that run.
        /// </summary>
        public void Stop()
        {
            foreach (addonitem item in Items())
                stop(item.name);
        }

        /// <summary>
        /// At exit: keeps the settings and lets the add-ons go.
        /// </summary>
        public void Shutdown()
        {
            lock (addonsLock)
            {
                foreach (addonitem item in addonsn)
                    save(item);
                addons.Clear();
                addonsn.Clear();
            }
        }

        public void SendActionLog(DanmuInfo log)
        {
            foreach (addonitem item in Items())
            {
                if (item.enable)
                    call(item.name, a => a.ReceiveLog(log));
            }
        }

        public void SendCommand(string name, string command)
        {
            addonitem item = FindAddon(name);
            if (item != null && item.enable)
                call(name, a => a.ReceiveCommand(command));
        }

        /// <summary>
        /// Opens an add-on's admin screen.
        /// </summary>
        public void Admin(string name)
        {
            SendCommand(name, "admin");
        }

        public addonitem FindAddon(string name)
        {
            lock (addonsLock)
            {
                return addonsn.Find(a => a.name == name);
            }
        }

        /// <summary>
        /// Puts an add-on on the quick-start bar (the first free slot of 1..5) or takes it off.
        /// </summary>
        public void SetQuickStart(addonitem item, bool on)
        {
            if (item == null)
                return;
            lock (addonsLock)
            {
                if (!on)
                    item.quickstart = 0;
                else if (item.quickstart == 0)
                {
                    for (int slot = 1; slot <= 5 && item.quickstart == 0; slot++)
                    {
                        if (!addonsn.Exists(a => a.quickstart == slot))
                            item.quickstart = slot;
                    }
                }
            }
            save(item);
        }

        /// <summary>
        /// Switches an add-on on (it starts) or off (it stops and gets no more calls).
        /// </summary>
        public void SetEnable(addonitem item, bool on)
        {
            item.enable = on;
            if (on)
                start(item.name);
            else
                stop(item.name);
            save(item);
        }

        private List<addonitem> Items()
        {
            lock (addonsLock)
            {
                return new List<addonitem>(addonsn);
            }
        }

        private void start(string name)
        {
            lock (addonsLock)
            {
                if (started.Contains(name))
                    return;
                started.Add(name);
            }
            call(name, a => a.Start());
        }

        private void stop(string name)
        {
            lock (addonsLock)
            {
                if (!started.Remove(name))
                    return;
            }
            call(name, a => a.Stop());
        }

        /// <summary>
        /// One call into an add-on; what it throws is logged, so one add-on cannot stop the host.
        /// </summary>
        private void call(string name, Action<IAddon> action)
        {
            IAddon addon;
            lock (addonsLock)
            {
                if (!addons.TryGetValue(name, out addon))
                    return;
            }
            try
            {
                action(addon);
            }
            catch (Exception ex)
            {
                LogHelper.WirteLog("插件异常:" + name, ex);
            }
        }

        private void save(addonitem item)
        {
            IniHelper.WriteIniKeys(item.name, "enable", item.enable ? "1" : "0", SettingsFile);
            IniHelper.WriteIniKeys(item.name, "quickstart", item.quickstart.ToString(), SettingsFile);
        }
    }

    /// <summary>
    /// 插件信息
    /// </summary>
    public class addonitem
    {
        public string name;
        public string icon_filename;
        /// <summary>
        /// The quick-start slot, 1..5; 0: not on the bar.
        /// </summary>
        public int quickstart;
        public bool enable;
    }
}
