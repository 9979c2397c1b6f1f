/*
 * Fills the sidebar shown on admin pages: feature-dependent links, the logout link, upgrade and
 * registration links, and a one-line status of what the recorder is doing. Page_Load runs the
 * setup steps in a fixed order inside one catch-all, so an exception in any step skips the later
 * ones and leaves their controls as the markup defined them. The scheduler object created there is
 * used as scheduler, dispatcher and live TV manager through three interface casts, and
 * PopulateCurrentStatus reads all three to fill the protected status strings. Each feature check
 * creates its own configuration object rather than using the one passed in through Config.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using PVSCOMBaseLib;
using PVSConfigServiceLib;
using PVSSchedulerServiceLib;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	///		Summary description for WebAdminSidebar.
	/// </summary>
	/// 
	public class WebAdminSidebar : System.Web.UI.UserControl
	{
		private PVSConfigSingletonClass _config = null;

		protected string _aboutURL = "/About.aspx";
		protected string _appManagementURL = "/AppManagement.aspx";
		/// <summary>
		/// _channel, _date and _time are filled only when PopulateCurrentStatus finds an active or
		/// upcoming recording; otherwise they stay empty.
		/// </summary>
		protected string _channel = string.Empty;
		/// <summary>
		/// Read when the control is constructed, so it is the name of the server machine, not of
		/// the browsing client.
		/// </summary>
		protected string _computerName = System.Windows.Forms.SystemInformation.ComputerName;
		protected string _currentStatus = string.Empty;
		protected string _date = string.Empty;
		protected string _pagetitleImageSrc = string.Empty;
		protected string _licensemodeImageSrc = string.Empty;
        protected string _logURL = "/Log.aspx";
		protected string _tvURL = "/LiveTV.aspx";
		protected string _recNowURL = "/RecordNow.aspx";
        /// <summary>
        /// Set by SetUpgradeURL only when the upgrade links are shown.
        /// </summary>
        protected string _upgradeURL  = string.Empty;
        protected string _registerURL = string.Empty;
		protected string _time = string.Empty;
        protected string _messageText = string.Empty;

        protected HtmlAnchor ShowSqueezeButtonAnchor;
        protected HtmlAnchor ShowSqueezeTextAnchor;
        protected HtmlAnchor LogoutAnchor;
        protected HtmlAnchor UpgradeURLTextAnchor;
        protected HtmlAnchor UpgradeURLAnchor;
        protected HtmlAnchor RegisterKeyAnchor;
        protected HtmlAnchor RegisterKeyTextAnchor;
		protected HtmlAnchor ProgramGuideButtonAnchor;
		protected HtmlAnchor ProgramGuideAnchor;
		protected Label ProgramGuideLinkLabel;
		protected RolloverImageButton ProgramGuideImage;
		protected Label ShowSqueezeLinkLabel;
		protected RolloverImageButton ShowSqueezeImage;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
                // Runs before the scheduler is created, so its links are set even if scheduler
                // creation fails.
                SetShowSqueezeState();
                _scheduler = new PVSSchedulerSingletonClass();
                // Both casts ask the same scheduler object for another interface; a failing cast
                // throws InvalidCastException and skips the remaining steps.
                _dispatcher = (IPVSDispatcher) _scheduler;
                _liveTVManager = (IPVSLiveTVManager) _scheduler;
                PopulateCurrentStatus();
                SetLogoutState();
                SetUpgradeURL();
                SetProgramGuideState();
			} catch {}
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		//----------------------------------------------------------------------
        // Public interfaces 

		public PVSConfigSingletonClass Config
		{
			// Write-only; WebAdminBasePage passes the configuration object it created.
			set{ _config = value; }
		}
		public string PageTitleImageSrc
		{
			get{ return _pagetitleImageSrc;  }
			set{ _pagetitleImageSrc = value; }
		}
		public string LicenseModeImageSrc
		{
			get{ return _licensemodeImageSrc;  }
			set{ _licensemodeImageSrc = value; }
		}

        //----------------------------------------------------------------------
        // Event handler 

        protected void UserLogout(object sender, EventArgs e)
		{	
			// SignOut and Session.Clear come before the redirect because Response.Redirect ends
			// the response, and later lines would not run.
			System.Web.Security.FormsAuthentication.SignOut();
			Session.Clear();
			Response.Redirect("/Login.aspx");
		}

        //----------------------------------------------------------------------
        // Private methods 

        private void SetShowSqueezeState()
		{
			int mode = 0;
			IPVSFeatureManager featurecopy;

			try
			{ 
				featurecopy = new PVSConfigSingletonClass();
				featurecopy.GetFeatureAsBOOL("AllowRecompression", ref mode);
                // Any nonzero flag enables the link to the ShowSqueeze page, made relative with a
                // "..\\" prefix.
                if (Convert.ToBoolean(mode))
                {
                    //ready to squeeze
                    ShowSqueezeButtonAnchor.HRef = "..\\" + WebAdminLinks.ShowSqueeze;
                    ShowSqueezeTextAnchor.HRef = "..\\" + WebAdminLinks.ShowSqueeze;
                } 
                else 
				{

                    ShowSqueezeButtonAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze";
                    ShowSqueezeTextAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze";

					ShowSqueezeLinkLabel.ForeColor = Color.Gray;
					ShowSqueezeImage.Src = "images/xpimages/lft_icon_transfer.gif";
					ShowSqueezeImage.MouseOverSrc = "images/xpimages/lft_icon_transfer_over.gif";
					// The Src setter copies into MouseOutSrc only while it is empty, so
					// MouseOutSrc is assigned explicitly to replace any earlier value.
					ShowSqueezeImage.MouseOutSrc = ShowSqueezeImage.Src;

				}
			} 
			catch 
			{
                ShowSqueezeButtonAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze";
                ShowSqueezeTextAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze";

                ShowSqueezeLinkLabel.ForeColor = Color.Gray;
				// Only a failure to read the flag uses the "_disabled" image variants; a flag that
				// is simply off keeps the plain icons above.
				ShowSqueezeImage.Src = "images/xpimages/lft_icon_transfer_disabled.gif";
				ShowSqueezeImage.MouseOverSrc = "images/xpimages/lft_icon_transfer_over_disabled.gif";
				ShowSqueezeImage.MouseOutSrc = ShowSqueezeImage.Src;

			}
		}
	
		private void SetProgramGuideState()
		{
			int mode = 0;
			IPVSFeatureManager featurecopy;

			try
			{ 
				featurecopy = new PVSConfigSingletonClass();
				featurecopy.GetFeatureAsBOOL("ShowRalnoviaDotNetWebAdminUI", ref mode);
				// Follows the same pattern as ShowSqueeze, except that the failure branch below
				// uses the same images as the off branch.
				if (Convert.ToBoolean(mode))
				{
                    ProgramGuideButtonAnchor.HRef = "..\\" + WebAdminLinks.ProgramGuide;
                    ProgramGuideAnchor.HRef = "..\\" + WebAdminLinks.ProgramGuide;
				} 
				else
				{
                    ProgramGuideButtonAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ProgramGuide";
                    ProgramGuideAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ProgramGuide";

					ProgramGuideLinkLabel.ForeColor = Color.Gray;
					ProgramGuideImage.Src = "images/xpimages/lft_icon_guide.gif";
					ProgramGuideImage.MouseOverSrc = "images/xpimages/lft_icon_guide_over.gif";
					ProgramGuideImage.MouseOutSrc = ProgramGuideImage.Src;

				}
			} 
			catch 
			{
                ProgramGuideButtonAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ProgramGuide";
                ProgramGuideAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ProgramGuide";

                ProgramGuideLinkLabel.ForeColor = Color.Gray;
				ProgramGuideImage.Src = "images/xpimages/lft_icon_guide.gif";
				ProgramGuideImage.MouseOverSrc = "images/xpimages/lft_icon_guide_over.gif";
				ProgramGuideImage.MouseOutSrc = ProgramGuideImage.Src;

			}
		}
	
		private void SetLogoutState()
		{
            string securityEnabled = null;

            PVSConfigSingletonClass config = new PVSConfigSingletonClass();

            // A failure here is not caught locally, so Page_Load skips the remaining steps and the
            // upgrade and program-guide links keep their markup state.
            config.GetProperty("Security", ref securityEnabled);
			
			// The match is exact and case-sensitive: only "FALSE" hides the logout link, while
			// null, "false" or any other value leaves it visible.
			if( securityEnabled == "FALSE" )
			{
				LogoutAnchor.Visible = false;
			}
		}
	
        private void SetUpgradeURL()
        {
            bool showUpgradeURL = WebAdminHelper.IsShowUpgrade();
            
            if (showUpgradeURL)
            {
                // Both upgrade anchors open in a new window, while the register links open in the
                // current one.
                _upgradeURL = WebAdminHelper.BuildUpgradeURL();

                UpgradeURLTextAnchor.HRef     = _upgradeURL;
                UpgradeURLTextAnchor.Target   = "_blank";
                
                UpgradeURLAnchor.HRef     = _upgradeURL;
                UpgradeURLAnchor.Target   = "_blank";

                _registerURL = "..\\" + WebAdminLinks.RegisterKey;

                RegisterKeyTextAnchor.HRef     = _registerURL;
                
                RegisterKeyAnchor.HRef     = _registerURL;
            }
            else
            {
                // The register links are shown or hidden together with the upgrade links.
                UpgradeURLTextAnchor.Visible = false;
                UpgradeURLAnchor.Visible = false;
                
                RegisterKeyTextAnchor.Visible = false;
                RegisterKeyAnchor.Visible = false;
                
            }
        }

		//This will determine the current "whats up" status, starting
		//with searching Live tune in Scheduler
		private IPVSScheduler        _scheduler;
		/// <summary>
		/// Assigned in Page_Load from the same object as _scheduler and null until then, so
		/// PopulateCurrentStatus must run after those assignments.
		/// </summary>
		private IPVSDispatcher       _dispatcher;
        private IPVSLiveTVManager    _liveTVManager;
 
		/// <summary>
		/// Picks one status in priority order: any live TV session, then the first active
		/// recording, then the first upcoming recording, then a no-recordings message. The two
		/// recording branches fill _messageText, _currentStatus, _channel, _date and _time. The
		/// other branches leave _channel, _date and _time empty.
		/// </summary>
		private void PopulateCurrentStatus()
		{
			string              activeRecordings        = string.Empty;            
			string              liveSessions			= string.Empty;
			string              upcomingRecordings      = string.Empty;
 			string              propValue = null;

			uint                count = 0;
            // Defaults to midnight today and is passed by ref to GetRecordingBeginEndTime for the
            // chosen recording.
            DateTime            StartTime               = DateTime.Today;
            DateTime            EndTime                 = DateTime.Today;
            
            PVSSchedulerLib.SSRecording         activeRecording = null;
			PVSSchedulerLib.SSRecording         upcomingRecording = null;


			try 
			{
                PVSSchedulerLib.SSRecordingCollection rcolcoll = new PVSSchedulerLib.SSRecordingCollectionClass();
                SSPropsCollection  sessions = new SSPropsCollectionClass();
                _liveTVManager.GetSessions(ref liveSessions);
			    sessions.Deserialize(liveSessions);
				sessions.GetCount(out count);
				// Only the presence of a session matters; with one or more sessions, no recording
				// is looked up.
				if( count > 0 )
				{
					_messageText = "Current Status: ";
					_currentStatus = "Watching Live TV";
				} 
				else
				{
                    _dispatcher.GetActiveRecordings(ref activeRecordings);
                    // The same collection object is reused below for the upcoming list.
                    rcolcoll.Deserialize(activeRecordings);
                    rcolcoll.GetCount(ref count);

                    if (count > 0) 
					{
						_messageText = "Currently Recording: ";
                        // Only index 0 is shown, even when several recordings are active.
                        rcolcoll.ItemByIndex(0, ref activeRecording);
						activeRecording.GetProperty("DisplayTitle", ref propValue);
						_currentStatus = propValue;
						activeRecording.GetProperty("Channel", ref propValue);
						// A channel value of "5" becomes "Channel 5".
						_channel = string.Concat("Channel ", propValue);
						activeRecording.GetProperty("Rules", ref propValue);
						WebAdminHelper.GetRecordingBeginEndTime(activeRecording, ref StartTime, ref EndTime);
						_date = StartTime.Date.ToShortDateString();
						// A recording from 8:00 PM to 9:00 PM gives "8:00 PM-9:00 PM", with times
						// formatted in the server's current culture.
						_time = string.Concat(StartTime.ToShortTimeString(), "-", EndTime.ToShortTimeString());
					}
					else
					{
                        _scheduler.GetUpcomingRecordings(ref upcomingRecordings);
                        rcolcoll.Deserialize(upcomingRecordings);
                        rcolcoll.GetCount(ref count);
                        // Set before the count test, so the no-recordings message also gets this
                        // prefix.
                        _messageText = "What's up: ";
                        if (count > 0)
                        {
                            rcolcoll.ItemByIndex(0, ref upcomingRecording);
                            upcomingRecording.GetProperty("DisplayTitle", ref propValue);
                            _currentStatus = propValue;
                            upcomingRecording.GetProperty("Channel", ref propValue);
                            _channel = string.Concat("Channel ", propValue);
                            upcomingRecording.GetProperty("Rules", ref propValue);
                            WebAdminHelper.GetRecordingBeginEndTime(upcomingRecording, ref StartTime, ref EndTime);
                            _date = StartTime.Date.ToShortDateString();
                            _time = string.Concat(StartTime.ToShortTimeString(), "-", EndTime.ToShortTimeString());
                        }
                        else
                        {
                            _currentStatus = "No recordings scheduled.";                            
                        }
					}
				}
			} 
			catch 
			{
				//you can get here if get upcoming rec return NULL
                _messageText = "What's up:";
                // Fields assigned before the failure, such as _channel, keep their values; only
                // the prefix and status text are replaced.
                _currentStatus = "There was an error getting upcoming recordings.";
			}
				

		}


	}
}
