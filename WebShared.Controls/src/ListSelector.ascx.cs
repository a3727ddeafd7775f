using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Shared;
using Shared.DB;

/// <summary>
/// Calls at before clicking on add or remove button
/// If <code>cancel</code> is set to true, add or remove operation is aborted.
/// </summary>
/// <param name="cancel"></param>
/// <param name="ids"></param>
public delegate void buttonClick( ref bool cancel, string[] ids );

namespace WebShared.Controls
{
	/// <summary>
	/// ListSelector User Control.
	/// This Control displays two ListBoxes side-by-side with add and remove
	/// buttons in middle. You can bind it with any DataTable.
	/// To filter left or right list before binding use setFilter
	/// By using add and remove events you can implement business logic behind it.
	/// Each event parameters are:
	/// 1. cancel, true for cancel the event or false for default processing
	/// 2. Array of Unique Ids for selected rows.
	/// </summary>
	/// <seealso cref="setFilter" />
	/// <seealso cref="beforeAddClick" />
	/// <seealso cref="addClick" />
	/// <seealso cref="beforeRemoveClick" />
	/// <seealso cref="removeClick" />
	/// <seealso cref="loadData" />
	public class ListSelector : System.Web.UI.UserControl
	{
		/// <summary>
		/// Label showing user caption.
		/// </summary>
		protected System.Web.UI.WebControls.Label label2;
		/// <summary>
		/// Label for showing error messages
		/// </summary>
		protected System.Web.UI.WebControls.Label error;
		/// <summary>
		/// Left list of Add/Remove list selector
		/// </summary>
		public System.Web.UI.WebControls.ListBox lbLeft;
		/// <summary>
		/// Right list of Add/Remove list selector
		/// </summary>
		public System.Web.UI.WebControls.ListBox lbRight;
		/// <summary>
		/// Add button which adds selected items to right list
		/// </summary>
		protected System.Web.UI.WebControls.Button addButton;
		/// <summary>
		/// Remove button which removes selected items from right list
		/// </summary>
		protected System.Web.UI.WebControls.Button removeButton;
		/// <summary>
		/// Label for showing [Xx] filtered in an alowable place
		/// </summary>
		protected System.Web.UI.WebControls.Label leftFooter;
		/// <summary>
		/// Label for showing [Xx] filtered in an alowable place
		/// </summary>
		protected System.Web.UI.WebControls.Label rightFooter;

		/// <summary>
		/// Caption to display above ListSelector, can contain name
		/// of selected items.
		/// </summary>
		public string caption;

		/// <summary>
		/// This event is raised before client when clicking on Add button in
		/// left list selector
		/// </summary>
		public event buttonClick beforeAddClick;
		/// <summary>
		/// This event is raised after client adding selected items to right
		/// list selector
		/// </summary>
		public event buttonClick addClick;
		/// <summary>
		/// This event is raised before client when clicking on Remove button in
		/// right list selector
		/// </summary>
		public event buttonClick beforeRemoveClick;
		/// <summary>
		/// This event is raised after client removing selected items from right
		/// list selector
		/// </summary>
		public event buttonClick removeClick;

		/// <summary>
		/// Returns array of selected ids rows, selected in right list
		/// </summary>
		/// <returns></returns>
		public string[] getSelectedIds()
		{
			// selectedIds is filled only by loadList when setIds is true, that is, when the right
			// list is built from isSelected; until then it is empty.
			ArrayList ids = new ArrayList();
			foreach( string id in selectedIds.Keys )
			{
				ids.Add( id );
			}
			return (string []) ids.ToArray( typeof(string) );
		}

		/// <summary>
		/// Returns hash table of selected ids
		/// </summary>
		protected Hashtable selectedIds
		{
			get
			{
				return (Hashtable)( ViewState[ "selectedIds" ] ?? ( ViewState[ "selectedIds" ] = new Hashtable() ) );
			}
			set
			{
				ViewState[ "selectedIds" ] = value;
			}
		}

		protected string filterColumnTemplate_
		{
			get
			{
				try
				{
					// A missing ViewState entry reads as an empty template instead of failing.
					return ViewState[ "filterColumnTemplate_" ].ToString();
				}
				catch
				{
					return "";
				}
			}
			set
			{
				ViewState[ "filterColumnTemplate_" ] = value;
			}
		}
		protected string filterValue_
		{
			get
			{
				try
				{
					return ViewState[ "filterValue_" ].ToString();
				}
				catch
				{
					return "";
				}
			}
			set
			{
				ViewState[ "filterValue_" ] = value;
			}
		}
		protected bool filtered
		{
			get
			{
				try
				{
					return bool.Parse( ViewState[ "filtered" ].ToString() );
				}
				catch
				{
					return false;
				}
			}
			set
			{
				ViewState[ "filtered" ] = value;
			}
		}
		protected string uniqueIdColumn_
		{
			get
			{
				try
				{
					return ViewState[ "uniqueIdColumn_" ].ToString();
				}
				catch
				{
					// Fails until one of the loadData overloads that sets the column has run.
					throw new Exception( "uniqueIdColumn_ cannot be null" );
				}
			}
			set
			{
				ViewState[ "uniqueIdColumn_" ] = value;
			}
		}
		protected string textTemplate_
		{
			get
			{
				try
				{
					return ViewState[ "textTemplate_" ].ToString();
				}
				catch
				{
					throw new Exception( "textTemplate_ cannot be null" );
				}
			}
			set
			{
				ViewState[ "textTemplate_" ] = value;
			}
		}
		protected string sortColumns_
		{
			get
			{
				try
				{
					return ViewState[ "sortColumns_" ].ToString();
				}
				catch
				{
					return "";
				}
			}
			set
			{
				ViewState[ "sortColumns_" ] = value;
			}
		}
		public bool enabled
		{
			get
			{
				// Kept in Session under this control's UniqueID rather than in ViewState. It reads
				// as true until set.
				return Converter.toBool( Session[ UniqueID + ":Enabled" ], true );
			}
			set
			{
				lbLeft.Enabled = value;
				lbRight.Enabled = value;
				addButton.Enabled = value;
				removeButton.Enabled = value;
				Session[ UniqueID + ":Enabled" ] = value;
			}
		}
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			error.Text = "";
		}
		
		/// <summary>
		/// Sets filter to use by loadData(DataTable).
		/// Use "%s%" in filterColumntTemplate as variable, which filterValue should by
		/// replaced with.
		/// </summary>
		/// <seealso cref="loadData" />
		/// <param name="filterColumnTemplate">
		/// Expression used for tree result, replaces
		/// field values with templates.
		/// I.e. " {column_name} - {other_column_name}
		/// </param>
		/// <param name="filterValue">New value of filter expression</param>
		public virtual void setFilter( string filterColumnTemplate, string filterValue )
		{
			filterColumnTemplate_ = filterColumnTemplate ?? "";
			filterValue_ = filterValue ?? "";
			// Filtering is on only when the filter value is not empty; an empty value turns it
			// off.
			filtered = filterValue_ != "";
		}
		/// <summary>
		/// Loads data from <code>DataTable</code> object.
		/// isSelecetd = 0 for left list, 1 for right list.
		/// </summary>
		/// <param name="dataSource"></param>
		public void loadData( DataTable dataSource, bool keepOldSelected )
		{
			DataBind();
			if( keepOldSelected )
			{
				// Prepare arrays
				string[] escapedIds = Array.ConvertAll( getSelectedIds(), id => id.Replace( "'", "''" ) );
				// Ids are quoted and embedded quotes doubled, e.g. a and b'c become 'a', 'b''c'.
				// With no ids the list is null, which no row matches.
				string ids_string = escapedIds.Length == 0 ? "null" : "'"+String.Join( "', '", escapedIds )+"'";
				string selectorFilter = String.Format( " {0} not in ( {1} )", uniqueIdColumn_, ids_string );
				// setIds is false here, so the current selectedIds table stays as it is.
				loadList( dataSource, lbLeft, selectorFilter, leftFooter, false );
				selectorFilter = String.Format( " {0} in ( {1} )", uniqueIdColumn_, ids_string );
				loadList( dataSource, lbRight, selectorFilter, rightFooter, false );
			}
			else
			{
				loadList( dataSource, lbLeft, "isSelected = 0", leftFooter, false );
				// Only the right list rebuilds selectedIds, which then match the isSelected = 1
				// rows.
				loadList( dataSource, lbRight, "isSelected = 1", rightFooter, true );
			}
		}
		/// <summary>
		/// Loads data from <code>DataTable</code> object. This is the way for
		/// loading data into control.
		/// You must set the uniqueIdColumn and textTemplate to correctly process it.
		/// </summary>
		/// <seealso cref="setFilter" />
		/// <param name="dataSource"></param>
		/// <param name="uniqueIdColumn">Column name for uniquely identified item</param>
		/// <param name="textTemplate">Expression used for tree result, replaces
		/// field values with templates.
		/// I.e. " {column_name} - {other_column_name}</param>
		/// <param name="sortColumns">Columns to sort with.
		/// I.e. "column1 DESC, column2 ASC"</param>
		/// <param name="keepOldSelected">Should I keep items in the right list?</param>
		public void loadData( DataTable dataSource, string uniqueIdColumn, string textTemplate, string sortColumns, bool keepOldSelected )
		{
			uniqueIdColumn_ = uniqueIdColumn;
			textTemplate_ = textTemplate;
			sortColumns_ = sortColumns;
			loadData( dataSource, keepOldSelected );
		}
		/// <summary>
		/// Loads left or right list box or ListSelector with apropriate DataRows
		/// </summary>
		/// <param name="dataSource"></param>
		/// <param name="list"></param>
		/// <param name="selectorFilter"></param>
		/// <param name="footer"></param>
		private void loadList( DataTable dataSource, ListBox list, string selectorFilter, Label footer, bool setIds )
		{
			DataView view = dataSource.DefaultView;
			// This changes the table's shared DefaultView; each loadList call overwrites the sort
			// and the filter of the one before.
			view.Sort = sortColumns_;
			view.RowFilter = selectorFilter;
			// Counted before the text filter, so the footer total is the number of rows that pass
			// the row filter.
			int dataItemsCount = view.Count;
			int filteredCount = 0;

			Hashtable ht = new Hashtable();
			list.Items.Clear();

			for( int i = 0; i < view.Count; i++ )
			{
				// Prefix match, case-insensitive: the value "sm" keeps "Smith" and drops
				// "Blacksmith".
				if( filtered && !(DBTools.formatRowExpresion( view[i].Row, filterColumnTemplate_ ).ToLower().IndexOf( filterValue_.ToLower() ) == 0) )
					continue;
				filteredCount++;
				ListItem option = new ListItem();
				option.Value = view[i][uniqueIdColumn_].ToString();
				if( setIds )
				{
					// Hashtable.Add throws on a repeated id, so uniqueIdColumn must be unique
					// among the selected rows.
					ht.Add( option.Value, null );
				}
				option.Text = DBTools.formatRowExpresion( view[i].Row, textTemplate_ );
				list.Items.Add( option );
			}

			if( filtered )
			{
				// Example: 3 rows pass the text filter out of 10 rows that pass the row filter
				// gives "Filtered: 3 of 10".
				footer.Text = String.Format( "<BR>Filtered: {0} of {1}", filteredCount, dataItemsCount );
			}
			else
			{
				footer.Text = "";
			}
			if( setIds )
			{
				selectedIds = ht;
			}
		}
		/// <summary>
		/// Moves selected items from left list to right
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void addButton_Click(object sender, System.EventArgs e)
		{
			ListItem[] items = getSelectedItems( lbLeft );
			string[] ids = getItemsIds( items );
			bool isCanceled = false;
			if( beforeAddClick != null )
			{
				// A handler can set isCanceled to stop the move. Nothing in either list has
				// changed yet.
				beforeAddClick( ref isCanceled, ids );
			}
			if( !isCanceled )
			{
				foreach( ListItem li in items )
				{
					// Throws if the id is already in selectedIds.
					selectedIds.Add( li.Value, null );
					lbRight.Items.Add( li );
					// The same ListItem object moves across and keeps its Selected state.
					lbLeft.Items.Remove( li );
				}
				if( addClick != null )
				{
					// Runs after the move; whatever the handler sets in isCanceled has no effect.
					addClick( ref isCanceled, ids );
				}
			}
		}
		/// <summary>
		/// Moves items from right list to left
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void removeButton_Click(object sender, System.EventArgs e)
		{
			ListItem[] items = getSelectedItems( lbRight );
			string[] ids = getItemsIds( items );
			bool isCanceled = false;
			if( beforeRemoveClick != null )
			{
				beforeRemoveClick( ref isCanceled, ids );
			}
			if( ! isCanceled )
			{
				foreach( ListItem li in items )
				{
					// Remove does nothing if the id is absent.
					selectedIds.Remove( li.Value );
					lbLeft.Items.Add( li );
					lbRight.Items.Remove( li );
				}
				if( removeClick != null )
				{
					removeClick( ref isCanceled, ids );
				}
			}
		}
		/// <summary>
		/// Returns array selected ListItems of ListBox
		/// </summary>
		/// <param name="listBox"></param>
		/// <returns></returns>
		protected ListItem[] getSelectedItems( ListBox listBox )
		{
			ArrayList sel = new ArrayList();
			for(int i = 0; i < listBox.Items.Count; i++)
			{
				if( listBox.Items[i].Selected )
				{
					sel.Add( listBox.Items[i] );
				}
			}
			return (ListItem[]) sel.ToArray( typeof(ListItem) );
		}
		/// <summary>
		/// Returns ids arrau for ListItems
		/// </summary>
		/// <param name="listItems"></param>
		/// <returns></returns>
		protected String[] getItemsIds( params ListItem[] listItems )
		{
			ArrayList ids = new ArrayList();
			foreach( ListItem li in listItems )
			{
				ids.Add( li.Value );
			}
			return (string []) ids.ToArray( typeof(string) );
		}

		/// <summary>
		/// Event handler connection on init
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Event handler connection on init
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
