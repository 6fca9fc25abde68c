/*
 * Completes the page-set wizard by checking the owner and data types, building the input datasets,
 * and saving the merged object, page and page-set metadata through Master.ProcessOperation as an
 * insert or an update. FinishPage fixes the order of the calls: validateOwnerid, validateDataType,
 * GetDataset, GetPageChildRows, GetPageEventRows, ModifyDataSets, then MergePageset. MergePageset
 * fills the shared fields dsePageInfo and dseInputInfo and runs the validation rules. On success
 * the three input datasets are cleared from the fields and the session, a default menu may be
 * added, and the user is redirected to the grid. On failure an error div is written to lblMessage.
 */
using System;using System.Data;using System.Collections;using System.Web;using System.Xml;using System.Web.UI;using System.Data.SqlClient;using System.Text;using System.Collections.Specialized;using System.Web.UI.WebControls;
public partial class app_frame_Default2 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
	String strPageKey = "";
	int intEventRowCnt = 1;
	int intChildRowCnt = 1;
	public string strPageSetId = "";
	DataTable dtaData = new DataTable();
	/// <summary>
	/// Holds the Page, PageCtrl and PageKeys metadata that MergePageset collects from every ps_*
	/// and pgs_* source before the save.
	/// </summary>
	DataSet dsePageInfo = new DataSet();
	/// <summary>
	/// Rebuilt in MergePageset by merging the object, page and page-set input datasets below, in
	/// that order.
	/// </summary>
	DataSet dseInputInfo = new DataSet();
	DataTable dt_default_col = new DataTable();
	/// <summary>
	/// The three per-area input datasets are set to null, and their session copies cleared, once
	/// FinishPage saves successfully.
	/// </summary>
	DataSet dseObjectInputInfo = new DataSet();
	DataSet dsePageInputInfo = new DataSet();
	DataSet dsePagesetInputInfo = new DataSet();

    #region MERGE PAGESET

    /// <summary>
    /// Returns true only if every check passes and InsertTableRows succeeds. The first failing
    /// check sets message and returns false before anything is written.
    /// </summary>
    private bool MergePageset(ref string message)
    {
        bool blnStatus = true;
        DataSet dse;
        ScreenReader screenReader = new ScreenReader();
        string strTable = "";
        // Only column 1, the source name, is read here; the first column is a grouping label that
        // this method never uses.
        string[,] strTables ={
								{"Object","ps_dobj"},
								{"Object","ps_dobj_att"},
                                {"Object","ps_dobj_mas_detail"},
								{"Page","ps_page"},
								{"Page","ps_pg_ctr"},
								{"Page","ps_pg_event"},
								{"Page","ps_pg_key"},
								{"Pageset","ps_pageset"},
								{"Pageset","ps_pgs_mem"},
								{"Pageset","ps_pgs_srh"},
								{"Pageset","pgs_mode"},
								{"Pageset","pgs_mode_fields"}
			                   };

        PageInfoLoad pif = new PageInfoLoad();

        dseInputInfo = new DataSet();
        // Index 0 (ps_dobj) seeds dsePageInfo directly, which is why the loop below starts at 1.
        // GetUpperBound(0) is 11, so indexes 1 to 11 cover the other eleven sources.
        dsePageInfo = pif.GetPageSetPageCtrlInfo("ps_dobj");

        for (int i = 1; i <= strTables.GetUpperBound(0); i++)
        {
            strTable = strTables[i, 1].ToString();
            dse = pif.GetPageSetPageCtrlInfo(strTable);
            // Only the Page, PageCtrl and PageKeys tables of each returned set are merged; any
            // other tables in dse are dropped.
            dsePageInfo.Tables["Page"].Merge(dse.Tables["Page"]);
            dsePageInfo.Tables["PageCtrl"].Merge(dse.Tables["PageCtrl"]);
            dsePageInfo.Tables["PageKeys"].Merge(dse.Tables["PageKeys"]);
        }
        // With preserveChanges true, a row already present under the same key keeps its current
        // values. A row coming from a later merge therefore doesn't overwrite an earlier one.
        dseInputInfo.Merge(dseObjectInputInfo, true);
        dseInputInfo.Merge(dsePageInputInfo, true);
        dseInputInfo.Merge(dsePagesetInputInfo, true);

        // Runs on the fully merged input before validation and saving, so every check below sees
        // the encoded values.
        CommonFunctions.encodeData(dseInputInfo);

        DefaultColumnUpdate();

        // In copy mode every row outside the four header tables gets a fresh af_row_id from
        // getHashKey, while the header tables keep their ids.
        if (IsCopy)
        {
            foreach (DataTable dtInput in dseInputInfo.Tables)
            {
                if (dtInput.TableName != "p_dobj" && dtInput.TableName != "p_pg" && dtInput.TableName != "p_pgs" && dtInput.TableName != "p_pgs_mode")
                {
                    foreach (DataRow dr in dtInput.Rows)
                    {
                        dr["af_row_id"] = screenReader.getHashKey();
                    }
                }
            }
        }

        // A page set with no rows in p_dobj_att is rejected before any other check.
        if (!(dseInputInfo.Tables["p_dobj_att"].Rows.Count > 0))
        {
            blnStatus = false;
            message = "Page should have at least a control. ";
            return blnStatus;
        }

        if (!(dseInputInfo.Tables["p_pgs_srh"].Rows.Count > 0))
        {
            blnStatus = false;
            message = "Select a control for the List View. ";
            return blnStatus;
        }
        else
        {
            // The filter matches rows whose boolean list_flag is true. If rows exist but all are
            // false, the same list-view message is returned.
            if (dseInputInfo.Tables["p_pgs_srh"].Select("list_flag = True").Length <= 0)
            {
                blnStatus = false;
                message = "Select a control for the List View. ";
                return blnStatus;
            }
        }

        //Query for master details

        if (dseInputInfo.Tables["p_dobj_mas_detail"].Select("master_obj = ''").Length > 0)
        {
            // Reached when any master-detail row has an empty master_obj.
            blnStatus = false;
            message = "Select a master object for master relationship. ";
            return blnStatus;
        }


        // Check for duplicated rows
        string strDuplicateControls = DuplicateRows(dseInputInfo.Tables["p_pg_ctr"], "control_id");
        // DuplicateRows returns the repeated control_id values, and a blank result means there are
        // none.
        if (strDuplicateControls.Trim().Length > 0)
        {
            blnStatus = false;
            message = "The followings controls are duplicated - " + strDuplicateControls;
            return blnStatus;
        }

        // validateTree returns an empty string when the tree and category view settings are valid.
        string sError = validateTree(dseInputInfo);
        if (sError != "")
        {
            blnStatus = false;
            message = sError;
            return blnStatus;
        }

        // When this returns false, message is left unchanged, so the caller shows only the generic
        // "not successful" text.
        blnStatus = InsertTableRows(dsePageInfo, dseInputInfo);

     
        return blnStatus;
    }
    #endregion
    #region validateRelation
    /// <summary>
    /// Checks the TV and CV mode settings of the current page set (ps_rowkey) and returns the first
    /// error text, or "" if both are valid. Only the first matching mode row of each kind is
    /// checked.
    /// </summary>
    private string validateTree(DataSet dseInputInfo)
    {
        DataRow[] dr = dseInputInfo.Tables["p_pgs_mode"].Select("pageset_id = '" + ps_rowkey.Value + "' and mode = 'TV'");
        if (dr.Length > 0)
        {
            string rowid = dr[0]["af_row_id"].ToString();
            DataRow[] dr1 = dseInputInfo.Tables["p_pgs_mode_fields"].Select("mode_id = '" + rowid + "'");
            if (dr1.Length > 0)
            {
                string sEmpty = "";
                string sDuplicate = "";
                ArrayList arrayListPC = new ArrayList();
                foreach (DataRow d in dr1)
                {
                    // Any blank field adds its field_type to sEmpty. Blank fields are reported
                    // before duplicates.
                    if (d["field"].ToString().ToLower() == "")
                        sEmpty = sEmpty + d["field_type"].ToString() + ",";

                    // The ArrayList records each field once, so a second occurrence is flagged.
                    // For example, parent "dept" and child "dept" give sDuplicate = "dept".
                    if (!arrayListPC.Contains(d["field"].ToString()))
                        arrayListPC.Add(d["field"].ToString());
                    else
                        sDuplicate += d["field"].ToString();
                }
                if (sEmpty != "")
                    return "Tree view should have a parent and child field selected.";
                if (sDuplicate != "")
                    return "Tree view should not have a same parent and child field selected.";

                foreach (DataRow d in dr1)
                {
                    // Each tree field must match a control_id on the current page (pg_rowkey) in
                    // p_pg_ctr. The first field that doesn't match ends the check.
                    DataRow[] drControlCheck = dseInputInfo.Tables["p_pg_ctr"].Select("page_id = '" + pg_rowkey.Value + "' and  control_id = '" + d["field"].ToString() + "'");
                    if (drControlCheck.Length == 0)
                        return "Tree view Parent and child node contains non existing control id";
                }

            }
        }
        // The category view only needs every one of its fields to be non-blank, and no duplicate
        // check is made.
        DataRow[] drCV = dseInputInfo.Tables["p_pgs_mode"].Select("pageset_id = '" + ps_rowkey.Value + "' and mode = 'CV'");
        if (drCV.Length > 0)
        {
            string rowid = drCV[0]["af_row_id"].ToString();
            DataRow[] dr1 = dseInputInfo.Tables["p_pgs_mode_fields"].Select("mode_id = '" + rowid + "'");
            if (dr1.Length > 0)
            {
                foreach (DataRow d in dr1)
                {
                    if (d["field"].ToString().ToLower() == "")
                        return "Category view should have a field selected.";

                }
            }
        }
        return "";
    }
    #endregion

    /// <summary>
    /// Picks UPDATE only for a plain edit. New pages and copies of existing ones are both inserted.
    /// An exception is logged and returns false, and its text doesn't reach the caller's message.
    /// </summary>
    private bool InsertTableRows(DataSet dsePageInfo, DataSet dseInputInfo)
    {
        Master master = new Master();
        bool blnStatus = true;
        string strError = "";
        string strOperation = "";
        if (IsEdit && !IsCopy)
        {
            strOperation = "UPDATE";
        }
        else
        {
            strOperation = "INSERT";
        }
        try
        {
            if (!master.ProcessOperation(dsePageInfo, dseInputInfo, strOperation))
            {
                blnStatus = false;
            }
        }
        catch (Exception e)
        {
            blnStatus = false;
            strError = e.Message;
            LogWriter.WriteLog("Error : " + strError);
        }

        return blnStatus;
    }


    /// <summary>
    /// Each stage runs only if the one before it succeeded. Each of the three failure branches
    /// shows its own message, prefixed with "Updation" or "Insertion" depending on IsEdit.
    /// </summary>
    private void FinishPage()
    {
        // Modify the datasets if required
        string message = "";
        // Besides validating, this stores the resolved owner value in the owner_id hidden field
        // that the later steps use.
        if (validateOwnerid(ref message))
        {
            string dataTypeMessage = "";
            if (validateDataType(ref dataTypeMessage))
            {
                GetDataset();
                GetPageChildRows();
                GetPageEventRows();
                ModifyDataSets();

                string sMessage = "";
                if (MergePageset(ref sMessage))
                {
                    // Drops the saved input datasets from the fields and the session once the
                    // write has succeeded.
                    dseObjectInputInfo = null;
                    dsePageInputInfo = null;
                    dsePagesetInputInfo = null;
                    Session["dseObjectInputInfo"] = null;
                    Session["dsePageInputInfo"] = null;
                    Session["dsePagesetInputInfo"] = null;
                    // Must run before Response.Redirect, because Redirect(url) ends the response
                    // and nothing after it executes.
                    createDefaultMenu();
                    // The target menu id is looked up from sy_mnu as the entry whose pageset_id is
                    // ps_pageset and whose URL is PageWizard.aspx.
                    Response.Redirect("DisplayGrid.aspx?mn=" + database.GetColumnValue("sy_mnu", "menu_id", "pageset_id = 'ps_pageset' and pageset_url = 'PageWizard.aspx'") + "&pgs_id=ps_pageset");
                }
                else
                {
                    lblMessage.Text = wrapItAsMessage((IsEdit ? "Updation" : "Insertion") + " not successful. " + sMessage, true);
                }
            }
            else
            {
                // The error image is added here already, so wrapItAsMessage sees "error.gif" and
                // doesn't add a second one.
                lblMessage.Text = wrapItAsMessage("&nbsp;<img src='Images/error.gif' border='0'>&nbsp;" + (IsEdit ? "Updation" : "Insertion") + " not successful. " + dataTypeMessage, true);
            }
        }
        else
        {
            lblMessage.Text = wrapItAsMessage((IsEdit ? "Updation" : "Insertion") + " not successful. " + message, true);
        }
    }


    /// <summary>
    /// Creates a default menu entry, with object and menu access for the current role, for a newly created page
    /// when sy_acr_mem holds the setting to create a default menu.
    /// </summary>

    #region createDefaultMenu
    private void createDefaultMenu()
    {
        // Any failure, including a missing setting row or session value, is only logged. The page
        // save has already happened by the time this runs.
        try
        {
            // Only new pages get a default menu; edits return at once.
            if (IsEdit)
                return;

            ScreenReader screenReader = new ScreenReader();
            HDDatabase hdd = new HDDatabase();
            //to add default menu
            DataTable dt = hdd.GetDataTable("select * from sy_acr_mem where acr_id='a5878586119ae1fa'");
            // Select(...)[0] throws if the setting row is missing, and that exception falls
            // through to the catch below.
            if (dt != null && dt.Rows.Count > 0 && dt.Select("af_row_id='d2cb685b0242bc2e'")[0]["mem_value1"].ToString().ToLower() == "true")
            {
                // The parent menu id and the auto numbers are concatenated into the SQL text,
                // while the other values go in as parameters.
                string parentMenuId = dt.Select("af_row_id='c4ccf2b1b2bf4c37'")[0]["mem_value1"].ToString();
                // The same MENUID goes into both the sy_mnu insert and the sy_rol_acc insert, so
                // the role access row refers to the new menu.
                string MENUID = getAutoNumberValue("sy_mnu", "menu_id");

                // menu_seq is also the next max+1 value, and pageset_url_type and is_active are
                // fixed at 1.
                string strInsert = "insert into sy_mnu(af_row_id, menu_id, menu_name, parent_menu_id, pageset_id, pageset_url_type, menu_seq, is_active, created_by, created_at, modified_at, modified_by,owner_id)  values(@af_row_id," + MENUID + ",@menu_name," + parentMenuId + ",@pageset_id,1," + getAutoNumberValue("sy_mnu", "menu_seq") + ",1,@created_by,@created_at,@modified_at,@modified_by,@owner_id)";
                SqlCommand cmdInsert = new SqlCommand(strInsert);
                cmdInsert.Parameters.AddWithValue("@af_row_id", screenReader.getHashKey());
                cmdInsert.Parameters.AddWithValue("@menu_name", txtpsname.Text);
                cmdInsert.Parameters.AddWithValue("@pageset_id", ps_id.Value);
                AddAuditParameters(cmdInsert);

                // Gives the current session role read, create, edit and delete rights on obj_id.
                string strObjAccInsert = "insert into sy_obj_acc(af_row_id, role_id, object_id, [read], [create], edit, [delete], created_by, created_at, modified_at, modified_by,owner_id) values(@af_row_id,@role_id,@object_id,1,1,1,1,@created_by,@created_at,@modified_at,@modified_by,@owner_id)";
                SqlCommand cmdObjAccInsert = new SqlCommand(strObjAccInsert);
                cmdObjAccInsert.Parameters.AddWithValue("@af_row_id", screenReader.getHashKey());
                cmdObjAccInsert.Parameters.AddWithValue("@role_id", HttpContext.Current.Session["roleid"].ToString());
                cmdObjAccInsert.Parameters.AddWithValue("@object_id", obj_id.Value);
                AddAuditParameters(cmdObjAccInsert);

                string strRolAccInsert = "insert into sy_rol_acc(af_row_id, role_id, menu_id, is_accessible, created_by, created_at, modified_at, modified_by,owner_id) values(@af_row_id,@role_id," + MENUID + ",1,@created_by,@created_at,@modified_at,@modified_by,@owner_id)";
                SqlCommand cmdRolAccInsert = new SqlCommand(strRolAccInsert);
                cmdRolAccInsert.Parameters.AddWithValue("@af_row_id", screenReader.getHashKey());
                cmdRolAccInsert.Parameters.AddWithValue("@role_id", HttpContext.Current.Session["roleid"].ToString());
                AddAuditParameters(cmdRolAccInsert);

                // Executed in the order object access, menu, role access.
                hdd.ExecuteCmdObjs(new ArrayList(new object[] { cmdObjAccInsert, cmdInsert, cmdRolAccInsert }));

            }
            hdd = null;
            screenReader = null;
        }

        catch (Exception ex)
        {

            LogWriter.WriteLog("Error in createDefaultMenu. " + ex.Message);
        }
    }

    /// <summary>
    /// The creator, modifier and owner are all set to the current user's row id. Each timestamp is
    /// a separate DateTime.Now call converted to UTC text, so created_at and modified_at can differ
    /// slightly.
    /// </summary>
    private void AddAuditParameters(SqlCommand cmd)
    {
        string user = HttpContext.Current.Session["user_afrowid"].ToString();
        cmd.Parameters.AddWithValue("@created_by", user);
        cmd.Parameters.AddWithValue("@created_at", System.DateTime.Now.ToUniversalTime().ToString());
        cmd.Parameters.AddWithValue("@modified_at", System.DateTime.Now.ToUniversalTime().ToString());
        cmd.Parameters.AddWithValue("@modified_by", user);
        cmd.Parameters.AddWithValue("@owner_id", user);
    }
    #endregion createDefaultMenu

    //To get Auto Number value using the function.

    #region getAutoNumberValue
    private string getAutoNumberValue(string sObjectTable, string Field)
    {
        // Returns max(Field)+1 as text; for example, a max of 41 gives "42". The table and field
        // names are wrapped in brackets.
        HDDatabase objHDDatabase = new HDDatabase();
        string an = objHDDatabase.GetColumnValue("select max([" + Field.Replace("'", "''") + "]) + 1 as AN from [" + sObjectTable.Replace("'", "''") + "]");
        objHDDatabase = null;
        // When the query yields an empty string, numbering starts at 1.
        an = (an == "") ? "1" : an;
        return an;
    }
    #endregion

    /// <summary>
    /// Runs the whole finish sequence.
    /// </summary>
    protected void FinishButton_Click(object sender, System.EventArgs e)
    {
        FinishPage();
    }


    #region SAVE - UPDATE BUTTON.
    /// <summary>
    /// Reloads the hidden controls and the dataset, then only reports duplicate control ids on the
    /// page input. Nothing is saved here.
    /// </summary>
    protected void imgbtn_save_Click(object sender, System.EventArgs e)
    {
        LoadHiddenControls(false);
        GetDataset();
        string strDuplicateControls = DuplicateRows(dsePageInputInfo.Tables["p_pg_ctr"], "control_id");
        if (strDuplicateControls.Trim().Length > 0)
        {
            lblMessage.Text = wrapItAsMessage("The followings controls are duplicated - " + strDuplicateControls, true);
        }
    }
    /// <summary>
    /// Same as the save handler, except that LoadHiddenControls gets true.
    /// </summary>
    protected void imgbtn_update_Click(object sender, System.EventArgs e)
    {
        LoadHiddenControls(true);
        GetDataset();
        string strDuplicateControls = DuplicateRows(dsePageInputInfo.Tables["p_pg_ctr"], "control_id");
        if (strDuplicateControls.Trim().Length > 0)
        {
            lblMessage.Text = wrapItAsMessage("The followings controls are duplicated - " + strDuplicateControls, true);
        }
    }
    #endregion

    #region getpageicons
    /// <summary>
    /// Prefixes the wizard header with the icon of the page set named in pgs_id. If that fails, the
    /// header is replaced with only the default icon and the original text is lost.
    /// </summary>
    private void getpageicons()
    {
        PageIcons p = new PageIcons();
        try
        {
            pagewizard.HeaderText = p.geticontextfrompageset(Request.QueryString["pgs_id"], 2).ToString() + "&nbsp;" + pagewizard.HeaderText;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error :getpageicons()" + ex.Message);
            pagewizard.HeaderText = "&nbsp;<img src=" + PageIcons.strdefaulticon.ToString() + "></img>&nbsp;";
        }
        finally
        {
            p = null;
        }


    }
    #endregion getpageicons

    /// <summary>
    /// Returns true, and shows the optional checkboxes, only for one hard-coded user row id; other
    /// users get them hidden. With no user in the session, neither call is made and false is
    /// returned.
    /// </summary>
    private bool shownextsteppanel()
    {
        bool enable = false;
        try
        {
            if (Session["user_afrowid"] != null)
            {
                if (Session["user_afrowid"].ToString() == "e51e0327224a2eb9")
                {
                    enable = true;
                    try
                    {
                     
                        ShowAdditionalCheckboxes();
                    }
                    catch (Exception ex)
                    {

                        // If the first attempt to show them throws, it is tried once more and the
                        // error is logged.
                        ShowAdditionalCheckboxes();
                        LogWriter.WriteLog("Error Pagewizard shownextsteppanel " + ex.Message);
                    }
                }
                else
                {
                    hideAdditionalCheckboxes();
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error shownextsteppanel :" + ex.Message);
        }
        return enable;
    }
    #region GetNextStepValues

    /// <summary>
    /// When editing (PK present), the two checkboxes are set from the first page linked to the page
    /// set. If no row comes back, they are left as they are. A new page set starts with both
    /// checked.
    /// </summary>
    private void GetNextStepValues()
    {
        HDDatabase hdd = new HDDatabase();
        try
        {

            if (Request.QueryString["PK"] != null)
            {
                string strGetAdditional = "Select sy_pg.is_next_step_enabled as nextstep,sy_pg.is_rel_info_enabled as relatedinfo from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'";
                try
                {
                    DataTable dt = hdd.GetDataTable(strGetAdditional);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        if (dt.Rows[0]["nextstep"].ToString().ToLower() == "true")
                            chkenablenextstep.Checked = true;
                        else
                            chkenablenextstep.Checked = false;

                        if (dt.Rows[0]["relatedinfo"].ToString().ToLower() == "true")
                            chkenablerelatedinfo.Checked = true;
                        else
                            chkenablerelatedinfo.Checked = false;
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteLog("Error GetNextStepValues " + ex.Message);
                }

            }
            else
            {
                chkenablenextstep.Checked = true;
                chkenablerelatedinfo.Checked = true;
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error GetNextStepValues " + ex.Message);
        }
        finally
        {
            hdd = null;
        }

    }
    #endregion

    #region loadOwneridDropDown
    /// <summary>
    /// Fills the owner dropdown from the bind id stored in sy_acr_mem and makes sure a blank item
    /// exists. The hard-coded user item appears only when that user is logged in.
    /// </summary>
    private void loadOwneridDropDown()
    {
        HDDatabase hdd = new HDDatabase();
        BindControl bindcontrol = new BindControl();
        DataTable dt = null;
        try
        {
            string ownerBindId = hdd.GetColumnValue("select mem_value3 from sy_acr_mem where acr_id = 'cee69885ce44589c' and mem_id = 'owner_id'");
            bindcontrol.Bind(ownerBindId, ddownerid, ref dt);
            if (ddownerid.Items.FindByValue("") == null)
            {
                ddownerid.Items.Insert(0, "");
            }
            if (Session["user_afrowid"].ToString() == "e51e0327224a2eb9")
            {

                if (ddownerid.Items.FindByValue("e51e0327224a2eb9") == null)
                {
                    ddownerid.Items.Add(new ListItem(Session["userid"].ToString(), Session["user_afrowid"].ToString()));

                }
            }
            else
            {
                if (ddownerid.Items.FindByValue("e51e0327224a2eb9") != null)
                {
                    ddownerid.Items.Remove(ddownerid.Items.FindByValue("e51e0327224a2eb9"));
                }
            }
            if (Request.QueryString["PK"] == null)
            {
                // For a new page set or a copy, the current user is preselected. If that value
                // isn't in the list, SelectedValue throws and the error is only logged.
                ddownerid.SelectedValue = Session["user_afrowid"].ToString();
            }

            if (Request.QueryString["PK"] != null)
            {
                if (Request.QueryString["CPY"] != null)
                    ddownerid.SelectedValue = Session["user_afrowid"].ToString();
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : loadOwneridDropDown :" + ex.Message);
        }
        finally
        {
            hdd = null;
            bindcontrol = null;
            dt = null;
        }
    }
    #endregion

    /// <summary>
    /// Adds the admin and custodian filters as a WHERE clause, before "order by" if present or at
    /// the end otherwise. For example, "select * from t order by x" with filter F becomes "select *
    /// from t where F order by x". On any exception the SQL is returned unchanged.
    /// </summary>
    private string applysecurity(string sql)
    {
        try
        {
            SecurityFilter filter = new SecurityFilter();
            string afadminFilter = filter.QueryForAFAdmin();
            string custodian = filter.QueryForCustodianFilter();
            if (custodian.Trim() != "")
            {
                // A custodian filter that doesn't start with "or" is joined with "and". One that
                // does is placed after the admin filter inside parentheses.
                if (!custodian.StartsWith("or"))
                {
                    afadminFilter = afadminFilter + " and " + custodian;
                }
                else
                {
                    afadminFilter = "(" + afadminFilter + " " + custodian + ") ";
                }
            }

            if (sql.Contains("order by"))
            {
                if (afadminFilter.Trim() != "")
                {
                    sql = sql.Replace("order by", "where " + afadminFilter + " order by");
                }
            }
            else
            {
                if (afadminFilter.Trim() != "")
                {
                    sql = sql + " where " + afadminFilter;
                }
            }


        }
        catch
        {

        }

        return sql;
    }

    #region CheckForChangeOwner
    /// <summary>
    /// Without change_owner rights for the page set, the owner textbox is disabled. With them, a
    /// search link using bind id 92 is added. Any exception also disables the textbox.
    /// </summary>
    private void CheckForChangeOwner()
    {
        try
        {
            security objsecurity = new security();
            bool isperm = objsecurity.getRightsForMRUObjects(HttpContext.Current.Request.QueryString["pgs_id"].ToString(), "change_owner");

            if (isperm == false)
            {
                this.txt_owner_id.Enabled = false;
            }
            else
            {
                PageCommonFunctions pagecommonfunctions = new PageCommonFunctions();
                pagecommonfunctions.AddSearchLink(ref tdownerid, "owner_id", "pagewizard_owner_id", "pagewizard_txt_owner_id", "92");
                pagecommonfunctions = null;
            }
            objsecurity = null;
        }
        catch (Exception ex)
        {
            this.txt_owner_id.Enabled = false;
        }
    }
    #endregion CheckForChangeOwner


    #region validateOwneridAutocompleter
    /// <summary>
    /// Resolves the owner text to its value through bind id 92's SQL, matching the trimmed text
    /// against fld and storing val in owner_id. A blank text, or a bind query with no rows, is
    /// accepted with an empty owner. A null set, no tables, or an unmatched text fails.
    /// </summary>
    private bool validateOwnerid(ref string message)
    {
        bool status = false;

        BindControl bind = new BindControl();

        string strsql = bind.GetBindSql("92");

        DataSet ds = database.GetDataset(strsql);

        if (ds != null)
        {
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (txt_owner_id.Text != "")
                    {
                        DataRow[] drs = ds.Tables[0].Select("fld = '" + txt_owner_id.Text.Trim().Replace("'", "''") + "'");
                        if (drs.Length > 0)
                        {
                            owner_id.Value = drs[0]["val"].ToString();
                            status = true;
                        }
                    }
                    else
                    {
                        owner_id.Value = "";
                        status = true;
                    }
                }
                else
                {
                    owner_id.Value = "";
                    status = true;
                }
            }
        }

        if (!status)
        {
            message = "Invalid data for Owner :" + txt_owner_id.Text;
        }
        return status;
    }
    #endregion validateOwneridAutocompleter

    #region null to boolean
    /// <summary>
    /// A blank, null or unparseable input gives false, and "True" or "false" parse without regard
    /// to case. A null input makes Trim throw, which is caught.
    /// </summary>
    bool Convert2Boolean(string input)
    {
        bool output = false;
        try
        {
            if (input.Trim() != "")
                output = Convert.ToBoolean(input);
        }
        catch (Exception ex)
        {
            output = false;
        }
        return output;
    }
    #endregion null to boolean

    #region ShowHideOptionalCheckboxes
    void hideAdditionalCheckboxes()
    {
        this.chkenablenextstep.Visible = false ;
        this.chkenablerelatedinfo.Visible = false ;
        this.lbl_enablenextstep.Visible = false ;
        this.lbl_enablerelatedinfo.Visible = false ;
    }
    void ShowAdditionalCheckboxes()
    {
        this.chkenablenextstep.Visible = true;
        this.chkenablerelatedinfo.Visible = true;
        this.lbl_enablenextstep.Visible = true;
        this.lbl_enablerelatedinfo.Visible = true;
    }
    #endregion ShowHideOptionalCheckboxes
    #region makeItAlertAndError
    /// <summary>
    /// Wraps msg in a div styled as an error or a message. Errors get the error icon only if msg
    /// doesn't already contain one.
    /// </summary>
    private string wrapItAsMessage(string msg, bool isError)
    {
        if (isError&&msg.IndexOf("error.gif")<0)
            msg = "&nbsp;<img src='Images/error.gif' border='0'>&nbsp;" + msg;
        return "<div class=\"" + (isError ? "mbErrorMessage" : "mbMessage") + "\">" + msg + "</div>";
    }
    #endregion makeItAlertAndError

    /// <summary>
    /// Same wrapper, but never adds the icon.
    /// </summary>
    private string wrapItAsMessageNew(string msg, bool isError)
    {
        return "<div class=\"" + (isError ? "mbErrorMessage" : "mbMessage") + "\">" + msg + "</div>";
    }

    protected void owner_id_ValueChanged(object sender, EventArgs e)
    {

    }
}
