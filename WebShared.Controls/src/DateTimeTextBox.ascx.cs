using System;
using System.Collections;
using System.Data.SqlTypes;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Shared;

namespace WebShared.Controls
{
	/// <summary>
	/// User Control for input of date and time values. 
	/// It stores SQL DateTime format in internal property.
	/// </summary>
	public class DateTimeTextBox : System.Web.UI.UserControl
	{
		protected SqlDateTime value_;
		/// <summary>
		/// input type=text HTML control for parsing raw input from client
		/// </summary>
		protected HtmlInputText ctlDate;
		/// <summary>
		/// Holds sample of date-time input formats
		/// </summary>
		protected Label sample;

		/// <summary>
		/// Holds date-time format pattern.
		/// </summary>
		protected string dateTimePattern;
		/// <summary>
		/// Holds date-time format pattern used for formated view.
		/// Displays in Date/Time textBox.
		/// </summary>
		protected string dateTimePatternForDisplay;
		/// <summary>
		/// Holds current type used for displays date/time/ate&amp;Time.
		/// </summary>
		protected string controlType;
		
		/// <summary>
		/// Sql DateTime value formatted from input.
		/// </summary>
		public object DbValue
		{
			get
			{
				// Reads the raw text box on every call, not value_, so a value set in code is not
				// returned until the page posts back.
				return DateTimeTools.parseDateTime( ctlDate.Value );
			}
			set
			{
				// Kept only for the first render; bindControls reads it on the initial request.
				value_ = Converter.toSqlDateTime( value );
			}
		}
		/// <summary>
		/// Initializes component
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if( !IsPostBack )
			{
				// Attributes put on the user control are copied to the inner input once. Later
				// requests rely on ViewState to keep them.
				IEnumerator enumerator = this.Attributes.Keys.GetEnumerator();
				while(enumerator.MoveNext())
				{
					string attr = (string)enumerator.Current;
					ctlDate.Attributes[attr] = Attributes[attr];
				}
			}
			// Runs on every request because the pattern fields are plain fields and are not kept
			// between requests.
			useControlType();

			if( !IsPostBack )
			{
				bindControls();
			}
		}

		/// <summary>
		/// Select apropriate configuration by control type
		/// </summary>
		private void useControlType()
		{
			controlType = Attributes["controlType"];
			switch( controlType )
			{
				case "dateOnly":
					dateTimePattern = "MM/dd/yy";
					dateTimePatternForDisplay = "mm/dd/yy";
					sample.Text = "I.e. 11/25/2003";
					break;
				case "timeOnly":
					dateTimePattern = "HH:mm";
					dateTimePatternForDisplay = "hh:mm";
					sample.Text = "I.e. 15:20";
					break;
				case "dateTime":
					dateTimePattern = "MM/dd/yy HH:mm";
					dateTimePatternForDisplay = "mm/dd/yy hh:mm";
					sample.Text = "I.e. 11/25/2003 15:20";
					break;
				default:
					// A missing or misspelled controlType attribute stops the page rather than
					// falling back to a default.
					throw new Exception("Unknown DateTimeTextBox controlType used");
			}
			// The script gets both the control type and the lower-case display pattern, so the two
			// must stay in step.
			ctlDate.Attributes.Add("onkeydown", "date_onkeydown( '"+controlType+"', '"+dateTimePatternForDisplay+"' );"); 
		}

		/// <summary>
		/// Initializes the UserControl with SQL DateTime value of DbValue
		/// </summary>
		private void bindControls()
		{
			if( value_.IsNull )
			{
				// An empty value shows the display pattern itself as placeholder text, e.g.
				// "mm/dd/yy".
				ctlDate.Value = dateTimePatternForDisplay;
			}
			else
			{
				ctlDate.Value = DateTimeTools.formatDate(value_, dateTimePattern);
			}
		}

		/// <summary>
		/// Validation handler for parsing date time input
		/// </summary>
		/// <param name="source"></param>
		/// <param name="args"></param>
		protected void serverValidation( object source, ServerValidateEventArgs args )
		{
			// Input is required unless the attribute is exactly "no", in any case. A missing
			// attribute counts as required.
			if( (Attributes["required"]??"").ToLower() != "no" && DbValue==DBNull.Value )
			{
				args.IsValid = false;
				return;
			}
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
