/*
 * Code-behind for a wizard page that creates, edits or copies a page set along with its page,
 * object and page-mode records. Page_Load checks the session and access rights, then picks the
 * mode from the query string: PK alone means edit, PK with CPY means copy, and neither means a new
 * set. On the first request it binds the dropdowns and either reads stored values through joins on
 * sy_pgs_mem or generates fresh hash keys. On postback it rebuilds dynamic controls and, when a
 * global flag is set, restores wizard datasets from session. LoadControlsArray must run before
 * LoadScriptArray, because the script reads the array that LoadControlsArray builds.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;



public partial class app_frame_Default2 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Resolved from the master page's Form1 in Page_Load; LoadWizardPageEdit searches its controls
    /// for tot_page, so it stays null if the master has no Form1.
    /// </summary>
    private HtmlForm frmObj;
    private DynamicDisplayI dynamicDisplay; // Dynamic display class instance
    /// <summary>
    /// Rebuilt on every request by LoadControlsArray; LoadScriptArray reads column 1 of each row.
    /// </summary>
    private string[,] controlarr; //To store all control id, control name, display name, array
    /// <summary>
    /// Both flags are recomputed from the query string on every request. When PK and CPY are both
    /// present, both are true, and Page_Load takes the new-record branch.
    /// </summary>
    private bool IsEdit;
    private bool IsCopy;    
    private HDDatabase database; // For DDL
    int intRowCnt;
    int intDelCnt;
    int intEventDelCnt;
    int intChildDelCnt;
    System.Collections.ArrayList defaultColumns;
    /// <summary>
    /// Assigned first in Page_Load by getMessageLabel; if no lblMessages is found it is a detached
    /// Label.
    /// </summary>
    private System.Web.UI.WebControls.Label lblMessage;

    protected void Page_PreInit(Object sender, EventArgs e)
    {
        // Theme may only be assigned during PreInit. ToString is called directly, so the session
        // must already hold a theme.
        Theme = Session["Theme"].ToString();
        Title = "MaxBlox";
    }

    protected void Page_Load(object sender, EventArgs e)
    {
         // Looked up before the access checks so a message label is available however the load
         // ends.
         lblMessage = getMessageLabel();

        // Check whether user is currently logged on the system. Get the user id from the session variable.
        security objSec = new security();
        // A null session user and an empty one are checked separately; Response.Redirect ends the
        // response, so the empty check is never reached with a null value.
        if (Session["userid"] == null)
        {
            Response.Redirect(objSec.SessionExpiryURL);
        }

        if (Session["userid"].ToString() == "" )
        {
            Response.Redirect(objSec.SessionExpiryURL);
        }
        // The menu check runs only when mn is supplied. On failure the wizard is hidden and the
        // return skips all loading below.
        if (Request.QueryString["mn"] != null && objSec.checkObjectMenuAccess(Request.QueryString["mn"]) == false)
        {

            lblMessages.Text = wrapItAsMessageNew("<img src=\"Images/info.gif\" alt=\"\"></img>&nbsp;You do not have sufficient access permission.", true);
            pagewizard.Visible = false;
            return;
        }

        // The record-level check needs both PK and pgs_id; if either is missing, no record check
        // is made.
        if (Request.QueryString["PK"] != null && Request.QueryString["pgs_id"] != null && objSec.checkRecordAccess(Request.QueryString["PK"].ToString(), Request.QueryString["pgs_id"].ToString()) == false)
        {
            lblMessages.Text = wrapItAsMessageNew("<img src=\"Images/info.gif\" alt=\"\"></img>&nbsp;You do not have sufficient access permission.", true);
            pagewizard.Visible = false;
            return;
        }
        // Created only after the access checks pass; every lookup below depends on it.
        database = new HDDatabase();
        //Create a new Universal identifier for page, button, object & Page mode
        ScreenReader objSr = new ScreenReader();

        // Grab a handle to the form (which should be in the master page, if using one)
        if (this.Master.FindControl("Form1") != null)
        {
            frmObj = (HtmlForm)this.Master.FindControl("Form1");
        }


        //to remove side bar
        if (pagewizard.DisplaySideBar) pagewizard.DisplaySideBar = false;

        // PK is the af_row_id of the sy_pgs row, and strPageKey becomes that row's readable
        // pageset_id. Single quotes are doubled so the value stays inside the SQL literal; for
        // example, O'Brien becomes O''Brien.
        if (Request.QueryString["PK"] != null)
        {
            pagewizard.HeaderText = "Page Wizard - Edit";
            getpageicons();
            IsEdit = true;
            strPageKey = database.GetColumnValue("sy_pgs", "pageset_id","af_row_id = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
        }
        // A copy reads its source values through PK, so it is expected alongside PK.
        if (Request.QueryString["CPY"] != null)
        {
            pagewizard.HeaderText = "Page Wizard - Copy";
            getpageicons();
            IsCopy = true;
        }
        // The owner defaults to the logged-in user; the edit branch later overwrites both fields
        // with the stored owner.
        if (!Page.IsPostBack)
        {
            owner_id.Value = Session["user_afrowid"].ToString();
            txt_owner_id.Text = Session["userid"].ToString();
        }
        // In edit or copy mode, getpageicons already runs on every request; new mode calls it only
        // on the first request.
        if (Request.QueryString["PK"] == null && !Page.IsPostBack)
        {
            getpageicons();
        }
        // Order matters here: controlarr must exist before LoadScriptArray, and the dropdowns
        // bound in LoadControlsArray must be filled before any SelectedValue is assigned below.
        LoadControlsArray();
        LoadScriptArray();
        createDefaultColumns();
        CheckForChangeOwner();
        // The client-side showpageicon handler runs whenever the icon selection changes.
        ddpageicon.Attributes.Add("OnChange","showpageicon();");

        if (!IsPostBack)
        {
            disableTreeandCategoryview("ALL");        
        }
        // Copy mode is excluded here and handled in the new-record branch, so it gets fresh keys
        // while still reading its values from PK.
        if (IsEdit && (!IsCopy))
        {

            if (!Page.IsPostBack)
            {
                //Populate the Hash keys of attributes from file for updation
                ps_rowkey.Value = Request.QueryString["PK"].ToString();
                // Each lookup joins the member table on the PK row id to reach the page or object
                // of the set being edited.
                pg_rowkey.Value = database.GetColumnValue("Select sy_pg.af_row_id from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
                obj_rowkey.Value = database.GetColumnValue("Select sy_obj.af_row_id from sy_obj inner join sy_pgs_mem on sy_obj.object_id = sy_pgs_mem.object_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");

                ps_id.Value = strPageKey;
                pg_id.Value = database.GetColumnValue("Select sy_pg.page_id from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
                obj_id.Value = database.GetColumnValue("Select sy_obj.object_id from sy_obj inner join sy_pgs_mem on sy_obj.object_id = sy_pgs_mem.object_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
                //Update the table name without suffix
                obj_bu_id.Value = database.GetColumnValue("Select sy_obj.object_table from sy_obj inner join sy_pgs_mem on sy_obj.object_id = sy_pgs_mem.object_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
                // This works only because LoadControlsArray bound ddtemp earlier in the same
                // request.
                ddtemp.SelectedValue = database.GetColumnValue("Select sy_pg.page_view from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id " + "where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");

                // page_desc is HTML-decoded before it is shown in the textbox.
                txt_page_tooltip.Text = HttpUtility.HtmlDecode(database.GetColumnValue("Select sy_pg.page_desc from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'"));
                ddownerid.SelectedValue = database.GetColumnValue("Select sy_pg.owner_id from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");

                // The hidden owner_id holds the owner's af_row_id; further down, txt_owner_id is
                // set to the matching user id.
                owner_id.Value = database.GetColumnValue("Select sy_pg.owner_id from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
                
                #region "Edit Page Mode"
                
                    // The TV mode row feeds ps_mode_rowkey and the CV row feeds
                    // ps_mode_category_rowkey. An empty result means no row exists, and a new hash
                    // key is generated instead.
                    string psModeRowkey = database.GetColumnValue("Select sy_pgs_mode.af_row_id from sy_pgs_mode where sy_pgs_mode.pageset_id = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "' and mode = 'TV'");
                    string psModeCategoryRowkey = database.GetColumnValue("Select sy_pgs_mode.af_row_id from sy_pgs_mode where sy_pgs_mode.pageset_id = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "' and mode = 'CV'");              
                    
                    //Populate Page Mode fields
                    LoadWizardPageModeValues(); 

                    //if Page mode record exists, then open record.
                    //else create new record
                    if (psModeRowkey.ToString().Trim() != "" )
                        { 
                            // An existing row keeps its key, so the form refers to that record.
                            ps_mode_rowkey.Value = psModeRowkey;
                        }
                    else
                        {
                            ps_mode_rowkey.Value = objSr.getHashKey();
                        }

                    //if Page mode category record exists, then open record.
                    //else create new record

                    if (psModeCategoryRowkey.ToString().Trim() != "" )
                        { 
                            ps_mode_category_rowkey.Value = psModeCategoryRowkey;
                        }
                    else
                        {
                            ps_mode_category_rowkey.Value = objSr.getHashKey();
                        
                        }
                    #endregion


                // Converts the stored owner af_row_id back into the user id shown to the user.
                LoadEditPage objload = new LoadEditPage();
                //Fetch userid from afrowid
                txt_owner_id.Text = objload.GetUserIDFromAfrowid(owner_id.Value);

                chk_associate_notes.Checked = Convert2Boolean(database.GetColumnValue("Select sy_obj.associate_notes from sy_obj inner join sy_pgs_mem on sy_obj.object_id = sy_pgs_mem.object_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'"));

                String strPageIcon = database.GetColumnValue("Select sy_pg.page_icon from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
                // An empty page_icon falls back to the default value configured for the page_icon
                // control in sy_pg_ctr.
                if (strPageIcon != "")
                {
                    ddpageicon.SelectedValue = strPageIcon;
                }
                else
                {
                    ddpageicon.SelectedValue = database.GetColumnValue("select default_value from sy_pg_ctr where control_attrib_id ='page_icon' and page_id = 'd552d1a32d3d10f9' ");
                }

                // Also called in every other first-request branch, so next-step values are loaded
                // in each mode.
                GetNextStepValues();
                //Call function to fill the page element and fields

                LoadWizardPageEdit();
            }
        }
        else
        {

            if (!Page.IsPostBack)
            {

                //Create new hashkeys for individual controls
                
                
                ps_rowkey.Value = objSr.getHashKey();
                // A new set gets five fresh keys: page set, page, object, and the two page-mode
                // rows.
                pg_rowkey.Value = objSr.getHashKey();
                obj_rowkey.Value = objSr.getHashKey();

                //Create new Hashkeys Page Mode & Category page mode
                ps_mode_rowkey.Value = objSr.getHashKey();
                ps_mode_category_rowkey.Value = objSr.getHashKey();


                // Copy keeps the new keys but copies the template, icon, tooltip and
                // associate-notes flag from the PK source. The set id and name are not copied
                // here.
                if (IsCopy)
                {
                    ddtemp.SelectedValue = database.GetColumnValue("Select sy_pg.page_view from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id " +
                                                                    "where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
                    String strCopyIcon = database.GetColumnValue("Select sy_pg.page_icon from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'");
                    ddpageicon.SelectedValue = strCopyIcon != "" ? strCopyIcon : database.GetColumnValue("select default_value from sy_pg_ctr where page_id = 'd552d1a32d3d10f9' and control_id = 'page_icon'");
                    txt_page_tooltip.Text = HttpUtility.HtmlDecode(database.GetColumnValue("Select sy_pg.page_desc from sy_pg inner join sy_pgs_mem on sy_pg.page_id = sy_pgs_mem.page_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'"));
                    
                    GetNextStepValues();

                    //if copying..copy associate notes value
                    chk_associate_notes.Checked = Convert2Boolean(database.GetColumnValue("Select sy_obj.associate_notes from sy_obj inner join sy_pgs_mem on sy_obj.object_id = sy_pgs_mem.object_id where sy_pgs_mem.pageset_id  = '" + Request.QueryString["PK"].ToString().Replace("'", "''") + "'"));
                    
                }

                //Set default value for Icon - Page wizard
                else 
                {
                    ddpageicon.SelectedValue = database.GetColumnValue("select default_value from sy_pg_ctr where page_id = 'd552d1a32d3d10f9' and control_id = 'page_icon'");
              
                    GetNextStepValues();
                }
            }
        }

       // The wizard flags are cleared on a fresh request. The postback block below restores
       // session datasets only when loadwizard is true again.
       if (!Page.IsPostBack)
        {

            GlobalValues.loadwizard = false;
            GlobalValues.loadeventwizard = false;
            GlobalValues.loadchildwizard = false;
            GlobalValues.loadpagemodewizard = false;
            
            database = new HDDatabase();
            
            if (IsEdit || IsCopy)
            {
                // Lists every member page of the set, with the master page first because of
                // is_master desc. The display text is the page name and the value is page_id.
                // sy_pgs is matched on its readable pageset_id, so this needs strPageKey, which is
                // set only when PK was given.
                string strQuery_Page = " Select sy_pg.Page_Name as [Name],sy_pg.Page_id as [Page],sy_pg.object_id as [Object] "+
                     "  from sy_pg inner join sy_pgs_mem on sy_pgs_mem.page_id = sy_pg.page_id inner join sy_pgs on sy_pgs.af_row_id = sy_pgs_mem.pageset_id "+
                     "where sy_pgs.pageset_id = '" + strPageKey.Replace("'", "''") + "' order by is_master desc";

                System.Data.DataTable dtPageList = database.GetDataTable(strQuery_Page);
                SelChildPage.DataSource = dtPageList;
                SelChildPage.DataTextField = "Name";
                SelChildPage.DataValueField = "Page";
                SelChildPage.DataBind();
            }
        }

         // Dynamic div controls are rebuilt on every postback, before the wizard data is restored.
         if (IsPostBack )
         {
             LoadDivControls();
          }

        //Loads data from session (if any) for master fields
        if (this.Page.IsPostBack == true)
        {
            // The three datasets are read from session before LoadWizard and the field loaders use
            // them.
            if (GlobalValues.loadwizard == true)
            {
                dseObjectInputInfo = (DataSet)Session["dseObjectInputInfo"];
                dsePageInputInfo = (DataSet)Session["dsePageInputInfo"];
                dsePagesetInputInfo = (DataSet)Session["dsePagesetInputInfo"];
                LoadWizard(false);
                LoadWizardMasterFields();
                LoadWizardPageEvents();
                LoadWizardPageModes();
            }
        }
        // Runs last so view mode disables controls that have already been filled.
        isViewMode();
        shownextsteppanel();
    }

    /// <summary>
    /// newly added as msglabel is outside pagewizard. search msglabel to def final mgs div.
    /// </summary>
    private Label getMessageLabel()
    {
        // Searches the siblings of pagewizard for lblMessages. If the label is not found, or the
        // search throws, it returns a new Label that is not on the page, so text written to it is
        // not shown.
        DynamicDisplayI ddi = null;
        Label lblmessage = new Label();
        try{
         ddi = new DynamicDisplayI();
                System.Web.UI.Control ctlMessages = ddi.FindControl(pagewizard.Parent.Controls, "lblMessages");  
                if (ctlMessages != null && ctlMessages is Label)
                {
                    lblmessage = (Label)ctlMessages;
                }
        }catch(Exception e){
            LogWriter.WriteLog("Error :getMessageLabel " + e.Message);
        }finally{ddi = null;}
            return lblmessage;
    }

    //Checks whether View Mode or Normal is opened - for view mode do not show delete & save buttons
    private void isViewMode()
    {
        //View Mode - disable controls   
        if (HttpContext.Current.Request.QueryString["VMODE"] != null)
        {
            // Only the value 1 switches to read-only; any other VMODE value leaves the controls
            // enabled.
            if (HttpContext.Current.Request.QueryString["VMODE"] == "1")
            {   
                DynamicDisplayI DDI = new DynamicDisplayI();
                DDI.disableControls(this);               
                DDI = null;
            }
        }
    }

    //Load all inputboxes required for adding / editing pages
    private void LoadWizardPageEdit()
    {
        // Fills the page-set id and name boxes and the hidden member-page count, in both edit and
        // copy mode.
        database = new HDDatabase();
        dynamicDisplay = new DynamicDisplayI();

        txtpsid.Text = strPageKey;
        // Copy clears the id and name and leaves the id editable, so the user must give the new
        // set its own identity.
        if (Request.QueryString["CPY"] != null) //Mode - Copy
        {
            txtpsid.Enabled = true;
            txtpsid.Text = "";
            txtpsname.Text = "";
        }
        else //Mode - Edit
        {
            // In edit mode the id is locked because it identifies the existing set, and the name
            // is decoded from storage.
            txtpsid.Enabled = false;
            txtpsname.Text = HttpUtility.HtmlDecode(database.GetColumnValue("sy_pgs", "pageset_name", "pageset_id = '" + strPageKey.Replace("'", "''") + "'"));
        }

        //Total page count used for adding more pages
        HtmlInputHidden tot_page = (HtmlInputHidden)dynamicDisplay.FindControl(frmObj.Controls, "tot_page");
        // tot_page is set to the number of member rows; for example, a set with three pages yields
        // "3".
        tot_page.Value = database.GetColumnValue("Select count(*) from sy_pgs_mem where pageset_id = '" + strPageKey.Replace("'", "''") + "'");
    }

    //**** Controls Array stores controls to be generated
    //	   indexes are like given below
    //    0 - Control type
    //    1 - Control id
    //    2 - Display text
    //    3 - Values attribute Reference code
    //
    private void LoadControlsArray()
    {
        // Builds the 21 by 4 control definition array and, on the first request, binds the
        // template and icon dropdowns.
        string strQry;
        //                                    0      1                   2               3
        controlarr = new string[21, 4] { {"TB", "txt_control_name", "Control Name:", ""}, //0
                                        {"TB", "txt_control_id", "Control ID:", ""},    //1
                                        {"TB", "txt_seq", "Sequence:","" },             //2
                                        {"CB", "cb_visible", "Visible:", ""},       //3
                                        {"CB", "cb_readonly", "Is read only:", "" },   //4
                                        {"CB", "cb_list", "Show in list:", "" },       //5
                                        {"DD", "dd_typeobject", "Control Type:", "53"},  //6
                                        {"TB", "txt_desc", "Description:", "" },        //7
                                        {"DD", "dd_datatype", "Data Type:", "54"},      //8
                                        {"TB", "txt_size", "Size:", ""},        //9
                                        {"TB", "txt_default", "Default value:", ""},   //10
                                        {"CB", "cb_unique", "Is Unique:","" },   //11
                                        {"CB", "cb_filter", "Filter:","" },     //12
                                        {"TB", "txt_tooltip", "Tooltip:","" },   //13
                                        {"HC", "att_af_row_id", "AttRowID:","" },    //14
                                        {"HC", "ctr_af_row_id", "ControlRowID:","" },    //15
                                        {"DD", "dd_databind", "Data bind:", "52"},      //16
                                        {"DD", "dd_inputmask", "Format Mask:", "86"},      //17
                                        {"CB", "cb_is_section", "New Section:","" },    //18                                                                           
                                        {"CB", "cb_is_search", "Search:","" },    //19
				                        {"DD", "dd_section_name", "Section Name:","5001" } //20
                                       };
        
        // Length counts every element, so 21 rows by 4 columns gives 84 and the TabIndex is 85.
        // This places both buttons after all generated controls.
        imgbtn_update.TabIndex = (Int16)(controlarr.Length + 1);
        imgbtn_save.TabIndex = (Int16)(controlarr.Length + 1);

        //Set drpdwn values if page load is fresh
        if (!this.Page.IsPostBack)
        {
            //Populate template
            strQry = "Select * from sy_acr_mem inner join sy_acr on sy_acr.af_row_id = sy_acr_mem.acr_id where sy_acr.acr_id  = '24' order by mem_name";
            // Template choices come from the sy_acr_mem members of acr_id 24, sorted by mem_name.
            ddtemp.DataSource = database.GetDataTable(strQry);
            ddtemp.DataTextField = "mem_name";
            ddtemp.DataValueField = "mem_id";
            ddtemp.DataBind();
            // A blank item is appended after binding so the template can be left empty.
            ddtemp.Items.Add("");

            // Icon load in dropdown based on acr_type 35
            string strQry1 = "Select * from sy_acr_mem inner join sy_acr on sy_acr.af_row_id = sy_acr_mem.acr_id where sy_acr.acr_id  = '35' order by mem_name";
            ddpageicon.DataSource = database.GetDataTable(strQry1);
            ddpageicon.DataTextField = "mem_name";
            ddpageicon.DataValueField = "mem_id";
            ddpageicon.DataBind();
            // Also called from Page_Load on the first request, so next-step values are loaded
            // twice in that case.
            GetNextStepValues();
        }

    }

    //Output the controls array to be used in the client side script
    private void LoadScriptArray()
    {
        // Emits the control ids as a global JavaScript array named myarr for client-side use.
        LiteralControl ltMisc = new LiteralControl();
        string strVals = "";
        int c;

        //Read each control of the array and output it as array
        for (c = 0; c <= controlarr.GetUpperBound(0); c++)
        {
            // Column 1 holds the control id; the output builds up as
            // "txt_control_name","txt_control_id",... with a trailing comma.
            strVals += "\"" + controlarr[c, 1].ToString() + "\",";
        }
        // The trailing comma is removed so the Array constructor gets exactly 21 ids.
        strVals = strVals.TrimEnd(',');
        ltMisc.Text = "<script language='JavaScript' type='text/javascript'> myarr = new Array(" + strVals + ");</script>";
        // Added to the page's own control collection on every request, including postbacks.
        this.Controls.Add(ltMisc);
    }
 
}
