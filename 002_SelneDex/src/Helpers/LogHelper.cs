using System;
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

    static LogHelper()
    {
        FileAppender appender = new FileAppender
        {
            File = AppDomain.CurrentDomain.BaseDirectory + "log/log.txt",
            AppendToFile = true,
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
}
