/*
 * Gathers wizard input from dynamically built event and child-attribute tables into DataSets held
 * in Session, refills dependent dropdowns when an event row's selection changes, and loads the
 * page-set metadata and default column list the wizard works from. Metadata comes from
 * PageInfoLoad by page-set id, and ScreenReader creates matching input tables inside
 * dsePageInputInfo, dseObjectInputInfo or dsePagesetInputInfo. Each collector finds its input
 * controls by composed IDs, rebuilds its table from them and writes the DataSet back to Session.
 * The dropdown handler and the collectors share the fields database, dynamicDisplay, dsePageInfo
 * and strPageSetId, which the collectors replace on every call. checkInArrayList reads the table
 * that createDefaultColumns builds, and uses it to keep default columns out of the control lists.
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

public partial class app_frame_Default2 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region "Page_Events"

    /// <summary>
    /// Rebuilds the associated-control, function and type dropdowns of one event row to match the
    /// new selection, then calls GetPageEventRows so the session DataSet reflects the change.
    /// </summary>
    private void ddlObj_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The sender is assumed to be a DropDownList, because its SkinID and ID are used to locate
        // the row's sibling controls.
        DropDownList ddlChanged = (DropDownList)sender;

        //dynamic created controls
        DropDownList ddlCtrlAss = (DropDownList)dynamicDisplay.FindControl(frmObj.Controls, (ddlChanged.SkinID + "_event_event_ass_cont_" + ddlChanged.ID.Substring(ddlChanged.ID.LastIndexOf('_') + 1)));
        // All three siblings share the sender's SkinID prefix and the row number after the last
        // underscore of its ID. For SkinID p1 and an ID ending in _3, this finds
        // p1_event_event_function_3, the line above finds p1_event_event_ass_cont_3, and the next
        // line finds p1_event_event_type_3.
        DropDownList ddlCtrlAssFunc = (DropDownList)dynamicDisplay.FindControl(frmObj.Controls, (ddlChanged.SkinID + "_event_event_function_" + ddlChanged.ID.Substring(ddlChanged.ID.LastIndexOf('_') + 1)));
        DropDownList ddlCtrlAssType = (DropDownList)dynamicDisplay.FindControl(frmObj.Controls, (ddlChanged.SkinID + "_event_event_type_" + ddlChanged.ID.Substring(ddlChanged.ID.LastIndexOf('_') + 1)));


        // A sender whose ID contains page_event after its first character is a page-level event
        // selector and takes the first group of branches. Any other sender branches on its own
        // selected value (a, av, v, ad or anything else).
        DataTable dt_ass_func_v;
        //page controls
        if (ddlChanged.ID.IndexOf("page_event") > 0)
        {
            // For pl, type a is selected if offered, type v is dropped, and both lists are
            // refilled: page controls for the association list and registered functions for the
            // function list.
            if (ddlChanged.SelectedValue.ToLower() == "pl")
            {
                // The lookup guard keeps SelectedValue from being set to a value the list does not
                // contain.
                if (ddlCtrlAssType.Items.FindByValue("a") != null)
                    ddlCtrlAssType.SelectedValue = "a";
                ddlCtrlAssType.Items.Remove(ddlCtrlAssType.Items.FindByValue("v"));

                ddlCtrlAss.Enabled = true;
                ddlCtrlAss.Items.Clear();

                // Only controls that are not default columns are offered. Each value is qualified
                // by the object, so obj_id o1 and control name give the value [o1].[name].
                foreach (DataRow row in dsePageInputInfo.Tables["p_pg_ctr"].Rows)
                {
                    if (!checkInArrayList(false, row["control_id"].ToString().ToLower()))
                    {
                        ddlCtrlAss.Items.Add(new ListItem(row["control_id"].ToString(), "[" + obj_id.Value + "].[" + row["control_id"].ToString() + "]"));
                    }
                }

                ddlCtrlAssFunc.Items.Clear();
                // distinct collapses duplicate name and id pairs from the function register.
                DataTable dt_ass_func_a = database.GetDataTable("Select distinct fr_name as FN_Name,id as FN_id from my_function_register");
                foreach (DataRow row in dt_ass_func_a.Rows)
                {
                    ddlCtrlAssFunc.Items.Add(new ListItem(row["FN_Name"].ToString(), row["FN_id"].ToString()));
                }
                dt_ass_func_a = null;

                ddlCtrlAss.Enabled = true;

            }
            else if (ddlChanged.SelectedValue.ToLower() == "pad")
            {
                // For pad, the function list holds advanced page-event functions, while the
                // association list is emptied and disabled and all three type options are removed.
                ddlCtrlAssFunc.Items.Clear();
                DataTable dt_ass_func_v1 = database.GetDataTable("Select function_name as FN_Name,af_row_id as FN_id from sy_page_events_advanced");
                foreach (DataRow row in dt_ass_func_v1.Rows)
                {
                    ddlCtrlAssFunc.Items.Add(new ListItem(row["FN_Name"].ToString(), row["FN_id"].ToString()));
                }
                dt_ass_func_v1 = null;
                ddlCtrlAss.Items.Clear();
                ddlCtrlAss.Enabled = false;
                ddlCtrlAssType.Items.Remove(ddlCtrlAssType.Items.FindByValue("av"));
                ddlCtrlAssType.Items.Remove(ddlCtrlAssType.Items.FindByValue("a"));
                ddlCtrlAssType.Items.Remove(ddlCtrlAssType.Items.FindByValue("v"));
            }
            else
            {
                // pas and pau keep only the v type, so the association list below is filled only
                // if v is not already selected.
                if (ddlChanged.SelectedValue.ToLower() == "pas" || ddlChanged.SelectedValue.ToLower() == "pau")
                {
                    ddlCtrlAssType.Items.Remove(ddlCtrlAssType.Items.FindByValue("av"));
                    ddlCtrlAssType.Items.Remove(ddlCtrlAssType.Items.FindByValue("a"));
                }

                ddlCtrlAssType.Enabled = true;

                // A v type means no control is associated, so the list is just disabled and keeps
                // its current items.
                if (ddlCtrlAssType.SelectedValue.ToLower() == "v")
                {
                    ddlCtrlAss.Enabled = false;
                }
                else
                {
                    ddlCtrlAss.Enabled = true;
                    ddlCtrlAss.Items.Clear();

                    foreach (DataRow row in dsePageInputInfo.Tables["p_pg_ctr"].Rows)
                    {
                        if (!checkInArrayList(false, row["control_id"].ToString().ToLower()))
                        {
                            ddlCtrlAss.Items.Add(new ListItem(row["control_id"].ToString(), "[" + obj_id.Value + "].[" + row["control_id"].ToString() + "]"));
                        }
                    }
                }
            }
        }
        else if (ddlChanged.SelectedValue.ToLower() == "a")
        {
            // Type a: the association list gets the page's non-default controls and the function
            // list gets the registered functions.
            ddlCtrlAss.Items.Clear();

            foreach (DataRow row in dsePageInputInfo.Tables["p_pg_ctr"].Rows)
            {
                if (!checkInArrayList(false, row["control_id"].ToString().ToLower()))
                {
                    ddlCtrlAss.Items.Add(new ListItem(row["control_id"].ToString(), "[" + obj_id.Value + "].[" + row["control_id"].ToString() + "]"));
                }
            }

            ddlCtrlAssFunc.Items.Clear();
            DataTable dt_ass_func_a = database.GetDataTable("Select distinct fr_name as FN_Name,id as FN_id from my_function_register");
            foreach (DataRow row in dt_ass_func_a.Rows)
            {
                ddlCtrlAssFunc.Items.Add(new ListItem(row["FN_Name"].ToString(), row["FN_id"].ToString()));
            }
            dt_ass_func_a = null;

            ddlCtrlAss.Enabled = true;
        }
        else if (ddlChanged.SelectedValue.ToLower() == "av")
        {
            // Type av fills both lists with the same qualified control values before the function
            // list gets its extra entries.
            ddlCtrlAss.Items.Clear();
            ddlCtrlAssFunc.Items.Clear();

            foreach (DataRow row in dsePageInputInfo.Tables["p_pg_ctr"].Rows)
            {
                if (!checkInArrayList(false, row["control_id"].ToString().ToLower()))
                {
                    ddlCtrlAss.Items.Add(new ListItem(row["control_id"].ToString(), "[" + obj_id.Value + "].[" + row["control_id"].ToString() + "]"));
                    ddlCtrlAssFunc.Items.Add(new ListItem(row["control_id"].ToString(), "[" + obj_id.Value + "].[" + row["control_id"].ToString() + "]"));
                }
            }

            DataTable dt_ass_func_av = database.GetDataTable("Select distinct sy_var_name as FN_Name,sy_var_name as FN_id from sy_var");
            foreach (DataRow row in dt_ass_func_av.Rows)
            {
                // System variables are wrapped as {!name} in both text and value, so sy_var name
                // total becomes {!total}.
                ddlCtrlAssFunc.Items.Add(new ListItem("{!" + row["FN_Name"].ToString() + "}", "{!" + row["FN_id"].ToString() + "}"));
            }
            dt_ass_func_av = null;

            // Members of the sy_acr list whose acr_id is 25 are appended after the variables,
            // keeping their own name and id.
            dt_ass_func_av = database.GetDataTable("Select distinct mem_name as FN_Name,mem_id as FN_id from sy_acr_mem inner join sy_acr on sy_acr.af_row_id = sy_acr_mem.acr_id where sy_acr.acr_id = '25'");
            foreach (DataRow row in dt_ass_func_av.Rows)
            {
                ddlCtrlAssFunc.Items.Add(new ListItem(row["FN_Name"].ToString(), row["FN_id"].ToString()));
            }
            dt_ass_func_av = null;

            ddlCtrlAss.Enabled = true;
        }
        else if (ddlChanged.SelectedValue.ToLower() == "v")
        {
            ddlCtrlAssFunc.Items.Clear();
            // Type v lists only registered functions flagged as validations of type Function, and
            // leaves no control to associate.
            dt_ass_func_v = database.GetDataTable("Select fr_name as FN_Name,id as FN_id from my_function_register where fr_isValidation = 1 and ft_type='Function'");
            foreach (DataRow row in dt_ass_func_v.Rows)
            {
                ddlCtrlAssFunc.Items.Add(new ListItem(row["FN_Name"].ToString(), row["FN_id"].ToString()));
            }
            dt_ass_func_v = null;
            ddlCtrlAss.Enabled = false;
        }
        else if (ddlChanged.SelectedValue.ToLower() == "ad")
        {
            ddlCtrlAssFunc.Items.Clear();
            // Type ad lists the advanced page-event functions and empties and disables the
            // association list.
            dt_ass_func_v = database.GetDataTable("Select function_name as FN_Name,af_row_id as FN_id from sy_page_events_advanced");
            foreach (DataRow row in dt_ass_func_v.Rows)
            {
                ddlCtrlAssFunc.Items.Add(new ListItem(row["FN_Name"].ToString(), row["FN_id"].ToString()));
            }
            dt_ass_func_v = null;
            ddlCtrlAss.Items.Clear();
            ddlCtrlAss.Enabled = false;
        }
        else
        {
            // Any other value loads the same advanced functions but only disables the association
            // list without clearing it.
            ddlCtrlAssFunc.Items.Clear();
            dt_ass_func_v = database.GetDataTable("Select function_name as FN_Name,af_row_id as FN_id from sy_page_events_advanced");
            foreach (DataRow row in dt_ass_func_v.Rows)
            {
                ddlCtrlAssFunc.Items.Add(new ListItem(row["FN_Name"].ToString(), row["FN_id"].ToString()));
            }
            dt_ass_func_v = null;

            ddlCtrlAss.Enabled = false;
        }

        // Collects all event rows again so the new dropdown state reaches
        // Session["dsePageInputInfo"].
        GetPageEventRows();
    }

    #endregion

    #region "Child_Page_Events"

    /// <summary>
    /// Rebuilds the p_pg_evnt table in dsePageInputInfo from the event grid of every item in
    /// SelChildPage. Each item's HTML table tbl_event plus the item value is scanned row by row,
    /// and one DataRow is built per table row from the controls named by the page-control metadata.
    /// </summary>
    public bool GetPageEventRows()
    {
        bool boolSuccess = true;
        // Replaces the shared database, dynamicDisplay, dsePageInfo and strPageSetId fields, so
        // callers see the event page set's metadata afterwards.
        database = new HDDatabase();
        dynamicDisplay = new DynamicDisplayI();

        strPageSetId = "ps_pg_event";
        //PageData
        DataRow objDR;
        string strpgid = "";
        ScreenReader SR = new ScreenReader();

        PageInfoLoad PIL = new PageInfoLoad();
        dsePageInfo = PIL.GetPageSetPageCtrlInfo(strPageSetId);
        DataTable dtblPage = dsePageInfo.Tables["Page"];
        DataTable dtblPageCtrl = dsePageInfo.Tables["PageCtrl"];

        // Input tables are created only once. Their presence is judged by the first page's id, so
        // later calls reuse the existing tables.
        if (!dsePageInputInfo.Tables.Contains(dtblPage.Rows[0]["page_id"].ToString()))
        {
            SR.CreatePageDataTable(dsePageInputInfo, dtblPage, dtblPageCtrl);
        }

        for (int pageIndex = 0; pageIndex < dtblPage.Rows.Count; pageIndex++)
        {
            strpgid = dtblPage.Rows[pageIndex]["page_id"].ToString();

            // Pages filled elsewhere (see GetDataset) are skipped, so only p_pg_evnt is rebuilt
            // here.
            if (strpgid == "p_pg" || strpgid == "p_pg_ctr" || strpgid == "p_pg_key")
            {
                continue;
            }

            if (strpgid == "p_pg_evnt")
            {
                // Clearing first makes the table reflect exactly the rows now on screen, with
                // nothing left from the previous collection.
                dsePageInputInfo.Tables[strpgid].Clear();

                // Doubling apostrophes keeps the page id a well-formed SQL literal.
                string ref_id = database.GetColumnValue("Select af_row_id from sy_pg where page_id = '" + strpgid.Replace("'", "''") + "'");
                // PageCtrl rows carry the sy_pg af_row_id of their page in page_id, so this
                // selects the control metadata of p_pg_evnt.
                DataRow[] dr_pgctrl_cur = dtblPageCtrl.Select("page_id='" + ref_id + "'");


                foreach (ListItem itemSc in SelChildPage.Items)
                {
                    int rowcnt = 0;
                    HtmlTable tblEvt = (HtmlTable)dynamicDisplay.FindControl(frmObj.Controls, "tbl_event" + itemSc.Value);

                    foreach (HtmlTableRow row_es in tblEvt.Rows)
                    {
                        // rowcnt numbers the rows from 1 and stops one short of the table's row
                        // count, so a table with 4 rows yields data rows 1 to 3 and its last row
                        // yields nothing.
                        if (rowcnt < tblEvt.Rows.Count - 1)
                        {
                            rowcnt = rowcnt + 1;
                            objDR = dsePageInputInfo.Tables[strpgid].NewRow();

                            for (int j = 0; j < dr_pgctrl_cur.Length; j++)
                            {
                                String strControlType = dr_pgctrl_cur[j]["control_html"].ToString();

                                switch (strControlType.ToUpper())
                                {
                                    case "DA":
                                    case "DT":
                                    case "TB":
                                        // Controls are named item value, _event_, attribute id, _
                                        // and row number. Item p1, attribute event_type and row 2
                                        // give p1_event_event_type_2. When no such control exists
                                        // the column is left unset.
                                        TextBox tbx = (TextBox)dynamicDisplay.FindControl(frmObj.Controls, itemSc.Value + "_event_" + dr_pgctrl_cur[j]["control_attrib_id"].ToString() + "_" + rowcnt);
                                        if (tbx != null)
                                        {
                                            if (dr_pgctrl_cur[j]["control_attrib_id"].ToString().ToLower() == "af_row_id")
                                            {
                                                // A blank key gets a new hash key so that new rows
                                                // get an identity, while existing rows keep the key
                                                // shown in their textbox.
                                                if (tbx.Text.Trim() == "")
                                                    objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = SR.getHashKey();
                                                else
                                                    objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = tbx.Text;
                                            }
                                            else if (dr_pgctrl_cur[j]["control_attrib_id"].ToString().ToLower() == "page_id")
                                            {
                                                // page_id always comes from pg_rowkey rather than
                                                // the textbox, linking every event to the page being
                                                // edited.
                                                objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = pg_rowkey.Value;
                                            }
                                            else
                                            {
                                                objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = tbx.Text;
                                            }
                                        }
                                        break;
                                    case "CB":
                                        CheckBox cbx = (CheckBox)dynamicDisplay.FindControl(frmObj.Controls, itemSc.Value + "_event_" + dr_pgctrl_cur[j]["control_attrib_id"].ToString() + "_" + rowcnt);
                                        if (cbx != null)
                                        {
                                            // The column receives the checkbox state as a boolean.
                                            objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = cbx.Checked;
                                        }
                                        break;
                                    case "DD":
                                        DropDownList ddl = (DropDownList)dynamicDisplay.FindControl(frmObj.Controls, itemSc.Value + "_event_" + dr_pgctrl_cur[j]["control_attrib_id"].ToString() + "_" + rowcnt);
                                        if (ddl != null)
                                        {
                                            if (dr_pgctrl_cur[j]["control_attrib_id"].ToString().ToLower() == "page_id")
                                            {
                                                // As with textboxes, a page_id dropdown is
                                                // overridden by pg_rowkey.
                                                objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = pg_rowkey.Value;
                                            }
                                            else
                                            {
                                                objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = ddl.SelectedValue;
                                            }
                                        }
                                        break;
                                }
                            }
                            // Rows with an empty page_event are discarded, so grid rows left blank
                            // never reach the table.
                            if (objDR["page_event"].ToString() != "")
                                dsePageInputInfo.Tables[strpgid].Rows.Add(objDR);
                        }
                    }
                }
            }
        }

        // Storing the DataSet in Session carries the collected rows across postbacks.
        Session["dsePageInputInfo"] = dsePageInputInfo;
        return boolSuccess;
    }
    #endregion

    #region "Get_Page_Data"
    /// <summary>
    /// Rebuilds the p_dobj_mas_detail table in dseObjectInputInfo from each SelChildPage item's
    /// tbl_child grid, using _child_ control names, the same way GetPageEventRows builds event
    /// rows.
    /// </summary>
    public bool GetPageChildRows()
    {
        bool boolSuccess = true;
        database = new HDDatabase();
        dynamicDisplay = new DynamicDisplayI();

        strPageSetId = "ps_dobj_mas_detail";
        DataRow[] arrDR_cur;
        //PageData
        DataRow objDR;
        string strpgid = "";
        ScreenReader SR = new ScreenReader();

        PageInfoLoad PIL = new PageInfoLoad();
        dsePageInfo = PIL.GetPageSetPageCtrlInfo(strPageSetId);
        DataTable dtblPage = dsePageInfo.Tables["Page"];
        DataTable dtblPageCtrl = dsePageInfo.Tables["PageCtrl"];

        // The af_row_id control row is copied and renamed pg_af_row_id so that the input table
        // gets a second key column. At least one af_row_id row must exist, or arrDR_cur[0] throws.
        arrDR_cur = dtblPageCtrl.Select("control_id = 'af_row_id'");
        objDR = dtblPageCtrl.NewRow();
        foreach (DataColumn dtcol in dtblPageCtrl.Columns)
        {
            objDR[dtcol] = arrDR_cur[0][dtcol.ColumnName];
        }
        dtblPageCtrl.Rows.Add(objDR);
        // Renaming the appended row, not the source, leaves the original af_row_id metadata
        // intact. Because the copy keeps the same page_id, the later Select picks it up as well.
        dtblPageCtrl.Rows[dtblPageCtrl.Rows.Count - 1]["control_id"] = "pg_af_row_id";
        dtblPageCtrl.Rows[dtblPageCtrl.Rows.Count - 1]["control_attrib_id"] = "pg_af_row_id";

        // The table is created only if absent. When it already exists, the pg_af_row_id column it
        // has is whatever it was built with.
        if (!dseObjectInputInfo.Tables.Contains(dtblPage.Rows[0]["page_id"].ToString()))
        {
            SR.CreatePageDataTable(dseObjectInputInfo, dtblPage, dtblPageCtrl);
        }

        for (int pageIndex = 0; pageIndex < dtblPage.Rows.Count; pageIndex++)
        {
            strpgid = dtblPage.Rows[pageIndex]["page_id"].ToString();

            if (strpgid == "p_dobj_mas_detail")
            {
                // The old rows are cleared so the table holds only what is on screen now.
                dseObjectInputInfo.Tables[strpgid].Clear();

                // Looks up the sy_pg af_row_id for the page, escaping apostrophes in the id.
                string ref_id = database.GetColumnValue("Select af_row_id from sy_pg where page_id = '" + strpgid.Replace("'", "''") + "'");
                DataRow[] dr_pgctrl_cur = dtblPageCtrl.Select("page_id='" + ref_id + "'");

                foreach (ListItem itemSc in SelChildPage.Items)
                {
                    int rowcnt = 0;
                    // A SelChildPage item with value p1 is read from table tbl_childp1 and
                    // controls such as p1_child_attrib_id_1.
                    HtmlTable tblChild = (HtmlTable)dynamicDisplay.FindControl(frmObj.Controls, "tbl_child" + itemSc.Value);

                    foreach (HtmlTableRow row_es in tblChild.Rows)
                    {
                        if (rowcnt < tblChild.Rows.Count - 1)
                        {
                            rowcnt = rowcnt + 1;
                            objDR = dseObjectInputInfo.Tables[strpgid].NewRow();

                            for (int j = 0; j < dr_pgctrl_cur.Length; j++)
                            {
                                String strControlType = dr_pgctrl_cur[j]["control_html"].ToString();

                                switch (strControlType.ToUpper())
                                {
                                    case "DA":
                                    case "DT":
                                    case "TB":
                                        TextBox tbx = (TextBox)dynamicDisplay.FindControl(frmObj.Controls, itemSc.Value + "_child_" + dr_pgctrl_cur[j]["control_attrib_id"].ToString() + "_" + rowcnt);
                                        if (tbx != null)
                                        {
                                            // Both key columns get a fresh hash key when blank, so
                                            // a new child row receives two independent generated
                                            // keys.
                                            if (dr_pgctrl_cur[j]["control_attrib_id"].ToString().ToLower() == "af_row_id" || dr_pgctrl_cur[j]["control_attrib_id"].ToString().ToLower() == "pg_af_row_id")
                                            {
                                                if (tbx.Text.Trim() == "")
                                                    objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = SR.getHashKey();
                                                else
                                                    objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = tbx.Text;
                                            }
                                            else
                                            {
                                                objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = tbx.Text;
                                            }
                                        }
                                        break;
                                    case "CB":
                                        CheckBox cbx = (CheckBox)dynamicDisplay.FindControl(frmObj.Controls, itemSc.Value + "_child_" + dr_pgctrl_cur[j]["control_attrib_id"].ToString() + "_" + rowcnt);
                                        if (cbx != null)
                                        {
                                            objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = cbx.Checked;
                                        }
                                        break;
                                    case "DD":
                                        DropDownList ddl = (DropDownList)dynamicDisplay.FindControl(frmObj.Controls, itemSc.Value + "_child_" + dr_pgctrl_cur[j]["control_attrib_id"].ToString() + "_" + rowcnt);
                                        if (ddl != null)
                                        {
                                            if (dr_pgctrl_cur[j]["control_attrib_id"].ToString().ToLower() == "object_id")
                                            {
                                                // object_id is forced to obj_rowkey, tying every
                                                // child row to the object being edited whatever the
                                                // dropdown shows.
                                                objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = obj_rowkey.Value;
                                            }
                                            else
                                            {
                                                objDR[dr_pgctrl_cur[j]["control_attrib_id"].ToString()] = ddl.SelectedValue;
                                            }
                                        }
                                        break;
                                }
                            }
                            // Only rows with a non-empty attrib_id are kept.
                            if (objDR["attrib_id"].ToString() != "")
                                dseObjectInputInfo.Tables[strpgid].Rows.Add(objDR);
                        }
                    }

                }
            }
        }

        // Writes the rebuilt DataSet back to Session for later steps.
        Session["dseObjectInputInfo"] = dseObjectInputInfo;

        return boolSuccess;
    }
    #endregion

    #region "Wizard_Event_Handlers"
    /// <summary>
    /// Runs when the wizard moves back. Returning to step 0 requires validateDataType to succeed,
    /// and the other targets call a loader followed by one of the row collectors.
    /// </summary>
    protected void pagewizard_PreviousButtonClick(object sender, WizardNavigationEventArgs e)
    {
        if (e.NextStepIndex == 0)
        {
            string strErrMsg = "";
            // On failure the error text from validateDataType is shown and e.Cancel keeps the
            // wizard on its current step.
            if (!validateDataType(ref strErrMsg))
            {
                // IsEdit selects the word Updation or Insertion for the message.
                lblMessage.Text = wrapItAsMessage("&nbsp;<img src='Images/error.gif' border='0'>&nbsp;" + (IsEdit ? "Updation" : "Insertion") + " not successful. <br />" + strErrMsg, true);
                e.Cancel = true;
                return;
            }
        }
        else if (e.NextStepIndex == 1)
        {
            // Going back to step 1 calls LoadWizard(false) and then collects the child-attribute
            // rows.
            LoadWizard(false);
            GetPageChildRows();
        }
        else if (e.NextStepIndex == 2)
        {
            // Going back to step 2 calls LoadWizardMasterFields and then collects the event rows.
            LoadWizardMasterFields();
            GetPageEventRows();
        }
        else if (e.NextStepIndex == 3)
        {
            // Going back to step 3 calls LoadWizardPageEvents and then collects the
            // child-attribute rows.
            LoadWizardPageEvents();
            GetPageChildRows();
        }
    }

    /// <summary>
    /// Discards all wizard input held in fields and Session, then leaves for the page-set grid.
    /// </summary>
    protected void pagewizard_CancelButtonClick(object sender, EventArgs e)
    {
        HDDatabase db = new HDDatabase();
        dseObjectInputInfo = null;
        dsePageInputInfo = null;
        dsePagesetInputInfo = null;
        // Session is cleared before the redirect because Response.Redirect ends the request, and
        // nothing after it on this page would run.
        Session["dseObjectInputInfo"] = null;
        Session["dsePageInputInfo"] = null;
        Session["dsePagesetInputInfo"] = null;

        // The menu id is looked up in sy_mnu by the page set ps_pageset and PageWizard.aspx, and
        // the grid URL is built from it.
        Response.Redirect("DisplayGrid.aspx?mn=" + db.GetColumnValue("sy_mnu", "menu_id", "pageset_id = 'ps_pageset' and pageset_url = 'PageWizard.aspx'") + "&pgs_id=ps_pageset");
    }

    #endregion

    #region "Get_Page_Infromation"

    /// <summary>
    /// Loads the metadata of each page set in the list, makes sure its input tables exist in the
    /// DataSet that owns it, fills them through the four-argument GetDataset overload, and stores
    /// that DataSet in Session.
    /// </summary>
    private bool GetDataset()
    {
        // Only the second column, the page-set id, is read in the loop. The id alone decides which
        // DataSet receives the tables.
        string[,] pagesetlst = new string[12, 2]{
            { "Object", "ps_dobj" }, 
            { "Object", "ps_dobj_att" }, 
            { "Object", "ps_dobj_mas_detail" },
            { "Page", "ps_page" },
            { "Page", "ps_pg_ctr" },
            { "Page", "ps_pg_event" },
            { "Page", "ps_pg_key" },
            { "Pageset", "ps_pageset" }, 
            { "Pageset", "ps_pgs_mem" },
            { "Pageset", "ps_pgs_srh" },        
            { "Pageset", "pgs_mode" },
            { "Pageset", "pgs_mode_fields" }
        };


        string strpagesetid;
        bool boolSuccess = false;

        PageInfoLoad PIL;

        ScreenReader SR;
        DataTable dtblPage;
        DataTable dtblPageCtrl;

        dynamicDisplay = new DynamicDisplayI();

        // GetUpperBound(0) is 11, so the loop runs 12 times, once per row.
        for (int i = 0; i <= pagesetlst.GetUpperBound(0); i++)
        {
            SR = new ScreenReader();
            PIL = new PageInfoLoad();
            strpagesetid = pagesetlst[i, 1].ToString();
            dsePageInfo = PIL.GetPageSetPageCtrlInfo(strpagesetid);
            dtblPage = dsePageInfo.Tables["Page"];
            dtblPageCtrl = dsePageInfo.Tables["PageCtrl"];

            // ps_dobj_mas_detail and ps_pg_event match no branch, so here they only load metadata
            // into dsePageInfo. GetPageChildRows and GetPageEventRows fill them.
            if (strpagesetid == "ps_dobj" || strpagesetid == "ps_dobj_att")
            {
                if (!dseObjectInputInfo.Tables.Contains(dtblPage.Rows[0]["page_id"].ToString()))
                {
                    SR.CreatePageDataTable(dseObjectInputInfo, dtblPage, dtblPageCtrl);
                }
                GetDataset(dseObjectInputInfo, strpagesetid, dtblPage, dtblPageCtrl);
                Session["dseObjectInputInfo"] = dseObjectInputInfo;
            }
            else if (strpagesetid == "ps_page" || strpagesetid == "ps_pg_ctr" || strpagesetid == "ps_pg_key")
            {
                if (!dsePageInputInfo.Tables.Contains(dtblPage.Rows[0]["page_id"].ToString()))
                {
                    SR.CreatePageDataTable(dsePageInputInfo, dtblPage, dtblPageCtrl);
                }

                GetDataset(dsePageInputInfo, strpagesetid, dtblPage, dtblPageCtrl);
                Session["dsePageInputInfo"] = dsePageInputInfo;
            }
            else if (strpagesetid == "ps_pageset" || strpagesetid == "ps_pgs_mem" || strpagesetid == "ps_pgs_srh")
            {
                if (!dsePagesetInputInfo.Tables.Contains(dtblPage.Rows[0]["page_id"].ToString()))
                {
                    SR.CreatePageDataTable(dsePagesetInputInfo, dtblPage, dtblPageCtrl);
                }
                GetDataset(dsePagesetInputInfo, strpagesetid, dtblPage, dtblPageCtrl);
                Session["dsePagesetInputInfo"] = dsePagesetInputInfo;
            }
            else if (strpagesetid == "pgs_mode" || strpagesetid == "pgs_mode_fields")
            {
                // The mode page sets share dsePagesetInputInfo with the other page-set entries.
                if (!dsePagesetInputInfo.Tables.Contains(dtblPage.Rows[0]["page_id"].ToString()))
                {
                    SR.CreatePageDataTable(dsePagesetInputInfo, dtblPage, dtblPageCtrl);
                }
                GetDataset(dsePagesetInputInfo, strpagesetid, dtblPage, dtblPageCtrl);
                Session["dsePagesetInputInfo"] = dsePagesetInputInfo;
            }
        }

        return boolSuccess;
    }

    /// <summary>
    /// Turns free text into an identifier: it lowercases and trims the text, strips the listed
    /// punctuation including ! and -, trims again and turns each space into an underscore. For
    /// example, " Order No. 5 " becomes order_no_5, and a double space inside becomes a double
    /// underscore.
    /// </summary>
    private string GenerateID(string strid)
    {
        char[] ca = { '=', '\\', ';', '.', ':', ',', '+', '*', '\'', '/', '!', '-' };
        strid = strid.ToLower();
        strid = strid.Trim();

        int idx;
        // Each pass removes the first remaining listed character, and the loop ends once
        // IndexOfAny finds none.
        while ((idx = strid.IndexOfAny(ca)) >= 0)
        {
            strid = strid.Remove(idx, 1);
        }
        strid = strid.Trim();
        strid = strid.Replace(' ', '_');

        return strid;

    }
    /// <summary>
    /// Like GenerateID, but it keeps case, spaces, ! and -, so "Cust.Name: A/B" becomes "CustName
    /// AB".
    /// </summary>
    private string GenerateName(string strid)
    {
        char[] ca = { '=', '\\', ';', '.', ':', ',', '+', '*', '\'', '/' };
        strid = strid.Trim();

        int idx;
        while ((idx = strid.IndexOfAny(ca)) >= 0)
        {
            strid = strid.Remove(idx, 1);
        }
        strid = strid.Trim();

        return strid;

    }

    /// <summary>
    /// Case-insensitive linear search of dt_default_col. It compares inp with mem_name when
    /// bln_name is true, otherwise with mem_id, and returns true on the first match.
    /// </summary>
    private bool checkInArrayList(bool bln_name, string inp)
    {
        foreach (DataRow dr in dt_default_col.Rows)
        {
            if (bln_name == true)
            {
                if (dr["mem_name"].ToString().ToLower() == inp.ToLower())
                {
                    return true;
                }
            }
            else
            {
                if (dr["mem_id"].ToString().ToLower() == inp.ToLower())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Loads the default column members ordered by mem_seq into dt_default_col, adds an extra
    /// af_row_id member, and copies every mem_id into defaultColumns.
    /// </summary>
    private void createDefaultColumns()
    {
        HDDatabase HDD = new HDDatabase();
        // The table is created before the try, so when the query fails the empty table makes
        // checkInArrayList return false for everything.
        dt_default_col = new DataTable();

        defaultColumns = new ArrayList();

        try
        {
            dt_default_col = HDD.GetDataTable("select * from sy_acr_mem where acr_id='cee69885ce44589c' order by mem_seq");
            DataRow newrow = dt_default_col.NewRow();
            // The copy starts from the first row, so an empty result throws here and
            // defaultColumns stays empty.
            newrow.ItemArray = dt_default_col.Rows[0].ItemArray;
            // Columns 2 and 4 are overwritten by position with af_row_id, while the rest keep the
            // first member's values.
            newrow[2] = "af_row_id";
            newrow[4] = "af_row_id";
            dt_default_col.Rows.Add(newrow);

            foreach (DataRow dr in dt_default_col.Rows)
            {
                defaultColumns.Add(dr["mem_id"].ToString());
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged and not rethrown, so callers continue with whatever was
            // loaded.
            LogWriter.WriteLog("Error in createDefaultColumns function. Error: " + ex.Message);
        }
        finally
        {
            HDD = null;
        }
    }
    #endregion
}
