// Stand-in for ComponentArt.Web.UI: tab strip and pages, upload, and the containers that render their children.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
	/// <summary>
	/// Tab links; the postback argument is the tab's index, which selects the same page view of the
	/// MultiPage named by MultiPageId.
	/// </summary>
	[ParseChildren(true)]
	public class TabStrip : WebControl, IPostBackEventHandler
	{
		private List<TabStripTab> tabs = new List<TabStripTab>();

		public TabStrip() : base(HtmlTextWriterTag.Div)
		{
		}

		public string MultiPageId { get; set; }
		public int SelectedIndex { get { return (int)(ViewState["SelectedIndex"] ?? 0); } set { ViewState["SelectedIndex"] = value; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public List<TabStripTab> Tabs { get { return tabs; } }

		public void RaisePostBackEvent(string argument)
		{
			SelectedIndex = int.Parse(argument);
			MultiPage multiPage = NamingContainer.FindControl(MultiPageId ?? "") as MultiPage;
			if (multiPage != null)
			{
				multiPage.SelectedIndex = SelectedIndex;
			}
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			for (int i = 0; i < tabs.Count; i++)
			{
				if (i == SelectedIndex)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.B);
				}
				else
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString()));
					writer.RenderBeginTag(HtmlTextWriterTag.A);
				}
				writer.WriteEncodedText(tabs[i].Text ?? "");
				writer.RenderEndTag();
				writer.Write(" ");
			}
		}
	}

	public class TabStripTab
	{
		public string Text { get; set; }
	}

	/// <summary>
	/// Holds page views; all are rendered (so their fields post back) and all but the selected one are hidden.
	/// </summary>
	[ParseChildren(false)]
	public class MultiPage : WebControl
	{
		public MultiPage() : base(HtmlTextWriterTag.Div)
		{
		}

		public int SelectedIndex { get { return (int)(ViewState["SelectedIndex"] ?? 0); } set { ViewState["SelectedIndex"] = value; } }

		internal bool isSelected(PageView pageView)
		{
			int index = 0;
			foreach (Control control in Controls)
			{
				if (control == pageView)
				{
					return index == SelectedIndex;
				}
				if (control is PageView)
				{
					index++;
				}
			}
			return false;
		}
	}

	[ParseChildren(false)]
	public class PageView : WebControl
	{
		public PageView() : base(HtmlTextWriterTag.Div)
		{
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			if (Parent is MultiPage && !((MultiPage)Parent).isSelected(this))
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
		}
	}

	/// <summary>
	/// A file field and an Upload button; the posted file is saved under its own name in
	/// DestinationFolder when its extension is one of AllowedFileExtensions (comma separated).
	/// The file field is named UniqueID$file, the button UniqueID.
	/// </summary>
	[ParseChildren(false)]
	public class Upload : WebControl, IPostBackEventHandler
	{
		public Upload() : base(HtmlTextWriterTag.Div)
		{
		}

		public string TempFileFolder { get; set; }
		public string DestinationFolder { get; set; }
		public string AllowedFileExtensions { get; set; }

		public void RaisePostBackEvent(string argument)
		{
			HttpPostedFile file = Page.Request.Files[UniqueID + "$file"];
			if (file != null && file.ContentLength > 0)
			{
				string name = Path.GetFileName(file.FileName);
				if (Array.IndexOf(AllowedFileExtensions.ToLower().Split(','), Path.GetExtension(name).TrimStart('.').ToLower()) >= 0)
				{
					file.SaveAs(Path.Combine(DestinationFolder, name));
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			Page.Form.Enctype = "multipart/form-data";
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write("<input type=\"file\" name=\"" + UniqueID + "$file\" /><input type=\"submit\" name=\"" + UniqueID + "\" value=\"Upload\" />");
			base.RenderContents(writer);
		}
	}

	/// <summary>
	/// A client-side template; it is shown only by the control that uses it, so it renders nothing.
	/// </summary>
	public class ClientTemplate : Control
	{
		protected override void Render(HtmlTextWriter writer)
		{
		}
	}

	[ParseChildren(false)]
	public class Menu : WebControl
	{
		public Menu() : base(HtmlTextWriterTag.Div)
		{
		}
	}

	[ParseChildren(false)]
	public class NavigationCustomTemplate : WebControl
	{
		public NavigationCustomTemplate() : base(HtmlTextWriterTag.Div)
		{
		}
	}

	[ParseChildren(false)]
	public class ToolBar : WebControl
	{
		public ToolBar() : base(HtmlTextWriterTag.Div)
		{
		}
	}

	[ParseChildren(false)]
	public class Dialog : WebControl
	{
		public Dialog() : base(HtmlTextWriterTag.Div)
		{
		}
	}
}
