/*
 * Drives the running registration page over HTTP through Site and checks its HTML, the WebAdmin
 * tables, the ODIN queue and the mails written to the mail folder. The constructor turns OTP and
 * captcha off, turns activation on and empties the queue. Dispose sets all three flags back to ON.
 * Tests share database parameters and one queue, so parallel runs are switched off for the
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Messaging;
using System.Text;
using System.Text.RegularExpressions;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of the registration page, run through the started site (start.sh)
/// </summary>
public class RegistrationTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test has its own cookie session and its
    /// own user ID and mobile.
    /// </summary>
    private readonly Site site = new Site();
    /// <summary>
    /// The queue's formatter deserializes User, so Site.Received can read the fields the page sent.
    /// </summary>
    private readonly MessageQueue odin = Site.Odin();
    private readonly string userId = Site.NewId("U"), mobile = Site.NewId("9");
    private string Email => userId.ToLower() + "@example.com";

    public RegistrationTests()
    {
        Site.SetParameter("VTS_OTP_AUTH", "OFF");
        Site.SetParameter("VTS_CAPTCHA", "OFF");
        Site.SetParameter("VTS_ACTIVATION", "ON");
        // Emptying the queue first keeps a message left by an earlier run from being taken as this
        // test's.
        Site.Drain(odin);
    }

    public void Dispose()
    {
        foreach (string name in new[] { "VTS_OTP_AUTH", "VTS_CAPTCHA", "VTS_ACTIVATION" })
        {
            // Each flag is set to ON rather than back to the value it held before the test.
            Site.SetParameter(name, "ON");
        }
    }

    private object Registered(string column, string id = null)
    {
        // Gives null when no row holds the ID, which the tests use to show that nothing was
        // stored.
        return Site.Sql("SELECT " + column + " FROM new_user_registration WHERE registration_id = @p0", id ?? userId);
    }

    private static string Parameter(string name)
    {
        return (string)Site.Sql("SELECT parameter_value FROM parameters WHERE parameter_name = @p0", name);
    }

    [Fact]
    public void FormOpensWithItsTextsAndTheButtonAndCaptchaThatTheParametersSet()
    {
        site.Get();
        Assert.Contains("name=\"ucUserRegister$txtEmail\"", site.Html);
        Assert.Contains("6 to 15 characters", site.Text("dialogform"));
        Assert.Contains("compressed", site.Text("divDisclaimer"));
        // The password box's maxlength must equal the PASSWORD_LENGTH parameter read from the
        // database.
        Assert.Matches("id=\"txtRegPassword\"[^>]* maxlength=\"" + Parameter("PASSWORD_LENGTH") + "\"", site.Html);
        Assert.Contains("value=\"Register\"", site.Html);
        Assert.DoesNotContain("id=\"tdCaptcha\"", site.Html);

        // Parameters are read on every request, so flipping them between two GETs changes the form
        // within the same session.
        Site.SetParameter("VTS_OTP_AUTH", "ON");
        Site.SetParameter("VTS_CAPTCHA", "ON");
        site.Get();
        Assert.Contains("value=\"Submit\"", site.Html);
        Assert.Contains("<img src=\"../JpegImage.aspx?dt=", site.Html);
    }

    [Fact]
    public void CaptchaImageDrawsTheSessionCodeAndRefreshChangesIt()
    {
        Site.SetParameter("VTS_CAPTCHA", "ON");
        site.Get();
        byte[] image = site.GetBytes("http://127.0.0.1:8080/JpegImage.aspx");
        // A JPEG begins with the FF D8 start-of-image marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.Take(2));
        // Two fetches with no postback in between give the same bytes, so the session code holds
        // until something renews it.
        Assert.Equal(image, site.GetBytes("http://127.0.0.1:8080/JpegImage.aspx"));
        // An image button click posts its .x and .y coordinates. Here it makes a new code, and so
        // a different image.
        site.Post(new Dictionary<string, string> { ["imgbtn_RefreshCaptcha.x"] = "4", ["imgbtn_RefreshCaptcha.y"] = "4" });
        Assert.NotEqual(image, site.GetBytes("http://127.0.0.1:8080/JpegImage.aspx"));
    }

    [Fact]
    public void AvailabilityOfUserIdAndMobileShowsAsTheyAreTypedAndTakenOnesRefuse()
    {
        site.Get();
        // Naming the text box as event target acts like its AutoPostBack and raises
        // txtUserId_TextChanged.
        site.Post(new Dictionary<string, string> { ["ucUserRegister$txtUserId"] = userId }, "ucUserRegister$txtUserId");
        Assert.Equal(Site.Message("WAVTS1"), site.Text("ucUserRegister_lblUserID"));
        site.Post(new Dictionary<string, string> { ["ucUserRegister$txtMobile"] = mobile }, "ucUserRegister$txtMobile");
        Assert.Equal(Site.Message("WAVTS4"), site.Text("ucUserRegister_lblMobileNoAvail"));
        // The user ID message survives the mobile postback, because the label keeps it through
        // view state.
        Assert.Equal(Site.Message("WAVTS1"), site.Text("ucUserRegister_lblUserID"));
        site.Post(Site.Form(userId, mobile));

        string otherId = Site.NewId("U"), otherMobile = Site.NewId("9");
        Site other = new Site();
        other.Get();
        // A second Site is a separate session. Submitting the taken ID with a fresh mobile shows
        // WAVTS2, and the next submit shows WAVTS5 for the taken mobile.
        other.Post(Site.Form(userId, otherMobile));
        Assert.Equal(Site.Message("WAVTS2"), other.Text("ucUserRegister_lblUserID"));
        other.Get();
        other.Post(Site.Form(otherId, mobile));
        Assert.Equal(Site.Message("WAVTS5"), other.Text("ucUserRegister_lblMobileNoAvail"));
        Assert.Null(Registered("status", otherId));
        // COUNT(*) arrives as a long, hence 0L; neither refused submit stored anything.
        Assert.Equal(0L, Site.Sql("SELECT COUNT(*) FROM new_user_registration WHERE mobile_no = @p0", GenericMethods.Compress(otherMobile)));
    }

    [Fact]
    public void RegisterStoresTheUserQueuesModeAAndMailsTheActivationLink()
    {
        Dictionary<string, string> form = Site.Form(userId, mobile);
        // The typed state and city carry the user ID, so the master-table check at the end finds
        // exactly one matching row.
        form["ucUserRegister$txtOtherState"] = "Goa " + userId;
        form["ucUserRegister$txtOtherCity"] = "Panaji " + userId;
        site.Get();
        byte[] captcha = site.GetBytes("http://127.0.0.1:8080/JpegImage.aspx");
        site.Post(form);
        // A successful submit renews the session's captcha code, so the image changes.
        Assert.NotEqual(captcha, site.GetBytes("http://127.0.0.1:8080/JpegImage.aspx"));

        Assert.Equal(Parameter("VTS_REGISTRATION_MESSAGE"), site.Text("lblLogonMsg"));
        // Status 2 is the state in which the registration waits for activation.
        Assert.Equal(2, Registered("status"));
        Assert.Equal(GenericMethods.Compress(mobile), Registered("mobile_no"));
        Assert.Equal(GenericMethods.Compress(Email), Registered("email_id"));
        Assert.Equal("Goa " + userId, Registered("state"));
        // IN is the country value posted in Site.Form, stored for a mode A registration.
        Assert.Equal("IN", Site.Sql("SELECT country_code FROM user_country WHERE registration_id = @p0", userId));
        Assert.Equal(1L, Site.Sql("SELECT COUNT(*) FROM city_master JOIN state_master USING (state_id) WHERE state_name = @p0 AND city_name = @p1", "Goa " + userId, "Panaji " + userId));
        User sent = Site.Received(odin);
        Assert.Equal("A", sent.Mode);
        Assert.Equal(userId, sent.NewUserRegistrationId);
        // Single() requires exactly one mail to that address, carrying the link built from the
        // page URL and the stored GUID.
        Assert.Contains(Site.Url + "?mode=act&Id=" + Registered("activation_guid"), Site.Mails(Email).Single());
    }

    [Fact]
    public void RegisterWithActivationOffShowsTheActivatedMessageAndLoginLink()
    {
        Site.SetParameter("VTS_ACTIVATION", "OFF");
        site.Get();
        site.Post(Site.Form(userId, mobile));

        // With activation off, WAVTS15 and a login link appear, and no mail is sent.
        Assert.Equal(Site.Message("WAVTS15"), site.Text("lblActivationMessage"));
        Assert.Contains("id=\"hlkLogin\" href=\"../Login.aspx\"", site.Html);
        Assert.Equal("A", Site.Received(odin).Mode);
        Assert.Empty(Site.Mails(Email));
    }

    [Fact]
    public void RegisterWithOtpMailsTheOtpAndTheRightOneRegisters()
    {
        Site.SetParameter("VTS_OTP_AUTH", "ON");
        site.Get();
        site.Post(Site.Form(userId, mobile));
        Assert.Contains(mobile, site.Text("lblOTPHeaderMessage"));
        string viewState = Regex.Match(site.Html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
        // The view state is decoded from base64 and must not hold the typed password as readable
        // text while the OTP box is shown.
        Assert.DoesNotContain("abc123x", Encoding.UTF8.GetString(Convert.FromBase64String(viewState)));
        // Nothing is stored until the OTP is confirmed.
        Assert.Null(Registered("status"));
        string otp = (string)Site.Sql("SELECT otp FROM otp WHERE mobile_no = @p0", mobile);
        // The OTP read from the otp table must appear in the one mail to the mobile's gateway
        // address.
        Assert.Contains(otp, Site.Mails(mobile + "@sms.localhost").Single());

        site.Post(new Dictionary<string, string> { ["txtOTP"] = otp, ["btnConfirmOTP"] = "Register" });
        Assert.Equal(Parameter("VTS_REGISTRATION_MESSAGE"), site.Text("lblLogonMsg"));
        Assert.Equal("abc123x", Registered("password"));
        Assert.Equal("A", Site.Received(odin).Mode);
        // After success, the mobile's OTP rows are gone.
        Assert.Null(Site.Sql("SELECT otp FROM otp WHERE mobile_no = @p0", mobile));
    }

    [Fact]
    public void BackFromTheOtpBoxShowsTheFormWithTheMobileEditable()
    {
        Site.SetParameter("VTS_OTP_AUTH", "ON");
        site.Get();
        site.Post(Site.Form(userId, mobile));
        site.Post(new Dictionary<string, string> { ["btnBack"] = "Back" });

        // Back hides the OTP box and makes the mobile editable again, while the user ID stays
        // disabled.
        Assert.Null(site.Text("divOTP"));
        Assert.DoesNotContain("disabled", site.Tag("ucUserRegister_txtMobile"));
        Assert.Contains("disabled", site.Tag("ucUserRegister_txtUserId"));
    }

    [Fact]
    public void ClearEmptiesTheForm()
    {
        Dictionary<string, string> form = Site.Form(userId, mobile);
        // The same filled form is posted with Clear instead of Submit.
        form.Remove("btnSubmit");
        form["btnClear"] = "Clear";
        site.Get();
        site.Post(form);

        Assert.DoesNotContain("value=", site.Tag("ucUserRegister_txtUserId"));
        Assert.DoesNotContain("value=", site.Tag("ucUserRegister_txtMobile"));
        // Text finds a paired element for this field and expects it empty, while the two inputs
        // above lose their value attribute.
        Assert.Equal("", site.Text("ucUserRegister_txtAddress1"));
        Assert.Null(Registered("status"));
    }

    [Fact]
    public void ActivationLinkQueuesModeMAndActivatesOnce()
    {
        site.Get();
        site.Post(Site.Form(userId, mobile));
        Assert.Equal("A", Site.Received(odin).Mode);
        string link = Site.Url + "?mode=act&Id=" + Registered("activation_guid");

        // A second Site has no cookies, as when the mailed link is opened in another browser.
        Site mailReader = new Site();
        mailReader.Get(link);
        User sent = Site.Received(odin);
        // Activation sends mode M with status 1, carrying the same ID and password.
        Assert.Equal(new object[] { "M", 1, userId, "abc123x" }, new object[] { sent.Mode, sent.Status, sent.NewUserRegistrationId, sent.Password });
        Assert.Equal(GenericMethods.Compress(mobile), sent.MobileNo);
        Assert.Equal(1, Registered("status"));
        Assert.Equal(2, Registered("verified_by"));
        Assert.Equal(Site.Message("WAVTS17"), mailReader.Text("lblActivationMessage"));
        Assert.Contains("id=\"hlkLogin\"", mailReader.Html);

        // A second visit finds no row at status 2, so it shows WAVTS16 and no login link.
        mailReader.Get(link);
        Assert.Equal(Site.Message("WAVTS16"), mailReader.Text("lblActivationMessage"));
        Assert.DoesNotContain("id=\"hlkLogin\"", mailReader.Html);
    }

    [Theory]
    [InlineData("txtConfirmPwd", "abc124x", "lblErrorMsg", "WAVTS10")]
    [InlineData("txtRegPassword txtConfirmPwd", "abcdefgh", "lblErrorMsg", "WAVTS9")]
    [InlineData("ucUserRegister$txtDOB$txtDate", "2999-01-01", "lblErrorMsg", "WAVTS18")]
    [InlineData("txtCode", "WRONG1", "lblCaptchaError", "11005")]
    public void WrongFieldsRefuseWithTheirMessage(string fields, string value, string label, string code)
    {
        Site.SetParameter("VTS_CAPTCHA", "ON");
        Dictionary<string, string> form = Site.Form(userId, mobile);
        // Every row posts a captcha code of X with the captcha on. Splitting on spaces lets one
        // row set both password boxes.
        form["txtCode"] = "X";
        foreach (string field in fields.Split(' '))
        {
            form[field] = value;
        }
        site.Get();
        site.Post(form);

        Assert.Equal(Site.Message(code), site.Text(label));
        Assert.Null(Registered("status"));
    }

    [Fact]
    public void WrongOtpCountsAttemptsAndTheLastReturnsToTheForm()
    {
        Site.SetParameter("VTS_OTP_AUTH", "ON");
        site.Get();
        site.Post(Site.Form(userId, mobile));
        // Each wrong OTP before the last shows WAVTS11 with a count. With a maximum of 3, that is
        // "1 of Max. 3 attempts", then "2 of Max. 3 attempts", and the third wrong one returns to
        // the form.
        int maxAttempts = int.Parse(Parameter("VTS_OTP_MAX_ATTEMPTS"));
        for (int attempt = 1; attempt < maxAttempts; attempt++)
        {
            site.Post(new Dictionary<string, string> { ["txtOTP"] = "x", ["btnConfirmOTP"] = "Register" });
            Assert.Equal(Site.Message("WAVTS11") + " " + attempt + " of Max. " + maxAttempts + " attempts", site.Text("lblOTPMessage"));
        }
        site.Post(new Dictionary<string, string> { ["txtOTP"] = "x", ["btnConfirmOTP"] = "Register" });
        // The final wrong OTP shows WAVTS12 in the form's error label, closes the OTP box and
        // stores nothing.
        Assert.Equal(Site.Message("WAVTS12"), site.Text("lblErrorMsg"));
        Assert.Null(site.Text("divOTP"));
        Assert.Null(Registered("status"));
    }
}
