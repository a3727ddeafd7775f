<%@ Page Language="C#" MasterPageFile="~/App-GalmetraMaster.master" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="App_Galmetra.Login" Title="App-Galmetra Sign in" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
	<asp:UpdatePanel ID="UpdatePanelBroadcaster" runat="server"><ContentTemplate>
		<h3>Sign in</h3>
		<table>
			<tr><td>User name</td><td><asp:TextBox ID="userName" runat="server" /></td></tr>
			<tr><td>Password</td><td><asp:TextBox ID="password" runat="server" TextMode="Password" /></td></tr>
		</table>
		<asp:Button ID="submit" runat="server" Text="Sign in" />
		<asp:Label ID="loginError" runat="server" ForeColor="Red" />
	</ContentTemplate></asp:UpdatePanel>
</asp:Content>
