using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The 008 controls on their example page, each step posted back as a browser posts the form.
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
