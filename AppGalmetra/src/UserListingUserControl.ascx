<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="UserListingUserControl.ascx.cs" Inherits="App_Galmetra.UserListing" %>
<ComponentArt:Grid ID="Grid1" runat="server">
	<Levels>
		<ComponentArt:GridLevel>
			<Columns>
				<ComponentArt:GridColumn DataField="userName" HeadingText="Login" />
				<ComponentArt:GridColumn DataField="name" HeadingText="Tenant" />
			</Columns>
		</ComponentArt:GridLevel>
	</Levels>
</ComponentArt:Grid>
