using System;

namespace LORVETRO.GenericBL
{
    public static class MsgManager
    {
        /// <summary>
        /// Text of the message with that code in the WebAdmin database
        /// </summary>
        public static string GetMsgCodeValue(string strMsgCode)
        {
            return Convert.ToString(DataAccess.ExecuteScalar(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT message_text FROM messages WHERE message_code = @p0", strMsgCode));
        }
    }
}
