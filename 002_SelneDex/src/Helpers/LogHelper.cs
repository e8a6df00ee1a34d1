using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

/// <summary>
/// 日志 (log4net, one file log\log.txt beside the program)
/// </summary>
public static class LogHelper
{
    private static readonly ILog logger;

    private static readonly string logFile = AppDomain.CurrentDomain.BaseDirectory + "log/log.txt";

    static LogHelper()
    {
        FileAppender appender = new FileAppender
        {
            File = logFile,
            AppendToFile = true,
            // Downer.exe beside the main program writes the same file.
            LockingModel = new FileAppender.MinimalLock(),
            Layout = new PatternLayout("%date [%thread] %-5level - %message%newline%exception")
        };
        appender.ActivateOptions();
        BasicConfigurator.Configure(appender);
        logger = LogManager.GetLogger("UPassistant");
    }

    /// <summary>
    /// 写日志
    /// </summary>
    public static void WirteLog(string msg)
    {
        logger.Info(msg);
    }

    /// <summary>
    /// 写日志 with the exception
    /// </summary>
    public static void WirteLog(string msg, Exception ex)
    {
        logger.Error(msg, ex);
    }

    public static ILog getLogger()
    {
        return logger;
    }

    /// <summary>
    /// 诊断上次是否正常退出: true when the last start or exit line of the log is the normal exit
    /// ("正常退出"), or there is no log yet.
    /// </summary>
    public static bool diagnoseIsShutdownNormally()
    {
        if (!File.Exists(logFile))
            return true;
        string last = null;
        using (StreamReader reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.EndsWith(" - 正常启动") || line.EndsWith(" - 正常退出"))
                    last = line;
            }
        }
        return last == null || last.EndsWith(" - 正常退出");
    }
}
