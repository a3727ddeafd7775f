<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="DirectoryEditorFields.ascx.cs" Inherits="App_Galmetra.DirectoryEditorFields" %>
<%@ Register TagPrefix="Shared" Namespace="Shared.Web" Assembly="Shared" %>
<asp:Panel ID="directoryPanel" runat="server">
	<h4>Columns</h4>
	<asp:Label ID="errorMessage" runat="server" ForeColor="Red" />
	<Shared:EditableGrid ID="directoryFieldsGrid" runat="server" AutoGenerateColumns="false" DataKeyField="id"
		OnEditCommand="directoryFieldGrid_OnEdit" OnUpdateCommand="directoryFieldGrid_OnUpdate" OnCancelCommand="directoryFieldGrid_OnCancel">
		<Columns>
			<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
			<asp:BoundColumn DataField="fieldNumber" HeaderText="Column" ReadOnly="true" />
			<asp:TemplateColumn HeaderText="Name">
				<ItemTemplate><%# Eval("fieldName") %></ItemTemplate>
				<EditItemTemplate><asp:TextBox runat="server" Text='<%# Eval("fieldName") %>' /></EditItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Type">
				<ItemTemplate><%# getFieldTypes()[(int)Eval("fieldType")] %></ItemTemplate>
				<EditItemTemplate><asp:DropDownList runat="server" DataSource='<%# getFieldTypes() %>' DataTextField="label" DataValueField="intValue" SelectedValue='<%# Eval("fieldType") %>' /></EditItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="List Role">
				<ItemTemplate><%# getDirectoryListRoles()[(int)Eval("directoryListRole")] %></ItemTemplate>
				<EditItemTemplate><asp:DropDownList runat="server" DataSource='<%# getDirectoryListRoles() %>' DataTextField="label" DataValueField="intValue" SelectedValue='<%# Eval("directoryListRole") %>' /></EditItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Search Role">
				<ItemTemplate><%# getSearchFieldRoles()[(int)Eval("searchFieldRole")] %></ItemTemplate>
				<EditItemTemplate><asp:DropDownList runat="server" DataSource='<%# getSearchFieldRoles() %>' DataTextField="label" DataValueField="intValue" SelectedValue='<%# Eval("searchFieldRole") %>' /></EditItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</Shared:EditableGrid>
	<asp:Label ID="directoryFieldsGridError" runat="server" ForeColor="Red" />
</asp:Panel>
