using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using LORVETRO.UserBL;
using LORVETRO.GenericBL;

/// <summary>
/// The started site as a browser sees it (cookies kept, hidden fields of the last answer posted back),
/// with its database, the ODIN queue and the mail folder
/// </summary>
public class Site
{
    public const string Url = "http://127.0.0.1:8080/src/frmNewUserRegistrationS.aspx";
    private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    public string Html;

    public string Get(string url = Url)
    {
        return Html = client.GetStringAsync(url).Result;
    }

    public byte[] GetBytes(string url)
    {
        return client.GetByteArrayAsync(url).Result;
    }

    /// <summary>
    /// Posts the form back with the fields given; eventTarget as an AutoPostBack control's onchange sets it
    /// </summary>
    public string Post(Dictionary<string, string> fields, string eventTarget = "")
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
        {
            string name = Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value;
            form[name] = HttpUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }
        form["__EVENTTARGET"] = eventTarget;
        foreach (KeyValuePair<string, string> field in fields)
        {
            form[field.Key] = field.Value;
        }
        HttpResponseMessage response = client.PostAsync(Url, new FormUrlEncodedContent(form)).Result;
        return Html = response.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// The visible text of the element with that id in the last answer
    /// </summary>
    public string Text(string id)
    {
        Match element = Regex.Match(Html, "<(\\w+)[^>]* id=\"" + id + "\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline);
        return element.Success ? Regex.Replace(element.Groups[2].Value, "<[^>]+>|\\s+", " ").Trim() : null;
    }

    /// <summary>
    /// The opening tag of the element with that id in the last answer
    /// </summary>
    public string Tag(string id)
    {
        return Regex.Match(Html, "<[^>]* id=\"" + id + "\"[^>]*>").Value;
    }

    public static Dictionary<string, string> Form(string userId, string mobile)
    {
        return new Dictionary<string, string>
        {
            ["ucUserRegister$txtUserId"] = userId, ["ucUserRegister$txtFirstName"] = "Asha", ["ucUserRegister$txtLastName"] = "Rao",
            ["ucUserRegister$txtDOB$txtDate"] = "1990-05-01", ["ucUserRegister$txtAddress1"] = "12 Lake Road",
            ["ucUserRegister$ddlCountry"] = "IN", ["ucUserRegister$ddlState"] = "1", ["ucUserRegister$ddlCity"] = "1",
            ["ucUserRegister$txtMobile"] = mobile, ["ucUserRegister$txtEmail"] = userId.ToLower() + "@example.com",
            ["txtRegPassword"] = "abc123x", ["txtConfirmPwd"] = "abc123x", ["cbAgree"] = "on", ["btnSubmit"] = "Submit"
        };
    }

    private static int counter;

    /// <summary>
    /// A user ID and a mobile number that no earlier run has used
    /// </summary>
    public static string NewId(string prefix)
    {
        return prefix + (DateTime.UtcNow.Ticks / 10000 % 100000000 + counter++);
    }

    public static object Sql(string sql, params object[] values)
    {
        return DataAccess.ExecuteScalar("Host=127.0.0.1;Database=webadmin;Username=webadmin;Password=webadmin", sql, values);
    }

    public static void SetParameter(string name, string value)
    {
        Sql("UPDATE parameters SET parameter_value = @p1 WHERE parameter_name = @p0", name, value);
    }

    public static string Message(string code)
    {
        return (string)Sql("SELECT message_text FROM messages WHERE message_code = @p0", code);
    }

    public static MessageQueue Odin()
    {
        Environment.SetEnvironmentVariable("MONO_MESSAGING_PROVIDER", "Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ");
        string path = @".\private$\odin";
        MessageQueue queue = MessageQueue.Exists(path) ? new MessageQueue(path) : MessageQueue.Create(path);
        queue.Formatter = new XmlMessageFormatter(new[] { typeof(User) });
        return queue;
    }

    /// <summary>
    /// Takes what earlier runs left on the queue (a receive also declares the queue in RabbitMQ, a purge does not)
    /// </summary>
    public static void Drain(MessageQueue queue)
    {
        try
        {
            while (true)
            {
                queue.Receive(TimeSpan.FromMilliseconds(200));
            }
        }
        catch (MessageQueueException)
        {
        }
    }

    public static User Received(MessageQueue queue)
    {
        return (User)queue.Receive(TimeSpan.FromSeconds(5)).Body;
    }

    /// <summary>
    /// The mails that the site sent to that address, as smtp-sink stored them
    /// </summary>
    public static string[] Mails(string to)
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "../../../../Mail");
        return Directory.GetFiles(folder).Select(File.ReadAllText).Where(mail => mail.Contains("To: " + to)).ToArray();
    }
}
