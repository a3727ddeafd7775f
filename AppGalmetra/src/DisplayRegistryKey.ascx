<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="DisplayRegistryKey.ascx.cs" Inherits="App_Galmetra.DisplayRegistryKey" %>
<h4>Settings (registry)</h4>
<ComponentArt:ClientTemplate ID="keyTemplate" runat="server" />
<ComponentArt:ClientTemplate ID="valueTemplate" runat="server" />
<ComponentArt:Grid ID="Grid1" runat="server">
	<Levels>
		<ComponentArt:GridLevel>
			<Columns>
				<ComponentArt:GridColumn DataField="key" HeadingText="Name" />
				<ComponentArt:GridColumn DataField="value" HeadingText="Value" />
			</Columns>
		</ComponentArt:GridLevel>
	</Levels>
</ComponentArt:Grid>
<asp:DataList ID="registryValueList" runat="server" EnableViewState="false" />
