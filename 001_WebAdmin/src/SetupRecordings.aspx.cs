/*
 * Shows either the scheduled recording jobs or the upcoming recordings in one HTML table, chosen
 * by the "display" query string, and lets the user edit or delete jobs, block single upcoming
 * episodes, or stop whatever is recording now. Page_Load creates new scheduler and collection
 * objects on every request, fills the table, and then enables the stop button only when active
 * recordings exist. Rows and their buttons are rebuilt on every load, postbacks included, so the
 * Command handlers wired to them can fire. On a postback the message panel is cleared during Load,
 * before control events run, so a delete handler can tell from MessagePanel.Visible whether its
 * own call failed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using PVSConfigServiceLib;
using PVSSchedulerLib;
using PVSSchedulerServiceLib;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public class SetupRecordings : WebAdminBasePage
	{
		protected System.Web.UI.WebControls.Label		MessageLabel	= new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Panel		MessagePanel	= new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Button		CreateButton	= new System.Web.UI.WebControls.Button();

		protected System.Web.UI.HtmlControls.HtmlTable		ItemTable;
		protected System.Web.UI.WebControls.LinkButton		LinkButtonRecordingManager;
		protected System.Web.UI.WebControls.LinkButton		LinkButtonUpcomingRecordings;
		protected System.Web.UI.WebControls.Button			StopRecordings;
		protected System.Web.UI.WebControls.Table			Table1;

		/// <summary>
		/// Data rows alternate between these two colours, starting with the first.
		/// </summary>
		private readonly string BACKGROUND_COLOR_1 = "#BBCEF2";
		private readonly string BACKGROUND_COLOR_2 = "#7AA1E6";

		private readonly string DISPLAY = "display";

		private readonly string RECORDING_STOPPED = "The recording was stopped successfully.";
		private readonly string RECORDING_STOP_FAILED = "The recording could not be stopped.";
		private readonly string RECORDING_DELETE_FAILED = "The episode could not be deleted.";
		private readonly string JOB_DELETE_FAILED = "The job could not be deleted.";

		/// <summary>
		/// Created anew in each Page_Load; GetActiveRecordings also casts it to IPVSDispatcher.
		/// </summary>
		private PVSSchedulerServiceLib.IPVSScheduler	_scheduler;

		private PVSSchedulerLib.ISSJobCollection			_jobCollection;
		/// <summary>
		/// Filled only by FillUpcomingRecordings, and DeleteRecording looks episodes up by ID here,
		/// so a delete only finds its episode when the postback arrives with display=ur.
		/// </summary>
		private PVSSchedulerLib.ISSRecordingCollection		_recordingCollection;

		#region Event Handlers
		/// <summary>
		/// Blocks every recording that is active now; on success the button is disabled, because
		/// nothing is left to stop. Any exception rethrown by EndCurrentRecordings becomes the
		/// failure message.
		/// </summary>
		protected void StopRecordings_Click(Object sender, System.EventArgs e) 
		{
			try 
			{
				EndCurrentRecordings();
				StopRecordings.Enabled = false;
				SetSuccessMessage(RECORDING_STOPPED);
			} 
			catch 
			{
				SetFailureMessage(RECORDING_STOP_FAILED);
			}
		}

		protected void CreateButton_Click(Object sender, System.EventArgs e) 
		{
			Response.Redirect("/EditJob.aspx?mode=new");
		}

		/// <summary>
		/// CommandArgument holds the URL-encoded GUID set on this row's button in
		/// FillUpcomingRecordings.
		/// </summary>
		private void UpcomingRecordingsDeleteButton_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e) 
		{
			DeleteRecording(e.CommandArgument.ToString());
			// The panel is visible here only if DeleteRecording just set a failure message, since
			// Page_Load cleared it on this postback; on success the page reloads the upcoming
			// list.
			if (!MessagePanel.Visible) Response.Redirect("/SetupRecordings.aspx?display=ur");
		}

		private void JobsDeleteButton_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			DeleteJob(e.CommandArgument.ToString());
			if (!MessagePanel.Visible) Response.Redirect("/SetupRecordings.aspx");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Each request starts with empty collections, filled by the Fill methods below.
			_scheduler				= new PVSSchedulerSingletonClass();
			_jobCollection			= new SSJobCollectionClass();
			_recordingCollection	= new SSRecordingCollectionClass();
			
			// Any value other than "ur", including a missing one, shows the job list.
			string display			= Request.QueryString[DISPLAY];
			
			if (display == "ur") 
			{
				FillUpcomingRecordings();
			} 
			else 
			{
				FillRecordingManager();
			}
			
			CheckStopCurrentRecording();
			
			if (this.Page.IsPostBack) 
			{
				ClearMessage();
			}
		}

		private void LinkButtonRecordingManager_Click(Object sender, System.EventArgs e)
		{
			Response.Redirect("/SetupRecordings.aspx");
		}

		private void LinkButtonUpcomingRecordings_Click(Object sender, System.EventArgs e)
		{
			Response.Redirect("/SetupRecordings.aspx?display=ur");
		}

		/// <summary>
		/// The argument was URL-encoded when the button was built, so it goes straight into the
		/// query string.
		/// </summary>
		private void RecordingManagerOptionButton_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			Response.Redirect("/EditJob.aspx?mode=edit&job=" + e.CommandArgument);
		}
		#endregion		

		#region Private Methods
		/// <summary>
		/// This function calls the statndard GetActiveRecordings but it returns
		/// a SSRecordingCollectionClass because that's what we work with in this class.
		/// </summary>
		private PVSSchedulerLib.SSRecordingCollectionClass GetActiveRecordings()
		{
			IPVSDispatcher			pDispatch;
			string					recrds = null;
			SSRecordingCollectionClass		collection;
			
			// The scheduler object also exposes the dispatcher interface, which returns active
			// recordings as a serialized string.
			pDispatch = (IPVSDispatcher)_scheduler;
			collection = new SSRecordingCollectionClass();

			// Exceptions are not caught here; both callers handle them.
			pDispatch.GetActiveRecordings(ref recrds);
			collection.Deserialize(recrds);

			return collection;
		}

		private void CheckStopCurrentRecording() 
		{
			uint		count = 0;
			
			try
			{
				PVSSchedulerLib.SSRecordingCollectionClass collection;
				
				collection = GetActiveRecordings();
				collection.GetCount(ref count);
				
				// Disabled first, so a count of zero leaves it off; if the scheduler call throws
				// before this line, the button keeps its earlier state.
				StopRecordings.Enabled = false;
			
				if (count > 0) 
				{
					StopRecordings.Enabled = true;
				}
			}
			catch
			{
				// Cannot verify whether recordings exist.
			}
		}

		/// <summary>
		/// Serializes all active recordings and passes them to AddBlockedRecordings, the same route
		/// DeleteRecording uses for a single episode.
		/// </summary>
		private void EndCurrentRecordings() 
		{
			PVSSchedulerLib.SSRecordingCollectionClass collection;
			string coll = null;

			try
			{
				collection = GetActiveRecordings();
				collection.Serialize(ref coll);

				_scheduler.AddBlockedRecordings(coll);
			}
			catch
			{
				// Rethrown so StopRecordings_Click can show the failure message.
				throw;
			}
		}

		/// <summary>
		/// Removes an episode by adding a one-item collection to the scheduler's blocked
		/// recordings; the episode is not removed from the collection.
		/// </summary>
		private void DeleteRecording(String recordingID) 
		{
			SSRecording				recording = null;
			PVSSchedulerLib.SSRecordingCollection		recCollection;
			string					finalSchedulingCollectionXML = null;
			Guid					gid;

			// A malformed ID throws here, outside the try, so it does not become the failure
			// message.
			gid = new Guid(recordingID);

			try 
			{
				recCollection	= new PVSSchedulerLib.SSRecordingCollectionClass();
				_recordingCollection.ItemByID(gid, ref recording);
				recCollection.Insert(recording);
				recCollection.Serialize(ref finalSchedulingCollectionXML);

				_scheduler.AddBlockedRecordings(finalSchedulingCollectionXML);
			}
			catch
			{
				SetFailureMessage(RECORDING_DELETE_FAILED);
			}
		}

		private void DeleteJob(String sJobID) 
		{
			try 
			{
				// Unlike DeleteRecording, the GUID is parsed inside the try, so a bad ID shows
				// JOB_DELETE_FAILED.
				_scheduler.RemoveRecordingJob(new Guid(sJobID));
			}
			catch
			{
				SetFailureMessage(JOB_DELETE_FAILED);
			}
		}

		/// <summary>
		/// Builds the title row; colspan should match the data column count, 4 for jobs and 6 for
		/// upcoming recordings.
		/// </summary>
		private HtmlTableRow CreateFirstRow(String text, int colspan) 
		{
			HtmlTableRow row = new HtmlTableRow();

			row.Attributes.Add("bgcolor", "#00659C");

			HtmlTableCell cell = new HtmlTableCell();
			// The text is inserted without encoding; both callers pass fixed titles.
			cell.Controls.Add(new LiteralControl("<font size=\"3\" color=\"#FFFFFF\">" + text + "</font>"));
			cell.Attributes.Add("colspan", colspan.ToString());
			row.Cells.Add(cell);

			return row;
		}

		private void CreateRecordingManagerTableHeader() 
		{
			ItemTable.Rows.Clear();

			HtmlTableRow row = CreateFirstRow("Recording Manager", 4);
			ItemTable.Rows.Add(row);

			// The link for the current view is disabled and highlighted; the other stays
			// clickable.
			LinkButtonRecordingManager.Enabled		= false;
			LinkButtonRecordingManager.BackColor	= Color.Aquamarine;

			LinkButtonUpcomingRecordings.Enabled	= true;
			LinkButtonUpcomingRecordings.BackColor	= Color.Transparent;
		}

		private void CreateUpcomingRecordingsTableHeader() 
		{
			ItemTable.Rows.Clear();

			HtmlTableRow row = CreateFirstRow("Upcoming Recordings", 6);
			ItemTable.Rows.Add(row);

			LinkButtonRecordingManager.Enabled		= true;
			LinkButtonRecordingManager.BackColor	= Color.Transparent;

			LinkButtonUpcomingRecordings.Enabled	= false;
			LinkButtonUpcomingRecordings.BackColor	= Color.Aquamarine;
		}

		/// <summary>
		/// The table is cleared and given its header only after the job list loads, so if GetJobs
		/// fails the table is left as it was; an exception partway through keeps the rows already
		/// added.
		/// </summary>
		private void FillRecordingManager() 
		{
			uint			count = 0;
			string			jobs = null;

			try 
			{
				_scheduler.GetJobs(ref jobs);
				_jobCollection.Deserialize(jobs);
				_jobCollection.GetCount(ref count);

				CreateRecordingManagerTableHeader();
				
				string color = BACKGROUND_COLOR_1;
				
				for (uint i = 0; i < count; ++i) 
				{
					PVSSchedulerLib.SSJob job = null;

					_jobCollection.ItemByIndex(i, ref job);

					HtmlTableRow row = new HtmlTableRow();
					HtmlTableCell cell = new HtmlTableCell();

					// Job Title
					string s = null;
					job.GetProperty("DisplayTitle", ref s);
					cell.Controls.Add(new LiteralControl(Server.HtmlEncode(s)));
					row.Cells.Add(cell);

					// Repeat Setting
					cell = new HtmlTableCell();
					job.GetProperty("Rules", ref s);
					// EPG-based jobs show their EPG repeat text; any other rule value shows the
					// manual repeat text, reusing the same string variable.
					if (s == "EPG") 
					{
						job.GetProperty("EPGRepeat", ref s);
					} 
					else 
					{
						job.GetProperty("ManualRepeat", ref s);
					}

					cell.Controls.Add(new LiteralControl(s));
					row.Cells.Add(cell);

					// Edit Job Button
					cell = new HtmlTableCell();
					job.GetProperty("GUID", ref s);
					
					Button button = new Button();
					button.Command				+= new CommandEventHandler(this.RecordingManagerOptionButton_Command);
					button.Text					= "Edit";
					button.CommandArgument		= Server.UrlEncode(s);
					
					cell.Controls.Add(button);
					row.Cells.Add(cell);

					// Delete Job Button
					cell = new HtmlTableCell();
					job.GetProperty("GUID", ref s);
					
					Button delButton = new Button();
					delButton.Command				+= new CommandEventHandler(JobsDeleteButton_Command);
					delButton.Text					= "Delete this Job";
					delButton.CommandArgument		= Server.UrlEncode(s);

					cell.Controls.Add(delButton);
					row.Cells.Add(cell);

					row.BgColor = color;
					ItemTable.Rows.Add(row);

					// Alternation example: row 0 gets BACKGROUND_COLOR_1, row 1
					// BACKGROUND_COLOR_2, row 2 BACKGROUND_COLOR_1.
					if (color == BACKGROUND_COLOR_1) 
					{
						color = BACKGROUND_COLOR_2;
					} 
					else 
					{
						color = BACKGROUND_COLOR_1;
					}
				}
			} 
			catch 
			{
				// Do nothing
			}
		}

		/// <summary>
		/// Unlike FillRecordingManager, the header is always drawn; if loading fails, count stays 0
		/// and only the header row shows.
		/// </summary>
		private void FillUpcomingRecordings() 
		{
			uint			count = 0;
			string			upcomingRecordings = null;

			try 
			{
				_scheduler.GetUpcomingRecordings(ref upcomingRecordings);
				_recordingCollection.Deserialize(upcomingRecordings);
				_recordingCollection.GetCount(ref count);
			} 
			catch 
			{
				// Do nothing
			}

			CreateUpcomingRecordingsTableHeader();
			
			string color = BACKGROUND_COLOR_1;
			
			try 
			{
				for (uint i = 0; i < count; ++i) 
				{
					string property = null;
					string title;
					string epTitle = "";
					DateTime begin	= DateTime.Today;
					DateTime end	= DateTime.Today;

					SSRecording rec = null;
					_recordingCollection.ItemByIndex(i, ref rec);

					HtmlTableRow row = new HtmlTableRow();
					HtmlTableCell cell = new HtmlTableCell();

					// Recording Name/Ep

					rec.GetProperty("DisplayTitle", ref property);
					title = property;
					try 
					{
						// A recording whose EpisodeTitle read throws is shown with its display
						// title alone.
						rec.GetProperty("EpisodeTitle", ref epTitle);
					} 
					catch {epTitle = "";}

					if (epTitle.Length > 0) 
					{
						title = title + ": " + epTitle;
					}

					cell.Controls.Add(new LiteralControl(Server.HtmlEncode(title)));
					row.Cells.Add(cell);

					// Channel
					cell = new HtmlTableCell();
					rec.GetProperty("Channel", ref property);
					cell.Controls.Add(new LiteralControl(Server.HtmlEncode(property)));
					row.Cells.Add(cell);

					// Date
					rec.GetProperty("TargetStart", ref property);
					// Date and start time come from this helper, not from the TargetStart string
					// read above.
					WebAdminHelper.GetRecordingBeginEndTime(rec, ref begin, ref end);
					cell = new HtmlTableCell();
					cell.Controls.Add(new LiteralControl(begin.ToShortDateString()));
					row.Cells.Add(cell);

					// Time
					rec.GetProperty("TargetDuration", ref property);
					// TargetDuration is in 100-nanosecond ticks: 18000000000 / 10000000 = 1800 s,
					// then 1800 / 60 = 30 min, so a 20:00 start shows 20:00-20:30. Integer
					// division drops leftover seconds, so 90 s shows as 1 minute.
					long duration		= System.Convert.ToInt64(property) / 10000000; // 10 million in a second
					long durationMin	= duration / 60; // 60 in a minute
					cell = new HtmlTableCell();
					// The end time is begin plus the duration, not the end value the helper
					// returned.
					cell.Controls.Add(new LiteralControl(begin.ToShortTimeString() + "-" + begin.AddMinutes(durationMin).ToShortTimeString()));
					row.Cells.Add(cell);

					// Day
					cell = new HtmlTableCell();
					cell.Controls.Add(new LiteralControl(begin.DayOfWeek.ToString()));
					row.Cells.Add(cell);

					// Delete This Episode
					cell = new HtmlTableCell();

					rec.GetProperty("GUID", ref property);
					Button delButton = new Button();
					delButton.Command				+= new CommandEventHandler(UpcomingRecordingsDeleteButton_Command);
					delButton.Text					= "Delete this episode";
					delButton.CommandArgument		= Server.UrlEncode(property);

					cell.Controls.Add(delButton);
					row.Cells.Add(cell);

					row.BgColor = color;
					ItemTable.Rows.Add(row);

					if (color == BACKGROUND_COLOR_1) 
					{
						color = BACKGROUND_COLOR_2;
					} 
					else 
					{
						color = BACKGROUND_COLOR_1;
					}
				}
			} 
			catch 
			{
				// Do nothing
			}
		}
		#endregion

		#region Error/Message Panel Functions

		/// <summary>
		/// Styled through a CSS class, while SetSuccessMessage sets colour and size directly.
		/// </summary>
		private void SetFailureMessage(string message) 
		{
			MessagePanel.Visible		= true;
			MessageLabel.Text			= message;
			MessageLabel.CssClass		= "mainErrorText";
		}
		
		private void SetSuccessMessage(string message) 
		{
			MessagePanel.Visible		= true;
			MessageLabel.Text			= message;
			MessageLabel.ForeColor		= Color.White;
			MessageLabel.Font.Size		= FontUnit.Medium;
		}

		/// <summary>
		/// Hides the panel so a later check of MessagePanel.Visible reflects only new failures.
		/// </summary>
		private void ClearMessage() 
		{
			MessagePanel.Visible		= false;
			MessageLabel.Text			= "";
		}
		
		#endregion

		#region Web Form Designer generated code

		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		/// <remarks>Raises the Init event.</remarks>
		protected override void OnInit(EventArgs e)
		{
			// Wires the link buttons and Page_Load before the base page's initialisation, which
			// also gets this page's header image.
			InitializeComponent();
			base.OnInit(e, WebAdminImageHeaders.RecordImageHeader);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			LinkButtonRecordingManager.Click += new EventHandler(this.LinkButtonRecordingManager_Click);
			LinkButtonUpcomingRecordings.Click += new EventHandler(this.LinkButtonUpcomingRecordings_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
