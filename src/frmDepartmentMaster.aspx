<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmDepartmentMaster.aspx.cs" Inherits="MasterForms_frmDepartmentMaster" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Department Master</title>
    <style type="text/css">
        .popup { position: fixed; top: 20%; left: 30%; background: #fff; border: 1px solid #333; padding: 12px; }
    </style>
    <script type="text/javascript">
        // The row checkboxes of the grid, the header's ChkAll left out.
        function RowBoxes(header) {
            var inputs = document.getElementById('<%= gdvDepts.ClientID %>').getElementsByTagName('input'), boxes = [];
            for (var i = 0; i < inputs.length; i++)
                if (inputs[i].type == 'checkbox' && inputs[i] != header) boxes.push(inputs[i]);
            return boxes;
        }
        // A row checkbox was clicked: ChkAll is checked only while every row is.
        function ChildClick(child, headerId) {
            var header = document.getElementById(headerId), boxes = RowBoxes(header);
            header.checked = true;
            for (var i = 0; i < boxes.length; i++)
                if (!boxes[i].checked) header.checked = false;
        }
        // ChkAll was clicked: every row follows it.
        function HeaderClick(header) {
            var boxes = RowBoxes(header);
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = header.checked;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h2>Department Master</h2>
        <asp:Button ID="btnAddDept" runat="server" Text="Add Department" OnClick="btnAddDept_Click" />
        <asp:Button ID="btnDeleteDept" runat="server" Text="Delete" OnClick="btnDeleteDept_Click" />
        <asp:Label ID="lblMsg" runat="server" Text="No Records Found." Visible="false" />
        <asp:GridView ID="gdvDepts" runat="server" AutoGenerateColumns="false" DataKeyNames="DeptId"
            AllowSorting="true" AllowPaging="true" PageSize="10"
            OnRowCreated="gdvDepts_RowCreated" OnSorting="gdvDepts_Sorting"
            OnPageIndexChanging="gdvDepts_PageIndexChanging" OnRowCommand="gdvDepts_RowCommand">
            <Columns>
                <asp:BoundField DataField="DeptId" HeaderText="Id" SortExpression="DeptId" />
                <asp:TemplateField>
                    <HeaderTemplate><asp:CheckBox ID="ChkAll" runat="server" onclick="HeaderClick(this);" /></HeaderTemplate>
                    <ItemTemplate><asp:CheckBox ID="Chk" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Department" SortExpression="DeptNm">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkbtnDeptName" runat="server" CommandName="View"
                            CommandArgument='<%# Eval("DeptId") %>' Text='<%# Eval("DeptNm") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="DeptDescription" HeaderText="Description" SortExpression="DeptDescription" />
            </Columns>
        </asp:GridView>

        <asp:Panel ID="pnlNewDept" runat="server" CssClass="popup">
            <h3>New Department</h3>
            Name: <asp:TextBox ID="txtDept" runat="server" /><br />
            Description: <asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" /><br />
            <asp:Button ID="btnSaveDept" runat="server" Text="Save" OnClick="btnSaveDept_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        </asp:Panel>
        <cc1:ModalPopupExtender ID="mdlPopupNewDept" runat="server" TargetControlID="btnAddDept"
            PopupControlID="pnlNewDept" CancelControlID="btnCancel" />

        <asp:Panel ID="pnlUpdateDept" runat="server" CssClass="popup">
            <h3>Update Department</h3>
            Name: <asp:TextBox ID="txtUpdateDept" runat="server" /><br />
            Description: <asp:TextBox ID="txtUpdateDesc" runat="server" TextMode="MultiLine" /><br />
            <asp:Button ID="btnUpdateDept" runat="server" Text="Update" OnClick="btnUpdateDept_Click" />
            <asp:Button ID="btnUpdateCancel" runat="server" Text="Cancel" />
        </asp:Panel>
        <%-- Opened from the server by mdlPopupUpdateDept.Show(); its target button stays hidden. --%>
        <asp:Button ID="btnUpdateTarget" runat="server" Style="display: none" />
        <cc1:ModalPopupExtender ID="mdlPopupUpdateDept" runat="server" TargetControlID="btnUpdateTarget"
            PopupControlID="pnlUpdateDept" CancelControlID="btnUpdateCancel" />
    </form>
</body>
</html>
