<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebShared.Controls.DateTimeTextBox" %>
<script type="text/javascript" src="<%= ResolveUrl("DateTimeTextBox.js") %>"></script>
<input type="text" id="ctlDate" runat="server" />
<asp:Label id="sample" runat="server" />
<asp:CustomValidator id="validator" runat="server" OnServerValidate="serverValidation" ErrorMessage="Please enter a valid value." Display="Dynamic" EnableClientScript="false" ForeColor="Red" />
