using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RalnoVia.BeyondTV.WebAdmin {
	/// <summary>
	/// Instant Record form.
	/// </summary>
	public class RecordNow : WebAdminBasePage {
		#region Controls

		protected System.Web.UI.WebControls.ListBox ChannelBox;
		protected System.Web.UI.WebControls.Label TitleHeaderLabel;
		protected System.Web.UI.WebControls.ListBox LengthHourBox;
		protected System.Web.UI.WebControls.ListBox LengthMinuteBox;
		protected System.Web.UI.HtmlControls.HtmlTable TitleTable;
		protected System.Web.UI.HtmlControls.HtmlTable NewRecTable;
		protected TextBox TitleBox;
		protected Button Submit;
		protected Label WarningLabel;
		protected Panel WarningPanel;
		protected Button SubmitAnyway;
		protected ListBox SourceBox;
		protected Label MessageLabel;
		protected Panel MessagePanel;
		#endregion

		#region Event Handling

		/// <summary>
		/// Triggered when page is loaded.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">EventArgs for page load.</param>
		private void Page_Load(object sender, System.EventArgs e) {
			// Each postback rebuilds both lists from the configuration, so the posted selections
			// are reapplied in PopulateFromPostBack rather than kept from the last render.
			if (this.IsPostBack) {
				PopulateFromPostBack();
			}
			else {
				// "" selects the "Any Enabled" source, for which PopulateChannelBox lists the
				// unified lineup.
				PopulateSourceBox();
				PopulateChannelBox("");
				LengthHourBox.SelectedValue = "0";
				LengthMinuteBox.SelectedValue = "30";
				TitleBox.Text = "Manual Record Now";
				WarningPanel.Visible = false;
				SubmitAnyway.Visible = false;
				Submit.Visible = true;
			}
		}

		/// <summary>
		/// Populates form if user has tried to submit.
		/// </summary>
		private void PopulateFromPostBack() {
			// The list must be refilled before its selection is restored, because SelectedValue
			// can only pick an item that exists.
			PopulateSourceBox();
			SourceBox.SelectedValue = Request.Form["SourceBox"];

			// The channels shown have to belong to the posted source, so that the posted channel
			// can be found among them.
			PopulateChannelBox(Request.Form["SourceBox"]);
			SetSelectedByValue(ChannelBox, Request.Form["ChannelBox"]);

			LengthHourBox.SelectedValue = Request.Form["LengthHourBox"];
			LengthMinuteBox.SelectedValue = Request.Form["LengthMinuteBox"];
			TitleBox.Text = Request.Form["TitleBox"];

			WarningPanel.Visible = false;
			SubmitAnyway.Visible = false;
			Submit.Visible = true;
		}

		/// <summary>
		/// Populates the Source box with available sources.
		/// </summary>
		private void PopulateSourceBox() {
			// Fills the source list with "Any Enabled" (value "") followed by one item per device,
			// with the device Guid as the value. Any failure is silently ignored and may leave the
			// list only partly filled.
			ListItem li;
			uint sourceCount;
			string devicesSerialized = null;

			try {
				SourceBox.Items.Clear();

				// Read in the configuration lob
				PVSConfigServiceLib.PVSConfigSingletonClass oPVSConfig
					= new PVSConfigServiceLib.PVSConfigSingletonClass();
				oPVSConfig.GetDevices(ref devicesSerialized);

				// Deserialize the Sources collection
				PVSCOMBaseLib.SSPropsCollectionClass sources
					= new PVSCOMBaseLib.SSPropsCollectionClass();
				sources.Deserialize(devicesSerialized);
				sources.GetCount(out sourceCount);

				// Add default of Any to source select list
				li = new ListItem("Any Enabled", "");
				SourceBox.Items.Add(li);

				// Add SSProps stored in the collection to the source drop down
				for (uint i = 0; i < sourceCount; i ++) {
					PVSCOMBaseLib.SSProps oDevice;
					sources.ItemByIndex(i, out oDevice);	// Get the source


					// Get name and GUID
					string name;
					oDevice.GetProperty("Name", out name);
					string guid;
					oDevice.GetProperty("Guid", out guid);

					li = new ListItem(name, guid);	// Create the source list item
					SourceBox.Items.Add(li);
				}	// for

				// Defaults to "Any Enabled"; on postback the caller overrides this with the posted
				// value.
				SourceBox.SelectedValue = "";
			}
			catch { }
		}
		
		/// <summary>
		/// Populates the Channels box based on a specific source GUID.
		/// Use "" for Any.
		/// </summary>
		/// <param name="sVideoSourceGuid">The video source GUID to display available channels for. Use "" for Any.</param>
		private void PopulateChannelBox(string sVideoSourceGuid) {
			// "" lists the unified lineup. Any other value lists the lineup named by that device's
			// "UserLineup" property. Any failure leaves whatever was added so far and shows
			// CHANNELS_FAILURE_MSG.
			PVSCOMBaseLib.PVSChannelCollection2 oChannels = null;
			string sUserLineups = null;		// Serialized User Lineup Collection XML
			string sDevices = null;			// Serialized Device (Source) Collection XML
			string sUnifiedLineup = null;
			uint lChannelCount = 0;
			PVSCOMBaseLib.SSProps oChannel = null;

			try {
				// Clear the Channel List Box
				ChannelBox.Items.Clear();

				PVSConfigServiceLib.PVSConfigSingletonClass oPVSConfig
					= new PVSConfigServiceLib.PVSConfigSingletonClass();

				if (sVideoSourceGuid != "") {	// Not an "Any" call, need to get the channels associated with this Source
					oPVSConfig.GetDevices(ref sDevices);
					oPVSConfig.GetUserLineups(ref sUserLineups);
					PVSCOMBaseLib.SSPropsCollectionClass oDevices = new PVSCOMBaseLib.SSPropsCollectionClass();
					PVSCOMBaseLib.PVSLineupCollection2Class oLineups = new PVSCOMBaseLib.PVSLineupCollection2Class();
					oDevices.Deserialize(sDevices);
					oLineups.Deserialize(sUserLineups);
					PVSCOMBaseLib.SSProps oSource;					
					oDevices.ItemByProperty("Guid", sVideoSourceGuid, out oSource);
					// Get a reference to the Lineup that this source has chosen to use - found in the "UserLineup"
					// Attribute - grab that GUID so we can load that lineup and set the oChannels pointer to reference
					// the associated channels for the Lineup.  If no UserLineup attribute is found, just grab the first Lineup
					// assigned to the UserLineups collection.
					try
					{
						// A missing or non-Guid "UserLineup" value makes this block throw, and the
						// catch falls back to the first user lineup.
						string sUserLineup;
						oSource.GetProperty("UserLineup", out sUserLineup);
						oLineups.ItemByID(new Guid(sUserLineup), ref oChannels);
					}
					catch
					{
						oLineups.ItemByIndex(0, ref oChannels);
					}				
				}	// if
				else {	// Is an "Any", just get the Unified Lineup
					oPVSConfig.GetUnifiedLineup(ref sUnifiedLineup);
					oChannels = new PVSCOMBaseLib.PVSChannelCollection2Class();
					oChannels.Deserialize(sUnifiedLineup);
				}	// else

				oChannels.GetCount(ref lChannelCount);

				for (uint i = 0; i < lChannelCount; i ++) {
					oChannels.ItemByIndex(i, ref oChannel);

					string sDisplay;
					// Only the exact string "TRUE" counts as displayed. SetupChannels writes
					// "TRUE"/"FALSE" in upper case to match.
					oChannel.GetProperty("Display", out sDisplay);

					// Only add channel if is set for "display".
					if (sDisplay == "TRUE") {
						// Get channel number and station name
						string sChannelNumber;
						oChannel.GetProperty("TMSChannel", out sChannelNumber);

						string sGuid;
						oChannel.GetProperty("UniqueChannelID", out sGuid);

						string sStationName;
						oChannel.GetProperty("StationName", out sStationName);

						// Add channel to menu 
						ListItem li = new ListItem(sChannelNumber + " - " + sStationName, sGuid);
						// SubmitJob takes the channel number back out of this text, up to the
						// first " -", so the "number - name" format must stay.
						ChannelBox.Items.Add(li);
					}	// if
				}	// for
			}
			catch {
				SetFailureMessage(CHANNELS_FAILURE_MSG);
			}
		}

		/// <summary>
		/// Requests job creation and sends user to the Setup Recordings page.
		/// </summary>
		/// <param name="warn">false will skip testing of potential conflicts.</param>
		private void SubmitJob(bool warn) {
			// Builds a one-time manual job starting now. It returns without saving anything when
			// no channel is selected or the length is zero.
			PVSSchedulerLib.ISSJob newJob = new PVSSchedulerLib.SSJobClass();

			// Set properties in the new job.
			newJob.SetProperty("DisplayTitle", TitleBox.Text);
			newJob.SetProperty("Title", TitleBox.Text);
			newJob.SetProperty("Description", "");
			newJob.SetProperty("GUID", Guid.NewGuid().ToString());
			newJob.SetProperty("Rules", "Manual");
			newJob.SetProperty("ManualRepeat", "Once");
			newJob.SetProperty("RequestedVideoDeviceGuid", SourceBox.SelectedValue);
			newJob.SetProperty("UniqueChannelID", ChannelBox.SelectedValue);

			// Set the job's channel number
			if (ChannelBox.SelectedItem == null) {
				SetFailureMessage(NO_CHANNEL_MSG);
				return;
			}
			// For example, "702 - KXYZ" gives "702".
			string channelNum
				= ChannelBox.SelectedItem.Text.Substring(0, ChannelBox.SelectedItem.Text.IndexOf(" -"));
			newJob.SetProperty("Channel", channelNum);

			// Set the date to right now, record on:
			newJob.SetProperty("TimeParameterHour", DateTime.Now.Hour.ToString());
			newJob.SetProperty("TimeParameterMinute", DateTime.Now.Minute.ToString());
			newJob.SetProperty("TimeParameterSecond", DateTime.Now.Second.ToString());
			
			// Set the day of the week
			switch(DateTime.Now.DayOfWeek) {
				// The scheduler numbers Monday as 1 through Sunday as 7, unlike DayOfWeek, where
				// Sunday is 0.
				case DayOfWeek.Monday:
					newJob.SetProperty("TimeParameterDayOfWeek", "1");
					break;
				case DayOfWeek.Tuesday:
					newJob.SetProperty("TimeParameterDayOfWeek", "2");
					break;
				case DayOfWeek.Wednesday:
					newJob.SetProperty("TimeParameterDayOfWeek", "3");
					break;
				case DayOfWeek.Thursday:
					newJob.SetProperty("TimeParameterDayOfWeek", "4");
					break;
				case DayOfWeek.Friday:
					newJob.SetProperty("TimeParameterDayOfWeek", "5");
					break;
				case DayOfWeek.Saturday:
					newJob.SetProperty("TimeParameterDayOfWeek", "6");
					break;
				case DayOfWeek.Sunday:
					newJob.SetProperty("TimeParameterDayOfWeek", "7");
					break;
			}

			newJob.SetProperty("TimeParameterMonth", DateTime.Now.Month.ToString());
			newJob.SetProperty("TimeParameterYear", DateTime.Now.Year.ToString());
			newJob.SetProperty("TimeParameterDay", DateTime.Now.Day.ToString());

			// Set the recording duration.	
			string jobSerialized = null;

			// Calculate duration in Microsoft DateTime Format
			ulong duration = ulong.Parse(LengthHourBox.SelectedValue);
			// The length is first worked out in minutes, e.g. 1 h 30 m gives 90.
			duration *= 60;
			duration += ulong.Parse(LengthMinuteBox.SelectedValue);

			// On zero length recording, exit the function
			if (duration == 0)
				return;

			// Minutes become seconds, and then 100 ns ticks. For example, 90 min gives 5400 s,
			// which gives 54,000,000,000.
			duration *= 60;
			duration *= 10000000;
			newJob.SetProperty("Duration", duration.ToString());

			// Serialize the new job to get BTVC-string.
			newJob.Serialize(ref jobSerialized);

			// Request the job be added to recording service.
			PVSSchedulerServiceLib.IPVSScheduler oPVSScheduler = new PVSSchedulerServiceLib.PVSSchedulerSingletonClass();

			// Potential Conflict Query first
			if (warn) {
				// On a conflict the job is not added. Instead Submit is swapped for SubmitAnyway,
				// which calls back in with warn = false. Every postback hides the warning again.
				string potConf = null;
				oPVSScheduler.GetPotentialConflicts(jobSerialized, ref potConf);
				PVSSchedulerLib.ISSRecordingCollection oRecordings
					= new PVSSchedulerLib.SSRecordingCollectionClass();
				oRecordings.Deserialize(potConf);
				uint numConf = 0;
				oRecordings.GetCount(ref numConf);
				if (numConf > 0) {
					WarningPanel.Visible = true;
					SubmitAnyway.Visible = true;
					Submit.Visible = false;
					return;
				}
			}

			try {
				// Convert.ToInt32(true) passes 1.
				oPVSScheduler.AddRecordingJob(jobSerialized, Convert.ToInt32(true));
				Response.Redirect("/SetupRecordings.aspx");
			}
			catch {
				SetFailureMessage(FAILURE_MSG);
			}
		}

		/// <summary>
		/// Sets the failure message.
		/// </summary>
		/// <param name="message">Message to display.</param>
		private void SetFailureMessage(string message) {
			MessagePanel.Visible = true;
			MessageLabel.Text = message;
			MessageLabel.CssClass = "mainErrorText";
		}

		/// <summary>
		/// Clears the message.
		/// </summary>
		private void ClearMessage() {
			MessagePanel.Visible = false;
			MessageLabel.Text = "";
		}
		#endregion

		#region Button Event Handling

		/// <summary>
		/// Triggered when user changes sources.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">EventArgs of source change.</param>
		public void SourceBox_Changed(object sender, System.EventArgs e) {
			string sourceGuid = SourceBox.SelectedValue;
			
			PopulateChannelBox(sourceGuid);
		}

		/// <summary>
		/// Triggered when user attempts to submit.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">EventArgs for click event.</param>
		public void Submit_Click(object sender, System.EventArgs e) {
			SubmitJob(true);
		}

		/// <summary>
		/// Triggered when user attempts to submit even if there was a potential conflict.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">EventArgs for click event.</param>
		public void SubmitAnyway_Click(object sender, System.EventArgs e) {
			SubmitJob(false);
		}

		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			OnInit(e, WebAdminImageHeaders.RecordImageHeader);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region Misc Variables

		private readonly string FAILURE_MSG = "The recording was not scheduled, most likely due to a conflict with a current recording.";
		private readonly string NO_CHANNEL_MSG = "The recording was not scheduled: no channel is selected.";
		private readonly string CHANNELS_FAILURE_MSG = "The channels could not be listed.";

		#endregion
	}
}
