// Stand-in for ComponentArt.Web.UI: the Grid renders its data as an HTML table and raises its events on postback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
	/// <summary>
	/// Grid showing Levels[0]. It keeps the bound rows (as text) in view state. Postback arguments:
	/// select:KEY, page:N, sort:EXPRESSION, filter:EXPRESSION, edit:KEY (edit: opens a new row), cancel,
	/// update:KEY, insert, delete:KEY. Edited values are posted in fields named UniqueID$DataField.
	/// KEY is the row's DataKeyField value, or its row number when the level has none.
	/// </summary>
	[ParseChildren(true)]
	public class Grid : WebControl, IPostBackEventHandler
	{
		public delegate void NeedRebindEventHandler(object sender, EventArgs e);
		public delegate void NeedDataSourceEventHandler(object sender, EventArgs e);
		public delegate void PageIndexChangedEventHandler(object sender, GridPageIndexChangedEventArgs e);
		public delegate void SortCommandEventHandler(object sender, GridSortCommandEventArgs e);
		public delegate void FilterCommandEventHandler(object sender, GridFilterCommandEventArgs e);
		public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);

		public event NeedRebindEventHandler NeedRebind;
		public event NeedDataSourceEventHandler NeedDataSource;
		public event PageIndexChangedEventHandler PageIndexChanged;
		public event SortCommandEventHandler SortCommand;
		public event FilterCommandEventHandler FilterCommand;
		public event GridItemEventHandler SelectCommand;
		public event GridItemEventHandler InsertCommand;
		public event GridItemEventHandler UpdateCommand;
		public event GridItemEventHandler DeleteCommand;

		private GridLevelCollection levels = new GridLevelCollection();
		private List<ClientTemplate> clientTemplates = new List<ClientTemplate>();

		public Grid() : base(HtmlTextWriterTag.Div)
		{
		}

		#region Properties
		public object DataSource { get; set; }

		/// <summary>
		/// Always false: this grid has no callbacks, it posts back.
		/// </summary>
		public bool IsCallback { get { return false; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridLevelCollection Levels { get { return levels; } }

		/// <summary>
		/// The templates are kept here but never used when rendering, while ComponentArt's Grid
		/// renders cells in the browser through its client templates.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public List<ClientTemplate> ClientTemplates { get { return clientTemplates; } }

		/// <summary>
		/// Rows per page; pages are shown only when PageIndexChanged is handled.
		/// </summary>
		public int PageSize { get { return (int)(ViewState["PageSize"] ?? 20); } set { ViewState["PageSize"] = value; } }
		public int CurrentPageIndex { get { return (int)(ViewState["CurrentPageIndex"] ?? 0); } set { ViewState["CurrentPageIndex"] = value; } }
		public string Sort { get { return (string)ViewState["Sort"] ?? ""; } set { ViewState["Sort"] = value; } }
		public string Filter { get { return (string)ViewState["Filter"] ?? ""; } set { ViewState["Filter"] = value; } }

		/// <summary>
		/// Only the first level is read and shown, while ComponentArt's Grid shows further levels
		/// as nested, hierarchical rows.
		/// </summary>
		private GridColumnCollection columns { get { return levels.Count > 0 ? levels[0].Columns : new GridColumnCollection(); } }
		private string keyField { get { return levels.Count > 0 ? levels[0].DataKeyField : ""; } }
		private string[] fields { get { return (string[])ViewState["fields"] ?? new string[0]; } }
		private ArrayList rows { get { return (ArrayList)ViewState["rows"] ?? new ArrayList(); } }
		#endregion

		/// <summary>
		/// Reads the DataSource (DataView, DataTable or the first table of a DataSet) through its view,
		/// after applying Sort and Filter to that view.
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();
			DataView view = DataSource as DataView;
			if (DataSource is DataTable)
			{
				view = ((DataTable)DataSource).DefaultView;
			}
			if (DataSource is DataSet)
			{
				view = ((DataSet)DataSource).Tables[0].DefaultView;
			}
			List<string> names = new List<string>();
			foreach (GridColumn column in columns)
			{
				names.Add(column.DataField);
			}
			if (keyField.Length > 0 && !names.Contains(keyField))
			{
				names.Add(keyField);
			}
			ArrayList newRows = new ArrayList();
			if (view != null)
			{
				if (Sort.Length > 0)
				{
					view.Sort = Sort;
				}
				if (Filter.Length > 0)
				{
					view.RowFilter = Filter;
				}
				foreach (DataRowView row in view)
				{
					string[] values = new string[names.Count];
					for (int i = 0; i < names.Count; i++)
					{
						if (view.Table.Columns.Contains(names[i]) && !(row[names[i]] is DBNull))
						{
							values[i] = Convert.ToString(row[names[i]]);
						}
					}
					newRows.Add(values);
				}
			}
			ViewState["fields"] = names.ToArray();
			ViewState["rows"] = newRows;
		}

		#region Postback
		public void RaisePostBackEvent(string argument)
		{
			int colon = argument.IndexOf(':');
			string command = colon < 0 ? argument : argument.Substring(0, colon);
			string value = colon < 0 ? "" : argument.Substring(colon + 1);
			switch (command)
			{
				case "select":
					SelectCommand?.Invoke(this, new GridItemEventArgs(findItem(value)));
					return;
				case "edit":
					ViewState["edit"] = value;
					return;
				case "cancel":
					break;
				case "page":
					PageIndexChanged?.Invoke(this, new GridPageIndexChangedEventArgs(int.Parse(value)));
					break;
				case "sort":
					SortCommand?.Invoke(this, new GridSortCommandEventArgs(value));
					break;
				case "filter":
					FilterCommand?.Invoke(this, new GridFilterCommandEventArgs(value));
					break;
				case "insert":
					InsertCommand?.Invoke(this, new GridItemEventArgs(postedItem(null)));
					break;
				case "update":
					UpdateCommand?.Invoke(this, new GridItemEventArgs(postedItem(findItem(value))));
					break;
				case "delete":
					DeleteCommand?.Invoke(this, new GridItemEventArgs(findItem(value)));
					break;
			}
			ViewState["edit"] = null;
			NeedDataSource?.Invoke(this, EventArgs.Empty);
			NeedRebind?.Invoke(this, EventArgs.Empty);
		}

		private string rowKey(string[] values, int index)
		{
			return keyField.Length > 0 ? valueOf(values, keyField) : index.ToString();
		}

		private string valueOf(string[] values, string field)
		{
			int i = Array.IndexOf(fields, field);
			return i < 0 ? null : values[i];
		}

		private GridItem findItem(string key)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				if (rowKey((string[])rows[i], i) == key)
				{
					return new GridItem(fields, (string[])rows[i]);
				}
			}
			return null;
		}

		/// <summary>
		/// The edited item: posted values over the item's own (or empty ones for a new row).
		/// </summary>
		private GridItem postedItem(GridItem item)
		{
			string[] values = new string[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				values[i] = Page.Request.Form[UniqueID + "$" + fields[i]] ?? (item == null ? "" : (string)item[fields[i]]);
			}
			return new GridItem(fields, values);
		}
		#endregion

		#region View state
		protected override object SaveViewState()
		{
			ArrayList columnState = new ArrayList();
			foreach (GridColumn column in columns)
			{
				columnState.Add(column.HeadingText);
				columnState.Add(column.Visible);
			}
			ViewState["columns"] = columnState;
			return base.SaveViewState();
		}

		protected override void LoadViewState(object savedState)
		{
			base.LoadViewState(savedState);
			ArrayList columnState = (ArrayList)ViewState["columns"];
			for (int i = 0; columnState != null && i < columns.Count && 2 * i < columnState.Count; i++)
			{
				columns[i].HeadingText = (string)columnState[2 * i];
				columns[i].Visible = (bool)columnState[2 * i + 1];
			}
		}
		#endregion

		#region Rendering
		protected override void RenderContents(HtmlTextWriter writer)
		{
			bool commands = UpdateCommand != null || DeleteCommand != null;
			string edit = (string)ViewState["edit"];
			int pageSize = PageIndexChanged != null && PageSize > 0 ? PageSize : Math.Max(rows.Count, 1);
			int pages = (rows.Count + pageSize - 1) / pageSize;
			int page = Math.Max(Math.Min(CurrentPageIndex, pages - 1), 0);
			writer.RenderBeginTag(HtmlTextWriterTag.Table);
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			foreach (GridColumn column in columns)
			{
				if (column.Visible)
				{
					string heading = String.IsNullOrEmpty(column.HeadingText) ? column.DataField : column.HeadingText;
					writer.RenderBeginTag(HtmlTextWriterTag.Th);
					renderLink(writer, SortCommand == null ? null : "sort:" + column.DataField + (Sort == column.DataField + " ASC" ? " DESC" : " ASC"), heading);
					writer.RenderEndTag();
				}
			}
			writer.RenderEndTag();
			if (edit == "")
			{
				renderEditRow(writer, new string[fields.Length], "insert", "Insert");
			}
			for (int i = page * pageSize; i < Math.Min(rows.Count, (page + 1) * pageSize); i++)
			{
				string[] values = (string[])rows[i];
				string key = rowKey(values, i);
				if (edit != null && key == edit)
				{
					renderEditRow(writer, values, "update:" + key, "Update");
					continue;
				}
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				bool first = true;
				foreach (GridColumn column in columns)
				{
					if (column.Visible)
					{
						writer.RenderBeginTag(HtmlTextWriterTag.Td);
						renderLink(writer, first && SelectCommand != null ? "select:" + key : null, valueOf(values, column.DataField));
						writer.RenderEndTag();
						first = false;
					}
				}
				if (commands)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
					renderLink(writer, UpdateCommand == null ? null : "edit:" + key, "Edit");
					writer.Write(" ");
					renderLink(writer, DeleteCommand == null ? null : "delete:" + key, "Delete");
					writer.RenderEndTag();
				}
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
			for (int p = 0; pages > 1 && p < pages; p++)
			{
				renderLink(writer, p == page ? null : "page:" + p, (p + 1).ToString());
				writer.Write(" ");
			}
			if (InsertCommand != null)
			{
				renderLink(writer, "edit:", "New");
			}
			if (FilterCommand != null)
			{
				writer.Write("<input type=\"text\" id=\"" + ClientID + "_filter\" value=\"" + HttpUtility.HtmlAttributeEncode(Filter) + "\" />");
				writer.Write("<input type=\"button\" value=\"Filter\" onclick=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackEventReference(this, "").Replace("''", "'filter:'+document.getElementById('" + ClientID + "_filter').value")) + "\" />");
			}
		}

		/// <summary>
		/// Writes the text, as a link posting the argument when there is one.
		/// </summary>
		private void renderLink(HtmlTextWriter writer, string argument, string text)
		{
			if (argument != null)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, argument));
				writer.RenderBeginTag(HtmlTextWriterTag.A);
			}
			writer.WriteEncodedText(text ?? "");
			if (argument != null)
			{
				writer.RenderEndTag();
			}
		}

		/// <summary>
		/// A row of text boxes for the visible columns other than the key, with its command and Cancel.
		/// </summary>
		private void renderEditRow(HtmlTextWriter writer, string[] values, string argument, string text)
		{
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			foreach (GridColumn column in columns)
			{
				if (column.Visible)
				{
					string value = valueOf(values, column.DataField) ?? "";
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
					if (column.DataField == keyField)
					{
						writer.WriteEncodedText(value);
					}
					else
					{
						writer.Write("<input type=\"text\" name=\"" + UniqueID + "$" + column.DataField + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\" />");
					}
					writer.RenderEndTag();
				}
			}
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			renderLink(writer, argument, text);
			writer.Write(" ");
			renderLink(writer, "cancel", "Cancel");
			writer.RenderEndTag();
			writer.RenderEndTag();
		}
		#endregion
	}

	/// <summary>
	/// One level of a grid: its columns and the field that keys its rows.
	/// </summary>
	[ParseChildren(true)]
	public class GridLevel
	{
		private GridColumnCollection columns = new GridColumnCollection();

		public string DataKeyField { get; set; } = "";

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridColumnCollection Columns { get { return columns; } }
	}

	public class GridLevelCollection : List<GridLevel>
	{
	}

	public class GridColumn
	{
		public string DataField { get; set; } = "";
		public string HeadingText { get; set; }
		public bool Visible { get; set; } = true;
	}

	public class GridColumnCollection : List<GridColumn>
	{
		/// <summary>
		/// The column showing the given field, or null.
		/// </summary>
		public GridColumn this[string dataField] { get { return Find(c => c.DataField == dataField); } }
	}

	/// <summary>
	/// One row of a grid: its values by field name (text, or null for an empty database value).
	/// </summary>
	public class GridItem
	{
		private Hashtable values = new Hashtable();

		internal GridItem(string[] fields, string[] values)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				this.values[fields[i]] = values[i];
			}
		}

		public object this[string field] { get { return values[field]; } }
	}

	public class GridItemEventArgs : EventArgs
	{
		public GridItem Item;

		public GridItemEventArgs(GridItem item)
		{
			Item = item;
		}
	}

	public class GridPageIndexChangedEventArgs : EventArgs
	{
		public int NewIndex;

		public GridPageIndexChangedEventArgs(int newIndex)
		{
			NewIndex = newIndex;
		}
	}

	public class GridSortCommandEventArgs : EventArgs
	{
		public string SortExpression;

		public GridSortCommandEventArgs(string sortExpression)
		{
			SortExpression = sortExpression;
		}
	}

	public class GridFilterCommandEventArgs : EventArgs
	{
		public string FilterExpression;

		public GridFilterCommandEventArgs(string filterExpression)
		{
			FilterExpression = filterExpression;
		}
	}
}
