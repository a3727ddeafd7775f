<%@ Page Language="C#" MasterPageFile="~/App-GalmetraMaster.master" AutoEventWireup="true" CodeBehind="Manual.aspx.cs" Inherits="App_Galmetra.Manual" Title="App-Galmetra Manual" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
	<asp:UpdatePanel ID="UpdatePanelBroadcaster" runat="server"><ContentTemplate>
		<iframe id="kbIframe" runat="server" src="Help/Manual.htm" style="width: 100%; height: 600px; border: 0"></iframe>
	</ContentTemplate></asp:UpdatePanel>
</asp:Content>
