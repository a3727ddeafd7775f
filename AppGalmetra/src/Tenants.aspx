<%@ Page Language="C#" MasterPageFile="~/App-GalmetraMaster.master" AutoEventWireup="true" CodeBehind="Tenants.aspx.cs" Inherits="App_Galmetra.Tenants" Title="App-Galmetra Tenants" %>
<%@ Register TagPrefix="uc" TagName="ListSelector" Src="~/ListSelector.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
	<asp:UpdatePanel ID="UpdatePanelBroadcaster" runat="server"><ContentTemplate>
		<h3>Tenants</h3>
		<asp:Label ID="errorMessage" runat="server" ForeColor="Red" />
		<asp:Label ID="noTenantMessage" runat="server" Text="The site type has no tenants." Visible="false" />
		<asp:Panel ID="tenantEditorPanel" runat="server">
			Tenant <asp:DropDownList ID="tenantList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="tenantListChanged" />
			Name <asp:TextBox ID="tenantName" runat="server" />
			<asp:Button ID="saveTenant" runat="server" Text="Save" OnClick="saveTenantClick" />
			<asp:Button ID="deleteTenant" runat="server" Text="Delete" OnClick="deleteTenantClick" />
			<asp:Button ID="refreshCmData" runat="server" Text="Refresh" Visible="false" />
		</asp:Panel>
		<asp:Panel ID="tenantPanel" runat="server">
			<h4>Sites</h4>
			<uc:ListSelector ID="siteSelector" runat="server" />
		</asp:Panel>
		<asp:Panel ID="usersPanel" runat="server">
			<h4>Users</h4>
			<asp:CheckBox ID="isDynamic" runat="server" Text="Dynamic (users matching the filter)" AutoPostBack="true" OnCheckedChanged="isDynamicCheckedChanged" /><br />
			Filter <asp:DropDownList ID="filterField" runat="server" /> <asp:TextBox ID="filterValue" runat="server" />
			<asp:Button ID="applyFilter" runat="server" Text="Apply Filter" OnClick="applyFilterClick" /><br />
			<asp:Label ID="columnOrderLabel" runat="server" /> <asp:Label ID="noAssignedWarning" runat="server" ForeColor="Red" />
			<uc:ListSelector ID="userList" runat="server" />
		</asp:Panel>
		<asp:Panel ID="passwordPanel" runat="server">
			<h4>Tenant login (<asp:HyperLink ID="loginUrl" runat="server" NavigateUrl="~/Login.aspx" Text="sign-in page" />)</h4>
			User name <asp:TextBox ID="userName" runat="server" />
			Password <asp:TextBox ID="password" runat="server" TextMode="Password" />
			Again <asp:TextBox ID="password2" runat="server" TextMode="Password" />
			<asp:Button ID="changePassword" runat="server" Text="Set Login" OnClick="changePasswordClick" />
		</asp:Panel>
	</ContentTemplate></asp:UpdatePanel>
</asp:Content>
