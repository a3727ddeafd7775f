<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="DirectorySetup.ascx.cs" Inherits="App_Galmetra.Modules.DirectorySetup" %>
<p>Directory: in CallManager, set the phones' directory URL (URL Directories) to
<b><%= App_Galmetra.AppGalmetraMenu.getUrl(App_Galmetra.Configuration.localIP) %>?name=#DEVICENAME#</b>.</p>
