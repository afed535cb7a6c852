using System.Web;

namespace LORVETRO.TradingBL
{
    public static class CommonMethods
    {
        /// <summary>
        /// True when the item is held in the ASP.NET cache
        /// </summary>
        public static bool CacheCheck(string strCacheName)
        {
            return HttpRuntime.Cache[strCacheName] != null;
        }
    }
}
