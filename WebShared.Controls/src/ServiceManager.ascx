<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebShared.Controls.ServiceManager" %>
Status: <asp:Label id="ctlServiceStatus" runat="server" />
<asp:Button id="ctlStart" runat="server" Text="Start" OnClick="ctlStart_Click" CausesValidation="false" />
<asp:Button id="ctlStop" runat="server" Text="Stop" OnClick="ctlStop_Click" CausesValidation="false" />
<asp:Button id="ctlRestart" runat="server" Text="Restart" OnClick="ctlRestart_Click" CausesValidation="false" />
<asp:Button id="ctlRefresh" runat="server" Text="Refresh" OnClick="ctlRefresh_Click" CausesValidation="false" />
<br /><asp:Label id="serviceError" runat="server" ForeColor="Red" />
