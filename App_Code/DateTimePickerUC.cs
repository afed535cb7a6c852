using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Date picker (UserControls/DateTimePickerUC.ascx); Text is the date as yyyy-MM-dd
/// </summary>
public class DateTimePickerUC : UserControl
{
    protected TextBox txtDate;

    public string Text
    {
        get { return txtDate.Text.Trim(); }
        set { txtDate.Text = value; }
    }
}
