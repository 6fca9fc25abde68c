/*
 * Builds the in-memory DataSets for an object, its page and its pageset from the wizard's form
 * controls, then adjusts them before they are saved. GetDataset is called with a pageset group
 * name and a list of table names. For each named table it clears the table and refills it from
 * SelChildPage items and from hidden fields in generated HtmlTable grids, which are found by a
 * prefix, a field key and a row index. ModifyDataSets then reuses stored af_row_id values when a
 * pageset is edited, maps default columns, drops default attributes on copy, turns master-detail
 * rows into page controls and flags composite keys. DefaultColumnUpdate stamps audit and owner
 * columns on the twelve tables of dseInputInfo, and the click handlers reload wizard sections
 * according to GlobalValues flags.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.OleDb;

public partial class app_frame_Default2 : System.Web.UI.Page
{
    /// <summary>
    /// Rebuilds tables of dseObj from the current form state. strpageset only chooses which of
    /// three branches runs, while the "page_id" column of each dtaPage row names the actual table
    /// to fill. A strpageset that matches no case leaves dseObj untouched. Tables are cleared
    /// before they are refilled, so rows already in them are replaced rather than merged.
    /// </summary>
    private void GetDataset(DataSet dseObj, string strpageset, DataTable dtaPage, DataTable dtaPageCtrl)
    {
        database = new HDDatabase();
        #region Declarations
        string strrowtype;
        DataRow dtrNewRow;
        // sr supplies getHashKey, which gives a new af_row_id wherever the form holds no existing
        // key for a row.
        ScreenReader sr = new ScreenReader();
        int q;
        int r;
        int z;
        HtmlTable tabl;
        HiddenField hdn;
        HtmlTable tblsrh;
        HiddenField hdplsrh;
        int w;
        int x;
        HiddenField hdnList;
        string sSeq;
        HiddenField hdnprmFld;
        HiddenField hdnchlFld;
        HiddenField hdnGrupFld;
        #endregion
        #region For Each Tables in PageSet
        // The lower-cased match makes the group name case-insensitive. Several labels share one
        // branch, and inside a branch only the table names in dtaPage decide what is written.
        switch (strpageset.ToLower())
        {
            case "ps_dobj":
            case "ps_dobj_att":
            case "ps_dobj_mas_detail":
                #region p_dobj/p_dobj_att/p_dobj_mas_detail
                // Each listed table is cleared, but rows are only built for p_dobj and p_dobj_att.
                // Any other name in this group, such as p_dobj_mas_detail, ends up empty.
                for (q = 0; q < dtaPage.Rows.Count; q++)
                {
                    strrowtype = dtaPage.Rows[q]["page_id"].ToString();
                    dseObj.Tables[strrowtype].Clear();

                    if (strrowtype == "p_dobj")
                    {
                        // One p_dobj row is added for each SelChildPage item, and each row takes
                        // the same page-level control values.
                        foreach (ListItem li_Variable in SelChildPage.Items)
                        {
                            dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                            dtrNewRow["object_id"] = obj_id.Value;
                            dtrNewRow["object_name"] = txtpsname.Text;
                            dtrNewRow["object_table"] = obj_bu_id.Value;
                            dtrNewRow["af_row_id"] = obj_rowkey.Value;
                            dtrNewRow["associate_notes"] = chk_associate_notes.Checked;
                            // owner_id is written only when the schema has that column, so the
                            // same code works with tables that lack it.
                            if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                            {
                                dtrNewRow["owner_id"] = owner_id.Value;
                            }
                            dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                        }
                    }
                    else if (strrowtype == "p_dobj_att")
                    {
                        dseObj.Tables[strrowtype].Clear();
                        foreach (ListItem li_Variable in SelChildPage.Items)
                        {
                            z = 0;
                            // Each child item's attribute grid is the HtmlTable whose ID is "tbl_"
                            // plus the item value.
                            tabl = (HtmlTable)dynamicDisplay.FindControl(frmObj.Controls, "tbl_" + li_Variable.Value);
                            foreach (HtmlTableRow row in tabl.Rows)
                            {
                                // z numbers the data rows from 1 and stops after Rows.Count - 1 of
                                // them, so one table row is never read. The row object itself is
                                // not used; only the count matters. For example, a 4-row table
                                // gives z = 1, 2, 3.
                                if (z < (tabl.Rows.Count - 1))
                                {
                                    z++;
                                    dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                                    dtrNewRow["object_id"] = obj_rowkey.Value;

                                    // Hidden field IDs are the item value, then a field key, then
                                    // z. For item "A" and z = 2 this is "Aatt_af_row_id2". An
                                    // empty value means the row has no key yet, so a new hash key
                                    // is generated; otherwise the existing key is kept.
                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "att_af_row_id" + z);
                                    dtrNewRow["af_row_id"] = (hdn.Value == "" ? sr.getHashKey() : hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_control_id" + z);
                                    // attrib_id and attrib_name are derived by GenerateID and
                                    // GenerateName from the entered control id and name, not
                                    // copied as typed.
                                    dtrNewRow["attrib_id"] = GenerateID(hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_control_name" + z);
                                    dtrNewRow["attrib_name"] = GenerateName(hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_desc" + z);
                                    dtrNewRow["attrib_description"] = hdn.Value;

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_tooltip" + z);
                                    dtrNewRow["object_tooltip"] = hdn.Value;

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "dd_datatype" + z);
                                    dtrNewRow["attrib_data_type"] = hdn.Value;

                                    // attrib_seq is the row's position in the grid, not a value
                                    // entered by the user.
                                    dtrNewRow["attrib_seq"] = z;

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "cb_unique" + z);
                                    // An unchecked box leaves its hidden field empty, and that is
                                    // stored as the string "False".
                                    dtrNewRow["is_primary"] = (hdn.Value == "" ? "False" : hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_size" + z);
                                    dtrNewRow["attrib_size"] = hdn.Value;

                                    if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                    {
                                        dtrNewRow["owner_id"] = owner_id.Value;
                                    }
                                    dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                                }
                            }
                        }
                    }
                }
                #endregion
                break;
            case "ps_page":
            case "ps_pg_ctr":
            case "ps_pg_event":
            case "ps_pg_key":
                #region For Each Tables of p_page
                for (int s = 0; s < dtaPage.Rows.Count; s++)
                {
                    strrowtype = dtaPage.Rows[s]["page_id"].ToString();
                    // p_pg gets one row for each SelChildPage item. The per-item settings come
                    // from controls named "Txt_No_Con_", "mul_rec" and "dis_con_" followed by the
                    // item value.
                    if (strrowtype == "p_pg")
                    {
                        // Adding the data to p_pg
                        dseObj.Tables[strrowtype].Clear();
                        foreach (ListItem li_Variable in SelChildPage.Items)
                        {
                            TextBox txtcon = (TextBox)dynamicDisplay.FindControl(frmObj.Controls, "Txt_No_Con_" + li_Variable.Value);
                            CheckBox cbmul = (CheckBox)dynamicDisplay.FindControl(frmObj.Controls, "mul_rec" + li_Variable.Value);
                            CheckBox cbdis = (CheckBox)dynamicDisplay.FindControl(frmObj.Controls, "dis_con_" + li_Variable.Value);

                            dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                            // page_desc is filled only when the schema has it.
                            if (dtrNewRow.Table.Columns.Contains("page_desc"))
                            {
                                dtrNewRow["page_desc"] = txt_page_tooltip.Text;
                            }
                            dtrNewRow["page_id"] = pg_id.Value;
                            dtrNewRow["page_name"] = txtpsname.Text;
                            dtrNewRow["page_table_name"] = obj_bu_id.Value;
                            dtrNewRow["object_id"] = obj_id.Value;
                            dtrNewRow["af_row_id"] = pg_rowkey.Value;
                            dtrNewRow["page_view"] = ddtemp.SelectedValue;
                            dtrNewRow["page_icon"] = ddpageicon.SelectedValue;
                            dtrNewRow["is_next_step_enabled"] = chkenablenextstep.Checked;
                            dtrNewRow["is_rel_info_enabled"] = chkenablerelatedinfo.Checked;
                            dtrNewRow["multiple_recs_page"] = cbmul.Checked;
                            dtrNewRow["control_per_row"] = txtcon.Text;
                            dtrNewRow["first_row_caption_only"] = cbdis.Checked;
                            // Only one modification stamp is written: modified_date when it
                            // exists, otherwise modified_at. DefaultColumnUpdate writes these
                            // columns again later as strings.
                            if (dseObj.Tables[strrowtype].Columns.Contains("modified_date"))
                            {
                                dtrNewRow["modified_date"] = System.DateTime.Now;
                            }
                            else if (dseObj.Tables[strrowtype].Columns.Contains("modified_at"))
                            {
                                dtrNewRow["modified_at"] = System.DateTime.Now;

                            }
                            // Creation stamps are written only for a new record or a copy, so
                            // editing an existing page does not set a new creation time in this
                            // row.
                            if ((IsEdit == false || IsCopy == true) && dseObj.Tables[strrowtype].Columns.Contains("created_date"))
                            {
                                dtrNewRow["created_date"] = System.DateTime.Now;
                            }
                            else if ((IsEdit == false || IsCopy == true) && dseObj.Tables[strrowtype].Columns.Contains("created_at"))
                            {
                                dtrNewRow["created_at"] = System.DateTime.Now;
                            }
                            if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                            {
                                dtrNewRow["owner_id"] = owner_id.Value;
                            }
                            dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                        }
                    }
                    else if (strrowtype == "p_pg_ctr")
                    {
                        // Adding the data to p_pg_ctr
                        dseObj.Tables[strrowtype].Clear();

                        foreach (ListItem li_Variable in SelChildPage.Items)
                        {
                            z = 0;
                            // This reads the same "tbl_" grid as the attribute branch, so the same
                            // z indexes map both an attribute and its page control.
                            tabl = (HtmlTable)dynamicDisplay.FindControl(frmObj.Controls, "tbl_" + li_Variable.Value);
                            foreach (HtmlTableRow row in tabl.Rows)
                            {
                                if (z < (tabl.Rows.Count - 1))
                                {
                                    z++;

                                    dtrNewRow = dseObj.Tables[strrowtype].NewRow();

                                    // control_seq takes the grid's txt_seq text as entered; it is
                                    // not z.
                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_seq" + z);
                                    dtrNewRow["control_seq"] = hdn.Value;

                                    // Page controls point to the page through pg_rowkey, the
                                    // page's af_row_id, not through pg_id.
                                    dtrNewRow["page_id"] = pg_rowkey.Value;

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "ctr_af_row_id" + z);
                                    dtrNewRow["af_row_id"] = (hdn.Value == "" ? sr.getHashKey() : hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_control_id" + z);
                                    dtrNewRow["control_id"] = GenerateID(hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_control_name" + z);
                                    dtrNewRow["control_name"] = GenerateName(hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "dd_typeobject" + z);
                                    dtrNewRow["control_html"] = hdn.Value;

                                    // control_attrib_id is produced from the same txt_control_id
                                    // value that gave control_id.
                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_control_id" + z);
                                    dtrNewRow["control_attrib_id"] = GenerateID(hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "dd_datatype" + z);
                                    dtrNewRow["control_attrib_type"] = hdn.Value;

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "dd_databind" + z);
                                    dtrNewRow["control_bind_id"] = hdn.Value;

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "dd_inputmask" + z);
                                    dtrNewRow["input_mask_format"] = hdn.Value;

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "cb_visible" + z);
                                    // Like the other checkbox fields, an empty visible, read-only,
                                    // section or search flag is saved as "False".
                                    dtrNewRow["control_visible"] = (hdn.Value == "" ? "False" : hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "cb_readonly" + z);
                                    dtrNewRow["read_only"] = (hdn.Value == "" ? "False" : hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "cb_is_section" + z);
                                    dtrNewRow["is_section"] = (hdn.Value == "" ? "False" : hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "dd_section_name" + z);
                                    dtrNewRow["section_name"] = hdn.Value;

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "cb_is_search" + z);
                                    dtrNewRow["is_search"] = (hdn.Value == "" ? "False" : hdn.Value);

                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_default" + z);
                                    dtrNewRow["default_value"] = hdn.Value;

                                    if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                    {
                                        dtrNewRow["owner_id"] = owner_id.Value;
                                    }
                                    dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                                }
                            }
                            // Default columns are appended for a new page, or on edit when no row
                            // has control_id 'af_row_id'. The check sits inside the per-item loop,
                            // so with several SelChildPage items on a new page the defaults are
                            // appended once for each item.
                            if (IsEdit == false || dseObj.Tables[strrowtype].Select("control_id = 'af_row_id'").Length == 0)
                            {
                                foreach (DataRow drDefault in dt_default_col.Rows)
                                {
                                    dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                                    // The sequence is offset by 1000 from the current row count.
                                    // If 5 rows are already present, the first default gets 1005
                                    // and the next gets 1006, since each Add raises the count.
                                    dtrNewRow["control_seq"] = dseObj.Tables[strrowtype].Rows.Count + 1000;
                                    dtrNewRow["page_id"] = pg_rowkey.Value;
                                    dtrNewRow["af_row_id"] = sr.getHashKey();
                                    dtrNewRow["control_id"] = drDefault["mem_id"].ToString();
                                    dtrNewRow["control_name"] = drDefault["mem_name"].ToString();
                                    // Default columns are stored as hidden text controls
                                    // ("TB"/"TX", not visible) unless changed just below.
                                    dtrNewRow["control_html"] = "TB";
                                    dtrNewRow["control_attrib_id"] = drDefault["mem_id"].ToString();
                                    dtrNewRow["control_attrib_type"] = "TX";
                                    dtrNewRow["control_visible"] = "False";
                                    dtrNewRow["is_section"] = "False";
                                    dtrNewRow["is_search"] = "False";
                                    dtrNewRow["read_only"] = "False";

                                    // The owner_id default column is made visible and bound to
                                    // mem_value3 parsed as an integer. Convert.ToInt32 throws a
                                    // FormatException if that trimmed text is not a number.
                                    if (dtrNewRow["control_id"].ToString().ToLower() == "owner_id")
                                    {
                                        dtrNewRow["control_visible"] = true;
                                        dtrNewRow["control_html"] = "TB";
                                        dtrNewRow["control_bind_id"] = Convert.ToInt32(drDefault["mem_value3"].ToString().Trim());
                                    }

                                    if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                    {
                                        dtrNewRow["owner_id"] = owner_id.Value;
                                    }

                                    dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                                }
                            }
                        }
                    }
                }
                #endregion
                break;
            case "ps_pageset":
            case "ps_pgs_mem":
            case "ps_pgs_srh":
            case "pgs_mode":
            case "pgs_mode_fields":
                #region For Each Tables of p_pageset
                for (int aa = 0; aa < dtaPage.Rows.Count; aa++)
                {
                    strrowtype = dtaPage.Rows[aa]["page_id"].ToString();
                    dseObj.Tables[strrowtype].Clear();

                    // p_pgs always gets exactly one row, built from the pageset header controls.
                    if (strrowtype == "p_pgs")
                    {
                        dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                        dtrNewRow["pageset_id"] = txtpsid.Text;
                        dtrNewRow["pageset_name"] = txtpsname.Text;
                        dtrNewRow["Pageset_template"] = ddtemp.Text;
                        dtrNewRow["af_row_id"] = ps_rowkey.Value;
                        if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                        {
                            dtrNewRow["owner_id"] = owner_id.Value;
                        }

                        dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                    }
                    else if (strrowtype == "p_pgs_mem")
                    {
                        // r numbers the member pages from 1 in SelChildPage order and becomes
                        // page_seq.
                        r = 0;
                        foreach (ListItem li_Variable in SelChildPage.Items)
                        {
                            r++;

                            dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                            dtrNewRow["pageset_id"] = ps_rowkey.Value;
                            dtrNewRow["page_id"] = pg_id.Value;
                            dtrNewRow["page_seq"] = r;
                            dtrNewRow["page_name"] = txtpsname.Text;
                            dtrNewRow["object_id"] = obj_id.Value;
                            // Only the first member is marked as master; the other rows leave
                            // is_master unassigned.
                            if (r == 1)
                            {
                                dtrNewRow["is_master"] = "True";
                            }
                            // Member rows always get a new hash key here. On a plain edit,
                            // ModifyDataSets replaces it with the stored key when one matches.
                            dtrNewRow["af_row_id"] = sr.getHashKey();

                            if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                            {
                                dtrNewRow["owner_id"] = owner_id.Value;
                            }
                            dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                        }
                    }
                    else if (strrowtype == "p_pgs_srh")
                    {
                        // x counts search rows across all items, but the value it writes into
                        // search_seq is overwritten a few lines down by the grid's txt_seq value.
                        x = 0;
                        foreach (ListItem li_Variable in SelChildPage.Items)
                        {
                            w = 0;
                            tblsrh = (HtmlTable)dynamicDisplay.FindControl(frmObj.Controls, "tbl_" + li_Variable.Value);
                            foreach (HtmlTableRow row in tblsrh.Rows)
                            {
                                if (w < (tblsrh.Rows.Count - 1))
                                {
                                    w++;
                                    hdnList = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "cb_list" + w);
                                    hdn = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "cb_filter" + w);
                                    // A grid row becomes a search row only if its list or filter
                                    // flag reads "true", compared without regard to case.
                                    if (hdnList.Value.ToLower() == "true" || hdn.Value.ToLower() == "true")
                                    {
                                        x++;
                                        dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                                        dtrNewRow["pageset_id"] = ps_rowkey.Value;
                                        dtrNewRow["search_seq"] = x;

                                        hdplsrh = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_seq" + w);
                                        sSeq = hdplsrh.Value;
                                        // A blank or whitespace-only sequence is saved as "1".
                                        if (hdplsrh.Value.Trim() == "")
                                        {
                                            sSeq = "1";
                                        }

                                        dtrNewRow["search_seq"] = sSeq;
                                        dtrNewRow["page_id"] = pg_id.Value;

                                        hdplsrh = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_control_id" + w);
                                        dtrNewRow["search_attrib_id"] = GenerateID(hdplsrh.Value);

                                        hdplsrh = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, li_Variable.Value + "txt_control_name" + w);
                                        dtrNewRow["search_attrib_name"] = GenerateName(hdplsrh.Value);

                                        // list_flag and quick_search keep the raw hidden-field
                                        // text, which may be empty when the other flag caused the
                                        // row to be saved.
                                        dtrNewRow["list_flag"] = hdnList.Value;
                                        dtrNewRow["quick_search"] = hdn.Value;
                                        dtrNewRow["af_row_id"] = sr.getHashKey();

                                        if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                        {
                                            dtrNewRow["owner_id"] = owner_id.Value;
                                        }
                                        dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                                    }
                                }

                            }
                        }
                    }
                    else if (strrowtype == "p_pgs_mode")
                    {
                        //Save a p_pgs_mode row for each checked view mode
                        if (chkModeValue.Checked || chkCategoryValue.Checked)
                        {
                            // Each checked mode adds one row. The tree-view row is keyed by
                            // ps_mode_rowkey and the "CV" row by ps_mode_category_rowkey, and
                            // p_pgs_mode_fields uses those same keys as mode_id to attach its
                            // field rows.
                            if (chkModeValue.Checked == true)
                            {
                                dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                                dtrNewRow["pageset_id"] = ps_rowkey.Value;
                                dtrNewRow["af_row_id"] = ps_mode_rowkey.Value;
                                dtrNewRow["mode"] = "TV";//TreeView
                                if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                {
                                    dtrNewRow["owner_id"] = owner_id.Value;
                                }
                                dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                            }
                            if (chkCategoryValue.Checked == true)
                            {
                                dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                                dtrNewRow["pageset_id"] = ps_rowkey.Value;
                                dtrNewRow["af_row_id"] = ps_mode_category_rowkey.Value;
                                dtrNewRow["mode"] = "CV";
                                if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                {
                                    dtrNewRow["owner_id"] = owner_id.Value;
                                }
                                dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                            }
                        }
                    }
                    else if (strrowtype == "p_pgs_mode_fields")
                    {
                        //Save p_pgs_mode_fields Data i.e. Parent and Child Node with respect to pageset_mode
                        if (chkModeValue.Checked || chkCategoryValue.Checked)
                        {
                            // Checking the mode option adds two field rows, a PARENT_NODE and a
                            // CHILD_NODE, both linked to ps_mode_rowkey. Each reuses the key
                            // stored in its hidden field or gets a new hash key.
                            if (chkModeValue.Checked == true)
                            {
                                dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                                dtrNewRow["field_type"] = "PARENT_NODE";
                                dtrNewRow["field"] = ddlParentField.SelectedValue.ToString();
                                dtrNewRow["mode_id"] = ps_mode_rowkey.Value;
                                hdnprmFld = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, "hdnParentfield");
                                dtrNewRow["af_row_id"] = (hdnprmFld.Value == "" ? sr.getHashKey() : hdnprmFld.Value);
                                if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                {
                                    dtrNewRow["owner_id"] = owner_id.Value;
                                }
                                dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);

                                dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                                dtrNewRow["field_type"] = "CHILD_NODE";
                                dtrNewRow["field"] = ddlChildField.SelectedValue.ToString();
                                dtrNewRow["mode_id"] = ps_mode_rowkey.Value;
                                hdnchlFld = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, "hdnChildfield");
                                dtrNewRow["af_row_id"] = (hdnchlFld.Value == "" ? sr.getHashKey() : hdnchlFld.Value);
                                if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                {
                                    dtrNewRow["owner_id"] = owner_id.Value;
                                }
                                dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                            }

                            // The category option adds a single GROUPING row that is linked to the
                            // category mode's key.
                            if (chkCategoryValue.Checked == true)
                            {
                                dtrNewRow = dseObj.Tables[strrowtype].NewRow();
                                dtrNewRow["field_type"] = "GROUPING";
                                dtrNewRow["field"] = ddlCategoryField.SelectedValue.ToString();
                                dtrNewRow["mode_id"] = ps_mode_category_rowkey.Value;
                                hdnGrupFld = (HiddenField)dynamicDisplay.FindControl(frmObj.Controls, "hdnCategoryField");
                                dtrNewRow["af_row_id"] = (hdnGrupFld.Value == "" ? sr.getHashKey() : hdnGrupFld.Value);
                                if (dseObj.Tables[strrowtype].Columns.Contains("owner_id"))
                                {
                                    dtrNewRow["owner_id"] = owner_id.Value;
                                }
                                dseObj.Tables[strrowtype].Rows.Add(dtrNewRow);
                            }
                        }

                    }
                }
                #endregion
                break;
        }
        #endregion

    }
    /// <summary>
    /// Reloads the page event rows only while the event wizard flag is set; otherwise the click
    /// does nothing.
    /// </summary>
    private void tblbtn_Click(object sender, ImageClickEventArgs e)
    {
        if (GlobalValues.loadeventwizard == true)
        {
            GetPageEventRows();
        }
    }
    /// <summary>
    /// The three flags are checked independently, so more than one wizard section can be reloaded
    /// by one click, in the order written.
    /// </summary>
    private void tblremovebtn_Click(object sender, EventArgs e)
    {
        if (GlobalValues.loadwizard == true)
        {
            LoadWizard(true);
        }
        if (GlobalValues.loadchildwizard == true)
        {
            GetPageChildRows();
            LoadWizardMasterFields();
        }
        if (GlobalValues.loadeventwizard == true)
        {
            GetPageEventRows();
            LoadWizardPageEvents();
        }
    }

    /// <summary>
    /// Returns each repeated value in colName as a comma-separated string, or "" when there are
    /// none. The first occurrence is recorded in the Hashtable, and only later occurrences are
    /// listed. For example, values A, B, A, A give "A,A".
    /// </summary>
    public string DuplicateRows(DataTable dTable, string colName)
    {
        Hashtable hTable = new Hashtable();
        string DuplicateList = "";
        foreach (DataRow drow in dTable.Rows)
        {
            if (hTable.ContainsKey(drow[colName]))
                DuplicateList = DuplicateList + drow[colName].ToString() + ",";
            else
                hTable.Add(drow[colName], string.Empty);
        }
        if (DuplicateList.Trim().Length > 0)
        {
            // Removes the trailing comma left by the loop.
            DuplicateList = DuplicateList.Substring(0, DuplicateList.Length - 1);
        }

        return DuplicateList;
    }

    /// <summary>
    /// Adjusts dsePagesetInputInfo, dseObjectInputInfo and dsePageInputInfo after they have been
    /// filled. It reads dt_default_col, defaultColumns and the IsEdit/IsCopy flags, and it reads
    /// from the database for existing pagesets.
    /// </summary>
    private void ModifyDataSets()
    {
        database = new HDDatabase();
        DataTable dtrows;
        DataRow dr;
        DataRow[] drdobjatt;
        DataRow[] drpgctr;
        #region Getting Agility Row Id for Child Objects / Pages if Existing
        // Only for a plain edit (not a copy), stored rows for this pageset are loaded. Their
        // af_row_id values replace the hash keys generated for matching new rows, so existing
        // records keep their keys. Single quotes are doubled both in the SQL literal and in the
        // DataTable filters.
        if (IsEdit == true && IsCopy == false)
        {
            //Getting Pageset_members row_ids for already existing Pagesets to updates the Agility Row Ids already created
            dtrows = database.GetDataTable("Select * from sy_pgs_mem where pageset_id ='" + ps_rowkey.Value.Replace("'", "''") + "'");
            {
                foreach (DataRow drUpdate in dsePagesetInputInfo.Tables["p_pgs_mem"].Rows)
                {
                    // Member rows are matched on page_id alone, and the first stored match
                    // supplies the key.
                    DataRow[] drPagesetmem = dtrows.Select("page_id = '" + drUpdate["page_id"].ToString().Replace("'", "''") + "'");
                    if (drPagesetmem.Length > 0)
                    {
                        drUpdate["af_row_id"] = drPagesetmem[0]["af_row_id"];
                    }
                }
            }
            //Getting Pageset_search row_ids for already existing Pagesets to updates the Agility Row Ids already created
            dtrows = database.GetDataTable("Select * from sy_pgs_srh where pageset_id ='" + ps_rowkey.Value.Replace("'", "''") + "'");
            {
                foreach (DataRow drUpdate in dsePagesetInputInfo.Tables["p_pgs_srh"].Rows)
                {
                    string seq = drUpdate["search_seq"].ToString();
                    if (seq.Trim() == "")
                    {
                        // A blank sequence becomes a single space before it is placed in the
                        // filter, so it only matches a stored search_seq of ' '.
                        seq = " ";
                    }
                    // A search row reuses a stored key only when page_id, search_seq and
                    // search_attrib_id all match.
                    DataRow[] drPagesetsrh = dtrows.Select("page_id = '" + drUpdate["page_id"].ToString().Replace("'", "''") + "' and search_seq = '" + seq + "' and search_attrib_id = '" + drUpdate["search_attrib_id"].ToString().Replace("'", "''") + "'");
                    if (drPagesetsrh.Length > 0)
                    {
                        drUpdate["af_row_id"] = drPagesetsrh[0]["af_row_id"];
                    }
                }
            }
        }
        #endregion
        #region "Default Values for object/page Attributes"
        // For each default column, the first attribute whose attrib_name equals mem_name, and the
        // first page control whose control_name equals it, have their ids set to mem_id. Later
        // rows with the same name are left as generated.
        foreach (DataRow drdef in dt_default_col.Rows)
        {
            drdobjatt = dseObjectInputInfo.Tables["p_dobj_att"].Select("attrib_name = '" + drdef["mem_name"].ToString() + "'");
            if (drdobjatt.Length > 0)
            {
                drdobjatt[0]["attrib_id"] = drdef["mem_id"].ToString();
            }
            drpgctr = dsePageInputInfo.Tables["p_pg_ctr"].Select("control_name = '" + drdef["mem_name"].ToString() + "'");
            if (drpgctr.Length > 0)
            {
                drpgctr[0]["control_id"] = drdef["mem_id"].ToString();
                drpgctr[0]["control_attrib_id"] = drdef["mem_id"].ToString();
            }
        }
        #endregion
        #region "Deleting default columns if exists in case of copy"
        // On copy, the first p_dobj_att row whose attrib_id equals each lower-cased defaultColumns
        // entry is removed. At most one row is removed for each entry.
        if (IsCopy == true)
        {
            for (int i = 0; i < defaultColumns.Count; i++)
            {
                if (dseObjectInputInfo.Tables["p_dobj_att"].Select("attrib_id = '" + defaultColumns[i].ToString().ToLower() + "'").Length > 0)
                {
                    dseObjectInputInfo.Tables["p_dobj_att"].Rows.Remove(dseObjectInputInfo.Tables["p_dobj_att"].Select("attrib_id = '" + defaultColumns[i].ToString().ToLower() + "'")[0]);
                }
            }
        }
        #endregion
        #region "Updating c-masters into Object/Page File ctrls"
        // Each master-detail row becomes a visible text box control on the page. Its af_row_id
        // comes from pg_af_row_id and it has a null sequence. control_id is generated from
        // attrib_id, while control_attrib_id keeps attrib_id unchanged.
        foreach (DataRow dtcm in dseObjectInputInfo.Tables["p_dobj_mas_detail"].Rows)
        {
            dr = dsePageInputInfo.Tables["p_pg_ctr"].NewRow();
            dr["af_row_id"] = dtcm["pg_af_row_id"].ToString();
            dr["page_id"] = pg_rowkey.Value;
            dr["control_id"] = GenerateID(dtcm["attrib_id"].ToString());
            dr["control_seq"] = DBNull.Value;
            dr["control_name"] = GenerateName(dtcm["attrib_name"].ToString());
            dr["control_html"] = "TB";
            dr["control_attrib_id"] = dtcm["attrib_id"].ToString();
            dr["control_attrib_type"] = "TX";
            dr["control_visible"] = "True";
            dr["is_section"] = "False";
            dr["is_search"] = "False";
            dr["is_seq_control"] = "False";
            dr["read_only"] = "False";
            dsePageInputInfo.Tables["p_pg_ctr"].Rows.Add(dr);
        }
        #endregion

        //Checking if more than one attribute is primary key then Set composite key to true
        if (dseObjectInputInfo.Tables["p_dobj_att"].Select("is_primary = 'True'").Length > 1)
        {
            // Rows[0] requires p_dobj to hold at least one row; only that first row is flagged.
            dseObjectInputInfo.Tables["p_dobj"].Rows[0]["is_composite"] = true;
        }
    }

    /// <summary>
    /// Stamps modification, creation, user and owner columns on every row of the twelve tables
    /// listed below, which must all exist in dseInputInfo. Dates are written as
    /// DateTime.Now.ToString(), in the current culture's format. Session["user_afrowid"] must be
    /// set whenever a table has modified_by or created_by.
    /// </summary>
    private void DefaultColumnUpdate()
    {
        string strtable = "";
        string[,] table = new string[,]{
         {"Object", "p_dobj"},
         {"Object", "p_dobj_att"},
         {"Object", "p_dobj_mas_detail"},
         {"Page", "p_pg"},
         {"Page", "p_pg_ctr"},
         {"Page", "p_pg_evnt"},
         {"Page", "p_pg_key"},
         {"Pageset","p_pgs"},
         {"Pageset", "p_pgs_mem"},
         {"Pageset", "p_pgs_srh"},
         {"Pageset", "p_pgs_mode"},
         {"Pageset", "p_pgs_mode_fields"}
        };

        // GetUpperBound(0) is 11 for the 12-row array, so the loop reads indexes 0 through 11 and
        // uses column 1, the table name.
        for (int i = 0; i <= table.GetUpperBound(0); i++)
        {
            strtable = table[i, 1].ToString();
            foreach (DataRow drUpdate in dseInputInfo.Tables[strtable].Rows)
            {
                // As in GetDataset, modified_date takes precedence, and modified_at is used only
                // when modified_date is absent.
                if (dseInputInfo.Tables[strtable].Columns.Contains("modified_date"))
                {
                    drUpdate["modified_date"] = System.DateTime.Now.ToString();
                }
                else if (dseInputInfo.Tables[strtable].Columns.Contains("modified_at"))
                {
                    drUpdate["modified_at"] = System.DateTime.Now.ToString();

                }
                // Creation stamps and created_by are written only for a new record or a copy, so
                // an edit keeps the existing creation values in these rows.
                if ((IsEdit == false || IsCopy == true) && dseInputInfo.Tables[strtable].Columns.Contains("created_date"))
                {
                    drUpdate["created_date"] = System.DateTime.Now.ToString();
                }
                else if ((IsEdit == false || IsCopy == true) && dseInputInfo.Tables[strtable].Columns.Contains("created_at"))
                {
                    drUpdate["created_at"] = System.DateTime.Now.ToString();

                }
                if (dseInputInfo.Tables[strtable].Columns.Contains("modified_by"))
                {
                    drUpdate["modified_by"] = Context.Session["user_afrowid"].ToString();

                }
                if (IsEdit == false || IsCopy == true)
                {
                    if (dseInputInfo.Tables[strtable].Columns.Contains("created_by"))
                    {
                        drUpdate["created_by"] = Context.Session["user_afrowid"].ToString();
                    }
                }
                // owner_id is applied to every row of each table that has the column, including
                // rows added by ModifyDataSets that did not set it.
                if (dseInputInfo.Tables[strtable].Columns.Contains("owner_id"))
                {
                    drUpdate["owner_id"] = owner_id.Value;
                }
            }
        }
    }
}
