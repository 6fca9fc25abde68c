/*
 * Drives the Page Wizard over HTTP and checks both the form it renders back and the rows it
 * writes. SetUp draws a fresh key, and the set's name, id and master object id all derive from it,
 * so parallel or leftover runs don't collide. The driver turns short field names into full control
 * names through Name and re-reads pg after each post. It also posts the row counters the server
 * expects, the way the page's script would. Open (or Start) must come first, because it creates
 * the client and sets pg. TearDown deletes by id prefix, children before parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;

// The Page Wizard (PageWizard.aspx, class app_frame_Default2) through HTTP against the running site (start.sh).
// Each test drives the wizard as the page's script would: it posts the editor's fields and the hidden counters the
// server reads (update_page, updatecount_<page>, _sys<page>_RowCount/_DelCount/_ChildRowCount/_EventRowCount...).
// Its page sets are named "PwT <key>" (ids pwt_<key>...) and TearDown removes every row they made.
// The wizard keeps its step flags in the session (GlobalValues): each test logs in with a session of its own.
namespace MaxBlox.Tests
{
    [TestFixture]
    public class PageWizardTests
    {
        /// <summary>
        /// The query picks the page set grid (ps_pageset) and menu 2; tests append "&amp;PK=&lt;row
        /// key&gt;" to edit, "&amp;CPY=0" to copy, and the access test swaps mn=2 for mn=3.
        /// </summary>
        private const string Page = "PageWizard.aspx?pgs_id=ps_pageset&mn=2";
        /// <summary>
        /// Full-name prefix of the wizard's controls; Name prepends it to any short name that does
        /// not start with "ctl00" or "$".
        /// </summary>
        private const string W = "ctl00$ContentPlaceHolder3$pagewizard$";
        private const string Refused = "You do not have sufficient access permission.";
        /// <summary>
        /// For key "3f2a9c1e": name "PwT 3f2a9c1e", id "pwt_3f2a9c1e", master "ob_pwt_3f2a9c1e_m";
        /// master starts with "ob_" + id, so TearDown's object deletes also remove it and its
        /// attributes.
        /// </summary>
        private string key, name, id, master;
        private WebClientHelper web;
        private string pg; // the page of the set (SelChildPage): the hidden fields of the grids are named after it
        /// <summary>
        /// Statements a test adds here run before the fixed deletes, because TearDown appends those
        /// after them.
        /// </summary>
        private List<string> cleanup;

        [SetUp]
        public void SetUp()
        {
            // "N" formats the Guid as 32 hex digits without hyphens; the first 8 keep ids short
            // while still differing run to run.
            key = Guid.NewGuid().ToString("N").Substring(0, 8);
            name = "PwT " + key;
            id = "pwt_" + key;
            master = "ob_" + id + "_m";
            cleanup = new List<string>();
        }

        [TearDown]
        public void TearDown()
        {
            // Prefix matches ('<id>%') also catch sets made from the base id, such as "<id>_co"
            // and "<id>_copy".
            string pgs = "(select af_row_id from sy_pgs where pageset_id like '" + id + "%')";
            string pages = "(select af_row_id from sy_pg where page_id like 'p_" + id + "%')";
            string objects = "(select af_row_id from sy_obj where object_id like 'ob_" + id + "%')";
            // Order matters: mode fields before their modes, then rows that point at pages,
            // objects or menus, and sy_pg, sy_obj and sy_pgs last, since the subqueries above read
            // those three.
            cleanup.AddRange(new[] {
                "delete from sy_pgs_mode_fields where mode_id in (select af_row_id from sy_pgs_mode where pageset_id in " + pgs + ")",
                "delete from sy_pgs_mode where pageset_id in " + pgs, "delete from sy_pgs_srh where pageset_id in " + pgs,
                "delete from sy_pgs_mem where pageset_id in " + pgs, "delete from sy_pg_evnt where page_id in " + pages,
                "delete from sy_pg_ctr where page_id in " + pages, "delete from sy_obj_mas_detail where object_id in " + objects,
                "delete from sy_obj_att where object_id in " + objects,
                "delete from sy_rol_acc where menu_id in (select menu_id from sy_mnu where pageset_id like '" + id + "%')",
                "delete from sy_mnu where pageset_id like '" + id + "%'", "delete from sy_obj_acc where object_id like 'ob_" + id + "%'",
                "delete from sy_pg where page_id like 'p_" + id + "%'", "delete from sy_obj where object_id like 'ob_" + id + "%'",
                "delete from sy_pgs where pageset_id like '" + id + "%'" });
            foreach (string sql in cleanup)
                Sql.Execute(sql);
        }

        #region driver: one wizard session, posting what the page's script would set
        /// <summary>
        /// A new client per call gives a new session, so the step flags kept in the session never
        /// carry over from an earlier Open.
        /// </summary>
        private void Open(string user, string query, string password = null)
        {
            web = new WebClientHelper();
            // The password defaults to the user name; the access test passes "user1" because its
            // user row copies user1's password.
            web.Login(user, password ?? user);
            web.Get(Page + query);
            // pg is the prefix of every grid field name and counter, so it must be read before
            // Post, Count or Cell are used.
            pg = web.Value(Name("$SelChildPage"));
        }

        // posts the form back; a name is a control of the wizard (ctl00$... and $x of the content kept), {p} the page
        private void Post(string target, params string[] nameValues)
        {
            // Only the even slots (names) are expanded; the odd slots are values and are sent as
            // given, with null meaning "not posted".
            for (int i = 0; i < nameValues.Length; i += 2)
                nameValues[i] = Name(nameValues[i]);
            // An empty target stays empty; buttons are then identified by the name/value pair they
            // add, as Nav and Click do.
            web.PostBack(target == "" ? "" : Name(target), nameValues);
            // After a redirect to the grid the field is gone, so the last known page is kept.
            pg = web.Value(Name("$SelChildPage")) ?? pg;
        }

        private string Name(string n)
        {
            n = n.Replace("{p}", pg);
            // {p} is replaced before the prefix test. With pg "pwt_x": "txtpsname" gives W +
            // "txtpsname", "$ps_id" gives "ctl00$ContentPlaceHolder3$ps_id",
            // "{p}_child_attrib_id_1" gives W + "pwt_x_child_attrib_id_1".
            return n.StartsWith("ctl00") ? n : n.StartsWith("$") ? "ctl00$ContentPlaceHolder3" + n : W + n;
        }

        // the wizard's Next / Previous / Finish / Cancel button of the step shown
        private void Nav(string caption, params string[] nameValues)
        {
            // Relies on the button's name attribute coming right before its value; the first match
            // is taken and the caption goes into the pattern unescaped.
            string button = Regex.Match(web.Html, "name=\"([^\"]+)\" value=\"" + caption + "\"").Groups[1].Value;
            Assert.IsNotEmpty(button, caption + " is not shown");
            // The button's name is already a full "ctl00..." name, so Name leaves it untouched; a
            // submit button's name=caption pair tells the server which one was pressed.
            Post("", Concat(nameValues, button, caption));
        }

        private void Click(string image, params string[] nameValues)
        {
            // An image button reports its click as <name>.x and <name>.y coordinates; any point
            // inside it will do.
            Post("", Concat(nameValues, image + ".x", "1", image + ".y", "1"));
        }

        private static string[] Concat(string[] a, params string[] b)
        {
            List<string> all = new List<string>(a);
            all.AddRange(b);
            return all.ToArray();
        }

        private int Count(string counter)
        {
            // int.Parse throws if the hidden counter is missing, which makes the test fail on a
            // step that has no such grid.
            return int.Parse(web.Value(Name("_sys{p}_" + counter)));
        }

        private string Cell(string field, int row)
        {
            // Grid fields join page, field and row with no separator: pg "pwt_x", "txt_size", row
            // 1 gives W + "pwt_xtxt_size1".
            return web.Value(W + pg + field + row);
        }

        private bool Shows(string control)
        {
            // Presence only: a control rendered but disabled still counts as shown.
            return web.Html.Contains("name=\"" + Name(control) + "\"");
        }

        private string Message()
        {
            // Joins the text of both labels, general messages first as they appear in the page, so
            // one assertion finds an error in either.
            return string.Concat(Regex.Matches(web.Html, "id=\"ctl00_ContentPlaceHolder3_(?:lblMessages|pagewizard_lbl_pageid)\"[^>]*>(.*?)</span>")
                .Cast<Match>().Select(m => m.Groups[1].Value));
        }

        // step 0 filled in as the administrator, then Next
        private void Start(params string[] step0)
        {
            // Opening with no extra query starts a new page set.
            Open("admin", "");
            Nav("Next", Concat(new[] { "txtpsname", name }, step0));
        }

        // "Add Control" (the editor emptied, TB / TX), the fields given, then "Save control"
        private void AddControl(string controlName, string controlId, params string[] editor)
        {
            // RowCount is read before the post, so with two rows shown this posts 3. The editor's
            // defaults come first and the caller's fields are appended after them.
            Click("imgbtn_save", Concat(new[] { "$update_page", pg, "_sys{p}_RowCount", (Count("RowCount") + 1).ToString(), "_sys{p}_DelCount", "0",
                "txt_control_name", controlName, "txt_control_id", controlId, "txt_seq", "", "txt_desc", "", "txt_size", "", "txt_default", "",
                "txt_tooltip", "", "dd_typeobject", "TB", "dd_datatype", "TX", "dd_databind", "", "dd_inputmask", "", "Tags", "" }, editor));
        }

        // the edit button of a row (its values into the editor), the changes given, then "Update control"
        private void EditControl(int row, params string[] changes)
        {
            // updatecount_<page> carries the number of the row the editor is updating.
            List<string> nv = new List<string> { "$update_page", pg, "updatecount_{p}", row.ToString(), "_sys{p}_DelCount", "0" };
            // The page's script lists the grid's column names in a JavaScript array literal
            // "myarr"; each quoted word is a field to copy from the row into the editor.
            foreach (Match m in Regex.Matches(Regex.Match(web.Html, "myarr = new Array\\((.*?)\\)").Groups[1].Value, "\"(\\w+)\""))
            {
                string field = m.Groups[1].Value, value = Cell(field, row);
                // The section column feeds the editor's "Tags" box. A checkbox cell holding "True"
                // is posted as "on"; any other value becomes null, so the box is left out like an
                // unchecked one.
                nv.AddRange(new[] { field == "dd_section_name" ? "Tags" : field, !field.StartsWith("cb_") ? value : value == "True" ? "on" : null });
            }
            Click("imgbtn_update", Concat(nv.ToArray(), changes));
        }

        // the add button of a grid (kind "Child": master fields, "Event": events), or the delete button of its row
        private void AddRow(string kind)
        {
            // "Child" clicks child_<page> and raises _sys<page>_ChildRowCount by one, e.g. 1 to 2;
            // "Event" does the same with event_<page> and the Event counters.
            Click(kind.ToLower() + "_{p}", "_sys{p}_" + kind + "RowCount", (Count(kind + "RowCount") + 1).ToString(), "_sys{p}_" + kind + "DelCount", "0");
        }

        // (changes: the values chosen before, not read yet)
        private void RemoveRow(string kind, int row, params string[] changes)
        {
            // DelCount carries the number of the removed row, and RowCount drops by one.
            List<string> nv = new List<string> { "_sys{p}_" + kind + "RowCount", (Count(kind + "RowCount") - 1).ToString(), "_sys{p}_" + kind + "DelCount", row.ToString() };
            List<string> renamed = new List<string>();
            // Changes go into the same dictionary as the form, so they are renumbered along with
            // the other fields of their row.
            Dictionary<string, string> fields = web.FormFields();
            for (int i = 0; i < changes.Length; i += 2)
                fields[Name(changes[i])] = changes[i + 1];
            // the script leaves out the fields of a master field or event row removed, and numbers the rows below it one less
            foreach (KeyValuePair<string, string> field in fields)
            {
                // For W + pg + "_child_attrib_id_3", group 1 is everything up to "attrib_id_" and
                // group 2 is "3".
                Match m = Regex.Match(field.Key, "^(" + Regex.Escape(Name("{p}_" + kind.ToLower() + "_")) + ".*_)(\\d+)$");
                // The control grid (kind "") is posted without renumbering, and rows above the
                // removed one keep their fields.
                if (kind == "" || !m.Success || int.Parse(m.Groups[2].Value) < row)
                    continue;
                // Removing row 2 of 3: the fields ending _2 and _3 are posted as null, and each _3
                // value is posted again under _2.
                nv.AddRange(new[] { field.Key, null });
                if (int.Parse(m.Groups[2].Value) > row)
                    renamed.AddRange(new[] { m.Groups[1].Value + (int.Parse(m.Groups[2].Value) - 1), field.Value });
            }
            // Delete buttons: "" gives remove_<page>_<row>, "Child" gives <page>_<row>, "Event"
            // gives <page>_Event<row>.
            Click((kind == "" ? "remove_{p}_" : kind == "Child" ? "{p}_" : "{p}_Event") + row, Concat(nv.ToArray(), renamed.ToArray()));
        }

        private List<string> Column(string prefix, string field)
        {
            List<string> values = new List<string>();
            // Reads rows 1, 2, … until the first missing one. Prefix "" reads control cells (W +
            // pg + field + i); "_child_" with "attrib_id" reads W + pg + "_child_attrib_id_1" and
            // so on.
            for (int i = 1; web.Value(W + pg + prefix + field + (prefix == "" ? "" : "_") + i) != null; i++)
                values.Add(web.Value(W + pg + prefix + field + (prefix == "" ? "" : "_") + i));
            return values;
        }

        // a master object of this test with two attributes
        private void AddMasterObject()
        {
            // Row keys are the key plus eight digits; both attributes point at the object's row
            // key. TearDown's "ob_<id>%" deletes cover all three rows.
            Sql.Execute("insert into sy_obj (af_row_id, object_id, object_name) values ('" + key + "00000000', '" + master + "', 'PwT " + key + " Master')");
            Sql.Execute("insert into sy_obj_att (af_row_id, object_id, attrib_id, attrib_name) values ('" + key + "00000001', '" + key + "00000000', 'title', 'Title'), ('" +
                key + "00000002', '" + key + "00000000', 'code', 'Code')");
        }

        // a whole page set: two controls, a master field, an event, tree and category view; its sy_pgs.af_row_id
        private string CreatePageSet()
        {
            AddMasterObject();
            // Step 0 with the tabbed template, an icon, a tooltip and notes; later tests read
            // these values back.
            Start("ddtemp", "tabbed", "ddpageicon", "Images/PageIcons/wizard.gif", "txt_page_tooltip", "Tip " + key, "chk_associate_notes", "on");
            // The Finish test expects this control to become id "unitprice" named "Unit Price",
            // with size 100 and section "Main".
            AddControl("Unit: Price", "Unit-Price.", "txt_seq", "1", "txt_size", "100", "txt_default", "1", "cb_visible", "on", "cb_list", "on", "cb_filter", "on", "Tags", "Main");
            AddControl("Age", "age", "txt_seq", "2", "dd_datatype", "IN", "cb_visible", "on", "cb_readonly", "on", "cb_unique", "on", "cb_is_section", "on", "cb_is_search", "on");
            Nav("Next");
            // Posting back through the master object list makes the server fill that row's display
            // attribute list from the master's attributes.
            Post("{p}_child_master_obj_1", "{p}_child_attrib_id_1", "ref", "{p}_child_attrib_name_1", "Ref", "{p}_child_master_obj_1", master);
            Nav("Next", "{p}_child_display_att_1", "title");
            // Choosing the page event posts back so that the event types for it are offered;
            // choosing the type then fills the function list.
            Post("{p}_event_page_event_1", "{p}_event_page_event_1", "pbs");
            Post("{p}_event_event_type_1", "{p}_event_event_type_1", "v");
            Nav("Next", "{p}_event_event_function_1", "1000", "{p}_event_event_sequence_1", "5");
            // The tree view takes unitprice as parent and age as child; the category view groups
            // by unitprice.
            Nav("Finish", "chkModeValue", "on", "ddlParentField", "unitprice", "ddlChildField", "age", "chkCategoryValue", "on", "ddlCategoryField", "unitprice");
            return Sql.Scalar("select af_row_id from sy_pgs where pageset_id = '" + id + "'");
        }

        private static string Rows(string columns, string table, string where)
        {
            // concat_ws drops NULL columns but keeps empty strings. An attribute with no size
            // reads "age|Age|IN|1", while empty texts read "…||". Rows are sorted by their first
            // column and joined with ", ".
            return Sql.Scalar("select group_concat(concat_ws('|', " + columns + ") order by 1 separator ', ') from " + table + " where " + where);
        }

        private string Controls(string columns)
        {
            return Rows(columns, "sy_pg_ctr", "page_id = (select af_row_id from sy_pg where page_id = 'p_" + id + "')");
        }
        #endregion

        [Test]
        public void Next_MakesTheIdsFromTheName()
        {
            name = "PwT " + key.ToUpper() + ", Co.!";
            Start();

            // The set id doubles as the page prefix pg.
            Assert.AreEqual(id + "_co", pg);
            // For "PwT <KEY>, Co.!" the wizard is expected to lowercase, turn the spaces into
            // underscores and drop the comma and punctuation, giving "pwt_<key>_co" for the set,
            // with "p_", "ob_" and "bu_" in front for page, object and business table.
            Assert.AreEqual(string.Format("{0}_co|p_{0}_co|ob_{0}_co|bu_{0}_co", id), string.Join("|", new[] { "$ps_id", "$pg_id", "$obj_id", "$obj_bu_id" }.Select(f => web.Value(Name(f)))));
            Assert.IsTrue(Shows("imgbtn_save"), "the controls step is shown");
        }

        [Test]
        public void Next_ANameAlreadyUsedIsRefused()
        {
            // The name of an existing page set, so step 0 must refuse it and keep the name in the
            // box.
            name = "PS_Pageset";
            Start();

            StringAssert.Contains("Page already exists!", Message());
            Assert.AreEqual("PS_Pageset", web.Value(Name("txtpsname")));
            Assert.IsFalse(Shows("imgbtn_save"));
        }

        [Test]
        public void Controls_AddEditAndRemove()
        {
            Start();
            AddControl("Status", "status", "dd_typeobject", "DD", "dd_datatype", "TX", "txt_size", "10", "txt_default", "A", "cb_visible", "on",
                "cb_readonly", "on", "cb_list", "on", "cb_filter", "on", "cb_unique", "on", "cb_is_section", "on", "cb_is_search", "on", "Tags", "Main");
            AddControl("Age", "age", "dd_datatype", "IN");
            AddControl("Note", "note");
            // Checkbox cells render as "True"; row 1 keeps every value given to AddControl.
            Assert.AreEqual("DD|TX|10|A|True|True|True|True|True|True|True|Main", string.Join("|", new[] { "dd_typeobject", "dd_datatype", "txt_size",
                "txt_default", "cb_visible", "cb_readonly", "cb_list", "cb_filter", "cb_unique", "cb_is_section", "cb_is_search", "dd_section_name" }
                .Select(f => Cell(f, 1))));

            // Posting null for cb_readonly unchecks it; the other row values come from
            // EditControl's copy of the row.
            EditControl(1, "txt_size", "20", "cb_readonly", null);
            EditControl(2, "txt_control_name", "Years");
            // The control grid is renumbered by the server, so no fields are renamed here.
            RemoveRow("", 3);

            CollectionAssert.AreEqual(new[] { "status", "age" }, Column("", "txt_control_id"));
            Assert.AreEqual("20|False|True|Main", Cell("txt_size", 1) + "|" + Cell("cb_readonly", 1) + "|" + Cell("cb_list", 1) + "|" + Cell("dd_section_name", 1));
            Assert.AreEqual("Years|IN", Cell("txt_control_name", 2) + "|" + Cell("dd_datatype", 2));
            Assert.AreEqual(2, Count("RowCount"));
        }

        [Test]
        public void Next_ATextControlOver4000IsRefused()
        {
            Start();
            // Exactly 4000 passes, and the 5000 on an IN control does not count because the limit
            // is checked on text controls only.
            AddControl("Exact", "exact", "txt_size", "4000");
            AddControl("Number", "number", "dd_datatype", "IN", "txt_size", "5000");
            AddControl("Long", "long", "txt_size", "4001");
            Nav("Next");
            StringAssert.Contains("The size (4001) given to the control 'Long' exceeds the maximum allowed(4000).", Message());
            Assert.IsTrue(Shows("imgbtn_save"), "stays on the controls step");

            // Once the size is lowered, the same Next moves to the master fields step.
            EditControl(3, "txt_size", "4000");
            Nav("Next");
            Assert.IsTrue(Shows("{p}_child_attrib_id_1"), "the master fields step is shown");
        }

        [Test]
        public void DuplicatedControlIds_AreReportedOnSaveAndRefusedOnFinish()
        {
            Start();
            AddControl("Code", "code", "cb_list", "on");
            // "Code." is expected to yield the same id as "code", so this save is the one that
            // reports the duplicate.
            AddControl("Code again", "Code.");
            StringAssert.Contains("The followings controls are duplicated - code", Message());

            Nav("Next");
            Nav("Next");
            Nav("Next");
            Nav("Finish");
            StringAssert.Contains("Insertion not successful. The followings controls are duplicated - code", Message());
            // The refused Finish writes no page set row.
            Assert.AreEqual("0", Sql.Scalar("select count(*) from sy_pgs where pageset_id = '" + id + "'"));
        }

        [Test]
        public void MasterFields_ARowWithAMasterObjectAndItsDisplayAttribute_AddAndRemove()
        {
            AddMasterObject();
            Start();
            AddControl("Name", "name", "cb_list", "on");
            Nav("Next");
            // The display attribute list must then offer the master's two attributes from
            // AddMasterObject.
            Post("{p}_child_master_obj_1", "{p}_child_attrib_id_1", "first", "{p}_child_attrib_name_1", "First", "{p}_child_master_obj_1", master);
            CollectionAssert.AreEquivalent(new[] { "title", "code" }, web.Options(Name("{p}_child_display_att_1")));

            AddRow("Child");
            // display_att_1 is posted along so row 1 keeps its choice; row 2 uses another existing
            // object, ob_pgs.
            Post("{p}_child_master_obj_2", "{p}_child_display_att_1", "code", "{p}_child_attrib_id_2", "second", "{p}_child_master_obj_2", "ob_pgs");
            CollectionAssert.AreEqual(new[] { "first", "second" }, Column("_child_", "attrib_id"));
            Assert.AreEqual("code", web.Value(Name("{p}_child_display_att_1")));
            AddRow("Child");
            Post("{p}_child_master_obj_3", "{p}_child_attrib_id_3", "third", "{p}_child_master_obj_3", master);
            // "title" for row 3 is chosen as in the browser but not yet posted; after removal, row
            // 3 becomes row 2 and must keep it.
            RemoveRow("Child", 2, "{p}_child_display_att_3", "title");

            CollectionAssert.AreEqual(new[] { "first", "third" }, Column("_child_", "attrib_id"));
            Assert.AreEqual(master + "|title", web.Value(Name("{p}_child_master_obj_2")) + "|" + web.Value(Name("{p}_child_display_att_2")));
            RemoveRow("Child", 1);
            CollectionAssert.AreEqual(new[] { "third" }, Column("_child_", "attrib_id"));
        }

        [Test]
        public void Events_ARowWithItsFunction_AddAndRemove()
        {
            Start();
            AddControl("Name", "name", "cb_list", "on");
            Nav("Next");
            Nav("Next");
            Post("{p}_event_page_event_1", "{p}_event_page_event_1", "pbs");
            Post("{p}_event_event_type_1", "{p}_event_event_type_1", "v");
            // The function list is expected to hold the validation functions of the register.
            CollectionAssert.AreEqual(Sql.Scalar("select group_concat(id) from my_function_register where fr_isValidation = 1 and ft_type = 'Function'").Split(','),
                web.Options(Name("{p}_event_event_function_1")));

            AddRow("Event");
            // Row 1's sequence travels with the post; row 2's event is then changed twice, and the
            // last choice (pl) decides its type list.
            Post("{p}_event_page_event_2", "{p}_event_event_sequence_1", "5", "{p}_event_page_event_2", "pad");
            Post("{p}_event_page_event_2", "{p}_event_page_event_2", "pl");
            CollectionAssert.AreEqual(new[] { "pbs", "pl" }, Column("_event_", "page_event"));
            // After the event changes, the type falls back to "a".
            Assert.AreEqual("a", web.Value(Name("{p}_event_event_type_2")));
            CollectionAssert.IsSubsetOf(new[] { "a", "av", "ad" }, web.Options(Name("{p}_event_event_type_2")));
            AddRow("Event");
            Post("{p}_event_page_event_3", "{p}_event_page_event_3", "pas");
            Post("{p}_event_event_type_3", "{p}_event_event_type_3", "ad");
            // The advanced type "ad" takes its function from sy_page_events_advanced, so the key
            // of CopyRecord is used as the value.
            string copyRecord = Sql.Scalar("select af_row_id from sy_page_events_advanced where function_name = 'CopyRecord'");
            RemoveRow("Event", 2, "{p}_event_event_function_3", copyRecord, "{p}_event_event_sequence_3", "3");

            CollectionAssert.AreEqual(new[] { "pbs", "pas" }, Column("_event_", "page_event"));
            Assert.AreEqual(copyRecord + "|3", web.Value(Name("{p}_event_event_function_2")) + "|" + web.Value(Name("{p}_event_event_sequence_2")));
            Nav("Next");
            Nav("Finish");
            // Sorted by page_event, so the renumbered "pas" row comes before "pbs".
            Assert.AreEqual("pas|ad|" + copyRecord + "|3, pbs|v|1000|5", Rows("page_event, event_type, event_function, event_sequence", "sy_pg_evnt",
                "page_id = (select af_row_id from sy_pg where page_id = 'p_" + id + "')"));
        }

        [Test]
        public void Modes_TreeAndCategoryViewsWithoutTheirFieldsAreRefused()
        {
            Start();
            AddControl("Parent", "parent", "cb_list", "on");
            AddControl("Child", "child");
            Nav("Next");
            Nav("Next");
            Nav("Next");
            // The first, empty option lets no field be chosen; the others are the control ids in
            // grid order.
            CollectionAssert.AreEqual(new[] { "", "parent", "child" }, web.Options(Name("ddlParentField")));

            Nav("Finish", "chkModeValue", "on", "ddlParentField", "parent");
            StringAssert.Contains("Tree view should have a parent and child field selected.", Message());
            Nav("Finish", "chkModeValue", "on", "ddlParentField", "parent", "ddlChildField", "parent");
            StringAssert.Contains("Tree view should not have a same parent and child field selected.", Message());
            // Posting null unchecks the tree view, so only the empty category view is checked.
            Nav("Finish", "chkModeValue", null, "chkCategoryValue", "on");
            StringAssert.Contains("Category view should have a field selected.", Message());
            Assert.AreEqual("0", Sql.Scalar("select count(*) from sy_pgs where pageset_id = '" + id + "'"));
        }

        [Test]
        public void Finish_WritesEveryTableAndADefaultMenuAndTheGridListsIt()
        {
            string pgs = CreatePageSet();

            // A successful Finish redirects to the page set grid.
            StringAssert.Contains("DisplayGrid.aspx?mn=2&pgs_id=ps_pageset", web.Url);
            Assert.IsTrue(web.Html.Contains(">" + name + "<"), "the grid lists it");
            string page = "(select af_row_id from sy_pg where page_id = 'p_" + id + "')", obj = "(select af_row_id from sy_obj where object_id = 'ob_" + id + "')";
            Assert.AreEqual(id + "|" + name + "|tabbed", Rows("pageset_id, pageset_name, pageset_template", "sy_pgs", "af_row_id = '" + pgs + "'"));
            Assert.AreEqual("p_" + id + "|1|ob_" + id + "|1", Rows("page_id, page_seq, object_id, is_master", "sy_pgs_mem", "pageset_id = '" + pgs + "'"));
            Assert.AreEqual(name + "|bu_" + id + "|1", Rows("object_name, object_table, associate_notes", "sy_obj", "object_id = 'ob_" + id + "'"));
            // age has no size, so concat_ws leaves it with four parts; unitprice has five.
            Assert.AreEqual("age|Age|IN|1, unitprice|Unit Price|TX|0|100", Rows("attrib_id, attrib_name, attrib_data_type, is_primary, attrib_size", "sy_obj_att", "object_id = " + obj));
            Assert.AreEqual("ref|" + master + "|title", Rows("attrib_id, master_obj, display_att", "sy_obj_mas_detail", "object_id = " + obj));
            Assert.AreEqual(name + "|bu_" + id + "|ob_" + id + "|tabbed|Images/PageIcons/wizard.gif|Tip " + key + "|1|1",
                Rows("page_name, page_table_name, object_id, page_view, page_icon, page_desc, is_next_step_enabled, is_rel_info_enabled", "sy_pg", "af_row_id = " + page));
            // Besides the two controls and the master field "ref", the page holds the system
            // controls; ids sort by name.
            Assert.AreEqual("af_row_id|0|0|0|0, age|1|1|1|1||, created_at|0|0|0|0, created_by|0|0|0|0, modified_at|0|0|0|0, modified_by|0|0|0|0, owner_id|1|0|0|0|92, ref|1|0|0|0, unitprice|1|0|0|0|Main|1",
                Controls("control_id, control_visible, read_only, is_section, is_search, section_name, default_value, control_bind_id"));
            Assert.AreEqual("pbs|v|1000|5", Rows("page_event, event_type, event_function, event_sequence", "sy_pg_evnt", "page_id = " + page));
            Assert.AreEqual("unitprice|1|1", Rows("search_attrib_id, list_flag, quick_search", "sy_pgs_srh", "pageset_id = '" + pgs + "'"));
            Assert.AreEqual("CV|GROUPING|unitprice, TV|CHILD_NODE|age, TV|PARENT_NODE|unitprice", Rows("mode, field_type, field",
                "sy_pgs_mode join sy_pgs_mode_fields on mode_id = sy_pgs_mode.af_row_id", "pageset_id = '" + pgs + "'"));
            // The subquery reads the edit right for the administrator's role on the new object.
            Assert.AreEqual(name + "|1|1|1", Rows("menu_name, parent_menu_id, r.is_accessible, (select edit from sy_obj_acc where role_id = 'r_admin' and object_id = 'ob_" + id + "')",
                "sy_mnu m join sy_rol_acc r on r.menu_id = m.menu_id and r.role_id = 'r_admin'", "pageset_id = '" + id + "'"));
        }

        [Test]
        public void Finish_WithoutAControlOrAListControlIsRefused()
        {
            Start();
            Nav("Next");
            Nav("Next");
            Nav("Next");
            Nav("Finish");
            StringAssert.Contains("Page should have at least a control.", Message());

            // A second Start opens a new session, so the wizard begins again from step 0.
            Start();
            // A control that is filtered but not listed still leaves the list view empty.
            AddControl("Hidden", "hidden", "cb_filter", "on");
            Nav("Next");
            Nav("Next");
            Nav("Next");
            Nav("Finish");
            StringAssert.Contains("Select a control for the List View.", Message());
            // Both refusals leave no object written.
            Assert.AreEqual("0", Sql.Scalar("select count(*) from sy_obj where object_id = 'ob_" + id + "'"));
        }

        [Test]
        public void Cancel_GoesBackToTheGridAndSavesNothing()
        {
            Start();
            AddControl("Name", "name", "cb_list", "on");
            Nav("Cancel");

            StringAssert.Contains("DisplayGrid.aspx?mn=2&pgs_id=ps_pageset", web.Url);
            Assert.AreEqual("0", Sql.Scalar("select count(*) from sy_obj where object_id = 'ob_" + id + "'"));
        }

        [Test]
        public void NextStepAndRelatedInfo_AreShownToTheAdministratorOnly()
        {
            Open("admin", "");
            // An administrator sees both boxes, and they come checked.
            Assert.AreEqual("on", web.Value(Name("chkenablenextstep")));
            Assert.AreEqual("on", web.Value(Name("chkenablerelatedinfo")));

            // The same page opened by an ordinary user still shows step 0.
            Open("user1", "");
            Assert.IsTrue(Shows("txtpsname"));
            Assert.IsFalse(Shows("chkenablenextstep") || Shows("chkenablerelatedinfo"));
            Assert.IsFalse(web.Html.Contains("Enable next step"));
        }

        [Test]
        public void Owner_BoxIsDisabledWithoutTheChangeOwnerRight()
        {
            Open("admin", "");
            // EnabledControls returns client ids, with underscores instead of dollars.
            CollectionAssert.Contains(web.EnabledControls(), "ctl00_ContentPlaceHolder3_pagewizard_txt_owner_id");
            Open("user1", "");
            CollectionAssert.DoesNotContain(web.EnabledControls(), "ctl00_ContentPlaceHolder3_pagewizard_txt_owner_id");

            // no page set in the address: the right can't be read, and the box stays disabled
            web.Get("PageWizard.aspx?mn=2");
            Assert.IsTrue(Shows("txtpsname"));
            CollectionAssert.DoesNotContain(web.EnabledControls(), "ctl00_ContentPlaceHolder3_pagewizard_txt_owner_id");
        }

        [Test]
        public void Edit_APageIdWithAQuoteReachesTheScriptQuoted()
        {
            string pgs = CreatePageSet();
            foreach (string table in new[] { "sy_pg", "sy_pgs_mem" })
                Sql.Execute("update " + table + " set page_id = 'p_" + id + "''s' where page_id = 'p_" + id + "'");
            Open("admin", "&PK=" + pgs);
            string quoted = "'p_" + id + "\\\\(u0027|')s'"; // the quote escaped, as JavaScriptStringEncode writes it
            Nav("Next");
            // Decoding first lets the match hold whether the script call is rendered with entities
            // or not.
            StringAssert.IsMatch("AddRowValue\\(" + quoted + ",'1'\\)", System.Net.WebUtility.HtmlDecode(web.Html));
            StringAssert.IsMatch("EditRowValue\\(" + quoted + ",'1'\\)", System.Net.WebUtility.HtmlDecode(web.Html));
            Nav("Next");
            StringAssert.IsMatch("AddChildRowValue\\(" + quoted + "\\)", System.Net.WebUtility.HtmlDecode(web.Html));
            Nav("Next");
            StringAssert.IsMatch("AddEventRowValue\\(" + quoted + "\\)", System.Net.WebUtility.HtmlDecode(web.Html));
        }

        [Test]
        public void Edit_BringsEveryStepBackAndFinishUpdatesInsertsAndDeletesControls()
        {
            string pgs = CreatePageSet();
            // Both keys are taken before editing, to check afterwards that the category's fields
            // are gone and that unitprice keeps its row.
            string category = Sql.Scalar("select af_row_id from sy_pgs_mode where mode = 'CV' and pageset_id = '" + pgs + "'");
            string unitRow = Sql.Scalar("select af_row_id from sy_pg_ctr where control_id = 'unitprice' and page_id = (select af_row_id from sy_pg where page_id = 'p_" + id + "')");
            Open("admin", "&PK=" + pgs);
            Assert.AreEqual(name + "|tabbed|Images/PageIcons/wizard.gif|Tip " + key + "|on", string.Join("|",
                new[] { "txtpsname", "ddtemp", "ddpageicon", "txt_page_tooltip", "chk_associate_notes" }.Select(f => web.Value(Name(f)))));

            Nav("Next");
            CollectionAssert.AreEqual(new[] { "unitprice", "age" }, Column("", "txt_control_id"));
            // Row 1 is unitprice and row 2 is age, as CreatePageSet saved them.
            Assert.AreEqual("100|True|IN|True", Cell("txt_size", 1) + "|" + Cell("cb_list", 1) + "|" + Cell("dd_datatype", 2) + "|" + Cell("cb_readonly", 2));
            EditControl(1, "txt_size", "200");
            AddControl("Email", "email", "cb_list", "on");
            // Removing age means Finish must delete its control and attribute.
            RemoveRow("", 2);
            Nav("Next");
            Assert.AreEqual("ref|" + master + "|title", string.Join("|", new[] { "attrib_id", "master_obj", "display_att" }.Select(f => web.Value(Name("{p}_child_" + f + "_1")))));
            Nav("Next");
            Assert.AreEqual("pbs|v|1000|5", string.Join("|", new[] { "page_event", "event_type", "event_function", "event_sequence" }.Select(f => web.Value(Name("{p}_event_" + f + "_1")))));
            Nav("Next");
            Assert.AreEqual("on|unitprice||on|unitprice", string.Join("|", new[] { "chkModeValue", "ddlParentField", "ddlChildField", "chkCategoryValue", "ddlCategoryField" }.Select(f => web.Value(Name(f)))));
            // The child field moves to the new control, and the category view is unchecked.
            Nav("Finish", "ddlChildField", "email", "chkCategoryValue", null);

            StringAssert.Contains("DisplayGrid.aspx", web.Url);
            Assert.AreEqual("email|TX, unitprice|TX|200", Rows("attrib_id, attrib_data_type, attrib_size", "sy_obj_att", "object_id = (select af_row_id from sy_obj where object_id = 'ob_" + id + "')"));
            // Only unitprice's key is selected, and concat_ws drops the NULLs of the others; so
            // the same key proves the row was updated, not deleted and inserted again.
            Assert.AreEqual("af_row_id, created_at, created_by, email, modified_at, modified_by, owner_id, ref, unitprice|" + unitRow, Controls("control_id, case when control_id = 'unitprice' then af_row_id end"));
            Assert.AreEqual("TV|CHILD_NODE|email, TV|PARENT_NODE|unitprice", Rows("mode, field_type, field",
                "sy_pgs_mode join sy_pgs_mode_fields on mode_id = sy_pgs_mode.af_row_id", "pageset_id = '" + pgs + "'"));
            Assert.AreEqual("0", Sql.Scalar("select count(*) from sy_pgs_mode_fields where mode_id = '" + category + "'"), "the category view's field went with it");
            // Editing must not add a second menu.
            Assert.AreEqual("1", Sql.Scalar("select count(*) from sy_mnu where pageset_id = '" + id + "'"));
        }

        [Test]
        public void Edit_ASystemPageSetShowsItsControlsAndFinishLeavesItsPageWorking()
        {
            Open("admin", "&PK=" + Sql.Scalar("select af_row_id from sy_pgs where pageset_id = 'ps_page'"));
            Nav("Next");
            Assert.AreEqual("Page Id|Page Name|Description", string.Join("|", new[] { 2, 3, 4 }.Select(i => Cell("txt_control_name", i))));

            Open("admin", "&PK=" + Sql.Scalar("select af_row_id from sy_pgs where pageset_id = 'ps_function_register'"));
            Nav("Next");
            Assert.AreEqual("Function ID|Name|Description|Type", string.Join("|", new[] { 2, 3, 4, 6 }.Select(i => Cell("txt_control_name", i))));
            Nav("Next");
            Nav("Next");
            Nav("Next");
            Nav("Finish");
            StringAssert.Contains("DisplayGrid.aspx", web.Url);

            // the Function Register: New and Save, then Edit and Save
            const string F = "ctl00$ContentPlaceHolder3$", Register = "AF_functionRegister.aspx?pgs_id=ps_function_register&mn=3";
            cleanup.Add("delete from my_function_register where fr_name like '" + name + "%'");
            web.Get(Register);
            // Posting the Save button's name and caption saves a new record through the register's
            // page.
            web.PostBack("", F + "p_function_register_fr_name", name, F + "btnSave", "Save");
            string record = Sql.Scalar("select af_row_id from my_function_register where fr_name = '" + name + "'");
            web.Get(Register + "&PK=" + record);
            Assert.AreEqual(name, web.Value(F + "p_function_register_fr_name"));
            // The edit form has its own update button, posted with the same caption.
            web.PostBack("", F + "p_function_register_fr_name", name + " 2", F + "btnUpdate", "Save");
            Assert.AreEqual(name + " 2|Expression", Sql.Scalar("select concat_ws('|', fr_name, ft_type) from my_function_register where af_row_id = '" + record + "'"));
        }

        [Test]
        public void Copy_StartsFromTheSourceWithAnEmptyNameAndFinishMakesASecondPageSet()
        {
            // The source's controls are kept to prove afterwards that copying left them alone.
            string source = CreatePageSet(), before = Controls("af_row_id, control_id, control_name");
            Open("admin", "&PK=" + source + "&CPY=0");
            Assert.AreEqual("|tabbed|Images/PageIcons/wizard.gif|on", string.Join("|", new[] { "txtpsname", "ddtemp", "ddpageicon", "chk_associate_notes" }.Select(f => web.Value(Name(f)))));
            // The copy gets a row key of its own.
            Assert.AreNotEqual(source, web.Value(Name("$ps_rowkey")));

            Nav("Next", "txtpsname", name + " Copy");
            // The new name gives the new ids, here "<id>_copy".
            Assert.AreEqual(id + "_copy", web.Value(Name("$ps_id")));
            CollectionAssert.AreEqual(new[] { "unitprice", "age" }, Column("", "txt_control_id"));
            Nav("Next");
            Assert.AreEqual("ref", web.Value(Name("{p}_child_attrib_id_1")));
            Nav("Next");
            Nav("Next");
            Nav("Finish");

            StringAssert.Contains("DisplayGrid.aspx", web.Url);
            string copy = Sql.Scalar("select af_row_id from sy_pgs where pageset_id = '" + id + "_copy'");
            Assert.AreEqual("p_" + id + "_copy|ob_" + id + "_copy", Rows("page_id, object_id", "sy_pgs_mem", "pageset_id = '" + copy + "'"));
            Assert.AreEqual("af_row_id, age, created_at, created_by, modified_at, modified_by, owner_id, ref, unitprice",
                Rows("control_id", "sy_pg_ctr", "page_id = (select af_row_id from sy_pg where page_id = 'p_" + id + "_copy')"));
            Assert.AreEqual(before, Controls("af_row_id, control_id, control_name"), "the source is unchanged");

            // a source page without an icon: the copy starts with the default icon (here another than the list's first)
            const string DefaultIcon = "update sy_pg_ctr set default_value = '{0}' where page_id = 'd552d1a32d3d10f9' and control_id = 'page_icon'";
            cleanup.Add(string.Format(DefaultIcon, "Images/PageIcons/default.gif"));
            Sql.Execute(string.Format(DefaultIcon, "Images/PageIcons/wizard.gif"));
            // The source page is left with no icon, so the copy has to fall back to the control's
            // default.
            Sql.Execute("update sy_pg set page_icon = null where page_id = 'p_" + id + "'");
            Open("admin", "&PK=" + source + "&CPY=0");
            Assert.AreEqual("Images/PageIcons/wizard.gif", web.Value(Name("ddpageicon")));
        }

        [Test]
        public void Access_AMenuOrPageSetRefusedHidesTheWizard_NoSessionGoesToTheLoginPage()
        {
            // a user of a role that may open the wizard's menu and holds no right on page sets
            string user = key + "00000009";
            cleanup.Add("delete from sy_usr where af_row_id = '" + user + "'");
            cleanup.Add("delete from sy_rol_acc where af_row_id = '" + user + "'");
            // The new user takes user1's password and a role of its own; key + "00000009" is also
            // the key of its access row, so both cleanup deletes match.
            Sql.Execute("insert into sy_usr (af_row_id, user_id, user_password, role_id) select '" + user + "', 'u" + key + "', user_password, 'r" + key + "' from sy_usr where user_id = 'user1'");
            // The role may open menu 2 only and holds no right on page sets.
            Sql.Execute("insert into sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) values ('" + user + "', 'r" + key + "', 2, 1)");
            Open("u" + key, "", "user1");
            Assert.IsTrue(Shows("txtpsname"));

            // One address asks for a menu the role lacks and the other for an existing page set
            // the role has no right on.
            foreach (string refused in new[] { Page.Replace("mn=2", "mn=3"), Page + "&PK=344961118ffa7e65" })
            {
                web.Get(refused);
                StringAssert.Contains(Refused, Message(), refused);
                Assert.IsFalse(Shows("txtpsname"), refused);
            }
            // A new client has no session, so the page redirects to the login page.
            web = new WebClientHelper();
            web.Get(Page);
            StringAssert.EndsWith("/Login.aspx", web.Url);
        }
    }
}
