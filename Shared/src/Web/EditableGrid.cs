using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Shared.Web
{
	/// <summary>
	/// A DataGrid whose rows are edited in place through its edit, update and cancel commands.
	/// </summary>
	public class EditableGrid : DataGrid
	{
	}

	public class UI
	{
		/// <summary>
		/// The first control of the given type below the parent, searched depth first; null when
		/// there is none.
		/// </summary>
		public static Control getFirstChildByType(Control parent, Type type)
		{
			foreach (Control child in parent.Controls)
			{
				if (type.IsInstanceOfType(child))
				{
					return child;
				}
				Control found = getFirstChildByType(child, type);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
