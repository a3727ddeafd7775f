<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebShared.Controls.ListSelector" %>
<asp:Label id="label2" runat="server" Text="<%# caption %>" />
<asp:Label id="error" runat="server" ForeColor="Red" />
<table>
	<tr>
		<td><asp:ListBox id="lbLeft" runat="server" SelectionMode="Multiple" Rows="8" /><asp:Label id="leftFooter" runat="server" /></td>
		<td>
			<asp:Button id="addButton" runat="server" Text="Add &gt;" OnClick="addButton_Click" CausesValidation="false" /><br />
			<asp:Button id="removeButton" runat="server" Text="&lt; Remove" OnClick="removeButton_Click" CausesValidation="false" />
		</td>
		<td><asp:ListBox id="lbRight" runat="server" SelectionMode="Multiple" Rows="8" /><asp:Label id="rightFooter" runat="server" /></td>
	</tr>
</table>
