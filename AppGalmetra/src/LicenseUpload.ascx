<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="LicenseUpload.ascx.cs" Inherits="App_Galmetra.LicenseUpload" %>
<ComponentArt:Dialog ID="UploadDialog1" runat="server">
	Upload a licence file (.license):
	<ComponentArt:ClientTemplate ID="UploadContent" runat="server" />
	<ComponentArt:Upload ID="Upload2" runat="server">
		<ComponentArt:ClientTemplate ID="FileInputTemplate" runat="server" />
		<ComponentArt:ClientTemplate ID="ProgressTemplate" runat="server" />
		<ComponentArt:ClientTemplate ID="CompletedTemplate" runat="server" />
	</ComponentArt:Upload>
</ComponentArt:Dialog>
