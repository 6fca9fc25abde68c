<%@ Page MasterPageFile="app-frame.master" Language="C#" AutoEventWireup="true" Inherits="app_frame_function_register" EnableEventValidation="false" %>
<asp:Content ID="Content3" ContentPlaceHolderID="ContentPlaceHolder3" Runat="Server">
    <style type="text/css">
        body
        {
            scrollbar-face-color: #ffffff;
            scrollbar-shadow-color: #000000;
            scrollbar-highlight-color: #000000;
            scrollbar-3dlight-color: #000000;
            scrollbar-darkshadow-color: #ffffff;
            scrollbar-track-color: #ffffff;
            scrollbar-arrow-color: #000000;
        }
        .style1
        {
                width: 110px;
                height: 22px;
            }
        .style2
        {
                height: 22px;
            }
        </style>

 <div style="overflow: scroll; width: 770px; height: 600px;">
    <table >
    <tr>
            <td bgcolor="#3399ff">
                <INPUT id="current-menu" type="hidden" name="current-menu">
                <INPUT id="todo" type="hidden" name="todo"> 
                <DIV id="Herd_t" 
                    style="Z-INDEX: 2; POSITION: absolute; TOP: 127px; HEIGHT: 0px">
                    <asp:label id="lbl_message" runat="server" CssClass="controlfont"></asp:label></td></tr>
    <tr>
    <td style="width: 702px">
    <table id="tblcontrols" cellspacing="0" 
           cellpadding="0" width="100%" border="0" runat="server">
        <tr>
            <td colspan="2">
        </td>
        </tr>
        <tr>
            <td colspan="2" class="Dynamic_PageHeaderRow">
        <span style="font-size: 10pt; font-family: Verdana">
            <asp:Label ID="lblHeader" runat="server" Text="Function Register - Add"></asp:Label></span></td>
        </tr>
        <tr>
            <td colspan="2">
                <asp:HiddenField ID="p_function_register_af_row_id" runat="server" />
            </td>
        </tr>
        <tr>
            <td style="height: 24px; width: 246px;" valign="top">
                <span class="controllabelfont">Function ID</span></td>
            <td style="height: 24px">
                <asp:TextBox ID="p_function_register_id" runat="server" Width="250" Enabled="False" 
                    CssClass="controlfont"></asp:TextBox></td>
        </tr>
        <tr>
            <td valign="top" style="height: 24px; width: 246px;"> 
        <span class="controllabelfont">            Name</span></td>
            <td style="height: 24px;"><asp:TextBox ID="p_function_register_fr_name" Width="250" runat="server" 
                    CssClass="controlfont"></asp:TextBox></td>
        </tr>
        <tr>
            <td valign="top" style="width: 246px"> 
        <span class="controllabelfont">Description</span></td>
            <td><asp:TextBox ID="p_function_register_fr_desc" MaxLength="255" 
                    runat="server" TextMode="MultiLine" Rows="3" Width="250" 
                    CssClass="controlfont"></asp:TextBox>
        <asp:CheckBox ID="p_function_register_fr_isValidation" runat="server" 
                    Text="is Validation Function" Visible="False" CssClass="controlfont" /></td>
        </tr>
        <tr>
            <td valign="top" style="width: 246px"> 
            <span class="controllabelfont">Type</span></td>
            <td>
                <asp:DropDownList ID="p_function_register_ft_type" runat="server" AutoPostBack="True" 
                    OnSelectedIndexChanged="p_function_register_ft_type_SelectedIndexChanged" 
                    Width="250px" CssClass="controlfont">
                <asp:ListItem Text="Expression"></asp:ListItem>
                <asp:ListItem Text="Function"></asp:ListItem>
            </asp:DropDownList></td>
        </tr>
        <tr>
            <td style="width: 246px; height: 22px;">
                <span>
                    <asp:Label ID="lblAvaliable" runat="server" Text="Available Expressions" 
                        CssClass="controllabelfont"></asp:Label></span></td>
            <td style="height: 22px">
                <asp:DropDownList ID="p_function_register_fr_selected_fnExp" runat="server" 
                    AutoPostBack="True" OnSelectedIndexChanged="dummy_SelectedIndexChanged" 
                    Width="250px" CssClass="controlfont">
                </asp:DropDownList>
                </td>
        </tr>
        <tr>
            <td style="width: 246px; height: 22px">
                <asp:Label ID="Label1" runat="server" Text="Owner" 
                    CssClass="controllabelfont"></asp:Label></td>
            <td id="tdownerid" runat="server" style="height: 22px">
                <asp:DropDownList 
                    ID="p_function_register_owner_id_dd" runat="server" CssClass="controlfont" 
                    Visible="False">
                    </asp:DropDownList><asp:TextBox ID="txt_p_function_register_owner_id" runat="server" 
                    CssClass="controlfont"></asp:TextBox></td>
        </tr>
        <tr>
            <td style="width: 246px">
                <span>&nbsp;</span></td>
            <td>
                &nbsp;</td>
        </tr>
        <tr>
            <td colspan="2">
        <asp:Table ID="tblParamters" runat="server" Font-Names="Verdana" 
                   Font-Size="XSmall" CellPadding="4" BorderWidth="0" CellSpacing="0" 
                    Width="100%">
                    <asp:TableRow ID="roww1" runat="server" CssClass="Dynamic_PageHeaderRow">
                        <asp:TableCell ID="Coll1" runat="server" CssClass="controllabelfont">Parameters</asp:TableCell>
                        <asp:TableCell ID="Coll2" runat="server" CssClass="controllabelfont">Parameter Value</asp:TableCell>
                        <asp:TableCell ID="Coll3" runat="server" CssClass="controllabelfont"></asp:TableCell>
                    </asp:TableRow>
                </asp:Table>
        <asp:Label ID="lblDynamicContent" runat="server" CssClass="controlfont"></asp:Label>
        <asp:HiddenField ID="hfParamterCount" runat="server" />
        <asp:HiddenField ID="hfRequestURL" runat="server" />
                <asp:HiddenField ID="p_function_register_owner_id" runat="server" />
    </td>
        </tr>
       </table>   </td></tr><tr id="trbtn" runat="server">
            <td align="left"><input type="submit" value="Save" id="btnSave" runat="server" 
                    onclick="javascript:disableThis('ctl00_ContentPlaceHolder3_btnSave','Saving....');" 
                    onserverclick="btnSave_ServerClick" /> <input type="submit" value="Save" id="btnUpdate" runat="server" 
                    onclick="javascript:disableThis('ctl00_ContentPlaceHolder3_btnUpdate','Saving....');" 
                    onserverclick="btnUpdate_ServerClick" /> 
        <input type="button" value="Reset" id="btnReset" runat="server" 
                    onserverclick="btnReset_ServerClick" /> </td>
        </tr>     
  </table>
</asp:Content>
