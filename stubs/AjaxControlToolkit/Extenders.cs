// Stand-in for AjaxControlToolkit: the extenders add client-side effects only, so they render nothing.
using System.Web.UI;

namespace AjaxControlToolkit
{
	/// <summary>
	/// Rounds the corners of its target control in the browser.
	/// </summary>
	public class RoundedCornersExtender : Control
	{
		public string TargetControlID { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}

	/// <summary>
	/// Animates its target UpdatePanel while it updates.
	/// </summary>
	public class UpdatePanelAnimationExtender : Control
	{
		public string TargetControlID { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}
}
