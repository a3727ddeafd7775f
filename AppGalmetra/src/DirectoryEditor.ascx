<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="DirectoryEditor.ascx.cs" Inherits="App_Galmetra.DirectoryEditor" %>
<%@ Register TagPrefix="uc" TagName="ListSelectorSmall" Src="~/ListSelectorSmall.ascx" %>
<asp:Panel ID="directoryPanel" runat="server">
	<h4>Sites that see this directory</h4>
	<asp:Label ID="errorMessage" runat="server" ForeColor="Red" />
	<uc:ListSelectorSmall ID="siteSelector" runat="server" />
</asp:Panel>
