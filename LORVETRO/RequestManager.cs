using System.Collections.Specialized;
using System.Web;

namespace LORVETRO
{
    public static class RequestManager
    {
        /// <summary>
        /// The query string of the current request
        /// </summary>
        public static NameValueCollection GetNameValueCollection()
        {
            return HttpContext.Current.Request.QueryString;
        }
    }
}
