/*
 * Shows whether the Beyond TV services are running and lets the user start, stop or terminate
 * them. The page derives from Page rather than WebAdminBasePage, whose two-argument OnInit
 * redirects here when the services are not running, so this page can load in any service state.
 * Page_Load creates the service manager and adds the header before any button handler runs. Every
 * handler re-reads the state through RefreshState after acting.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

using PVSConfigServiceLib;
using BTVGuideUpdateManagerSingleton;
using BTVTaskListProcessorLib;

using PVSCOMBaseLib;
using PVSDXBaseLib;
using PVSSchedulerLib;
using BTVTaskListProcessorServiceLib;
using PVSSchedulerServiceLib;
using PVSWORKERDXLib;

using BTVTaskLib;
using BTVGuideUpdateManagerLib;
using BTVServiceManager;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	/// Summary description for AppManagement.
	/// </summary>
	public class AppManagement : System.Web.UI.Page
	{

		protected System.Web.UI.HtmlControls.HtmlGenericControl _body;
		protected System.Web.UI.WebControls.Literal Literal1;
		protected System.Web.UI.WebControls.Button ButtonStartup;
		protected System.Web.UI.WebControls.Button ButtonShutdown;
		protected System.Web.UI.WebControls.Button ButtonTerminate;
		protected System.Web.UI.WebControls.Button btnRefresh;
		
		private BTVServiceManager		    _btvmanager;

		private void Page_Load(object sender, System.EventArgs e)
		{
			_btvmanager = new BTVServiceManager();
            // Matches the ignored-service list that WebAdminBasePage sets on its own manager.
            _btvmanager.IgnoredServices = new string[]{ "BTVWebServer" };
			
			// Set decent background color
			_body.Attributes["bgcolor"] = "#6376D6";
			this.Controls.AddAt( 0, LoadControl( "controls/WebAdminHeader.ascx" ) );

			//finally close the layout table...
			_body.Controls.Add( new LiteralControl("</div>") );

			// A postback from any button also passes through here, so the state is refreshed once
			// before the click handler runs and again after it.
			RefreshState();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ButtonStartup.Click += new System.EventHandler(this.ButtonStartup_Click);
			this.ButtonShutdown.Click += new System.EventHandler(this.ButtonShutdown_Click);
			this.ButtonTerminate.Click += new System.EventHandler(this.ButtonTerminate_Click);
			this.Load += new System.EventHandler(this.Page_Load);
        }
		#endregion

		private void ButtonStartup_Click(object sender, System.EventArgs e)
		{
			// RefreshState follows the call so the message and buttons reflect the state after
			// Startup returns.
			_btvmanager.Startup();
			RefreshState();
		}

		private void ButtonShutdown_Click(object sender, System.EventArgs e)
		{
			_btvmanager.Shutdown();
			RefreshState();
		}

		private void ButtonTerminate_Click(object sender, System.EventArgs e)
		{
			_btvmanager.Terminate();
			RefreshState();
		}

		private void RefreshState()
		{
			// These defaults describe the inconsistent case, with only Terminate enabled; any
			// state other than Running or NotRunning keeps them.
			Literal1.Text = "Some portions of Beyond TV 3 appear to be running in an inconsistent state and need to be cleaned up.";
			ButtonStartup.Enabled = false;
			ButtonShutdown.Enabled = false;
			ButtonTerminate.Enabled = true;
			// Running allows Shutdown and Terminate; NotRunning allows only Startup.
			if(_btvmanager.State == BTVServiceState.BTVServiceState_Running)
			{
				Literal1.Text = "Beyond TV 3 is running normally.";
				ButtonStartup.Enabled = false;
				ButtonShutdown.Enabled = true;
				ButtonTerminate.Enabled = true;
			}
			else if (_btvmanager.State == BTVServiceState.BTVServiceState_NotRunning)
			{
				Literal1.Text = "Beyond TV 3 is not currently running.";
				ButtonStartup.Enabled = true;
				ButtonShutdown.Enabled = false;
				ButtonTerminate.Enabled = false;
			}
		}
	}
}
