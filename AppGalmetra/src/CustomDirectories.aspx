<%@ Page Language="C#" MasterPageFile="~/App-GalmetraMaster.master" AutoEventWireup="true" CodeBehind="CustomDirectories.aspx.cs" Inherits="App_Galmetra.CustomDirectories" Title="App-Galmetra Custom Directories" %>
<%@ Register TagPrefix="uc" TagName="DirectoryEditor" Src="~/DirectoryEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="DirectoryEditorFields" Src="~/DirectoryEditorFields.ascx" %>
<%@ Register TagPrefix="uc" TagName="DirectoryEditorData" Src="~/DirectoryEditorData.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
	<asp:UpdatePanel ID="UpdatePanelBroadcaster" runat="server"><ContentTemplate>
		<h3>Custom Directories</h3>
		<asp:Label ID="errorMessage" runat="server" ForeColor="Red" />
		<asp:Label ID="noTenantMessage" runat="server" Text="The site type has no tenants." Visible="false" />
		<asp:Panel ID="tenantPanel" runat="server">
			Tenant <asp:DropDownList ID="tenantList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="tenantListChanged" />
			Directory <asp:DropDownList ID="directoryList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="directoryListChanged" />
			Name <asp:TextBox ID="directoryName" runat="server" />
			<asp:Button ID="saveDirectory" runat="server" Text="Save" OnClick="saveDirectoryClick" />
			<asp:Button ID="deleteDirectory" runat="server" Text="Delete" OnClick="deleteDirectoryClick" />
		</asp:Panel>
		<uc:DirectoryEditorFields ID="directoryEditorFields" runat="server" />
		<uc:DirectoryEditorData ID="directoryEditorData" runat="server" />
		<uc:DirectoryEditor ID="directoryEditor" runat="server" />
	</ContentTemplate></asp:UpdatePanel>
</asp:Content>
