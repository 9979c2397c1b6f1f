/*
 * Shows and saves the program-guide and remote-recording settings held by the config service, and
 * offers two actions: a clean guide download and a remote-recordings refresh. Page_Load fills the
 * controls through InitPageObjects on the first request and only clears the message on postbacks.
 * Submit runs SaveSettings, and the two link buttons start their own actions. The message label is
 * shared state: SaveSettings reports through it, and SubmitButton_Click reads it afterwards to
 * decide which message to show. InitPageObjects calls PopulateURLs before it reads configURL, so
 * that call must stay first.
 */
using System;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls;
using PVSCOMBaseLib;
using PVSConfigServiceLib;
using RalnoVia.BeyondTV.BTVAPIWrapper;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public class SetupDalmeRen : WebAdminBasePage
	{


		#region Remote Recordings
		/// <summary>
		/// Passing null as the class name makes FindWindow match on the window title alone; it
		/// returns IntPtr.Zero when no such window exists.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr FindWindow(string className, string windowName);

		/// <summary>
		/// SendMessage waits until the target window has handled the message and returns that
		/// window's result, which DLRemoteRecordingLink_Click checks.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
		#endregion

		// web page spew
		private readonly String PROGRAMGUIDE_FAILURE_MSG = "Failed to start database download.";
		private readonly String PROGRAMGUIDE_SUCCESS_MSG = "Database download started.";
		private readonly String REMOTERECORD_FAILURE_MSG = "Remote Recordings update failed!";
		private readonly String REMOTERECORD_SUCCESS_MSG = "Remote Recordings were successfully updated.";
		/// <summary>
		/// SubmitButton_Click spots a failed save by comparing the label text with FAILURE_MSG, so
		/// SaveSettings must report failure with exactly this string.
		/// </summary>
		private readonly String SUCCESS_MSG = "The settings have been successfully saved.";
		private readonly String FAILURE_MSG = "The settings were not saved (see below).";

		/// <summary>
		/// PopulateURLs fills this field, and InitPageObjects copies it into ManageLink. If the
		/// config lookups throw, it stays empty.
		/// </summary>
		private string configURL = string.Empty;

		protected System.Web.UI.WebControls.LinkButton DLProgramGuideLink = new System.Web.UI.WebControls.LinkButton();
		protected System.Web.UI.WebControls.LinkButton DLRemoteRecordingLink = new System.Web.UI.WebControls.LinkButton();
		protected System.Web.UI.WebControls.ListBox EnableAutoUpdatesBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.HtmlControls.HtmlTableRow EnableRemoteRecordingsRow = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.HtmlControls.HtmlTableRow ManageAccountRow = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.HtmlControls.HtmlAnchor ManageLink = new System.Web.UI.HtmlControls.HtmlAnchor();
		protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.CheckBox PersonalGuideCheck = new System.Web.UI.WebControls.CheckBox();
		protected System.Web.UI.HtmlControls.HtmlTableRow ProgramGuideInfoRow = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.WebControls.Button SubmitButton;
		protected System.Web.UI.WebControls.Button ResetButton;
		protected System.Web.UI.WebControls.ListBox SeekTweakBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.TextBox TVListingsURL = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.HtmlControls.HtmlTableRow RemoteRecordingsRow = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.WebControls.Panel RemoteRecordingsPanel;
		protected System.Web.UI.WebControls.Panel RecPriorityUpgradePanel;
		protected System.Web.UI.WebControls.ListBox lbRecPriority;
		protected System.Web.UI.WebControls.ListBox lbAutoDownloadRemote;
		protected System.Web.UI.WebControls.Panel RemoteRecordingsPanel2;

		
		protected void DLProgramGuideLink_Click(object sender, EventArgs e)
		{
			// Activator.GetObject only builds a remoting proxy and does not contact the server, so
			// a service that is not running shows up on the first call, inside the try below.
			BTVGuideUpdateManagerSingleton updateManager = (BTVGuideUpdateManagerSingleton)Activator.GetObject(typeof(BTVGuideUpdateManagerSingleton), "http://localhost:8134/BTVGuideUpdateManagerRemote.soap");

			try
			{
				// Any update already running is cancelled before the type is set to Clean and a
				// new one is started. A failure in any of these three calls shows the one guide
				// failure message.
				updateManager.CancelUpdate();
				updateManager.SetProperty("UpdateType", "Clean");
				updateManager.StartUpdate();

				this.SetSuccessMessage(PROGRAMGUIDE_SUCCESS_MSG);
			}
			catch
			{
				this.SetFailureMessage(PROGRAMGUIDE_FAILURE_MSG);
			}
		}

		protected void DLRemoteRecordingLink_Click(object sender, EventArgs e)
		{
			// check whether user has paid
			int paid = 0;
			IPVSFeatureManager featureMgr = new PVSConfigSingletonClass();
			// The feature flag comes back as an int, and any non-zero value means the feature is
			// allowed.
			featureMgr.GetFeatureAsBOOL("AllowRemoteRecordings", ref paid);
			if (!Convert.ToBoolean(paid))
			{
				// This is outside the try, so the redirect's end of the response is not caught by
				// the handler below.
				this.Response.Redirect(WebAdminHelper.LEARNMORE_URL + "#RemoteRecordings");
				return;
			}


			// notify the library service window that remote recordings should be updated
			try
			{
				IntPtr hWnd = FindWindow(null, "PVSLibraryAppService");

				// Only a negative return counts as failure. Zero or a positive result reports
				// success.
				int i = SendMessage(hWnd, 1025, 0, 0);
				if ( i < 0 )
				{
					this.SetFailureMessage(REMOTERECORD_FAILURE_MSG);
					return;
				}
                this.SetSuccessMessage(REMOTERECORD_SUCCESS_MSG);
			}
			catch (Exception err)
			{
				// The full exception text, stack trace included, is appended straight after the
				// message with no separator.
				this.SetFailureMessage(this.REMOTERECORD_FAILURE_MSG + err.ToString());
			}
		}

		protected void EnableAutoUpdatesBox_Changed(object sender, EventArgs e)
		{
			// Only the enabled state of lbAutoDownloadRemote depends on this choice. The value is
			// saved only on submit.
			this.InitAutoUpdatesBox(this.EnableAutoUpdatesBox.SelectedValue);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Settings are loaded only on the first request. On postbacks the controls keep their
			// posted values, and only the previous message is hidden.
			if (!IsPostBack)
			{
				this.InitPageObjects();
			}
			else
			{
				this.ClearMessage();
			}
		}

		protected void PersonalGuideCheck_Changed(object Sender, EventArgs e)
		{
			this.ShowHideDalmeRenOptions(PersonalGuideCheck.Checked);
		}

		protected void ResetButton_Click(object Sender, EventArgs e)
		{
			this.InitPageObjects();
		}

		protected void SubmitButton_Click(object Sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				this.SaveSettings();
				if (MessageLabel.Text != FAILURE_MSG) // SaveSettings could not save and has said so
					SetSuccessMessage(SUCCESS_MSG);
			}
			else
			{
				SetFailureMessage(FAILURE_MSG);
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		//								PRIVATE METHODS
		/////////////////////////////////////////////////////////////////////////////////////

		private void AllowRemoteRecordings()
		{
			int paid = 0;
			try
			{
				// check whether user has paid
				IPVSFeatureManager featureMgr = new PVSConfigSingletonClass();
				featureMgr.GetFeatureAsBOOL("AllowRemoteRecordings", ref paid);
				// When the flag is zero, the upgrade panels are shown and both remote-recording
				// lists are disabled. When it is set, nothing is changed here. Any exception is
				// swallowed and the controls are left as they were.
				if (!Convert.ToBoolean(paid))
				{
					this.RemoteRecordingsPanel.Visible = true;
					this.RemoteRecordingsPanel2.Visible = true;
					this.DLRemoteRecordingLink.Text = "Remote Recordings";
					this.lbAutoDownloadRemote.Enabled = false;
					this.RecPriorityUpgradePanel.Visible = true;
					this.lbRecPriority.Enabled = false;
				}
			}
			catch
			{
			}
		}

		private void InitPageObjects()
		{
		    string curValue = null;

			try
			{
				// One config object serves every read below, and curValue is reused by ref for
				// each property.
				PVSConfigSingletonClass config = new PVSConfigSingletonClass();

				
				// if remote recordings aren't available, show the upgrade options instead
				this.AllowRemoteRecordings();
			
				this.PopulateURLs();
				this.ManageLink.HRef = this.configURL;
			
				// Init the personal guide option
				config.GetProperty("ThirdPartyGuide", ref curValue);
				// Only an exact "0" unchecks the box. Null or any other value counts as a
				// third-party guide.
				if (curValue == "0")
				{
					this.PersonalGuideCheck.Checked = false;
				}
				else
				{
					this.PersonalGuideCheck.Checked = true;
				}
				this.ShowHideDalmeRenOptions(this.PersonalGuideCheck.Checked);

				// Init the TV Listings URL option
				config.GetProperty("TVListings", ref curValue);
				this.TVListingsURL.Text = curValue;

                // Init the Enable Auto Updates option
				config.GetProperty("DataUpdateMode", ref curValue);
				// for the updated settings, we only go off of manual (0) or automatic (2)
				this.EnableAutoUpdatesBox.SelectedValue = "0";
				// Only 2 selects automatic. For example, "1" stays at manual "0", and null
				// converts to 0. A non-numeric value throws, the catch shows its message, and the
				// remote-recording options below are then left unloaded.
				if (Convert.ToUInt32(curValue) == 2)
				{
					this.EnableAutoUpdatesBox.SelectedValue = "2";
				}

				// Init the enable Remote Recordings option
				config.GetProperty("EnableRemoteRecordings", ref curValue);
				this.SetSelectedByValue(this.lbAutoDownloadRemote, curValue);

				// init the remote recordings at highest priority option
				config.GetProperty("RemoteRecsAtHighestPriority", ref curValue);
				this.SetSelectedByValue(this.lbRecPriority, curValue);
			}
			catch (Exception err)
			{
				// Only the exception message is shown, not its type or stack.
				this.SetFailureMessage(err.Message);
			}
		}

		private void SaveSettings()
		{
			try
			{
				PVSConfigServiceLib.PVSConfigSingletonClass config = new PVSConfigServiceLib.PVSConfigSingletonClass();

				// With the third-party guide on, the two remote-recording settings are not
				// written. With it off, TVListings keeps its stored value.
				if (this.PersonalGuideCheck.Checked)
				{
					config.SetProperty("ThirdPartyGuide", "1");
					config.SetProperty("TVListings", this.TVListingsURL.Text);
					config.SetProperty("DataUpdateMode", this.EnableAutoUpdatesBox.SelectedValue);
				}
				else
				{
					config.SetProperty("ThirdPartyGuide", "0");
					config.SetProperty("DataUpdateMode", this.EnableAutoUpdatesBox.SelectedValue);
					config.SetProperty("EnableRemoteRecordings", this.lbAutoDownloadRemote.SelectedValue);
					config.SetProperty("RemoteRecsAtHighestPriority", this.lbRecPriority.SelectedValue);
				}

						
				// Setting the success text here lets SubmitButton_Click's comparison pass. The
				// catch sets FAILURE_MSG instead, which suppresses the later success message.
				this.SetSuccessMessage(SUCCESS_MSG);
			}
			catch
			{
				this.SetFailureMessage(FAILURE_MSG);
			}

		}

		private void SetSuccessMessage(string message)
		{
			MessagePanel.Visible = true;
			MessageLabel.Text        = message;
			MessageLabel.ForeColor   = System.Drawing.Color.White;
			MessageLabel.Font.Size   = FontUnit.Medium ;
		}

		private void SetFailureMessage(string message)
		{
			MessagePanel.Visible = true;
			MessageLabel.Text        = message;
			MessageLabel.ForeColor   = System.Drawing.Color.Yellow;
			MessageLabel.Font.Size   = FontUnit.Small; 
		}

		private void ClearMessage()
		{
			MessagePanel.Visible = false;
			MessageLabel.Text        = "";
		}

		private void InitAutoUpdatesBox(string curValue)
		{
			// Any value other than "0" disables the remote download list. For example, "2"
			// (automatic) disables it, and "0" (manual) enables it.
			if (curValue != "0")
			{
				this.lbAutoDownloadRemote.Enabled = false;
			}
			else
			{
				this.lbAutoDownloadRemote.Enabled = true;
			}
		}

		private void PopulateURLs()
		{
			try
			{
				// setup the management URL to the true URL based on paid registration
				// or not
				string status = null;
				PVSConfigServiceLib.PVSConfigSingletonClass	config = new PVSConfigServiceLib.PVSConfigSingletonClass();
				IPVSFeatureManager featureMgr = (IPVSFeatureManager)config;
				featureMgr.GetFeature("Status", ref status);
				// The license status string is compared with the name of the Paid enum member, so
				// only that exact text selects ConfigureURL. Anything else, null included, uses
				// the trial URL.
				if (status == WebAdminHelper.LicenseMode.Paid.ToString())
				{
					string val = null;
					config.GetProperty("ConfigureURL", ref val);
					this.configURL = val;
				}
				else
				{
					string val = null;
					config.GetProperty("TrialConfigureURL", ref val);
					this.configURL = val;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Display the personal guide options if the user is using a third party guide; hide them
		/// if they are using the online guide
		/// </summary>
		/// <param name="usingThirdPartyGuide">true if we are using a third party guide</param>
		private void ShowHideDalmeRenOptions(bool usingThirdPartyGuide)
		{
			// Only the listings URL box is toggled. Its stored value is kept when it is hidden.
			if (usingThirdPartyGuide == true)
			{
				this.TVListingsURL.Visible = true;
			}
			else
			{
				this.TVListingsURL.Visible = false;
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// This overload on the base page receives the header image used for this page.
			OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
