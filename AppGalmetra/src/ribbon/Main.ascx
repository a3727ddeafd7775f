<%@ Control Language="C#" %>
<a href="Tenants.aspx">Tenants</a> |
<a href="CustomDirectories.aspx">Custom Directories</a> |
<a href="Services.aspx">Settings</a> |
<a href="DirectoryBrowser.aspx">Web Directory</a> |
<a href="Post-Install.aspx">Post-Install</a>
