<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="ListSelectorSmall.ascx.cs" Inherits="App_Galmetra.ListSelectorSmall" %>
<asp:Label ID="label2" runat="server" Text="<%# caption %>" Font-Bold="true" />
<asp:Label ID="error" runat="server" ForeColor="Red" />
<table><tr>
	<td>Available<br /><asp:ListBox ID="lbLeft" runat="server" SelectionMode="Multiple" Rows="6" Width="220px" /><asp:Label ID="leftFooter" runat="server" /></td>
	<td>
		<a id="addItemButton" runat="server"><asp:Button ID="addButton" runat="server" Text="Add &gt;&gt;" OnClick="addButton_Click" /></a><br /><br />
		<a id="removeItemButton" runat="server"><asp:Button ID="removeButton" runat="server" Text="&lt;&lt; Remove" OnClick="removeButton_Click" /></a>
	</td>
	<td>Selected<br /><asp:ListBox ID="lbRight" runat="server" SelectionMode="Multiple" Rows="6" Width="220px" /><asp:Label ID="rightFooter" runat="server" /></td>
</tr></table>
