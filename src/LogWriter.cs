using System;
using System.Configuration;
using System.IO;
using System.Web;

/// <summary>
/// Error log of the application: appends dated lines to the file named by appSettings "LogFile"
/// (relative to the site root).
/// </summary>
public class LogWriter
{
    #region WriteLog
    /// <summary>Appends a dated line to the log. Never throws: a log that can't be written is skipped.</summary>
    public static void WriteLog(string message)
    {
        try
        {
            // With AppDomainAppPath null, the file name resolves against the process's working
            // directory. A missing LogFile setting throws here and is swallowed too.
            File.AppendAllText(Path.Combine(HttpRuntime.AppDomainAppPath ?? "", ConfigurationManager.AppSettings["LogFile"]),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message + Environment.NewLine);
        }
        catch (Exception)
        {
            // the log must never break the page
        }
    }
    #endregion
}
