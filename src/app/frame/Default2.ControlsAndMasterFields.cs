/*
 * Builds the page-wizard grids that let a user edit control definitions for each page listed in
 * SelChildPage. LoadWizard fills tblDynamicGrid with one toolbar, one page-settings row and one
 * grid per page. LoadWizardMasterFields fills tblDynamicChild the same way for master-detail
 * attributes. Both methods read control metadata from sy_pg_ctr, use it to rename data columns and
 * tag them with a BindID, and pad or trim rows from counts posted back in hidden _sys fields, so
 * rows added or deleted in the browser survive a postback. Row data comes from dseObjectInputInfo
 * when it is already filled and from SQL otherwise, and the GlobalValues flags set at the end
 * switch later calls to that cached path.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;


using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Net.Mail;

public partial class app_frame_Default2 : System.Web.UI.Page
{
    #region "methods"
    /// <summary>
    /// Rebuilds the whole control grid from scratch on every call. The work is shared through page
    /// fields (database, dynamicDisplay, dtaData, intRowCnt, intDelCnt), so it leaves dtaData
    /// holding the last page's table. When bln_addrow is true, any posted deletion is ignored for
    /// this pass.
    /// </summary>
    private void LoadWizard(Boolean bln_addrow)
    {
        database = new HDDatabase();
        string strQuery = "";
        string strPageID = "p_pg_ctr";
        string strObject = "";
        dynamicDisplay = new DynamicDisplayI();
        // dtControl lists the wizard's own grid controls for page "p_pg_ctr" in control_seq order.
        // It later maps raw column names (control_attrib_id) to display names (control_name) and
        // bind ids.
        strQuery = "select A.* from sy_pg_ctr A INNER JOIN sy_pg B on A.page_id = B.af_row_id where B.page_id = '" + strPageID + "' order by A.page_id,A.control_seq asc";
        DataTable dtControl = database.GetDataTable(strQuery);

        foreach (DataRow objRow in dtControl.Rows)
        {
            strObject = strObject + objRow["control_attrib_id"].ToString() + ",";
        }
        // Drops the trailing comma, so "a,b," becomes "a,b". The trim assumes dtControl returned
        // at least one row; with none, the string is empty and Substring gets a length of -1.
        strObject = strObject.Substring(0, strObject.Length - 1);
        DataRow[] drs;

        HtmlTable tbl;
        HtmlTableCell td;
        HtmlTableRow tr;
        int x, i, j;
        HtmlTableRow rowHint, trControl;

        HtmlTableCell tdHint;
        HtmlTable tblToolbar;
        TextBox txtTextBox;
        CheckBox chkCheckBox;
        Image img;
        HtmlInputHidden hdn;
        string strChecked;
        Label lblAddcontrol;
        int rowCount;
        HtmlInputHidden hdnRowCount,hdnDelCount;

        // Clearing the container first keeps a repeated call from stacking a second set of grids
        // under the first.
        HtmlTable tblDynamic = (HtmlTable)dynamicDisplay.FindControl(frmObj.Controls, "tblDynamicGrid");
        tblDynamic.Controls.Clear();


        int cpt = 0;

        // With no child pages listed, the page set itself (name and id from the text boxes) is
        // used, so the loop always runs at least once.
        if (SelChildPage.Items.Count == 0)
        {
            SelChildPage.Items.Add(new ListItem(txtpsname.Text, txtpsid.Text));
        }
        foreach (ListItem li in SelChildPage.Items)
        {
            // cpt is the 1-based position of the page in the list. It is passed to the client
            // AddRowValue script.
            cpt++; // Enumerate pages

            // The posted row count may arrive under the bare field name or under the
            // master-page-prefixed name, so both are tried. If neither is present, intRowCnt keeps
            // whatever value it already held, possibly from the previous page. Non-numeric text
            // makes Convert.ToInt32 throw.
            if (frmObj.Page.Request.Form["_sys" + li.Value + "_RowCount"] != null)
            {
                intRowCnt = Convert.ToInt32(frmObj.Page.Request.Form["_sys" + li.Value + "_RowCount"].ToString());
            }
            else if (frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + li.Value + "_RowCount"] != null)
            {
                intRowCnt = Convert.ToInt32(frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + li.Value + "_RowCount"].ToString());

            }
            // intDelCnt is the 1-based position of the row the browser marked for deletion. It is
            // read with the same two-name lookup as the row count.
            if (frmObj.Page.Request.Form["_sys" + li.Value + "_DelCount"] != null)
            {
                intDelCnt = Convert.ToInt32(frmObj.Page.Request.Form["_sys" + li.Value + "_DelCount"].ToString());
            }
            else if (frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + li.Value + "_DelCount"] != null)
            {
                intDelCnt = Convert.ToInt32(frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + li.Value + "_DelCount"].ToString());
            }
            if (bln_addrow)
            {
                // Zero never matches a row position, because positions start at 1, so no row is
                // skipped while a row is being added.
                intDelCnt = 0;
            }
            // Once dseObjectInputInfo holds tables, a fresh table is handed to LoadTable together
            // with the page text instead of querying the database.
            if (dseObjectInputInfo.Tables.Count > 0)
            {

                dtaData = new DataTable();
                LoadTable(dtaData, li.Text);
            }
            else
            {
                // The query returns one row per attribute of the object behind each page in page
                // set strPageKey. The correlated subqueries pull that attribute's control settings
                // from sy_pg_ctr, and bit flags come back as 'True'/'False' strings. cb_list and
                // cb_filter come from sy_pgs_srh and fall back to 'False' through coalesce.
                // Distinct removes the duplicates that the joins to sy_pgs_srh and sy_pg_ctr would
                // otherwise multiply.
                strQuery = "Select Distinct H.af_row_id as att_af_row_id," +
                "(Select af_row_id from sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as ctr_af_row_id, " +
                    "H.attrib_name as txt_control_name," +
                "H.attrib_id as txt_control_id," +
                "H.attrib_data_type as dd_datatype," +
                "H.attrib_size as txt_size," +
                "H.attrib_description as txt_desc," +
                "H.object_tooltip as txt_tooltip," +
                "H.is_primary as cb_unique," +
                "(Select control_bind_id from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as dd_databind," +
                "(Select input_mask_format from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as dd_inputmask," +
                "(Select control_html from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as dd_typeobject,"+
                "(Select default_value from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as txt_default," +
                "(Select case when control_visible = 1 then 'True' else 'False' end from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as cb_visible," +
                "(Select case when read_only = 1 then 'True' else 'False' end from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as cb_readonly," +
                "(Select case when is_section = 1 then 'True' else 'False' end from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as cb_is_section," +
                "(Select section_name from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as dd_section_name," +
                "(Select case when is_search = 1 then 'True' else 'False' end from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as cb_is_search," +
                "(Select control_seq from  sy_pg_ctr where D.af_row_id =page_id and control_id = H.attrib_id) as txt_seq," +
                "coalesce((Select (case When len(page_id) > 0 then (case when list_flag = 1 then 'True' else 'False' end) else 'false' end)" +
                 "  from  sy_pgs_srh where D.page_id=page_id and H.attrib_id = search_attrib_id  and A.af_row_id = pageset_id),'False') as [cb_list] ," +
                "coalesce((Select (case When len(page_id) > 0 then (case when quick_search = 1 then 'True' else 'False' end) else 'false' end)" +
                 "  from  sy_pgs_srh where D.page_id=page_id and H.attrib_id = search_attrib_id  and A.af_row_id = pageset_id),'False') as [cb_filter] " +
                "from " +
                " sy_pgs A" +
                "  inner join " +
                " sy_pgs_mem B on A.af_row_id = B.pageset_id" +
                "  inner join " +
                " sy_pgs_srh C on A.af_row_id = C.pageset_id" +
                "  inner join " +
                " sy_pg D on D.page_id = B.page_id" +
                "  inner join " +
                " sy_pg_ctr E on D.af_row_id = E.page_id" +
                " inner join " +
                " sy_obj G on G.object_id = D.object_id" +
                " inner join " +
                " sy_obj_att H on G.af_row_id = H.object_id" +
                " where A.pageset_id = '" + strPageKey.Replace("'", "''") + "' order by txt_seq";
                dtaData = database.GetDataTable(strQuery);
                CommonFunctions.decodeData(dtaData);
                manipulateColumn(dtaData, "cb_is_section");
                manipulateColumn(dtaData, "cb_is_search");
                // The table is named after the page text, which is the name used to find it again
                // later.
                dtaData.TableName = li.Text;

            }

            // Pads the table with blank rows up to the posted count. For example, 3 stored rows
            // with intRowCnt 5 gives 2 empty rows for controls added in the browser. A smaller
            // count adds nothing.
            for (j = dtaData.Rows.Count; j < intRowCnt; j++)
            {
                dtaData.Rows.Add(dtaData.NewRow());
            }

            // Each column whose name matches a control_attrib_id takes that control's display name
            // and records its control_bind_id under the "BindID" extended property. Columns with
            // no match keep their names.
            foreach (DataColumn dc in dtaData.Columns)
            {
                drs = dtControl.Select("control_attrib_id='" + dc.ColumnName + "'");
                if (drs.Length > 0)
                {
                    dc.ColumnName = drs[0]["control_name"].ToString();
                    dc.ExtendedProperties.Add("BindID", drs[0]["control_bind_id"].ToString());
                }
            }

            tbl = new HtmlTable();
            tbl.ID = "tbl_" + li.Value;
            // This field is overwritten on each pass, so after the loop it holds the id of the
            // last page's grid.
            hdfDynamicGridId.Value = tbl.ID;
            tbl.EnableViewState = false;
            tbl.Width = "100%";
            // x counts every data row from 1, including the skipped one, and is compared against
            // intDelCnt. i counts only the rows actually rendered.
            x = 1;

            tbl.CellPadding = 0;
            tbl.CellSpacing = 0;

            // The header row has four captions plus three narrow blank columns, which line up with
            // the action cells of each data row.
            tr = new HtmlTableRow();
            td = new HtmlTableCell();
            td.InnerText = "Control Name";
            tr.Controls.Add(td);
            td = new HtmlTableCell();
            td.InnerText = "Control Type";
            tr.Controls.Add(td);
            td = new HtmlTableCell();
            td.InnerText = "Data Type";
            tr.Controls.Add(td);
            td = new HtmlTableCell();
            td.InnerText = "Size";
            tr.Controls.Add(td);
            td = new HtmlTableCell();
            td.InnerText = " ";
            td.Width = "25px";
            tr.Controls.Add(td);
            td = new HtmlTableCell();
            td.InnerText = " ";
            td.Width = "25px";
            tr.Controls.Add(td);
            td = new HtmlTableCell();
            td.InnerText = " ";
            td.Width = "25px";
            tr.Controls.Add(td);
            tr.Attributes.Add("Class", "Grid_Header");
            tbl.Controls.Add(tr);
            i = 1;
            int del = 0;
            foreach (DataRow dr in dtaData.Rows)
            {

                // Skips the data row whose 1-based position equals intDelCnt. For example,
                // intDelCnt 2 drops the second row, and because i does not advance, later rows are
                // renumbered with no gap.
                if (intDelCnt != x || intDelCnt.ToString().Length <= 0)
                {
                    int _rowColor;
                    // Alternates Grid_Row0 and Grid_Row1. The first data row sees Rows.Count 1
                    // (the header) and gets (1+1+0)%2 = 0. When the previous row was invisible,
                    // del adds 1, so that hidden row does not break the visible striping.
                    _rowColor = (tbl.Rows.Count + 1 + del) % 2;
                    del = 0;
                    // GetRowWizard returns the table row for dr, numbered i for its control IDs.
                    // Its Visible flag drives the striping correction on the next row.
                    trControl = GetRowWizard(dtaData, dtControl, li.Value, i, dr, false);
                    if (!trControl.Visible)
                    {
                        del = 1;
                    }
                    trControl.VAlign = "middle";
                    trControl.Height = "20";
                    // Row IDs follow the rendered number i, so client script can address rows as
                    // tblgrdDynamictr_1, _2, and so on.
                    trControl.ID = "tblgrdDynamictr_" + i;
                    trControl.Attributes.Add("Class", "Grid_Row" + _rowColor);
                    // Hover swaps in the highlight class, and mouse-out restores this row's own
                    // stripe class.
                    trControl.Attributes.Add("onMouseOver", "this.className='Grid_Scroll_BG'");
                    trControl.Attributes.Add("onMouseOut", "this.className='Grid_Row" + _rowColor + "'");

                    tbl.Rows.Add(trControl);
                    i++;

                }

                x++;
            }
            rowHint = new HtmlTableRow();
            tdHint = new HtmlTableCell();
            tblToolbar = new HtmlTable();
            rowHint.ID = "hd_" + Server.HtmlEncode(li.Text);

            //addctr

            img = new Image();
            img.ID = "AddRow" + li.Value;
            img.ImageUrl = "Images/AddRecord.gif";
            img.ToolTip = "Add Control";
            // The add icon and the link below both call AddRowValue with the JavaScript-encoded
            // page value and the page position. The link returns false so the '#' href does not
            // navigate.
            img.Attributes.Add("onclick", "AddRowValue('" + HttpUtility.JavaScriptStringEncode(li.Value) + "','" + cpt + "')");
            tdHint.Controls.Add(img);
            tdHint.VAlign = "middle";
            rowHint.Controls.Add(tdHint);
            tdHint = new HtmlTableCell();
            lblAddcontrol = new Label();
            lblAddcontrol.Text = "<a href='#'>Add Control</a>";
            lblAddcontrol.CssClass = "defaultFont";
            lblAddcontrol.Font.Size = FontUnit.Point(8);
            lblAddcontrol.Attributes.Add("onclick", "AddRowValue('" + HttpUtility.JavaScriptStringEncode(li.Value) + "','" + cpt + "'); return false;");
            tdHint.Controls.Add(lblAddcontrol);
            tdHint.VAlign = "middle";
            rowHint.Controls.Add(tdHint);
            rowHint.Align = "left";
            rowHint.VAlign = "middle";
            tblToolbar.Controls.Add(rowHint);

            //add row



            rowHint = new HtmlTableRow();
            tdHint = new HtmlTableCell();

            tdHint.ColSpan = 2;

            // Starting of Page Name Label and TextBox
            Label lblPagename = new Label();
            lblPagename.ID = "Lbl_Name_" + li.Value;
            lblPagename.Text = "  Page name ";
            lblPagename.CssClass = "controllabelfont";
            tdHint.Controls.Add(lblPagename);
            txtTextBox = new TextBox();
            txtTextBox.ID = "pg_name" + li.Value;
            // Shows the page-set name rather than the child page name. Because the box is
            // disabled, browsers do not post its value back.
            txtTextBox.Text = txtpsname.Text;
            txtTextBox.Enabled = false;
            txtTextBox.CssClass = "controlfont";
            tdHint.Controls.Add(txtTextBox);
            //Ending of  Page Name Label and TextBox

            //Starting of Controls per row
            Label lblControlsperRow = new Label();
            lblControlsperRow.ID = "Lbl_No_Con_" + li.Value;
            lblControlsperRow.Text = " Controls per row ";
            lblControlsperRow.CssClass = "controllabelfont";
            tdHint.Controls.Add(lblControlsperRow);
            txtTextBox = new TextBox();
            txtTextBox.ID = "Txt_No_Con_" + li.Value;
            txtTextBox.ToolTip = "Controls per each row";
            // Uses the first row of the cached p_pg table when dsePageInputInfo is filled, so
            // every page shows that same value. Otherwise it reads this page's control_per_row
            // from sy_pg.
            if (dsePageInputInfo.Tables.Count > 0)
            {
                txtTextBox.Text = dsePageInputInfo.Tables["p_pg"].Rows[0]["control_per_row"].ToString();
            }
            else
            {
                txtTextBox.Text = database.GetColumnValue("sy_pg", "control_per_row", "page_id = '" + li.Value.Replace("'", "''") + "'");
            }
            txtTextBox.CssClass = "controlfont";
            tdHint.Controls.Add(txtTextBox);
            //Ending of Controls per row

            //Starting of first row controls label
            chkCheckBox = new CheckBox();
            chkCheckBox.ID = "dis_con_" + li.Value;
            chkCheckBox.Text = " Captions for 1st row only ";
            chkCheckBox.ToolTip = "Captions for 1st row only";
            if (dsePageInputInfo.Tables.Count > 0)
            {
                strChecked = dsePageInputInfo.Tables["p_pg"].Rows[0]["first_row_caption_only"].ToString();
            }
            else
            {
                strChecked = database.GetColumnValue("sy_pg", "first_row_caption_only", "page_id = '" + li.Value.Replace("'", "''") + "'");
            }
            // An empty value leaves the box unchecked. Otherwise Boolean.Parse accepts "True" or
            // "False" in any case and throws on other text such as "1".
            if (strChecked.Length > 0)
            {
                chkCheckBox.Checked = Boolean.Parse(strChecked);
            }
            else
            {
                chkCheckBox.Checked = false;
            }
            chkCheckBox.CssClass = "controllabelfont";
            tdHint.Controls.Add(chkCheckBox);
            //Ending of first row controls label

            //Starting of multiple records page label
            chkCheckBox = new CheckBox();
            chkCheckBox.ID = "mul_rec" + li.Value;
            chkCheckBox.Text = " Multiple record page ";
            chkCheckBox.ToolTip = "Multiple record page";
            if (dsePageInputInfo.Tables.Count > 0)
            {
                strChecked = dsePageInputInfo.Tables["p_pg"].Rows[0]["multiple_recs_page"].ToString();
            }
            else
            {
                strChecked = database.GetColumnValue("sy_pg", "multiple_recs_page", "page_id = '" + li.Value.Replace("'", "''") + "'");
            }
            // The same rule as the caption checkbox: empty means unchecked, and otherwise the text
            // must parse as a Boolean.
            if (strChecked.Length > 0)
            {
                chkCheckBox.Checked = Boolean.Parse(strChecked);
            }
            else
            {
                chkCheckBox.Checked = false;
            }

            chkCheckBox.CssClass = "controllabelfont";
            tdHint.Controls.Add(chkCheckBox);
            //Ending of multiple records page label

            hdn = new HtmlInputHidden();
            hdn.ID = "rowcount_" + li.Value;
            hdn.Name = "rowcount_" + li.Value;
            hdn.Attributes.Add("runat", "server");
            // rowcount_ and delcount_ take back the values posted under the master-page-prefixed
            // names, so client-side edits persist across the postback.
            if (frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$rowcount_" + li.Value] != null)
            {
                hdn.Value = frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$rowcount_" + li.Value].ToString();
            }
            tdHint.Controls.Add(hdn);

            hdn = new HtmlInputHidden();
            hdn.ID = "delcount_" + li.Value;
            hdn.Name = "delcount_" + li.Value;
            hdn.Attributes.Add("runat", "server");
            if (frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$delcount_" + li.Value] != null)
            {
                hdn.Value = frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$delcount_" + li.Value].ToString();
            }
            tdHint.Controls.Add(hdn);

            hdn = new HtmlInputHidden();
            hdn.ID = "updatecount_" + li.Value;
            hdn.Name = "updatecount_" + li.Value;
            hdn.Attributes.Add("runat", "server");
            tdHint.Controls.Add(hdn);
            // The _sys row-count field is created only if no control with that ID exists yet. Its
            // value is the padded row count, which still includes a skipped deleted row, and the
            // next postback reads it back as intRowCnt.
            if (dynamicDisplay.FindControl(frmObj.Controls, "_sys" + li.Value + "_RowCount") == null)
            {
                rowCount = dtaData.Rows.Count;
                hdnRowCount = new HtmlInputHidden();
                hdnRowCount.ID = "_sys" + li.Value + "_RowCount";
                hdnRowCount.Value = rowCount.ToString();
                tdHint.Controls.Add(hdnRowCount);
            }


            rowHint.Controls.Add(tdHint);

            // The delete-count field starts at "0" so that, on first render, no row is treated as
            // deleted.
            if (dynamicDisplay.FindControl(frmObj.Controls, "_sys" + li.Value + "_DelCount") == null)
            {
                hdnDelCount = new HtmlInputHidden();
                hdnDelCount.ID = "_sys" + li.Value + "_DelCount";
                hdnDelCount.Value = "0";
                tdHint.Controls.Add(hdnDelCount);
            }
            rowHint.Controls.Add(tdHint);

            // The page's output is added to the container in order: the add-control toolbar, then
            // the settings row, then the row holding the grid.
            tr = new HtmlTableRow();
            td = new HtmlTableCell();
            td.Controls.Add(tblToolbar);
            tr.Controls.Add(td);
            tblDynamic.Controls.Add(tr);

            tr = new HtmlTableRow();
            td = new HtmlTableCell();
            td.Controls.Add(tbl);
            tr.Controls.Add(td);
            tblDynamic.Controls.Add(rowHint);
            tblDynamic.Controls.Add(tr);
            // Resets the delete marker after the grid is built, so a deletion already applied is
            // not applied again on the next postback.
            HtmlInputHidden hdnDel = (HtmlInputHidden)dynamicDisplay.FindControl(frmObj.Controls, "_sys" + li.Value + "_DelCount");
            hdnDel.Value = "0";
        }

        // Both steps run once, after every page has been rendered. The flag records that the
        // wizard grid has been loaded.
        GetDataset();
        GlobalValues.loadwizard = true;
    }

    /// <summary>
    /// Does the same for master-detail fields, using the controls of page "p_dobj_mas_detail". Here
    /// strObject becomes the select list of the query, and GlobalValues.loadchildwizard chooses
    /// between the cached table and SQL.
    /// </summary>
    private void LoadWizardMasterFields()
    {
        database = new HDDatabase();
        string strQuery = "";
        string strPageID = "p_dobj_mas_detail";
        string strObject = "";
        dynamicDisplay = new DynamicDisplayI();
        strQuery = "select A.* from sy_pg_ctr A INNER JOIN sy_pg B on A.page_id = B.af_row_id where B.page_id = '" + strPageID.Replace("'", "''") + "' order by A.page_id, A.control_seq asc";
        DataTable dtControl = database.GetDataTable(strQuery);
        foreach (DataRow objRow in dtControl.Rows)
        {
            // Column names are qualified with the table, so attributes a and b give
            // "sy_obj_mas_detail.a,sy_obj_mas_detail.b".
            strObject = strObject + "sy_obj_mas_detail." + objRow["control_attrib_id"].ToString() + ",";
        }
        strObject = strObject.Substring(0, strObject.Length - 1);
        DataRow[] drs;
        HtmlTable tbl;
        HtmlTableCell td;
        HtmlTableRow tr;
        int x;
        Label lbl;
        HtmlTable tblToolbar;
        TextBox txtTextBox;
        ImageButton imgWizard;
        LinkButton lkBtn;
        HtmlInputHidden hdnChild, hdnChildDel;

        HtmlTable tblDynamic = (HtmlTable)dynamicDisplay.FindControl(frmObj.Controls, "tblDynamicChild");
        tblDynamic.Controls.Clear();
        #region "child"
        foreach (ListItem li in SelChildPage.Items)
        {
            // The child row and delete counts use their own _Child field names, tried bare and
            // then master-page-prefixed. A missing field leaves the previous value in place.
            if (frmObj.Page.Request.Form["_sys" + li.Value + "_ChildRowCount"] != null)
            {
                intChildRowCnt = Convert.ToInt32(frmObj.Page.Request.Form["_sys" + li.Value + "_ChildRowCount"].ToString());
            }
            else if (frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + li.Value + "_ChildRowCount"] != null)
            {
                intChildRowCnt = Convert.ToInt32(frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + li.Value + "_ChildRowCount"].ToString());

            }
            if (frmObj.Page.Request.Form["_sys" + li.Value + "_ChildDelCount"] != null)
            {
                intChildDelCnt = Convert.ToInt32(frmObj.Page.Request.Form["_sys" + li.Value + "_ChildDelCount"].ToString());
            }
            else if (frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + li.Value + "_ChildDelCount"] != null)
            {
                intChildDelCnt = Convert.ToInt32(frmObj.Page.Request.Form["ctl00$ContentPlaceHolder3$pagewizard$_sys" + li.Value + "_ChildDelCount"].ToString());
            }

            // After the first load, rows come from the cached p_dobj_mas_detail table. Clone
            // copies only its schema and ImportRow copies each row, so later edits to dtaData
            // leave the cached rows as they were. That same cached table is used for every page in
            // the list.
            if (GlobalValues.loadchildwizard)
            {
                dtaData = dseObjectInputInfo.Tables[strPageID].Clone();
                DataRow[] rows = dseObjectInputInfo.Tables[strPageID].Select();
                for (int d = 0; d < rows.Length; d++)
                {
                    dtaData.ImportRow(rows[d]);
                }

            }
            else
            {
                // Selects the master-detail attribute columns for the object behind this page,
                // joined to the page's controls on matching attribute id. pg_af_row_id carries the
                // control row id.
                strQuery = "select " + strObject + ",sy_pg_ctr.af_row_id as pg_af_row_id from sy_obj_mas_detail" +
                    " inner join sy_obj on sy_obj_mas_detail.object_id= sy_obj.af_row_id" +
                    " inner join sy_pg on sy_pg.object_id = sy_obj.object_id" +
                    " inner join sy_pg_ctr on sy_pg_ctr.page_id= sy_pg.af_row_id and sy_obj_mas_detail.attrib_id = sy_pg_ctr.control_id " +
                    " where sy_pg.page_id = '" + li.Value.Replace("'", "''") + "'";
                dtaData = database.GetDataTable(strQuery);
                dtaData.TableName = li.Text;
            }
            // Pads the table with blank rows up to the posted child row count, in the same way as
            // the control grid.
            for (int k = dtaData.Rows.Count; k < intChildRowCnt; k++)
            {
                dtaData.Rows.Add(dtaData.NewRow());
            }
            foreach (DataColumn dc in dtaData.Columns)
            {
                drs = dtControl.Select("control_attrib_id='" + dc.ColumnName + "'");
                if (drs.Length > 0)
                {
                    dc.ColumnName = drs[0]["control_name"].ToString();
                    dc.ExtendedProperties.Add("BindID", drs[0]["control_bind_id"].ToString());
                }
            }
            tbl = new HtmlTable();
            tbl.ID = "tbl_child" + li.Value;
            tbl.EnableViewState = false;
            tbl.Width = "100%";
            x = 1;

            tr = new HtmlTableRow();
            // The header has one label per column, using the renamed display names. Id and audit
            // columns (page id, af row id, object id, owner, created/modified by/at) and
            // pg_af_row_id get invisible labels, compared in lower case.
            foreach (DataColumn dc in dtaData.Columns)
            {
                lbl = new Label();
                lbl.ID = "Lbl_Child_" + li.Value + '_' + dc.ColumnName;
                lbl.Text = dc.ColumnName.Trim();
                lbl.CssClass = "controlLabelfont";
                if (dc.ColumnName.ToLower() == "page id" || dc.ColumnName.ToLower() == "pg_af_row_id" || dc.ColumnName.ToLower() == "af row id" || dc.ColumnName.ToLower() == "object id" || dc.ColumnName.ToLower() == "modified by" || dc.ColumnName.ToLower() == "modified at" || dc.ColumnName.ToLower() == "created by" || dc.ColumnName.ToLower() == "owner" || dc.ColumnName.ToLower() == "created at")
                {
                    lbl.Visible = false;
                }
                td = new HtmlTableCell();
                td.NoWrap = true;
                td.Controls.Add(lbl);
                tr.Controls.Add(td);
                tr.VAlign = "Top";
            }

            tbl.Rows.Add(tr);

            // Deletion applies only on the cached path, when the table has more rows than the
            // posted count and a position is marked. For example, 4 rows, posted count 3 and
            // delete count 2 remove the second row. AcceptChanges then marks the remaining rows as
            // unchanged.
            if (GlobalValues.loadchildwizard && dtaData.Rows.Count > intChildRowCnt && intChildDelCnt != 0)
            {
                dtaData.Rows.RemoveAt(intChildDelCnt - 1);
                dtaData.AcceptChanges();
            }
            // Guarantees at least one blank editable row when the attribute list is empty.
            if (dtaData.Rows.Count == 0)
            {
                dtaData.Rows.Add(dtaData.NewRow());
            }
            foreach (DataRow dr in dtaData.Rows)
            {
                // Every remaining row is rendered by GetRow with its 1-based number x. Unlike the
                // control grid, no row is skipped here.
                tbl.Rows.Add(GetRow(dtaData, dtControl, li.Value, x, dr, false));
                x++;
            }
            tblToolbar = new HtmlTable();
            HtmlTableRow rowHint = new HtmlTableRow();
            HtmlTableCell tdHint = new HtmlTableCell();
            rowHint.ID = "hd_child" + li.Text;

            imgWizard = new ImageButton();
            imgWizard.ID = "child_" + li.Value;
            imgWizard.ImageUrl = "Images/AddRecord.gif";
            imgWizard.ToolTip = "Add Master Control";
            imgWizard.Font.Size = FontUnit.Point(8);
            // The client script runs first and the button then posts back to tblbtn_Click. Like
            // other dynamically created controls, its Click handler runs only if this method
            // rebuilds the button during that postback.
            imgWizard.OnClientClick = "javascript:AddChildRowValue('" + HttpUtility.JavaScriptStringEncode(li.Value) + "');";
            imgWizard.Click += new ImageClickEventHandler(tblbtn_Click);
            tdHint.Controls.Add(imgWizard);
            rowHint.Controls.Add(tdHint);
            tdHint = new HtmlTableCell();
            lkBtn = new LinkButton();
            lkBtn.Text = "Add Master Control";
            lkBtn.CssClass = "defaultFont";
            lkBtn.Font.Size = FontUnit.Point(8);
            // The link runs AddChildRowValue in the browser and also posts back to lk_btn_Click.
            lkBtn.Attributes.Add("onclick", "AddChildRowValue('" + HttpUtility.JavaScriptStringEncode(li.Value) + "');");
            lkBtn.Click += new EventHandler(lk_btn_Click);
            tdHint.Controls.Add(lkBtn);
            tdHint.VAlign = "middle";
            rowHint.Controls.Add(tdHint);
            rowHint.Align = "left";
            rowHint.VAlign = "middle";
            tblToolbar.Controls.Add(rowHint);

            rowHint = new HtmlTableRow();
            tdHint = new HtmlTableCell();

            Label lblPage = new Label();
            lblPage.ID = "Lbl_Name_Child" + li.Value;
            lblPage.Text = " Page name ";
            lblPage.CssClass = "controllabelfont";
            tdHint.Controls.Add(lblPage);

            txtTextBox = new TextBox();
            txtTextBox.ID = "pg_name_child" + li.Value;
            txtTextBox.Text = txtpsname.Text;
            txtTextBox.Enabled = false;
            txtTextBox.CssClass = "controlfont";
            tdHint.Controls.Add(txtTextBox);

            // The hidden child counters are created only when absent. The row count records the
            // table size after padding, deletion and the empty-table row.
            if (dynamicDisplay.FindControl(frmObj.Controls, "_sys" + li.Value + "_ChildRowCount") == null)
            {
                hdnChild = new HtmlInputHidden();
                hdnChild.ID = "_sys" + li.Value + "_ChildRowCount";
                hdnChild.Value = dtaData.Rows.Count.ToString();
                tdHint.Controls.Add(hdnChild);
            }
            rowHint.Controls.Add(tdHint);

            if (dynamicDisplay.FindControl(frmObj.Controls, "_sys" + li.Value + "_ChildDelCount") == null)
            {
                hdnChildDel = new HtmlInputHidden();
                hdnChildDel.ID = "_sys" + li.Value + "_ChildDelCount";
                hdnChildDel.Value = "0";
                tdHint.Controls.Add(hdnChildDel);
            }
            rowHint.Controls.Add(tdHint);

            // No border on either table; the toolbar gets 4px cell padding and the grid none.
            tblToolbar.Border = 0;
            tbl.Border = 0;
            tblToolbar.CellPadding = 4;
            tblToolbar.CellSpacing = 0;
            tbl.CellSpacing = 0;
            tbl.CellPadding = 0;

            // Container order matches the control grid: toolbar row, then the settings row, then
            // the grid row.
            tr = new HtmlTableRow();
            td = new HtmlTableCell();
            td.Controls.Add(tblToolbar);
            tr.Controls.Add(td);
            tblDynamic.Controls.Add(tr);

            tr = new HtmlTableRow();
            td = new HtmlTableCell();
            td.Controls.Add(tbl);
            tr.Controls.Add(td);

            tblDynamic.Controls.Add(rowHint);


            tblDynamic.Controls.Add(tr);
        }
        #endregion
        // After all pages are rendered, child rows are collected. Setting the flag makes later
        // calls read the cached master-detail table instead of querying.
        GetPageChildRows();
        GlobalValues.loadchildwizard = true;
    }
   
    #endregion

    /// <summary>
    /// Handles the "Add Master Control" link. It reloads page event rows only when
    /// GlobalValues.loadeventwizard is set, and otherwise does nothing.
    /// </summary>
    private void lk_btn_Click(object sender, EventArgs e)
    {
        
        if (GlobalValues.loadeventwizard)
        {
            GetPageEventRows();

        }
    }
}
