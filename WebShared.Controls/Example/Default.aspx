<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="System.Data" %>
<%@ Register TagPrefix="wsc" TagName="ListSelector" Src="~/src/ListSelector.ascx" %>
<%@ Register TagPrefix="wsc" TagName="DateTimeTextBox" Src="~/src/DateTimeTextBox.ascx" %>
<%@ Register TagPrefix="wsc" TagName="ServiceManager" Src="~/src/ServiceManager.ascx" %>
<script runat="server">
	// The Windows service that the service manager controls: the SQL Server instance of the product.
	const string SERVICE_NAME = "MSSQL$MeldaLorEnt";

	protected void Page_Load(object sender, EventArgs e)
	{
		services.init(SERVICE_NAME, new TimeSpan(0, 0, 10));
		colors.addClick += colorsAdded;
		colors.removeClick += colorsRemoved;
		if (!IsPostBack)
		{
			DataTable table = new DataTable();
			table.Columns.Add("id");
			table.Columns.Add("name");
			table.Columns.Add("isSelected", typeof(int));
			table.Rows.Add("1", "Red", 0);
			table.Rows.Add("2", "Green", 0);
			table.Rows.Add("3", "Blue", 1);
			table.Rows.Add("4", "Yellow", 0);
			colors.caption = "Colours";
			colors.loadData(table, "id", "{name}", "name", false);
		}
	}

	void colorsAdded(ref bool cancel, string[] ids)
	{
		events.Text = "Added: " + String.Join(",", ids);
	}

	void colorsRemoved(ref bool cancel, string[] ids)
	{
		events.Text = "Removed: " + String.Join(",", ids);
	}

	protected void saveClick(object sender, EventArgs e)
	{
		saved.Text = IsValid ? "Saved: " + ((DateTime)date.DbValue).ToString("MM/dd/yyyy") : "";
	}
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>WebShared.Controls example</title></head>
<body>
<form id="form1" runat="server">
	<h3>List selector</h3>
	<wsc:ListSelector id="colors" runat="server" />
	<asp:Label id="events" runat="server" />
	<h3>Date box</h3>
	<wsc:DateTimeTextBox id="date" runat="server" controlType="dateOnly" />
	<asp:Button id="save" runat="server" Text="Save" OnClick="saveClick" />
	<asp:Label id="saved" runat="server" />
	<h3>Service manager: <%= SERVICE_NAME %></h3>
	<wsc:ServiceManager id="services" runat="server" />
</form>
</body>
</html>
