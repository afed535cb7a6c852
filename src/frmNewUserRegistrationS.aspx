<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmNewUserRegistrationS.aspx.cs" Inherits="NewUserRegistrationS" ViewStateEncryptionMode="Always" %>
<%@ Register TagPrefix="uc" TagName="UserRegister" Src="~/UserControls/UserRegister.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title><%= TITLE_USERREGISTRATION %></title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hidUserIDAvail" runat="server" />
        <asp:HiddenField ID="hidMobileNoAvail" runat="server" />
        <div id="divLoginRegistration" runat="server">
            <h2>New user registration</h2>
            <uc:UserRegister ID="ucUserRegister" runat="server" />
            <table>
                <tr><td>Password *</td><td><input type="password" id="txtRegPassword" runat="server" />
                    <asp:RegularExpressionValidator ID="revPassword" runat="server" ControlToValidate="txtRegPassword" Display="Dynamic" ErrorMessage="The password does not meet the password policy" /></td></tr>
                <tr><td>Confirm password *</td><td><input type="password" id="txtConfirmPwd" runat="server" />
                    <asp:RegularExpressionValidator ID="revConfPwd" runat="server" ControlToValidate="txtConfirmPwd" Display="Dynamic" ErrorMessage="The password does not meet the password policy" /></td></tr>
                <tr><td colspan="2"><div id="dialogform" runat="server"></div></td></tr>
                <tr><td id="tdCaptcha" runat="server" colspan="2">
                    <img src="<%= strJpegImagePath %>" alt="Captcha" />
                    <asp:ImageButton ID="imgbtn_RefreshCaptcha" runat="server" ImageUrl="~/Files/Refresh.png" AlternateText="Refresh" CausesValidation="false" OnClick="imgbtn_RefreshCaptcha_Click" /><br />
                    Enter the code shown <asp:TextBox ID="txtCode" runat="server" MaxLength="6" />
                    <asp:Label ID="lblCaptchaError" runat="server" Visible="false" /></td></tr>
            </table>
            <div id="divDisclaimer" runat="server"></div>
            <p><asp:CheckBox ID="cbAgree" runat="server" /> I agree to the <a href="<%= strTnC %>" target="_blank">terms and conditions</a></p>
            <p><asp:HyperLink ID="lnkAct" runat="server" Text="An activation link will be mailed to your e-mail ID." /></p>
            <asp:Button ID="btnSubmit" runat="server" OnClientClick="if (!document.getElementById('cbAgree').checked) return false;" />
            <asp:Button ID="btnClear" runat="server" Text="Clear" CausesValidation="false" OnClick="btnclear_Click" />
            <asp:Label ID="lblErrorMsg" runat="server" />
        </div>
        <div id="divOTP" runat="server" visible="false">
            <asp:Label ID="lblOTPHeaderMessage" runat="server" /><br />
            <asp:Label ID="lblEnterOTP" runat="server" /> <asp:TextBox ID="txtOTP" runat="server" MaxLength="10" />
            <asp:Button ID="btnConfirmOTP" runat="server" Text="Register" CausesValidation="false" OnClick="btnRegister_Click" />
            <asp:Button ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_Click" />
            <asp:Label ID="lblOTPMessage" runat="server" />
        </div>
        <div id="divSuccessMsg" runat="server" visible="false">
            <asp:Label ID="lblLogonMsg" runat="server" />
        </div>
        <div id="divActivated" runat="server" visible="false">
            <span id="spThanks" runat="server">Thank you for registering.</span>
            <asp:Label ID="lblActivationMessage" runat="server" />
            <asp:HyperLink ID="hlkLogin" runat="server" Text="Login" Visible="false" />
        </div>
    </form>
</body>
</html>
