using System.Web;

namespace LORVETRO
{
    /// <summary>
    /// Keeps values in the ASP.NET session of the current request
    /// </summary>
    public static class SessionManager
    {
        public static void AddSession(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }

        public static string GetSessionValue(string key)
        {
            return System.Convert.ToString(HttpContext.Current.Session[key]);
        }
    }
}
