/*
 * Builds the HTML table rows that the page's child grid, event grid and wizard list render, plus
 * the postback handler that refills one drop-down when another changes. GetRow walks each column
 * of a data row and looks up a control descriptor in dtaPageCtrl by column name. From that
 * descriptor it emits a TextBox, CheckBox or DropDownList, then adds a delete button. Its
 * drop-down branches share locals across columns: a page_event column sets
 * page_event_advanced_type and an event_type column sets event_type, and the later event_type,
 * event_function and event_ass_cont columns read them, so column order in dtaData matters.
 * GetRowWizard instead shows labels and hidden fields driven by controlarr.
 * ddlchildObj_SelectedIndexChanged finds its target drop-down by rebuilding the ID scheme GetRow
 * used, with selvalue carried in SkinID.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;
using System.Collections.Generic;

public partial class app_frame_Default2 : System.Web.UI.Page
{
    /// <summary>
    /// Returns one row whose cells hold a control per dtaData column plus a trailing delete button.
    /// It also appends a pg_af_row_id descriptor to the caller's dtaPageCtrl on every call. Control
    /// IDs combine selvalue, an "_event_" or "_child_" infix, the attribute id and the row index i,
    /// so postback code can rebuild them.
    /// </summary>
    private HtmlTableRow GetRow(DataTable dtaData, DataTable dtaPageCtrl, string selvalue, int i, DataRow row, Boolean bln_pageevent)
    {
        // Create the controls and add it to the table.
        database = new HDDatabase();
        HtmlTableCell tc;
        HtmlTableRow tr;
        DataRow newrow;
        string sql = "";
        string event_type = "";
        string control_name = "";
        string control_type = "";
        string control_bind_id = "";
        string page_event_advanced_type = "";
        string bind_table;
        string bind_parameter;
        string bind_value;
        string bind_text;
        System.Web.UI.WebControls.TextBox TB = new System.Web.UI.WebControls.TextBox();
        ScreenReader SR = new ScreenReader();
        tr = new HtmlTableRow();
        tc = new HtmlTableCell();
        tr.Align = "left";

        // Copies the first af_row_id descriptor into a new row so that a data column named
        // pg_af_row_id also finds a descriptor at the lookup below. With no af_row_id row,
        // drows[0] throws IndexOutOfRangeException.
        DataRow[] drows = dtaPageCtrl.Select("control_id = 'af_row_id'");
        newrow = dtaPageCtrl.NewRow();

        foreach( DataColumn dc in dtaPageCtrl.Columns)
        {  
            newrow[dc] = drows[0][dc.ColumnName];   
        }

        // The row is added before it is renamed, so Rows.Count-1 on the next lines addresses
        // exactly this new row. Repeated calls add further copies; the lookup below only uses the
        // first match.
        dtaPageCtrl.Rows.Add(newrow);
		dtaPageCtrl.Rows[dtaPageCtrl.Rows.Count-1]["control_id"] = "pg_af_row_id";
        dtaPageCtrl.Rows[dtaPageCtrl.Rows.Count-1]["control_name"] = "pg_af_row_id";
        dtaPageCtrl.Rows[dtaPageCtrl.Rows.Count-1]["control_attrib_id"] = "pg_af_row_id";
        
            foreach (DataColumn dc2 in dtaData.Columns)
            {
                // Each data column is matched to its descriptor through control_Name. Columns with
                // no descriptor fall through to the plain CheckBox branch at the end of the loop.
                DataRow[] drow = dtaPageCtrl.Select("control_Name='" + dc2.ColumnName + "'");

                if (drow.Length > 0)
                {
                    // Event rows use the "_event_" infix and every other column uses "_child_".
                    // For example, selvalue "pg1", attribute "control_seq" and i 3 give
                    // "pg1_child_control_seq_3".
                    if (bln_pageevent)//Check if it is an event row
                    {
                        control_name = selvalue + "_event_" + drow[0]["control_attrib_id"].ToString() + "_" + i;
                    }
                    else if(dc2.ColumnName == "pg_af_row_id")
                    {
                        control_name = selvalue + "_child_" + drow[0]["control_attrib_id"].ToString() + "_" + i;
                    }
                    else
                    {
                        control_name = selvalue + "_child_" + drow[0]["control_attrib_id"].ToString() + "_" + i;
                    }

                    control_type = drow[0]["control_html"].ToString();
                    control_bind_id = drow[0]["control_bind_id"].ToString();

                    // DA, DT and TB all render as a TextBox, CB as a CheckBox and DD as a
                    // DropDownList. Any other control_html value adds no cell, so the row then has
                    // fewer cells than dtaData has columns.
                    switch (control_type.ToUpper())
                    {
                        case "DA":
                        case "DT":
                        case "TB":
                            TB = new System.Web.UI.WebControls.TextBox();
                            TB.ID = control_name;
                            TB.EnableViewState = true;
                            TB.CssClass = "controlfont";
                            // An empty stored value leaves the box blank instead of assigning an
                            // empty string.
                            if (row[dc2.ColumnName].ToString() != "")
                            {
                                TB.Text = row[dc2.ColumnName].ToString();
                            }

                            // Sequence fields get a narrow 50-pixel box; every other text field is
                            // 80 pixels wide.
                            if (drow[0]["control_attrib_id"].ToString() == "control_seq" || drow[0]["control_attrib_id"].ToString() == "event_sequence")
                            {
                                TB.Width = 50;
                            }
                            else
                            {
                                TB.Width = 80;
                            }

                            // Row id columns are always hidden. If dtaData holds a single row and
                            // the id is still blank, a value from SR.getHashKey() is filled in.
                            // With more rows, the stored value is re-assigned as is.
                            if (drow[0]["control_attrib_id"].ToString().ToLower() == "af_row_id" || drow[0]["control_attrib_id"].ToString().ToLower() == "pg_af_row_id")
                            {
                                if (dtaData.Rows.Count == 1)
                                {
                                    if (TB.Text.Trim() == "")
                                    {
                                        TB.Text = SR.getHashKey();
                                    }
                                }
                                else
                                {
                                    //Existing Row
                                    TB.Text = row[dc2.ColumnName].ToString();
                                }
                                TB.Visible = false;
                            }

                            // Any attribute that checkInArrayList reports with the false flag is
                            // rendered but hidden.
                            if (checkInArrayList(false, drow[0]["control_attrib_id"].ToString().ToLower()))
                            {
                                TB.Visible = false;
                            }

                            // object_id is hidden, and its stored value is replaced by
                            // obj_rowkey.Value, so every row carries the current object's key.
                            if (drow[0]["control_attrib_id"].ToString().ToLower() == "object_id")
                            {
                                TB.Visible = false;
                                TB.Text = obj_rowkey.Value;
                            }

                            // page_id is hidden and forced to selvalue, which ties the row to the
                            // page being edited.
                            if (drow[0]["control_attrib_id"].ToString().ToLower() == "page_id")
                            {
                                TB.Visible = false;
                                TB.Text = selvalue;
                            }

                            tc = new HtmlTableCell();
                            tc.Controls.Add(TB);
                            tr.Controls.Add(tc);
                            break;
                        case "CB":
                            System.Web.UI.WebControls.CheckBox CB = new System.Web.UI.WebControls.CheckBox();								
                            CB.ID = control_name;
                            // Boolean.Parse accepts only "True" or "False" (case-insensitive). Any
                            // other non-empty text throws FormatException and stops the row build.
                            if (row[dc2.ColumnName].ToString() != "") {
                                CB.Checked = Boolean.Parse(row[dc2.ColumnName].ToString());
                            }

                            tc = new HtmlTableCell();
                            tc.Controls.Add(CB);
                            tr.Controls.Add(tc);
                            break;
                        case "DD":
                            bind_parameter = "";
                            bind_value = "";
                            bind_text = "";
                            bind_table = "";

                            sql = "";

                            System.Web.UI.WebControls.DropDownList DDL = new System.Web.UI.WebControls.DropDownList();
                            // The bind lookup and the stored-value selection run only when the
                            // descriptor has a bind id. The object_id, master_obj, display_att,
                            // event_type, event_function and event_ass_cont branches below run
                            // either way.
                            if (control_bind_id.Trim() != "")
                            {
                                // display_att skips the bind table here because its items come
                                // from the selected master object further down.
                                if (drow[0]["control_attrib_id"].ToString().ToLower() == "display_att")
                                {
                                }
                                else
                                {
                                    // Four separate sy_bnd lookups by bind_id supply the table,
                                    // the optional filter, the value column and the text column.
                                    bind_table = database.GetColumnValue("sy_bnd", "bind_table", "bind_id = " + control_bind_id);
                                    bind_parameter = database.GetColumnValue("sy_bnd", "bind_parameter", "bind_id = " + control_bind_id);
                                    bind_value = database.GetColumnValue("sy_bnd", "bind_value", "bind_id = " + control_bind_id);
                                    bind_text = database.GetColumnValue("sy_bnd", "bind_text", "bind_id = " + control_bind_id);

                                    // With bind_text "name", bind_value "id", bind_table "t" and
                                    // bind_parameter "active=1", the query becomes "Select name as
                                    // Field ,id as Value from t where active=1 order by name".
                                    sql = "Select " + bind_text + " as Field ," + bind_value + " as Value from " + bind_table;
                                    if (bind_parameter != "")
                                    {
                                        sql = sql + " where " + bind_parameter;
                                    }
                                    sql = sql + " order by " + bind_text;

                                    if (checkInArrayList(false, drow[0]["control_attrib_id"].ToString().ToLower()))
                                    {
                                        DDL.Visible = false;
                                    }

                                    if (drow[0]["control_attrib_id"].ToString().ToLower() == "master_obj")
                                    {
                                        // For master_obj only, the finished query passes through
                                        // applysecurity before it runs.
                                        sql = applysecurity(sql);
                                    }

                                    DDL.DataSource = database.GetDataTable(sql);
                                    DDL.DataTextField = "Field";
                                    DDL.DataValueField = "Value";
                                    DDL.DataBind();
                                    // A blank item is appended after the bound items, so an empty
                                    // stored value can be selected just below.
                                    DDL.Items.Add("");
                                }

                                if (row[dc2.ColumnName].ToString() != "")
                                {
                                    DDL.SelectedValue = row[dc2.ColumnName].ToString();
                                }
                                else
                                {
                                    DDL.SelectedValue = "";
                                }

                                // page_id is hidden and selected to selvalue, which overrides the
                                // stored value chosen above.
                                if (drow[0]["control_attrib_id"].ToString().ToLower() == "page_id")
                                {
                                    DDL.Visible = false;
                                    DDL.SelectedValue = selvalue;
                                }

                                // page_event posts back to ddlObj_SelectedIndexChanged. SkinID
                                // carries selvalue for the handler. The selected value is kept so
                                // that the event_type column later in the same row can prune its
                                // options.
                                if (drow[0]["control_attrib_id"].ToString().ToLower() == "page_event")
                                {
                                    DDL.AutoPostBack = true;
                                    DDL.SelectedIndexChanged += new EventHandler(ddlObj_SelectedIndexChanged);
                                    DDL.SkinID = selvalue;
                                    page_event_advanced_type = DDL.SelectedValue;

                                }
                            }

                            // In non-event rows, object_id lists every sy_obj row and
                            // hidden-selects obj_rowkey.Value. This fills the list even without a
                            // bind id.
                            if (!bln_pageevent && drow[0]["control_attrib_id"].ToString().ToLower() == "object_id")
                            {
                                DDL.DataSource = database.GetDataTable("Select af_row_id as Value,object_id as Field from sy_obj order by object_id");
                                DDL.DataTextField = "Field";
                                DDL.DataValueField = "Value";
                                DDL.DataBind();
                                DDL.Items.Add("");
                                DDL.Visible = false;
                                DDL.SelectedValue = obj_rowkey.Value;
                            }

                            // master_obj posts back to ddlchildObj_SelectedIndexChanged, which
                            // refills the display_att list in the same row. The handler reads
                            // selvalue from SkinID.
                            if (drow[0]["control_attrib_id"].ToString().ToLower() == "master_obj")
                            {
                                DDL.AutoPostBack = true;
                                DDL.SelectedIndexChanged += new EventHandler(ddlchildObj_SelectedIndexChanged);
                                DDL.SkinID = selvalue;
                            }

                            if (drow[0]["control_attrib_id"].ToString().ToLower() == "display_att")
                            {
                                // Lists the attributes of the object named in the row's "Master
                                // Object" column, with single quotes doubled for the SQL literal.
                                // dtaData must have that column, or the DataRow indexer throws.
                                // Here the list is ordered by attrib_id, while the change handler
                                // orders by attrib_name.
                                DataTable dtx = database.GetDataTable("Select A.attrib_name as var_name ,A.attrib_id as var_id from sy_obj_att A inner join sy_obj B on A.object_id = B.af_row_id where B.object_id = '" + row["Master Object"].ToString().Replace("'", "''") + "' order by A.attrib_id");

                                foreach (DataRow dRow in dtx.Rows)
                                {
                                    // Attributes reported by checkInArrayList with the false flag
                                    // are left out of the list.
                                    if (!checkInArrayList(false, dRow["var_id"].ToString().ToLower()))
                                    {
                                        DDL.Items.Add(new ListItem(dRow["var_name"].ToString(), dRow["var_id"].ToString()));
                                    }
                                }
                                dtx = null;
                                DDL.SelectedValue = row[dc2.ColumnName].ToString();
                            }

                            // event_type stores its lowered selection in the method-level
                            // event_type, which the event_function and event_ass_cont columns read
                            // later in the same call. A page_event value of "pl" drops the "v"
                            // option, and "pas" or "pau" drops "av".
                            if (drow[0]["control_attrib_id"].ToString().ToLower() == "event_type")
                            {
                                DDL.AutoPostBack = true;
                                DDL.SelectedIndexChanged += new EventHandler(ddlObj_SelectedIndexChanged);
                                DDL.SkinID = selvalue;
                                event_type = DDL.SelectedValue.ToLower();

                                if (page_event_advanced_type.ToLower() == "pl")
                                {
                                    DDL.Items.Remove(DDL.Items.FindByValue("v"));
                                }
                                else
                                {
                                    if (page_event_advanced_type.ToLower() == "pas" || page_event_advanced_type.ToLower() == "pau")
                                    {
                                        DDL.Items.Remove(DDL.Items.FindByValue("av"));
                                    }
                                    DDL.Enabled = true;
                                }
                            }

                            // The item source depends on event_type: "a" lists all registered
                            // functions, "av" lists page controls, sy_var entries and sy_acr
                            // members, "v" lists validation functions, and "ad" lists
                            // sy_page_events_advanced. Any other value leaves dtevt as an empty
                            // new table, so only bound items remain.
                            if (drow[0]["control_attrib_id"].ToString().ToLower() == "event_function")
                            {
                                DDL.AutoPostBack = true;

                                DataTable dtevt = new DataTable();
                                if (event_type == "a")
                                {
                                    dtevt = database.GetDataTable("Select distinct fr_name as FN_Name,id as FN_id from my_function_register");
                                }
                                else if (event_type == "av")
                                {
                                    DDL.DataTextField = "FN_Name";
                                    DDL.DataValueField = "FN_id";
                                    //List all Page variable
                                    foreach (DataRow dRow in dsePageInputInfo.Tables["p_pg_ctr"].Rows)
                                    {
                                        // Page controls are offered as "[obj.control]". For
                                        // example, obj_id "O1" and control "txt_name" give
                                        // "[O1.txt_name]".
                                        if (!checkInArrayList(false, dRow["control_id"].ToString().ToLower()))
                                        {
                                            DDL.Items.Add(new ListItem(dRow["control_id"].ToString(), "[" + obj_id.Value + "." + dRow["control_id"].ToString() + "]"));
                                        }
                                    }
                                    dtevt = database.GetDataTable("Select distinct sy_var_name as FN_Name,sy_var_name as FN_id from sy_var");
                                    foreach (DataRow dRow in dtevt.Rows)
                                    {
                                        // sy_var names are wrapped as "{!name}" in both the text
                                        // and the value.
                                        DDL.Items.Add(new ListItem("{!" + dRow["FN_Name"].ToString() + "}", "{!" + dRow["FN_id"].ToString() + "}"));
                                    }
                                    dtevt = null;
                                    dtevt = database.GetDataTable("Select distinct mem_name as FN_Name,mem_id as FN_id from sy_acr_mem inner join sy_acr on sy_acr.af_row_id = sy_acr_mem.acr_id where sy_acr.acr_id = '25'");
                                    foreach (DataRow dRow in dtevt.Rows)
                                    {
                                        DDL.Items.Add(new ListItem(dRow["FN_Name"].ToString(), dRow["FN_id"].ToString()));
                                    }
                                    dtevt = null;
                                }
                                else if (event_type == "v")
                                {
                                    dtevt = database.GetDataTable("Select fr_name as FN_Name,id as FN_id from my_function_register where fr_isValidation = 1 and ft_type='Function'");
                                }
                                else if (event_type == "ad")
                                {
                                    dtevt = database.GetDataTable("Select function_name as FN_Name,af_row_id as FN_id from sy_page_events_advanced");
                                }

                                // The "av" case has already added its own items, so only the other
                                // event types copy dtevt rows here.
                                if (event_type != "av")
                                {
                                    DDL.DataTextField = "FN_Name";
                                    DDL.DataValueField = "FN_id";
                                    foreach (DataRow dRow in dtevt.Rows)
                                    {
                                        DDL.Items.Add(new ListItem(dRow["FN_Name"].ToString(), dRow["FN_id"].ToString()));
                                    }
                                    dtevt = null;
                                }

                                DDL.Enabled = true;

                                // The stored value is selected again after the items above are
                                // added, because those items did not exist when the earlier
                                // selection ran.
                                if (row[dc2.ColumnName].ToString().Length > 0)
                                {
                                    DDL.SelectedValue = row[dc2.ColumnName].ToString();
                                }
                            }

                            // Most drop-downs are 150 pixels wide; event_ass_cont widens to 250
                            // below.
                            DDL.Width = 150;
                            if (drow[0]["control_attrib_id"].ToString().ToLower() == "event_ass_cont")
                            {
                                // For validation ("v") and advanced ("ad") events the list is
                                // emptied and disabled. Any other event type lists the page
                                // controls as "[obj].[control]".
                                if (event_type == "v" || event_type == "ad")//Validation or Advanced
                                {
                                    DDL.Items.Clear();
                                    DDL.Enabled = false;
                                }
                                else
                                {
                                    foreach (DataRow dRow in dsePageInputInfo.Tables["p_pg_ctr"].Rows)
                                    {
                                        if (!checkInArrayList(false, dRow["control_id"].ToString().ToLower()))
                                        {                                            
                                            DDL.Items.Add(new ListItem(dRow["control_id"].ToString(), "[" + obj_id.Value + "].[" + dRow["control_id"].ToString() + "]"));
                                        }
                                    }

                                    // Replaces everything up to the first ']' in the stored value
                                    // with the current object. For example, "[X].[txt]" with
                                    // obj_id "O1" becomes "[O1].[txt]". With no ']', IndexOf
                                    // returns -1 and the whole value is kept, so "abc" becomes
                                    // "[O1]abc".
                                    DDL.SelectedValue = "[" + obj_id.Value + "]" + row[dc2.ColumnName].ToString().Substring(row[dc2.ColumnName].ToString().IndexOf(']') + 1);
                                    DDL.Enabled = true;
                                }
                                DDL.Width = 250;
                            }

                            // The ID is assigned only after all branches finish, using the name
                            // built at the top of this column's iteration.
                            DDL.ID = control_name;
                            DDL.CssClass = "controlfont";
                            tc = new HtmlTableCell();
                            tc.Controls.Add(DDL);
                            tr.Controls.Add(tc);
                            break;
                    }

                }
                else
                {
                    // A column without a descriptor becomes a CheckBox named from the raw column
                    // name, e.g. "pg1_event_flag_2" in an event row. The same Boolean.Parse rule
                    // applies.
                    System.Web.UI.WebControls.CheckBox CB = new System.Web.UI.WebControls.CheckBox();								
                if (bln_pageevent)
                    {
                        control_name = selvalue + "_event_" + dc2.ColumnName + "_" + i;
                    }
                    else
                    {
                        control_name = selvalue + "_child_" + dc2.ColumnName + "_" + i;
                    }                   
                    CB.ID = control_name;
                    if (row[dc2.ColumnName].ToString() != "")
                    {
                        CB.Checked = Boolean.Parse(row[dc2.ColumnName].ToString());
                    }

                    tc = new HtmlTableCell();
                    tc.Controls.Add(CB);
                    tr.Controls.Add(tc);
                }
        }

        //Add in the remove row button
        System.Web.UI.WebControls.ImageButton btn = new System.Web.UI.WebControls.ImageButton();
        btn.Font.Size = FontUnit.Point(8);
        btn.ImageUrl = "images/delete.gif";
        btn.ToolTip = "Delete";
        // Event rows get ID selvalue+"_Event"+i and call RemoveEventRow; child rows get
        // selvalue+"_"+i and call RemoveChildRow. Both also post back to tblremovebtn_Click, with
        // selvalue JavaScript-string-encoded inside the script.
        if (bln_pageevent)
        {
            btn.ID = selvalue + "_Event" + i;
            btn.OnClientClick = "javascript:RemoveEventRow('" + HttpUtility.JavaScriptStringEncode(selvalue) + "','" + i + "');";
            btn.Click += new System.Web.UI.ImageClickEventHandler(tblremovebtn_Click);
        }
        else
        {
            btn.ID = selvalue + "_" + i;
            btn.OnClientClick = "javascript:RemoveChildRow('" + HttpUtility.JavaScriptStringEncode(selvalue) + "','" + i + "');";
            btn.Click += new System.Web.UI.ImageClickEventHandler(tblremovebtn_Click);
        }
        
        // With a single data row, the button shows only when the second column (index 1) holds
        // text. This reads row[1], so dtaData needs at least two columns. With more rows the
        // default visibility is kept.
        if (dtaData.Rows.Count == 1)
        {
            if (row[1].ToString().Length > 0)
            {
                btn.Visible = true;
            }
            else
            {
                btn.Visible = false;
            }
        }

        tc = new HtmlTableCell();
        tc.Controls.Add(btn);
        tr.Controls.Add(tc);

        return tr;
    }

    /// <summary>
    /// Builds a read-only summary row: label cells for the first controlarr column, object type,
    /// data type and size, then one cell of hidden fields holding every controlarr value, then Edit
    /// and Delete buttons. Each controlarr entry's second slot names the data column it reads.
    /// </summary>
    private HtmlTableRow GetRowWizard(DataTable dtaData, DataTable dtaPageCtrl, string selvalue, int i, DataRow row, Boolean bln_pageevent)
    {
        // Create the controls and add it to the table. 
        database = new HDDatabase();
        HtmlTableCell tc;
        HtmlTableRow tr = new HtmlTableRow();

        //Create Table Cell
        tc = new HtmlTableCell();

        //Create Label
        System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
        // Label IDs join selvalue, a fixed tag and i with no separator, e.g. "pg1lbl_control2".
        lbl.ID = selvalue + "lbl_control" + i;
        tc.NoWrap = true;
        tc.Controls.Add(lbl);
        tr.Controls.Add(tc);

        //Create Table Cell
        tc = new HtmlTableCell();

        //Create Label
        System.Web.UI.WebControls.Label lbl_objecttype = new System.Web.UI.WebControls.Label();
        lbl_objecttype.ID = selvalue + "lbl_objecttype" + i;

        tc.Controls.Add(lbl_objecttype);
        tr.Controls.Add(tc);

        //Create Table Cell
        tc = new HtmlTableCell();

        //Create Label
        System.Web.UI.WebControls.Label lbl_datatype = new System.Web.UI.WebControls.Label();
        lbl_datatype.ID = selvalue + "lbl_datatype" + i;

        tc.Controls.Add(lbl_datatype);
        tr.Controls.Add(tc);

        //Create Table Cell
        tc = new HtmlTableCell();

        //Create Label
        System.Web.UI.WebControls.Label lbl_size = new System.Web.UI.WebControls.Label();
        lbl_size.ID = selvalue + "lbl_size" + i;

        tc.Controls.Add(lbl_size);
        tr.Controls.Add(tc);

        tc = new HtmlTableCell();
        // Walks every controlarr entry. Entry 0 fills the first label, and the entries named
        // dd_typeobject, dd_datatype and txt_size fill their matching labels.
        for (int j = 0; j <= controlarr.GetUpperBound(0); j++)
        { 
            if (j == 0)
            {
                lbl.Text = row[controlarr[j, 1].ToString()].ToString();
                lbl.Width = 100;
            }

            if (controlarr[j, 1].ToString() == "dd_typeobject")
            {
                lbl_objecttype.Text = row[controlarr[j, 1].ToString()].ToString();
                lbl_objecttype.Width = 100;
            }

            if (controlarr[j, 1].ToString() == "dd_datatype")
            {
                lbl_datatype.Text = row[controlarr[j, 1].ToString()].ToString();
                lbl_datatype.Width = 100;
            }

            if (controlarr[j, 1].ToString() == "txt_size")
            {
                lbl_size.Text = row[controlarr[j, 1].ToString()].ToString();
                lbl_size.Width = 100;
            }

            //Create Hidden Field
            System.Web.UI.WebControls.HiddenField hf = new System.Web.UI.WebControls.HiddenField();
            // Hidden field IDs follow the same no-separator pattern, e.g. selvalue "pg1", column
            // "txt_size" and i 2 give "pg1txt_size2". EditRowValue and RemoveRowValue receive the
            // same selvalue and i.
            hf.ID = selvalue + controlarr[j, 1].ToString() + i;
            hf.Value = row[controlarr[j, 1].ToString()].ToString();

            // If any column's lowered value is reported by checkInArrayList with the true flag,
            // the whole row is hidden, although its fields are still added.
            if (checkInArrayList(true,row[controlarr[j, 1].ToString()].ToString().ToLower()))
            {
                tr.Visible = false;
            }

            tc.Controls.Add(hf);
        }

        tr.Controls.Add(tc);

        tc = new HtmlTableCell();

        //Add in buttons
        System.Web.UI.WebControls.ImageButton btnEdit = new System.Web.UI.WebControls.ImageButton();
        btnEdit.ID = "add" + selvalue + "_" + i;
        btnEdit.ImageUrl = "images/edit_wizard.gif";
        btnEdit.ToolTip = "Edit";
        // The Edit script ends with "return false", which stops the image button from submitting
        // the form, so editing stays on the client.
        btnEdit.Attributes.Add("onclick", "EditRowValue('" + HttpUtility.JavaScriptStringEncode(selvalue) + "','" + i + "');return false;");

        tc.Width = "25px";
        tc.Controls.Add(btnEdit);
        tr.Controls.Add(tc);

        tc = new HtmlTableCell();
        System.Web.UI.WebControls.ImageButton btnRemove = new System.Web.UI.WebControls.ImageButton();
        btnRemove.ID = "remove_" + selvalue + "_" + i;
        btnRemove.ImageUrl = "images/delete.gif";
        btnRemove.ToolTip = "Delete";
        // The Remove script has no "return false", so after RemoveRowValue runs the click can
        // still post back to tblremovebtn_Click.
        btnRemove.Attributes.Add("onclick", "RemoveRowValue('" + HttpUtility.JavaScriptStringEncode(selvalue) + "','" + i + "')");
        btnRemove.Click += new System.Web.UI.ImageClickEventHandler(tblremovebtn_Click);

        tc.Width = "25px";
        tc.Controls.Add(btnRemove);
        tr.Controls.Add(tc);

        return tr;
    }

    /// <summary>
    /// Runs when a master_obj drop-down changes and refills the display_att list in the same grid
    /// row. It uses the database field, which GetRow and GetRowWizard assign.
    /// </summary>
    private void ddlchildObj_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        System.Web.UI.WebControls.DropDownList Source = (System.Web.UI.WebControls.DropDownList)sender;
        // Rebuilds the target ID from SkinID (selvalue) and the text after the source ID's last
        // underscore. For example, "pg1_child_master_obj_4" yields "pg1_child_display_att_4".
        System.Web.UI.WebControls.DropDownList DD = (System.Web.UI.WebControls.DropDownList)dynamicDisplay.FindControl(frmObj.Controls, Source.SkinID + "_child_display_att_" + Source.ID.Substring(Source.ID.LastIndexOf("_") + 1));
        DD.Items.Clear();
        DataTable dtx;
        // Same attribute query as GetRow's display_att branch, but keyed by the newly selected
        // object, ordered by attrib_name and without the trailing blank item.
        dtx = database.GetDataTable("Select  A.attrib_name as var_name ,A.attrib_id as var_id from sy_obj_att A inner join sy_obj B on A.object_id = B.af_row_id where B.object_id = '" + Source.SelectedValue.Replace("'", "''") + "' order by A.attrib_name");
        foreach (DataRow dRow in dtx.Rows)
        {
            if (!checkInArrayList(false, dRow["var_id"].ToString().ToLower()))
            {
                DD.Items.Add(new ListItem(dRow["var_name"].ToString(), dRow["var_id"].ToString()));
            }
        }
        dtx = null;
        // GetPageChildRows runs after the list is refilled.
        GetPageChildRows();
    }
}
