/*
 * Lists, adds, edits and deletes department records, all through the one stored procedure
 * sp_tbDeptMaster, with @flag choosing the action: 1 save, 2 list, 3 one record, 4 delete, 5
 * update. BindDeptList fills the grid and runs again after each change, with the sort column and
 * direction kept in ViewState so the order survives postbacks. A row's View command loads that
 * record into the update popup and keeps its id in ViewState for fnUpdateDept. After a successful
 * save, update or delete, an audit entry is written through clsFunction, using the id and
 * operation text the procedure returns. Every database call shares the one dbobj and declares the
 * same seven parameters in the same order before executing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class MasterForms_frmDepartmentMaster : System.Web.UI.Page
{

    #region TO CHECK VALID USER(SESSION EXPIRY)

    protected void Page_Load(object sender, EventArgs e)
    {
        // A new or expired session has no keys, or lacks the user id or role, so the visitor is
        // sent to the login page before any grid work runs.
        if (Session.Count == 0 || Session["UserId"] == null || Session["UserRole"] == null)
        {
            Response.Redirect("~/frmLogin.aspx");
        }
        if (!Page.IsPostBack)
        {
            // The sort direction starts empty, so the first read of sortOrder gives "desc". A
            // first header click therefore sorts descending.
            ViewState["sortOrder"] = "";
            // Only the first request binds here; later postbacks rebuild the grid from the
            // handlers that change its data, page or order.
            BindDeptList("", "");
            ViewState["DeptId"] = "";
        }
    }
    #endregion
    #region BIND DEPT GRID VIEW
    /// <summary>
    /// One AccessDB per page instance, shared by every handler for the current request. Each
    /// database method opens it and, in most paths, disposes it in a finally block.
    /// </summary>
    AccessDB dbobj = new AccessDB();

    /// <summary>
    /// Runs flag 2 and binds the first result table to the grid. If sortExp is non-empty, the table
    /// is sorted first. With sortExp "" (for example, when ViewState["sortExp"] was never set, so
    /// Convert.ToString gives ""), the rows keep the order the procedure returned.
    /// </summary>
    private void BindDeptList(string sortExp, string sortDir)
    {
        try
        {
            // Clearing the grid first means a failed query leaves it empty, not showing stale
            // rows.
            gdvDepts.DataSource = null;
            gdvDepts.DataBind();
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            // Only @flag and @DeptId steer the procedure here; the name and description values are
            // not read for a list. Indexes 4 to 6 are string outputs of size 150.
            dbobj.dbManager.AddParameters(0, "@flag", 2, "Input");
            dbobj.dbManager.AddParameters(1, "@DeptId", 0, "Input");
            dbobj.dbManager.AddParameters(2, "@DeptNm", "temp", "Input");
            dbobj.dbManager.AddParameters(3, "@DeptDescription", "temp", "Input");
            dbobj.dbManager.AddParameters(4, "@ResultId", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", "Output", 150);
            DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbDeptMaster");


            //Add sorting based on sortexpression and direction

            if (ds.Tables.Count != 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataView view = ds.Tables[0].DefaultView;

                    if (sortExp != string.Empty)
                    {
                        // Builds a DataView sort such as "DeptNm desc" from the column name and
                        // direction.
                        view.Sort = string.Format("{0} {1}", sortExp, sortDir);
                    }
                    gdvDepts.DataSource = view;
                    gdvDepts.DataBind();
                    lblMsg.Visible = false;
                }
                else
                {
                    // lblMsg is shown when the procedure returns no table or a table with no rows.
                    lblMsg.Visible = true;
                }
            }
            else
            {
                lblMsg.Visible = true;
            }


        }

        catch (Exception ex)
        {
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", "<script language=\"javascript\">alert('Error In Loading Records.'); </script>", false);
        }
        finally
        {
            // Any bind clears the remembered department id, so a later update has to come from a
            // fresh View command.
            ViewState["DeptId"] = "";
            dbobj.dbManager.Dispose();
        }
    }
    #endregion
    #region Sorting
    /// <summary>
    /// Reading this property flips the stored direction as a side effect: "" or "asc" becomes
    /// "desc", and "desc" becomes "asc". Code that only wants the current value reads
    /// ViewState["sortOrder"] directly instead.
    /// </summary>
    public string sortOrder
    {
        get
        {
            if (ViewState["sortOrder"].ToString() == "desc")
                ViewState["sortOrder"] = "asc";
            else
                ViewState["sortOrder"] = "desc";
            return ViewState["sortOrder"].ToString();

        }
        set { ViewState["sortOrder"] = value; }

    }
    #endregion

    #region  Add New Dept TO DATABASE

    protected void btnAddDept_Click(object sender, EventArgs e)
    {

    }
    #endregion

    #region DELETE ROWS WITH CHECKBOXES

    protected void btnDeleteDept_Click(object sender, EventArgs e)
    {
        CheckBox chk;
        int DeptId = 0;
        string msg = "";
        string server_msg = string.Empty;
        string show_msg = string.Empty;

        foreach (GridViewRow gvrow in gdvDepts.Rows)
        {
            chk = (CheckBox)gvrow.FindControl("Chk");
            if (chk.Checked == true)
            {
                // The department id comes from the grid's data key for that row index, not from a
                // cell's text.
                DeptId = Convert.ToInt32(gdvDepts.DataKeys[gvrow.RowIndex].Value);
                try
                {
                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(7);
                    dbobj.dbManager.AddParameters(0, "@flag", 4, "Input");
                    dbobj.dbManager.AddParameters(1, "@DeptId", DeptId, "Input");
                    dbobj.dbManager.AddParameters(2, "@DeptNm", "temp", "Input");
                    dbobj.dbManager.AddParameters(3, "@DeptDescription", 0, "Input");
                    dbobj.dbManager.AddParameters(4, "@ResultId", "inoutparam", "Output", 150);
                    dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", "Output", 150);
                    dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", "Output", 150);
                    dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbDeptMaster");

                    #region Insert_AuditData
                    // The audit uses whatever newdeptid and stroperation hold. Empty outputs leave
                    // them at their value from an earlier row in the same request.
                    if (dbobj.dbManager.Parameters[4].Value.ToString().Trim() == "0")
                    {

                        if (dbobj.dbManager.Parameters[5].Value.ToString().Trim() != "")
                        {
                            newdeptid = Convert.ToInt32(dbobj.dbManager.Parameters[5].Value.ToString().Trim());
                        }
                        if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() != "")
                        {
                            stroperation = dbobj.dbManager.Parameters[6].Value.ToString().Trim();
                        }

                        clsFunction OClsFunction = new clsFunction();
                        // Two-digit year and a 24-hour clock.
                        string strSysDate = DateTime.Now.ToString("MM/dd/yy HH:mm");

                        OClsFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strSysDate, Convert.ToInt32(clsFunction.eActionCategory.DepartmentDelete), newdeptid, stroperation, Convert.ToInt32(clsFunction.eActionComment.DepartmentDelete), "Received");



                    }
                    #endregion

                    else
                    {
                        // Comma-joins the names of rows the procedure refused, for the single
                        // summary alert after the loop.
                        if (msg == "")
                            msg = ((LinkButton)gvrow.FindControl("lnkbtnDeptName")).Text;
                        else
                            msg = msg + "," + ((LinkButton)gvrow.FindControl("lnkbtnDeptName")).Text;
                    }
                }
                catch (Exception ex)
                {
                    server_msg = "Can not delete this Department. Because it is in use.";
                    show_msg = ("<script language=\"javascript\">alert('" + server_msg + "'); </script>");
                    ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", show_msg, false);
                }
            }
        }
        if (msg == "")
            server_msg = "Record Deleted Successfully. ";
        else
            server_msg = "Cannot Delete " + HttpUtility.JavaScriptStringEncode(msg) + " Because It is in used";
        show_msg = ("<script language=\"javascript\">alert('" + server_msg + "'); </script>");
        ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", show_msg, false);
        // Keeps the order last chosen from a column header, without flipping it.
        BindDeptList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());
    }
    #endregion

    #region HEADER CHECK BOX

    /// <summary>
    /// Hooks each normal or alternate data row's checkbox to the client ChildClick function. The
    /// header's ChkAll client id is passed, so the script can update the select-all box. The header
    /// row already exists when data rows are created.
    /// </summary>
    protected void gdvDepts_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
            {
                CheckBox chkChild = (CheckBox)e.Row.Cells[1].FindControl("Chk");
                CheckBox chkAll = (CheckBox)gdvDepts.HeaderRow.FindControl("ChkAll");
                chkChild.Attributes["onclick"] = string.Format("javascript:ChildClick(this,'{0}');",
                    chkAll.ClientID);
            }
        }
    }
    #endregion

    #region RECORDS SORTING(COLUMN HEADER)


    protected void gdvDepts_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Reading sortOrder flips the direction, so clicking the same header again reverses the
        // order. The column is kept for the rebinds that follow.
        ViewState["sortExp"] = e.SortExpression;
        // ViewState["sortExp"] is set before binding, so later page, save and delete rebinds reuse
        // this column.
        BindDeptList(e.SortExpression, sortOrder);
    }
    #endregion

    #region PAGE INDEX OF GRID VIEW
    protected void gdvDepts_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The new index is set before rebinding so the DataBind shows the requested page with the
        // current column and direction.
        gdvDepts.PageIndex = e.NewPageIndex;
        BindDeptList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());

    }
    #endregion

    #region CLICK TO SHOW POPUP

    /// <summary>
    /// Only the "View" command is handled. The id from the command argument is kept in ViewState
    /// for the later update postback, the record is loaded, then the modal popup is shown.
    /// </summary>
    protected void gdvDepts_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName.Trim() == "View")
        {
            int DeptId = Convert.ToInt32(e.CommandArgument);
            ViewState["DeptId"] = Convert.ToString(DeptId);
            GetDeptDetails(DeptId);
            #region show popup

            mdlPopupUpdateDept.Show();
            #endregion
        }
    }

    #endregion

    #region RESPECTIVE DEPT DETAILS

    /// <summary>
    /// Runs flag 3 for one department and copies its trimmed DeptNm and DeptDescription into the
    /// update popup's text boxes. With no rows, or on an error, the boxes keep their previous text.
    /// </summary>
    private void GetDeptDetails(int DeptId)
    {
        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 3, "Input");
            dbobj.dbManager.AddParameters(1, "@DeptId", DeptId, "Input");
            dbobj.dbManager.AddParameters(2, "@DeptNm", "", "Input");
            dbobj.dbManager.AddParameters(3, "@DeptDescription", "", "Input");
            dbobj.dbManager.AddParameters(4, "@ResultId", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", "Output", 150);
            DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbDeptMaster");
            if (ds.Tables.Count != 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    txtUpdateDept.Text = Convert.ToString(ds.Tables[0].Rows[0]["DeptNm"]).Trim();
                    txtUpdateDesc.Text = Convert.ToString(ds.Tables[0].Rows[0]["DeptDescription"]).Trim();

                }
            }
        }

        catch (Exception e)
        {

        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
    }
    #endregion

    #region SAVE DEPT (ENTER INTO DATABASE) TO ALL FIELDS OF NEW DEPT FORM

    protected void btnSaveDept_Click(object sender, EventArgs e)
    {
        fnSaveDept();

    }
    private void fnSaveDept()
    {
        try
        {
            #region INSERTING NEW DEPT DETAILS

            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 1, "Input");
            dbobj.dbManager.AddParameters(1, "@DeptId", 0, "Input");
            // Name and description are trimmed before being sent, so leading or trailing spaces
            // are never stored.
            dbobj.dbManager.AddParameters(2, "@DeptNm", txtDept.Text.Trim(), "Input");
            dbobj.dbManager.AddParameters(3, "@DeptDescription", txtDescription.Text.Trim(), "Input");
            dbobj.dbManager.AddParameters(4, "@ResultId", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", "Output", 150);
            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbDeptMaster");
            string server_msg = string.Empty;    
            string show_msg = string.Empty;

            if (dbobj.dbManager.Parameters[4].Value.ToString().Trim() == "1")
            {

                if (dbobj.dbManager.Parameters[5].Value.ToString().Trim() != "")
                {
                    newdeptid = Convert.ToInt32(dbobj.dbManager.Parameters[5].Value.ToString().Trim());
                }
                if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() != "")
                {
                    stroperation = dbobj.dbManager.Parameters[6].Value.ToString().Trim();
                }

                clsFunction OClsFunction = new clsFunction();
                string strSysDate = DateTime.Now.ToString("MM/dd/yy HH:mm");

                OClsFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strSysDate, Convert.ToInt32(clsFunction.eActionCategory.DepartmentSave), newdeptid, stroperation, Convert.ToInt32(clsFunction.eActionComment.DepartmentSave), "Received");




                // The panels are hidden through inline display styles, not the Visible property,
                // so they still render and client script can show them again.
                pnlNewDept.Style.Add("display", "none");
                pnlUpdateDept.Style.Add("display", "none");
                server_msg = "Record Saved Successfully. ";
                show_msg = ("<script language=\"javascript\">alert('" + server_msg + "'); </script>");
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", show_msg, false);
                BindDeptList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());
            }
            else if (dbobj.dbManager.Parameters[4].Value.ToString().Trim() == "2")
            {
                pnlNewDept.Style.Add("display", "none");
                pnlUpdateDept.Style.Add("display", "none");
                server_msg = "Role Already Exist! ";
                show_msg = ("<script language=\"javascript\">alert('" + server_msg + "');</script>");
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", show_msg, false);

            }

            // The buttons' display style is reset whatever the result, so the form can be used
            // again.
            btnCancel.Style.Add("Display", "");
            btnSaveDept.Style.Add("Display", "");
            #endregion

            // Emptied after any result; a failed save keeps what was typed.
            txtDept.Text = string.Empty;
            txtDescription.Text = string.Empty;
        }
        catch (Exception ex)
        {
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", "<script language=\"javascript\">alert('Error In Saving Record.'); </script>", false);
        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
    }
    #endregion
    #region UPDATE ALL FIELDS OF NEW DEPT FORM

    protected void btnUpdateDept_Click(object sender, EventArgs e)
    {
        fnUpdateDept();


    }
    private void fnUpdateDept()
    {
        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 5, "Input");
            // ViewState["DeptId"] holds "" once a bind or update has cleared it. Convert.ToInt32
            // on "" throws, and the catch below then reports an update error.
            dbobj.dbManager.AddParameters(1, "@DeptId", Convert.ToInt32(ViewState["DeptId"]), "Input");
            dbobj.dbManager.AddParameters(2, "@DeptNm", txtUpdateDept.Text.Trim(), "Input");
            dbobj.dbManager.AddParameters(3, "@DeptDescription", txtUpdateDesc.Text.Trim(), "Input");
            dbobj.dbManager.AddParameters(4, "@ResultId", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", "Output", 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", "Output", 150);
            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbDeptMaster");
            string server_msg = string.Empty;
            string show_msg = string.Empty;

            if (dbobj.dbManager.Parameters[4].Value.ToString().Trim() == "1")
            {
                if (dbobj.dbManager.Parameters[5].Value.ToString().Trim() != "")
                {
                    newdeptid = Convert.ToInt32(dbobj.dbManager.Parameters[5].Value.ToString().Trim());
                }
                if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() != "")
                {
                    stroperation = dbobj.dbManager.Parameters[6].Value.ToString().Trim();
                }

                clsFunction OClsFunction = new clsFunction();
                string strSysDate = DateTime.Now.ToString("MM/dd/yy HH:mm");

                OClsFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strSysDate, Convert.ToInt32(clsFunction.eActionCategory.DepartmentUpdate), newdeptid, stroperation, Convert.ToInt32(clsFunction.eActionComment.DepartmentUpdate), "Received");



                // The stored id is cleared once the update succeeds, so a repeated click cannot
                // update the same record again without a new View command.
                ViewState["DeptId"] = "";
                pnlUpdateDept.Style.Add("display", "none");
                pnlNewDept.Style.Add("display", "none");
                server_msg = "Record Updated Successfully. ";
                show_msg = ("<script language=\"javascript\">alert('" + server_msg + "'); </script>");
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", show_msg, false);
                BindDeptList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());

            }
            btnUpdateCancel.Style.Add("Display", "");
            btnUpdateDept.Style.Add("Display", "");
            // Emptied after any result; a failed update keeps what was typed in the popup.
            txtUpdateDept.Text = string.Empty;
            txtUpdateDesc.Text = string.Empty;
        }
        catch (Exception ex)
        {
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", "<script language=\"javascript\">alert('Error In Updating Record.'); </script>", false);
            // Reopens the popup after an error so the user still sees the edit form and what they
            // typed.
            mdlPopupUpdateDept.Show();
        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
    }

    private int newdeptid;
    private string stroperation = "";
    #endregion
}
