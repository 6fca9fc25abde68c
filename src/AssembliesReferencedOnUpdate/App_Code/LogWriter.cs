using System;
using System.Configuration;
using System.IO;
using System.Web;

/// <summary>
/// Error log of the application: appends dated lines to the file named by appSettings "LogFile"
/// (relative to the site root; outside ASP.NET relative to the program's folder).
/// </summary>
public class LogWriter
{
    private static readonly object lockObj = new object();

    #region WriteLog
    /// <summary>Appends a dated line to the log. Never throws: a log that can't be written is skipped.</summary>
    public static void WriteLog(string message)
    {
        try
        {
            string path = LogPath();
            string dir = Path.GetDirectoryName(path);
            lock (lockObj)
            {
                if (dir != "" && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message + Environment.NewLine);
            }
        }
        catch (Exception)
        {
            // the log must never break the page
        }
    }

    private static string LogPath()
    {
        string file = ConfigurationManager.AppSettings["LogFile"];
        if (file == null || file.Trim() == "")
            file = "maxblox.log";
        file = file.Trim().Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        if (Path.IsPathRooted(file))
            return file;
        // the site root in ASP.NET, else the program's folder
        string root = null;
        try
        {
            root = HttpRuntime.AppDomainAppPath;
        }
        catch (Exception)
        {
            root = null;
        }
        if (root == null || root == "")
            root = AppDomain.CurrentDomain.BaseDirectory;
        return Path.Combine(root, file.TrimStart('~', Path.DirectorySeparatorChar));
    }
    #endregion
}
