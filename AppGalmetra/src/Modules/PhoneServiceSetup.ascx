<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="PhoneServiceSetup.ascx.cs" Inherits="App_Galmetra.Modules.PhoneServiceSetup" %>
<p>Phone service: in CallManager, add an IP phone service with the URL
<b><%= App_Galmetra.AppGalmetraMenu.getUrl(App_Galmetra.Configuration.localIP) %>?name=#DEVICENAME#</b> and subscribe the phones to it.</p>
