/*
 * Each test signs in through frmLogin.aspx, acts on frmDepartmentMaster.aspx by posting its form
 * back, and checks the outcome both in the returned HTML and in the MySQL tables. Send keeps only
 * the latest body in html, which Post, Rows, Names and Alert all read, so each step works on the
 * page the previous request returned. xUnit builds a new instance per test, so every test starts
 * with its own cookies, an empty html and freshly emptied tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

// Drives the site that `./site.sh start` serves, as a browser does: GET, then POST the page's own
// form back. The database is emptied before each test and read for the audit rows.
public class DepartmentMasterTests
{
    const string Site = "http://127.0.0.1:8080/";
    const string Page = "frmDepartmentMaster.aspx";
    const string Db = "Server=127.0.0.1;Port=3307;Database=deptmaster;User ID=deptmaster;Password=deptmaster";

    /// <summary>
    /// The cookie container carries cookies set at sign-in into every later request of the same
    /// test, which keeps the session that the page needs.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
    { BaseAddress = new Uri(Site) };
    string html = "";

    public DepartmentMasterTests()
    {
        // Resetting AUTO_INCREMENT makes the first row id 1 again, which the asserted RecordId
        // values and the row '1|Sales|Selling' rely on.
        Sql("DELETE FROM tbDeptMaster; DELETE FROM tbAuditData; ALTER TABLE tbDeptMaster AUTO_INCREMENT = 1");
    }

    static List<string> Sql(string sql, params string[] names)
    {
        using var connection = new MySqlConnection(Db);
        connection.Open();
        var rows = new List<string>();
        // With no names, DefaultIfEmpty yields one null, so the statement still runs once; with
        // names it runs once per name, binding each to @name.
        foreach (var name in names.DefaultIfEmpty(null))
        {
            using var command = new MySqlCommand(sql, connection);
            command.Parameters.AddWithValue("@name", name);
            using var reader = command.ExecuteReader();
            // Each row becomes its columns joined by '|', so id 1, name Sales and description
            // Selling give '1|Sales|Selling'.
            while (reader.Read())
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
        }
        return rows;
    }

    /// <summary>
    /// One insert per name, in the given order; the description 'about &lt;name&gt;' is what the
    /// update popup is later checked to show.
    /// </summary>
    static void Seed(params string[] names) =>
        Sql("INSERT INTO tbDeptMaster (DeptNm, DeptDescription) VALUES (@name, CONCAT('about ', @name))", names);

    static List<string> Audit() =>
        Sql("SELECT UserId, ActionCategory, RecordId, Operation, ActionComment, Status FROM tbAuditData ORDER BY AuditId");

    async Task<HttpResponseMessage> Send(Task<HttpResponseMessage> request)
    {
        var response = await request;
        html = await response.Content.ReadAsStringAsync();
        return response;
    }

    // Posts the current page's form back with its hidden state and the given fields.
    Task<HttpResponseMessage> Post(string path, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        // The pattern expects the attribute order name, id, value; the captured hidden state is
        // sent back so the post continues the page from the last response.
        foreach (Match m in Regex.Matches(html, "name=\"(__VIEWSTATE|__EVENTVALIDATION)\" id=\"\\w+\" value=\"([^\"]*)\""))
            form[m.Groups[1].Value] = m.Groups[2].Value;
        // Fields come as name/value pairs, so an odd count throws on fields[i + 1]; a pair
        // replaces a scraped field of the same name.
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        return Send(http.PostAsync(path, new FormUrlEncodedContent(form)));
    }

    Task<HttpResponseMessage> PostBack(params string[] fields) => Post(Page, fields);

    async Task SignIn(string userId = "42")
    {
        // The GET comes first so the login form's hidden fields are in html for the Post.
        await Send(http.GetAsync("frmLogin.aspx"));
        var response = await Post("frmLogin.aspx", "txtUserId", userId, "txtUserRole", "Admin", "btnLogin", "Sign in");
        // HttpClient follows the redirect after sign-in, so the final request URI shows where the
        // login sent the browser.
        Assert.EndsWith(Page, response.RequestMessage.RequestUri.AbsolutePath);
    }

    // The grid's rows: checkbox name, name link's postback target, department name.
    List<(string Chk, string Link, string Name)> Rows() =>
        Regex.Matches(html, "name=\"(gdvDepts\\$\\w+\\$Chk)\"[\\s\\S]*?__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">([^<]*)</a>")
            .Select(m => (m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value)).ToList();

    List<string> Names() => Rows().Select(r => r.Name).ToList();

    /// <summary>
    /// Takes the first alert('...') in the page, trimmed; with no alert the result is an empty
    /// string.
    /// </summary>
    string Alert() => Regex.Match(html, "alert\\('([^']*)'\\)").Groups[1].Value.Trim();

    [Fact]
    public async Task NoSessionRedirectsToSignInWhichOpensThePage()
    {
        var response = await Send(http.GetAsync(Page));
        Assert.EndsWith("frmLogin.aspx", response.RequestMessage.RequestUri.AbsolutePath);
        await SignIn();
        Assert.Contains("Department Master", html);
    }

    [Fact]
    public async Task ListShowsEveryDepartment()
    {
        Seed("Sales", "Accounts");
        await SignIn();
        Assert.Equal(new[] { "Sales", "Accounts" }, Names());
        Assert.DoesNotContain("No Records Found.", html);
    }

    [Fact]
    public async Task NoRecordsShowsTheNotice()
    {
        await SignIn();
        Assert.Contains("<span id=\"lblMsg\">No Records Found.</span>", html);
        Assert.Empty(Rows());
    }

    [Fact]
    public async Task HeaderClickSortsAndTheNextClickReverses()
    {
        Seed("B", "A", "C");
        await SignIn();
        // __EVENTTARGET and __EVENTARGUMENT reproduce what clicking the DeptNm header posts; the
        // first click gives descending order.
        await PostBack("__EVENTTARGET", "gdvDepts", "__EVENTARGUMENT", "Sort$DeptNm");
        Assert.Equal(new[] { "C", "B", "A" }, Names());
        await PostBack("__EVENTTARGET", "gdvDepts", "__EVENTARGUMENT", "Sort$DeptNm");
        Assert.Equal(new[] { "A", "B", "C" }, Names());
    }

    [Fact]
    public async Task GridPages()
    {
        // Zero-padded names D01 to D12 make text order match numeric order; with ten rows a page,
        // page 2 holds the last two.
        Seed(Enumerable.Range(1, 12).Select(i => "D" + i.ToString("00")).ToArray());
        await SignIn();
        Assert.Equal(10, Rows().Count);
        await PostBack("__EVENTTARGET", "gdvDepts", "__EVENTARGUMENT", "Page$2");
        Assert.Equal(new[] { "D11", "D12" }, Names());
        // A sorted grid pages in its order, and the next header click still reverses it.
        await PostBack("__EVENTTARGET", "gdvDepts", "__EVENTARGUMENT", "Sort$DeptNm");
        await PostBack("__EVENTTARGET", "gdvDepts", "__EVENTARGUMENT", "Page$1");
        Assert.Equal("D12", Names()[0]);
        await PostBack("__EVENTTARGET", "gdvDepts", "__EVENTARGUMENT", "Sort$DeptNm");
        Assert.Equal("D01", Names()[0]);
    }

    [Fact]
    public async Task AddSavesRefreshesAndAudits()
    {
        await SignIn("42");
        Assert.Contains("id=\"pnlNewDept\" class=\"popup\" style=\"display:none;\"", html);
        // A name longer than the column fails: the user is told and keeps what was typed.
        await PostBack("txtDept", new string('x', 101), "txtDescription", "Selling", "btnSaveDept", "Save");
        Assert.Equal("Error In Saving Record.", Alert());
        Assert.Contains("value=\"" + new string('x', 101) + "\" name=\"txtDept\"", html);
        await PostBack("txtDept", "Sales", "txtDescription", "Selling", "btnSaveDept", "Save");
        Assert.Equal("Record Saved Successfully.", Alert());
        Assert.Equal(new[] { "Sales" }, Names());
        Assert.Equal(new[] { "1|Sales|Selling" }, Sql("SELECT * FROM tbDeptMaster"));
        // Fields are UserId, ActionCategory, RecordId, Operation, ActionComment, Status: user 42
        // from sign-in, category 1 and comment 1 for a save, record 1.
        Assert.Equal(new[] { "42|1|1|tbDeptMaster Insert|1|Received" }, Audit());
        // Only the shape of the stored text is checked: two-digit groups split by slashes, a space
        // and a colon.
        Assert.Matches(@"^\d\d/\d\d/\d\d \d\d:\d\d$", Sql("SELECT AuditDate FROM tbAuditData")[0]);
    }

    [Fact]
    public async Task DuplicateNameIsRefused()
    {
        Seed("Sales");
        await SignIn();
        await PostBack("txtDept", "Sales", "txtDescription", "Again", "btnSaveDept", "Save");
        Assert.Equal("Role Already Exist!", Alert());
        Assert.Single(Sql("SELECT * FROM tbDeptMaster"));
        Assert.Empty(Audit());
    }

    [Fact]
    public async Task ViewOpensThePopupAndUpdateStoresAndAudits()
    {
        Seed("Sales");
        await SignIn("7");
        // Posting the name link's target with an empty argument is what the link's __doPostBack
        // call sends.
        await PostBack("__EVENTTARGET", Rows()[0].Link, "__EVENTARGUMENT", "");
        Assert.Contains("id=\"pnlUpdateDept\" class=\"popup\" style=\"display:block;\"", html);
        Assert.Contains("value=\"Sales\" name=\"txtUpdateDept\"", html);
        Assert.Matches("id=\"txtUpdateDesc\">\\s*about Sales</textarea>", html);
        await PostBack("txtUpdateDept", new string('x', 101), "txtUpdateDesc", "Ads", "btnUpdateDept", "Update");
        Assert.Equal("Error In Updating Record.", Alert());
        // A failed update keeps the popup open and the typed value, so the user can correct it.
        Assert.Contains("id=\"pnlUpdateDept\" class=\"popup\" style=\"display:block;\"", html);
        Assert.Contains("value=\"" + new string('x', 101) + "\" name=\"txtUpdateDept\"", html);
        await PostBack("txtUpdateDept", "Marketing", "txtUpdateDesc", "Ads", "btnUpdateDept", "Update");
        Assert.Equal("Record Updated Successfully.", Alert());
        Assert.Equal(new[] { "Marketing" }, Names());
        Assert.Equal(new[] { "1|Marketing|Ads" }, Sql("SELECT * FROM tbDeptMaster"));
        Assert.Equal(new[] { "7|2|1|tbDeptMaster Update|2|Received" }, Audit());
    }

    [Fact]
    public async Task DeleteRemovesCheckedRowsAndAuditsEach()
    {
        Seed("A", "B", "C");
        await SignIn();
        var rows = Rows();
        // Checked boxes post the value 'on' and unchecked ones are left out, so rows A and C, ids
        // 1 and 3, are deleted and audited in that order.
        await PostBack(rows[0].Chk, "on", rows[2].Chk, "on", "btnDeleteDept", "Delete");
        Assert.Equal("Record Deleted Successfully.", Alert());
        Assert.Equal(new[] { "B" }, Names());
        Assert.Equal(new[] { "42|3|1|tbDeptMaster Delete|3|Received", "42|3|3|tbDeptMaster Delete|3|Received" }, Audit());
    }

    [Fact]
    public async Task DeleteOfARowAlreadyGoneNamesIt()
    {
        Seed("A", "B");
        await SignIn();
        var rows = Rows();
        // A is removed behind the page's back, so the checkbox posted next refers to a row the
        // database no longer has.
        Sql("DELETE FROM tbDeptMaster WHERE DeptNm = @name", "A");
        await PostBack(rows[0].Chk, "on", "btnDeleteDept", "Delete");
        Assert.Equal("Cannot Delete A Because It is in used", Alert());
        Assert.Empty(Audit());
    }

    [Fact]
    public async Task EveryRowCheckboxCallsChildClickWithTheHeaderCheckbox()
    {
        Seed("A", "B");
        await SignIn();
        string header = Regex.Match(html, "id=\"([^\"]+)\" type=\"checkbox\" name=\"gdvDepts\\$\\w+\\$ChkAll\"").Groups[1].Value;
        Assert.NotEmpty(header);
        // Each of the two row checkboxes must pass the header checkbox's client id to ChildClick
        // in its onclick.
        Assert.Equal(2, Regex.Matches(html, "name=\"gdvDepts\\$\\w+\\$Chk\" onclick=\"javascript:ChildClick\\(this,&#39;"
            + Regex.Escape(header) + "&#39;\\);\"").Count);
    }
}
