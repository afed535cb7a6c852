/*
 * Passes a registration to the ODIN message queue. New registrations (mode A) are first written to
 * new_user_registration. When the VTS_ACTIVATION parameter reads ON, the user is also mailed a
 * link back to the current page. Every mode then sends the whole User object to the queue path set
 * by ODIN_QUEUE_PATH.
 */
using System.Configuration;
using System.Messaging;
using System.Web;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;

namespace LORVETRO.EndUserDetails
{
    public static class UserMSMQUpload
    {
        /// <summary>
        /// Mode A stores the registration and mails its activation link (when VTS_ACTIVATION is ON);
        /// every mode sends the user to the ODIN queue
        /// </summary>
        public static void SendUserDataToODIN(User user)
        {
            if (user.Mode == "A")
            {
                // DataAccess binds values by position, so the 20 values must stay in the same
                // order as @p0 to @p19 and the column list.
                DataAccess.ExecuteNonQuery(GenericConfigManager.WEBADMIN_CONN_STRING,
                    "INSERT INTO new_user_registration (first_name, last_name, date_of_birth, gender, address_line1, address_line2, address_line3, pin_code, city, state, phone, fax, mobile_no, email_id, occupation, password, activation_guid, status, registration_id, group_id) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19)",
                    user.FirstName, user.LastName, user.DateOfBirth, user.Gender, user.AddressLine1, user.AddressLine2, user.AddressLine3, user.PINCode, user.City, user.State,
                    user.Phone, user.Fax, user.MobileNo, user.EMailId, user.Occupation, user.Password, user.ActivationGUID, user.Status, user.NewUserRegistrationId, user.GroupId);
                if (ConfigManager.VTS_ACTIVATION == "ON")
                {
                    // GetLeftPart(Path) keeps scheme, host and path but drops the current query
                    // string, so the link reopens this same page with only mode=act and the GUID.
                    string strLink = HttpContext.Current.Request.Url.GetLeftPart(System.UriPartial.Path) + "?mode=act&Id=" + user.ActivationGUID;
                    // EMailId is stored as deflated bytes, so it is inflated back to text to serve
                    // as the recipient address.
                    User.SendMail(GenericMethods.Decompress(user.EMailId), "Activate your registration", "Open this link to activate your registration: " + strLink);
                }
            }
            string strQueuePath = ConfigurationManager.AppSettings["ODIN_QUEUE_PATH"];
            // The queue is created on the first send if it does not exist yet. The Exists check
            // runs on every call.
            using (MessageQueue queue = MessageQueue.Exists(strQueuePath) ? new MessageQueue(strQueuePath) : MessageQueue.Create(strQueuePath))
            {
                queue.Send(user);
            }
        }
    }
}
