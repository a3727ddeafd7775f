<%@ Page Language="C#" MasterPageFile="~/App-GalmetraMaster.master" AutoEventWireup="true" CodeBehind="Post-Install.aspx.cs" Inherits="App_Galmetra.PostInstall" Title="App-Galmetra Post-Install" %>
<%@ Register TagPrefix="uc" TagName="DirectorySetup" Src="~/Modules/DirectorySetup.ascx" %>
<%@ Register TagPrefix="uc" TagName="PhoneServiceSetup" Src="~/Modules/PhoneServiceSetup.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
	<h3>Post-Install</h3>
	<uc:DirectorySetup ID="directorySetup" runat="server" />
	<uc:PhoneServiceSetup ID="phoneServiceSetup" runat="server" />
	<ul>
		<li><a href="<%= url_auth %>">CallManager service parameters</a></li>
		<li><a href="<%= url_serv %>">CallManager phone services</a></li>
		<li><a href="<%= url_browser %>">Web directory</a></li>
		<li><a href="<%= url_browserOnly %>">Web directory (numbers for a cluster: add ?clusterNumber=N)</a></li>
	</ul>
</asp:Content>
