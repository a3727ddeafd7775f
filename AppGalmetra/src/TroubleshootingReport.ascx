<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="TroubleshootingReport.ascx.cs" Inherits="App_Galmetra.TroubleshootingReport" %>
<h4>Troubleshooting report</h4>
<asp:Label ID="Label1" runat="server" Text="Describe the problem:" /><br />
<asp:TextBox ID="report" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /><br />
E-mail <asp:TextBox ID="email" runat="server" /> Phone <asp:TextBox ID="phoneNumber" runat="server" /><br />
<asp:CheckBox ID="dbBackupCheckBox" runat="server" Text="Include a database backup" /><br />
<a id="prepareReportButton" runat="server" onserverclick="prepareReportClick">Send report</a><br />
<asp:Image ID="warningImg" runat="server" ImageUrl="~/images/warning.png" /> <asp:Label ID="prepareReportError" runat="server" />
