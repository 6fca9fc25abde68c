/*
 * An ASP.NET Web Forms page that creates, edits, copies or views one function-register record and
 * the parameter values stored as its child rows. Page_Load checks the session and record access,
 * loads the page-set metadata and sets Save or Update from the PK and CPY query strings. On first
 * load it fills the function list and renders each parameter's inputs as raw HTML into
 * lblDynamicContent. The parameter names come from parsing the selected function's stored VBScript
 * code, and hfParamterCount carries how many paramLB{i}/paramTB{i} pairs were rendered so the save
 * handlers can read them back from Request.Form. Save and Update capture the form through
 * ScreenReader, write the parent row with Master.ProcessOperation and then write the child rows,
 * redirecting to the grid URL held in hfRequestURL when it passes isLocalUrl.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MSScriptControl;

public class app_frame_function_register : System.Web.UI.Page
{
    protected Label lbl_message;
    protected Label lblHeader;
    /// <summary>
    /// Row key of the record being edited; loadMasterValues sets it from PK, and on update it is
    /// both the parent key given to the child inserts and the key the child delete matches on.
    /// </summary>
    protected HiddenField p_function_register_af_row_id;
    protected TextBox p_function_register_id;
    protected TextBox p_function_register_fr_name;
    protected TextBox p_function_register_fr_desc;
    protected CheckBox p_function_register_fr_isValidation;
    /// <summary>
    /// The value "Expression" switches the page into expression mode: no parameter inputs are
    /// rendered, the validation flag is forced off and child rows are not written.
    /// </summary>
    protected DropDownList p_function_register_ft_type;
    protected Label lblAvaliable;
    /// <summary>
    /// Holds the fn_name values from my_function whose fn_type equals the selected type; its
    /// selected value chooses the code that is parsed for parameters.
    /// </summary>
    protected DropDownList p_function_register_fr_selected_fnExp;
    protected Label Label1;
    protected DropDownList p_function_register_owner_id_dd;
    /// <summary>
    /// Shows the owner's user id; validateOwnerid resolves this text to a row key and writes it
    /// into the hidden owner field.
    /// </summary>
    protected TextBox txt_p_function_register_owner_id;
    protected HtmlTableCell tdownerid;
    protected TableCell Coll1;
    protected TableCell Coll2;
    protected TableCell Coll3;
    protected TableRow roww1;
    /// <summary>
    /// Server-side parameter table built by the function-list change handler; Page_Load hides it on
    /// first load because the parameter inputs are normally rendered as raw HTML in
    /// lblDynamicContent instead.
    /// </summary>
    protected Table tblParamters;
    protected Label lblDynamicContent;
    /// <summary>
    /// Number of rendered paramLB/paramTB pairs; saveChildRecordScript reads indexes 0 to count-1
    /// from the posted form, so a count of "0" writes no child rows.
    /// </summary>
    protected HiddenField hfParamterCount;
    /// <summary>
    /// Grid URL built on first load and carried across postbacks in this hidden field, then read
    /// back through getRefURL after a successful save.
    /// </summary>
    protected HiddenField hfRequestURL;
    protected HiddenField p_function_register_owner_id;
    protected HtmlTable tblcontrols;
    protected HtmlInputSubmit btnSave;
    protected HtmlInputSubmit btnUpdate;
    protected HtmlInputButton btnReset;
    protected HtmlTableRow trbtn;
    private HtmlForm frmObj;

    /// <summary>
    /// Page-set key passed to PageInfoLoad and ScreenReader to select this page's metadata.
    /// </summary>
    private string strPageSetId = "ps_function_register";
    /// <summary>
    /// Data captured from the form by ScreenReader; SaveData reads the new parent af_row_id from
    /// the first row of its first table.
    /// </summary>
    private DataSet dseInputInfo = new DataSet();
    /// <summary>
    /// Reloaded in Page_Load on every request, before any button handler runs, so the capture and
    /// process calls always get current metadata.
    /// </summary>
    private DataSet dsePageInfo = new DataSet();
    /// <summary>
    /// Shared error text set by the save path, child writes and owner validation, and shown to the
    /// user through ErrorMessage.
    /// </summary>
    private string strErrMessage = "";
    private string refererURL = "";
    #region definitions

    protected void Page_init(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Steps run in a fixed order: session check, access check, form lookup, metadata load, owner
    /// setup, button visibility, and then first-load population, which depends on the btnUpdate
    /// visibility set by CheckEditOperation.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        security sec = new security();
        // Response.Redirect with only a URL ends the response, so the ToString call below runs
        // only when a userid is present.
        if (Session["userid"] == null)
           Response.Redirect(sec.SessionExpiryURL);
        if (Session["userid"].ToString() == "")
           Response.Redirect(sec.SessionExpiryURL);
        setRequestURL();
        // Record access is checked only when both PK and pgs_id are present; on failure the form
        // and buttons are hidden and nothing is loaded.
        if (Request.QueryString["PK"] != null && Request.QueryString["pgs_id"] != null)
        {
           if (!(sec.checkRecordAccess(Request.QueryString["PK"].ToString(), Request.QueryString["pgs_id"].ToString())))
            {
                lbl_message.Text = wrapItAsMessage("<img src=\"Images/info.gif\" alt=\"\"></img>&nbsp;You do not have sufficient access permission.", true);
                tblcontrols.Visible = false;
                trbtn.Visible = false;
                return;
            }
        }
        // frmObj stays null when the master page has no Form1; CheckEditOperation, ScreenReader
        // capture and addTextBox all receive it.
        if (this.Master.FindControl("Form1") != null)
            frmObj = (HtmlForm)this.Master.FindControl("Form1");
        PageInfoLoad pageInfoLoad = new PageInfoLoad();
        dsePageInfo = pageInfoLoad.GetPageSetPageCtrlInfo(strPageSetId);
        if (!this.Page.IsPostBack)
        {
            loadOwneridDropDown();
        }
        // CheckEditOperation must run before the first-load block because that block branches on
        // btnUpdate.Visible.
        CheckForChangeOwner();
        CheckEditOperation();
        if (!IsPostBack)
            p_function_register_ft_type_SelectedIndexChanged(null, null);
        if (!(IsPostBack))
        {
            hfParamterCount.Value = "0";
            tblParamters.Visible = false;
            // A new id is proposed first; in edit mode loadMasterValues overwrites it with the
            // stored id, and in copy mode a fresh number replaces the copied one.
            p_function_register_id.Text = getSeqNumber();
            // btnUpdate is visible only when PK is given without CPY, which is the edit case.
            if (btnUpdate.Visible)
            {
                lblHeader.Text = "Function Register - Edit";
                loadMasterValues();
                showParamterContent(true, Request.QueryString["PK"].ToString());
            }
            // Copy mode (CPY=0) loads the source record and its parameter values, then swaps in a
            // new id and the current user as owner; Save stays visible, so the copy is saved as a
            // new record.
            if (Request.QueryString["CPY"] != null)
            {
                if (Request.QueryString["CPY"] == "0")
                {
                    lblHeader.Text = "Function Register - Copy";
                    loadMasterValues();
                    showParamterContent(true, Request.QueryString["PK"].ToString());
                    p_function_register_id.Text = getSeqNumber();
                    p_function_register_owner_id.Value = Session["user_afrowid"].ToString();
                    txt_p_function_register_owner_id.Text = Session["userid"].ToString();
                }
            }
            // Runs after the header text is chosen, because getpageicons prepends the icon markup
            // to whatever lblHeader already holds.
            getpageicons();

            // Runs last so the controls are disabled only after they have been filled.
            isViewMode();
        }
    }

    private void isViewMode()
    {
        // VMODE=1 disables the server controls through DynamicDisplayI; the raw parameter inputs
        // are not server controls, so showParamterContent renders disabled versions of them
        // itself.
        if (HttpContext.Current.Request.QueryString["VMODE"] != null)
        {
            if (HttpContext.Current.Request.QueryString["VMODE"] == "1")
            {
                DynamicDisplayI md = new DynamicDisplayI();
                md.disableControls(this);
                md = null;
            }
        }
    }

    /// <summary>
    /// Fills the parent fields from my_function_register by the PK key. The type is set before its
    /// change handler runs, so the function list matches the stored type before the stored function
    /// is selected. FindByValue leaves a list at its default when the stored value is not in it.
    /// Errors are logged and leave the fields unchanged.
    /// </summary>
    private void loadMasterValues()
    {
        try
        {
            string strAF_id = "";
            if (Request.QueryString["PK"] != null)
                strAF_id = Request.QueryString["PK"].ToString();
            if (strAF_id == "")
                return;
            HDDatabase hddb = new HDDatabase();
            // Single quotes in the key are doubled before it is placed in the SQL literal.
            DataSet dsevalue = hddb.GetDataset("select * from my_function_register where af_row_id='" + strAF_id.Replace("'", "''") + "'");
            if (dsevalue.Tables.Count > 0 && dsevalue.Tables[0].Rows.Count > 0)
            {
                p_function_register_af_row_id.Value = strAF_id;
                p_function_register_id.Text = dsevalue.Tables[0].Rows[0]["id"].ToString();
                p_function_register_fr_name.Text = dsevalue.Tables[0].Rows[0]["fr_name"].ToString();
                p_function_register_fr_desc.Text = dsevalue.Tables[0].Rows[0]["fr_desc"].ToString();
                if (p_function_register_ft_type.Items.FindByValue(dsevalue.Tables[0].Rows[0]["ft_type"].ToString()) != null)
                    p_function_register_ft_type.SelectedValue = dsevalue.Tables[0].Rows[0]["ft_type"].ToString();
                // Rebuilds the function list for the stored type; it must run before the stored
                // function is selected in that list.
                p_function_register_ft_type_SelectedIndexChanged(null, null);
                if (p_function_register_fr_selected_fnExp.Items.FindByValue(dsevalue.Tables[0].Rows[0]["fr_selected_fnExp"].ToString()) != null)
                    p_function_register_fr_selected_fnExp.SelectedValue = dsevalue.Tables[0].Rows[0]["fr_selected_fnExp"].ToString();
                p_function_register_owner_id.Value = dsevalue.Tables[0].Rows[0]["owner_id"].ToString();
                LoadEditPage lep = new LoadEditPage();
                // owner_id holds the owner's row key, which is turned back into a user id for
                // display.
                txt_p_function_register_owner_id.Text = lep.GetUserIDFromAfrowid(dsevalue.Tables[0].Rows[0]["owner_id"].ToString());
                lep = null;

            }
            dsevalue = null;
            hddb = null;
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error in Process.aspx:loadMasterValues: " + err.Message);
        }
    }
    /// <summary>
    /// Matches stored child rows to the server parameter table by position, starting at table row
    /// 1. A value is copied only when the label in that row has the stored param_name, so rows
    /// stored in a different order are skipped.
    /// </summary>
    private void loadChildValues()
    {
        try
        {
            string strAF_id = "";
            if (Request.QueryString["PK"] != null)
                strAF_id = Request.QueryString["PK"].ToString();
            if (strAF_id == "")
                return;
            HDDatabase hddb = new HDDatabase();
            DataSet dsevalue = hddb.GetDataset("select * from my_fn_register_child where id='" + strAF_id.Replace("'", "''") + "'");
            if (dsevalue.Tables.Count > 0 && dsevalue.Tables[0].Rows.Count > 0)
            {
                int i = 1;
                foreach (DataRow dr in dsevalue.Tables[0].Rows)
                {
                    Label lb = (Label)tblParamters.Rows[i].Cells[0].Controls[0];
                    if (lb.Text == dr["param_name"].ToString())
                    {
                        TextBox tb = (TextBox)tblParamters.Rows[i].Cells[1].Controls[0];
                        tb.Text = dr["param_value"].ToString();
                    }
                    i++;
                }
            }
            dsevalue = null;
            hddb = null;
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error in Process.aspx:loadChildValues: " + err.Message);
        }
    }
    private void setChildValues()
    {
        try
        {
            string strAF_id = "";
            if (Request.QueryString["PK"] != null)
                strAF_id = Request.QueryString["PK"].ToString();
            if (strAF_id == "")
                return;
            HDDatabase hddb = new HDDatabase();
            DataSet dsevalue = hddb.GetDataset("select * from my_fn_register_child where af_row_id='" + strAF_id.Replace("'", "''") + "'");
            if (dsevalue.Tables.Count > 0 && dsevalue.Tables[0].Rows.Count > 0)
            {
                int i = 0;
                foreach (DataRow dr in dsevalue.Tables[0].Rows)
                {
                    Request.Form["paramLB" + i.ToString()] = dr["param_name"].ToString();
                    Request.Form["paramTB" + i.ToString()] = dr["param_value"].ToString();
                    i++;
                }
            }
            dsevalue = null;
            hddb = null;
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error in Process.aspx:loadChildValues: " + err.Message);
        }
    }
    /// <summary>
    /// Returns the child rows whose id column equals the given parent key, which is where
    /// saveChildRecordScript stores the parent's af_row_id. An empty key, no rows or an error all
    /// return an empty table, so callers simply find no stored values.
    /// </summary>
    private DataTable getChildValues(string sPageKey)
    {
        try
        {
            DataTable dt = new DataTable();
            if (sPageKey == "")
                return dt;
            HDDatabase hddb = new HDDatabase();
            DataSet dsevalue = hddb.GetDataset("select * from my_fn_register_child where id='" + sPageKey.Replace("'", "''") + "'");
            if (dsevalue.Tables.Count > 0 && dsevalue.Tables[0].Rows.Count > 0)
            {
                dt = dsevalue.Tables[0];
            }
            dsevalue = null;
            hddb = null;
            return dt;
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error in Process.aspx:loadChildValues: " + err.Message);
            return new DataTable();
        }
    }

    /// <summary>
    /// Proposes the next record id as max(id)+1, with ids cast to int in SQL. A null dataset gives
    /// 1000. An empty table makes max return NULL, whose text is "", so Convert.ToInt32 throws, i
    /// stays 0 and the result is 1000. Results below 1000 are raised by 1000: a max id of 5 gives
    /// 6, then 1006, while a max id of 1042 gives 1043.
    /// </summary>
    private string getSeqNumber()
    {
        int i = 0;
        HDDatabase hddb = new HDDatabase();
        DataSet dsevalue = hddb.GetDataset("SELECT max(cast(id as int)+1) AS Count FROM my_function_register");
        if (dsevalue == null)
            i = 1000;
        else
        {
            try
            {
                i = Convert.ToInt32(dsevalue.Tables[0].Rows[0]["Count"].ToString());
            }
            catch (System.Exception)
            {
            }
            if (i < 1000) i = i + 1000;
        }
        hddb = null;
        return i.ToString();
    }
    #region EditOperation
    /// <summary>
    /// On first load with PK, Master.EditOperation fills the form from the page metadata, and a
    /// failure writes the error straight into the response. Button visibility is set on every
    /// request. CPY=0 shows Save. No PK shows Save. PK without CPY shows Update. A CPY value other
    /// than "0" leaves both buttons as they are.
    /// </summary>
    private bool CheckEditOperation()
    {
        bool functionReturnValue = true;
        string strPageKey = "";
        bool blnRowIdExists = false;
        if (!this.Page.IsPostBack)
        {
            if (Request.QueryString["PK"] != null)
            {
                strPageKey = Request.QueryString["PK"].ToString();
                blnRowIdExists = true;
            }

            if (blnRowIdExists)
            {
                Master objSetupChk = new Master();
                functionReturnValue = objSetupChk.EditOperation(dsePageInfo, frmObj, strPageKey);
                if (!functionReturnValue)
                {
                    strErrMessage = objSetupChk.ErrorMessage;
                    Response.Write("<font color='red'>Error : " + strErrMessage + "</font>");
                }
            }
        }

        if (Request.QueryString["CPY"] != null)
        {
            if (Request.QueryString["CPY"] == "0")
            {
                btnSave.Visible = true;
                btnUpdate.Visible = false;
            }
        }
        else if (Request.QueryString["PK"] == null)
        {
            btnSave.Visible = true;
            btnUpdate.Visible = false;
        }
        else
        {
            btnUpdate.Visible = true;
            btnSave.Visible = false;
        }
        return functionReturnValue;
    }
    #endregion
    /// <summary>
    /// validateOwnerid runs first and rewrites the hidden owner value from the typed user id before
    /// the form is captured (true selects insert capture). The &amp;&amp; short-circuits, so child
    /// rows are written only after a successful parent insert, keyed by the af_row_id in the first
    /// captured row.
    /// </summary>
    private bool SaveData()
    {
        if (!validateOwnerid()) return false;
        bool functionReturnValue = true;
        ScreenReader objScrSave = new ScreenReader();
        dseInputInfo = objScrSave.CaptureData(strPageSetId, frmObj, dsePageInfo, true);
        if (!(objScrSave.errormessage == ""))
        {
            strErrMessage = objScrSave.errormessage;
            return false;
        }
        
        Master objRulesSave = new Master();
        functionReturnValue = objRulesSave.ProcessOperation(dsePageInfo, dseInputInfo, "INSERT");
        if (!functionReturnValue)
        {
            strErrMessage = objRulesSave.ErrorMessage;
        }
        return functionReturnValue && saveChildRecordScript(false, dseInputInfo.Tables[0].Rows[0]["af_row_id"].ToString(), ref objScrSave);
    }

    /// <summary>
    /// Same flow as SaveData but with update capture and the UPDATE operation. The child rows are
    /// keyed by the hidden af_row_id that loadMasterValues set on first load and the hidden field
    /// posted back.
    /// </summary>
    private bool UpdateData()
    {
        if (!validateOwnerid()) return false;
        bool functionReturnValue = true;
        ScreenReader objScrUpdate = new ScreenReader();
        dseInputInfo = objScrUpdate.CaptureData(strPageSetId, frmObj, dsePageInfo, false);
        if (!(objScrUpdate.errormessage == ""))
        {
            strErrMessage = objScrUpdate.errormessage;
            return false;
        }
        Master objRulesUpdate = new Master();
        functionReturnValue = objRulesUpdate.ProcessOperation(dsePageInfo, dseInputInfo, "UPDATE");
        if (!functionReturnValue)
        {
            strErrMessage = objRulesUpdate.ErrorMessage;
        }
        return functionReturnValue && saveChildRecordScript(true, p_function_register_af_row_id.Value, ref objScrUpdate);
    }

    /// <summary>
    /// Adds a hidden hf_ref_url field inside lbl_message and sets its value only when refererURL is
    /// non-empty.
    /// </summary>
    private void loadDynamicControls()
    {
        HiddenField hf = new HiddenField();
        hf.ID = "hf_ref_url";
        if (refererURL.Length > 0)
        {
            hf.Value = refererURL;
        }
        lbl_message.Controls.Add(hf);
    }
    #endregion

    /// <summary>
    /// Sets the validation checkbox from the selected function's code just before saving. It is
    /// checked when any VBScript procedure in fn_code returns a value. The Expression type forces
    /// it off, a missing function row leaves it unchanged, and any error forces it off.
    /// </summary>
    private void setValueFromHFField()
    {
        try
        {
            if (p_function_register_ft_type.SelectedValue == "Expression")
            {
                p_function_register_fr_isValidation.Checked = false;
                return;
            }
            HDDatabase hdb = new HDDatabase();
            DataSet ds = hdb.GetDataset("Select * from my_function where fn_name='" + 
                p_function_register_fr_selected_fnExp.SelectedValue.Replace("'","''") + "'");
            if (ds != null)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string textCode = ds.Tables[0].Rows[0]["fn_code"].ToString();
                    p_function_register_fr_isValidation.Checked = codeHasReturnValue(textCode);
                }
            }
            ds = null;
            hdb = null;
        }
        catch (Exception)
        {
            p_function_register_fr_isValidation.Checked = false;
        }
    }

    /// <summary>
    /// Theme can only be set during PreInit; this requires Session["Theme"] to be present,
    /// otherwise ToString throws.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        Theme = Session["Theme"].ToString();
        Title = "MaxBlox";
    }

    /// <summary>
    /// Builds the return URL on first load only; pgs_id and mn must both be in the query string,
    /// otherwise ToString throws. For example, pgs_id=ps_x and mn=3 give
    /// "DisplayGrid.aspx?pgs_id=ps_x&amp;mn=3".
    /// </summary>
    private void setRequestURL()
    {
        if (!IsPostBack)
        {
            hfRequestURL.Value = "DisplayGrid.aspx?pgs_id=" + Request.QueryString["pgs_id"].ToString() + "&mn=" +
                Request.QueryString["mn"].ToString();
        }
    }

    /// <summary>
    /// The hidden field's value comes back from the browser on postback, so it is checked with
    /// isLocalUrl again; "" tells the caller to stay on the page and show a message.
    /// </summary>
    private string getRefURL()
    {
        try
        {
            string url = hfRequestURL.Value;
            return isLocalUrl(url) ? url : "";
        }
        catch (Exception)
        {
            return "";
        }
    }

    private static bool isLocalUrl(string url)
    {
        if (String.IsNullOrEmpty(url))
            return false;
        int end = url.IndexOfAny(new char[] { '?', '#' });
        string path = end < 0 ? url : url.Substring(0, end);
        foreach (char ch in path)
        {
            if (ch <= ' ' || ch == '\\')
                return false;
        }
        if (path.StartsWith("//"))
            return false;
        int slash = path.IndexOf('/');
        return (slash < 0 ? path : path.Substring(0, slash)).IndexOf(':') < 0;
    }
    protected void btnSave_ServerClick(object sender, EventArgs e)
    {
        // The validation flag is derived before capture so it is saved with the row.
        setValueFromHFField();
        if (SaveData())
        {
            string refURL = getRefURL();
            if (refURL.Length > 0)
                Response.Redirect(refURL);
            else
                lbl_message.Text = ("Data Inserted Successfully");

            // A redirect ends the response, so a new id for the next entry is proposed only when
            // the page stays and shows the success message.
            p_function_register_id.Text = getSeqNumber();
        }
        else
        {
            // The error text is appended as HTML; owner validation encodes the user's text in its
            // message.
            lbl_message.Text = "<img src=\"Images/error.gif\" alt=\"Error\"></img>&nbsp;Data Insert not successful. Error:" + ErrorMessage;
        }

    }

    /// <summary>
    /// Writes the posted parameter values as child rows in a single ExecuteCmdObjs batch. In update
    /// mode a delete of the existing children, matched by the id column, goes first. Each insert
    /// gets a fresh ScreenReader hash key as its own af_row_id and the parent key in id. If a
    /// paramLB/paramTB field is missing from the post, Request.Form returns null and Replace throws
    /// before the batch runs; the catch returns false and no commands are executed.
    /// </summary>
    private bool saveChildRecordScript(bool updateMode,string afRowID, ref ScreenReader sr)
    {
        if (p_function_register_ft_type.SelectedValue == "Expression")
            return true;
        string paramName = "";
        string paramValue = "";
        string sql = "";
        try
        {
            HDDatabase hdb = new HDDatabase();
            System.Collections.ArrayList commands = new System.Collections.ArrayList();
            if (updateMode)
            {
                SqlCommand cmd = new SqlCommand("delete from my_fn_register_child where id='" +
                    p_function_register_af_row_id.Value.Replace("'", "''") + "'");
                commands.Add(cmd);
            }
            // The loop bound comes from hfParamterCount, so it must match the pairs
            // showParamterContent rendered; a non-numeric value throws FormatException, which is
            // caught.
            for (int i = 0; i < Int32.Parse(hfParamterCount.Value); i++)
            {
                paramName = Request.Form["paramLB" + i.ToString()];
                paramValue = Request.Form["paramTB" + i.ToString()];
                sql = "insert into my_fn_register_child(af_row_id,id,param_name,param_value) " +
                        "values ('" + sr.getHashKey() + "','" + afRowID.Replace("'", "''") + "','" + paramName.Replace("'", "''") + "','" + paramValue.Replace("'", "''") +
                        "')";
                SqlCommand cmd = new SqlCommand(sql);
                commands.Add(cmd);
            }
            hdb.ExecuteCmdObjs(commands);
            hdb = null;
            return true;
        }
        catch (Exception err)
        {
            strErrMessage = err.Message;
            return false;
        }
    }

    private bool saveChildRecords(bool updateMode)
    {
        if (p_function_register_ft_type.SelectedValue == "Expression")
            return true;
        string paramName = "";
        string paramValue = "";
        string sql = "";
        try
        {
            HDDatabase hdb = new HDDatabase();
            if (updateMode)
            {
                SqlCommand cmd = new SqlCommand("delete from my_fn_register_child where af_row_id='" +
                    p_function_register_id.Text.Replace("'", "''") + "'");
                hdb.ExecuteCmdObj(cmd);
            }
            for (int i = 1; i < tblParamters.Rows.Count; i++)
            {
                Label lb = (Label)tblParamters.Rows[i].Cells[0].Controls[0];
                paramName = lb.Text;
                TextBox tb = (TextBox)tblParamters.Rows[i].Cells[1].Controls[0];
                paramValue = tb.Text;
                sql = "insert into my_fn_register_child(af_row_id,id,param_name,param_value) " +
                        "values ('" + p_function_register_id.Text.Replace("'", "''") + "','" + paramName.Replace("'", "''") + "','" + paramValue.Replace("'", "''") +
                        "')";
                SqlCommand cmd = new SqlCommand(sql);
                hdb.ExecuteCmdObj(cmd);
            }
            hdb = null;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Compiles the content as VBScript statements, or evaluates it as an expression when
    /// isExpression is true, and returns "success" or the script error's message.
    /// </summary>
    private string checkForErrors(string content, bool isExpression)
    {
        MSScriptControl.ScriptControl sc = new ScriptControlClass();
        try
        {
            sc.Language = "VBScript";
            if (!isExpression)
            {
                sc.AddCode(content);
            }
            else
            {
                sc.Eval(content);
            }
            sc = null;
            return "success";
        }
        catch (Exception err)
        {
            sc = null;
            return err.Message;
        }
    }
    /// <summary>
    /// Returns the number of VBScript procedures the content defines, or -1 when it does not
    /// compile.
    /// </summary>
    private int getFunctionCount(string content)
    {
        MSScriptControl.ScriptControl sc = new ScriptControlClass();
        Procedures p;
        int cnt = 0;
        try
        {
            sc.Language = "VBScript";
            sc.AddCode(content);
            p = sc.Procedures;
            cnt = p.Count;
            sc = null;
        }
        catch (Exception)
        {
            sc = null;
            cnt = -1;
        }
        return cnt;
    }

    /// <summary>
    /// The text box is added to the page only when the master form was found.
    /// </summary>
    private void addTextBox(string controlID, string value)
    {
        TextBox t = new TextBox();
        t.ID = controlID;
        t.Text = value;
        if (frmObj != null)
        {
            frmObj.Controls.Add(t);
        }
    }


    protected void btnUpdate_ServerClick(object sender, EventArgs e)
    {
        // Same flow as Save, except no new id is proposed because the record keeps its own.
        setValueFromHFField();
        if (UpdateData())
        {
            string refURL = getRefURL();
            if (refURL.Length > 0)
                Response.Redirect(refURL);
            else
                lbl_message.Text = ("Data Updated Successfully");
        }
        else
        {
            lbl_message.Text = "<img src=\"Images/error.gif\" alt=\"Error\"></img>&nbsp;Data Update not successful. Error:" + ErrorMessage;
        }
    }

    public string ErrorMessage
    {
        get
        {
            return strErrMessage;
        }
    }

    /// <summary>
    /// Sets the list caption for the type and refills the function list with the fn_name values of
    /// that type. The list is cleared even when the query finds nothing. With no selection,
    /// SelectedValue is the first item, so the final call renders empty inputs for the first
    /// function; with an empty list the lookup uses fn_name='' and renders nothing.
    /// </summary>
    protected void p_function_register_ft_type_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblAvaliable.Text = p_function_register_ft_type.SelectedValue == "Expression" ? "Available Expressions" : "Available Functions";
        HDDatabase hdb = new HDDatabase();
        DataSet ds = hdb.GetDataset("Select * from my_function where fn_type='" + p_function_register_ft_type.SelectedValue.Replace("'","''") + "'");
        p_function_register_fr_selected_fnExp.Items.Clear();
        if (ds != null)
        {
            if (ds.Tables[0].Rows.Count > 0)
            {
                clearAll();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    p_function_register_fr_selected_fnExp.Items.Add(new ListItem(dr["fn_name"].ToString(),dr["fn_name"].ToString()));
                }
            }
        }
        showParamterContent(false, "");
    }
    /// <summary>
    /// Passing showData=false means the null id is never dereferenced, because &amp;&amp;
    /// short-circuits before id.Trim().
    /// </summary>
    protected void dummy_SelectedIndexChanged(object sender, EventArgs e)
    {
        showParamterContent(false, null);
    } 

    /// <summary>
    /// Renders the parameter inputs for the selected function as an HTML table in lblDynamicContent
    /// and sets hfParamterCount. It prefills values from the stored child rows when showData is
    /// true. The Expression type clears the content and leaves the count at 0.
    /// </summary>
    private void showParamterContent(bool showData, string id)
    {
        hfParamterCount.Value = "0";
        string textCode = "";
        DataTable dtPrevious = new DataTable();
        if (showData && id.Trim() != "")
        {
            dtPrevious = getChildValues(id);
        }
        if (p_function_register_ft_type.SelectedValue == "Expression")
        {
            lblDynamicContent.Text = "";
            return;
        }
        string contentValue = "<table cellpadding='2' cellspacing='0' width='100%'>";
        contentValue += "<tr><td class='Dynamic_PageHeaderRow'>Parameters</td><td class='Dynamic_PageHeaderRow'>Parameter Value</td><tr>";
        HDDatabase hdb = new HDDatabase();
        string txtBoxName = "";
        string lblBoxName = "";
        string textValue = "";
        DataSet ds = hdb.GetDataset("Select * from my_function where fn_name='" + 
            p_function_register_fr_selected_fnExp.SelectedValue.Replace("'", "''") + "'");
        if (ds != null)
        {
            if (ds.Tables[0].Rows.Count > 0)
            {
                string textCode1 = ds.Tables[0].Rows[0]["fn_code"].ToString();
                // Parses the text after the first case-insensitive "function". For "Function
                // Add(a, b)" the name is " Add", the '(' is at index 12 and the next ')' at 17, so
                // the list is the 4 characters "a, b". This splits into "a" and " b", and the
                // names are trimmed for display and lookup.
                int iPos1 = textCode1.ToLower().IndexOf("function");
                textCode = "";
                if (iPos1 > -1)
                {
                    iPos1 = iPos1 + "function".Length;
                    string functionName = textCode1.Substring(iPos1).Split('(', '\n')[0];
                    iPos1 = iPos1 + functionName.Length;
                    textCode = iPos1 < textCode1.Length && textCode1[iPos1] == '(' ? textCode1.Substring(iPos1 + 1, textCode1.IndexOf(")", iPos1) - iPos1 - 1) : "";
                if (textCode.Length > 0)
                {
                    string[] parameters = textCode.Split(',');
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        string param = parameters[i];
                        textValue = "";
                        txtBoxName = "paramTB" + i.ToString();
                        lblBoxName = "paramLB" + i.ToString();
                        if (showData && id.Trim() != "")
                        {
                            try
                            {
                                // The stored value is looked up by the trimmed parameter name.
                                // When there is no match, [0] throws on the empty array, the catch
                                // leaves textValue "" and the input renders empty. The value is
                                // HTML-encoded into the value attribute.
                                textValue = dtPrevious.Select("param_name='" + param.Trim() + "'")[0]["param_value"].ToString();
                                textValue = " value='" + HttpUtility.HtmlEncode(textValue) + "' ";
                            }
                            catch (Exception) { }
                        }
                        // In view mode the inputs render disabled, and browsers do not post
                        // disabled fields.
                        if (Request.QueryString["VMODE"] != null && Request.QueryString["VMODE"].ToString() == "1")
                        {
                            contentValue += "<tr><td class='defaultFont'><font size='2px'>" + HttpUtility.HtmlEncode(param.Trim()) +
                                    "</font></td><td><input type='hidden' disabled='disabled' name='" + lblBoxName + "' id='" + lblBoxName + "' value='" + HttpUtility.HtmlEncode(param.Trim()) + "' />" +
                                    "<input type='text' disabled='disabled' name='" + txtBoxName + "' id='" + txtBoxName + "'" + textValue + " />" + getDropDownScript(i, true) + "</td></tr>";
                        }
                        else
                        {
                            contentValue += "<tr><td class='defaultFont'><font size='2px'>" + HttpUtility.HtmlEncode(param.Trim()) +
                                    "</font></td><td><input type='hidden' name='" + lblBoxName + "' id='" + lblBoxName + "' value='" + HttpUtility.HtmlEncode(param.Trim()) + "' />" +
                                    "<input type='text' name='" + txtBoxName + "' id='" + txtBoxName + "'" + textValue + " />" + getDropDownScript(i, false) + "</td></tr>";
                        }
                        
                    }
                    // The count equals the number of pairs rendered above, e.g. 2 for "a, b".
                    hfParamterCount.Value = textCode.Split(',').Length.ToString();
                }
                else
                {
                    // Empty parentheses, as in "Function F()", give an empty list, and this row is
                    // shown instead of inputs.
                    contentValue += "<tr><td colspan='2'>No Parameters specified.</td></tr>";
                }
                }
            }
        }
        contentValue += "</table>";
        // The table is shown when parameters exist or the "No Parameters" row was added; code
        // without the word "function" leaves textCode empty, so the content is blanked.
        lblDynamicContent.Text = textCode.Trim().Length > 0 || contentValue.Contains("No Parameters specified.") ? contentValue : "";
    }
    private void resetValue(ControlCollection cc)
    {
    }
    /// <summary>
    /// Disposes the controls in each data row, keeping the header row 0, and then removes those
    /// rows. In the removal loop i-j stays 1. With three rows it removes index 1 twice and stops
    /// when i=3 is no longer below Count+j=1+2=3.
    /// </summary>
    private void clearAll()
    {
        int j = 0;
        for (int i = 1; i < tblParamters.Rows.Count; i++)
        {
            Control c = tblParamters.Rows[i].Cells[0].Controls[0];
            if (c != null)
                c.Dispose();
            c = tblParamters.Rows[i].Cells[1].Controls[0];
            if (c != null)
                c.Dispose();
        }
        for (int i = 1; i < tblParamters.Rows.Count + j; i++)
        {
            tblParamters.Rows.RemoveAt(i - j);
            j++;
        }
        tblParamters.Visible = false;
    }
    /// <summary>
    /// Rebuilds the server parameter table from the same "function name(params)" parse used by
    /// showParamterContent. Each parameter gets a row holding a label, a text box and an
    /// auto-posting system-variable drop-down, all with matching index suffixes. The Expression
    /// type only removes the data rows and hides the table.
    /// </summary>
    protected void p_function_register_fr_selected_fnExp_SelectedIndexChanged(object sender, EventArgs e)
    {
        int j = 0;
        if (p_function_register_ft_type.SelectedValue == "Expression")
        {
            for (int i = 1; i < tblParamters.Rows.Count + j; i++)
            {
                tblParamters.Rows.RemoveAt(i - j);
                j++;
            }
            tblParamters.Visible = false;
            return;
        }
        clearAll();
        HDDatabase hdb = new HDDatabase();
        DataSet ds = hdb.GetDataset("Select * from my_function where fn_name='" + p_function_register_fr_selected_fnExp.SelectedValue.Replace("'", "''") + "'");
        if (ds != null)
        {
            if (ds.Tables[0].Rows.Count > 0)
            {
                string textCode = ds.Tables[0].Rows[0]["fn_code"].ToString();
                int iPos = textCode.ToLower().IndexOf("function");
                string functionName = "";
                if (iPos > -1)
                {
                    iPos = iPos + "function".Length;
                    functionName = textCode.Substring(iPos).Split('(', '\n')[0];
                    iPos = iPos + functionName.Length;
                    string params1 = iPos < textCode.Length && textCode[iPos] == '(' ? textCode.Substring(iPos + 1, textCode.IndexOf(")", iPos) - iPos - 1) : "";
                    if (params1.Length > 0)
                    {
                        int i = 0;
                        foreach (string param in params1.Split(','))
                        {
                            TableRow tr = new TableRow();
                            tr.ID = "Row" + i.ToString();
                            tr.EnableViewState = true;
                            TableCell tcParam = new TableCell();
                            tcParam.ID = "cell1" + i.ToString();
                            tcParam.EnableViewState = true;
                            tcParam.Controls.Add(getLabel("paramLB" + i.ToString(), param));
                            TableCell tcParamValue = new TableCell();
                            tcParamValue.ID = "cell2" + i.ToString();
                            tcParamValue.EnableViewState = true;
                            // Only the value cell gets a width; the label and drop-down cells size
                            // to their content.
                            tcParamValue.Width = 30;
                            tcParamValue.Controls.Add(getTextBox("paramTB" + i.ToString()));
                            TableCell tcParamValueList = new TableCell();
                            tcParamValueList.ID = "cell3" + i.ToString();
                            tcParamValueList.EnableViewState = true;
                            tcParamValueList.Controls.Add(getDropDownBox("paramDD" + i.ToString()));
                            tr.Cells.AddRange(new TableCell[] { tcParam, tcParamValue, tcParamValueList });
                            tblParamters.Rows.Add(tr);
                            i++;
                        }
                        tblParamters.Visible = true;
                    }
                }
                else
                {
                    // Code with no "function" keyword hides the table; an empty parameter list
                    // leaves it hidden by the earlier clearAll.
                    tblParamters.Visible = false;
                }
            }
        }

    }
    /// <summary>
    /// Returns true as soon as any procedure compiled from the code returns a value. The script
    /// control's Procedures collection is 1-based, hence the 1..Count loop. Empty code or code that
    /// fails to compile returns false.
    /// </summary>
    private bool codeHasReturnValue(string code)
    {
        if (code.Length < 1)
            return false;
        MSScriptControl.ScriptControl sc = new ScriptControlClass();
        Procedures p;
        bool blnRet = false;
        try
        {
            sc.Language = "VBScript";
            sc.AddCode(code);
            p = sc.Procedures;
            for (int i = 1; i < (p.Count + 1); i++)
            {
                if (p[i].HasReturnValue)
                {
                    blnRet = true;
                    break;
                }
            }
            p = null;
            sc = null;
            return blnRet;
        }
        catch (Exception)
        {
            sc = null;
            return false;
        }
    }
    /// <summary>
    /// Builds the same label, text box and drop-down row layout as the function-list handler, for a
    /// given array of parameter names.
    /// </summary>
    private void addControls(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            TableRow tr = new TableRow();
            tr.ID = "Row" + i.ToString();
            tr.EnableViewState = true;
            TableCell tcParam = new TableCell();
            tcParam.ID = "cell1" + i.ToString();
            tcParam.EnableViewState = true;
            tcParam.Controls.Add(getLabel("paramLB" + i.ToString(), args[i].ToString()));
            TableCell tcParamValue = new TableCell();
            tcParamValue.ID = "cell2" + i.ToString();
            tcParamValue.EnableViewState = true;
            tcParamValue.Controls.Add(getTextBox("paramTB" + i.ToString()));
            TableCell tcParamValueList = new TableCell();
            tcParamValueList.Controls.Add(getDropDownBox("paramDD" + i.ToString()));
            tcParamValueList.ID = "cell3" + i.ToString();
            tcParamValueList.EnableViewState = true;
            tr.Cells.AddRange(new TableCell[] { tcParam, tcParamValue, tcParamValueList });
            tblParamters.Rows.Add(tr);
        }
    }

    private Control getLabel(string id, string text)
    {
        Label l = new Label();
        l.ID = id;
        l.Text = text;
        l.EnableViewState = true;
        return l;
    }

    /// <summary>
    /// Parameter values typed into these boxes are limited to 20 characters.
    /// </summary>
    private Control getTextBox(string id)
    {
        TextBox t = new TextBox();
        t.MaxLength = 20;
        t.EnableViewState = true;
        t.ID = id;
        return t;
    }

    /// <summary>
    /// Finds the text box in the same row by swapping the prefix: TrimStart removes any leading
    /// characters in the set of "paramDD", so "paramDD3" leaves "3", giving "paramTB3". Index 0 is
    /// the placeholder and clears the box; any other choice writes the token "{!name}". Errors are
    /// ignored.
    /// </summary>
    protected void dd_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList d = (DropDownList)sender;
            string textBoxId = "paramTB" + d.ID.TrimStart("paramDD".ToCharArray());
            DynamicDisplayI ddi = new DynamicDisplayI();
            Control c = ddi.FindControl(Form.Controls, textBoxId);
            ddi = null;
            TextBox t = (TextBox)c;
            if (d.SelectedIndex == 0)
            {
                t.Text = "";
            }
            else
            {
                t.Text = "{!" + d.SelectedValue + "}";
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The placeholder goes first so that index 0 means no variable chosen. The sy_var query runs
    /// once for each drop-down built.
    /// </summary>
    private Control getDropDownBox(string id)
    {
        DropDownList d = new DropDownList();
        d.SelectedIndexChanged += new EventHandler(dd_SelectedIndexChanged);
        d.ID = id;
        d.EnableViewState = true;
        d.AutoPostBack = true;
        d.Items.Add(new ListItem("-- Select System Variables --", "-- Select System Variables --"));
        HDDatabase hddb = new HDDatabase();
        DataSet dsevalue = hddb.GetDataset("Select distinct sy_var_name from sy_var");
        hddb = null;
        if (dsevalue.Tables.Count > 0)
        {
            foreach (DataRow dr in dsevalue.Tables[0].Rows)
            {
                d.Items.Add(new ListItem(dr["sy_var_name"].ToString(), dr["sy_var_name"].ToString()));
            }
        }
        return d;
    }

    /// <summary>
    /// Client-side version of the system-variable list: a select named DR_{count} that calls the
    /// page's loadSystem script with the row index. Option values and text are HTML-encoded, and a
    /// disabled select is rendered in view mode.
    /// </summary>
    private string getDropDownScript(int count, bool disable)
    {
        string sb = "";
        string id = "DR_" + count.ToString();
        if (disable)
            sb = "<select disabled='disabled' onchange='javascript:loadSystem(" + count.ToString() + ");' name='" + id + "' id='" + id + "'>";
        else
            sb = "<select onchange='javascript:loadSystem(" + count.ToString() + ");' name='" + id + "' id='" + id + "'>";
        sb += ("<option value='-- Select System Variables --'>-- Select System Variables --</option>");
        HDDatabase hddb = new HDDatabase();
        DataSet dsevalue = hddb.GetDataset("Select distinct sy_var_name from sy_var");
        hddb = null;
        if (dsevalue.Tables.Count > 0)
        {
            foreach (DataRow dr in dsevalue.Tables[0].Rows)
            {
                sb += (String.Format("<option value='{0}'>{1}</option>", HttpUtility.HtmlEncode(dr["sy_var_name"].ToString()), HttpUtility.HtmlEncode(dr["sy_var_name"].ToString())));
            }
        }
        sb += ("</select>");
        return sb;
    }
    /// <summary>
    /// Clears the text fields and resets both lists to their first item, calling each change
    /// handler so the dependent list and server table follow. The last line blanks the parameter
    /// HTML that the type handler has just rendered. Errors are swallowed.
    /// </summary>
    protected void btnReset_ServerClick(object sender, EventArgs e)
    {
        try
        {
            p_function_register_fr_desc.Text = "";
            p_function_register_fr_name.Text = "";
            p_function_register_fr_selected_fnExp.SelectedIndex = 0;
            p_function_register_fr_selected_fnExp_SelectedIndexChanged(null, null);
            p_function_register_ft_type.SelectedIndex = 0;
            p_function_register_ft_type_SelectedIndexChanged(null, null);
            lblDynamicContent.Text = "";
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Prepends the page-set icon to the header. A missing pgs_id or any lookup error is logged,
    /// and the default icon is used instead.
    /// </summary>
    private void getpageicons()
    {
        PageIcons picon = new PageIcons();
        try
        {
            string psid = Request.QueryString["pgs_id"].ToString();
            lblHeader.Text = "&nbsp;" + picon.geticontextfrompageset(psid, 2) + "&nbsp;" + lblHeader.Text;
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error :getpageicons() " + err.Message);
            lblHeader.Text = "<img src=" + PageIcons.strdefaulticon + "></img>&nbsp;" + lblHeader.Text;
        }
        finally
        {
            picon = null;
        }
    }

    /// <summary>
    /// Makes the current user the owner for a new record, or for a copy (PK with CPY); edit mode
    /// leaves the owner to loadMasterValues. Missing session values throw and are logged.
    /// </summary>
    private void loadOwneridDropDown()
    {
        try
        {
            #region New Case
            if (Request.QueryString["PK"] == null)
            {
                p_function_register_owner_id.Value = Session["user_afrowid"].ToString();
                txt_p_function_register_owner_id.Text = Session["userid"].ToString();
            }
            #endregion
            #region New Case when coming from copy
            if (Request.QueryString["PK"] != null && Request.QueryString["CPY"] != null)
            {
                p_function_register_owner_id.Value = Session["user_afrowid"].ToString();
                txt_p_function_register_owner_id.Text = Session["userid"].ToString();
            }
            #endregion
            
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error : loadOwneridDropDown :" + err.Message);
        }
    }

    /// <summary>
    /// Looks up the typed owner in the bind query for key "92", the same key CheckForChangeOwner
    /// gives the search link. The trimmed text is matched against the fld column, and the first
    /// match's val becomes the hidden owner value. No rows or no match returns false with an
    /// encoded error message.
    /// </summary>
    private bool validateOwnerid()
    {
        bool bResult = false;
        BindControl bc = new BindControl();
        HDDatabase hdb = new HDDatabase();
        string strSQL = bc.GetBindSql("92");
        DataSet ds = hdb.GetDataset(strSQL);
        if (ds != null)
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow[] dr = ds.Tables[0].Select("fld = '" + txt_p_function_register_owner_id.Text.Trim().Replace("'","''") + "'");
                if (dr.Length > 0)
                {
                    p_function_register_owner_id.Value = dr[0]["val"].ToString();
                    bResult = true;
                }
            }
        if(!bResult){
            strErrMessage = "Invalid data for Owner :" + HttpUtility.HtmlEncode(txt_p_function_register_owner_id.Text);
        
        }
        return bResult;
    }

    /// <summary>
    /// Without the change_owner right for the pgs_id page set, the owner box is disabled; with it,
    /// a search link is added to the owner cell. Any exception, such as a missing pgs_id, also
    /// disables the box.
    /// </summary>
    private void CheckForChangeOwner()
    {
        try
        {
            security sec = new security();
            bool bChangeOwner = sec.getRightsForMRUObjects(HttpContext.Current.Request.QueryString["pgs_id"].ToString(), "change_owner");
            if (!bChangeOwner)
            {
                this.txt_p_function_register_owner_id.Enabled = false;
            }
            else
            {
                PageCommonFunctions pcf = new PageCommonFunctions();
                pcf.AddSearchLink(ref this.tdownerid, "owner_id", "p_function_register_owner_id", "txt_p_function_register_owner_id", "92");
            }
            sec = null;
        }
        catch{
            this.txt_p_function_register_owner_id.Enabled = false;
        }
    }

    private void FindControlandDisable()
    {
        string controlName = "";
        try
        {
            foreach (Control C in lblDynamicContent.Controls)
            {
                controlName = C.ID;
            }
        }
        catch { 
        }
    }

    #region message
    /// <summary>
    /// The message is inserted unencoded, so callers can pass markup such as the icon image;
    /// isError picks the CSS class.
    /// </summary>
    private string wrapItAsMessage(string msg, bool isError)
    {
        return "<div class=\"" + (isError ? "mbErrorMessage" : "mbMessage") + "\">" +
                msg + "</div>";
    }
    #endregion

}
