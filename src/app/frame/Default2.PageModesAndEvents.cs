/*
 * Loads and rebuilds the page-set wizard's steps for page modes and page events.
 * LoadWizardPageModeValues reads the saved tree-view ('TV') and category-view ('CV') settings for
 * the page set in ps_rowkey into checkboxes and hidden fields. LoadWizardPageModes then refills
 * the three field dropdowns from the p_pg_ctr controls and reselects a value in each.
 * LoadWizardPageEvents rebuilds the event grid inside tblDynamicEvent, one block per item in
 * SelChildPage, using row and delete counts posted back from hidden fields. The
 * GlobalValues.loadpagemodewizard and loadeventwizard flags are set true at the end of a load, so
 * later calls keep the user's current values instead of reloading saved ones.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;

public partial class app_frame_Default2 : System.Web.UI.Page
{
    #region---------WIZARD---------

    #region -----Page Modes-----
    /// <summary>
    /// Runs two similar queries joining each mode to its field rows, one for 'TV' and one for 'CV'.
    /// Single quotes in the page-set key are doubled before they are placed in the SQL literal.
    /// </summary>
    private void LoadWizardPageModeValues()
    {
        database = new HDDatabase();
        string strsql = "";
        DataTable dtpagemodes;
        strsql = "select spm.af_row_id , spm.mode , spmf.field ,spmf.field_type,spmf.af_row_id as modefieldsrowid from sy_pgs_mode spm inner join sy_pgs_mode_fields spmf on" +
                " spm.af_row_id = spmf.mode_id where spm.pageset_id = '" + ps_rowkey.Value.Replace("'", "''") + "' and spm.mode = 'TV'";
        dtpagemodes = database.GetDataTable(strsql);
        // If no 'TV' rows are found, the tree-view checkbox and dropdowns are left unchanged.
        if (dtpagemodes.Rows.Count > 0)
        {
            DataRow[] drtvvalues = dtpagemodes.Select("mode = 'TV'");
            if (drtvvalues.Length > 0)
            {
                chkModeValue.Checked = true;
                foreach (DataRow row in drtvvalues)
                {
                    // A 'TV' mode row holds one field of each node type. Its own row id goes to
                    // hdnParentField or hdnChildField, and the chosen control name goes to the
                    // matching value field.
                    if (row["field_type"].ToString() == "PARENT_NODE")
                    {
                        hdnParentField.Value = row["modefieldsrowid"].ToString();
                        // An empty field value leaves any earlier hidden value in place, unlike
                        // the 'CV' branch below, which copies even an empty value.
                        if (row["field"].ToString() != "")
                        {
                            hdnParentFieldValue.Value = row["field"].ToString();
                        }

                        ddlParentField.Enabled = true;
                    }
                    else if (row["field_type"].ToString() == "CHILD_NODE")
                    {
                        hdnChildField.Value = row["modefieldsrowid"].ToString();
                        if (row["field"].ToString() != "")
                        {
                            hdnChildFieldValue.Value = row["field"].ToString();
                        }
                        ddlChildField.Enabled = true;
                    }
                }
            }
        }

        strsql = "select spm.af_row_id , spm.mode , spmf.field ,spmf.field_type,spmf.af_row_id as modefieldsrowid from sy_pgs_mode spm inner join sy_pgs_mode_fields spmf on" +
               " spm.af_row_id = spmf.mode_id where spm.pageset_id = '" + ps_rowkey.Value.Replace("'", "''") + "' and spm.mode = 'CV'";
        dtpagemodes = database.GetDataTable(strsql);
        if (dtpagemodes.Rows.Count > 0)
        {
            DataRow[] drcvvalues = dtpagemodes.Select("mode = 'CV'");
            if (drcvvalues.Length > 0)
            {
                chkCategoryValue.Checked = true;
                foreach (DataRow row in drcvvalues)
                {
                    // Only field rows of type 'GROUPING' are read for category view; any other
                    // field type under 'CV' is ignored.
                    if (row["field_type"].ToString() == "GROUPING")
                    {
                        hdnCategoryField.Value = row["modefieldsrowid"].ToString();
                        hdnCategoryFieldValue.Value = row["field"].ToString();
                        ddlCategoryField.Enabled = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only the key "ALL" has an effect: it clears and disables both modes and wires the
    /// client-side onclick scripts that enable the dropdowns. Any other key does nothing.
    /// </summary>
    private void disableTreeandCategoryview(string key)
    {
        switch (key.ToString())
        {
            case "ALL":
                ddlParentField.Enabled = false;
                ddlChildField.Enabled = false;
                chkModeValue.Checked = false;
                chkCategoryValue.Checked = false;
                ddlCategoryField.Enabled = false;
                chkModeValue.Attributes.Add("onclick", "javascript:EnableModeDropdown(this);");
                chkCategoryValue.Attributes.Add("onclick", "javascript:EnableCategoryDropdown(this);");
                break;

        }
    }
    /// <summary>
    /// Rebuilds the parent, child and category dropdowns and restores a selection in each.
    /// Items.Clear wipes the current selections, so they are read first.
    /// </summary>
    private void LoadWizardPageModes()
    {
        txtPageName.Text = txtpsname.Text.ToString();
        string pgparentfieldvalue = "";
        string pgchildfieldvalue = "";
        string pgcategoryfieldvalue = "";

        // On the first load after LoadWizardPageModeValues, the saved values come from the hidden
        // fields. Later loads keep whatever the user has selected in the dropdowns.
        if (GlobalValues.loadpagemodewizard == false)
        {
            pgparentfieldvalue = hdnParentFieldValue.Value;
            pgchildfieldvalue = hdnChildFieldValue.Value;
            pgcategoryfieldvalue = hdnCategoryFieldValue.Value;
        }
        else
        {
            pgparentfieldvalue = ddlParentField.SelectedValue;
            pgchildfieldvalue = ddlChildField.SelectedValue;
            pgcategoryfieldvalue = ddlCategoryField.SelectedValue;
        }

        ddlParentField.Items.Clear();
        ddlChildField.Items.Clear();
        ddlCategoryField.Items.Clear();

        // Each dropdown item uses the control_id as both text and value, which is why FindByText
        // below can check a value.
        foreach (DataRow row in dsePageInputInfo.Tables["p_pg_ctr"].Rows)
        {
            // Control ids for which checkInArrayList(false, lower-cased id) returns true are left
            // out of all three lists.
            if (checkInArrayList(false, row["control_id"].ToString().ToLower()) != true)
            {
                ddlParentField.Items.Add(new ListItem(row["control_id"].ToString(), row["control_id"].ToString()));
                ddlChildField.Items.Add(new ListItem(row["control_id"].ToString(), row["control_id"].ToString()));
                ddlCategoryField.Items.Add(new ListItem(row["control_id"].ToString(), row["control_id"].ToString()));
            }
        }
        // A blank item at index 0 lets each dropdown show no selection.
        ddlParentField.Items.Insert(0, "");
        ddlChildField.Items.Insert(0, "");
        ddlCategoryField.Items.Insert(0, "");
        // The enabled state follows the checkboxes, which were set either by
        // LoadWizardPageModeValues or by the user.
        if (chkModeValue.Checked == true)
        {
            ddlParentField.Enabled = true;
            ddlChildField.Enabled = true;
        }
        else
        {
            ddlParentField.Enabled = false;
            ddlChildField.Enabled = false;
        }
        if (chkCategoryValue.Checked == true)
        {
            ddlCategoryField.Enabled = true;
        }
        else
        {
            ddlCategoryField.Enabled = false;
        }

        // If the remembered value is no longer among the controls, the selection stays on the
        // blank item.
        if (ddlParentField.Items.FindByText(pgparentfieldvalue.ToString()) != null)
        {
            ddlParentField.SelectedValue = pgparentfieldvalue.ToString();
        }
        if (ddlChildField.Items.FindByText(pgchildfieldvalue.ToString()) != null)
        {
            ddlChildField.SelectedValue = pgchildfieldvalue.ToString();
        }
        if (ddlCategoryField.Items.FindByText(pgcategoryfieldvalue.ToString()) != null)
        {
            ddlCategoryField.SelectedValue = pgcategoryfieldvalue.ToString();
        }
        // From now on, calls keep the user's dropdown choices instead of the stored hidden values.
        GlobalValues.loadpagemodewizard = true;
    }
    #endregion

    #region-----Page Events-----

    /// <summary>
    /// For each child page, builds a header row, data rows through GetRow, an "Add Event" bar and a
    /// page-name row. All are added to tblDynamicEvent, which is cleared first.
    /// </summary>
    private void LoadWizardPageEvents()
    {
        database = new HDDatabase();
        string strsql = "";        
        string eventPageTableName = "p_pg_evnt";
        string strdgBindFields = "";
        dynamicDisplay = new DynamicDisplayI();

        // Reads the control definitions of the page whose page_id is "p_pg_evnt", ordered by
        // control_seq. These define the event grid's columns.
        strsql = "select A.* from sy_pg_ctr A INNER JOIN sy_pg B on A.page_id = B.af_row_id where B.page_id = '" + eventPageTableName.Replace("'", "''") + "' order by A.page_id, A.control_seq asc";
        DataTable dtPageCtrInfo = database.GetDataTable(strsql);
        foreach (DataRow row in dtPageCtrInfo.Rows)
        {
            // Builds a comma list of control_attrib_id values. For example, ids a, b and c give
            // "a,b,c,", and the next line drops the final comma.
            strdgBindFields = strdgBindFields + row["control_attrib_id"].ToString() + ",";
        }
        // Needs at least one control row: with none, the length is -1 and Substring throws.
        strdgBindFields = strdgBindFields.Substring(0, strdgBindFields.Length - 1);

        HtmlTable loadeventstable = (HtmlTable)dynamicDisplay.FindControl(frmObj.Controls, "tblDynamicEvent");

        loadeventstable.Controls.Clear();

        foreach (ListItem pagelistItem in SelChildPage.Items)
        {
            #region---Event add,delete--

            // The hidden count may be posted under its plain id or under the naming-container
            // prefix. Because intEventRowCnt and intEventDelCnt are fields and are not reset here,
            // a page with neither key keeps the previous value.
            if (frmObj.Page.Request.Form["_sys" + pagelistItem.Value + "_EventRowCount"] != null)
            {
                intEventRowCnt = Convert.ToInt32(frmObj.Page.Request.Form["_sys" + pagelistItem.Value + "_EventRowCount"].ToString());
            }
            else if (frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + pagelistItem.Value + "_EventRowCount"] != null)
            {
                intEventRowCnt = Convert.ToInt32(frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + pagelistItem.Value + "_EventRowCount"].ToString());
            }

            if (frmObj.Page.Request.Form["_sys" + pagelistItem.Value + "_EventDelCount"] != null)
            {
                intEventDelCnt = Convert.ToInt32(frmObj.Page.Request.Form["_sys" + pagelistItem.Value + "_EventDelCount"].ToString());
            }
            else if (frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + pagelistItem.Value + "_EventDelCount"] != null)
            {
                intEventDelCnt = Convert.ToInt32(frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + pagelistItem.Value + "_EventDelCount"].ToString());
            }

            #endregion

            // After the first load, rows come from the in-memory table. Clone copies only the
            // schema, and every row is imported because Select() has no filter.
            if (GlobalValues.loadeventwizard)
            {
                dtaData = dsePageInputInfo.Tables[eventPageTableName].Clone();
                DataRow[] foundRows;
                foundRows = dsePageInputInfo.Tables[eventPageTableName].Select();
                for (int count = 0; count < foundRows.Length; count++)
                {
                    dtaData.ImportRow(foundRows[count]);
                }
            }
            else
            {
                // On the first load, the selected columns are read from sy_pg_evnt for the rows of
                // this child page.
                strsql = "select " + strdgBindFields + " from sy_pg_evnt where page_id in (  Select af_row_id from sy_pg where page_id = '" + pagelistItem.Value.Replace("'", "''") + "')";
                dtaData = database.GetDataTable(strsql);
                dtaData.TableName = pagelistItem.Text; //Table Name
            }

            // Pads the table with blank rows up to the posted count. For example, 2 stored rows
            // and a count of 4 add 2 empty rows.
            for (int cnt = dtaData.Rows.Count; cnt < intEventRowCnt; cnt++)
            {
                dtaData.Rows.Add(dtaData.NewRow());
            }

            // Renames each column from its control_attrib_id to the control's display name and
            // stores control_bind_id under "BindID". Columns with no matching control keep their
            // names.
            foreach (DataColumn column in dtaData.Columns)
            {
                DataRow[] foundRows;
                foundRows = dtPageCtrInfo.Select("control_attrib_id='" + column.ColumnName + "'");
                if (foundRows.Length > 0)
                {
                    column.ColumnName = foundRows[0]["control_name"].ToString();
                    column.ExtendedProperties.Add("BindID", foundRows[0]["control_bind_id"].ToString());
                }
            }

            HtmlTable tblcttables = new HtmlTable();
            tblcttables.ID = "tbl_event" + pagelistItem.Value;
            tblcttables.EnableViewState = false;
            tblcttables.Width = "100%";
            int rownum = 1;
            HtmlTableRow pgchildtablerow = new HtmlTableRow();

            HtmlTableCell pgchildcell = new HtmlTableCell();

            #region -----Header----
            foreach (DataColumn ct in dtaData.Columns)
            {
                Label lblevent = new Label();
                lblevent.ID = "Lbl_Event_" + pagelistItem.Value + "_" + ct.ColumnName;
                lblevent.Text = ct.ColumnName.Trim();
                lblevent.CssClass = "controlLabelfont";

                // Audit and key columns are matched by display name in lower case. Their header
                // labels are built but hidden, so renaming these controls changes which headers
                // show.
                if ((ct.ColumnName.ToLower() == "page id") || (ct.ColumnName.ToLower() == "created by") || 
                    (ct.ColumnName.ToLower() == "owner") || (ct.ColumnName.ToLower() == "created date") || 
                    (ct.ColumnName.ToLower() == "af row id") || (ct.ColumnName.ToLower() == "modified date") || 
                    (ct.ColumnName.ToLower() == "modified by"))
                {
                    lblevent.Visible = false;
                }

                pgchildcell = new HtmlTableCell();
                pgchildcell.VAlign = "Bottom";
                pgchildcell.NoWrap = true;
                pgchildcell.Controls.Add(lblevent);
                pgchildtablerow.Controls.Add(pgchildcell);
            }
            // Adds a trailing header cell containing only a non-breaking space.
            pgchildcell = new HtmlTableCell();
            Literal lit_but = new Literal();
            lit_but.Text = "&nbsp;";
            pgchildcell.Controls.Add(lit_but);
            pgchildtablerow.Controls.Add(pgchildcell);
            tblcttables.Rows.Add(pgchildtablerow);

            #endregion

            // A delete only applies on reloads, when the table holds more rows than the posted
            // count and a delete count was posted. The count is a 1-based row index, so 3 removes
            // Rows[2].
            if (GlobalValues.loadeventwizard && dtaData.Rows.Count > intEventRowCnt && intEventDelCnt != 0)
            {
                dtaData.Rows.RemoveAt(intEventDelCnt - 1); dtaData.AcceptChanges();
            }
            // Makes sure the grid always shows at least one blank row to edit.
            if (dtaData.Rows.Count == 0)
                dtaData.Rows.Add(dtaData.NewRow());
            //Create the table rows based on number of records for the child pages
            foreach (DataRow dr in dtaData.Rows)
            {
                // rownum starts at 1 and rises by one for each DataRow passed to GetRow.
                tblcttables.Rows.Add(GetRow(dtaData, dtPageCtrInfo, pagelistItem.Value, rownum, dr, true));
                rownum = rownum + 1;
            }


            #region-----Add Event-----

            HtmlTable addeventstable = new HtmlTable();
            HtmlTableRow headertablerow = new HtmlTableRow();
            HtmlTableCell headercell = new HtmlTableCell();
            headertablerow.ID = "hd_event" + pagelistItem.Text;
            ImageButton add_but = new ImageButton();
            add_but.ID = "event_" + pagelistItem.Value;
            add_but.ToolTip = "Add Event";
            add_but.ImageUrl = "Images/AddRecord.gif";
            add_but.Font.Size = FontUnit.Point(8);
            // JavaScriptStringEncode escapes the page value for the quoted script literal. The
            // client handler runs before the postback that raises tblbtn_Click.
            add_but.OnClientClick = "javascript:AddEventRowValue('" + HttpUtility.JavaScriptStringEncode(pagelistItem.Value) + "');";
            add_but.Click += new System.Web.UI.ImageClickEventHandler(tblbtn_Click);
            headercell.Controls.Add(add_but);

            headertablerow.Controls.Add(headercell);
            headercell = new HtmlTableCell();
            LinkButton lnkbtn_but = new LinkButton();
            lnkbtn_but.Text = "Add Event";
            lnkbtn_but.CssClass = "defaultFont";
            lnkbtn_but.Font.Size = FontUnit.Point(8);
            // The link does the same as the image button: it runs the same client script, then
            // posts back to lk_btn_Click.
            lnkbtn_but.Attributes.Add("onclick", "AddEventRowValue('" + HttpUtility.JavaScriptStringEncode(pagelistItem.Value) + "');");
            lnkbtn_but.Click += new System.EventHandler(lk_btn_Click);
            headercell.Controls.Add(lnkbtn_but);
            headercell.VAlign = "middle";
            headertablerow.Controls.Add(headercell);
            headertablerow.Align = "left";
            headertablerow.VAlign = "middle";
            addeventstable.Controls.Add(headertablerow);

            #endregion

            #region -----Page Name ------

            HtmlTableRow tr_page = new HtmlTableRow();
            HtmlTableCell td_page = new HtmlTableCell();
            Label lbl_page = new Label();
            lbl_page.ID = "Lbl_Name_Event" + pagelistItem.Value;
            lbl_page.Text = " Page name ";
            lbl_page.CssClass = "controlLabelfont";
            td_page.Controls.Add(lbl_page);

            TextBox txtEventPageName = new TextBox();
            txtEventPageName.ID = "pg_name_event" + pagelistItem.Value;
            // Shows the page-set name read-only beside each child page's events.
            txtEventPageName.Text = txtpsname.Text;
            txtEventPageName.CssClass = "defaultFont";
            txtEventPageName.Enabled = false;
            txtEventPageName.Font.Size = FontUnit.Point(8);
            td_page.Controls.Add(txtEventPageName);


            // The hidden row-count field is created only when no control with that id is already
            // in the form. It starts at the row count after padding, deletion and the blank-row
            // fallback.
            if (dynamicDisplay.FindControl(frmObj.Controls, "_sys" + pagelistItem.Value + "_EventRowCount") == null)
            {
                HtmlInputHidden hdnEventRowCount = new HtmlInputHidden();
                hdnEventRowCount.ID = "_sys" + pagelistItem.Value + "_EventRowCount";
                hdnEventRowCount.Value = dtaData.Rows.Count.ToString();
                td_page.Controls.Add(hdnEventRowCount);
            }
            tr_page.Controls.Add(td_page);
            // The delete counter starts at "0", which the delete step above treats as no deletion.
            if (dynamicDisplay.FindControl(frmObj.Controls, "_sys" + pagelistItem.Value + "_EventDelCount") == null)
            {
                HtmlInputHidden hdnEventDelCount = new HtmlInputHidden();
                hdnEventDelCount.ID = "_sys" + pagelistItem.Value + "_EventDelCount";
                hdnEventDelCount.Value = "0";
                td_page.Controls.Add(hdnEventDelCount);
            }

            tr_page.Controls.Add(td_page);

            #endregion


            //Creating New Table First Row
            HtmlTableRow htr = new HtmlTableRow();
            HtmlTableCell htc = new HtmlTableCell();
            // Sets borders, padding and spacing to zero on both tables.
            addeventstable.Border = 0;
            tblcttables.Border = 0;
            addeventstable.CellPadding = 0;
            addeventstable.CellSpacing = 0;
            tblcttables.CellSpacing = 0;
            tblcttables.CellPadding = 0;
            htc.Controls.Add(addeventstable);
            htr.Controls.Add(htc);

            // Each child page adds three rows to tblDynamicEvent in this order: the add-event bar,
            // the page-name row and the grid.
            loadeventstable.Controls.Add(htr);
            htr = new HtmlTableRow();

            htc = new HtmlTableCell();
            htc.Align = "left";
            htc.Controls.Add(tblcttables);
            htr.Controls.Add(htc);
            loadeventstable.Controls.Add(tr_page);
            loadeventstable.Controls.Add(htr);
        }
        // Runs after every child page's grid exists, and the flag is set only afterward. This
        // switches the next call to the in-memory path.
        GetPageEventRows();
        GlobalValues.loadeventwizard = true;
    }
    #endregion

    #endregion
}
