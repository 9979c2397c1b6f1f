/*
 * Base page that adds the shared header and sidebar to admin pages and turns away non-local
 * browsers when remote web access is off. Pages that pass a title image call the two-argument
 * OnInit. It first redirects to AppManagement.aspx when the services are not running, then checks
 * remote access and sets the sidebar's title and license images. It places the header at position
 * 0 of the page and the sidebar at position 1 of _body. On their full path, both OnInit versions
 * call Page.OnInit and then append a closing div to _body. The remaining helpers select list items
 * and report the service state.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

using DShowNET;
using PVSLibrary;
using BTVServiceManager;
using PVSConfigServiceLib;
using BTVGuideUpdateManagerSingleton;
using BTVTaskListProcessorLib;

using PVSCOMBaseLib;
using PVSDXBaseLib;
using PVSSchedulerLib;

using BTVTaskListProcessorServiceLib;
using PVSRecordingEngineLib; 
using PVSSchedulerServiceLib; 
using PVSWORKERDXLib;

using BTVTaskLib;
using BTVGuideUpdateManagerLib;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	/// Summary description for WebAdminBasePage.
	/// </summary>
	public class WebAdminBasePage : System.Web.UI.Page
	{
		//dims
		protected static bool _ConfigInitialized = false;
		protected bool		  _isLocal = true;

		//controls
		protected System.Web.UI.HtmlControls.HtmlGenericControl _body;
		
		//objects
		protected BTVServiceManager _manager;

		//methods
		protected override void OnInit(EventArgs e)
		{
			int remoteEnabled = 0;

			PVSConfigSingletonClass configCopy = new PVSConfigSingletonClass();
			configCopy.GetFeatureAsBOOL("AllowRemoteWebAccess", ref remoteEnabled);
			// Access is refused only when the flag reads 0 and the request is not local; local
			// requests always pass.
			if(remoteEnabled == 0 && !IsLocalIP())
			{
				// show disabled warning & stop.
				Response.Redirect( WebAdminHelper.LEARNMORE_URL );
				return;
			}

			_manager = new BTVServiceManager();
			// Set decent background color
			_body.Attributes["bgcolor"] = "#6376D6";
			// Index 0 puts the header ahead of every other control of the page.
			this.Controls.AddAt( 0, LoadControl( "controls\\WebAdminHeader.ascx" ) );

			// instantiate and setup and add the sidebar control
			WebAdminSidebar sidebar = (WebAdminSidebar)this.LoadControl("controls\\WebAdminSidebar.ascx");
			PVSConfigSingletonClass config = new PVSConfigSingletonClass();
			
			if( !_ConfigInitialized )
			{
				_ConfigInitialized = true;
			}
			
			sidebar.Config = config;
			this._body.Controls.AddAt( 1, sidebar );


			base.OnInit(e);

			//finally close the layout table...
			_body.Controls.Add( new LiteralControl("</div>") );


		}

		//methods
		protected void OnInit(EventArgs e, string PageTitleImageSrc)
		{
            // Derived pages call this overload from their own OnInit instead of base.OnInit, so
            // the single-argument override above does not run for them. The base.OnInit call below
            // goes straight to Page.OnInit.
            _manager = new BTVServiceManager();
            _manager.IgnoredServices = new string[]{ "BTVWebServer" };
            
			// Set decent background color
			_body.Attributes["bgcolor"] = "#6376D6";
			this.Controls.AddAt( 0, LoadControl( "controls\\WebAdminHeader.ascx" ) );
			
			// The service check comes before the remote-access check, so a stopped service
			// redirects every visitor to AppManagement.aspx whatever their address.
			if(_manager.State != BTVServiceState.BTVServiceState_Running)
			{
				// Clear placeholder table & inform that its not running & stop
				_body.Controls.Clear();
				if (_manager.State == BTVServiceState.BTVServiceState_NotRunning)
                    Response.Redirect("/AppManagement.aspx");
				else
					Response.Redirect( "/AppManagement.aspx" );

				_body.Controls.Add( new LiteralControl("</div>") );
				return;
			}

			int remoteEnabled = 0;
			IPVSFeatureManager featurecopy;
			PVSConfigSingletonClass configCopy = new PVSConfigSingletonClass();
			configCopy.GetFeatureAsBOOL("AllowRemoteWebAccess", ref remoteEnabled);
			if(remoteEnabled == 0 && !IsLocalIP())
			{
				// show disabled warning & stop.
				Response.Redirect( WebAdminHelper.LEARNMORE_URL );
				return;
			}

			// instantiate and setup and add the sidebar control
			WebAdminSidebar sidebar = (WebAdminSidebar)this.LoadControl("controls\\WebAdminSidebar.ascx");
			sidebar.PageTitleImageSrc = PageTitleImageSrc;
			string status = null;
			featurecopy = new PVSConfigSingletonClass();
			featurecopy.GetFeature("Status", ref status);
			// Status is compared with the enum name "Paid"; any other value, including null, shows
			// the trial header.
			if(status == WebAdminHelper.LicenseMode.Paid.ToString())
				sidebar.LicenseModeImageSrc = WebAdminImageHeaders.RegisteredImageHeader;
			else
				sidebar.LicenseModeImageSrc = WebAdminImageHeaders.TrialImageHeader;

			if(this.IsRunning())
			{
				PVSConfigSingletonClass config = new PVSConfigSingletonClass();
				sidebar.Config = config;
			}

			this._body.Controls.AddAt( 1, sidebar );

			base.OnInit(e);

			//finally close the layout table...
			_body.Controls.Add( new LiteralControl("</div>") );
		}

		/// <summary>
		/// Requires _manager, which only the OnInit overloads create.
		/// </summary>
		protected bool IsRunning()
		{
			if(_manager.State != BTVServiceState.BTVServiceState_Running)
			{
				return false;
			}
			return true;
		}

		protected bool SetCheckedByText( RadioButtonList list, string checkText )
		{
			// Selection goes through the found item's Value, so when values repeat, the first item
			// carrying that value is chosen. A text that is not found returns false and leaves the
			// selection as it was.
			ListItem item = list.Items.FindByText(checkText);
			if( item != null )
			{
				list.SelectedValue = item.Value;
				return true;
			}
			return false;
		}
		protected bool SetCheckedByValue( RadioButtonList list, string checkValue )
		{
			ListItem item = list.Items.FindByValue(checkValue);
			if( item != null )
			{
				list.SelectedValue = item.Value;
				return true;
			}
			return false;
		}
		protected bool SetSelectedByText( ListBox list, string checkText )
		{
			ListItem item = list.Items.FindByText(checkText);
			if( item != null )
			{
				list.SelectedValue = item.Value;
				return true;
			}
			return false;
		}
		protected bool SetSelectedByValue( ListBox list, string checkValue )
		{
			ListItem item = list.Items.FindByValue(checkValue);
			if( item != null )
			{
				list.SelectedValue = item.Value;
				return true;
			}
			return false;
		}


		protected bool IsLocalIP()
		{
			return Request.UserHostAddress == "127.0.0.1" || Request.UserHostAddress.Equals( Request["LOCAL_ADDR"] );
		}

	}
}
