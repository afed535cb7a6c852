<%@ Control Language="C#" AutoEventWireup="true" CodeFile="UserRegister.ascx.cs" Inherits="UserControls_UserRegister" %>
<%@ Register TagPrefix="uc" TagName="DateTimePicker" Src="~/UserControls/DateTimePickerUC.ascx" %>
<table>
    <tr><td>User ID *</td><td><asp:TextBox ID="txtUserId" runat="server" MaxLength="10" AutoPostBack="true" OnTextChanged="txtUserId_TextChanged" />
        <asp:Label ID="lblUserID" runat="server" /></td></tr>
    <tr><td>First name *</td><td><asp:TextBox ID="txtFirstName" runat="server" MaxLength="50" /></td></tr>
    <tr><td>Last name</td><td><asp:TextBox ID="txtLastName" runat="server" MaxLength="50" /></td></tr>
    <tr><td>Date of birth</td><td><uc:DateTimePicker ID="txtDOB" runat="server" /></td></tr>
    <tr><td>Address</td><td><asp:TextBox ID="txtAddress1" runat="server" TextMode="MultiLine" Rows="3" /></td></tr>
    <tr><td></td><td><asp:TextBox ID="txtAddress2" runat="server" /></td></tr>
    <tr><td></td><td><asp:TextBox ID="txtAddress3" runat="server" /></td></tr>
    <tr><td>Country *</td><td><asp:DropDownList ID="ddlCountry" runat="server" /></td></tr>
    <tr><td>State</td><td><asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" /></td></tr>
    <tr><td>City</td><td><asp:DropDownList ID="ddlCity" runat="server" /></td></tr>
    <tr><td>Other state and city</td><td><asp:TextBox ID="txtOtherState" runat="server" /> <asp:TextBox ID="txtOtherCity" runat="server" /></td></tr>
    <tr><td>Mobile *</td><td><asp:TextBox ID="txtMobile" runat="server" MaxLength="15" AutoPostBack="true" OnTextChanged="txtMobile_TextChanged" />
        <asp:Label ID="lblMobileNoAvail" runat="server" /></td></tr>
    <tr><td>E-mail *</td><td><asp:TextBox ID="txtEmail" runat="server" MaxLength="100" /></td></tr>
</table>
