<%@ Page MasterPageFile="app-frame.master" Language="C#" AutoEventWireup="true" Inherits="DisplayGrid" %>
<asp:Content ID="Content3" ContentPlaceHolderID="ContentPlaceHolder3" Runat="Server">
    <div class="Dynamic_PageHeaderRow"><asp:Label ID="lblHeader" runat="server"></asp:Label></div>
    <asp:Label ID="lblMessage" runat="server"></asp:Label>
    <div style="padding: 4px 0;">
        <a id="lnkNew" runat="server" visible="false" class="controlfont"><img src="Images/AddRecord.gif" alt="" border="0" />&nbsp;New</a>
    </div>
    <div class="Grid_Scroll_BG">
        <asp:Literal ID="litGrid" runat="server"></asp:Literal>
    </div>
</asp:Content>
