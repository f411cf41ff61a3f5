<%-- Stand-in for the application's sign-in, which is not rebuilt here: a numeric user id and a role
     start the session, with no password, then the department master opens. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        int userId;
        if (!int.TryParse(txtUserId.Text.Trim(), out userId))
        {
            lblMsg.Text = "The user id is a number.";
            return;
        }
        Session["UserId"] = userId;
        Session["UserRole"] = txtUserRole.Text.Trim();
        Response.Redirect("~/frmDepartmentMaster.aspx");
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        User id: <asp:TextBox ID="txtUserId" runat="server" /><br />
        Role: <asp:TextBox ID="txtUserRole" runat="server" /><br />
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
        <asp:Label ID="lblMsg" runat="server" />
    </form>
</body>
</html>
