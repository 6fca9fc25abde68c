<%@ Page Language="C#" AutoEventWireup="true" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>MaxBlox</title>
</head>
<body class="defaultFont">
    <form id="Form1" runat="server">
        <div class="mbLogin">
            <div class="Dynamic_PageHeaderRow">MaxBlox - Login</div>
            <asp:Label ID="lblMessage" runat="server"></asp:Label>
            <table cellpadding="4" cellspacing="0" border="0">
                <tr>
                    <td><span class="controllabelfont">User ID</span></td>
                    <td><asp:TextBox ID="txtUserId" runat="server" CssClass="controlfont" Width="180px" MaxLength="50" autofocus="autofocus"></asp:TextBox></td>
                </tr>
                <tr>
                    <td><span class="controllabelfont">Password</span></td>
                    <td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" CssClass="controlfont" Width="180px" MaxLength="50"></asp:TextBox></td>
                </tr>
                <tr>
                    <td></td>
                    <td><asp:Button ID="btnLogin" runat="server" Text="Login" CssClass="controlfont" OnClick="btnLogin_Click" /></td>
                </tr>
            </table>
        </div>
    </form>
</body>
</html>
