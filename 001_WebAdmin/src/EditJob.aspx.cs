/*
 * Serves a page that either schedules a new manual recording or edits an existing scheduled job,
 * chosen by the "mode" query value. On every request InitServices builds scheduler, configuration,
 * library and expiration-manager clients. The first load then fills all lists from configuration
 * and, in edit mode, from the job's stored properties; a postback rebuilds the lists and restores
 * the posted selections. SubmitButton_Click turns the form back into job properties through
 * SetJobProperties, serializes the job and hands it to the scheduler, and stores the per-job show
 * limit separately. The _lineup field is shared state: PopulateChannelBox may replace it, and
 * SetJobProperties reads channel numbers from it.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using PVSSchedulerServiceLib;
using PVSSchedulerLib;
using PVSConfigServiceLib;
using PVSCOMBaseLib;
using PVSLibrary;
using RalnoVia.BeyondTV.Library;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	/// Derives from WebAdminBasePage, whose OnInit overload is called from OnInit below with a
	/// header image argument.
	/// </summary>
	public class EditJob : WebAdminBasePage
	{
		#region Private Members

		/// <summary>
		/// MessagePanel and MessageLabel form the single status area. SetFailureMessage,
		/// SetSuccessMessage and ClearMessage are the only code that changes them, and SaveJob
		/// reads MessagePanel.Visible to tell whether an earlier step already failed.
		/// </summary>
		protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();

		/// <summary>
		/// EditJobPanel holds the fields common to both modes, while NewJobPanel holds the manual
		/// timing fields; ShowNewJobPanel and ShowEditJobPanel decide which are visible.
		/// </summary>
		protected System.Web.UI.WebControls.Panel EditJobPanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Panel NewJobPanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Panel NewJobTitlePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Panel EditJobTitlePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Panel ShowSqueezeSettingsPanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Panel TitleHeaderPanel = new System.Web.UI.WebControls.Panel();

		protected System.Web.UI.WebControls.CheckBox FixedCheckBox = new System.Web.UI.WebControls.CheckBox();
		/// <summary>
		/// The list boxes are filled at run time by the Populate methods. Their selected values,
		/// not their texts, are what SetJobProperties writes into the job, so each item's value
		/// must match the format the job properties use.
		/// </summary>
		protected System.Web.UI.WebControls.ListBox lbSmartSkip = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox ShowSqueezeQualityBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox ShowSqueezeStoreBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox ShowSqueezeBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox MaxNumberShowsBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox SecurityLevelBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox VideoSourceBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox VideoFolderBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox QualityBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox GenreBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox LengthMinuteBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox ChannelBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox LengthHourBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox TimeDayBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox TimeMinuteBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox TimeHourBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox ManualRepeatBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox TargetStartMonthBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox TargetStartDateBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox TargetStartYearBox = new System.Web.UI.WebControls.ListBox();

		protected System.Web.UI.WebControls.TextBox DescriptionText = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox TitleText = new System.Web.UI.WebControls.TextBox();

		protected System.Web.UI.WebControls.Label EPGRepeatLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Label TitleHeaderLabel = new System.Web.UI.WebControls.Label();

		protected System.Web.UI.WebControls.ListBox DayOfWeekBox = new System.Web.UI.WebControls.ListBox();

		protected System.Web.UI.WebControls.Button ResetButton;
		protected System.Web.UI.WebControls.Button SubmitButton = new System.Web.UI.WebControls.Button();

		protected System.Web.UI.WebControls.Panel ShowSqueezePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.HtmlControls.HtmlAnchor UpgradeAnchor = new System.Web.UI.HtmlControls.HtmlAnchor();

		protected System.Web.UI.HtmlControls.HtmlTable TitleTable;
		protected System.Web.UI.HtmlControls.HtmlTable NewJobTable;
		protected System.Web.UI.HtmlControls.HtmlTable EditJobTable;
		protected System.Web.UI.HtmlControls.HtmlTable ShowSqueezeTable;
		protected System.Web.UI.HtmlControls.HtmlTable FooterTable;

		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.HtmlControls.HtmlAnchor A1;
		protected System.Web.UI.WebControls.Panel SmartSkipPanel;
		protected System.Web.UI.HtmlControls.HtmlAnchor SmartSkipUpgradeAnchor;
		protected System.Web.UI.HtmlControls.HtmlAnchor ShowSqueezeUpgradeAnchor;

		private const int SCHEDULE_ONCE_ONLY_ALLOWED = 1;

		// Resource String constants
		private readonly String FAILURE_MSG		= "The settings were not saved. A recording might already be scheduled at the requested time.";
		/// <summary>
		/// Shown when the query string has no job id or the scheduler has no job with that id; both
		/// PopulateEditJobPageObjects and SaveJob use it.
		/// </summary>
		private readonly String NOTFOUND_MSG	= "The show was not found.  Try hitting back and selecting the show again.";
		private readonly String SUCCESS_MSG 	= "The settings have been successfully saved.";
		/// <summary>
		/// Written as GuidQuality when the chosen quality equals the configured ProfileDefault, and
		/// compared against in SetQuality when a job is loaded.
		/// </summary>
		private readonly String DEFAULT_QUALITY_GUID = "";
		/// <summary>
		/// Compared with the "mode" query value; any other value, including none, means a new job.
		/// </summary>
		private readonly String EDIT_JOB 		= "edit";
		/// <summary>
		/// Matched against the job's "Rules" property; a job whose Rules differ from this value is
		/// loaded as a manual job.
		/// </summary>
		private readonly String JOB_TYPE_EPG 	= "EPG";
		private readonly String JOB_TYPE_MANUAL = "Manual";
	
		// Private Data Members ////////////////////////////////////////////////////
		private ExpirationManagerSingleton	_expMgr;
		/// <summary>
		/// Remote objects obtained with Activator.GetObject in InitServices, so each folder or
		/// show-limit call on them goes through remoting.
		/// </summary>
		private LibraryManagerSingleton		_libraryMgr;
		private IPVSScheduler				_scheduler;
		private ISSJobCollection			_jobCollection;
		private PVSConfigSingletonClass		_config;

		private SSPropsCollection			_profileCollection;
		private SSPropsCollection			_deviceCollection;
		/// <summary>
		/// Starts as the unified lineup from InitServices. PopulateChannelBox replaces it with the
		/// selected device's lineup, and SetJobProperties looks the chosen channel up in it to get
		/// its TMS channel number, so both must refer to the same lineup within a request.
		/// </summary>
		private PVSChannelCollection2		_lineup;
		/// <summary>
		/// Read from the query string in Page_Load after population and used only by
		/// SubmitButton_Click.
		/// </summary>
		private String						_mode;
		/// <summary>
		/// Set during population to the manual or EPG type; CreateJob and SaveJob pass their own
		/// type to SetJobProperties instead of reading this field.
		/// </summary>
		private String						jobType;

		#endregion	Private Data Members

		#region Event Handler Functions

		/// <summary>
		/// Enables only the date parts the chosen repeat uses: Weekly needs a day of the week,
		/// Daily and Weekdays need neither, Once needs a full month, day and year. Any other value
		/// leaves the enable states unchanged.
		/// </summary>
		private void ManualRepeatBox_Changed(object sender, System.EventArgs e)
		{
			if (ManualRepeatBox.SelectedValue == "Weekly")
			{
				DayOfWeekBox.Enabled		= true;
				TargetStartDateBox.Enabled	= false;
				TargetStartYearBox.Enabled	= false;
				TargetStartMonthBox.Enabled	= false;
			}
			else if (ManualRepeatBox.SelectedValue == "Daily" || ManualRepeatBox.SelectedValue == "Weekdays")
			{
				DayOfWeekBox.Enabled		= false;
				TargetStartDateBox.Enabled	= false;
				TargetStartYearBox.Enabled	= false;
				TargetStartMonthBox.Enabled	= false;
			}
			else if (ManualRepeatBox.SelectedValue == "Once")
			{
				DayOfWeekBox.Enabled		= false;
				TargetStartDateBox.Enabled	= true;
				TargetStartYearBox.Enabled	= true;
				TargetStartMonthBox.Enabled	= true;
			}
		}
		

		/// <summary>
		/// Runs on every request, so the service objects are rebuilt each time. The first request
		/// fills the form from configuration or the job, while a postback rebuilds the lists and
		/// restores the posted choices. ASP.NET raises change and click handlers after Load, so
		/// _mode and the rebuilt lists are ready when SubmitButton_Click runs.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.InitServices();

			if (!IsPostBack)
			{	
				PopulatePageObjects();
			}
			else
			{
				PopulateFromPostBack();	

			}
			_mode = Request.QueryString["mode"];

			// The feature checks run after population so they can disable lists that were just
			// rebuilt.
			AllowSmartSkip();
			AllowShowSqueeze();
			
			// Runs last so it can rebuild the length lists while reapplying whatever hour and
			// minute population or the postback chose.
			SetMaxRecordLength();
		
			// Clear any messages from Save button if needed.
			if (this.IsPostBack) this.ClearMessage();

			
		}

		/// <summary>
		/// Rebuilds the form from configuration or the stored job, discarding the postback
		/// selections Page_Load restored just before.
		/// </summary>
		protected void ResetButton_Click(object Sender, System.EventArgs e)
		{
			PopulatePageObjects();
		}


		/// <summary>
		/// Acts only when every validator passes. Edit mode rewrites the job named by the "job"
		/// query value, and any other mode creates a new manual job. An invalid page shows the
		/// generic failure text.
		/// </summary>
		protected void SubmitButton_Click(object Sender, System.EventArgs e)
		{
			// If all Page Validators passed, then proceed.
			if (Page.IsValid)
			{
				if (_mode == EDIT_JOB)
					this.SaveJob(Request.QueryString["job"]);
				else
					this.CreateJob();
				
			}
			else
				this.SetFailureMessage(FAILURE_MSG);
		}
		
		/// <summary>
		/// Each date-part change re-runs SetDayOfWeekBox so the weekday and day of month stay
		/// consistent with the month and year.
		/// </summary>
		private void TargetStartDateBox_Changed(object sender, System.EventArgs e)
		{
			this.SetDayOfWeekBox();
		}

		private void TargetStartYearBox_Changed(object sender, System.EventArgs e)
		{
			this.SetDayOfWeekBox();
		}

		private void TargetStartMonthBox_Changed(object sender, System.EventArgs e)
		{
			this.SetDayOfWeekBox();
		}

		/// <summary>
		/// Rebuilds the channel list from the chosen device's lineup; the "Any Enabled" item
		/// carries the value that makes PopulateChannelBox keep the current lineup.
		/// </summary>
		private void VideoSourceBox_Changed(object sender, System.EventArgs e)
		{
			String deviceGuid = VideoSourceBox.SelectedValue;
			this.PopulateChannelBox(deviceGuid);
		}

		/// <summary>
		/// Shows or hides the compression quality and folder lists to match the new choice.
		/// </summary>
		private void ShowSqueezeBox_Changed(object sender, System.EventArgs e)
		{
			this.ShowOrHideShowSqueezeQualityAndStoreBox();
		}

		#endregion // Event Handler Functions

		#region Service Functions
		/////////////////////////////
		// Private Service Functions
		/////////////////////////////

		private void InitServices()
		{
			// Fresh client objects are created on each request; nothing here is kept between
			// requests.
			_scheduler = new PVSSchedulerSingletonClass();
			_jobCollection = new SSJobCollectionClass();
			_config = new PVSConfigSingletonClass();
			_libraryMgr = (LibraryManagerSingleton) Activator.GetObject(typeof(LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");
			
			// These collections are reused by PopulateQualityBox and PopulateVideoSourceBox, and
			// each Deserialize call refills them from the latest configuration text.
			_profileCollection = new SSPropsCollectionClass();
			_deviceCollection = new SSPropsCollectionClass();
			
			// Added ExpirationManagerSingleton for Show Limits
			_expMgr = (ExpirationManagerSingleton) Activator.GetObject(typeof(ExpirationManagerSingleton), "http://localhost:8132/ExpirationManagerSingleton.soap");
			_lineup = new PVSChannelCollection2Class();
			string  lineupStr = null;

			// The unified lineup is the default channel source; PopulateChannelBox swaps it out
			// only when a specific device is given.
			_config.GetUnifiedLineup(ref lineupStr);
			_lineup.Deserialize(lineupStr);

		}

		/// <summary>
		/// When the feature value is 0, the upgrade link and panel are shown and the chapter list
		/// is disabled; any nonzero value leaves the list as populated.
		/// </summary>
		private void AllowSmartSkip()
		{
			int allow = 0;
			_config.GetFeatureAsBOOL("AllowSmartChapters", ref allow);
			if (allow == 0)
			{
				SmartSkipUpgradeAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#SmartSkip";
				SmartSkipPanel.Visible = true;
				lbSmartSkip.Enabled = false;
			}
		}

		/// <summary>
		/// Same gate as AllowSmartSkip, for the compression list and its upgrade link.
		/// </summary>
		private void AllowShowSqueeze()
		{
			int allow = 0;
			_config.GetFeatureAsBOOL("AllowRecompression", ref allow);
			if (allow == 0)
			{
				ShowSqueezeUpgradeAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze";
				ShowSqueezePanel.Visible = true;
				ShowSqueezeBox.Enabled = false;
			}
		}

		/// <summary>
		/// Trims the length lists to the configured maximum recording length; an empty value or
		/// zero leaves them unchanged. Example: if the helper yields 150 minutes, the hour list
		/// becomes 0 to 2 (150 / 60 + 1 = 3 items) and the minute list 0 to 59. For 45 minutes, the
		/// hour list is forced to its first item and disabled, and the minute list becomes 0 to 45.
		/// </summary>
		private void SetMaxRecordLength()
		{
			String value = null;
			_config.GetFeature("MaximumRecordingLength", ref value);
			if (value == "")
			{
				return;
			}
			ulong filetime = Convert.ToUInt64(value, 10);
			if (filetime == 0)
			{
				return;
			}

			uint duration = WebAdminHelper.GetMinutesFromULong(filetime);
			// The current selections are captured before the lists are cleared and are reapplied
			// by value after the lists are rebuilt.
			string hour = LengthHourBox.SelectedValue, minute = LengthMinuteBox.SelectedValue;
			if (duration < 60)
			{
				LengthHourBox.SelectedIndex = 0;
				LengthHourBox.Enabled = false;
			}
			else
			{
				LengthHourBox.Items.Clear();
				for (uint i = 0; i < duration / 60 + 1; i++)
				{
					ListItem item = new ListItem(i.ToString(), i.ToString());
					LengthHourBox.Items.Add(item);
				}
				this.SetSelectedByValue(LengthHourBox, hour);
			}
			LengthMinuteBox.Items.Clear();
			// Math.Min caps the minute list at 0 to 59 even when the limit spans several hours.
			for (uint i = 0; i < Math.Min(duration + 1, 60); i++)
			{
				ListItem item = new ListItem(i.ToString(), i.ToString());
				LengthMinuteBox.Items.Add(item);
			}
			this.SetSelectedByValue(LengthMinuteBox, minute);
		}

		/// <summary>
		/// Each list is rebuilt and its selection taken from the raw posted form value. Setting
		/// SelectedValue to a value the list lacks throws, and the empty catch then leaves the
		/// selection the Populate method made.
		/// </summary>
		private void PopulateFromPostBack()
		{
			// QualityBox
			this.PopulateQualityBox();
			try
			{ QualityBox.SelectedValue = this.Request.Form["QualityBox"]; }
			catch {}

			// VideoSourceBox
			this.PopulateVideoSourceBox();
			try
			{ VideoSourceBox.SelectedValue = this.Request.Form["VideoSourceBox"]; }
			catch {}

			// VideoFolderBox
			this.PopulateVideoFolderBox(ref VideoFolderBox, false);
			try
			{ VideoFolderBox.SelectedValue = this.Request.Form["VideoFolderBox"]; }
			catch {}

			// lbSmartSkip
			this.PopulateSmartSkipBox();
			try
			{ lbSmartSkip.SelectedValue = this.Request.Form["lbSmartSkip"]; }
			catch {}

			
			// ShowSqueezeBox
			this.PopulateShowSqueezeBox();
			try
			{ ShowSqueezeBox.SelectedValue = this.Request.Form["ShowSqueezeBox"]; }
			catch {}
			
			// ShowSqueezeQualityBox
			this.PopulateShowSqueezeQualityBox();
			try
			{ ShowSqueezeQualityBox.SelectedValue = this.Request.Form["ShowSqueezeQualityBox"]; }
			catch {}
			
			// ShowSqueezeStoreBox
			this.PopulateShowSqueezeStoreBox();
			try
			{ ShowSqueezeStoreBox.SelectedValue = this.Request.Form["ShowSqueezeStoreBox"]; }
			catch {}
			
			// Show or Hide ShowSqueezeQualityAndStoreBox
			this.ShowOrHideShowSqueezeQualityAndStoreBox();
		}

		/// <summary>
		/// Chooses edit or new-job population from the query string directly, because _mode is not
		/// set until after this runs in Page_Load.
		/// </summary>
		private void PopulatePageObjects()
		{
			if (Request.QueryString["mode"] == EDIT_JOB)
			{
				this.PopulateEditJobPageObjects();
			}
			else
			{
				this.PopulateNewJobPageObjects();
			}

		}

		/// <summary>
		/// Fills the form for a new manual job with defaults: the start date is today, the start
		/// time is one hour ahead, the length is 30 minutes, and the day of the week follows the
		/// date. The day-of-week list is filled but left disabled.
		/// </summary>
		private void PopulateNewJobPageObjects()
		{
			jobType = JOB_TYPE_MANUAL;			

			// Initialize popup boxes
			this.PopulateTargetStartYearBox();
			this.PopulateManualRepeatBox();
			this.PopulateQualityBox ();
			// PopulateVideoSourceBox returns the "Any Enabled" value, so the channel list starts
			// from the unified lineup.
			String deviceGuid = this.PopulateVideoSourceBox();
			this.PopulateChannelBox (deviceGuid);
			this.PopulateVideoFolderBox (ref VideoFolderBox, false);
			this.PopulateSmartSkipBox();
			this.PopulateShowSqueezeBox();
			this.PopulateShowSqueezeQualityBox();
			this.PopulateShowSqueezeStoreBox();

			// Show or Hide ShowSqueezeQualityAndStoreBox
			this.ShowOrHideShowSqueezeQualityAndStoreBox();
			
			// Show or Hide the ManualRepeatType
			this.ShowManualRepeatType();

			// Set defaults.
			this.SetStartDate();
			this.SetStartTime();
			TitleHeaderLabel.Text = "Schedule a new recording...";
			
			// Called after SetStartDate so the weekday matches today's date.
			this.SetDayOfWeekBox();
			DayOfWeekBox.Enabled = false;
			this.SetLength();
			
			// Show correct panels.
			this.ShowNewJobPanel();
			

		}

		/// <summary>
		/// Loads the job named by the "job" query value from the scheduler's serialized job list
		/// and copies its stored properties into the form. A missing id or unknown job hides the
		/// edit panel and shows the not-found text. Most property reads are wrapped on their own,
		/// so a missing property leaves only that control at its populated default.
		/// </summary>
		private void PopulateEditJobPageObjects()
		{
			SSJob	job = null;
			ShowLimits showLimits;
			String	guidString;
			String	jobs = null;
			String	tempValue = null;
			String	deviceGuid;
			bool	isEditManualJob = false;

			
			// Validate and Create Guid from QueryString
			guidString = Request.QueryString["job"];
			if (guidString == null)
			{
				this.SetFailureMessage(NOTFOUND_MSG);
				this.EditJobPanel.Visible = false;
				return;
			}
			Guid jobGuid = new Guid(guidString);

			// Get Job
			this._scheduler.GetJobs(ref jobs);
			// The whole job list is fetched and deserialized to find one job by id.
			this._jobCollection.Deserialize(jobs);
			this._jobCollection.ItemByID(jobGuid, ref job);

			// Validate Job
			if (job == null)
			{
				this.SetFailureMessage(NOTFOUND_MSG);
				this.EditJobPanel.Visible = false;
				return;
			}

			// Set Title
			job.GetProperty("Title", ref tempValue);
			// The header is HTML-encoded because a Label writes its text as raw markup, while the
			// text box encodes its own value when rendering.
			TitleHeaderLabel.Text = Server.HtmlEncode(tempValue);
			TitleText.Text = tempValue;

			// Set Type
			job.GetProperty("Rules", ref tempValue);
			// EPG jobs show their repeat as read-only text. Every other Rules value goes through
			// SetEditManualJob and gets the editable manual timing fields.
			if (tempValue == JOB_TYPE_EPG)
			{
				jobType = JOB_TYPE_EPG;

				job.GetProperty("EPGRepeat", ref tempValue);
				EPGRepeatLabel.Text = tempValue;

				this.ShowEPGRepeatType();
			}
			else
			{
				jobType = JOB_TYPE_MANUAL;
				isEditManualJob = true;
				this.SetEditManualJob(job);

				this.ShowManualRepeatType();
			}

			// Set Description
			try
			{
				job.GetProperty("Description", ref tempValue);
				DescriptionText.Text = tempValue;
			}
			catch{}

			// Set Genre
			try
			{
				job.GetProperty("Genre", ref tempValue);
				this.SetGenre(tempValue);
			}
			catch{}
			
			// Set Quality
			this.PopulateQualityBox ();
			try
			{
				job.GetProperty("GuidQuality", ref tempValue);
				this.SetQuality (tempValue);
			}
			catch{}
			
			// Set VideoSource
			deviceGuid = this.PopulateVideoSourceBox();
			try
			{
				job.GetProperty("RequestedVideoDeviceGuid", ref tempValue);
				this.SetVideoSource(tempValue);
				deviceGuid = tempValue;
			}
			catch{}
			
			// Set Channel, but first must repopulate Channel Box based on Device Guid
			this.PopulateChannelBox (deviceGuid);
			try
			{
				job.GetProperty("UniqueChannelID", ref tempValue);
				this.SetSelectedByValue (ChannelBox, tempValue);
			}
			catch {}
			
			// Set VideoFolder
			this.PopulateVideoFolderBox (ref VideoFolderBox, false);
			try
			{
				job.GetProperty("MountPointName", ref tempValue);
				this.SetVideoFolder(tempValue);
			}
			catch{}

			// Set TranscodeFolder
			this.PopulateShowSqueezeStoreBox();
			try
			{
				job.GetProperty("TargetDirectoryTranscode", ref tempValue);
				this.SetSelectedByValue(ShowSqueezeStoreBox, tempValue);
			}
			catch {}

			// Set Fixed
			try
			{
				job.GetProperty ("Fixed", ref tempValue);
				FixedCheckBox.Checked = Convert.ToBoolean(tempValue);
			}
			catch{}
		
			// SmartSkip
			this.PopulateSmartSkipBox();
			// Maps the two stored chapter properties back to the list values SetJobProperties
			// writes. An empty GenChapterList selects the default item and "0" selects Disabled.
			// Otherwise a deferred value of "0" selects Generate Immediately, and any other
			// deferred value, including empty, selects the off-peak item. A property that cannot
			// be read counts as an empty string.
			string sGenChapterList = "", sGenChapterListDeferred = "";
			
			try
			{
				try
				{
					job.GetProperty("GenChapterList", ref sGenChapterList);
				}
				catch
				{
					sGenChapterList = "";
				}
				try
				{					
					job.GetProperty("GenChapterListDeferred", ref sGenChapterListDeferred);
				}
				catch
				{
					sGenChapterListDeferred = "";
				}
				if (sGenChapterList.Length == 0)
				{
					this.SetSmartSkip("");
				}
				else if (sGenChapterList == "0")
				{
					this.SetSmartSkip("0");
				}
				else if (sGenChapterListDeferred == "0")
				{
					this.SetSmartSkip("1");
				}
				else
				{
					this.SetSmartSkip("2");
				}
			}
			catch {}
			
			// ShowSqueeze
			this.PopulateShowSqueezeBox();
			try
			{
				job.GetProperty ("AutoTranscode", ref tempValue);
				this.SetShowSqueeze(tempValue);
			}
			catch{}

			// ShowSqueezeQuality
			this.PopulateShowSqueezeQualityBox();
			try
			{
				job.GetProperty("TranscodeQuality", ref tempValue);
				this.SetSelectedByValue (ShowSqueezeQualityBox, tempValue);
			}
			catch {}
				
			// Show or Hide ShowSqueezeQualityAndStoreBox
			this.ShowOrHideShowSqueezeQualityAndStoreBox();

			// Set MaxShows
			showLimits = _expMgr.GetShowLimitsByGuid(jobGuid);
			if (showLimits == null)
			{
				this.SetSelectedByValue (MaxNumberShowsBox, "0");
			}
			else
			{
				this.SetSelectedByValue (MaxNumberShowsBox, Convert.ToString(showLimits.MaxShows));
			}
			
			// Clears any message left by earlier steps before the panels are shown.
			this.ClearMessage();

			// Show correct panels.
			this.ShowEditJobPanel(isEditManualJob);

		}

		/// <summary>
		/// Converts a duration in 100-nanosecond units to whole hours and leftover minutes,
		/// dropping seconds. Example: 54,000,000,000 becomes 5,400 seconds, then 90 minutes, then 1
		/// hour and 30 minutes.
		/// </summary>
		private void ConvertToHoursAndMinutes (long Value, ref long Hour, ref long Minutes)
		{
			long totalSeconds;

			totalSeconds = Value / 10000000;

			long totalMinutes;

			totalMinutes = totalSeconds / 60;

			long remainder;

			Hour = Math.DivRem (totalMinutes, 60, out remainder);
			
			Minutes = remainder;
		}

		/// <summary>
		/// Inverse of ConvertToHoursAndMinutes: 1 hour 30 minutes gives (60 + 30) * 60 = 5,400
		/// seconds, then 54,000,000,000 units. The seconds are computed in int arithmetic before
		/// the assignment widens them to long, and the multiplication by 10,000,000 is done on the
		/// long.
		/// </summary>
		private void ConvertFromHoursAndMinutes (ref long Duration)
		{
			int Hours = Convert.ToInt32 (LengthHourBox.SelectedValue);
			int Minutes = Convert.ToInt32 (LengthMinuteBox.SelectedValue);
			Duration = ((Hours * 60) + Minutes) * 60;
			//Duration is in 100ns units
			Duration = Duration * 10000000;
		}

		/// <summary>
		/// Builds a new manual job; the empty jobID makes SetJobProperties assign a fresh GUID and
		/// the fixed new-job defaults. On success the browser is redirected to the recordings list,
		/// and an exception from the scheduler leaves the form showing the failure text.
		/// </summary>
		private void CreateJob()
		{
			SSJob	job = new SSJobClass();
			String	jobXml = null;
			String jobID = string.Empty;
			String	jobType = JOB_TYPE_MANUAL;

			// Set Properties.
			this.SetJobProperties(ref job, jobID, jobType);

			// Serialize Job.
			job.Serialize(ref jobXml);

			// Schedule Job.
			try
			{
				// Convert.ToInt32(true) passes 1 as the second argument.
				this._scheduler.AddRecordingJob(jobXml, Convert.ToInt32(true));
				SetSuccessMessage();
				Response.Redirect("/SetupRecordings.aspx");
				
			}
			catch
			{
				this.SetFailureMessage(FAILURE_MSG);
			}
		}

		/// <summary>
		/// Also switches the label to the error CSS class; ClearMessage resets neither that class
		/// nor the colour and size set by SetSuccessMessage.
		/// </summary>
		private void SetFailureMessage(String message)
		{
			MessagePanel.Visible = true;
			MessageLabel.Text = message;
			MessageLabel.CssClass = "mainErrorText";
		}

		private void ClearMessage()
		{
			MessagePanel.Visible = false;
			MessageLabel.Text = "";
		}

		/// <summary>
		/// Refills the channel list. With a device GUID, it reads that device's UserLineup property
		/// and replaces the shared _lineup with that user lineup, or with the first user lineup
		/// when the lookup throws. With an empty GUID it keeps the current _lineup. Only channels
		/// whose Display property is "TRUE" are listed, shown as channel number and station name
		/// with the unique channel id as value, e.g. "7 - Station".
		/// </summary>
		private void PopulateChannelBox(String sVideoSourceGuid)
		{
			
			ListItem listItem;
			uint totalChannels = 0;
			SSProps channel = null, tuner = null;

			ChannelBox.Items.Clear();

			PVSConfigServiceLib.PVSConfigSingletonClass configService = new PVSConfigServiceLib.PVSConfigSingletonClass();

			string lineupStr = null, deviceStr = null;
			if (sVideoSourceGuid != "")
			{
				configService.GetDevices(ref deviceStr);
				configService.GetUserLineups(ref lineupStr);

				SSPropsCollection deviceCollection = new SSPropsCollectionClass();
				PVSLineupCollection2 lineupCollection = new PVSLineupCollection2Class();

				deviceCollection.Deserialize(deviceStr);
				lineupCollection.Deserialize(lineupStr);
				
				string		userLineupGuid;

				deviceCollection.ItemByProperty("Guid", sVideoSourceGuid, out tuner);
				try
				{
					tuner.GetProperty("UserLineup", out userLineupGuid);
					lineupCollection.ItemByID(new Guid(userLineupGuid), ref _lineup);
				}
				catch
				{
					lineupCollection.ItemByIndex(0, ref _lineup);
				}
			}
			// _lineup is read here even when no device was given, so it must already hold the
			// lineup InitServices loaded.
			_lineup.GetCount(ref totalChannels);

			for (uint k = 0; k < totalChannels; k++)
			{
				string uniqueId, station, display;
				_lineup.ItemByIndex(k, ref channel);
				channel.GetProperty("Display", out display);
				if (display == "TRUE")
				{
					string tmsChannel;
					channel.GetProperty("TMSChannel", out tmsChannel);
					channel.GetProperty("UniqueChannelID", out uniqueId);
					channel.GetProperty("StationName", out station);
					listItem = new ListItem(tmsChannel + " - " + station, uniqueId); // prefix the channel number to the station name
					ChannelBox.Items.Add(listItem);
				}
			}
		}

		/// <summary>
		/// Lists only the profiles matching the FileFormatDefault setting: QUALITY_TYPE_MPEG
		/// profiles for one format value and QUALITY_TYPE_STREAMING for the other, and none for any
		/// other value. The profile whose GUID equals that format's default gets " *" appended and
		/// is selected. Any exception leaves whatever items were added so far.
		/// </summary>
		private void PopulateQualityBox()
		{
			SSProps		profile;
			ListItem	listItem;
			uint		total;
			String		profileStr = null;
			String		title;
			String		guid;
			String		type;
			String		fileFormat = null, wmvProfileDefault = string.Empty;

			try
			{
				// The default profile GUID comes from a different setting for each file format.
				this._config.GetProperty("FileFormatDefault", ref fileFormat);

				if (fileFormat == "Windows Media")
				{
					this._config.GetProperty("WMVProfileDefault", ref wmvProfileDefault);
				}
				else if (fileFormat == "MPEG-2")
				{
					this._config.GetProperty("ProfileDefault", ref wmvProfileDefault);
				}
				
				this._config.GetProfiles(ref profileStr);
				_profileCollection.Deserialize(profileStr);
				_profileCollection.GetCount(out total);

				QualityBox.Items.Clear();

				for (uint i = 0; i < total; i++)
				{
					_profileCollection.ItemByIndex(i, out profile);
					
					profile.GetProperty("Type", out type);

					bool show = false;
					switch (type)
					{
						case "QUALITY_TYPE_MPEG":
							show = (fileFormat == "MPEG-2");
							break;
							
						case "QUALITY_TYPE_STREAMING":
							show = (fileFormat == "Windows Media");
							break;
						
						default:
							break;
					}

					if (show)
					{
						profile.GetProperty("Name", out title);
						profile.GetProperty("Guid", out guid);
						if (guid == wmvProfileDefault)
						{
							title += " *";
						}
						listItem = new ListItem(title, guid);
						QualityBox.Items.Add(listItem);
					}
				}
				QualityBox.SelectedValue = wmvProfileDefault;
			}
			catch
			{}
		}

		/// <summary>
		/// The first item's empty value means the global setting applies, and its text shows
		/// whether the configured GenChapterList is "0" (disabled) or anything else (enabled).
		/// SetJobProperties maps the other values, "0", "1" and "2", onto the two chapter
		/// properties.
		/// </summary>
		private void PopulateSmartSkipBox()
		{
			ListItem listItem;
		
			string value = null;
			lbSmartSkip.Items.Clear();
			this._config.GetProperty("GenChapterList", ref value);
			if (value == "0")
			{
				listItem = new ListItem ("Default (Disabled) ", "");
				lbSmartSkip.Items.Add (listItem);
			}
			else
			{
				listItem = new ListItem ("Default (Enabled) ", "");
				lbSmartSkip.Items.Add (listItem);
			}

			listItem = new ListItem ("Disabled", "0");
			lbSmartSkip.Items.Add (listItem);

			listItem = new ListItem ("Generate Immediately", "1");
			lbSmartSkip.Items.Add (listItem);

			listItem = new ListItem ("Generate during off peak times", "2");
			lbSmartSkip.Items.Add (listItem);

			lbSmartSkip.SelectedValue = "";
		}

		/// <summary>
		/// Follows the same pattern as the chapter list: the first, empty-valued item follows the
		/// global AutoTranscode setting, and explicit choices are stored as "FALSE" or "TRUE".
		/// </summary>
		private void PopulateShowSqueezeBox()
		{
			ListItem listItem;
			
			string sTranscode = null;
			ShowSqueezeBox.Items.Clear();
			this._config.GetProperty("AutoTranscode", ref sTranscode);
			if (sTranscode == "0")
			{
				listItem = new ListItem ("Default (Disabled) ", "");
				ShowSqueezeBox.Items.Add (listItem);
			}
			else
			{
				listItem = new ListItem ("Default (Enabled) ", "");
				ShowSqueezeBox.Items.Add (listItem);
			}

			listItem = new ListItem ("Disabled", "FALSE");
			ShowSqueezeBox.Items.Add (listItem);

			listItem = new ListItem ("Enabled", "TRUE");
			ShowSqueezeBox.Items.Add (listItem);

			ShowSqueezeBox.SelectedValue = "";
		}

		/// <summary>
		/// Lists only streaming profiles as compression targets and selects the configured
		/// TranscodeProfileDefaultWMV profile. It replaces _profileCollection with a new collection
		/// rather than reusing the one PopulateQualityBox filled.
		/// </summary>
		private void PopulateShowSqueezeQualityBox()
		{
			SSProps		profile;
			ListItem	listItem;
			String		profileStr = null;
			String		title;
			String		guid;
			String		type;
			String		defaultProfileTranscode = null;

			try
			{
				try
				{
					this._config.GetProperty("TranscodeProfileDefaultWMV", ref defaultProfileTranscode);
				}
				catch
				{
					defaultProfileTranscode = string.Empty;
				}
				this._config.GetProfiles(ref profileStr);
				
				_profileCollection = new SSPropsCollectionClass();
				_profileCollection.Deserialize(profileStr);

				uint total;
				_profileCollection.GetCount(out total);

				ShowSqueezeQualityBox.Items.Clear();

				for (uint i = 0; i < total; i++)
				{
					_profileCollection.ItemByIndex(i, out profile);
					
					profile.GetProperty("Type", out type);

					switch (type)
					{

						case "QUALITY_TYPE_STREAMING":
							profile.GetProperty("Name", out title);
							profile.GetProperty("Guid", out guid);
							listItem = new ListItem(title, guid);
							ShowSqueezeQualityBox.Items.Add(listItem);
							break;
						
						default:
							break;
					}
				}
				ShowSqueezeQualityBox.SelectedValue = defaultProfileTranscode;
			}
			catch
			{}
		}

		/// <summary>
		/// Uses the folder list builder with the transcode flag, so its default item follows
		/// TranscodeStoreDefault instead of StoreDefault.
		/// </summary>
		private void PopulateShowSqueezeStoreBox()
		{
			this.PopulateVideoFolderBox (ref ShowSqueezeStoreBox, true);
		}

		/// <summary>
		/// Fills the device list with an "Any Enabled" item followed by each configured device, by
		/// name and GUID. It selects that first item and returns the same value, so callers start
		/// with the unified lineup.
		/// </summary>
		private String PopulateVideoSourceBox()
		{
			ListItem	listItem;
			uint		count;
			String		deviceStr = null;

			this._config.GetDevices(ref deviceStr);
			_deviceCollection.Deserialize(deviceStr);
			_deviceCollection.GetCount(out count);

			VideoSourceBox.Items.Clear();
			listItem = new ListItem ("Any Enabled", "");
			VideoSourceBox.Items.Add (listItem);

			for (uint i = 0; i < count; i++)
			{
				SSProps device;
				_deviceCollection.ItemByIndex(i, out device);
				
				String		name;
				device.GetProperty("Name", out name);
				
				String		guid;
				device.GetProperty("Guid", out guid);
				
				listItem = new ListItem (name, guid);
				VideoSourceBox.Items.Add (listItem);
			}

			VideoSourceBox.SelectedValue = "";

			return ("");
		}

		/// <summary>
		/// Offers the current year and the seven after it, eight in all; text and value are both
		/// the year.
		/// </summary>
		private void PopulateTargetStartYearBox()
		{
			ListItem listItem;

			string text;
			string value;
			
			TargetStartYearBox.Items.Clear();
			for (int i=0; i<8; i++)
			{
				text = DateTime.Today.AddYears(i).Year.ToString();
				value = DateTime.Today.AddYears(i).Year.ToString();
				
				listItem = new ListItem (text, value);
				TargetStartYearBox.Items.Add (listItem);
			}

		}

		/// <summary>
		/// Reads the AllowedSchedulingFrequencies feature. The value "Once" limits the list to Once
		/// Only; any other value, or a failed read that keeps the initial "Weekly", gives all four
		/// repeat choices.
		/// </summary>
		private void PopulateManualRepeatBox()
		{
			ListItem listItem;
			string allowedSchedulingFrequencies = "Weekly";

			try
			{
				this._config.GetFeature("AllowedSchedulingFrequencies", ref allowedSchedulingFrequencies);
			}
			catch {}
			
			ManualRepeatBox.Items.Clear();
			if (allowedSchedulingFrequencies == "Once")
			{
				listItem = new ListItem ("Once Only", "Once");
				ManualRepeatBox.Items.Add (listItem);
			}
			else
			{
				listItem = new ListItem ("Once Only", "Once");
				ManualRepeatBox.Items.Add (listItem);

				listItem = new ListItem ("Weekly", "Weekly");
				ManualRepeatBox.Items.Add (listItem);

				listItem = new ListItem ("Weekdays", "Weekdays");
				ManualRepeatBox.Items.Add (listItem);

				listItem = new ListItem ("Daily", "Daily");
				ManualRepeatBox.Items.Add (listItem);
			}
		}

		/// <summary>
		/// Lists every library folder by name and description, with its full path as value. The
		/// folder whose path matches the configured default, ignoring case, also gets a "Default
		/// (...)" item with an empty value inserted at index 0, and that empty value is then
		/// selected. Example: with folders A and B and B as default, the order becomes Default (B),
		/// A, B.
		/// </summary>
		private void PopulateVideoFolderBox (ref ListBox listbox, bool bTranscode)
		{
			ListItem listItem;

			LibraryFolder[] libFolders = _libraryMgr.Folders;
			string storeDefault = null;
			listbox.Items.Clear();
			if (bTranscode)
			{
				this._config.GetProperty("TranscodeStoreDefault", ref storeDefault);
			}
			else
			{
				this._config.GetProperty("StoreDefault", ref storeDefault);
			}

			foreach (LibraryFolder folder in libFolders) 
			{
				if(folder.FullName.ToLower() == (storeDefault.ToLower()))
				{
					// add default non-existant default mountpoint to index 0
					listItem = new ListItem ("Default (" + folder.NameAndDescription + ")", "");
					listbox.Items.Insert(0, listItem);
				}
				listItem = new ListItem(folder.NameAndDescription, folder.FullName);
				listbox.Items.Add(listItem);
			}

			this.SetSelectedByValue (listbox, "");
		}

		// Called when Page Submit Button is Clicked on Edit Job Page.
		private void SaveJob(String jobID)
		{
			// Re-reads the job from the scheduler so that only form-controlled properties change
			// and the rest are kept, then sends the rewritten job back with EditRecordingJob.
			// SetJobProperties re-reads the Rules value passed to it.
			SSJob job = null;
			String	jobXml = null;
			String	jobs = null;
			String tempValue = null;

			
			// Validate and Create Guid from QueryString
			if (jobID == null)
			{
				this.SetFailureMessage(NOTFOUND_MSG);
				this.EditJobPanel.Visible = false;
				this.NewJobPanel.Visible = false;
				return;
			}
			Guid jobGuid = new Guid(jobID);

			try
			{
				// Get Job
				this._scheduler.GetJobs(ref jobs);
				this._jobCollection.Deserialize(jobs);
				this._jobCollection.ItemByID(jobGuid, ref job);

				// Validate Job
				if (job == null)
				{
					this.SetFailureMessage(NOTFOUND_MSG);
					this.EditJobPanel.Visible = false;
					this.NewJobPanel.Visible = false;
					return;
				}

				// Set Type
				job.GetProperty("Rules", ref tempValue);
				
				// Set Properties.
				this.SetJobProperties(ref job, jobID, tempValue);

				// Serialize Job.
				job.Serialize(ref jobXml);

				// Edit Job
				this._scheduler.EditRecordingJob(jobGuid, jobXml);
				// SetJobLimits, called inside SetJobProperties, shows the failure text when
				// storing the show limit fails; checking the panel keeps that text instead of
				// overwriting it with success.
				if (!MessagePanel.Visible) this.SetSuccessMessage();
			}
			catch
			{
				this.SetFailureMessage(FAILURE_MSG);
			}
		}

		/// <summary>
		/// Clamps the chosen day to the month and sets the weekday list to match. A day outside 1
		/// to 31 starts at 31, and each invalid date steps the day down by one until DateTime
		/// accepts it, so day 31 in a 30-day month becomes 30 and in a 28-day month 28. If the day
		/// reaches 0, e.g. when the year text is not a number, the date falls back to one hour from
		/// now and all three lists are reset to it.
		/// </summary>
		private void SetDayOfWeekBox()
		{
			int TargetStartDate;
			DateTime TargetDate;
			TargetStartDate = Convert.ToInt32(TargetStartDateBox.SelectedValue);
			if (TargetStartDate > 31 || TargetStartDate <= 0) { TargetStartDate = 31; };
			
			while (true)
			{
				if (TargetStartDate == 0)
				{
					TargetDate = DateTime.Now.AddHours(1.0);
					TargetStartMonthBox.SelectedValue = TargetDate.Month.ToString();
					TargetStartDateBox.SelectedValue = TargetDate.Day.ToString();
					TargetStartYearBox.SelectedValue = TargetDate.Year.ToString();
				}
				else
				{
					try
					{
						TargetDate = new DateTime(int.Parse(TargetStartYearBox.SelectedValue), int.Parse(TargetStartMonthBox.SelectedValue), TargetStartDate);
					}
					catch
					{
						TargetStartDate--;
						continue;
					}
				}		
				break;
			}	
			TargetStartDateBox.SelectedValue = TargetDate.Day.ToString();
			// The weekday is matched by text, so DayOfWeekBox items need the English DayOfWeek
			// names as their text.
			SetSelectedByText(DayOfWeekBox, TargetDate.DayOfWeek.ToString());

		}

		/// <summary>
		/// Fills the manual timing fields of an existing job. The stored 24-hour value is split
		/// into the 12-hour list and AM/PM: 0 becomes 12 AM, 12 becomes 12 PM, 15 becomes 3 PM. All
		/// of it runs in one try block, so the first failing step leaves the remaining fields at
		/// their defaults.
		/// </summary>
		private void SetEditManualJob(SSJob job)
		{
			String tempValue = null;
			String manualRepeat = null;
			int hour;
			long lengthHours = 0;
			long lengthMinutes = 0;

			try
			{
				// The year list must exist before the stored year can be selected.
				this.PopulateTargetStartYearBox();

				// Set Manual Repeat
				job.GetProperty("ManualRepeat", ref manualRepeat);
				this.PopulateManualRepeatBox();
				this.SetSelectedByValue(ManualRepeatBox, manualRepeat);

				// Set Date
				job.GetProperty("TimeParameterDay", ref tempValue);						
				this.SetSelectedByValue(TargetStartDateBox, tempValue);
				job.GetProperty("TimeParameterMonth", ref tempValue);						
				this.SetSelectedByValue(TargetStartMonthBox, tempValue);
				job.GetProperty("TimeParameterYear", ref tempValue);						
				this.SetSelectedByValue(TargetStartYearBox, tempValue);

				// Set Day of Week
				job.GetProperty("TimeParameterDayOfWeek", ref tempValue);						
				this.SetSelectedByValue(DayOfWeekBox, tempValue);

				// Set Time
				job.GetProperty("TimeParameterHour", ref tempValue);
				hour = Convert.ToInt32(tempValue);
				if (hour == 0)
				{
					this.SetSelectedByValue(TimeHourBox, "12");
					this.SetSelectedByValue(TimeDayBox, "AM");
				}
				else if (hour == 12)
				{
					this.SetSelectedByValue(TimeHourBox, "12");					
					this.SetSelectedByValue(TimeDayBox, "PM");
				}
				else if (hour > 12)
				{
					hour = (hour - 12);						
					this.SetSelectedByValue(TimeHourBox, hour.ToString());
					this.SetSelectedByValue(TimeDayBox, "PM");								
				}
				else
				{
					this.SetSelectedByValue(TimeHourBox, hour.ToString());
					this.SetSelectedByValue(TimeDayBox, "AM");
				}
				
				job.GetProperty("TimeParameterMinute", ref tempValue);
				this.SetSelectedByValue(TimeMinuteBox, tempValue);

				// Set Length
				job.GetProperty("Duration", ref tempValue);
				this.ConvertToHoursAndMinutes (Convert.ToInt64(tempValue), ref lengthHours, ref lengthMinutes);
				this.SetSelectedByValue(LengthHourBox, lengthHours.ToString());
				this.SetSelectedByValue(LengthMinuteBox, lengthMinutes.ToString());

				// Disables the date parts the stored repeat does not use, as
				// ManualRepeatBox_Changed does, but never enables any.
				if (manualRepeat == "Daily" || manualRepeat == "Weekdays")
				{
					DayOfWeekBox.Enabled		= false;
					TargetStartDateBox.Enabled	= false;
					TargetStartMonthBox.Enabled	= false;
					TargetStartYearBox.Enabled	= false;
				}
				else if (manualRepeat == "Weekly")
				{
					TargetStartDateBox.Enabled	= false;
					TargetStartMonthBox.Enabled	= false;
					TargetStartYearBox.Enabled	= false;
				}
				else if (manualRepeat == "Once")
				{
					DayOfWeekBox.Enabled		= false;
				}
			}
			catch{}
		
		}

		/// <summary>
		/// Copies the form into the job. An empty jobID marks a new job, and a fresh GUID, Manual
		/// rules and fixed placeholder properties are written first; otherwise the job's own Rules
		/// value overrides the jobType argument. Timing, duration and channel are written only for
		/// manual jobs, so the schedule of an EPG job is left as stored.
		/// </summary>
		private void SetJobProperties(ref SSJob job, String jobID, String jobType)
		{
			int hour24;
			long Duration = 0;
			string jobGuid;
			
			if (jobID == string.Empty)
			{
				jobGuid = Guid.NewGuid().ToString();
				job.SetProperty("GUID", jobGuid);
				job.SetProperty("Rules", "Manual");
				job.SetProperty("ManualRepeat", this.ManualRepeatBox.SelectedValue);
				job.SetProperty("FileFormat", "FileFormat NULL");
				job.SetProperty("TranscodeFormat", "FileFormat NULL");
				job.SetProperty("Language", "NULL");
				job.SetProperty("TimeParameterMilliseconds", "0");
				job.SetProperty("TimeParameterSecond", "0");
				job.SetProperty("Security", ""); // clear the one-time deprecated Security property
				job.SetProperty("DeleteSourceOnTranscode", "");
				job.SetProperty("User", "");
				job.SetProperty("TargetDirectoryTranscode", "");
				// Overwritten below by the compression quality selection.
				job.SetProperty("TranscodeQuality", DEFAULT_QUALITY_GUID);
			}
			else
			{
				// Keep Job's current type.
				jobGuid = new Guid(jobID).ToString();
				job.GetProperty("Rules", ref jobType);
			}

			// Limits
			this.SetJobLimits(jobGuid);

			// Basic Properties
			job.SetProperty("DisplayTitle", TitleText.Text);
			job.SetProperty("Title", TitleText.Text);
			job.SetProperty("Description", DescriptionText.Text);
			job.SetProperty("Genre", this.GenreBox.SelectedValue.ToString());
			
			// Quality set to a special string which is interpreted by the Recording Engine to mean use defaults
			String defaultRecordQuality;
			defaultRecordQuality = "";
			this._config.GetProperty("ProfileDefault", ref defaultRecordQuality);
			// Choosing the configured default profile stores DEFAULT_QUALITY_GUID instead of that
			// profile's GUID.
			if (QualityBox.SelectedValue == defaultRecordQuality)
				job.SetProperty("GuidQuality", DEFAULT_QUALITY_GUID);
			else
				job.SetProperty("GuidQuality", QualityBox.SelectedValue);

			// Set the Device if specified
			if (VideoSourceBox.SelectedValue == "")
			{
				job.SetProperty("RequestedVideoDeviceGuid", "");
			}
			else
			{
				job.SetProperty("RequestedVideoDeviceGuid", VideoSourceBox.SelectedValue);
			}

			// If MountPoint is default LibraryManager handles it correctly
			String defaultStoreFolder;
			defaultStoreFolder = "";
			this._config.GetProperty("StoreDefault", ref defaultStoreFolder);
			// A folder equal to StoreDefault is stored as an empty mount point, the same as
			// choosing the Default item.
			if (VideoFolderBox.SelectedValue == defaultStoreFolder)
				job.SetProperty("MountPointName", "");
			else
				job.SetProperty("MountPointName", VideoFolderBox.SelectedValue);
			
			
			String isFixed = this.FixedCheckBox.Checked.ToString();
			job.SetProperty("Fixed", isFixed);

			// ShowSqueeze Properties
			job.SetProperty("TargetDirectoryTranscode", this.ShowSqueezeStoreBox.SelectedValue);
			job.SetProperty("TranscodeQuality", this.ShowSqueezeQualityBox.SelectedValue);
			job.SetProperty("AutoTranscode", this.ShowSqueezeBox.SelectedValue);
			// Maps the chapter list onto two properties. "" clears both, and "0" sets
			// GenChapterList to "0". "1" sets it to "1" with deferral "0", and "2" sets "1" with
			// deferral "1". PopulateEditJobPageObjects reverses this mapping when loading.
			if (this.lbSmartSkip.SelectedValue == "")
			{
				job.SetProperty ("GenChapterList", "");
				job.SetProperty ("GenChapterListDeferred", "");
			}
			else if (this.lbSmartSkip.SelectedValue == "0")
			{
				job.SetProperty ("GenChapterList", "0");
				job.SetProperty ("GenChapterListDeferred", "");
			}
			else if (this.lbSmartSkip.SelectedValue == "1")
			{
				job.SetProperty("GenChapterList", "1");
				job.SetProperty ("GenChapterListDeferred", "0");
			}
			else if (this.lbSmartSkip.SelectedValue == "2")
			{
				job.SetProperty("GenChapterList", "1");
				job.SetProperty ("GenChapterListDeferred", "1");
			}

			if (jobType == JOB_TYPE_MANUAL)
			{
				// Set Time
				hour24 = Convert.ToInt32(TimeHourBox.SelectedValue);
				// Converts 12-hour input to 24-hour: 3 PM becomes 15, 12 PM stays 12, 12 AM
				// becomes 0, and other AM hours are unchanged.
				if (TimeDayBox.SelectedValue == "PM")
				{						
					if (hour24 < 12) { hour24 += 12; };
				}
				else
				{
					if (hour24 == 12) { hour24 = 0; }								
				}

				// Convert to string
				job.SetProperty("TimeParameterHour", Convert.ToString(hour24));
				job.SetProperty ("TimeParameterMinute", this.TimeMinuteBox.SelectedValue);
				job.SetProperty("TimeParameterDayOfWeek", DayOfWeekBox.SelectedValue);

				// Start Date.
				job.SetProperty ("ManualRepeat", this.ManualRepeatBox.SelectedValue);
				// Repeating jobs are anchored to today's date; only Once uses the chosen date.
				if (ManualRepeatBox.SelectedValue == "Once")
				{				
					job.SetProperty("TimeParameterMonth", this.TargetStartMonthBox.SelectedValue);
					job.SetProperty("TimeParameterYear", this.TargetStartYearBox.SelectedValue);
					job.SetProperty("TimeParameterDay", this.TargetStartDateBox.SelectedValue);
				}				
				else
				{					
					job.SetProperty("TimeParameterMonth", DateTime.Today.Month.ToString());
					job.SetProperty("TimeParameterYear", DateTime.Today.Year.ToString());
					job.SetProperty("TimeParameterDay", DateTime.Today.Day.ToString());
				}

				// Length				
				this.ConvertFromHoursAndMinutes (ref Duration);				
				job.SetProperty ("Duration", Convert.ToString(Duration));

				// Channel
				job.SetProperty("UniqueChannelID", this.ChannelBox.SelectedValue);
				PVSCOMBaseLib.SSProps pfChannel = null;
				// The channel number is looked up in _lineup, which must be the lineup the channel
				// list was built from in this request: the unified lineup from InitServices unless
				// PopulateChannelBox replaced it.
				_lineup.ItemByUniqueID(this.ChannelBox.SelectedValue, ref pfChannel);
				string pfChannelNum;
				pfChannel.GetProperty("TMSChannel", out pfChannelNum);
				job.SetProperty("Channel", pfChannelNum);
			}
		}

		/// <summary>
		/// Stores the chosen maximum number of shows for the job's GUID with the expiration
		/// manager, apart from the job itself. Any failure, including a non-numeric list value,
		/// shows the failure text without stopping the save.
		/// </summary>
		private void SetJobLimits(String GUID)
		{
			ShowLimits showLimits;
			Guid jobGuid;
			
			try
			{	
				jobGuid = new Guid(GUID);
				
				showLimits = new ShowLimits (jobGuid, Convert.ToInt32(MaxNumberShowsBox.SelectedValue));
				_expMgr.SetShowLimits (showLimits);
			}
			catch
			{
				this.SetFailureMessage(FAILURE_MSG);
			}				

		}

		private void SetGenre(String tempValue)
		{
			try
			{
				this.SetSelectedByValue (GenreBox, tempValue);
			}
			catch {}

		}

		/// <summary>
		/// Defaults the start to one hour from now in 12-hour form; a result of hour 0 is selected
		/// as 12 AM.
		/// </summary>
		private void SetStartTime()
		{
			DateTime currentTime = DateTime.Now;
			currentTime = currentTime.AddHours(1.0);
			int intValue = currentTime.Hour;
			
			try
			{
				if (intValue == 0)
				{
					this.SetSelectedByValue(TimeHourBox, "12");
					this.SetSelectedByValue(TimeDayBox, "AM");
				}
				else if (intValue == 12)
				{
					this.SetSelectedByValue(TimeHourBox, "12");
					this.SetSelectedByValue(TimeDayBox, "PM");
				}
				else if (intValue > 12)
				{
					intValue = (intValue - 12);						
					this.SetSelectedByValue(TimeHourBox, Convert.ToString(intValue));
					this.SetSelectedByValue(TimeDayBox, "PM");								
				}
				else
				{
					this.SetSelectedByValue(TimeHourBox, Convert.ToString(intValue));
					this.SetSelectedByValue(TimeDayBox, "AM");								
				}
			}
			catch {}
		}

		/// <summary>
		/// Month and day are selected by value, the year by its text.
		/// </summary>
		private void SetStartDate()
		{
			try
			{
				this.SetSelectedByValue(TargetStartMonthBox, DateTime.Today.Month.ToString());
				this.SetSelectedByValue(TargetStartDateBox, DateTime.Today.Day.ToString());
				this.SetSelectedByText (TargetStartYearBox, DateTime.Today.Year.ToString());
			}
			catch {}
		}

		/// <summary>
		/// Unlike SetFailureMessage, it leaves the CSS class alone and sets the colour and font
		/// size directly.
		/// </summary>
		private void SetSuccessMessage()
		{
			MessagePanel.Visible = true;
			MessageLabel.Text = SUCCESS_MSG;
			MessageLabel.ForeColor = Color.White;
			MessageLabel.Font.Size = FontUnit.Medium;
		}

		/// <summary>
		/// Only the minute list is set, giving a 30-minute default with the hour list on whatever
		/// it already holds.
		/// </summary>
		private void SetLength()
		{
			try
			{
				this.SetSelectedByValue(LengthMinuteBox, "30");
			}
			catch {}
		}

		/// <summary>
		/// The stored DEFAULT_QUALITY_GUID is mapped to the value "Default" before selection; any
		/// other value is treated as a profile GUID.
		/// </summary>
		private void SetQuality(String tempValue)
		{
			try
			{
				if (tempValue == DEFAULT_QUALITY_GUID)
					this.SetSelectedByValue(QualityBox, "Default");
				else
					this.SetSelectedByValue (QualityBox, tempValue);
			}
			catch {}

		}

		private void SetSmartSkip(String setting)
		{
			try
			{
				this.SetSelectedByValue (lbSmartSkip, setting);
			}
			catch {}
		}

		private void SetShowSqueeze(String jobTranscode)
		{
			try
			{
				this.SetSelectedByValue (ShowSqueezeBox, jobTranscode);
			}
			catch {}
		}

		private void SetVideoSource(String jobDevice)
		{
			try
			{
				this.SetSelectedByValue (VideoSourceBox, jobDevice);
			}
			catch {}
		}

		/// <summary>
		/// An empty stored folder selects the configured StoreDefault path, so the folder's own
		/// entry is chosen rather than the Default item.
		/// </summary>
		private void SetVideoFolder(String jobFolder)
		{
			String value = null;

			try
			{
				if (jobFolder == string.Empty)
				{
					this._config.GetProperty("StoreDefault", ref value);
					this.SetSelectedByValue (VideoFolderBox, value);
				}
				else
				{
					this.SetSelectedByValue (VideoFolderBox, jobFolder);
				}
			}
			catch {}
		}

		/// <summary>
		/// The edit title shows in both cases; the manual timing panel appears only for manual
		/// jobs, while EPG jobs show their repeat as a label.
		/// </summary>
		private void ShowEditJobPanel(bool IsEditManualJob)
		{
			NewJobTitlePanel.Visible	= false;
			EditJobTitlePanel.Visible	= true;
			TitleHeaderPanel.Visible	= true;
			if (IsEditManualJob)
			{
				NewJobPanel.Visible	= true;
			}
			else
			{
				NewJobPanel.Visible	= false;
			}
			EditJobPanel.Visible		= true;
		}

		private void ShowEPGRepeatType()
		{
			EPGRepeatLabel.Visible	= true;
			ManualRepeatBox.Visible = false;
		}

		private void ShowManualRepeatType()
		{
			EPGRepeatLabel.Visible	= false;
			ManualRepeatBox.Visible	= true;
		}
		
		private void ShowNewJobPanel()
		{
			NewJobTitlePanel.Visible	= true;
			EditJobTitlePanel.Visible	= false;
			TitleHeaderPanel.Visible	= true;
			NewJobPanel.Visible			= true;
			EditJobPanel.Visible		= true;
		}

		/// <summary>
		/// Hides the compression settings, then shows them when the selected item's text contains
		/// "Enabled". That matches both "Enabled" and "Default (Enabled) ", so inheriting an
		/// enabled global setting also shows them, while "Disabled" and "Default (Disabled) " hide
		/// them.
		/// </summary>
		private void ShowOrHideShowSqueezeQualityAndStoreBox()
		{
			ShowSqueezeSettingsPanel.Visible = false;
			ShowSqueezeQualityBox.Visible	= false;
			ShowSqueezeStoreBox.Visible		= false;
			
			if (ShowSqueezeBox.SelectedItem.Text.IndexOf("Enabled") >= 0)
			{
				ShowSqueezeSettingsPanel.Visible = true;
				ShowSqueezeQualityBox.Visible	= true;
				ShowSqueezeStoreBox.Visible		= true;
			}
		}

		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Attaches the control event handlers, then hands over to the base class's OnInit overload
		/// with this page's header image.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e, WebAdminImageHeaders.RecordImageHeader);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ManualRepeatBox.SelectedIndexChanged += new System.EventHandler(this.ManualRepeatBox_Changed);
			this.TargetStartMonthBox.SelectedIndexChanged += new System.EventHandler(this.TargetStartMonthBox_Changed);
			this.TargetStartDateBox.SelectedIndexChanged += new System.EventHandler(this.TargetStartDateBox_Changed);
			this.TargetStartYearBox.SelectedIndexChanged += new System.EventHandler(this.TargetStartYearBox_Changed);
			this.VideoSourceBox.SelectedIndexChanged += new System.EventHandler(this.VideoSourceBox_Changed);
			this.ShowSqueezeBox.SelectedIndexChanged += new EventHandler(this.ShowSqueezeBox_Changed);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}

}
