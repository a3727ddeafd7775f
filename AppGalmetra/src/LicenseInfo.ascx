<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="LicenseInfo.ascx.cs" Inherits="App_Galmetra.LicenseInfo" %>
<%@ Register TagPrefix="uc" TagName="LicenseUpload" Src="~/LicenseUpload.ascx" %>
<h4>Licence</h4>
<asp:Label ID="licenseErrorText" runat="server" />
<ComponentArt:ClientTemplate ID="keyTemplate" runat="server" />
<ComponentArt:ClientTemplate ID="valueTemplate" runat="server" />
<ComponentArt:Grid ID="Grid1" runat="server">
	<Levels>
		<ComponentArt:GridLevel>
			<Columns>
				<ComponentArt:GridColumn DataField="label" HeadingText="Parameter" />
				<ComponentArt:GridColumn DataField="value" HeadingText="Value" />
			</Columns>
		</ComponentArt:GridLevel>
	</Levels>
</ComponentArt:Grid>
<asp:Label ID="currentPhonesLabel" runat="server" Text="Current phones:" /> <asp:Label ID="currentPhones" runat="server" />
<uc:LicenseUpload ID="LicenseUpload" runat="server" />
