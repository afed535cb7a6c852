using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace LORVETRO.GenericBL
{
    public static class ErrorLog
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Appends the error to the log file of Web.config, with its stack trace when the status is ON
        /// </summary>
        public static void WriteLog(string strPage, string strMethod, string strStackTraceStatus, Exception err)
        {
            string strPath = HostingEnvironment.MapPath(ConfigurationManager.AppSettings["ERROR_LOG_FILE"]);
            string strEntry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strPage + " " + strMethod + ": " + err.Message + Environment.NewLine;
            if (strStackTraceStatus == "ON")
            {
                strEntry += err.StackTrace + Environment.NewLine;
            }
            lock (logLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                File.AppendAllText(strPath, strEntry);
            }
        }
    }
}
