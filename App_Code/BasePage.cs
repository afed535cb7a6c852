using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Base of the site's pages
/// </summary>
public class BasePage : Page
{
    /// <summary>
    /// Shows the message in the label, blue on success, red on failure
    /// </summary>
    public void DisplayMessage(string message, bool success, Label label)
    {
        label.Text = message;
        label.Style.Add("color", success ? "#064aae" : "#c60303");
        label.Visible = true;
    }
}
