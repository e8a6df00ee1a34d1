/*
 * Checks for a newer release and hands off to an external updater. LoadMath first calls
 * getNowVersion, which turns the running assembly's version into a number without dots and records
 * it in XMLEdition.xml. getCopyRightCode then fetches the server's version XML, caches it as
 * WebGetEdition.xml and reads its Edition attribute. If the server number is larger,
 * LiveUpdate.exe is started and the process exits; the static OldEdition and NewEdition fields
 * carry the values between these calls.
 */
using System;
using System.Text;
using System.IO;
using UPassistant.Fade;


namespace UPassistant.Models
{
    public class UpdateClass
    {
        public static string OldEdition = "1.0";
        public static string NewEdition = OldEdition;

        public UpdateClass(){}

        /// <summary>
        ///  读取当前报表版本号
        /// </summary>
        public static void getNowVersion()
        {
            #region 读取当前版本号
            string CurrentPath = AppDomain.CurrentDomain.BaseDirectory;
            string EditionPath = CurrentPath + "\\XMLEdition.xml";

            System.Xml.XmlDocument xm = new System.Xml.XmlDocument();
            xm.Load(EditionPath);
            System.Xml.XmlNode xn = xm.SelectSingleNode("/Content/Project");
            System.Xml.XmlElement xe = (System.Xml.XmlElement)xn;
            string edition = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            edition = edition.Replace(".", "");
            //更新版本内容写入Xml	
            if (xe.GetAttribute("id") == "RSDS")
            {
                // Only a Project node whose id is RSDS is touched; otherwise OldEdition keeps its
                // earlier value.
                OldEdition = edition;
                xe.SetAttribute("Edition", edition);

                xm.SelectSingleNode("/Content").ReplaceChild(xe, xn);
                xm.Save(EditionPath);
            }
            #endregion
        }

        /// <summary>
        /// 访问最新报表版本号
        /// </summary>
        public static string getCopyRightCode()
        {
            string mewedm = OldEdition;
            try
            {
                BrowserEyes be = new BrowserEyes();
                string httpres = be.pub_doGET("http://203.0.113.10/index.php?s=/Version/index/versionDetail/swn/rsds", Encoding.UTF8);
                string newVersionServer = AppDomain.CurrentDomain.BaseDirectory + "\\WebGetEdition.xml";
                StreamWriter sw = new StreamWriter(newVersionServer);
                sw.Write(httpres);
                sw.Close();
                System.Xml.XmlDocument xdn = new System.Xml.XmlDocument();
                // A null XmlResolver keeps the load from resolving external resources.
                xdn.XmlResolver = null;
                // An empty reply from pub_doGET makes Load throw an XmlException; only
                // WebException is caught here, so it reaches the catch in LoadMath.
                xdn.Load(newVersionServer);
                System.Xml.XmlNode xnn = xdn.SelectSingleNode("/Content/Project");
                System.Xml.XmlElement xen = (System.Xml.XmlElement)xnn;
                if (xen.GetAttribute("id") == "RSDS")
                {
                    mewedm = xen.GetAttribute("Edition");
                    NewEdition = mewedm;
                }
            }
            catch (System.Net.WebException e)
            {
                System.Windows.MessageBox.Show(e.Message.ToString());
            }
            return mewedm;
        }


        /// <summary>
        /// 更新
        /// </summary>
       public static void LoadMath()
        {
            string mewedm = "1.0";
            try
            {
                UpdateClass.getNowVersion();//读取当前本地版本
                mewedm = getCopyRightCode();//检查最新网络版本
                // Both strings are parsed as doubles for a numeric comparison: "1300" against
                // "1200" starts the updater, and a non-numeric value throws into the catch below.
                double _mewedm = double.Parse(mewedm);
                double _OldEdition = double.Parse(UpdateClass.OldEdition);
                if (_mewedm > _OldEdition)
                {
                    System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\LiveUpdate.exe");//启动更新程序
                    // The process ends right after the updater is launched.
                    Environment.Exit(0);//关闭当前应用
                }
            }
            catch
            {
                System.Windows.MessageBox.Show("软件获取更新失败,请使用管理员权限运行本程序并检查你的网络！");
            }
        }
    }
}
