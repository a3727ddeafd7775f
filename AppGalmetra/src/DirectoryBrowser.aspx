<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DirectoryBrowser.aspx.cs" Inherits="App_Galmetra.DirectoryBrowser" %>
<!DOCTYPE html>
<html>
<head><title>App-Galmetra Directory</title>
<style>body { font-family: sans-serif; font-size: 10pt; } table { border-collapse: collapse; } td, th { border: 1px solid #ccc; padding: 2px 6px; }</style></head>
<body>
<form id="form1" runat="server">
	<h3>Directory</h3>
	<asp:Label ID="errorMessage" runat="server" ForeColor="Red" />
	<table style="border: 0"><tr><td style="vertical-align: top; border: 0">
	<ComponentArt:Grid ID="Grid1" runat="server" OnSelectCommand="UserSelectHandler">
		<Levels>
			<ComponentArt:GridLevel DataKeyField="user_guid">
				<Columns>
					<ComponentArt:GridColumn DataField="sn" HeadingText="Last Name" />
					<ComponentArt:GridColumn DataField="givenName" HeadingText="First Name" />
					<ComponentArt:GridColumn DataField="initials" HeadingText="Initials" Visible="false" />
					<ComponentArt:GridColumn DataField="title" HeadingText="Title" />
					<ComponentArt:GridColumn DataField="department" HeadingText="Department" />
					<ComponentArt:GridColumn DataField="company" HeadingText="Company" />
					<ComponentArt:GridColumn DataField="telephoneNumber" HeadingText="Telephone" Visible="false" />
					<ComponentArt:GridColumn DataField="mobile" HeadingText="Mobile" Visible="false" />
					<ComponentArt:GridColumn DataField="homePhone" HeadingText="Home Phone" Visible="false" />
					<ComponentArt:GridColumn DataField="ipPhone" HeadingText="IP Phone" Visible="false" />
					<ComponentArt:GridColumn DataField="facsimileTelephoneNumber" HeadingText="Fax" Visible="false" />
					<ComponentArt:GridColumn DataField="streetAddress" HeadingText="Street" Visible="false" />
					<ComponentArt:GridColumn DataField="city" HeadingText="City" Visible="false" />
					<ComponentArt:GridColumn DataField="st" HeadingText="State" Visible="false" />
					<ComponentArt:GridColumn DataField="mail" HeadingText="E-mail" Visible="false" />
					<ComponentArt:GridColumn DataField="wWWHomePage" HeadingText="Home Page" Visible="false" />
					<ComponentArt:GridColumn DataField="physicalDeliveryOfficeName" HeadingText="Office" Visible="false" />
					<ComponentArt:GridColumn DataField="jpegPhoto" Visible="false" />
					<ComponentArt:GridColumn DataField="thumbnailPhoto" Visible="false" />
				</Columns>
			</ComponentArt:GridLevel>
		</Levels>
	</ComponentArt:Grid>
	</td><td style="vertical-align: top; border: 0">
		<asp:Image ID="userImg" runat="server" ImageUrl="~/UserImages/noImage.png" Width="96px" /><br />
		<b><asp:Label ID="userName" runat="server" /></b> <asp:Label ID="model" runat="server" />
		<table>
			<tr><td><asp:Label ID="telephoneNumberLabel" runat="server" Text="Telephone" /></td><td><asp:Label ID="telephoneNumber" runat="server" /></td></tr>
			<tr><td><asp:Label ID="ipPhoneLabel" runat="server" Text="IP phone" /></td><td><asp:Label ID="ipPhone" runat="server" /></td></tr>
			<tr><td><asp:Label ID="mobileLabel" runat="server" Text="Mobile" /></td><td><asp:Label ID="mobile" runat="server" /></td></tr>
			<tr><td><asp:Label ID="homePhoneLabel" runat="server" Text="Home phone" /></td><td><asp:Label ID="homePhone" runat="server" /></td></tr>
			<tr><td><asp:Label ID="facsimileTelephoneNumberLabel" runat="server" Text="Fax" /></td><td><asp:Label ID="facsimileTelephoneNumber" runat="server" /></td></tr>
			<tr><td><asp:Label ID="companyLabel" runat="server" Text="Company" /></td><td><asp:Label ID="company" runat="server" /></td></tr>
			<tr><td><asp:Label ID="departmentLabel" runat="server" Text="Department" /></td><td><asp:Label ID="department" runat="server" /></td></tr>
			<tr><td><asp:Label ID="streetAddressLabel" runat="server" Text="Street" /></td><td><asp:Label ID="streetAddress" runat="server" /></td></tr>
			<tr><td><asp:Label ID="cityLabel" runat="server" Text="City" /></td><td><asp:Label ID="city" runat="server" /></td></tr>
			<tr><td><asp:Label ID="stLabel" runat="server" Text="State" /></td><td><asp:Label ID="st" runat="server" /></td></tr>
			<tr><td><asp:Label ID="titleLabel" runat="server" Text="Title" /></td><td><asp:Label ID="title" runat="server" /></td></tr>
			<tr><td><asp:Label ID="mailLabel" runat="server" Text="E-mail" /></td><td><asp:Label ID="mail" runat="server" /></td></tr>
			<tr><td><asp:Label ID="wWWHomePageLabel" runat="server" Text="Home page" /></td><td><asp:Label ID="wWWHomePage" runat="server" /></td></tr>
			<tr><td><asp:Label ID="physicalDeliveryOfficeNameLabel" runat="server" Text="Office" /></td><td><asp:Label ID="physicalDeliveryOfficeName" runat="server" /></td></tr>
		</table>
	</td></tr></table>
</form>
</body>
</html>
