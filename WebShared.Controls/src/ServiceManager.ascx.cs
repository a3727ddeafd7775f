using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ServiceProcess;
using Shared.Service;

namespace WebShared.Controls
{
	/// <summary>
	/// Calls at before clicking on start, stop or restart button
	/// If <code>cancel</code> is set to true, start, stop or restart operation is aborted.
	/// </summary>
	/// <param name="cancel"></param>
	/// <param name="errorMessage"></param>
	public delegate void beforeButonClick( ref bool cancel, ref string errorMessage );
	/// <summary>
	/// Controls Windows Service
	/// <code>
	/// To Initialize this service place following code into
	/// Page.OnLoad event handler in your .aspx code.
	/// <BR>
	/// using WebShared.Controls;
	/// <BR>
	/// serviceManager.init( "PAPerf32", new TimeSpan(0,0,10) );
	/// </code>
	/// You must define what service to control and how much time to wait for 
	/// timeOut exception on any tried operation.
	/// </summary>
	/// <seealso cref="init" />
	public abstract class ServiceManager : System.Web.UI.UserControl
	{
		/// <summary>
		/// Start button control.
		/// </summary>
		protected System.Web.UI.WebControls.Button ctlStart;
		/// <summary>
		/// Stop button control.
		/// </summary>
		protected System.Web.UI.WebControls.Button ctlStop;
		/// <summary>
		/// Refresh button control.
		/// </summary>
		protected System.Web.UI.WebControls.Button ctlRefresh;
		/// <summary>
		/// Restart button control.
		/// </summary>
		protected System.Web.UI.WebControls.Button ctlRestart;
		/// <summary>
		/// Label holding service status text, i.e. "Running", "Stopped", etc.
		/// </summary>
		protected System.Web.UI.WebControls.Label ctlServiceStatus;
		/// <summary>
		/// Label holding last error message.
		/// </summary>
		protected System.Web.UI.WebControls.Label serviceError;
		/// <summary>
		/// ServiceController object for manipulation with associated with this
		/// user control service.
		/// </summary>
		protected ServiceControllerEx controller;
		/// <summary>
		/// Get or sets name of service to control.
		/// This property is stored in ViewState,
		/// </summary>
		private string serviceName_
		{	
			get
			{
				// Empty until init has run, which must happen before Load on each request.
				if( ViewState[ "serviceName_" ] != null )
				{
					return ViewState[ "serviceName_" ].ToString();
				}
				throw new Exception( "Please call init() for ServiceManager" );
			}
			set
			{
				ViewState[ "serviceName_" ] = value;
			}
		}
		/// <summary>
		/// Number of seconds to wait for service processing timeout error.
		/// </summary>
		private TimeSpan serviceOperationsTimeout_
		{
			get
			{
				if( ViewState[ "serviceOperationsTimeout_" ] != null )
				{
					// Kept in ViewState as a seconds string and read back with its fraction, e.g.
					// 10 seconds is stored as "10" and half a second as "0.5".
					return TimeSpan.FromSeconds( double.Parse( ViewState[ "serviceOperationsTimeout_" ].ToString() ) );
				}
				throw new Exception( "Please call init() for ServiceManager" );
			}
			set
			{
				// init stores the timeout through this setter.
				ViewState[ "serviceOperationsTimeout_" ] = value.TotalSeconds.ToString();
			}
		}
		/// <summary>
		/// Event called when starting the service
		/// <code>
		/// Cancel=false - Event handling is aborted, operation started.
		/// Cancel=true - Event handling is aborted, and handler determine
		/// what to do next. Use the errorMessage in additinal form of field
		/// to inform user about error occuring.
		/// </code>
		/// </summary>
		public event beforeButonClick beforeStart;
		/// <summary>
		/// Event called when stopping the service
		/// <code>
		/// Cancel=false - Event handling is aborted, operation started.
		/// Cancel=true - Event handling is aborted, and handler determine
		/// what to do next. Use the errorMessage in additinal form of field
		/// to inform user about error occuring.
		/// </code>
		/// </summary>
		public event beforeButonClick beforeStop;
		/// <summary>
		/// Event called when restarting the service
		/// <code>
		/// Cancel=false - Event handling is aborted, operation started.
		/// Cancel=true - Event handling is aborted, and handler determine
		/// what to do next. Use the errorMessage in additinal form of field
		/// to inform user about error occuring.
		/// </code>
		/// </summary>
		public event beforeButonClick beforeRestart;
		
		/// <summary>
		/// Page_Load event handler. Intitializes ServiceController object for
		/// block serviceName_ property.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if( serviceName_==null )
			{
				throw new Exception("Control is not properly initialized");
			}
			// A new controller is made on every request, so no status is carried over from the
			// previous request.
			controller = new ServiceControllerEx( serviceName_ ); 
			serviceError.Text = "";
			if( !IsPostBack )
			{

				// On postback the click handlers call bindControls after acting, so it is not
				// called here.
				bindControls();
			}
		}
		/// <summary>
		/// Initializes the service controls. You must call this method in
		/// Page.Load event handler or before using this controls.
		/// </summary>
		/// <param name="serviceName">Name of service to control.</param>
		/// <param name="serviceOperationsTimeout">Timeout period. If time is
		/// over raises an exception.
		/// </param>
		public void init( string serviceName, TimeSpan serviceOperationsTimeout )
		{
			serviceName_ = serviceName;
			serviceOperationsTimeout_ = serviceOperationsTimeout;
		}
		/// <summary>
		/// Binds the controls to display current service status and determine
		/// curren operations users can take. This method now does ot participate in
		/// raising various events.
		/// </summary>
		public void bindControls()
		{
			bool isStartEnabled = false;
			bool isStopEnabled = false;
			
			// Start is enabled only in Stopped and Stop only in Running; pending states leave both
			// disabled. Restart is never changed here.
			if( controller.status() == ServiceControllerStatus.Stopped )
			{
				isStartEnabled = true;
			}
			if( controller.status() == ServiceControllerStatus.Running )
			{
				isStopEnabled = true;
			}
			ctlStart.Enabled = isStartEnabled;
			ctlStop.Enabled = isStopEnabled;
			ctlServiceStatus.Text = controller.getServiceStatus();
		}
		/// <summary>
		/// ctlStart event handler. Calls beforeStart events and if event
		/// is not canceled starts the service.
		/// To determine name of service object refer to associated serviceName_ property.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <seealso cref="serviceName_"/>
		/// <seealso cref="beforeStart"/>
		protected void ctlStart_Click( object sender, EventArgs args )
		{
			bool cancel = false;
			string errorMessage = "";
			if( beforeStart != null )
			{
				// The handler may cancel and supply the message shown in its place.
				beforeStart( ref cancel, ref errorMessage );
			}
			if( !cancel )
			{
				try
				{
					controller.startService( serviceOperationsTimeout_ );
				}
				catch( Exception ex )
				{
					// The error is shown, and the status is still rebound so the label shows the
					// service's actual state.
					serviceError.Text = ex.Message;
				}
				bindControls();
			}
			else
			{
				// When cancelled, the buttons and the status are not rebound.
				serviceError.Text = errorMessage;
			}
		}
		/// <summary>
		/// ctlStop event handler. Calls beforeStop events and if event
		/// is not canceled stops the service.
		/// To determine name of service object refer to associated serviceName_ property.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <seealso cref="serviceName_"/>
		/// <seealso cref="beforeStop"/>
		protected void ctlStop_Click( object sender, EventArgs args )
		{
			bool cancel = false;
			string errorMessage = "";
			if( beforeStop != null )
			{
				beforeStop( ref cancel, ref errorMessage );
			}
			if( !cancel )
			{
				try
				{
					controller.stopService( serviceOperationsTimeout_ );
				}
				catch( Exception ex )
				{
					serviceError.Text = ex.Message;
				}
				bindControls();
			}
			else
			{
				serviceError.Text = errorMessage;
			}
		}
		/// <summary>
		/// ctlRestart event handler. Calls beforeRestart events and if event
		/// is not canceled restarts the service.
		/// To determine name of service object refer to associated serviceName_ property.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <seealso cref="serviceName_"/>
		/// <seealso cref="beforeRestart"/>
		protected void ctlRestart_Click( object sender, EventArgs args )
		{
			bool cancel = false;
			string errorMessage = "";
			if( beforeRestart != null )
			{
				beforeRestart( ref cancel, ref errorMessage );
			}
			if( !cancel )
			{
				try
				{
					// Uses the same timeout as start and stop.
					controller.restartService( serviceOperationsTimeout_ );
				}
				catch( Exception ex )
				{
					serviceError.Text = ex.Message;
				}
				bindControls();
			}
			else
			{
				serviceError.Text = errorMessage;
			}
		}
		/// <summary>
		/// ctlRefresh event handler. Just rebinds controls
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <seealso cref="bindControls"/>
		protected void ctlRefresh_Click( object sender, EventArgs args )
		{
			// Only reads the status again; no service operation is run.
			bindControls();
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
