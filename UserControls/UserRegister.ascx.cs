/*
 * Code-behind of the registration form control. On first load it fills the country, state and city
 * lists from the WebAdmin master tables, and it rebinds cities when the state changes. On each
 * postback from the user ID or mobile box, it shows whether the value is free. That message goes
 * both to the control's label and to a hidden field on the host page.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using LORVETRO.GenericBL;

public partial class UserControls_UserRegister : UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Only the first request binds, because later postbacks keep the items in view state.
            BindList(ddlCountry, "SELECT country_name, country_code FROM country_master ORDER BY country_name");
            BindList(ddlState, "SELECT state_name, state_id FROM state_master ORDER BY state_id");
            // BindCities reads ddlState.SelectedValue, so it must come after the state bind. At
            // that point the first state is selected and its cities are shown.
            BindCities();
        }
    }

    /// <summary>
    /// Fills the list from the WebAdmin database: text from the first column, value from the second
    /// </summary>
    private void BindList(DropDownList ddlList, string strSql, params object[] values)
    {
        // Tables[0] is the one result set. Column names are taken from it, so the SQL's column
        // order decides what is shown and what is posted.
        DataTable dt = DataAccess.GetDataSet(GenericConfigManager.WEBADMIN_CONN_STRING, strSql, values).Tables[0];
        ddlList.DataTextField = dt.Columns[0].ColumnName;
        ddlList.DataValueField = dt.Columns[1].ColumnName;
        ddlList.DataSource = dt;
        ddlList.DataBind();
    }

    private void BindCities()
    {
        // state_id is sent as an int parsed from the selected value, matching the values bound
        // from state_master.
        BindList(ddlCity, "SELECT city_name, city_id FROM city_master WHERE state_id = @p0 ORDER BY city_name", Convert.ToInt32(ddlState.SelectedValue));
    }

    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        BindCities();
    }

    /// <summary>
    /// Shows whether the user ID is free, here and in the page's hidden field
    /// </summary>
    protected void txtUserId_TextChanged(object sender, EventArgs e)
    {
        // The ID is trimmed and upper-cased before lookup, so u12 and U12 are checked as the same
        // ID.
        bool bAvailable = LORVETRO.UserBL.User.CheckNewUserRegsIdAvailability(txtUserId.Text.Trim().ToUpper()).ResponseStatus;
        ShowAvailability(lblUserID, "hidUserIDAvail", MsgManager.GetMsgCodeValue(bAvailable ? "WAVTS1" : "WAVTS2"), bAvailable);
    }

    protected void txtMobile_TextChanged(object sender, EventArgs e)
    {
        // The number is compressed the same way it is stored, so that the byte comparison in the
        // query can match it.
        bool bAvailable = LORVETRO.UserBL.User.CheckNewUserMobileNoAvailability(GenericMethods.Compress(txtMobile.Text.Trim())).ResponseStatus;
        ShowAvailability(lblMobileNoAvail, "hidMobileNoAvail", MsgManager.GetMsgCodeValue(bAvailable ? "WAVTS4" : "WAVTS5"), bAvailable);
    }

    /// <summary>
    /// Colors the label with the same success and failure pair as BasePage.DisplayMessage. The
    /// hidden field must exist on the host page under that ID, or the cast gives null and setting
    /// Value throws.
    /// </summary>
    private void ShowAvailability(Label lblAvail, string strHiddenField, string strMessage, bool bAvailable)
    {
        lblAvail.Text = strMessage;
        lblAvail.Style.Add("color", bAvailable ? "#064aae" : "#c60303");
        ((HiddenField)Page.FindControl(strHiddenField)).Value = strMessage;
    }

    public void clearDob()
    {
        txtDOB.Text = "";
    }

    public string getDob()
    {
        return txtDOB.Text;
    }
}
