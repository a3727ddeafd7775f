<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="ListSelector.ascx.cs" Inherits="App_Galmetra.ListSelector" %>
<asp:Label ID="label2" runat="server" Text="<%# caption %>" Font-Bold="true" />
<asp:Label ID="error" runat="server" ForeColor="Red" />
<table><tr>
	<td>Available<br /><asp:ListBox ID="lbLeft" runat="server" SelectionMode="Multiple" Rows="12" Width="320px" /><asp:Label ID="leftFooter" runat="server" /></td>
	<td>
		<a id="addItemButton" runat="server"><asp:Button ID="addButton" runat="server" Text="Add &gt;&gt;" OnClick="addButton_Click" /></a><br /><br />
		<a id="removeItemButton" runat="server"><asp:Button ID="removeButton" runat="server" Text="&lt;&lt; Remove" OnClick="removeButton_Click" /></a>
	</td>
	<td><asp:Label ID="selectedLabel" runat="server" Text="Selected" /><br /><asp:ListBox ID="lbRight" runat="server" SelectionMode="Multiple" Rows="12" Width="320px" /><asp:Label ID="rightFooter" runat="server" /></td>
</tr></table>
