/*
 * Lets a signed-in user add a function register row or edit an existing one. Fields and a
 * parameter grid are filled from OleDb queries, and each method opens its own connection from the
 * "conn" connection string. On first load, a row id left in
 * Session["p_function_register_af_row_id"] switches the form to edit mode, and GetRecord then
 * clears that id. Save runs CheckData and then AddNewRecord, and Update runs updateData; both skip
 * the write when CheckDupFunctionName finds a clash. Type and expression dropdown changes rebuild
 * tblParamters, either from an Application-cached DataTable or from tfnparameter rows, and write
 * the row count into hfParamterCount.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class app_frame_function_register : System.Web.UI.Page
{

    /// <summary>
    /// Response.Redirect with one argument ends the response, so nothing below this check runs for
    /// a session without "current-user".
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["current-user"] == null)
        {
            Response.Redirect("login.aspx");
        }
        // The form is filled only on the first GET; on postbacks the controls keep what view state
        // restored, so user edits are not overwritten by a reload.
        if (!IsPostBack )
        {
            hfRequestURL.Value = Request.Url.AbsoluteUri;
            Init_Page();

            // Update starts hidden and GetRecord turns it on only when a row id is waiting in the
            // session, so a plain visit is always in add mode.
            btnUpdate.Visible = false;
            GetRecord();
        }
    }

    #region helper methods

    void Init_Page()
    {
        
    }

    /// <summary>
    /// Puts the form back into add mode: Save shown, Update hidden, text fields emptied, validation
    /// ticked by default and no type selected.
    /// </summary>
    void clear_form()
    {
        lblHeader.Text = "Function Register - Add";
        btnSave.Visible = true;
        btnUpdate.Visible = false;
        p_function_register_id.Text = "";
        p_function_register_fr_name.Text = "";


        p_function_register_fr_desc.Text = "";
        p_function_register_fr_isValidation.Checked = true;
        p_function_register_ft_type.ClearSelection();
    }

    /// <summary>
    /// The row id bound to the query comes from Session["p_function_register_af_row_id"], which
    /// GetRecord clears only after this method returns. This method also relies on
    /// Session["account-company"] and Session["account-user-row-id"] being set, because ToString()
    /// on a missing key throws.
    /// </summary>
    void load_record(string rid)
    {
        clear_form();
        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
        conn.Open();
        // When the account company is the special code tested across this page, the owner name
        // column is qualified with its table; otherwise it is left unqualified.
        String oncfld = "";
        if (Session["account-company"].ToString() == "ONC")
        {
            oncfld = "tcus_owner.";
        }
        String mySql = "SELECT "
                 + "tfunction_register.fr_name,tfunction_register.fr_desc,tfunction_register.ft_type,tfunction_register.fr_fieldType,tfunction_register.fr_isValidation,tfunction_register.fr_isactive,tfunction_register.user_rowid, "
                 + "tfnexpression.fr_selected_fnExp,tfunction_register.tcus_owner_rowid," + oncfld + "tcus_owner_name, tfunction_register.modifyDate,tfunction_register.modifyBy "
                + " FROM tfunction_register left join tcus_owner on tfunction_register.tcus_owner_rowid = tcus_owner.id "
                + " left join tfnexpression on tfunction_register.id = tfnexpression.tfunction_register_rowid "
                + " Where tfunction_register.id = ?";

        // OleDb binds ? markers by position and ignores parameter names, so the single value here
        // fills the id placeholder.
        OleDbCommand cmd = new OleDbCommand(mySql, conn);
        cmd.Parameters.AddWithValue("@id", Session["p_function_register_af_row_id"].ToString());
        OleDbDataReader rd = cmd.ExecuteReader();
        // The left join to tfnexpression can return one row per linked expression; every field is
        // reassigned on each pass, so the last row read wins.
        while (rd.Read())
        {
            p_function_register_id.Text = Session["p_function_register_af_row_id"].ToString();
            p_function_register_fr_name.Text = rd["fr_name"].ToString();
            p_function_register_fr_desc.Text = rd["fr_desc"].ToString();
            // ft_type is selected first, and a non-empty fr_fieldType replaces it. For example,
            // ft_type "Function" with fr_fieldType "" stays "Function". Setting SelectedValue to a
            // value that is not in the list throws ArgumentOutOfRangeException.
            p_function_register_ft_type.SelectedValue = rd["ft_type"].ToString();
            if (rd["fr_fieldType"].ToString() != "")
            {
                p_function_register_ft_type.SelectedValue = rd["fr_fieldType"].ToString();
            }
            // Convert.ToBoolean on a string accepts only "True" or "False" text, in any case, so
            // the column has to arrive in that form.
            p_function_register_fr_isValidation.Checked = Convert.ToBoolean(rd["fr_isValidation"].ToString());
            // For expressions, the stored fr_selected_fnExp picks an item in the expression list.
            // For any other type, the same value is passed to FillFunctionSelectedParamter as the
            // register row id whose tfnparameter rows fill the grid.
            if (p_function_register_ft_type.SelectedValue == "Expression")
            {
                p_function_register_fr_selected_fnExp.SelectedValue = rd["fr_selected_fnExp"].ToString();
            }
            else
            {
                FillFunctionSelectedParamter(rd["fr_selected_fnExp"].ToString());
            }
            // Name and type are locked in edit mode. updateData writes only the validation flag,
            // the description and the modify fields, so these two never change after insert.
            p_function_register_fr_name.ReadOnly = true;
            p_function_register_ft_type.Enabled = false;
            p_function_register_owner_id.Value = rd["tcus_owner_rowid"].ToString();

            // The account with row id "1" gets a company dropdown in place of the hidden owner
            // field, and that dropdown is preselected with the row's owner.
            if (Session["account-user-row-id"].ToString() == "1")
            {                
                p_function_register_owner_id_dd.Visible = true;
                p_function_register_owner_id.Visible = false;               
                UtilityManager.FillCompanyLookupList(p_function_register_owner_id_dd, false);
                p_function_register_owner_id_dd.SelectedValue = rd["tcus_owner_rowid"].ToString();
                tdownerid.Visible = true;
            }
        }
        rd.Close();
        conn.Close();
    }

    /// <summary>
    /// The session id is used once: after loading, the key is set to null, so a later first load
    /// shows an empty add form. p_function_register_id keeps the id for updateData and
    /// CheckDupFunctionName.
    /// </summary>
    void GetRecord()
    {
        if (Session["p_function_register_af_row_id"] != null)
        {
            if (Session["p_function_register_af_row_id"].ToString() != "")
            {
                load_record(Session["p_function_register_af_row_id"].ToString());
                btnSave.Visible = false;
                btnUpdate.Visible = true;
                lblHeader.Text = "Edit Function";
                p_function_register_id.Text = Session["p_function_register_af_row_id"].ToString();
                Session["p_function_register_af_row_id"] = null;
            }
        }
    }

    /// <summary>
    /// Returns the new row id, -1 when CheckDupFunctionName reports a clash, or 0 if LAST_INSERT_ID
    /// returned no row. New rows get fr_fieldType '0', fr_rqdRecalc 0 and fr_isactive 1.
    /// </summary>
    int AddNewRecord()
    {
        int newid = 0;

        if (!CheckDupFunctionName())
        {
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            conn.Open();
            // The validation flag is inlined as a 1 or 0 literal. The other ? markers are bound by
            // position in this order: name, description, type, user row id, owner, createBy,
            // modifyBy, usergroup. The AddWithValue calls below must stay in that order.
            String mySql = "INSERT INTO tfunction_register ("
                    + "fr_name, "
                    + "fr_desc, "
                    + "ft_type, "
                    + "fr_fieldType, "
                    + "fr_isValidation, "
                    + "fr_rqdRecalc, "
                    + "fr_isactive, "
                    + "user_rowid, "
                    + "tcus_owner_rowid, "
                    + "createDate, "
                    + "createBy, "
                    + "modifyDate, "
                    + "modifyBy, "
                    + "usergroup) VALUES ("
                    + "N_FQ(?), "
                    + "N_FQ(?), "
                    + "N_FQ(?), "
                    + "'0', "
                    + "" + (p_function_register_fr_isValidation.Checked ? "1" : "0") + ", "
                    + "0, "
                    + "1, "
                    + "?, "
                    + "?, "
                    + "NOW(), "
                    + "?, "
                    + "NOW(), "
                    + "?, "
                    + "?)";
            OleDbCommand cmd = new OleDbCommand(mySql, conn);
            cmd.Parameters.AddWithValue("@fr_name", p_function_register_fr_name.Text);
            cmd.Parameters.AddWithValue("@fr_desc", p_function_register_fr_desc.Text);
            // The type is stored from the selected item's text, not its value. If no type is
            // selected, SelectedItem is null and this line throws.
            cmd.Parameters.AddWithValue("@ft_type", p_function_register_ft_type.SelectedItem.Text);
            cmd.Parameters.AddWithValue("@user_rowid", Session["account-user-row-id"].ToString());
            // The owner stored for a new row is the session's account company, not the owner field
            // or the owner dropdown on the form.
            cmd.Parameters.AddWithValue("@tcus_owner_rowid", Session["account-company"].ToString());
            cmd.Parameters.AddWithValue("@createBy", Session["current-user"].ToString());
            cmd.Parameters.AddWithValue("@modifyBy", Session["current-user"].ToString());
            cmd.Parameters.AddWithValue("@usergroup", Session["account-usergroup"].ToString());
            cmd.ExecuteNonQuery();

            // LAST_INSERT_ID is tracked per connection, so it has to run on this same open
            // connection right after the insert.
            mySql = "SELECT LAST_INSERT_ID() AS id";
            cmd.Parameters.Clear();
            cmd.CommandText = mySql;
            OleDbDataReader rd = cmd.ExecuteReader();
            while (rd.Read())
            {
                newid = Convert.ToInt32(rd["id"]);
            }
            rd.Close();

            conn.Close();
        }
        else
        {
            newid = -1;
        }
        return newid;
    }

    /// <summary>
    /// Rebuilds tblParamters for the selected type. "Function" empties the grid and sets the count
    /// to 0. "Expression" either builds rows from the expression list (iseventchanged) or from the
    /// cached table in pairs. Any other type hides the expression list.
    /// </summary>
    void load_DynamicFunctionRegister(Boolean iseventchanged)
    {
        tblParamters.Rows.Clear();

        if (p_function_register_ft_type.SelectedValue == "Function")
        {

            hfParamterCount.Value = "0";
            return;
        }

        if (p_function_register_ft_type.SelectedValue == "Expression")
        {

            if (iseventchanged == true)
            {
                CreateFunctionByExpression(p_function_register_fr_selected_fnExp.SelectedValue);
            }
            else
            {
                // The table is read from Application state under "afnListExpressionByID" plus the
                // selected id. If nothing is stored under that key, dt is null and dt.Rows throws.
                DataTable dt = (DataTable)Application["afnListExpressionByID" + p_function_register_fr_selected_fnExp.SelectedValue];
                ArrayList myList = new ArrayList();
                hfParamterCount.Value = "0";
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    myList.Add(dt.Rows[i][0].ToString());
                }
                myList = UtilityManager.removeDuplicate(myList);
                // Both the loop and the extra i = i + 1 advance i, so items are read in pairs. For
                // example, a list of five items [a,b,c,d,e] gives rows (a,b) and (c,d), e is
                // skipped, and 5/2 gives a count of 2 by integer division.
                for (int i = 0; i <= myList.Count - 2; i++)
                {
                    TableRow Row1 = new TableRow();
                    TableCell tc = new TableCell();
                    TableCell tc1 = new TableCell();
                    tc.Text = myList[i].ToString();

                    tc1.Text = myList[i + 1].ToString();
                    Row1.Cells.Add(tc);
                    // The middle cell's radio button IDs follow the even index, giving rdB0, rdB2
                    // and so on.
                    TableCell tc2 = createTablecelldropLookupItem(i);
                    Row1.Cells.Add(tc2);
                    Row1.Cells.Add(tc1);
                    tblParamters.Rows.Add(Row1);
                    i = i + 1;
                }
                hfParamterCount.Value = Convert.ToString(myList.Count / 2);
            }
        }
        else
        {
            p_function_register_fr_selected_fnExp.Visible = false;
            lblAvaliable.Visible = false;
           
        }
    }


    #endregion

    #region GUI event methods

    /// <summary>
    /// CheckData must pass before any insert. A result below 1 covers both the duplicate result -1
    /// and 0.
    /// </summary>
    protected void btnSave_ServerClick(object sender, System.EventArgs e)
    {
        if (CheckData())
        {
            // Save                  
            int newid = AddNewRecord();
            if (newid < 1)
            {
                // This text replaces the more specific message that CheckDupFunctionName wrote to
                // lbl_message.
                lbl_message.Text = "Request failed, Duplicate Function Name ! Please close the window and try again.";
            }
            else
            {
                lbl_message.Text = "Request successfully saved ! (" + newid + ")";
                clear_form();
            }            

        }
    }



    #endregion

    #region Aex operation methods

    /// <summary>
    /// Returns true when the name clashes. The check runs only when the owner field is not "1" and
    /// the company is not the special code; otherwise it returns false with no query. Inside that
    /// branch the company test is always true, so the owner filter is always added. For the
    /// Expression type, a second query also looks for a register row named like the chosen
    /// expression.
    /// </summary>
    Boolean CheckDupFunctionName()
    {
        Boolean isdup = false;

        if (p_function_register_owner_id.Value != "1" && Session["account-company"].ToString() != "ONC")
        {
            OleDbConnection conn1 = new OleDbConnection();
            conn1.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            conn1.Open();
            String mySql = "SELECT tfunction_register.*,ifnull(tcus_owner.tcus_owner_name,'ONC') owner_name FROM toneconstop.tfunction_register left join tcus_owner on tfunction_register.tcus_owner_rowid = tcus_owner.id "
                           + "Where tfunction_register.fr_name = ? and tfunction_register.id <> ?";
            if (Session["account-company"].ToString() != "ONC")
            {
                mySql += " and tfunction_register.tcus_owner_rowid = ?";
            }
            OleDbCommand cmd = new OleDbCommand(mySql, conn1);
            cmd.Parameters.AddWithValue("@fr_name", p_function_register_fr_name.Text.Trim());
            cmd.Parameters.AddWithValue("@id", p_function_register_id.Text);
            if (Session["account-company"].ToString() != "ONC")
            {
                cmd.Parameters.AddWithValue("@owner", p_function_register_owner_id.Value);
            }
            OleDbDataReader rd = cmd.ExecuteReader();
            // Read positions the reader on the first row so owner_name can be read for the
            // message, and HasRows tells whether any row matched.
            rd.Read();
            if (rd.HasRows == true)
            {
                isdup = true;
                lbl_message.Text = "[" + rd["owner_name"] + "] Duplicate function name! Please select another one";
            }
            else
            {
                if (p_function_register_ft_type.SelectedValue == "Expression")
                {
                    rd.Close();
                    mySql = "SELECT * FROM toneconstop.tfunction_register Where tfunction_register.fr_name = ? AND funregisterId <> ?";
                    cmd.CommandText = mySql;
                    cmd.Parameters.Clear();
                    // The selected item's display text is compared here. For the row-id-1 user,
                    // LoadExpressions adds a parenthesised suffix to that text.
                    cmd.Parameters.AddWithValue("@fr_name", p_function_register_fr_selected_fnExp.SelectedItem.Text);
                    cmd.Parameters.AddWithValue("@id", p_function_register_id.Text);
                    rd = cmd.ExecuteReader();
                    rd.Read();
                    if (rd.HasRows == false)
                    {
                        // no existing Function found
                    }
                    else
                    {
                        isdup = true;
                        lbl_message.Text = "Duplicate expression name! Please select another one";
                    }
                }
            }
            rd.Close();
            conn1.Close();
        }


        return isdup;
    }

    /// <summary>
    /// Rejects an owner of "1" outside the special company, and an Expression type with no
    /// expression selected. Every other path, including both session branches, returns true.
    /// </summary>
    Boolean CheckData()
    {
        Boolean result = true;

        if (p_function_register_owner_id.Value == "1" && Session["account-company"].ToString() != "ONC" )
        {
            lbl_message.Text = "The owner is required, Please close the window and try again.";
            return false;
        }
        
    
        if (p_function_register_ft_type.SelectedValue == "Expression" && p_function_register_fr_selected_fnExp.SelectedIndex == -1)
        {
            lbl_message.Text = "Avaliable Expressions is required, Please close the window and try again.";
            return false;
        }
                
        if (Session["p_function_register_af_row_id"] != null)
        {
            if (Session["p_function_register_af_row_id"].ToString() == "")
            {
                return result;
            }
            else
            {
                return true;
            }
        }




        return result;
    }


    #endregion

    /// <summary>
    /// If an edit id is still in the session, the grid is rebuilt from that row's stored
    /// parameters. GetRecord nulls this key after loading, so this branch runs only if the key was
    /// set again afterwards. Otherwise the grid is rebuilt from the selected expression.
    /// </summary>
    protected void dummy_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (Session["p_function_register_af_row_id"] != null)
        {
            if (Session["p_function_register_af_row_id"].ToString() != "")
            {
                CreateFunctionByExpression_Edit(p_function_register_fr_selected_fnExp.SelectedValue, Convert.ToInt32(Session["p_function_register_af_row_id"]));
                return;
            }
        }


        load_DynamicFunctionRegister(true);
    }

    /// <summary>
    /// Redirecting to the page itself starts a fresh GET, so Page_Load runs its first-load path
    /// again.
    /// </summary>
    protected void btnReset_ServerClick(object sender, System.EventArgs e)
    {
        Response.Redirect("AF_functionRegister.aspx");
    }

    /// <summary>
    /// Loads every data method once, then adds one row per parameter of the given register id in
    /// sortseq order. Each row holds the name, the datatype text with a data-method dropdown, and
    /// the default. Dropdowns are named dgvcbFrDataMethod0, 1 and so on.
    /// </summary>
    void FillFunctionSelectedParamter(string fn_exp_id)
    {
        // fill tblParamters

        // db load dtDataMethod
        OleDbConnection conn1 = new OleDbConnection();
        conn1.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
        conn1.Open();

        String mySqlDataMethod = "SELECT * FROM tfn_datamethods ";
        // This adapter is given only the connection string, so it opens its own connection instead
        // of using conn1.
        OleDbDataAdapter loaderDataMethod = new OleDbDataAdapter(mySqlDataMethod, conn1.ConnectionString);
        DataTable dtDataMethod = new DataTable();
        loaderDataMethod.Fill(dtDataMethod);

        // db load fn paramter

        String mySqlTC = "SELECT * FROM tfnparameter where tfunction_register_rowid = ? ORDER BY sortseq";
        OleDbCommand cmdtc = new OleDbCommand(mySqlTC, conn1);
        cmdtc.Parameters.AddWithValue("@rowid", fn_exp_id);

        OleDbDataReader rdtc = cmdtc.ExecuteReader();


        int counterfn = 0;
        while (rdtc.Read())
        {
            TableCell tc = new TableCell();

            tc.Text = rdtc["fp_name"].ToString();


            TableRow Row1 = new TableRow();
            // tc2 is the same cell object as tc, not a copy.
            TableCell tc2 = tc;
            TableCell tc3 = new TableCell();
            TableCell tc4 = new TableCell();


            tc3.Text = rdtc["fp_datatype"].ToString();
            tc4.Text = rdtc["fp_default"].ToString();

            DropDownList dl = new DropDownList();
            dl.ID = "dgvcbFrDataMethod" + counterfn;
            dl.TemplateControl = this;
            dl.BackColor = System.Drawing.Color.White;
            dl.ForeColor = System.Drawing.Color.Black;
            dl.BorderColor = System.Drawing.Color.FromArgb(0, 0, 0);
            dl.BorderStyle = BorderStyle.None;
            dl.Font.Name = "Verdana";
            dl.Font.Size = FontUnit.Point(7);
            // Each dropdown is sized to fit the longest data-method text in column 0 of
            // dtDataMethod (see CalWidth).
            dl.Width = new Unit(CalWidth(dtDataMethod, 0), UnitType.Pixel);
            dl.AutoPostBack = true;
            foreach (DataRow dr in dtDataMethod.Rows)
            {
                ListItem li = new ListItem();
                li.Text = dr["fr_name"].ToString();
                li.Value = dr["id"].ToString();
                dl.Items.Add(li);
            }
            tc3.Controls.Add(dl);

            // The stored data method is selected only after the items exist. An id that is not
            // among them makes SelectedValue throw.
            dl.SelectedValue = rdtc["tdatamethod_rowid"].ToString();

            Row1.Cells.Add(tc2);
            Row1.Cells.Add(tc3);
            Row1.Cells.Add(tc4);
            tblParamters.Rows.Add(Row1);
            counterfn++;

        }
        hfParamterCount.Value = counterfn.ToString();
        conn1.Close();
    }

    /// <summary>
    /// Builds one grid row per entry of the cached expression list after
    /// UtilityManager.removeDuplicate. Each row holds the entry text, the cell from
    /// createTablecelldropLookup and a "0" cell, and the count is the list length.
    /// </summary>
    void CreateFunctionByExpression(string fn_exp_id)
    {
        DataTable dt = (DataTable)Application["afnListExpressionByID" + fn_exp_id];

        ArrayList myList = new ArrayList();
        // 100 is used as a percentage width for rows and cells.
        double totalargs = 100;
        int counterfn = 0;

        for (int i = 0; i <= dt.Rows.Count - 1; i++)
        {
            myList.Add(dt.Rows[i][0].ToString());
        }
        myList = UtilityManager.removeDuplicate(myList);
        for (int i = 0; i <= myList.Count - 1; i++)
        {
            TableRow Row1 = new TableRow();
            TableCell tc = new TableCell();
            TableCell tc1 = new TableCell();
            TableCell tc0 = new TableCell();

            tc.Text = i.ToString();
            tc1.Text = myList[i].ToString();

            tc0.Text = "0";

            Row1.Cells.Add(tc1);
            Row1.Width = new Unit(totalargs, UnitType.Percentage);


            TableCell tc3 = createTablecelldropLookup(counterfn);
            Row1.Cells.Add(tc3);

            tc0.Width = new Unit(totalargs, UnitType.Percentage);
            Row1.Cells.Add(tc0);

            tblParamters.Rows.Add(Row1);
            counterfn = counterfn + 1;
        }
        hfParamterCount.Value = Convert.ToString(myList.Count);
        return;
    }

    /// <summary>
    /// Grid rows come from tfnparameter rows whose tfunction_register_rowid equals refid. Each row
    /// holds a data-method dropdown whose items take their text from tfn_datamethods.fp_value, a
    /// radio button cell, and an empty full-width cell.
    /// </summary>
    void CreateFunctionByExpression_Edit(string fn_exp_id, int refid)
    {
        int counterfn;
        TableCell tc2;

        double totalargs = 100;
        // Load Parameters by Function --> hfParameterCount
        OleDbConnection conn1 = new OleDbConnection();
        conn1.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
        conn1.Open();

        String mySqlDataMethod = "SELECT * FROM tfn_datamethods ";

        OleDbDataAdapter loaderDataMethod = new OleDbDataAdapter(mySqlDataMethod, conn1.ConnectionString);
        System.Data.DataTable dtDataMethod = new DataTable();
        loaderDataMethod.Fill(dtDataMethod);

        counterfn = 0;

        // refid is written into the SQL as its decimal text instead of being bound as a ?
        // parameter.
        string mySql = "SELECT id, tfunction_register_rowid, fp_value FROM tfnparameter where tfunction_register_rowid  = " + refid;

        OleDbCommand cmd = new OleDbCommand(mySql, conn1);
        OleDbDataReader rd = cmd.ExecuteReader();
        while (rd.Read())
        {
            TableRow Row1 = new TableRow();
            TableCell tc = new TableCell();
            TableCell tc0 = new TableCell();

            tc2 = new TableCell();

            tc.Text = rd["fp_value"].ToString();
            tc0.Width = new Unit(totalargs, UnitType.Percentage);

            RadioButton rb = new RadioButton();
            rb.Text = "";
            // Radio IDs rdB0, rdB1 and so on use the same naming as createTablecelldropLookupItem.
            rb.ID = "rdB" + counterfn;
            tc2.Controls.Add(rb);
            TableCell tc3 = new TableCell();
            DropDownList dl = new DropDownList();
            dl.EnableViewState = false;
            dl.BackColor = System.Drawing.Color.White;
            dl.ForeColor = System.Drawing.Color.Black;
            dl.BorderColor = System.Drawing.Color.FromArgb(0, 0, 0);
            dl.BorderStyle = BorderStyle.None;
            dl.Font.Name = "Verdana";
            dl.Font.Size = FontUnit.Point(7);
            dl.Width = new Unit(CalWidth(dtDataMethod, 0), UnitType.Pixel);
            dl.AutoPostBack = true;
            foreach (DataRow dr in dtDataMethod.Rows)
            {
                ListItem li = new ListItem();
                li.Text = dr["fp_value"].ToString();
                li.Value = dr["id"].ToString();
                dl.Items.Add(li);
            }

            tc3.Width = new Unit(totalargs, UnitType.Percentage);

            tc3.Controls.Add(dl);

            Row1.Cells.Add(tc3);
            Row1.Cells.Add(tc2);
            Row1.Cells.Add(tc0);

            tblParamters.Rows.Add(Row1);
            counterfn = counterfn + 1;

        }
        hfParamterCount.Value = Convert.ToString(counterfn);

        conn1.Close();
    }

    /// <summary>
    /// Returns a cell holding radio button rdB{count1} and a dropdown of six fixed type names. A
    /// ListItem given only Text uses that text as its Value. CalWidth(null, 0) makes the dropdown
    /// 30 px wide.
    /// </summary>
    protected TableCell createTablecelldropLookupItem(int count1)
    {
        TableCell tc3 = new TableCell();

        RadioButton rb = new RadioButton();
        rb.Text = "";
        rb.ID = "rdB" + count1;
        tc3.Controls.Add(rb);
        DropDownList dl = new DropDownList();
        dl.EnableViewState = false;
        dl.BackColor = System.Drawing.Color.White;
        dl.ForeColor = System.Drawing.Color.Black;
        dl.BorderColor = System.Drawing.Color.FromArgb(0, 0, 0);
        dl.BorderStyle = BorderStyle.None;
        dl.Font.Name = "Verdana";
        dl.Font.Size = FontUnit.Point(7);
        dl.Width = new Unit(CalWidth(null, 0), UnitType.Pixel);
        dl.AutoPostBack = true;
        ListItem li0 = new ListItem();
        li0.Text = "String";
        dl.Items.Add(li0);
        ListItem li1 = new ListItem();
        li1.Text = "Number";
        dl.Items.Add(li1);
        ListItem li2 = new ListItem();
        li2.Text = "DateTime";
        dl.Items.Add(li2);
        ListItem li3 = new ListItem();
        li3.Text = "Yes/No";
        dl.Items.Add(li3);
        ListItem li4 = new ListItem();
        li4.Text = "Lookup";
        dl.Items.Add(li4);
        ListItem li5 = new ListItem();
        li5.Text = "Not Defined";
        dl.Items.Add(li5);
        tc3.Controls.Add(dl);

        return tc3;
    }

    /// <summary>
    /// Estimates pixel width as 7 per character of the longest value in the column plus 30. For
    /// example, a longest text of 10 characters gives 100, and a null or empty table gives 30.
    /// </summary>
    private int CalWidth(DataTable dt, int col)
    {
        int max = 0;
        if (dt != null)
        {
            foreach (DataRow row in dt.Rows)
            {
                if (row[col].ToString().Length > max)
                    max = row[col].ToString().Length;
            }
        }
        return (max * 7) + 30;
    }


    /// <summary>
    /// The redirect follows whether or not updateData wrote anything, so a duplicate-name message
    /// set during the check is never shown.
    /// </summary>
    protected void btnUpdate_ServerClick(object sender, EventArgs e)
    {
        updateData();
        Response.Redirect("AF_functionRegister.aspx");
    }

    /// <summary>
    /// Writes only the validation flag (inlined as 1 or 0), the description and the modify fields,
    /// for the id held in p_function_register_id. Bound values are in ? order: description,
    /// modifyBy, id.
    /// </summary>
    private void updateData()
    {
        if (CheckDupFunctionName() == false)
        {
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            conn.Open();
            String mySql = "UPDATE tfunction_register set fr_isValidation = " + (p_function_register_fr_isValidation.Checked == true ? 1 : 0) + ", fr_desc = N_FQ(?), modifyDate = NOW(), modifyBy = ? where id = ?";
            OleDbCommand cmd = new OleDbCommand(mySql, conn);
            cmd.Parameters.AddWithValue("@fr_desc", p_function_register_fr_desc.Text);
            cmd.Parameters.AddWithValue("@modifyBy", Session["current-user"].ToString());
            cmd.Parameters.AddWithValue("@id", p_function_register_id.Text);
            cmd.ExecuteNonQuery();
            conn.Close();
        }
    }
    /// <summary>
    /// "Expression" shows and reloads the expression list, and "Function" hides it. Any other value
    /// leaves the list's visibility unchanged.
    /// </summary>
    protected void p_function_register_ft_type_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (p_function_register_ft_type.SelectedValue == "Expression")
        {
            p_function_register_fr_selected_fnExp.Enabled = true;
            lblAvaliable.Visible = true;
            p_function_register_fr_selected_fnExp.Visible = true;
            LoadExpressions();
            return;
        }


        if (p_function_register_ft_type.SelectedValue == "Function")
        {
            p_function_register_fr_selected_fnExp.Enabled = false;
            lblAvaliable.Visible = false;
            p_function_register_fr_selected_fnExp.Visible = false;
            return;
        }
    }

    /// <summary>
    /// Chooses the query from the session: user "1" sees every expression, other users see their
    /// owner's expressions, and the special company sees owner 1. Only the second query has a ?
    /// marker, and the parameter check below matches exactly that case.
    /// </summary>
    void LoadExpressions()
    {
        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
        conn.Open();
        String mySql = "";
        if (Session["account-user-row-id"].ToString() == "1")
        {
            mySql = "SELECT * FROM tfunction_register"
                                + " WHERE ft_type= 'Expression' Order by tcus_owner_rowid,fr_name";
        }
        else
        {
            if (Session["account-company"].ToString() != "ONC")
            {
                mySql = "SELECT * FROM tfunction_register"
                                + " WHERE tcus_owner_rowid = ? and ft_type= 'Expression' Order by tcus_owner_rowid,fr_name";
            }
            else
            {
                mySql = "SELECT * FROM tfunction_register"
                                + " WHERE tcus_owner_rowid = 1 and ft_type= 'Expression' Order by tcus_owner_rowid,fr_name";
            }
        }

        OleDbCommand cmd = new OleDbCommand(mySql, conn);
        if (Session["account-user-row-id"].ToString() != "1" && Session["account-company"].ToString() != "ONC")
        {
            cmd.Parameters.AddWithValue("@owner", p_function_register_owner_id.Value);
        }
        OleDbDataReader rd = cmd.ExecuteReader();
        if (p_function_register_fr_selected_fnExp.Items.Count > 0)
        {
            // Items are removed from the end so the indexes of the items not yet removed stay
            // valid.
            for (int i = p_function_register_fr_selected_fnExp.Items.Count - 1; i >= 0; i += -1)
                p_function_register_fr_selected_fnExp.Items.RemoveAt(i);
        }
        int counter = 0;
        while (rd.Read())
        {
            // For user "1", each item's text gets a parenthesised suffix: the owner row id, or the
            // company code when the company is the special one. The value is always the register
            // id.
            if (Session["account-user-row-id"].ToString() == "1" && Session["account-company"].ToString() != "ONC")
            {
                p_function_register_fr_selected_fnExp.Items.Add(new ListItem(rd["fr_name"].ToString() + " (" + rd["tcus_owner_rowid"].ToString() + ")", rd["id"].ToString()));
            }
            else if (Session["account-user-row-id"].ToString() == "1" && Session["account-company"].ToString() == "ONC")
            {
                p_function_register_fr_selected_fnExp.Items.Add(new ListItem(rd["fr_name"].ToString() + " (ONC)", rd["id"].ToString()));
            }
            else
            {
                p_function_register_fr_selected_fnExp.Items.Add(new ListItem(rd["fr_name"].ToString(), rd["id"].ToString()));

            }
            counter = counter + 1;
            // The count is tested after each item is added, so at most 21 expressions are listed.
            // For example, 30 matching rows give the first 21 in owner-then-name order.
            if (counter == 21)
            {
                break;
            }
        }
        conn.Close();
    }
}
