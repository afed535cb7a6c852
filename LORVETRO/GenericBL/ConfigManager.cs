/*
 * Exposes each row of the WebAdmin parameters table as a static property named after its
 * parameter_name. Through CallerMemberName, GetParameter receives the calling property's name as
 * the key. Nothing is cached, so every read is a fresh query, and a change to the table shows up
 * on the next request.
 */
using System;
using System.Runtime.CompilerServices;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Parameters of the WebAdmin database, each read from its row when asked
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// When no row matches, ExecuteScalar gives null, which Convert.ToString turns into an
        /// empty string.
        /// </summary>
        private static string GetParameter([CallerMemberName] string name = null)
        {
            return Convert.ToString(DataAccess.ExecuteScalar(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT parameter_value FROM parameters WHERE parameter_name = @p0", name));
        }

        /// <summary>
        /// The property name is the database key, so renaming a property changes which row it
        /// reads.
        /// </summary>
        public static string TERMS_AND_CONDITION_URL => GetParameter();
        public static string PWD_STRENGTH => GetParameter();
        public static string PASSWORD_LENGTH => GetParameter();
        public static string VTS_OTP_AUTH => GetParameter();
        public static string VTS_CAPTCHA => GetParameter();
        public static string VTS_ACTIVATION => GetParameter();
        public static string VTS_LOGIN_URL_POST_REGISTRATION => GetParameter();
        public static string VTS_REGISTRATION_MESSAGE => GetParameter();
        public static string VTS_DEFAULT_GROUP_NUR => GetParameter();
        public static string VTS_OTP_LENGTH => GetParameter();
        /// <summary>
        /// Convert.ToInt32 throws on an empty or non-numeric value, so a missing
        /// VTS_OTP_MAX_ATTEMPTS row throws rather than reading as 0.
        /// </summary>
        public static int VTS_OTP_MAX_ATTEMPTS => Convert.ToInt32(GetParameter());
        public static string VTS_OTP_HEAD_MESSAGE => GetParameter();
        public static string VTS_OTP_LABEL => GetParameter();
        public static string VTS_OTP_SMS_TEXT_TEMPLATE => GetParameter();
        public static string VTS_OTP_SMS_SUBJECT_TEMPLATE => GetParameter();
    }
}
