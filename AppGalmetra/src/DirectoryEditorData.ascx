<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="DirectoryEditorData.ascx.cs" Inherits="App_Galmetra.DirectoryEditorData" %>
<asp:Panel ID="directoryPanel" runat="server">
	<h4><asp:Image ID="Image1" runat="server" ImageUrl="~/images/add.png" /> Entries</h4>
	<asp:Label ID="errorMessage" runat="server" ForeColor="Red" />
	<ComponentArt:ClientTemplate ID="EditTemplate" runat="server" />
	<ComponentArt:ClientTemplate ID="EditCommandTemplate" runat="server" />
	<ComponentArt:ClientTemplate ID="InsertCommandTemplate" runat="server" />
	<ComponentArt:Grid ID="Grid2" runat="server">
		<Levels>
			<ComponentArt:GridLevel DataKeyField="id">
				<Columns>
					<ComponentArt:GridColumn DataField="id" Visible="false" />
					<ComponentArt:GridColumn DataField="directoryID" Visible="false" />
					<ComponentArt:GridColumn DataField="field1" />
					<ComponentArt:GridColumn DataField="field2" />
					<ComponentArt:GridColumn DataField="field3" />
					<ComponentArt:GridColumn DataField="field4" />
					<ComponentArt:GridColumn DataField="field5" />
					<ComponentArt:GridColumn DataField="field6" />
					<ComponentArt:GridColumn DataField="field7" />
				</Columns>
			</ComponentArt:GridLevel>
		</Levels>
	</ComponentArt:Grid>
	<a id="addTextButton" runat="server" visible="false"><img id="addText" runat="server" src="images/add.png" alt="" /></a>
	<ComponentArt:Dialog ID="Dialog2" runat="server" />
</asp:Panel>
