/*
 * Drives the function register page over HTTP with a logged-in WebClientHelper, seeds rows
 * straight into the database with Sql.Execute, and checks both the rendered form and the stored
 * rows through Sql.Scalar. SetUp makes a fresh 16-character key for each test. The helpers build
 * it into function names, record names and af_row_id values, so TearDown can delete everything by
 * a LIKE '%key' suffix. A test can push extra delete statements onto cleanup, and these run before
 * the deletes that TearDown appends itself.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;

// The Function Register (AF_functionRegister.aspx) through HTTP against the running site (start.sh, db/load.sh).
// Every test makes its own functions, records and users (names ending in a new key) and removes them again.
namespace MaxBlox.Tests
{
    [TestFixture]
    public class FunctionRegisterTests
    {
        /// <summary>
        /// mn=3 is the same menu id that the last test grants through sy_rol_acc.menu_id.
        /// </summary>
        private const string Page = "AF_functionRegister.aspx?pgs_id=ps_function_register&mn=3";
        /// <summary>
        /// Prefix of posted control names inside the content placeholder; EnabledControls reports
        /// client ids, which use underscores instead (ctl00_ContentPlaceHolder3_...).
        /// </summary>
        private const string P = "ctl00$ContentPlaceHolder3$";
        /// <summary>
        /// The owner_id the page stores when the owner box holds the login "user1", and the id it
        /// shows back as "user1".
        /// </summary>
        private const string User1 = "d84ca09731739653";
        private string key;
        private List<string> cleanup;

        [SetUp]
        public void SetUp()
        {
            // The "N" format gives 32 hex digits without dashes; keeping 16 makes key itself a
            // 16-character af_row_id, which AddRecord varies by swapping the last character.
            key = Guid.NewGuid().ToString("N").Substring(0, 16);
            cleanup = new List<string>();
        }

        [TearDown]
        public void TearDown()
        {
            // Must run before the register delete: the children are found through their register
            // rows, so with the order reversed the subquery finds nothing and the children stay
            // behind. Copies made by a test keep a name ending in key, so their children go too.
            cleanup.Add("delete from my_fn_register_child where id in (select af_row_id from my_function_register where fr_name like '%" + key + "')");
            cleanup.Add("delete from my_function_register where fr_name like '%" + key + "'");
            cleanup.Add("delete from my_function where fn_name like '%" + key + "'");
            // Runs in list order, so statements a test added come before the three above.
            foreach (string sql in cleanup)
                Sql.Execute(sql);
        }

        #region helpers
        private WebClientHelper LoggedIn(string user, string password = null)
        {
            WebClientHelper web = new WebClientHelper();
            // The password defaults to the user name; the last test passes "user1" because its new
            // user copies user1's stored password.
            web.Login(user, password ?? user);
            return web;
        }

        // a my_function row of type Function, named Fn<key>: "Function Fn<key>(args)" or "Sub Fn<key>(args)"
        private string AddFunction(string kind, string args)
        {
            // fn_type is always 'Function'; a Sub differs only in the code text. For example,
            // AddFunction("Sub", "x") stores "Sub Fn<key>(x)\n  x = 1\nEnd Sub". The row's
            // af_row_id is key, so a test can call this once.
            string name = "Fn" + key;
            Sql.Execute("insert into my_function (af_row_id, fn_name, fn_type, fn_code) values ('" + key + "', '" + name + "', 'Function', '" +
                kind + " " + name + "(" + args + ")\n  x = 1\nEnd " + kind + "')");
            return name;
        }

        // a registered function with its parameters a = 1, b = {!CurrentUser}; returns its af_row_id
        private string AddRecord(string function, string owner)
        {
            // Fixed id 99000 and fr_isValidation 1; af_row_id is key, which the child rows
            // reference through their id column.
            Sql.Execute("insert into my_function_register (af_row_id, id, fr_name, fr_desc, fr_isValidation, ft_type, fr_selected_fnExp, owner_id) values ('" +
                key + "', 99000, 'Rec " + key + "', 'Desc', 1, 'Function', '" + function + "', '" + owner + "')");
            // Child af_row_ids are the first 15 key characters plus "a" or "b", so they stay 16
            // characters but differ from key; the update test looks for them by that prefix.
            Sql.Execute("insert into my_fn_register_child (af_row_id, id, param_name, param_value) values ('" + key.Substring(0, 15) + "a', '" + key + "', 'a', '1'), ('" +
                key.Substring(0, 15) + "b', '" + key + "', 'b', '{!CurrentUser}')");
            return key;
        }

        // the new page with the function chosen
        private WebClientHelper NewWithFunction(string user, string function)
        {
            WebClientHelper web = LoggedIn(user);
            web.Get(Page);
            // The type goes first because it refills the function list; only after that can the
            // second postback pick a Function and render its parameter rows.
            web.PostBack(P + "p_function_register_ft_type", P + "p_function_register_ft_type", "Function");
            web.PostBack(P + "p_function_register_fr_selected_fnExp", P + "p_function_register_fr_selected_fnExp", function);
            return web;
        }

        /// <summary>
        /// concat_ws joins the given columns with '|', e.g. "id, owner_id" gives "99000|&lt;owner
        /// id&gt;"; it skips NULLs, so a null column shifts the later fields.
        /// </summary>
        private static string Row(string afRowId, string columns)
        {
            return Sql.Scalar("select concat_ws('|', " + columns + ") from my_function_register where af_row_id = '" + afRowId + "'");
        }

        // the fn_name of my_function rows of that type, or the names of sy_var (type null)
        private static List<string> Functions(string type)
        {
            // group_concat joins with commas by default and Split(',') undoes that. The sy_var
            // names are ordered because the dropdown test compares order, while function lists are
            // compared as sets.
            return new List<string>(Sql.Scalar(type == null ? "select group_concat(sy_var_name order by sy_var_name) from sy_var" :
                "select group_concat(fn_name) from my_function where fn_type = '" + type + "'").Split(','));
        }

        private static string Parameters(string afRowId)
        {
            // Sorted by name so a record with a = 5 and b = {!CurrentUser} reads
            // "a=5,b={!CurrentUser}".
            return Sql.Scalar("select group_concat(concat(param_name, '=', param_value) order by param_name separator ',') from my_fn_register_child where id = '" + afRowId + "'");
        }
        #endregion

        [Test]
        public void New_OpensWithTheNextNumberTheUserAndTheExpressions()
        {
            WebClientHelper web = LoggedIn("admin");
            web.Get(Page);

            // The expected number is the highest id plus one but never below 1000: a highest id of
            // 500 gives 1000, and 1204 gives 1205.
            int next = Math.Max(1000, int.Parse(Sql.Scalar("select max(id) + 1 from my_function_register")));
            Assert.AreEqual(next.ToString(), web.Value(P + "p_function_register_id"));
            Assert.AreEqual("admin", web.Value(P + "txt_p_function_register_owner_id"));
            Assert.AreEqual("Expression", web.Value(P + "p_function_register_ft_type"));
            CollectionAssert.AreEquivalent(Functions("Expression"), web.Options(P + "p_function_register_fr_selected_fnExp"));
        }

        [Test]
        public void FunctionChosen_ShowsARowPerArgumentWithTheSystemVariables()
        {
            string fn = AddFunction("Function", "first, second");
            WebClientHelper web = LoggedIn("admin");
            web.Get(Page);
            web.PostBack(P + "p_function_register_ft_type", P + "p_function_register_ft_type", "Function");
            StringAssert.Contains("Available Functions", web.Html);
            CollectionAssert.AreEquivalent(Functions("Function"), web.Options(P + "p_function_register_fr_selected_fnExp"));

            web.PostBack(P + "p_function_register_fr_selected_fnExp", P + "p_function_register_fr_selected_fnExp", fn);
            // Each argument of "first, second" gets a label paramLB<n> counted from 0, so a third
            // label must be absent.
            Assert.AreEqual("first", web.Value("paramLB0"));
            Assert.AreEqual("second", web.Value("paramLB1"));
            Assert.IsNull(web.Value("paramLB2"));
            List<string> variables = Functions(null);
            // The system-variable dropdown DR_1 starts with this placeholder and then lists every
            // sy_var name in name order.
            variables.Insert(0, "-- Select System Variables --");
            CollectionAssert.AreEqual(variables, web.Options("DR_1"));
            StringAssert.Contains("onchange='javascript:loadSystem(1);'", web.Html);
        }

        [Test]
        public void FunctionWithoutArguments_ShowsNoParametersSpecified()
        {
            // Declared with empty parentheses; the second function has none at all, and the
            // parentheses of the Len call in its body must not be taken for arguments.
            string fn = AddFunction("Function", "");
            // and one declared without parentheses, a call in its body
            Sql.Execute("insert into my_function (af_row_id, fn_name, fn_type, fn_code) values ('" + key.Substring(0, 15) + "n', 'Np" + key +
                "', 'Function', 'Function Np" + key + "\n  Np" + key + " = Len(\"ab\")\nEnd Function')");
            WebClientHelper web = NewWithFunction("admin", fn);
            StringAssert.Contains("No Parameters specified.", web.Html);
            Assert.AreEqual("0", web.Value(P + "hfParamterCount"));

            web.PostBack(P + "p_function_register_fr_selected_fnExp", P + "p_function_register_fr_selected_fnExp", "Np" + key);
            StringAssert.Contains("No Parameters specified.", web.Html);
            Assert.AreEqual("0", web.Value(P + "hfParamterCount"));
        }

        [Test]
        public void Save_StoresTheFunctionItsOwnerAndParametersAndTheGridListsIt()
        {
            string fn = AddFunction("Function", "a, b");
            WebClientHelper web = NewWithFunction("admin", fn);
            // The owner is typed as the login name and stored as its id, and the {!CurrentUser}
            // value is stored literally, not replaced by a user.
            web.PostBack("", P + "p_function_register_fr_name", "Saved " + key, P + "p_function_register_fr_desc", "Its text",
                P + "txt_p_function_register_owner_id", "user1", "paramTB0", "5", "paramTB1", "{!CurrentUser}", P + "btnSave", "Save");

            // A successful save leaves the form for the grid, which then lists the new name.
            StringAssert.Contains("DisplayGrid.aspx?pgs_id=ps_function_register&mn=3", web.Url);
            StringAssert.Contains("Saved " + key, web.Html);
            string row = Sql.Scalar("select af_row_id from my_function_register where fr_name = 'Saved " + key + "'");
            Assert.AreEqual("Its text|Function|" + fn + "|" + User1 + "|1", Row(row, "fr_desc, ft_type, fr_selected_fnExp, owner_id, fr_isValidation"));
            Assert.AreEqual("a=5,b={!CurrentUser}", Parameters(row));
        }

        [Test]
        public void Save_ASubIsNoValidationFunction()
        {
            // A Sub gets neither parameter boxes nor the "No Parameters specified." text, and it
            // is saved with fr_isValidation 0 where a Function gets 1.
            string fn = AddFunction("Sub", "x");
            WebClientHelper web = NewWithFunction("admin", fn);
            StringAssert.DoesNotContain("paramTB0", web.Html);
            StringAssert.DoesNotContain("No Parameters specified.", web.Html);
            web.PostBack("", P + "p_function_register_fr_name", "Sub " + key, P + "btnSave", "Save");

            Assert.AreEqual("1", Sql.Scalar("select count(*) from my_function_register where fr_name = 'Sub " + key + "' and fr_isValidation = 0"));
        }

        [Test]
        public void Save_UnknownOwnerIsRefusedWithAMessage()
        {
            WebClientHelper web = LoggedIn("admin");
            web.Get(Page);
            // No user is called "nobody<key>", so the save must stop with the message and write no
            // row.
            web.PostBack("", P + "p_function_register_fr_name", "Bad " + key, P + "txt_p_function_register_owner_id", "nobody" + key, P + "btnSave", "Save");

            StringAssert.Contains("Invalid data for Owner :nobody" + key, web.Html);
            Assert.AreEqual("0", Sql.Scalar("select count(*) from my_function_register where fr_name = 'Bad " + key + "'"));
        }

        [Test]
        public void Save_ARefusedInsertShowsTheDatabaseMessage()
        {
            WebClientHelper web = LoggedIn("admin");
            web.Get(Page);
            // 101 x characters plus the 16-character key are too long for fr_name, and the page
            // shows the database's own error text.
            web.PostBack("", P + "p_function_register_fr_name", new string('x', 101) + key, P + "btnSave", "Save");

            StringAssert.Contains("Data Insert not successful. Error:Data too long for column 'fr_name'", web.Html);
        }

        [Test]
        public void Edit_LoadsEveryValueAndUpdateReplacesTheParameters()
        {
            string fn = AddFunction("Function", "a, b");
            string record = AddRecord(fn, User1);
            WebClientHelper web = LoggedIn("admin");
            // PK takes the record's af_row_id and opens it for editing.
            web.Get(Page + "&PK=" + record);
            Assert.AreEqual("99000", web.Value(P + "p_function_register_id"));
            Assert.AreEqual("Rec " + key, web.Value(P + "p_function_register_fr_name"));
            Assert.AreEqual("Desc", web.Value(P + "p_function_register_fr_desc"));
            Assert.AreEqual("Function", web.Value(P + "p_function_register_ft_type"));
            Assert.AreEqual(fn, web.Value(P + "p_function_register_fr_selected_fnExp"));
            Assert.AreEqual("user1", web.Value(P + "txt_p_function_register_owner_id"));
            Assert.AreEqual("1", web.Value("paramTB0"));
            Assert.AreEqual("{!CurrentUser}", web.Value("paramTB1"));

            // Only the name and the first parameter are posted as changed; b must keep its loaded
            // value.
            web.PostBack("", P + "p_function_register_fr_name", "Changed " + key, "paramTB0", "2", P + "btnUpdate", "Save");
            StringAssert.Contains("DisplayGrid.aspx", web.Url);
            Assert.AreEqual("99000|Changed " + key + "|" + User1, Row(record, "id, fr_name, owner_id"));
            Assert.AreEqual("a=2,b={!CurrentUser}", Parameters(record));
            // The old child rows are gone and new ones hold the values, so an update replaces the
            // parameters rather than editing them in place.
            Assert.AreEqual("0", Sql.Scalar("select count(*) from my_fn_register_child where af_row_id like '" + key.Substring(0, 15) + "%'"));

            // a value too long for its column: the parameters stay as they were
            web.Get(Page + "&PK=" + record);
            // 300 characters are too long for the stored parameter value; the update fails, and
            // the check below shows that neither parameter row was touched.
            web.PostBack("", "paramTB0", "3", "paramTB1", new string('x', 300), P + "btnUpdate", "Save");
            StringAssert.Contains("Data Update not successful.", web.Html);
            Assert.AreEqual("a=2,b={!CurrentUser}", Parameters(record));
        }

        [Test]
        public void Copy_SavesANewRecordOfTheCurrentUserAndLeavesTheSource()
        {
            string fn = AddFunction("Function", "a, b");
            string record = AddRecord(fn, "e51e0327224a2eb9");
            WebClientHelper web = LoggedIn("user1");
            // CPY=0 opens the record as a copy; the source is owned by another id, yet the form
            // shows the current user as owner and a new number.
            web.Get(Page + "&PK=" + record + "&CPY=0");
            StringAssert.Contains("Function Register - Copy", web.Html);
            Assert.AreEqual("user1", web.Value(P + "txt_p_function_register_owner_id"));
            Assert.AreEqual("{!CurrentUser}", web.Value("paramTB1"));
            string id = web.Value(P + "p_function_register_id");
            Assert.AreNotEqual("99000", id);

            web.PostBack("", P + "btnSave", "Save");
            // The copy keeps the source name, so it is found by that name and a different
            // af_row_id; since the name ends in key, TearDown removes it as well.
            string copy = Sql.Scalar("select af_row_id from my_function_register where fr_name = 'Rec " + key + "' and af_row_id <> '" + record + "'");
            Assert.AreEqual(id + "|Desc|Function|" + fn + "|" + User1, Row(copy, "id, fr_desc, ft_type, fr_selected_fnExp, owner_id"));
            Assert.AreEqual("a=1,b={!CurrentUser}", Parameters(copy));
            // The source keeps its number and owner.
            Assert.AreEqual("99000|e51e0327224a2eb9", Row(record, "id, owner_id"));
        }

        [Test]
        public void View_DisablesEveryControl()
        {
            string record = AddRecord(AddFunction("Function", "a, b"), "e51e0327224a2eb9");
            WebClientHelper web = LoggedIn("admin");
            web.Get(Page + "&PK=" + record + "&VMODE=1");

            // These controls are rendered, so an empty EnabledControls list means they are
            // disabled, not missing.
            StringAssert.Contains("paramTB1", web.Html);
            StringAssert.Contains("search_owner_id", web.Html);
            CollectionAssert.IsEmpty(web.EnabledControls());
        }

        [Test]
        public void Reset_ClearsTheFields()
        {
            // AddNumbers is not created here and is expected to exist already in the loaded data.
            WebClientHelper web = NewWithFunction("admin", "AddNumbers");
            // Reset is posted with typed values, and the page must drop them along with the chosen
            // type and function.
            web.PostBack(P + "btnReset", P + "p_function_register_fr_name", "Typed", P + "p_function_register_fr_desc", "Typed");

            Assert.AreEqual("", web.Value(P + "p_function_register_fr_name"));
            Assert.AreEqual("", web.Value(P + "p_function_register_fr_desc"));
            Assert.AreEqual("Expression", web.Value(P + "p_function_register_ft_type"));
            StringAssert.Contains("Available Expressions", web.Html);
            StringAssert.DoesNotContain("paramTB", web.Html);
            StringAssert.DoesNotContain("Parameter Value", web.Html);
            // the next save of an expression
            web.PostBack("", P + "p_function_register_fr_name", "Reset " + key, P + "btnSave", "Save");
            // After a reset the expression list's preselected entry, CurrentDate, is what gets
            // stored.
            Assert.AreEqual("Expression|CurrentDate", Sql.Scalar("select concat_ws('|', ft_type, fr_selected_fnExp) from my_function_register where fr_name = 'Reset " + key + "'"));
        }

        [Test]
        public void Owner_PickerWithTheChangeOwnerRightElseTheBoxIsDisabled()
        {
            WebClientHelper admin = LoggedIn("admin");
            admin.Get(Page);
            // admin can change owners, so both the picker and the owner box are enabled.
            CollectionAssert.Contains(admin.EnabledControls(), "ctl00_ContentPlaceHolder3_search_owner_id");
            CollectionAssert.Contains(admin.EnabledControls(), "ctl00_ContentPlaceHolder3_txt_p_function_register_owner_id");

            WebClientHelper user = LoggedIn("user1");
            user.Get(Page);
            // user1 gets no picker and a disabled box that shows its own login.
            StringAssert.DoesNotContain("search_owner_id", user.Html);
            CollectionAssert.DoesNotContain(user.EnabledControls(), "ctl00_ContentPlaceHolder3_txt_p_function_register_owner_id");
            Assert.AreEqual("user1", user.Value(P + "txt_p_function_register_owner_id"));
        }

        [Test]
        public void NoSession_GoesToTheLoginPage()
        {
            // No Login call, so there is no session and the page must redirect.
            WebClientHelper web = new WebClientHelper();
            web.Get(Page);
            StringAssert.EndsWith("/Login.aspx", web.Url);
        }

        [Test]
        public void RecordOfAnotherUserWithoutTheEditRight_IsRefused()
        {
            string record = AddRecord("AddNumbers", "e51e0327224a2eb9");
            // a user of a role that may open the menu but holds no rights on the object
            cleanup.Add("delete from sy_usr where af_row_id = '" + key + "'");
            cleanup.Add("delete from sy_rol_acc where af_row_id = '" + key + "'");
            // Copies user1's stored password, which is why the login below passes "user1" as the
            // password; the role r<key> exists only through the access row below.
            Sql.Execute("insert into sy_usr (af_row_id, user_id, user_password, role_id) select '" + key + "', 'u" + key + "', user_password, 'r" + key + "' from sy_usr where user_id = 'user1'");
            // Opens menu 3, the one in Page, with no rights on the record itself.
            Sql.Execute("insert into sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) values ('" + key + "', 'r" + key + "', 3, 1)");
            WebClientHelper web = LoggedIn("u" + key, "user1");
            web.Get(Page + "&PK=" + record);

            StringAssert.Contains("You do not have sufficient access permission.", web.Html);
            // The refusal replaces the form, so none of its fields are rendered.
            StringAssert.DoesNotContain("p_function_register_fr_name", web.Html);
        }
    }
}
