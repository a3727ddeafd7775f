<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="TracingLevel.ascx.cs" Inherits="App_Galmetra.TracingLevel" %>
Web site log level <asp:DropDownList ID="webSiteMinErrorLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="webSiteMinErrorLevelChanged" />
