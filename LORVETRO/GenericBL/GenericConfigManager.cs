/*
 * Reads the WebAdmin connection string and the stack-trace status from Web.config again on each
 * property access, with no caching.
 */
using System.Configuration;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Settings of Web.config
    /// </summary>
    public static class GenericConfigManager
    {
        public static string WEBADMIN_CONN_STRING => ConfigurationManager.ConnectionStrings["WebAdmin"].ConnectionString;
        public static string EXCEPTION_STACKTRACE_STATUS => ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"];
    }
}
