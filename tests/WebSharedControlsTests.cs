using System;
using System.Data;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The WebShared.Controls controls on their example page, each step posted back as a browser posts the form;
	/// the list selector's loads also in-process, as a page's code calls them.
	/// </summary>
	public class WebSharedControlsTests
	{
		// The example is a web application of its own next to the site's.
		const string Page = "../WebSharedControls/Example/Default.aspx";

		/// <summary>
		/// Posts the form of page: its hidden fields, then fields given as name, value, name, value, ...
		/// </summary>
		static string postBack(string page, params string[] fields)
		{
			StringBuilder body = new StringBuilder();
			foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
			{
				body.Append(hidden.Groups[1].Value + "=" + Uri.EscapeDataString(WebUtility.HtmlDecode(hidden.Groups[2].Value)) + "&");
			}
			for (int i = 0; i < fields.Length; i += 2)
			{
				body.Append(Uri.EscapeDataString(fields[i]) + "=" + Uri.EscapeDataString(fields[i + 1]) + "&");
			}
			using (WebClient client = new WebClient())
			{
				client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
				return client.UploadString(Site.BaseUrl + Page, body.ToString());
			}
		}

		static string options(string page, string list)
		{
			return Regex.Match(page, "id=\"" + list + "\">(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
		}

		[Fact]
		public void ListSelectorMovesItemsAndRaisesAddAndRemoveWithTheirIds()
		{
			string page = postBack(Site.get(Page), "colors$lbLeft", "1", "colors$lbLeft", "4", "colors$addButton", "Add >");
			Assert.Contains("<span id=\"events\">Added: 1,4</span>", page);
			Assert.Contains("value=\"1\"", options(page, "colors_lbRight"));
			Assert.Contains("value=\"4\"", options(page, "colors_lbRight"));
			Assert.DoesNotContain("value=\"1\"", options(page, "colors_lbLeft"));

			page = postBack(page, "colors$lbRight", "3", "colors$removeButton", "< Remove");
			Assert.Contains("<span id=\"events\">Removed: 3</span>", page);
			Assert.Contains("value=\"3\"", options(page, "colors_lbLeft"));
			Assert.DoesNotContain("value=\"3\"", options(page, "colors_lbRight"));
		}

		/// <summary>
		/// A list selector with the lists and footers that its .ascx makes.
		/// </summary>
		class ColorSelector : WebShared.Controls.ListSelector
		{
			public ColorSelector()
			{
				lbLeft = new ListBox();
				lbRight = new ListBox();
				leftFooter = new Label();
				rightFooter = new Label();
			}

			/// <summary>
			/// Selects id in the left list and clicks Add.
			/// </summary>
			public void add(string id)
			{
				lbLeft.Items.FindByValue(id).Selected = true;
				addButton_Click(addButton, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The example page's colours, none of them selected, with ids of the type given.
		/// </summary>
		static DataTable colors(Type id)
		{
			DataTable table = new DataTable();
			table.Columns.Add("id", id);
			table.Columns.Add("name");
			table.Columns.Add("isSelected", typeof(int));
			table.Rows.Add(1, "Red", 0);
			table.Rows.Add(2, "Green", 0);
			table.Rows.Add(3, "Blue", 0);
			return table;
		}

		[Fact]
		public void ListSelectorFirstLoadedKeepingTheSelectionStartsWithNoneAndAdds()
		{
			ColorSelector selector = new ColorSelector();
			selector.loadData(colors(typeof(string)), "id", "{name}", "name", true);
			Assert.Equal(3, selector.lbLeft.Items.Count);
			Assert.Equal(0, selector.lbRight.Items.Count);

			selector.add("2");
			Assert.Equal(new[] { "2" }, selector.getSelectedIds());
			Assert.Equal("Green", selector.lbRight.Items[0].Text);
		}

		[Fact]
		public void ListSelectorKeepsAnEmptySelectionOverNumericIds()
		{
			ColorSelector selector = new ColorSelector();
			DataTable table = colors(typeof(int));
			selector.loadData(table, "id", "{name}", "name", false);
			selector.setFilter("{name}", "g");
			selector.loadData(table, true);
			Assert.Equal("Green", selector.lbLeft.Items[0].Text);
			Assert.Equal(1, selector.lbLeft.Items.Count);
			Assert.Equal(0, selector.lbRight.Items.Count);
		}

		[Fact]
		public void DateBoxRefusesAnInvalidDateAndKeepsAValidOne()
		{
			string page = Site.get(Page);
			Assert.Contains("value=\"mm/dd/yy\"", page);

			string refused = postBack(page, "date$ctlDate", "13/45/03", "save", "Save");
			Assert.Contains("Please enter a valid value.", refused);
			Assert.DoesNotContain("Saved:", refused);

			string kept = postBack(page, "date$ctlDate", "11/25/03", "save", "Save");
			Assert.DoesNotContain("Please enter a valid value.", kept);
			Assert.Contains("Saved: 11/25/2003", kept);
			Assert.Contains("value=\"11/25/03\"", kept);
		}

		[Fact]
		public void ServiceManagerShowsItsErrorWhereNoServiceCanBeControlled()
		{
			// What Mono's ServiceController says on Linux, where it controls no service.
			const string error = "The method or operation is not implemented.";
			string page = Site.get(Page);
			Assert.Contains("<span id=\"services_ctlServiceStatus\">" + error + "</span>", page);

			page = postBack(page, "services$ctlStart", "Start");
			Assert.Contains("<span id=\"services_serviceError\" style=\"color:Red;\">" + error + "</span>", page);
		}
	}
}
