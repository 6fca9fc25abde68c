using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// The controls of PageWizard.aspx that the code of app_frame_Default2 uses by name (the page is precompiled:
/// each control of the markup reaches the class through the protected field of its ID).
/// Controls the code only finds with FindControl (tot_page, update_page, div_tbl_cont, div_tbl_adv,
/// tblDynamicGrid, tblDynamicChild, tblDynamicEvent) need no field.
/// </summary>
public partial class app_frame_Default2
{
    // beside the wizard
    protected Label lblMessages;
    protected Wizard pagewizard;

    // step 0: page set
    protected TextBox txtpsname;
    protected TextBox txtpsid;
    protected Label lbl_pageid;
    protected DropDownList ddtemp;
    protected DropDownList ddpageicon;
    protected TextBox txt_page_tooltip;
    protected HtmlTableCell tdownerid;
    protected DropDownList ddownerid;
    protected TextBox txt_owner_id;
    protected HiddenField owner_id;
    protected CheckBox chk_associate_notes;
    protected Label lbl_enablenextstep;
    protected CheckBox chkenablenextstep;
    protected Label lbl_enablerelatedinfo;
    protected CheckBox chkenablerelatedinfo;

    // step 1: controls grid and its editor
    protected ImageButton imgbtn_save;
    protected ImageButton imgbtn_update;
    protected HiddenField hdfDynamicGridId;

    // step 4: page modes
    protected TextBox txtPageName;
    protected CheckBox chkModeValue;
    protected DropDownList ddlParentField;
    protected DropDownList ddlChildField;
    protected CheckBox chkCategoryValue;
    protected DropDownList ddlCategoryField;
    protected HiddenField hdnParentField;
    protected HiddenField hdnChildField;
    protected HiddenField hdnParentFieldValue;
    protected HiddenField hdnChildFieldValue;
    protected HiddenField hdnCategoryField;
    protected HiddenField hdnCategoryFieldValue;

    // the pages of the set and the keys of the records the wizard writes
    protected DropDownList SelChildPage;
    protected HiddenField ps_rowkey;
    protected HiddenField pg_rowkey;
    protected HiddenField obj_rowkey;
    protected HiddenField ps_id;
    protected HiddenField pg_id;
    protected HiddenField obj_id;
    protected HiddenField obj_bu_id;
    protected HiddenField ps_mode_rowkey;
    protected HiddenField ps_mode_category_rowkey;
}
