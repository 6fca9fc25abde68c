/*
 * Tests of the framework classes against the loaded database. Sql runs raw statements over its own
 * connections so that a test can check what was written apart from the HDDatabase the code under
 * test uses. ReadConfiguration runs once before the fixtures in this namespace. FakeSession
 * installs a request context whose session carries a user key and a role, because security and
 * SecurityFilter read both from HttpContext.Current. The fixtures make their row keys with
 * ScreenReader.getHashKey, build their input from page sets loaded by PageInfoLoad, and assert on
 * values read back with Sql.Scalar.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MySqlConnector;
using NUnit.Framework;

// Framework rules against the real database (bash db/load.sh). Every test writes only rows with new keys and
// removes them again, so the system rows stay as loaded.
namespace MaxBlox.Tests
{
    #region helpers
    internal static class Sql
    {
        private static string connectionString;

        /// <summary>
        /// The connection string is read once and kept in the static field, so later calls never go
        /// back to ConfigurationManager.
        /// </summary>
        private static string ConnectionString
        {
            get
            {
                if (connectionString == null)
                    connectionString = ConfigurationManager.ConnectionStrings["MaxBlox"].ConnectionString;
                return connectionString;
            }
        }

        /// <summary>
        /// Gives the first column of the first row as text. No row (null) and SQL NULL (DBNull)
        /// both come back as "", so a test can't tell them apart. For example, the NULL
        /// control_per_row is checked against "".
        /// </summary>
        public static string Scalar(string sql)
        {
            // Each call opens and disposes its own connection, so two calls never share a
            // connection or a transaction.
            using (MySqlConnection con = new MySqlConnection(ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, con))
            {
                con.Open();
                object v = cmd.ExecuteScalar();
                return v == null || v == DBNull.Value ? "" : v.ToString();
            }
        }

        /// <summary>
        /// The affected-row count is dropped, so a delete that matches nothing passes quietly.
        /// TearDown methods rely on this when a test failed before its rows were written.
        /// </summary>
        public static void Execute(string sql)
        {
            using (MySqlConnection con = new MySqlConnection(ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, con))
            {
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }

    // Under Mono, once System.Web starts (a Page, a request context) ConfigurationManager reads a site's
    // configuration, no longer this assembly's: the connection string is read before that (HDDatabase and
    // Sql keep it).
    [SetUpFixture]
    public class ReadConfiguration
    {
        [OneTimeSetUp]
        public void ReadConnectionString()
        {
            // Both queries exist only to make Sql and HDDatabase read their connection strings
            // now. The results are ignored.
            Sql.Scalar("select 1");
            new HDDatabase().GetColumnValue("select 1");
        }
    }

    internal static class FakeSession
    {
        // A request context with an in-process session, as ASP.NET gives a page
        public static void Start(string userAfRowId, string roleId)
        {
            // A bare context with no page behind it. The URL only has to be well formed.
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            // In-process session with a 20-minute timeout, marked new and not read-only. It must
            // be writable for the assignments below.
            HttpSessionStateContainer session = new HttpSessionStateContainer("test-session", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            // Without this step context.Session stays null and the security classes treat the
            // request as having no user and no role.
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            // Calling Start again replaces the context and its session. Tests switch user or role
            // that way, with no End in between.
            HttpContext.Current = context;
            context.Session["user_afrowid"] = userAfRowId;
            context.Session["roleid"] = roleId;
        }

        public static void End()
        {
            // Clears the context so code run by later tests sees no session.
            HttpContext.Current = null;
        }
    }
    #endregion

    [TestFixture]
    public class PageInfoLoadTests
    {
        [Test]
        public void GetPageSetPageCtrlInfo_GivesThePageSetItsPagesControlsAndKeys()
        {
            // The loaded data is expected to give ps_pg_ctr exactly one page, p_pg_ctr, stored in
            // sy_pg_ctr.
            DataSet ds = new PageInfoLoad().GetPageSetPageCtrlInfo("ps_pg_ctr");

            Assert.AreEqual(1, ds.Tables["PageSet"].Rows.Count);
            Assert.AreEqual("ps_pg_ctr", ds.Tables["PageSet"].Rows[0]["pageset_id"].ToString());
            Assert.AreEqual(1, ds.Tables["Page"].Rows.Count);
            DataRow page = ds.Tables["Page"].Rows[0];
            Assert.AreEqual("p_pg_ctr", page["page_id"].ToString());
            Assert.AreEqual("sy_pg_ctr", page["page_table_name"].ToString());

            // the controls: all of that page, by control_seq
            DataTable ctrl = ds.Tables["PageCtrl"];
            // Compared with a direct count rather than a fixed number, so the test holds however
            // many controls the data defines. Controls hang on the page's af_row_id, not its
            // page_id.
            Assert.AreEqual(int.Parse(Sql.Scalar("select count(*) from sy_pg_ctr where page_id = '" + page["af_row_id"] + "'")), ctrl.Rows.Count);
            // Starting at int.MinValue lets the first row pass. GreaterOrEqual lets two controls
            // share a control_seq.
            int last = int.MinValue;
            foreach (DataRow dr in ctrl.Rows)
            {
                Assert.AreEqual(page["af_row_id"].ToString(), dr["page_id"].ToString());
                Assert.GreaterOrEqual(Convert.ToInt32(dr["control_seq"]), last);
                last = Convert.ToInt32(dr["control_seq"]);
            }

            // its tie to the master page p_pg
            Assert.AreEqual(1, ds.Tables["PageKeys"].Rows.Count);
            // The single key row ties this page to the master page p_pg through the column
            // page_id.
            Assert.AreEqual("page_id", ds.Tables["PageKeys"].Rows[0]["key_column"].ToString());
            Assert.AreEqual("p_pg", ds.Tables["PageKeys"].Rows[0]["master_page_id"].ToString());
        }

        [Test]
        public void GetPageSetPageCtrlInfo_UnknownPageSetGivesEmptyTables()
        {
            // An unknown id still runs every query, so the named tables exist and are empty rather
            // than missing.
            DataSet ds = new PageInfoLoad().GetPageSetPageCtrlInfo("no_such_pageset");
            Assert.AreEqual(0, ds.Tables["PageSet"].Rows.Count);
            Assert.AreEqual(0, ds.Tables["Page"].Rows.Count);
            Assert.AreEqual(0, ds.Tables["PageCtrl"].Rows.Count);
        }
    }

    [TestFixture]
    public class ScreenReaderTests
    {
        private DataSet pageInfo;
        private HtmlForm form;

        [SetUp]
        public void SetUp()
        {
            // Read fresh for each test. The form is rebuilt too, so a test that edits a control
            // leaves the others untouched.
            pageInfo = new PageInfoLoad().GetPageSetPageCtrlInfo("ps_function_register");
            // the function register's form, nested as a page nests it
            form = new HtmlForm();
            // The controls sit one level below the form, so CaptureData has to search nested
            // controls to find them.
            Panel panel = new Panel();
            form.Controls.Add(panel);
            // IDs follow <page_id>_<control_id>. This key is read only on update; an insert must
            // ignore it.
            panel.Controls.Add(new HiddenField { ID = "p_function_register_af_row_id", Value = "0123456789abcdef" });
            panel.Controls.Add(new TextBox { ID = "p_function_register_id", Text = "1234" });
            // Markup in the text is expected to pass through unchanged.
            panel.Controls.Add(new TextBox { ID = "p_function_register_fr_name", Text = "Name <b>" });
            // An empty value fits every data type, so it must raise no error.
            panel.Controls.Add(new TextBox { ID = "p_function_register_fr_desc", Text = "" });
            // The checkbox feeds a Boolean column, so its Checked state is stored, not its text.
            panel.Controls.Add(new CheckBox { ID = "p_function_register_fr_isValidation", Checked = true });
            DropDownList type = new DropDownList { ID = "p_function_register_ft_type" };
            type.Items.Add("Expression");
            type.Items.Add("Function");
            // Read through ListControl.SelectedValue.
            type.SelectedValue = "Function";
            panel.Controls.Add(type);
            panel.Controls.Add(new HiddenField { ID = "p_function_register_owner_id", Value = "e51e0327224a2eb9" });
        }

        [Test]
        public void CaptureData_Insert_ReadsTheFormAndMakesANewKey()
        {
            ScreenReader sr = new ScreenReader();
            DataSet ds = sr.CaptureData("ps_function_register", form, pageInfo, true);

            Assert.AreEqual("", sr.errormessage);
            DataRow dr = ds.Tables["p_function_register"].Rows[0];
            // The pattern getHashKey produces. The next assertion shows the hidden field's key was
            // not used.
            StringAssert.IsMatch("^[0-9a-f]{16}$", dr["af_row_id"].ToString());
            Assert.AreNotEqual("0123456789abcdef", dr["af_row_id"].ToString());
            Assert.AreEqual("1234", dr["id"]);
            Assert.AreEqual("Name <b>", dr["fr_name"]);
            // A bool rather than "True", because CreatePageDataTable made this column Boolean.
            Assert.AreEqual(true, dr["fr_isValidation"]);
            Assert.AreEqual("Function", dr["ft_type"]);
            Assert.AreEqual("e51e0327224a2eb9", dr["owner_id"]);
            // a control the form lacks stays unset
            Assert.AreEqual(DBNull.Value, dr["fr_selected_fnExp"]);
        }

        [Test]
        public void CaptureData_Update_KeepsTheFormsKey()
        {
            ScreenReader sr = new ScreenReader();
            DataSet ds = sr.CaptureData("ps_function_register", form, pageInfo, false);
            // On update the key comes from the hidden p_function_register_af_row_id.
            Assert.AreEqual("0123456789abcdef", ds.Tables["p_function_register"].Rows[0]["af_row_id"].ToString());
        }

        [Test]
        public void CaptureData_ValueOfTheWrongDataType_SetsErrorMessage()
        {
            ((TextBox)new DynamicDisplayI().FindControl(form.Controls, "p_function_register_id")).Text = "12a";
            ScreenReader sr = new ScreenReader();
            sr.CaptureData("ps_function_register", form, pageInfo, true);
            // The message names the control by control_name, so the data is expected to name this
            // control "Function ID". Only the message is checked; the value is still stored in the
            // row.
            StringAssert.Contains("Function ID", sr.errormessage);
        }

        [Test]
        public void CreatePageDataTable_ColumnsLetTheWizardsFiltersWork()
        {
            PageInfoLoad pil = new PageInfoLoad();
            DataSet input = new DataSet();
            ScreenReader sr = new ScreenReader();
            // Both page sets go into one DataSet. A page table that already exists is skipped, not
            // added twice.
            foreach (string ps in new string[] { "ps_pgs_srh", "ps_dobj_att" })
            {
                DataSet info = pil.GetPageSetPageCtrlInfo(ps);
                sr.CreatePageDataTable(input, info.Tables["Page"], info.Tables["PageCtrl"]);
            }
            // values as the wizard sets them: hidden field text, bools
            input.Tables["p_pgs_srh"].Rows.Add(NewRow(input.Tables["p_pgs_srh"], "list_flag", "True"));
            input.Tables["p_pgs_srh"].Rows.Add(NewRow(input.Tables["p_pgs_srh"], "list_flag", "False"));
            input.Tables["p_dobj_att"].Rows.Add(NewRow(input.Tables["p_dobj_att"], "is_primary", "True"));
            input.Tables["p_dobj_att"].Rows.Add(NewRow(input.Tables["p_dobj_att"], "is_primary", false));

            // A Boolean filter written without quotes matches only the "True" row.
            Assert.AreEqual(1, input.Tables["p_pgs_srh"].Select("list_flag = True").Length);
            // A quoted 'True' is also expected to match a Boolean column, here with one row set
            // from text and one from a bool.
            Assert.AreEqual(1, input.Tables["p_dobj_att"].Select("is_primary = 'True'").Length);
        }

        private static DataRow NewRow(DataTable dt, string column, object value)
        {
            // The row is built but not added; the caller adds it to the table.
            DataRow dr = dt.NewRow();
            dr[column] = value;
            return dr;
        }
    }

    [TestFixture]
    public class MasterTests
    {
        private string pageKey;
        private string ctr1, ctr2, ctr3;
        private DataSet pageInfo;
        private DataSet input;

        [SetUp]
        public void SetUp()
        {
            ScreenReader sr = new ScreenReader();
            // Fresh keys for each test, so these rows never clash with loaded ones and TearDown
            // can remove exactly them.
            pageKey = sr.getHashKey();
            ctr1 = sr.getHashKey();
            ctr2 = sr.getHashKey();
            ctr3 = sr.getHashKey();

            // a page and its controls, as the wizard merges the page sets
            PageInfoLoad pil = new PageInfoLoad();
            pageInfo = pil.GetPageSetPageCtrlInfo("ps_page");
            DataSet other = pil.GetPageSetPageCtrlInfo("ps_pg_ctr");
            // Merging ps_pg_ctr into ps_page puts the page p_pg and its controls p_pg_ctr, with
            // the key that ties them, into one pageInfo, so one ProcessOperation writes both.
            pageInfo.Tables["Page"].Merge(other.Tables["Page"]);
            pageInfo.Tables["PageCtrl"].Merge(other.Tables["PageCtrl"]);
            pageInfo.Tables["PageKeys"].Merge(other.Tables["PageKeys"]);

            input = new DataSet();
            sr.CreatePageDataTable(input, pageInfo.Tables["Page"], pageInfo.Tables["PageCtrl"]);
            DataRow pg = input.Tables["p_pg"].NewRow();
            pg["af_row_id"] = pageKey;
            // page_id is made unique with the key, since the controls' page_id points at the
            // page's af_row_id.
            pg["page_id"] = "p_test_" + pageKey;
            pg["page_name"] = "Test page";
            pg["page_table_name"] = "bu_test";
            // A bool, which the insert test expects to find stored as 1.
            pg["is_next_step_enabled"] = true;
            pg["control_per_row"] = "";          // an empty number: NULL
            input.Tables["p_pg"].Rows.Add(pg);
            input.Tables["p_pg_ctr"].Rows.Add(Control(ctr1, "name", "True"));
            input.Tables["p_pg_ctr"].Rows.Add(Control(ctr2, "city", "False"));
        }

        [TearDown]
        public void TearDown()
        {
            // The controls are deleted before their page, and found by pageKey because that is the
            // af_row_id they point at.
            Sql.Execute("delete from sy_pg_ctr where page_id = '" + pageKey + "'");
            Sql.Execute("delete from sy_pg where af_row_id = '" + pageKey + "'");
        }

        private DataRow Control(string key, string id, string visible)
        {
            DataRow dr = input.Tables["p_pg_ctr"].NewRow();
            dr["af_row_id"] = key;
            dr["page_id"] = pageKey;
            dr["control_id"] = id;
            dr["control_attrib_id"] = id;
            dr["control_name"] = id;
            // Text, as the form gives it; the insert test reads it back as 3.
            dr["control_seq"] = "3";
            dr["control_visible"] = visible;   // as the wizard's hidden fields give it
            return dr;
        }

        [Test]
        public void ProcessOperation_Insert_WritesEveryRowWithFlagsAs1And0()
        {
            Master master = new Master();
            Assert.IsTrue(master.ProcessOperation(pageInfo, input, "INSERT"), master.ErrorMessage);

            Assert.AreEqual("Test page", Sql.Scalar("select page_name from sy_pg where af_row_id = '" + pageKey + "'"));
            // Adding 0 turns the stored flag into a number, so Scalar gives "1" or "0".
            Assert.AreEqual("1", Sql.Scalar("select is_next_step_enabled + 0 from sy_pg where af_row_id = '" + pageKey + "'"));
            // Never set in the input, yet expected to be stored as 0.
            Assert.AreEqual("0", Sql.Scalar("select multiple_recs_page + 0 from sy_pg where af_row_id = '" + pageKey + "'"));
            // "" here is SQL NULL, the value stored for the empty control_per_row.
            Assert.AreEqual("", Sql.Scalar("select control_per_row from sy_pg where af_row_id = '" + pageKey + "'"));
            Assert.AreEqual("2", Sql.Scalar("select count(*) from sy_pg_ctr where page_id = '" + pageKey + "'"));
            Assert.AreEqual("1", Sql.Scalar("select control_visible + 0 from sy_pg_ctr where af_row_id = '" + ctr1 + "'"));
            Assert.AreEqual("0", Sql.Scalar("select control_visible + 0 from sy_pg_ctr where af_row_id = '" + ctr2 + "'"));
            Assert.AreEqual("3", Sql.Scalar("select control_seq from sy_pg_ctr where af_row_id = '" + ctr2 + "'"));
        }

        [Test]
        public void ProcessOperation_Update_UpdatesInsertsAndDeletesRemovedDetailRows()
        {
            // Counted before the writes and compared after them, to show the update touched only
            // this test's page.
            string otherPage = Sql.Scalar("select count(*) from sy_pg_ctr where page_id = 'd552d1a32d3d10f9'");
            Master master = new Master();
            Assert.IsTrue(master.ProcessOperation(pageInfo, input, "INSERT"), master.ErrorMessage);

            // the wizard after editing: page renamed, control 1 changed, control 2 removed, control 3 added
            input.Tables["p_pg"].Rows[0]["page_name"] = "Renamed page";
            input.Tables["p_pg_ctr"].Rows[0]["control_name"] = "Full name";
            input.Tables["p_pg_ctr"].Rows[0]["control_visible"] = false;
            // The row is removed from the table, not marked deleted. The assertions below still
            // expect its database row to go, so the update is expected to delete detail rows that
            // are missing from the input.
            input.Tables["p_pg_ctr"].Rows.RemoveAt(1);
            input.Tables["p_pg_ctr"].Rows.Add(Control(ctr3, "zip", "True"));
            Assert.IsTrue(master.ProcessOperation(pageInfo, input, "UPDATE"), master.ErrorMessage);

            Assert.AreEqual("Renamed page", Sql.Scalar("select page_name from sy_pg where af_row_id = '" + pageKey + "'"));
            Assert.AreEqual("Full name", Sql.Scalar("select control_name from sy_pg_ctr where af_row_id = '" + ctr1 + "'"));
            Assert.AreEqual("0", Sql.Scalar("select control_visible + 0 from sy_pg_ctr where af_row_id = '" + ctr1 + "'"));
            Assert.AreEqual("0", Sql.Scalar("select count(*) from sy_pg_ctr where af_row_id = '" + ctr2 + "'"));
            Assert.AreEqual("zip", Sql.Scalar("select control_id from sy_pg_ctr where af_row_id = '" + ctr3 + "'"));
            // Two rows: ctr1, updated, and ctr3, added.
            Assert.AreEqual("2", Sql.Scalar("select count(*) from sy_pg_ctr where page_id = '" + pageKey + "'"));
            // other pages' controls are left alone
            Assert.AreEqual(otherPage, Sql.Scalar("select count(*) from sy_pg_ctr where page_id = 'd552d1a32d3d10f9'"));
        }

        [Test]
        public void ProcessOperation_Update_UnsetColumnKeepsItsValue()
        {
            Master master = new Master();
            input.Tables["p_pg"].Rows[0]["created_by"] = "e51e0327224a2eb9";
            Assert.IsTrue(master.ProcessOperation(pageInfo, input, "INSERT"), master.ErrorMessage);
            // the wizard sets created_by on insert only
            input.Tables["p_pg"].Rows[0]["created_by"] = DBNull.Value;
            Assert.IsTrue(master.ProcessOperation(pageInfo, input, "UPDATE"), master.ErrorMessage);
            Assert.AreEqual("e51e0327224a2eb9", Sql.Scalar("select created_by from sy_pg where af_row_id = '" + pageKey + "'"));
        }

        [Test]
        public void ProcessOperation_Failure_ReturnsFalseWithTheMessageAndWritesNothing()
        {
            // Only the second control gets a non-numeric control_seq. The assertions below expect
            // neither the page nor the first control to remain, so the write is all or nothing.
            input.Tables["p_pg_ctr"].Rows[1]["control_seq"] = "abc";
            Master master = new Master();
            Assert.IsFalse(master.ProcessOperation(pageInfo, input, "INSERT"));
            StringAssert.Contains("control_seq", master.ErrorMessage);   // the database's message
            Assert.AreEqual("0", Sql.Scalar("select count(*) from sy_pg where af_row_id = '" + pageKey + "'"));
            Assert.AreEqual("0", Sql.Scalar("select count(*) from sy_pg_ctr where page_id = '" + pageKey + "'"));
        }

        [Test]
        public void EditOperation_LoadsTheRecordIntoTheForm()
        {
            Master master = new Master();
            Assert.IsTrue(master.ProcessOperation(pageInfo, input, "INSERT"), master.ErrorMessage);
            DataSet info = new PageInfoLoad().GetPageSetPageCtrlInfo("ps_page");
            // Control IDs follow <page_id>_<column>, the same naming CaptureData reads.
            HtmlForm form = new HtmlForm();
            TextBox name = new TextBox { ID = "p_pg_page_name" };
            CheckBox next = new CheckBox { ID = "p_pg_is_next_step_enabled" };
            form.Controls.Add(name);
            form.Controls.Add(next);

            Assert.IsTrue(master.EditOperation(info, form, pageKey), master.ErrorMessage);
            Assert.AreEqual("Test page", name.Text);
            // The stored 1 of is_next_step_enabled comes back as a checked box.
            Assert.IsTrue(next.Checked);
            Assert.IsFalse(master.EditOperation(info, form, "0000000000000000"));
            Assert.AreNotEqual("", master.ErrorMessage);
        }
    }

    [TestFixture]
    public class DynamicDisplayTests
    {
        [Test]
        public void FindControl_SearchesDepthFirstAndIgnoresCase()
        {
            Panel root = new Panel();
            Panel first = new Panel { ID = "first" };
            Table table = new Table();
            TableRow row = new TableRow();
            TableCell cell = new TableCell();
            HiddenField deep = new HiddenField { ID = "hdnParentField" };
            cell.Controls.Add(deep);
            row.Cells.Add(cell);
            table.Rows.Add(row);
            first.Controls.Add(table);
            root.Controls.Add(first);
            // Same ID in other letter case, placed directly under the root and after the panel
            // that holds the deep field.
            root.Controls.Add(new HiddenField { ID = "HDNPARENTFIELD" });

            DynamicDisplayI ddi = new DynamicDisplayI();
            // The deep field wins over the later top-level one, so the search goes into a child's
            // tree before moving on to the next sibling, and the mixed-case name shows IDs are
            // compared without regard to case.
            Assert.AreSame(deep, ddi.FindControl(root.Controls, "hdnParentfield"));
            Assert.IsNull(ddi.FindControl(root.Controls, "absent"));
        }
    }

    [TestFixture]
    public class SecurityTests
    {
        private const string Admin = "e51e0327224a2eb9";
        private string user1;
        private string record;
        private string ward;

        [SetUp]
        public void SetUp()
        {
            // user1 comes from the loaded data. Each later check depends on its role and rights
            // there.
            user1 = Sql.Scalar("select af_row_id from sy_usr where user_id = 'user1'");
            ScreenReader sr = new ScreenReader();
            record = sr.getHashKey();
            ward = sr.getHashKey();
            // a function register row of user1's
            Sql.Execute("insert into my_function_register (af_row_id, id, fr_name, ft_type, owner_id) values ('" + record + "', 99999, 'Test', 'Function', '" + user1 + "')");
        }

        [TearDown]
        public void TearDown()
        {
            // Ends the session first, so a failing test can't leave its user for the next one.
            FakeSession.End();
            Sql.Execute("delete from my_function_register where af_row_id = '" + record + "'");
            // Removes nothing unless the filter test inserted the ward.
            Sql.Execute("delete from sy_usr where af_row_id = '" + ward + "'");
        }

        [Test]
        public void checkObjectMenuAccess_FollowsTheRolesMenuRights()
        {
            FakeSession.Start(user1, "r_user");
            security sec = new security();
            // In the loaded data r_user may open menu 2 but not menu 1.
            Assert.IsTrue(sec.checkObjectMenuAccess("2"));
            Assert.IsFalse(sec.checkObjectMenuAccess("1"));
            FakeSession.Start(user1, "r_nobody");
            Assert.IsFalse(sec.checkObjectMenuAccess("2"));
        }

        [Test]
        public void checkRecordAccess_OwnRecordOrRoleMayEdit()
        {
            security sec = new security();
            // a role without rights: only the owner may open it
            FakeSession.Start(user1, "r_nobody");
            Assert.IsTrue(sec.checkRecordAccess(record, "ps_function_register"));
            FakeSession.Start(Admin, "r_nobody");
            // The administrator's key gets no special treatment here: with a role that has no
            // rights and a record it doesn't own, access is denied.
            Assert.IsFalse(sec.checkRecordAccess(record, "ps_function_register"));
            // a role that may edit the object
            FakeSession.Start(Admin, "r_admin");
            // Granted through the edit right of r_admin on the page set's object, not through
            // ownership.
            Assert.IsTrue(sec.checkRecordAccess(record, "ps_function_register"));
        }

        [Test]
        public void getRightsForMRUObjects_ChecksTheRightNamed()
        {
            security sec = new security();
            FakeSession.Start(Admin, "r_admin");
            // The right's name is used as a column of sy_obj_acc, so it has to name an existing
            // column.
            Assert.IsTrue(sec.getRightsForMRUObjects("ps_pageset", "change_owner"));
            FakeSession.Start(user1, "r_user");
            Assert.IsFalse(sec.getRightsForMRUObjects("ps_pageset", "change_owner"));
            Assert.IsTrue(sec.getRightsForMRUObjects("ps_pageset", "edit"));
        }

        [Test]
        public void SecurityFilter_AdminSeesAllOthersTheirOwnAndTheirWardsRows()
        {
            SecurityFilter filter = new SecurityFilter();
            FakeSession.Start(Admin, "r_admin");
            Assert.AreEqual("", filter.QueryForAFAdmin());
            Assert.AreEqual("", filter.QueryForCustodianFilter());

            FakeSession.Start(user1, "r_user");
            string own = filter.QueryForAFAdmin();
            // In the loaded data user1 is custodian of nobody, so no custodian condition is added.
            Assert.AreEqual("", filter.QueryForCustodianFilter());
            Assert.AreEqual("1", Sql.Scalar("select count(*) from my_function_register where af_row_id = '" + record + "' and " + own));
            // The own-rows condition matches no row whose owner is someone else.
            Assert.AreEqual("0", Sql.Scalar("select count(*) from my_function_register where owner_id <> '" + user1 + "' and " + own));

            // a user whose custodian is user1: his rows join in, after "or"
            Sql.Execute("insert into sy_usr (af_row_id, user_id, role_id, custodian_id) values ('" + ward + "', 'ward_" + ward + "', 'r_user', '" + user1 + "')");
            // The record now belongs to the ward, so user1's own-rows condition no longer matches
            // it.
            Sql.Execute("update my_function_register set owner_id = '" + ward + "' where af_row_id = '" + record + "'");
            Assert.AreEqual("0", Sql.Scalar("select count(*) from my_function_register where af_row_id = '" + record + "' and " + own));
            string custodian = filter.QueryForCustodianFilter();
            StringAssert.StartsWith("or", custodian);
            // The parentheses are needed because the custodian condition starts with "or". Without
            // them "and" binds first, and any row of a ward would match whatever its af_row_id.
            Assert.AreEqual("1", Sql.Scalar("select count(*) from my_function_register where af_row_id = '" + record + "' and (" + own + " " + custodian + ")"));
        }
    }

    [TestFixture]
    public class BindControlTests
    {
        [Test]
        public void GetBindSql_GivesTextAsFldAndValueAsVal()
        {
            // The bind's SQL is expected to give each row's text as fld and its value as val.
            string sql = new BindControl().GetBindSql("92");
            DataSet ds = new HDDatabase().GetDataset(sql);
            DataRow[] dr = ds.Tables[0].Select("fld = 'admin'");
            Assert.AreEqual(1, dr.Length);
            Assert.AreEqual("e51e0327224a2eb9", dr[0]["val"].ToString());
        }

        [Test]
        public void GetBindSql_AppliesTheBindsFilter()
        {
            DataTable dt = new HDDatabase().GetDataTable(new BindControl().GetBindSql("53"));
            // The bind's own filter is expected to leave five rows, one of them the checkbox code
            // CB.
            Assert.AreEqual(5, dt.Rows.Count);
            Assert.AreEqual(1, dt.Select("val = 'CB'").Length);
        }
    }
}
