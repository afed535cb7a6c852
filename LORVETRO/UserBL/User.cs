/*
 * Models a registration and holds the database and mail calls behind the registration page. These
 * cover ID and mobile availability, the OTP table's save, check and delete, mail through
 * SmtpClient, and activation. A registration waits at status 2 until its link is used, and the
 * activation update only matches status 2, so it succeeds once. Later calls report message
 * WAVTS16. Most calls use the WebAdmin connection, while the activation lookups take the
 * connection string from the caller.
 */
using System;
using System.Configuration;
using System.Net.Mail;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// A user registration, as stored in the WebAdmin database and sent to ODIN
    /// </summary>
    [Serializable]
    public class User
    {
        /// <summary>
        /// These are public fields, which the queue's XML formatter serializes, so a field added
        /// here travels with the message sent to ODIN.
        /// </summary>
        public string IncrementalId, Mode, NewUserRegistrationId, GroupId, UserId, Role;
        public int ProductsAllowed, Category, Status, PwdSendMode;
        public bool LoginThroughOdin, OdinUser, IsKYCCompleted, IsForm60Submitted;
        public string FirstName, LastName, DateOfBirth, Gender, FatherHusbandName, PANNo;
        public string AddressLine1, AddressLine2, AddressLine3, State, City, PINCode, Phone, Fax;
        /// <summary>
        /// These hold bytes from GenericMethods.Compress, not text. The availability check and
        /// verifyAndAddUserDetails compare them byte for byte.
        /// </summary>
        public byte[] MobileNo, EMailId;
        public string Occupation, TaxStatus, Password, ActivationGUID;

        private static string WebAdmin => GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// ResponseStatus is true when no registration holds the ID
        /// </summary>
        public static GenericResponse CheckNewUserRegsIdAvailability(string strRegistrationId)
        {
            // COUNT(*) comes back as a bigint and is narrowed here. ResponseStatus is true only
            // for a count of 0, so an ID already registered gives false.
            return new GenericResponse { ResponseStatus = Convert.ToInt32(DataAccess.ExecuteScalar(WebAdmin, "SELECT COUNT(*) FROM new_user_registration WHERE registration_id = @p0", strRegistrationId)) == 0 };
        }

        /// <summary>
        /// ResponseStatus is true when no registration holds the (compressed) mobile number
        /// </summary>
        public static GenericResponse CheckNewUserMobileNoAvailability(byte[] mobileNo)
        {
            // The caller must pass Compress of the same trimmed text that was stored, or an
            // existing number is not found.
            return new GenericResponse { ResponseStatus = Convert.ToInt32(DataAccess.ExecuteScalar(WebAdmin, "SELECT COUNT(*) FROM new_user_registration WHERE mobile_no = @p0", mobileNo)) == 0 };
        }

        /// <summary>
        /// Mode 1 saves the OTP, 2 deletes the mobile's OTPs, 3 checks it: ResponseCode 1 valid, 2 invalid
        /// </summary>
        public static GenericResponse SaveCheckAndDeleteOTP(string strMobileNo, string strOTP, int intMode)
        {
            // ResponseStatus is true in every mode, even for a mode that does nothing. Only mode 3
            // sets ResponseCode; otherwise it stays 0.
            GenericResponse response = new GenericResponse { ResponseStatus = true };
            if (intMode == 1)
            {
                // Saving never removes older rows, so mode 3 accepts any OTP stored for that
                // mobile until mode 2 deletes them all.
                DataAccess.ExecuteNonQuery(WebAdmin, "INSERT INTO otp (mobile_no, otp) VALUES (@p0, @p1)", strMobileNo, strOTP);
            }
            else if (intMode == 2)
            {
                DataAccess.ExecuteNonQuery(WebAdmin, "DELETE FROM otp WHERE mobile_no = @p0", strMobileNo);
            }
            else if (intMode == 3)
            {
                // Mode 3 matches the OTP and mobile together. Any matching row gives code 1, and
                // no match gives 2.
                response.ResponseCode = Convert.ToInt32(DataAccess.ExecuteScalar(WebAdmin, "SELECT COUNT(*) FROM otp WHERE mobile_no = @p0 AND otp = @p1", strMobileNo, strOTP)) > 0 ? 1 : 2;
            }
            return response;
        }

        /// <summary>
        /// Sends the OTP as an SMS through the mail-to-SMS gateway; {0} in the templates stands for the OTP
        /// </summary>
        public static void SendOTPForVTS(string strMobileNo, string strOTP, string strTextTemplate, string strSubjectTemplate)
        {
            // The recipient is the mobile number at the SMS_GATEWAY_DOMAIN host; the tests expect
            // mobile + "@sms.localhost". string.Format throws if a template holds a placeholder
            // beyond {0}.
            SendMail(strMobileNo + "@" + ConfigurationManager.AppSettings["SMS_GATEWAY_DOMAIN"], string.Format(strSubjectTemplate, strOTP), string.Format(strTextTemplate, strOTP));
        }

        internal static void SendMail(string strTo, string strSubject, string strBody)
        {
            // SmtpClient built without arguments takes its host, port and sender from the
            // mailSettings in the application's configuration.
            using (SmtpClient client = new SmtpClient())
            {
                client.Send(new MailMessage { To = { strTo }, Subject = strSubject, Body = strBody });
            }
        }

        public static GenericResponse GetVTSUserDetails(string strActivationGuid, int intStatus, string strConn)
        {
            // Rows must match both GUID and status, so an empty table does not tell which of the
            // two failed.
            return new GenericResponse { ResponseStatus = true, ResponseDataset = DataAccess.GetDataSet(strConn, "SELECT * FROM new_user_registration WHERE activation_guid = @p0 AND status = @p1", strActivationGuid, intStatus) };
        }

        /// <summary>
        /// Records on the registration how it was verified (2: the mailed link)
        /// </summary>
        public static GenericResponse verifyAndAddUserDetails(string strRegistrationId, string strActivationGuid, byte[] emailId, int intType)
        {
            // ID, GUID and compressed e-mail must all match one row. ResponseStatus is true when
            // at least one row changed. The tests expect verified_by 2 after the mailed link.
            return new GenericResponse { ResponseStatus = DataAccess.ExecuteNonQuery(WebAdmin, "UPDATE new_user_registration SET verified_by = @p3 WHERE registration_id = @p0 AND activation_guid = @p1 AND email_id = @p2", strRegistrationId, strActivationGuid, emailId, intType) > 0 };
        }

        /// <summary>
        /// ResponseStatus is true while the registration waits for activation (status 2)
        /// </summary>
        public static GenericResponse GetActivationGuidStatus(string strActivationGuid, string strConn)
        {
            // An unknown GUID gives null, which Convert.ToInt32 turns into 0. That makes
            // ResponseStatus false and adds WAVTS16.
            GenericResponse response = new GenericResponse { ResponseStatus = Convert.ToInt32(DataAccess.ExecuteScalar(strConn, "SELECT status FROM new_user_registration WHERE activation_guid = @p0", strActivationGuid)) == 2 };
            if (!response.ResponseStatus)
            {
                response.Messages.Add(MsgManager.GetMsgCodeValue("WAVTS16"));
            }
            return response;
        }

        public static GenericResponse ActivateUserRegistration(string strActivationGuid, string strConn)
        {
            // Because of the status = 2 condition, the first call changes one row and reports
            // WAVTS17. A repeat changes none and reports WAVTS16, as the tests' second visit to
            // the link shows.
            GenericResponse response = new GenericResponse { ResponseStatus = DataAccess.ExecuteNonQuery(strConn, "UPDATE new_user_registration SET status = 1 WHERE activation_guid = @p0 AND status = 2", strActivationGuid) > 0 };
            response.Messages.Add(MsgManager.GetMsgCodeValue(response.ResponseStatus ? "WAVTS17" : "WAVTS16"));
            return response;
        }
    }
}
