/*
 * Runs a self-service user registration page. It collects details from the ucUserRegister user
 * control, checks them on the server, and sends the resulting User record through
 * UserMSMQUpload.SendUserDataToODIN. Page_Init reads VTS_OTP_AUTH and wires the single submit
 * button to one of two handlers. With OTP off it goes straight to btnRegister_Click; with OTP on
 * it goes to btnSubmit_Click, which validates, stores a one-time code and shows the OTP panel so
 * CheckOTP can gate the later save. A request with mode=act instead builds a User from a stored
 * registration and activates it by GUID. Four panels are toggled to show one step at a time; the
 * OTP attempt count and the captured password live in ViewState, and the captcha text lives in
 * session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LORVETRO;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Specialized;
using LORVETRO.TradingBL;
using System.Text.RegularExpressions;
using LORVETRO.UserBL;
using LORVETRO.GenericBL;
using LORVETRO.EndUserDetails;
using System.Text;
using System.IO;
using System.Security.Cryptography;

public partial class NewUserRegistrationS : BasePage
{
    #region Page Events
    private Random random = new Random();
    /// <summary>
    /// Static, so every request and user shares this single value; Page_Load assigns it on every
    /// non-activation load.
    /// </summary>
    public static string TITLE_USERREGISTRATION;
    public string strTnC = LORVETRO.GenericBL.ConfigManager.TERMS_AND_CONDITION_URL;
    protected string strTNCUrl = "";
    /// <summary>
    /// Base URL of the captcha image page; SetCaptcha replaces it with a copy that carries a
    /// changing dt query value.
    /// </summary>
    protected string strJpegImagePath = "../JpegImage.aspx";
    /// <summary>
    /// Password strength setting copied from configuration when the page object is created; nothing
    /// in this class reads it after that.
    /// </summary>
    protected string strPwdStrength = LORVETRO.GenericBL.ConfigManager.PWD_STRENGTH;
    public string strErrMsg = string.Empty;
    /// <summary>
    /// Set only in Page_Init and not persisted, so it is recomputed on every request before any
    /// click handler reads it.
    /// </summary>
    public bool bOTPCheckEnabled;

    /// <summary>
    /// Number of wrong OTP entries in the current OTP step, kept in ViewState so it survives
    /// postbacks; a missing entry reads as 0 because Convert.ToInt32(null) returns 0.
    /// </summary>
    public int OTPCounter
    {
        get
        {
            return Convert.ToInt32(ViewState["OTPCount"]);
        }
        set
        {
            ViewState["OTPCount"] = value;
        }
    }
    /// <summary>
    /// Password captured by btnSubmit_Click before the OTP panel is shown, so btnRegister_Click can
    /// still use it in OTP mode; a missing entry reads as an empty string.
    /// </summary>
    public string Password
    {
        get
        {
            return Convert.ToString(ViewState["Password"]);
        }
        set
        {
            ViewState["Password"] = value;
        }
    }
    /// <summary>
    /// Handlers must be attached here, before postback events are raised, so the chosen click
    /// handler runs for the same request; the button text and the handler change together.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        string strOTPAuthValue = LORVETRO.GenericBL.ConfigManager.VTS_OTP_AUTH;
        // Only the exact value "ON" enables the OTP flow; any other value, including empty, wires
        // btnRegister_Click.
        if (strOTPAuthValue == "ON")
        {
            bOTPCheckEnabled = true;
            btnSubmit.Text = "Submit";
            btnSubmit.Click += new EventHandler(btnSubmit_Click);
        }
        else
        {
            btnSubmit.Text = "Register";
            btnSubmit.Click += new EventHandler(btnRegister_Click);
        }
    }
    /// <summary>
    /// Runs before the click handlers, so the labels it fills from the hidden fields are the values
    /// Validate later compares.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Activation path: it shows only the activated panel and skips all form setup below.
            if (Request.QueryString["mode"] == "act")
            {
                // The Id comes from RequestManager's name/value collection rather than from
                // Request.QueryString directly.
                NameValueCollection nvc = RequestManager.GetNameValueCollection();
                String strActivateGuid = nvc["Id"];
                divSuccessMsg.Visible = false;
                divLoginRegistration.Visible = false;
                divOTP.Visible = false;
                divActivated.Visible = true;
                // The send runs before Activation and catches and logs its own errors, so
                // Activation still runs after a failed send; a null Id throws inside each method's
                // try and is only logged.
                SendActivationToOdin(strActivateGuid);
                Activation(strActivateGuid);
            }
            else
            {
                // First visit only: the attempt counter, captcha, password limits and disclaimer
                // are set once, and ViewState carries them across postbacks.
                if (!IsPostBack)
                {
                    OTPCounter = 0;
                    strJpegImagePath = "../JpegImage.aspx";
                    SetCaptcha();
                    txtRegPassword.MaxLength = Convert.ToInt32(LORVETRO.GenericBL.ConfigManager.PASSWORD_LENGTH);
                    // The lookaheads reject values made only of digits or only of letters, and the
                    // body allows 6 up to PASSWORD_LENGTH characters; with PASSWORD_LENGTH 12,
                    // "abc123" passes while "123456" and "abcdef" fail. Validate builds the same
                    // pattern again on the server.
                    revPassword.ValidationExpression = "(?!^[0-9]*$)(?!^[a-zA-Z]*$)^([a-zA-Z0-9<>',._:;~!@#$%^&*()+-{}=\"|]{6," + LORVETRO.GenericBL.ConfigManager.PASSWORD_LENGTH + "})$";
                    txtConfirmPwd.MaxLength = Convert.ToInt32(LORVETRO.GenericBL.ConfigManager.PASSWORD_LENGTH);
                    revConfPwd.ValidationExpression = "(?!^[0-9]*$)(?!^[a-zA-Z]*$)^([a-zA-Z0-9<>',._:;~!@#$%^&*()+-{}=\"|]{6," + LORVETRO.GenericBL.ConfigManager.PASSWORD_LENGTH + "})$";
                    divDisclaimer.InnerHtml = GetHTMLData("~/Files/DisclaimerVTS.htm", "VTSDisclaimer");
                }
                // With the captcha turned off, the session code is copied into txtCode on every
                // load, so the captcha comparison in Validate matches without user input.
                if (LORVETRO.GenericBL.ConfigManager.VTS_CAPTCHA == "OFF")
                {
                    tdCaptcha.Visible = false;
                    txtCode.Text = SessionManager.GetSessionValue("CaptchaImageText");
                }

                if (LORVETRO.GenericBL.ConfigManager.VTS_ACTIVATION == "OFF")
                {
                    lnkAct.Visible = false;
                }
                TITLE_USERREGISTRATION = "User Registration";
                // Cleared on every load, postbacks included, so the agreement box must be ticked
                // again on each round trip.
                cbAgree.Checked = false;
                ((Label)ucUserRegister.FindControl("lblUserID")).Text = hidUserIDAvail.Value;
                // The label turns blue only when the hidden field holds exactly the WAVTS1 message
                // text, the same text Validate requires; any other text, including empty, shows
                // red.
                if (hidUserIDAvail.Value == LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WAVTS1"))
                {
                    ((Label)ucUserRegister.FindControl("lblUserID")).Style.Add("color", "#064aae");
                }

                else
                {
                    ((Label)ucUserRegister.FindControl("lblUserID")).Style.Add("color", "#c60303");
                }
                ((Label)ucUserRegister.FindControl("lblMobileNoAvail")).Text = hidMobileNoAvail.Value;

                // Same rule for the mobile number, with the WAVTS4 text as the only blue value.
                if (hidMobileNoAvail.Value == LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WAVTS4"))
                {
                    ((Label)ucUserRegister.FindControl("lblMobileNoAvail")).Style.Add("color", "#064aae");
                }

                else
                {
                    ((Label)ucUserRegister.FindControl("lblMobileNoAvail")).Style.Add("color", "#c60303");
                }

                // Password Policy
                dialogform.InnerHtml = PasswordPolicy("Password Policy");
            }
        }
        catch (Exception err)
        {
            LORVETRO.GenericBL.ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "Page_Load", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }
    #endregion

    #region User Methods

    /// <summary>
    /// Returns the password policy HTML for the dialog. The file is read once and then served from
    /// the ASP.NET cache under strCacheName for up to 20 minutes of absolute expiry.
    /// </summary>
    public string PasswordPolicy(string strCacheName)
    {
        StreamReader sReader = null;
        string sRuleContent = "";
        string RelativePath = "../Files/PasswordPolicy.htm";
        try
        {
            // When the file is missing, an empty string is returned and nothing is cached, so the
            // file is looked for again on the next call.
            if (!CommonMethods.CacheCheck(strCacheName))
            {
                if (File.Exists(HttpContext.Current.Server.MapPath(RelativePath)))
                {
                    string PhysicalPath = HttpContext.Current.Server.MapPath(RelativePath);

                    sReader = new StreamReader(PhysicalPath);
                    sRuleContent = sReader.ReadToEnd();
                    // Cache.Add leaves an existing entry in place, so when two requests race, the
                    // first stored copy is kept.
                    HttpContext.Current.Cache.Add(strCacheName, sRuleContent, null, DateTime.Now.AddMinutes(20), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);
                }
            }
            else
            {
                sRuleContent = (string)(HttpContext.Current.Cache[strCacheName]);
            }
        }
        catch { }
        finally
        {
            // Closes the reader whether the read succeeded or threw; any exception is otherwise
            // dropped and whatever was read so far is returned.
            if (sReader != null)
            {
                sReader.Close();
                sReader.Dispose();
            }
        }
        return sRuleContent;
    }
    /// <summary>
    /// This method sends the UserRegistration information to Odin
    /// </summary>
    /// <param name="strActivationGuid">Refers the Guid created at the time of submitting the user registration</param>
    public void SendActivationToOdin(string strActivationGuid)
    {
        try
        {
            // A blank GUID skips all work; nothing is shown to the user from this method either
            // way.
            if (strActivationGuid.Trim().Length != 0)
            {
                DataTable dtForODINMessage = new DataTable();
                // Looks up the registration by GUID with lookup type 2; only the first row of the
                // first table is used.
                LORVETRO.GenericBL.GenericResponse response = LORVETRO.UserBL.User.GetVTSUserDetails(strActivationGuid, 2, LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                // Both a successful response and at least one row are required before any column
                // is read.
                if (response.ResponseStatus && response.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    dtForODINMessage = response.ResponseDataset.Tables[0];
                    try
                    {
                        User userDetailsForODIN = new User();
                        userDetailsForODIN.IncrementalId = "1";
                        userDetailsForODIN.ProductsAllowed = 0;
                        userDetailsForODIN.Mode = "M";
                        // Columns are read by position, so the column order of the returned table
                        // must stay the same for these indexes to hold.
                        userDetailsForODIN.NewUserRegistrationId = Convert.ToString(dtForODINMessage.Rows[0][21]);
                        userDetailsForODIN.GroupId = Convert.ToString(dtForODINMessage.Rows[0][22]);
                        userDetailsForODIN.UserId = "";
                        userDetailsForODIN.Category = 4;
                        userDetailsForODIN.Status = 1;
                        userDetailsForODIN.Role = "0";
                        userDetailsForODIN.LoginThroughOdin = false;
                        userDetailsForODIN.OdinUser = true;
                        userDetailsForODIN.FirstName = Convert.ToString(dtForODINMessage.Rows[0][1]);
                        userDetailsForODIN.LastName = Convert.ToString(dtForODINMessage.Rows[0][2]);
                        userDetailsForODIN.DateOfBirth = "";
                        userDetailsForODIN.Gender = "NA";
                        userDetailsForODIN.FatherHusbandName = string.Empty;
                        userDetailsForODIN.PANNo = string.Empty;
                        userDetailsForODIN.AddressLine1 = Convert.ToString(dtForODINMessage.Rows[0][5]);
                        userDetailsForODIN.AddressLine2 = Convert.ToString(dtForODINMessage.Rows[0][6]);
                        userDetailsForODIN.AddressLine3 = "";
                        userDetailsForODIN.State = Convert.ToString(dtForODINMessage.Rows[0][10]);
                        userDetailsForODIN.City = Convert.ToString(dtForODINMessage.Rows[0][9]);
                        userDetailsForODIN.PINCode = "";
                        userDetailsForODIN.Phone = null;
                        // Mobile and e-mail are taken as byte arrays, the same property type that
                        // btnRegister_Click fills with GenericMethods.Compress output.
                        userDetailsForODIN.MobileNo = dtForODINMessage.Rows[0].Field<byte[]>(13);
                        userDetailsForODIN.Fax = "";
                        userDetailsForODIN.EMailId = dtForODINMessage.Rows[0].Field<byte[]>(14);
                        userDetailsForODIN.Occupation = "";
                        userDetailsForODIN.TaxStatus = "";
                        userDetailsForODIN.IsKYCCompleted = false;
                        userDetailsForODIN.IsForm60Submitted = false;
                        userDetailsForODIN.PwdSendMode = 1;
                        userDetailsForODIN.Password = Convert.ToString(dtForODINMessage.Rows[0][16]);
                        userDetailsForODIN.ActivationGUID = strActivationGuid;
                        // Runs before the send; if it throws, the inner catch logs the error and
                        // the send below is skipped.
                        LORVETRO.UserBL.User.verifyAndAddUserDetails(userDetailsForODIN.NewUserRegistrationId, userDetailsForODIN.ActivationGUID, userDetailsForODIN.EMailId, 2);
                        // Sent with Mode "M" and Status 1, where btnRegister_Click sends Mode "A"
                        // and Status 2.
                        UserMSMQUpload.SendUserDataToODIN(userDetailsForODIN);
                    }
                    catch (Exception exUser)
                    {
                        ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "SendActivationToOdin", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, exUser);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "SendActivationToOdin", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }


    }

    /// <summary>
    /// Used to send the ActivationMail
    /// </summary>
    /// <param name="strActivationGuid">Refers the Guid created at the time of submitting the user registration</param>
    public void Activation(string strActivationGuid)
    {
        try
        {
            if (strActivationGuid.Trim().Length != 0)
            {
                // Checks the GUID before activating; a failed check shows its first message as an
                // error and hides the thanks text.
                GenericResponse response = LORVETRO.UserBL.User.GetActivationGuidStatus(strActivationGuid, LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                if (!response.ResponseStatus)
                {
                    spThanks.Visible = false;
                    DisplayMessage(response.Messages[0], false, lblActivationMessage);
                }
                else
                {
                    spThanks.Visible = true;
                    // Activation is attempted only after the status check succeeds; the login link
                    // and success message appear only when this call also succeeds.
                    GenericResponse response2 = LORVETRO.UserBL.User.ActivateUserRegistration(strActivationGuid, LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                    if (response2.ResponseStatus)
                    {
                        // A configured post-registration login URL takes precedence; otherwise the
                        // link falls back to the site's Login.aspx.
                        if (!string.IsNullOrEmpty(LORVETRO.GenericBL.ConfigManager.VTS_LOGIN_URL_POST_REGISTRATION))
                        {
                            hlkLogin.NavigateUrl = LORVETRO.GenericBL.ConfigManager.VTS_LOGIN_URL_POST_REGISTRATION;
                        }
                        else
                        {
                            hlkLogin.NavigateUrl = "~/Login.aspx";
                        }
                        hlkLogin.Visible = true;
                        DisplayMessage(response2.Messages[0], true, lblActivationMessage);
                    }
                }
            }
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "Activation", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }
    /// <summary>
    /// Sets the captcha text..
    /// </summary>
    public void SetCaptcha()
    {
        try
        {
            // Appending the current time makes the image URL differ between calls, so the browser
            // requests a new image instead of reusing a cached one.
            strJpegImagePath = "../JpegImage.aspx" + "?dt=" + DateTime.Now;
            // The new code replaces the session value that Validate compares against, so any code
            // issued earlier stops matching.
            string captchavalue = GenerateRandomCode();
            SessionManager.AddSession("CaptchaImageText", captchavalue);
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "SetCaptcha", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }
    /// <summary>
    /// Builds a 6-character captcha code from digits and uppercase letters using a cryptographic
    /// random source.
    /// </summary>
    private string GenerateRandomCode()
    {
        try
        {
            string s = "";
            // Digits occupy indexes 0–9 and letters 10–35; a random value of 100 gives 100 % 36 =
            // 28, which is 'S'.
            char[] ch = new char[36]
            {
                '0','1','2','3','4','5','6','7','8','9',
                'A','B','C','D','E','F','G','H','I','J',
                'K','L','M','N','O','P','Q','R','S','T',
                'U','V','W','X','Y','Z'
            };
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                // Each character draws 4 fresh bytes, read as an unsigned 32-bit value and reduced
                // modulo 36.
                for (int i = 0; i < 6; i++)
                {
                    rng.GetBytes(buffer);
                    s = s + ch[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)ch.Length)];
                }
            }
            return s;
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "GenerateRandomCode", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            // Logged here and rethrown, so the calling SetCaptcha logs the failure a second time.
            throw err;
        }
    }
    #endregion

    #region User Events
    /// <summary>
    /// Used to clear the textboxes
    /// </summary>
    /// <param name="sender">Object</param>
    /// <param name="e">EventArgs</param>
    protected void btnclear_Click(object sender, EventArgs e)
    {
        try
        {
            ((TextBox)ucUserRegister.FindControl("txtUserId")).Text = "";
            ((TextBox)ucUserRegister.FindControl("txtFirstName")).Text = "";
            ((TextBox)ucUserRegister.FindControl("txtLastName")).Text = "";
            // The date of birth is reset through the user control's own method rather than a text
            // box.
            ucUserRegister.clearDob();
            ((TextBox)ucUserRegister.FindControl("txtAddress1")).Text = "";
            ((TextBox)ucUserRegister.FindControl("txtAddress2")).Text = "";
            ((TextBox)ucUserRegister.FindControl("txtAddress3")).Text = "";
            ((DropDownList)ucUserRegister.FindControl("ddlState")).SelectedIndex = 0;
            ((DropDownList)ucUserRegister.FindControl("ddlCity")).SelectedIndex = 0;
            ((TextBox)ucUserRegister.FindControl("txtMobile")).Text = "";
            ((TextBox)ucUserRegister.FindControl("txtEmail")).Text = "";
            // Only the captcha entry and the agreement box on this page are cleared; the password
            // boxes are left as they are.
            txtCode.Text = "";
            cbAgree.Checked = false;
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "btnclear_Click", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }
    /// <summary>
    /// This event occurs when click on register button of the user registration page
    /// The user registration details are saved and the success/failure of the operation is displayed as a messge 
    /// </summary>
    /// <param name="sender">Object</param>
    /// <param name="e">EventArgs</param>
    protected void btnRegister_Click(object sender, EventArgs e)
    {
        try
        {
            // Either gate must pass before anything is built: CheckOTP in OTP mode, or Validate
            // otherwise. In OTP mode the captcha and form checks were already done by
            // btnSubmit_Click.
            bool bSaveUserDetails = false;
            if (bOTPCheckEnabled == true)
            {
                bSaveUserDetails = CheckOTP();
            }
            else
            {
                bSaveUserDetails = Validate();
            }
            if (bSaveUserDetails)
            {
                User userDetails = new User();
                userDetails.IncrementalId = "1";
                userDetails.ProductsAllowed = 0;
                userDetails.Mode = "A";
                // The user ID is trimmed and upper-cased, the same form Validate used for its
                // availability check.
                userDetails.NewUserRegistrationId = ((TextBox)ucUserRegister.FindControl("txtUserId")).Text.Trim().ToUpper();
                userDetails.GroupId = LORVETRO.GenericBL.ConfigManager.VTS_DEFAULT_GROUP_NUR;
                userDetails.UserId = "";
                userDetails.Category = 4;
                userDetails.Status = 2;
                userDetails.Role = "0";
                userDetails.LoginThroughOdin = false;
                userDetails.OdinUser = true;
                userDetails.FirstName = ((TextBox)ucUserRegister.FindControl("txtFirstName")).Text.Trim();
                userDetails.LastName = ((TextBox)ucUserRegister.FindControl("txtLastName")).Text.Trim();
                userDetails.DateOfBirth = ucUserRegister.getDob();
                userDetails.Gender = "NA";
                userDetails.FatherHusbandName = string.Empty;
                userDetails.PANNo = string.Empty;
                // Line breaks are flattened to spaces before the length split below.
                string strAddress = ((TextBox)ucUserRegister.FindControl("txtAddress1")).Text.Trim().Replace("\r\n", " ");
                if (strAddress.Length <= 40)
                {
                    userDetails.AddressLine1 = strAddress.Substring(0, strAddress.Length);
                }
                else
                {
                    userDetails.AddressLine1 = strAddress.Substring(0, 40);
                    userDetails.AddressLine2 = strAddress.Substring(40, strAddress.Length - 40);
                }
                userDetails.AddressLine3 = "";
                //Save to Masters table, if the User selected state/city is in others
                if (((TextBox)ucUserRegister.FindControl("txtOtherState")).Text != string.Empty && ((TextBox)ucUserRegister.FindControl("txtOtherCity")).Text != string.Empty)
                {
                    // Free-text state and city are used only when both boxes are filled, and that
                    // pair is also saved to the masters; otherwise the selected drop-down texts
                    // are used.
                    userDetails.State = ((TextBox)ucUserRegister.FindControl("txtOtherState")).Text;
                    userDetails.City = ((TextBox)ucUserRegister.FindControl("txtOtherCity")).Text;
                    //City and State Save
                    GenericMethods.SaveOtherStateCityToMasters(userDetails.State, userDetails.City);
                }
                else
                {
                    userDetails.State = ((DropDownList)ucUserRegister.FindControl("ddlState")).SelectedItem.ToString();
                    userDetails.City = ((DropDownList)ucUserRegister.FindControl("ddlCity")).SelectedItem.ToString();
                }

                //Save into ClientCountry table
                GenericMethods.SaveCountryForUser(userDetails.NewUserRegistrationId, ((DropDownList)ucUserRegister.FindControl("ddlCountry")).SelectedValue, "A");

                userDetails.PINCode = "";
                userDetails.Phone = null;
                // Mobile and e-mail are stored compressed, matching the compressed form Validate
                // uses in the mobile availability lookup.
                userDetails.MobileNo = GenericMethods.Compress(((TextBox)ucUserRegister.FindControl("txtMobile")).Text.Trim());
                userDetails.Fax = "";
                userDetails.EMailId = GenericMethods.Compress(((TextBox)ucUserRegister.FindControl("txtEmail")).Text.Trim());
                userDetails.Occupation = "";
                userDetails.TaxStatus = "";
                userDetails.IsKYCCompleted = false;
                userDetails.IsForm60Submitted = false;
                userDetails.PwdSendMode = 1;
                // In OTP mode the password is the ViewState copy saved by btnSubmit_Click, not the
                // current text box value.
                if (bOTPCheckEnabled == true)
                {
                    userDetails.Password = Password;
                }
                else
                {
                    userDetails.Password = txtRegPassword.Value.Trim();
                }
                // Each registration gets a new GUID; activation mode looks records up by an
                // activation GUID value.
                userDetails.ActivationGUID = Guid.NewGuid().ToString();
                // The success display below runs whenever this call returns without throwing; an
                // exception here skips it and is only logged.
                UserMSMQUpload.SendUserDataToODIN(userDetails);
                // Shows the success panel first; the activation settings below can then override
                // which panel stays visible.
                DisplaySuccessMessage();
                // "ON" keeps the success message and waits for activation, "OFF" shows the
                // activated panel with a login link, and any other value leaves only what
                // DisplaySuccessMessage set.
                if (LORVETRO.GenericBL.ConfigManager.VTS_ACTIVATION == "ON")
                {
                    divSuccessMsg.Visible = true;
                    divLoginRegistration.Visible = false;
                    divOTP.Visible = false;
                    divActivated.Visible = false;
                }
                else if (LORVETRO.GenericBL.ConfigManager.VTS_ACTIVATION == "OFF")
                {
                    // Without activation the registration is treated as complete at once, so the
                    // same login-link rule as in Activation is applied here.
                    divSuccessMsg.Visible = false;
                    divLoginRegistration.Visible = false;
                    divOTP.Visible = false;
                    divActivated.Visible = true;
                    spThanks.Visible = true;
                    if (!string.IsNullOrEmpty(LORVETRO.GenericBL.ConfigManager.VTS_LOGIN_URL_POST_REGISTRATION))
                    {
                        hlkLogin.NavigateUrl = LORVETRO.GenericBL.ConfigManager.VTS_LOGIN_URL_POST_REGISTRATION;
                    }
                    else
                    {
                        hlkLogin.NavigateUrl = "~/Login.aspx";
                    }
                    hlkLogin.Visible = true;
                    DisplayMessage(MsgManager.GetMsgCodeValue("WAVTS15"), true, lblActivationMessage);
                }
            }

        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "btnRegister_Click", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }

    /// <summary>
    /// Method to check OTP entered against sent OTP(s) to mobile no
    /// </summary>
    /// <returns>true if OTP is valid</returns>
    private bool CheckOTP()
    {
        try
        {
            // Returns true only when the entered OTP is confirmed for the mobile number in the
            // registration form.
            GenericResponse response = new GenericResponse();
            string strMobileNo = ((TextBox)ucUserRegister.FindControl("txtMobile")).Text.Trim();
            string strOTPNo = txtOTP.Text.Trim();
            // An empty entry shows the WAVTS13 message and does not count as an attempt.
            if (strOTPNo != string.Empty)
            {
                // Check call with mode 3; per the inline comments, response code 1 means a valid
                // OTP and code 2 means an invalid one.
                response = LORVETRO.UserBL.User.SaveCheckAndDeleteOTP(strMobileNo, strOTPNo, 3);
                if (response.ResponseStatus)
                {
                    // Any other response code, or a failed response, falls through to return false
                    // without a message.
                    if (response.ResponseCode == 1) //Valid OTP found
                    {
                        // A follow-up call with mode 2 is made after a match; its result is not
                        // read, and true is returned regardless.
                        response = LORVETRO.UserBL.User.SaveCheckAndDeleteOTP(strMobileNo, strOTPNo, 2);
                        return true;
                    }
                    else if (response.ResponseCode == 2) //Invalid OTP
                    {
                        // Remaining attempts are the configured maximum minus the counter after
                        // this miss. With a maximum of 3, the first miss shows "1 of Max. 3
                        // attempts" and the third miss leaves 0 remaining.
                        int intRemainingCount = LORVETRO.GenericBL.ConfigManager.VTS_OTP_MAX_ATTEMPTS; //Parameter value
                        OTPCounter = OTPCounter + 1;
                        intRemainingCount = intRemainingCount - OTPCounter;
                        // At zero or fewer remaining attempts the OTP panel closes and the user is
                        // sent back to the locked registration panel with a new captcha.
                        if (intRemainingCount > 0)
                        {
                            lblOTPMessage.Text = MsgManager.GetMsgCodeValue("WAVTS11") + " " + OTPCounter + " of Max. " + LORVETRO.GenericBL.ConfigManager.VTS_OTP_MAX_ATTEMPTS + " attempts";
                        }
                        else
                        {
                            //Disable all registration info and let the user click back button
                            DisableRegistrationControls();
                            divSuccessMsg.Visible = false;
                            divLoginRegistration.Visible = true;
                            divOTP.Visible = false;
                            divActivated.Visible = false;
                            txtCode.Text = string.Empty;
                            SetCaptcha();
                            lblErrorMsg.Text = MsgManager.GetMsgCodeValue("WAVTS12");
                        }
                        // The counter is not reset here; btnSubmit_Click and btnBack_Click reset
                        // it.
                        return false;
                    }
                }
            }
            else
            {
                lblOTPMessage.Text = MsgManager.GetMsgCodeValue("WAVTS13");
            }
            return false;
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "CheckOTP", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            // Rethrown after logging, so btnRegister_Click's own catch logs it again and no
            // registration is saved.
            throw err;
        }
    }
    /// <summary>
    /// Used to display the success message from configuration file
    /// </summary>
    private void DisplaySuccessMessage()
    {
        try
        {
            // The message text comes from configuration, and the visibility changes here are the
            // defaults that btnRegister_Click may override afterwards.
            lblLogonMsg.Text = LORVETRO.GenericBL.ConfigManager.VTS_REGISTRATION_MESSAGE;
            divLoginRegistration.Visible = false;
            divSuccessMsg.Visible = true;
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "DisplaySuccessMessage", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }

    /// <summary>
    /// Validates the user mobile no.
    /// </summary>
    /// <returns></returns>
    private bool Validate()
    {
        // Checks the form in a fixed order and returns false at the first failing check, so later
        // checks, including the captcha, run only when every earlier one passes. Only some
        // failures set a message; the rest return false silently.
        GenericResponse response = null;
        try
        {
            // This is the server side validation for the Screen.
            // It checks whether the User registration Id, Mobile NO is already registered in Web Admin Database.
            // It checks whether the Captcha text matches the text displayed on the Screen.
            // On failure of any control corresponding to the control a message is displayed on the screen.
            if (((TextBox)ucUserRegister.FindControl("txtUserId")).Text.Trim().ToUpper() == string.Empty)
            {
                // An empty user ID fails with no message.
                return false;
            }
            if (((TextBox)ucUserRegister.FindControl("txtUserId")).Text.Trim().ToUpper() != string.Empty)
            {
                Regex regularExp = new Regex("(([a-zA-Z0-9]+){1,10})");
                string strInputUserId = ((TextBox)ucUserRegister.FindControl("txtUserId")).Text.Trim().ToUpper();
                Match testMatch = regularExp.Match(strInputUserId);
                if (!testMatch.Success)
                {
                    return testMatch.Success;
                }
            }
            // The label must still hold the exact availability text copied in by Page_Load from
            // the hidden field; any other text fails before the database check.
            if (((Label)ucUserRegister.FindControl("lblUserID")).Text.Trim() != LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WAVTS1"))
            {
                return false;
            }
            if (((TextBox)ucUserRegister.FindControl("txtUserId")).Text.Trim().ToUpper() != string.Empty)
            {
                // The ID is checked against the database again on the server; a taken ID switches
                // the label to the WAVTS2 text in red.
                response = LORVETRO.UserBL.User.CheckNewUserRegsIdAvailability(((TextBox)ucUserRegister.FindControl("txtUserId")).Text.Trim().ToUpper());
                if (!response.ResponseStatus)
                {
                    ((Label)ucUserRegister.FindControl("lblUserID")).Text = LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WAVTS2");
                    ((Label)ucUserRegister.FindControl("lblUserID")).Style.Add("color", "#c60303");
                    return response.ResponseStatus;
                }
            }
            // First name is required; the pattern below only needs one allowed character somewhere
            // in the value.
            if (((TextBox)ucUserRegister.FindControl("txtFirstName")).Text.Trim() == string.Empty)
                {
                return false;
            }
            if (((TextBox)ucUserRegister.FindControl("txtFirstName")).Text.Trim() != string.Empty)
            {
                Regex regularExp = new Regex("(([a-zA-Z0-9~!@#$%^&*()_+=/><.?\\&;:{}' ]+))");
                string strUserName = ((TextBox)ucUserRegister.FindControl("txtFirstName")).Text.Trim().ToUpper();
                Match testMatch = regularExp.Match(strUserName);
                if (!testMatch.Success)
                {
                    return testMatch.Success;
                }
            }
            // An index of -1 means no country is selected, and the check fails.
            if (((DropDownList)ucUserRegister.FindControl("ddlCountry")).SelectedIndex == -1)
            {
                return false;
            }
            if (((TextBox)ucUserRegister.FindControl("txtEmail")).Text.Trim() == string.Empty)
            {
                return false;
            }
            if (((TextBox)ucUserRegister.FindControl("txtEmail")).Text.Trim() != string.Empty)
            {
                Regex regularExp = new Regex("\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*");
                string strEmail = ((TextBox)ucUserRegister.FindControl("txtEmail")).Text.Trim().ToUpper();
                Match testMatch = regularExp.Match(strEmail);
                if (!testMatch.Success)
                {
                    return testMatch.Success;
                }
            }
            if (((TextBox)ucUserRegister.FindControl("txtMobile")).Text.Trim() == string.Empty)
            {
                return false;
            }
            // As with the user ID, the mobile label must hold the WAVTS4 availability text before
            // the database lookup is made.
            if (((Label)ucUserRegister.FindControl("lblMobileNoAvail")).Text.Trim() != LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WAVTS4"))
            {
                return false;
            }
            // The lookup uses the compressed mobile number, the same form btnRegister_Click
            // stores.
            response = LORVETRO.UserBL.User.CheckNewUserMobileNoAvailability(LORVETRO.GenericBL.GenericMethods.Compress(((TextBox)ucUserRegister.FindControl("txtMobile")).Text.Trim()));
            if (!response.ResponseStatus)
            {
                ((Label)ucUserRegister.FindControl("lblMobileNoAvail")).Text = LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WAVTS5");
                ((Label)ucUserRegister.FindControl("lblMobileNoAvail")).Style.Add("color", "#c60303");
                return response.ResponseStatus;
            }
            // Both password boxes must be non-empty before either is matched against the pattern.
            if (txtRegPassword.Value.Trim() == string.Empty)
            {
                return false;
            }
            if (txtConfirmPwd.Value.Trim() == string.Empty)
            {
                return false;
            }
            if (txtRegPassword.Value.Trim() != string.Empty)
            {
                // The same pattern as in Page_Load, rebuilt from the current PASSWORD_LENGTH
                // setting, so the server check applies even when the browser check is skipped.
                Regex regularExp = new Regex("(?!^[0-9]*$)(?!^[a-zA-Z]*$)^([a-zA-Z0-9<>',._:;~!@#$%^&*()+-{}=\"|]{6," + LORVETRO.GenericBL.ConfigManager.PASSWORD_LENGTH + "})$");
                string strPassword = txtRegPassword.Value.Trim();
                Match testMatch = regularExp.Match(strPassword);
                if (!testMatch.Success)
                {
                    lblErrorMsg.Text = MsgManager.GetMsgCodeValue("WAVTS9");
                    return testMatch.Success;
                }
            }
            if (txtConfirmPwd.Value.Trim() != string.Empty)
            {
                Regex regularExp = new Regex("(?!^[0-9]*$)(?!^[a-zA-Z]*$)^([a-zA-Z0-9<>',._:;~!@#$%^&*()+-{}=\"|]{6," + LORVETRO.GenericBL.ConfigManager.PASSWORD_LENGTH + "})$");
                string strConfirmPwd = txtConfirmPwd.Value.Trim();
                Match testMatch = regularExp.Match(strConfirmPwd);
                if (!testMatch.Success)
                {
                    lblErrorMsg.Text = MsgManager.GetMsgCodeValue("WAVTS9");
                    return testMatch.Success;
                }
            }
            // Values are compared after trimming, so leading and trailing spaces do not cause a
            // mismatch.
            if (txtRegPassword.Value.Trim() != txtConfirmPwd.Value.Trim())
            {
                lblErrorMsg.Text = MsgManager.GetMsgCodeValue("WAVTS10");
                return false;
            }
            // A password equal to the user ID, ignoring case, is rejected with the same WAVTS9
            // message used for a weak password.
            if (((TextBox)ucUserRegister.FindControl("txtUserId")).Text.Trim().ToUpper() == txtConfirmPwd.Value.Trim().ToUpper())
            {
                lblErrorMsg.Text = MsgManager.GetMsgCodeValue("WAVTS9");
                return false;
            }
            // An empty captcha entry fails with no message.
            if (txtCode.Text.Trim().ToUpper() == string.Empty)
            {
                return false;
            }
            // The date is checked only when the picker is visible and filled; text that
            // Convert.ToDateTime cannot parse throws, and the catch below logs and rethrows it.
            if (ucUserRegister.FindControl("txtDOB").Visible && ((DateTimePickerUC)ucUserRegister.FindControl("txtDOB")).Text != string.Empty)
            {
                if (Convert.ToDateTime(((DateTimePickerUC)ucUserRegister.FindControl("txtDOB")).Text) > DateTime.Now.Date)
                {
                    lblErrorMsg.Text = MsgManager.GetMsgCodeValue("WAVTS18");
                    return false;
                }
            }
            // Generated codes hold only digits and uppercase letters, so upper-casing the entry
            // makes the comparison ignore case; the entry is not trimmed.
            string strTempCaptchaText = SessionManager.GetSessionValue("CaptchaImageText");
            // A mismatch clears the entry and issues a new code, so the same wrong guess cannot be
            // tried against the old code.
            if (txtCode.Text.ToUpper() != strTempCaptchaText)
            {
                lblCaptchaError.Visible = true;
                lblCaptchaError.Text = MsgManager.GetMsgCodeValue("11005");
                
                txtCode.Text = "";
                SetCaptcha();
                return false;
            }
            lblCaptchaError.Visible = false;
            // After a match the session code is replaced as well, so each code passes this check
            // only once.
            SetCaptcha();
            return true;
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "Validate", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            throw err;
        }
    }
    /// <summary>
    /// This method occurs on click of the image button 
    /// This remove the former capcha image and refreshes the images and the displays the new captcha image
    /// </summary>
    /// <param name="sender">Object</param>
    /// <param name="e">EventArgs</param>
    protected void imgbtn_RefreshCaptcha_Click(object sender, ImageClickEventArgs e)
    {
        try
        {
            // Only the code and image URL change; the text the user has already entered is kept.
            SetCaptcha();
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "imgbtn_RefreshCaptcha_Click", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        try
        {
            // Runs the full server validation, captcha included, before any OTP is created; a
            // failure leaves the registration panel as it was.
            if (Validate())
            {
                GenericResponse response = new GenericResponse();
                string strMobileNo = ((TextBox)ucUserRegister.FindControl("txtMobile")).Text.Trim();
                // A new numeric code is generated for each submit, so resubmitting replaces the
                // one the user was sent before.
                string strOTPNo = GenerateRandomOTP();
                // Saved before the OTP is stored, so the ViewState copy exists even if the save
                // below fails.
                Password = txtRegPassword.Value.Trim();
                // Stores the code for the mobile number with mode 1; the SMS and panel switch
                // happen only when this store succeeds.
                response = LORVETRO.UserBL.User.SaveCheckAndDeleteOTP(strMobileNo, strOTPNo, 1);
                if (response.ResponseStatus == true)
                {
                    // Send SMS with OTP
                    LORVETRO.UserBL.User.SendOTPForVTS(strMobileNo, strOTPNo, LORVETRO.GenericBL.ConfigManager.VTS_OTP_SMS_TEXT_TEMPLATE, LORVETRO.GenericBL.ConfigManager.VTS_OTP_SMS_SUBJECT_TEMPLATE);
                    // Locks the identity fields so the details checked by Validate stay in place
                    // while the OTP is pending.
                    DisableRegistrationControls();
                    cbAgree.Checked = false;
                    // Each new code starts a fresh set of attempts for CheckOTP.
                    OTPCounter = 0;
                    txtOTP.Text = string.Empty;
                    lblOTPHeaderMessage.Text = LORVETRO.GenericBL.ConfigManager.VTS_OTP_HEAD_MESSAGE + " " + strMobileNo;
                    lblEnterOTP.Text = LORVETRO.GenericBL.ConfigManager.VTS_OTP_LABEL + ":";
                    lblOTPMessage.Text = string.Empty;
                    divSuccessMsg.Visible = false;
                    divLoginRegistration.Visible = false;
                    divOTP.Visible = true;
                    divActivated.Visible = false;
                }
                // Disabled whenever validation passed, even if storing the OTP failed.
                btnClear.Enabled = false;
            }
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "btnSubmit_Click", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }
    /// <summary>
    /// DisableRegistrationControls - To make registration controls read only
    /// </summary>
    private void DisableRegistrationControls()
    {
        // The Enabled settings are kept in ViewState, so the fields stay locked across postbacks
        // until code turns them back on.
        try
        {
            ((TextBox)ucUserRegister.FindControl("txtUserId")).Enabled = false;
            ((TextBox)ucUserRegister.FindControl("txtFirstName")).Enabled = false;
            ((TextBox)ucUserRegister.FindControl("txtLastName")).Enabled = false;
            ((TextBox)ucUserRegister.FindControl("txtAddress1")).Enabled = false;
            ((DropDownList)ucUserRegister.FindControl("ddlState")).Enabled = false;
            ((DropDownList)ucUserRegister.FindControl("ddlCity")).Enabled = false;
            ((TextBox)ucUserRegister.FindControl("txtEmail")).Enabled = false;
            ((TextBox)ucUserRegister.FindControl("txtMobile")).Enabled = false;
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "btnSubmit_Click", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }
    /// <summary>
    /// Generate random numeric code of the configured length
    /// </summary>
    /// <returns></returns>
    private string GenerateRandomOTP()
    {
        try
        {
            string numbersChar = "1234567890";
            // The code length comes from configuration; a value that is not a number throws here,
            // is logged, and the exception is rethrown.
            int intOTPLength = Convert.ToInt32(LORVETRO.GenericBL.ConfigManager.VTS_OTP_LENGTH);
            char[] chars = new char[intOTPLength];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < intOTPLength; i++)
                {
                    rng.GetBytes(buffer);
                    // Four random bytes are reduced modulo 10 to pick a digit; a value of 25 gives
                    // index 5, which is '6', because index 9 holds '0'.
                    chars[i] = numbersChar[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)numbersChar.Length)];
                }
            }

            // Returned as a string so leading zeros are kept.
            return new string(chars);
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "GenerateRandomOTP", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
            throw err;
        }
    }
    /// <summary>
    /// Back to registration page from OTP page
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnBack_Click(object sender, EventArgs e)
    {
        try
        {
            // Going back starts the OTP step over: the attempt count resets and a new captcha is
            // issued, since Validate runs again on the next submit.
            OTPCounter = 0;
            txtCode.Text = string.Empty;
            SetCaptcha();
            lblErrorMsg.Text = string.Empty;
            // Everything is locked first and only the mobile box is reopened, so the user can
            // correct the number while the other fields stay as they were checked.
            DisableRegistrationControls();
            ((TextBox)ucUserRegister.FindControl("txtMobile")).Enabled = true;
            divSuccessMsg.Visible = false;
            divLoginRegistration.Visible = true;
            divOTP.Visible = false;
            divActivated.Visible = false;
        }
        catch (Exception err)
        {
            ErrorLog.WriteLog("frmNewUserRegistrationS.aspx", "btnBack_Click", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, err);
        }
    }
    #endregion

    /// <summary>
    /// Used to read HTML content from a file
    /// </summary>
    /// <param name="strFilePath"></param>
    /// <param name="strCacheName"></param>
    /// <returns></returns>
    protected string GetHTMLData(string strFilePath, string strCacheName)
    {
        // Returns HTML from a site-relative file, using the same cache pattern as PasswordPolicy
        // but reading through HTMLFileData.ReadFile.
        string _strContent = "";
        try
        {
            // A cache hit returns the stored content without touching the file; on a miss the file
            // is read only if it exists.
            if (!CommonMethods.CacheCheck(strCacheName))
            {
                if (System.IO.File.Exists(HttpContext.Current.Server.MapPath(strFilePath)) == true)
                {
                    string _strFilePath = HttpContext.Current.Server.MapPath(strFilePath);
                    _strContent = LORVETRO.GenericBL.HTMLFileData.ReadFile(_strFilePath);
                    // Stored for 20 minutes with absolute expiry, so edits to the file appear only
                    // after the entry expires.
                    HttpContext.Current.Cache.Add(strCacheName, _strContent, null,
                            DateTime.Now.AddMinutes(20), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);
                }
            }
            else
            {
                _strContent = (string)(HttpContext.Current.Cache[strCacheName]);
            }

        }
        catch 
        {
        }
        // Returns an empty string when the file is missing or any error is swallowed above.
        return _strContent;
    }
}
