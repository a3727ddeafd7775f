<%@ Page Language="C#" MasterPageFile="~/App-GalmetraMaster.master" AutoEventWireup="true" CodeBehind="Support.aspx.cs" Inherits="App_Galmetra.Support" Title="App-Galmetra Support" %>
<%@ Register TagPrefix="uc" TagName="LicenseInfo" Src="~/LicenseInfo.ascx" %>
<%@ Register TagPrefix="uc" TagName="DisplayRegistryKey" Src="~/DisplayRegistryKey.ascx" %>
<%@ Register TagPrefix="uc" TagName="TroubleshootingReport" Src="~/TroubleshootingReport.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserListing" Src="~/UserListingUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="ChangesControl" Src="~/ChangesControl.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
	<h3>Support</h3>
	<uc:LicenseInfo ID="licenseInfo" runat="server" />
	<uc:DisplayRegistryKey ID="displayRegistryKey" runat="server" />
	<h4>Logins</h4>
	<uc:UserListing ID="userListing" runat="server" />
	<uc:TroubleshootingReport ID="troubleshootingReport" runat="server" />
	<uc:ChangesControl ID="changesControl" runat="server" />
</asp:Content>
