<%@ Page MasterPageFile="app-frame.master" Language="C#" AutoEventWireup="true" Inherits="app_frame_Default2" EnableEventValidation="false" %>
<asp:Content ID="Content3" ContentPlaceHolderID="ContentPlaceHolder3" Runat="Server">
<style type="text/css">
    .pwStep { width: 100%; }
    .pwStep td { padding: 2px 4px; }
    .pwLabel { width: 160px; }
    .pwWizard input[type=image] { width: 16px; height: 16px; border: 1px solid #99a; background: #dde5f4; vertical-align: middle; }
</style>
<script type="text/javascript">
// Page Wizard client script. The server builds the grids of steps 1-3 from hidden counters it reads on every
// post back: _sys<page>_RowCount/_DelCount (controls grid), _sys<page>_ChildRowCount/_ChildDelCount (master
// fields), _sys<page>_EventRowCount/_EventDelCount (page events); a row count one higher adds an empty row, a
// del count names the row (1-based) to drop. update_page names the page whose grid the editor writes to,
// updatecount_<page> the row being edited. myarr (written by the server) holds the editor's control ids; the
// row i of page p keeps each of them in the hidden field p + id + i.

// a control of the page by its server ID (ASP.NET prefixes it with the ids of its naming containers)
function pwEl(id) {
    var prefixes = ['ctl00_ContentPlaceHolder3_pagewizard_', 'ctl00_ContentPlaceHolder3_', ''];
    for (var k = 0; k < prefixes.length; k++) {
        var e = document.getElementById(prefixes[k] + id);
        if (e != null)
            return e;
    }
    return null;
}
function pwNum(id) {
    var e = pwEl(id);
    return (e == null || e.value == '') ? 0 : parseInt(e.value, 10);
}
function pwPut(id, value) {
    var e = pwEl(id);
    if (e != null)
        e.value = value;
}

// the editor's field for a myarr id (the section name is typed into the text box "Tags")
function pwEditor(id) {
    return pwEl(id == 'dd_section_name' ? 'Tags' : id);
}
function pwSetValue(e, value) {
    if (e == null)
        return;
    value = (value == null) ? '' : String(value);
    if (e.type == 'checkbox')
        e.checked = (value.toLowerCase() == 'true' || value == '1');
    else if (e.tagName == 'SELECT') {
        e.value = value;
        if (e.selectedIndex < 0 && e.options.length > 0)
            e.selectedIndex = 0;
    }
    else
        e.value = value;
}

// editor in "add" mode (Save button) or "update" mode (Update button)
function pwUpdateMode(update) {
    var save = pwEl('imgbtn_save'), upd = pwEl('imgbtn_update');
    if (save != null) save.style.display = update ? 'none' : '';
    if (upd != null) upd.style.display = update ? '' : 'none';
    document.getElementById('pwSaveCaption').style.display = update ? 'none' : '';
    document.getElementById('pwUpdateCaption').style.display = update ? '' : 'none';
}

// the page whose grid the editor writes to: the one chosen last, else the grid's own (hdfDynamicGridId = tbl_<page>)
function pwPage() {
    var page = pwEl('update_page').value;
    if (page == '') {
        var grid = pwEl('hdfDynamicGridId');
        if (grid != null && grid.value.indexOf('tbl_') == 0)
            page = grid.value.substring(4);
        pwPut('update_page', page);
    }
    return page;
}

// "Add Control": an empty editor for a new control of the page
function AddRowValue(page, cpt) {
    pwPut('update_page', page);
    for (var k = 0; k < myarr.length; k++)
        pwSetValue(pwEditor(myarr[k]), '');
    pwSetValue(pwEl('dd_typeobject'), 'TB');
    pwSetValue(pwEl('dd_datatype'), 'TX');
    pwUpdateMode(false);
    var name = pwEl('txt_control_name');
    if (name != null)
        name.focus();
}

// edit button of row i: the row's values into the editor, its number into updatecount_<page>
function EditRowValue(page, i) {
    pwPut('update_page', page);
    pwPut('updatecount_' + page, i);
    for (var k = 0; k < myarr.length; k++) {
        var hidden = pwEl(page + myarr[k] + i);
        if (hidden != null)
            pwSetValue(pwEditor(myarr[k]), hidden.value);
    }
    pwUpdateMode(true);
}

// delete button of row i (the button then posts back): the server leaves out that row
function RemoveRowValue(page, i) {
    pwPut('_sys' + page + '_DelCount', i);
    pwPut('_sys' + page + '_RowCount', pwNum('_sys' + page + '_RowCount') - 1);
}

// Save / Update buttons of the editor: a control needs a name and an id; Save adds a row to the grid
function CheckRowValue(update) {
    var name = pwEl('txt_control_name'), id = pwEl('txt_control_id');
    if (id != null && id.value.replace(/\s/g, '') == '')
        SetControlID();
    if (name == null || id == null || name.value.replace(/\s/g, '') == '' || id.value.replace(/\s/g, '') == '') {
        alert('Control Name and Control ID are required.');
        return false;
    }
    var page = pwPage();
    pwPut('_sys' + page + '_DelCount', '0');
    if (update) {
        if (pwNum('updatecount_' + page) < 1) {
            alert('Choose the control to update with its edit button.');
            return false;
        }
    }
    else
        pwPut('_sys' + page + '_RowCount', pwNum('_sys' + page + '_RowCount') + 1);
    return true;
}

// the control id follows the control name (as the server's GenerateID makes ids); an edited control keeps its id
function SetControlID() {
    var name = pwEl('txt_control_name'), id = pwEl('txt_control_id'), upd = pwEl('imgbtn_update');
    if (name == null || id == null)
        return;
    if (upd != null && upd.style.display != 'none' && id.value != '')
        return;
    id.value = name.value.toLowerCase().replace(/[=\\;.:,+*'\/!-]/g, '').replace(/^\s+|\s+$/g, '').replace(/ /g, '_');
}

// the picture of the icon chosen (the list's values are image paths)
function showpageicon() {
    var list = pwEl('ddpageicon'), img = document.getElementById('pwPageIcon');
    if (list == null || img == null)
        return;
    img.style.display = (list.value == '') ? 'none' : '';
    if (list.value != '')
        img.src = list.value;
}

// steps 2 and 3: a row more, or row i less (the buttons then post back). The fields of the row removed are not
// posted, and the rows below it post under the number one less: the server builds the grid again without that row.
function pwLeaveOut(button) {
    var row = pwEl(button);
    while (row != null && row.tagName != 'TR')
        row = row.parentNode;
    for (var r = row; r != null; r = r.nextElementSibling) {
        var fields = r.getElementsByTagName('*');
        for (var k = 0; k < fields.length; k++)
            if (/^(INPUT|SELECT|TEXTAREA)$/.test(fields[k].tagName) && fields[k].type != 'image') {
                if (r == row)
                    fields[k].disabled = true;
                else
                    fields[k].name = fields[k].name.replace(/_(\d+)$/, function (m, n) { return '_' + (n - 1); });
            }
    }
}
function AddChildRowValue(page) {
    pwPut('_sys' + page + '_ChildDelCount', '0');
    pwPut('_sys' + page + '_ChildRowCount', pwNum('_sys' + page + '_ChildRowCount') + 1);
}
function RemoveChildRow(page, i) {
    pwLeaveOut(page + '_' + i);
    pwPut('_sys' + page + '_ChildDelCount', i);
    pwPut('_sys' + page + '_ChildRowCount', pwNum('_sys' + page + '_ChildRowCount') - 1);
}
function AddEventRowValue(page) {
    pwPut('_sys' + page + '_EventDelCount', '0');
    pwPut('_sys' + page + '_EventRowCount', pwNum('_sys' + page + '_EventRowCount') + 1);
}
function RemoveEventRow(page, i) {
    pwLeaveOut(page + '_Event' + i);
    pwPut('_sys' + page + '_EventDelCount', i);
    pwPut('_sys' + page + '_EventRowCount', pwNum('_sys' + page + '_EventRowCount') - 1);
}

// step 4: the check boxes switch their field lists on and off (the check box, or the span ASP.NET wraps it in)
function pwChecked(box) {
    if (box != null && box.type != 'checkbox' && box.getElementsByTagName)
        box = box.getElementsByTagName('input')[0];
    return box != null && box.checked;
}
function EnableModeDropdown(box) {
    var on = pwChecked(box);
    pwEl('ddlParentField').disabled = !on;
    pwEl('ddlChildField').disabled = !on;
}
function EnableCategoryDropdown(box) {
    pwEl('ddlCategoryField').disabled = !pwChecked(box);
}
</script>

<asp:Label ID="lblMessages" runat="server" CssClass="controlfont" EnableViewState="false"></asp:Label>
<asp:Wizard ID="pagewizard" runat="server" ActiveStepIndex="0" DisplaySideBar="false" DisplayCancelButton="true"
    HeaderText="Page Wizard - Add" Width="100%" CssClass="defaultFont pwWizard"
    OnNextButtonClick="pagewizard_NextButtonClick" OnPreviousButtonClick="pagewizard_PreviousButtonClick"
    OnFinishButtonClick="pagewizard_FinishButtonClick" OnCancelButtonClick="pagewizard_CancelButtonClick">
    <HeaderStyle CssClass="Dynamic_PageHeaderRow" />
    <NavigationStyle HorizontalAlign="Left" />
    <WizardSteps>
        <%-- step 0: the page set --%>
        <asp:WizardStep ID="stepPageSet" runat="server" Title="Page">
            <table class="pwStep" cellspacing="0">
                <tr><td colspan="2" class="Dynamic_PageHeaderRow">Page</td></tr>
                <tr>
                    <td class="pwLabel"><span class="controllabelfont">Page name</span></td>
                    <td><asp:TextBox ID="txtpsname" runat="server" CssClass="controlfont" Width="250" MaxLength="100"></asp:TextBox></td>
                </tr>
                <tr>
                    <td class="pwLabel"><span class="controllabelfont">Page ID</span></td>
                    <td><asp:TextBox ID="txtpsid" runat="server" CssClass="controlfont" Width="250" ReadOnly="true" ToolTip="Made from the page name"></asp:TextBox>
                        <asp:Label ID="lbl_pageid" runat="server" CssClass="defaultFont" ForeColor="Red" EnableViewState="false"></asp:Label></td>
                </tr>
                <tr>
                    <td class="pwLabel"><span class="controllabelfont">Template</span></td>
                    <td><asp:DropDownList ID="ddtemp" runat="server" CssClass="controlfont" Width="250"></asp:DropDownList></td>
                </tr>
                <tr>
                    <td class="pwLabel"><span class="controllabelfont">Icon</span></td>
                    <td><asp:DropDownList ID="ddpageicon" runat="server" CssClass="controlfont" Width="250"></asp:DropDownList>
                        <img id="pwPageIcon" src="" alt="" width="24" height="24" style="display: none; vertical-align: middle;" /></td>
                </tr>
                <tr>
                    <td class="pwLabel"><span class="controllabelfont">Tooltip</span></td>
                    <td><asp:TextBox ID="txt_page_tooltip" runat="server" CssClass="controlfont" Width="250" MaxLength="255"></asp:TextBox></td>
                </tr>
                <tr>
                    <td class="pwLabel"><span class="controllabelfont">Owner</span></td>
                    <td id="tdownerid" runat="server">
                        <asp:DropDownList ID="ddownerid" runat="server" CssClass="controlfont" Visible="False"></asp:DropDownList>
                        <asp:TextBox ID="txt_owner_id" runat="server" CssClass="controlfont" Width="250"></asp:TextBox>
                        <asp:HiddenField ID="owner_id" runat="server" OnValueChanged="owner_id_ValueChanged" />
                    </td>
                </tr>
                <tr>
                    <td class="pwLabel"><span class="controllabelfont">Notes</span></td>
                    <td><asp:CheckBox ID="chk_associate_notes" runat="server" CssClass="controlfont" Text="Associate notes with the records" /></td>
                </tr>
                <tr>
                    <td class="pwLabel"><asp:Label ID="lbl_enablenextstep" runat="server" CssClass="controllabelfont" Text="Next step"></asp:Label></td>
                    <td><asp:CheckBox ID="chkenablenextstep" runat="server" CssClass="controlfont" Text="Enable next step" /></td>
                </tr>
                <tr>
                    <td class="pwLabel"><asp:Label ID="lbl_enablerelatedinfo" runat="server" CssClass="controllabelfont" Text="Related information"></asp:Label></td>
                    <td><asp:CheckBox ID="chkenablerelatedinfo" runat="server" CssClass="controlfont" Text="Enable related information" /></td>
                </tr>
            </table>
        </asp:WizardStep>

        <%-- step 1: the controls of the page and the editor of one control --%>
        <asp:WizardStep ID="stepControls" runat="server" Title="Controls">
            <table class="pwStep" cellspacing="0">
                <tr><td class="Dynamic_PageHeaderRow">Controls</td></tr>
                <tr><td><table id="tblDynamicGrid" runat="server" width="100%" cellpadding="0" cellspacing="0"></table></td></tr>
                <tr><td class="Dynamic_PageHeaderRow">Control</td></tr>
                <tr><td><table id="div_tbl_cont" runat="server" cellpadding="2" cellspacing="0" enableviewstate="false"></table></td></tr>
                <tr><td class="Dynamic_PageHeaderRow">Advanced</td></tr>
                <tr><td><table id="div_tbl_adv" runat="server" cellpadding="2" cellspacing="0" enableviewstate="false"></table></td></tr>
                <tr>
                    <td>
                        <asp:ImageButton ID="imgbtn_save" runat="server" ImageUrl="Images/AddRecord.gif" AlternateText="Save control"
                            ToolTip="Save control" OnClientClick="return CheckRowValue(false);" OnClick="imgbtn_save_Click" />
                        <a id="pwSaveCaption" href="#" class="defaultFont" onclick="pwEl('imgbtn_save').click(); return false;">Save control</a>
                        <asp:ImageButton ID="imgbtn_update" runat="server" ImageUrl="images/edit_wizard.gif" AlternateText="Update control"
                            ToolTip="Update control" OnClientClick="return CheckRowValue(true);" OnClick="imgbtn_update_Click" style="display: none;" />
                        <a id="pwUpdateCaption" href="#" class="defaultFont" style="display: none;" onclick="pwEl('imgbtn_update').click(); return false;">Update control</a>
                        <asp:HiddenField ID="hdfDynamicGridId" runat="server" />
                    </td>
                </tr>
            </table>
        </asp:WizardStep>

        <%-- step 2: master fields (fields that refer to a record of another object) --%>
        <asp:WizardStep ID="stepMasterFields" runat="server" Title="Master fields">
            <table class="pwStep" cellspacing="0">
                <tr><td class="Dynamic_PageHeaderRow">Master fields</td></tr>
                <tr><td><table id="tblDynamicChild" runat="server" width="100%" cellpadding="0" cellspacing="0"></table></td></tr>
            </table>
        </asp:WizardStep>

        <%-- step 3: page events --%>
        <asp:WizardStep ID="stepEvents" runat="server" Title="Page events">
            <table class="pwStep" cellspacing="0">
                <tr><td class="Dynamic_PageHeaderRow">Page events</td></tr>
                <tr><td><table id="tblDynamicEvent" runat="server" width="100%" cellpadding="0" cellspacing="0"></table></td></tr>
            </table>
        </asp:WizardStep>

        <%-- step 4: page modes --%>
        <asp:WizardStep ID="stepModes" runat="server" Title="Page modes">
            <table class="pwStep" cellspacing="0">
                <tr><td colspan="2" class="Dynamic_PageHeaderRow">Page modes</td></tr>
                <tr>
                    <td class="pwLabel"><span class="controllabelfont">Page name</span></td>
                    <td><asp:TextBox ID="txtPageName" runat="server" CssClass="controlfont" Width="250" Enabled="false"></asp:TextBox></td>
                </tr>
                <tr>
                    <td class="pwLabel"><asp:CheckBox ID="chkModeValue" runat="server" CssClass="controllabelfont" Text="Tree view" /></td>
                    <td><span class="controllabelfont">Parent field</span>
                        <asp:DropDownList ID="ddlParentField" runat="server" CssClass="controlfont" Width="150"></asp:DropDownList>
                        <span class="controllabelfont">Child field</span>
                        <asp:DropDownList ID="ddlChildField" runat="server" CssClass="controlfont" Width="150"></asp:DropDownList>
                        <asp:HiddenField ID="hdnParentField" runat="server" />
                        <asp:HiddenField ID="hdnChildField" runat="server" />
                        <asp:HiddenField ID="hdnParentFieldValue" runat="server" />
                        <asp:HiddenField ID="hdnChildFieldValue" runat="server" />
                    </td>
                </tr>
                <tr>
                    <td class="pwLabel"><asp:CheckBox ID="chkCategoryValue" runat="server" CssClass="controllabelfont" Text="Category view" /></td>
                    <td><span class="controllabelfont">Category field</span>
                        <asp:DropDownList ID="ddlCategoryField" runat="server" CssClass="controlfont" Width="150"></asp:DropDownList>
                        <asp:HiddenField ID="hdnCategoryField" runat="server" />
                        <asp:HiddenField ID="hdnCategoryFieldValue" runat="server" />
                    </td>
                </tr>
            </table>
        </asp:WizardStep>
    </WizardSteps>
</asp:Wizard>

<%-- the pages of the set and the keys of the records the wizard writes: kept with every step --%>
<asp:DropDownList ID="SelChildPage" runat="server" style="display: none;"></asp:DropDownList>
<asp:HiddenField ID="ps_rowkey" runat="server" />
<asp:HiddenField ID="pg_rowkey" runat="server" />
<asp:HiddenField ID="obj_rowkey" runat="server" />
<asp:HiddenField ID="ps_id" runat="server" />
<asp:HiddenField ID="pg_id" runat="server" />
<asp:HiddenField ID="obj_id" runat="server" />
<asp:HiddenField ID="obj_bu_id" runat="server" />
<asp:HiddenField ID="ps_mode_rowkey" runat="server" />
<asp:HiddenField ID="ps_mode_category_rowkey" runat="server" />
<input type="hidden" id="update_page" runat="server" />
<input type="hidden" id="tot_page" runat="server" />
<script type="text/javascript">
    showpageicon();
    if (pwEl('chkModeValue') != null) {
        EnableModeDropdown(pwEl('chkModeValue'));
        EnableCategoryDropdown(pwEl('chkCategoryValue'));
    }
</script>
</asp:Content>
