<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ChangesControl.ascx.cs" Inherits="App_Galmetra.ChangesControl" %>
<h4>Changes</h4>
<ComponentArt:ClientTemplate ID="keyTemplate" runat="server" />
<ComponentArt:Grid ID="Grid1" runat="server">
	<Levels>
		<ComponentArt:GridLevel>
			<Columns>
				<ComponentArt:GridColumn DataField="version" HeadingText="Version" />
				<ComponentArt:GridColumn DataField="description" HeadingText="Change" />
			</Columns>
		</ComponentArt:GridLevel>
	</Levels>
</ComponentArt:Grid>
