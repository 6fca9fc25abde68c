/*
 * Builds the control editor of a page-design wizard and moves data between that editor, per-row
 * hidden fields and the wizard steps. LoadDivControls reads the two-dimensional controlarr array
 * and creates the editor controls in rows of two HTML tables on the form. In that array, column 0
 * holds a type code, column 1 the control ID, column 2 the caption and column 3 a bind id for
 * drop-downs. LoadHiddenControls copies what the user entered into hidden fields named from the
 * page prefix, the control ID and a row counter, then clears the editor. The wizard's Next handler
 * generates IDs, checks text sizes and loads the later steps. LoadTable and manipulateColumn shape
 * stored attribute and control rows into a table whose columns are the controlarr IDs.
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
using System.Web.SessionState;

public partial class app_frame_Default2 : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Creates and loads the controls dynamically from the array to respective div sections.
    /// If you want to a append new control then add the name and type of the control to the controlarr array.
    /// </summary>
    private void LoadDivControls()
    {
        // When true, the current row has already been added to a table, so the next iteration
        // starts a new HtmlTableRow. When false, the next control's cells are appended to the same
        // row object.
        bool bln_row_done = false;
        database = new HDDatabase();
        dynamicDisplay = new DynamicDisplayI();
        HtmlTable div_tbl_cont = (HtmlTable)dynamicDisplay.FindControl(this.frmObj.Controls, "div_tbl_cont");
        HtmlTable div_tbl_adv = (HtmlTable)dynamicDisplay.FindControl(this.frmObj.Controls, "div_tbl_adv");
        // This row object is reused across iterations until one of the placement rules at the end
        // of the loop adds it to a table.
        HtmlTableRow trobj = new HtmlTableRow();
        HtmlTableCell tdobj = new HtmlTableCell();
        Label lblobj = new Label();
        TextBox txtobj = new TextBox();
        DropDownList ddlobj = new DropDownList();
        CheckBox chkobj = new CheckBox();
        string strHTType = "";

        // GetUpperBound(0) is the last row index, so the <= comparison includes the final entry.
        for (int i = 0; i <= this.controlarr.GetUpperBound(0); i++)
        {

            if (bln_row_done)
            {
                trobj = new HtmlTableRow();
            }

            // A fresh label is created each pass so that cells added in earlier passes keep their
            // own label instances.
            lblobj = new Label();
            lblobj.CssClass = "controllabelfont";
            

            strHTType = controlarr[i, 0].ToString();
            switch (strHTType.ToUpper())
            {
                // The "DA" and "DT" codes create no controls, but the placement rules after the
                // switch still run for them, using their ID.
                case "DA":
                    break;

                case "DT":
                    break;

                case "HC":
                    //If it is a Hidden control then place it within a tablecell 
                    tdobj = new HtmlTableCell();
                    HiddenField hiddenobj = new HiddenField();
                    hiddenobj.ID = controlarr[i, 1].ToString();
                    tdobj.Controls.Add(hiddenobj);
                    trobj.Controls.Add(tdobj);
                    break;

                case "TB":
                    //If it is a TextBox control then place a table cell contain the control name 
                    //and create a tablecell and place a textbox
                    tdobj = new HtmlTableCell();
                    lblobj.Text = controlarr[i, 2].ToString();
                    lblobj.CssClass = "controllabelfont";
                    // The two row-id boxes are still created so they post back a value, but they
                    // and their captions are hidden from the user.
                    if (controlarr[i, 1].ToString() == "att_af_row_id" || controlarr[i, 1].ToString() == "ctr_af_row_id")
                    {
                        lblobj.Visible = false;
                    }
                    tdobj.Controls.Add(lblobj);
                    trobj.Controls.Add(tdobj);

                    tdobj = new HtmlTableCell();
                    txtobj = new TextBox();
                    txtobj.ID = controlarr[i, 1].ToString();
                    if (controlarr[i, 1].ToString() == "att_af_row_id" || controlarr[i, 1].ToString() == "ctr_af_row_id")
                    {
                        txtobj.Visible = false;
                    }
                    txtobj.CssClass = "controlfont";
                    // Leaving the control-name box runs the client script SetControlID.
                    if (controlarr[i, 1].ToString() == "txt_control_name")
                    {
                        txtobj.Attributes.Add("onblur", "javascript:SetControlID();");
                    }
                    tdobj.Controls.Add(txtobj);
                    // The control-ID and control-name boxes get a red " Required Field" label in
                    // the same cell. The IDs vld_control_id and vld tell the two labels apart.
                    if (controlarr[i, 1].ToString() == "txt_control_id")
                    {
                        Label lblsp = new Label();
                        lblsp.ID = "vld_control_id";
                        lblsp.Text = " Required Field";
                        lblsp.CssClass = "defaultFont";
                        lblsp.ForeColor = System.Drawing.Color.Red;
                        lblsp.Font.Size = 8;
                        tdobj.Controls.Add(lblsp);
                    }
                    if (controlarr[i, 1].ToString() == "txt_control_name")
                    {
                        Label lblsp = new Label();
                        lblsp.ID = "vld";
                        lblsp.Text = " Required Field";
                        lblsp.CssClass = "defaultFont";
                        lblsp.ForeColor = System.Drawing.Color.Red;
                        lblsp.Font.Size = 8;
                        tdobj.Controls.Add(lblsp);
                    }
                    trobj.Controls.Add(tdobj);

                    break;

                case "CB":
                    //If it is a Checkbox control then place a table cell contain the control name
                    //and create a tablecell and place a controlname
                    tdobj = new HtmlTableCell();
                    lblobj.Text = controlarr[i, 2].ToString();
                    tdobj.Controls.Add(lblobj);
                    trobj.Controls.Add(tdobj);

                    tdobj = new HtmlTableCell();
                    chkobj = new CheckBox();
                    chkobj.ID = controlarr[i, 1].ToString();
                    // to save the default checked / Unchecked state used or not.
                    chkobj.EnableViewState = true;
                    tdobj.Controls.Add(chkobj);
                    trobj.Controls.Add(tdobj);
                    break;

                case "DD":

                    //If it is a DropDown control then place a table cell contain the control name
                    //and create a tablecell and place a DropDown Control
                    string strTable = "";
                    string strFilter = "";
                    string strValue = "";
                    string strText = "";
                    string strSelect = "";

                    tdobj = new HtmlTableCell();
                    lblobj.Text = controlarr[i, 2].ToString();
                    tdobj.Controls.Add(lblobj);
                    trobj.Controls.Add(tdobj);

                    tdobj = new HtmlTableCell();
                    ddlobj = new DropDownList();
                    ddlobj.ID = controlarr[i, 1].ToString();
                    ddlobj.CssClass = "controlfont";

                    // The bind id in column 3 selects one sy_bnd entry. Four separate lookups read
                    // its source table, optional filter, value column and text column.
                    strTable = database.GetColumnValue("sy_bnd", "bind_table", "bind_id = " + controlarr[i, 3].ToString());
                    strFilter = database.GetColumnValue("sy_bnd", "bind_parameter", "bind_id = " + controlarr[i, 3].ToString());
                    strValue = database.GetColumnValue("sy_bnd", "bind_value", "bind_id = " + controlarr[i, 3].ToString());
                    strText = database.GetColumnValue("sy_bnd", "bind_text", "bind_id = " + controlarr[i, 3].ToString());

                    // Example: with bind_table "t", bind_parameter "a=1" and bind_text "n", the
                    // query becomes "Select * from t where a=1 order by n". With an empty filter
                    // it becomes "Select * from t order by n".
                    strSelect = "Select * from " + strTable;

                    if (strFilter != "")
                    {
                        strSelect = strSelect + " where " + strFilter + " order by " + strText;
                    }
                    else
                    {
                        strSelect = strSelect + " order by " + strText;
                    }
                    // Only the data-bind drop-down's query passes through applysecurity before it
                    // runs.
                    if (controlarr[i, 1].ToString() == "dd_databind")
                    {
                        strSelect = applysecurity(strSelect);
                    }
                    DataTable dtaTemp = database.GetDataTable(strSelect);

                    // A blank first row lets the user choose nothing. The object-type and
                    // data-type lists skip it because they are preselected below, and the section
                    // list skips it because it is filled differently.
                    if (controlarr[i, 1].ToString() != "dd_typeobject" && controlarr[i, 1].ToString() != "dd_datatype" && controlarr[i, 1].ToString() != "dd_section_name")
                    {
                        dtaTemp.Rows.InsertAt(dtaTemp.NewRow(), 0);
                    }
                    // The section list ignores dtaTemp. getandFillSectionCombo fills it from the
                    // sections already used on this page and adds a Tags text box to the same
                    // cell.
                    if (controlarr[i, 1].ToString() == "dd_section_name")
                    {
                        getandFillSectionCombo(ref tdobj, ref ddlobj);
                    }
                    else
                    {
                        ddlobj.DataSource = dtaTemp;
                        ddlobj.DataTextField = strText;
                        ddlobj.DataValueField = strValue;
                        ddlobj.SelectedIndex = 0;
                        ddlobj.DataBind();
                    }
                    // These defaults are set after DataBind, so the values "TB" and "TX" are
                    // expected to be present in the bound lists.
                    if (controlarr[i, 1].ToString() == "dd_typeobject")
                    {
                        ddlobj.SelectedValue = "TB";
                    }
                    else if (controlarr[i, 1].ToString() == "dd_datatype")
                    {
                        ddlobj.SelectedValue = "TX";
                    }
                    tdobj.Controls.Add(ddlobj);
                    trobj.Controls.Add(tdobj);
                    break;
                default:
                    break;
            }


            // Placement by control ID: dd_databind leaves the row open, so the next control joins
            // it. dd_inputmask, cb_is_section, dd_section_name and cb_is_search go to the advanced
            // table, and ctr_af_row_id goes to the main table. After cb_is_section or
            // dd_section_name the flag stays false, so the next control's cells are appended to a
            // row that is already in the advanced table.
            if (controlarr[i, 1].ToString() == "dd_databind")
            {
                bln_row_done = false;

            }
            else if (controlarr[i, 1].ToString() == "dd_inputmask")
            {
                div_tbl_adv.Controls.Add(trobj);
                bln_row_done = true;
            }
            else if (controlarr[i, 1].ToString() == "cb_is_section")
            {
                div_tbl_adv.Controls.Add(trobj);
                bln_row_done = false;
            }
            else if (controlarr[i, 1].ToString() == "dd_section_name")
            {
                div_tbl_adv.Controls.Add(trobj);
                bln_row_done = false;
            }
            else if (controlarr[i, 1].ToString() == "cb_is_search")
            {
                div_tbl_adv.Controls.Add(trobj);
                bln_row_done = true;
            }
            else if (controlarr[i, 1].ToString() == "ctr_af_row_id")
            {
                div_tbl_cont.Controls.Add(trobj);
                bln_row_done = true;
            }
            else if ((i + 1) % 2 != 0 && i != this.controlarr.GetUpperBound(0))
            {
                bln_row_done = false;
            }
            else
            {
                div_tbl_cont.Controls.Add(trobj);
                bln_row_done = true;
            }

        }
    }

    /// <summary>
    /// Lists the distinct section names stored in sy_pg_ctr for the current page key and binds them
    /// only when at least one exists. The drop-down is then hidden with display:none whether or not
    /// it was filled. A "Tags" text input of at most 50 characters is added to the cell instead,
    /// and LoadHiddenControls reads the section name from it.
    /// </summary>
    void getandFillSectionCombo(ref HtmlTableCell divhtcObj, ref DropDownList dd)
    {
        // Single quotes in the page key are doubled so that the key stays inside the SQL string
        // literal.
        string strSql = "select distinct section_name from sy_pg_ctr where page_id = '" + pg_rowkey.Value.Replace("'", "''") + "' order by section_name";

        DataTable dtaTemp = database.GetDataTable(strSql);
        if (dtaTemp.Rows.Count > 0)
        {
            dd.DataSource = dtaTemp;
            dd.DataTextField = "section_name";
            dd.DataValueField = "section_name";
            dd.DataBind();
        }
        dd.Style.Add("display", "none");

        HtmlInputText txtTags = new HtmlInputText();
        txtTags.Attributes["class"] = "controlfont";
        txtTags.ID = "Tags";
        txtTags.MaxLength = 50;
        divhtcObj.Controls.Add(txtTags);
    }
    /// <summary>
    /// Creates and loads the hidden controls dynamically from the array to respective div sections.
    /// If you want to a append new control then add the name and type of the control to the controlarr array.
    /// </summary>
    private void LoadHiddenControls(bool bln_update)
    {
        // bln_update selects the row counter. Insert mode reads _sys{page}_RowCount and update
        // mode reads updatecount_{page}. An empty value becomes 1, and a non-numeric value makes
        // Convert.ToInt32 throw.
        dynamicDisplay = new DynamicDisplayI();
        //Cast the uppage 
        HtmlInputHidden hidpage = (HtmlInputHidden)dynamicDisplay.FindControl(this.frmObj.Controls, "update_page");

        string strPage = hidpage.Value;
        int intCurrentCount = 0;
        if (!bln_update)
        {
            HtmlInputHidden hidsys = (HtmlInputHidden)dynamicDisplay.FindControl(this.frmObj.Controls, "_sys" + strPage + "_RowCount");
            intCurrentCount = hidsys.Value == "" ? 1 : Convert.ToInt32(hidsys.Value);
        }
        else
        {
            HtmlInputHidden hidsys = (HtmlInputHidden)dynamicDisplay.FindControl(this.frmObj.Controls, "updatecount_" + strPage);
            intCurrentCount = hidsys.Value == "" ? 1 : Convert.ToInt32(hidsys.Value);
        }

        HiddenField hiddenobj;
        string strHTType = "";

        for (int i = 0; i <= this.controlarr.GetUpperBound(0); i++)
        {
            if (!bln_update)
            {
                // Hidden-field names are built as page + control ID + counter, for example "pg1" +
                // "txt_size" + 3 gives "pg1txt_size3". Insert mode uses the member intRowCnt for
                // the counter, while update mode and the summary labels below use intCurrentCount.
                hiddenobj = (HiddenField)dynamicDisplay.FindControl(this.frmObj.Controls, strPage + controlarr[i, 1].ToString() + intRowCnt);
            }
            else
            {
                hiddenobj = (HiddenField)dynamicDisplay.FindControl(this.frmObj.Controls, strPage + controlarr[i, 1].ToString() + intCurrentCount);
            }
            strHTType = controlarr[i, 0].ToString();

            switch (strHTType.ToUpper())
            {
                case "DA":
                    break;

                case "DT":
                    break;

                case "TB":

                    TextBox txtobj = (TextBox)dynamicDisplay.FindControl(this.frmObj.Controls, controlarr[i, 1].ToString());
                    hiddenobj.Value = txtobj.Text;

                    // The first array entry's text also becomes the row's visible name label, and
                    // txt_size fills the row's size label. Both are HTML-encoded before display.
                    if (i == 0)
                    {
                        Label lblobj = (Label)dynamicDisplay.FindControl(this.frmObj.Controls, strPage + "lbl_control" + intCurrentCount);
                        lblobj.Text = Context.Server.HtmlEncode(txtobj.Text);
                    }
                    if (controlarr[i, 1].ToString() == "txt_size")
                    {
                        Label lblobj = (Label)dynamicDisplay.FindControl(this.frmObj.Controls, strPage + "lbl_size" + intCurrentCount);
                        lblobj.Text = Context.Server.HtmlEncode(txtobj.Text);
                    }
                    // The editor box is cleared after copying so that the next entry starts empty.
                    txtobj.Text = "";

                    break;

                case "CB":
                    CheckBox chkobj = (CheckBox)dynamicDisplay.FindControl(this.frmObj.Controls, controlarr[i, 1].ToString());
                    // Check states are stored as the strings "True" or "False".
                    hiddenobj.Value = chkobj.Checked.ToString();
                    chkobj.Checked = false;
                    break;

                case "DD":
                    DropDownList ddlobj = (DropDownList)dynamicDisplay.FindControl(this.frmObj.Controls, controlarr[i, 1].ToString());

                    // The section drop-down is hidden, so the section name comes from the Tags
                    // text box.
                    if (controlarr[i, 1].ToString() == "dd_section_name")
                    {
                        HtmlInputText txtTags = (HtmlInputText)dynamicDisplay.FindControl(this.frmObj.Controls, "Tags");
                        hiddenobj.Value = txtTags.Value;
                    }
                    else
                    {
                        hiddenobj.Value = ddlobj.SelectedValue;
                    }

                    // The object-type and data-type labels show the raw selected value, without
                    // encoding.
                    if (controlarr[i, 1].ToString() == "dd_typeobject")
                    {
                        Label lblobj = (Label)dynamicDisplay.FindControl(this.frmObj.Controls, strPage + "lbl_objecttype" + intCurrentCount);
                        lblobj.Text = ddlobj.SelectedValue;
                    }
                    if (controlarr[i, 1].ToString() == "dd_datatype")
                    {
                        Label lblobj = (Label)dynamicDisplay.FindControl(this.frmObj.Controls, strPage + "lbl_datatype" + intCurrentCount);
                        lblobj.Text = ddlobj.SelectedValue;
                    }
                    break;

                default:
                    break;
            }
        }

    }

    #region Events

    protected void pagewizard_FinishButtonClick(object sender, WizardNavigationEventArgs e)
    {
        FinishPage();
    }

    /// <summary>
    /// Each NextStepIndex value triggers different work: step 1 generates IDs or loads the wizard,
    /// step 2 is gated by the size check, and steps 3 and 4 load page events, child rows and event
    /// rows. Setting e.Cancel keeps the user on the current step.
    /// </summary>
    protected void pagewizard_NextButtonClick(object sender, WizardNavigationEventArgs e)
    {
        database = new HDDatabase();
        if (e.NextStepIndex == 1)
        {
            // A new or copied page set derives all its IDs from the entered name. The page, object
            // and business IDs add the prefixes "p_", "ob_" and "bu_" to the generated page-set
            // ID.
            if (IsCopy || !IsEdit)
            {
                txtpsid.Text = GenerateID(Context.Server.HtmlEncode(txtpsname.Text));
                ps_id.Value = GenerateID(txtpsid.Text);
                pg_id.Value = "p_" + GenerateID(txtpsid.Text);
                obj_id.Value = "ob_" + GenerateID(txtpsid.Text);
                obj_bu_id.Value = "bu_" + GenerateID(txtpsid.Text);

                // If sy_pgs already holds a pageset_id matching the generated name, navigation is
                // cancelled with a message. Otherwise the wizard is loaded.
                string strExistingId = database.GetColumnValue("sy_pgs", "pageset_id", "pageset_id = '" + Context.Server.HtmlEncode(GenerateID(txtpsname.Text).Replace("'", "''")) + "'");
                if (strExistingId.Trim().Length > 0)
                {
                    lbl_pageid.Text = "Page already exists! ";
                    e.Cancel = true;
                }
                else
                {
                    this.LoadWizard(false);
                }
            }
            else
            {
                this.LoadWizard(false);
            }
        }

        if (e.NextStepIndex == 2)
        {
            string strMessage = "";
            // Moving to step 2 is blocked while any text attribute exceeds the allowed size. The
            // error message says "Updation" or "Insertion" depending on IsEdit.
            if (!validateDataType(ref strMessage))
            {
                lblMessage.Text = wrapItAsMessage("&nbsp;<img src='Images/error.gif' border='0'>&nbsp;" + (IsEdit ? "Updation" : "Insertion") + " not successful. <br />" + strMessage, true);
                e.Cancel = true; // will achieve staying in the same step
            }
        }

        if (e.NextStepIndex == 3)
        {
            LoadWizardPageEvents();
            GetPageChildRows();
        }
        if (e.NextStepIndex == 4)
        {
            GetPageEventRows();
        }
    }

    /// <summary>
    /// Scans the p_dobj_att table of the session dataset and stops at the first "TX" attribute
    /// whose size exceeds 4000. A size that is not an integer counts as 0. If the dataset or table
    /// is missing, the method returns true. Example: attrib_size "5000" with type TX sets the
    /// message and returns false.
    /// </summary>
    private bool validateDataType(ref string message)
    {
        bool validDataType = true;
        if (Session["dseObjectInputInfo"] != null && ((DataSet)Session["dseObjectInputInfo"]).Tables["p_dobj_att"] != null)
        {
            DataTable dtObject = ((DataSet)Session["dseObjectInputInfo"]).Tables["p_dobj_att"];
            int size;

            foreach (DataRow dr in dtObject.Rows)
            {
                if (!int.TryParse(dr["attrib_size"].ToString().Trim(), out size))
                    size = 0;
                if (dr["attrib_data_type"].Equals("TX") && size > 4000)
                {
                    message = "The size (" + dr["attrib_size"].ToString() + ") given to the control '" + dr["attrib_name"].ToString() + "' exceeds the maximum allowed(4000).";
                    validDataType = false;
                    break;
                }
            }
        }
        return validDataType;
    }

    /// <summary>
    /// Names the table strpage and adds one column per controlarr ID, all using the default string
    /// type. Every column name assigned below must therefore appear in controlarr, or the
    /// assignment throws. One row is added for each attribute of the current object.
    /// </summary>
    private void LoadTable(DataTable dtData, string strpage)
    {
        dtData.TableName = strpage;
        DataColumn dcData;
        DataRow drData;
        for (int i = 0; i <= this.controlarr.GetUpperBound(0); i++)
        {
            dcData = new DataColumn();
            dcData.ColumnName = controlarr[i, 1].ToString();
            dtData.Columns.Add(dcData);
        }


        foreach (DataRow drObjInput in dseObjectInputInfo.Tables["p_dobj_att"].Select("object_id = '" + obj_rowkey.Value + "'"))
        {
            drData = dtData.NewRow();

            // The control rows on the current page that match this attribute all write into the
            // same new row, so the last match wins. With no match, the row is added with every
            // column left null.
            DataRow[] drCtrInput = dsePageInputInfo.Tables["p_pg_ctr"].Select("page_id = '" + pg_rowkey.Value
                                                                + "' and control_attrib_id='" + drObjInput["attrib_id"] + "'");
            foreach (DataRow drTemp in drCtrInput)
            {
                drData["txt_control_id"] = drTemp["control_id"];
                drData["txt_control_name"] = drTemp["control_name"];
                drData["ctr_af_row_id"] = drTemp["af_row_id"];
                drData["att_af_row_id"] = drObjInput["af_row_id"];
                drData["dd_databind"] = drTemp["control_bind_id"];
                drData["dd_inputmask"] = drTemp["input_mask_format"];
                drData["cb_is_section"] = drTemp["is_section"];
                drData["dd_section_name"] = drTemp["section_name"];
                drData["cb_is_search"] = drTemp["is_search"];
                drData["cb_visible"] = drTemp["control_visible"];
                drData["cb_readonly"] = drTemp["read_only"];

                // Search settings come from the first p_pgs_srh row with this attribute id. If
                // none exists, both flags are set to the string "False".
                DataRow[] arrRows = dsePagesetInputInfo.Tables["p_pgs_srh"].Select("search_attrib_id = '" + drObjInput["attrib_id"] + "'");
                if (arrRows.Length > 0)
                {
                    drData["cb_list"] = arrRows[0]["list_flag"].ToString();
                    drData["cb_filter"] = arrRows[0]["quick_search"].ToString();
                }
                else
                {
                    drData["cb_list"] = "False";
                    drData["cb_filter"] = "False";
                }

                drData["dd_typeobject"] = drTemp["control_html"];
                drData["txt_desc"] = drObjInput["attrib_description"];
                drData["txt_seq"] = drTemp["control_seq"];
                drData["dd_datatype"] = drTemp["control_attrib_type"];
                drData["txt_size"] = drObjInput["attrib_size"];
                drData["txt_default"] = drTemp["default_value"];
                drData["cb_unique"] = drObjInput["is_primary"];
                drData["txt_tooltip"] = drObjInput["object_tooltip"];
            }
            dtData.Rows.Add(drData);
        }
    }

    /// <summary>
    /// Replaces null values in the named column with "False". It does nothing if the column is
    /// missing or the table has no rows.
    /// </summary>
    private void manipulateColumn(System.Data.DataTable dtaData, string columnName)
    {
        if (dtaData.Columns.Contains(columnName) == false)
            return;

        if (dtaData.Rows.Count < 1)
            return;

        foreach (DataRow dr in dtaData.Rows)
        {
            if (dr[columnName] == System.DBNull.Value)
                dr[columnName] = "False";
        }
    }

    #endregion

}
