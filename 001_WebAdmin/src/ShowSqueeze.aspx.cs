/*
 * Shows the ShowSqueeze job queue: how many jobs are transcoding, the configured time window, and
 * one row per job with its state, times and an Options button. Page_Load first checks the
 * AllowRecompression feature and redirects to the default page if it is absent. Otherwise
 * InitPageObjects fills the labels and hands the task processor to BuildTable. This runs on every
 * load, so the dynamic Options buttons exist again on postback, and their command redirects to the
 * actions page with the job's GUID.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public class ShowSqueeze : WebAdminBasePage
	{
		protected System.Web.UI.WebControls.Label InProgressLabel =  new System.Web.UI.WebControls.Label();
		protected System.Web.UI.HtmlControls.HtmlTable JobTable = new System.Web.UI.HtmlControls.HtmlTable();
		protected System.Web.UI.WebControls.Label TimeConstraintsLabel = new System.Web.UI.WebControls.Label();

		private readonly string BACKGROUND_COLOR_1 = "#BBCEF2";
		private readonly string BACKGROUND_COLOR_2 = "#7AA1E6";
		private readonly string CONSTRAINT_DIABLED_MSG = "Time constraints: Disabled.";
		private readonly string CONSTRAINT_MIDDLE_MSG = " to ";
		private readonly string CONSTRAINT_START_MSG = "Time constraints: From ";
		private readonly string EDIT_CONSTRAINT_URL = "/ShowSqueezeConstraints.aspx";
		private readonly string LOAD_FAILURE_MSG = "The ShowSqueeze jobs could not be read.";
		private readonly string MANY_TRANSCODING_MSG = " ShowSqueeze jobs in progress.";
		private readonly string ONE_TRANSCODING_MSG = " ShowSqueeze job in progress.";

		/// <summary>
		/// The command argument is the job's GUID text, set in BuildTable.
		/// </summary>
		public void OptionButton_Command(Object Sender, CommandEventArgs e)
		{
			Response.Redirect("/ShowSqueezeActions.aspx?id="+e.CommandArgument);
		}

		protected void EditConstraintButton_Click(Object Sender, System.EventArgs e)
		{
			Response.Redirect(EDIT_CONSTRAINT_URL);
		}

		private void Page_Load(object Sender, System.EventArgs e)
		{
			int clientHasLicense = 0;

			try
			{
				PVSConfigServiceLib.IPVSFeatureManager licenseMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();

				// The feature comes back as an integer, and any nonzero value counts as licensed.
				licenseMgr.GetFeatureAsBOOL("AllowRecompression", ref clientHasLicense);
				if (! Convert.ToBoolean(clientHasLicense))
				{ // no license? no access...
					Response.Redirect("/Default.aspx");
					return;
				}

				InitPageObjects();
			}
			catch
			{}
		}

		private void InitPageObjects()
		{
			try
			{
				BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass batchProcessor = new BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass();

				int isTranscodingCount = 0;
				batchProcessor.IsTranscoding(ref isTranscodingCount);
				// Only a count of exactly one uses the singular text; zero reads as 0 ShowSqueeze
				// jobs in progress.
				if( isTranscodingCount == 1 )
					InProgressLabel.Text = isTranscodingCount.ToString() + ONE_TRANSCODING_MSG;
				else
					InProgressLabel.Text = isTranscodingCount.ToString() + MANY_TRANSCODING_MSG;

				int enableTimeConstraint = 0;
				batchProcessor.GetEnableTimeConstraint(ref enableTimeConstraint);
				// Any nonzero value means the constraint is on. The start and end values go
				// through WebAdminHelper.SSTimePropsToString before display.
				if( enableTimeConstraint != 0 )
				{
					string startConstraint = null, endConstraint = null;
					batchProcessor.GetTimeConstraint(ref startConstraint, ref endConstraint);

					// convert times to readable format
					string readableStartConstraint = WebAdminHelper.SSTimePropsToString(startConstraint);
					string readableEndConstraint = WebAdminHelper.SSTimePropsToString(endConstraint);

					string strConstraints = CONSTRAINT_START_MSG + readableStartConstraint + CONSTRAINT_MIDDLE_MSG + readableEndConstraint;
					TimeConstraintsLabel.Text = strConstraints;
				}
				else
					TimeConstraintsLabel.Text = CONSTRAINT_DIABLED_MSG;

				// populate table
				BuildTable(batchProcessor);
			}
			catch
			{
				// Replaces the count text on any failure; labels or rows set before the exception
				// keep their content.
				InProgressLabel.Text = LOAD_FAILURE_MSG;
			}
		}

		/// <summary>
		/// Adds one row per queued task, or a single notice row when the queue is empty. Exceptions
		/// are swallowed, so rows added before a failure remain.
		/// </summary>
		private void BuildTable(BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass batchProcessor)
		{
			try
			{
        // Filling is skipped once rows beyond the header exist, so a second call on the same table
        // adds nothing.
        if (JobTable.Rows.Count == 1) // only the header so far
	      {
          string sRowColor = BACKGROUND_COLOR_1;

          uint count = 0;
          batchProcessor.GetCount(ref count);
          string taskXML = null;
          if (count > 0)
          {
            for (uint i=0; i<count; i++)
            {
              // ItemByIndex yields the task as XML, which is loaded into a fresh task list object
              // so its fields can be read.
              batchProcessor.ItemByIndex(i, ref taskXML);
 
							// create a new task list so we can work with it (isn't returned in ItemByIndex)
              BTVTaskListProcessorLib.SSTaskListClass taskList = new BTVTaskListProcessorLib.SSTaskListClass();
              taskList.put_XML(taskXML);

              HtmlTableRow newRow = new HtmlTableRow();

							string CurrentTaskDescription , CurrentFile;
							taskList.GetCurrentFileAndTask(out CurrentFile, out CurrentTaskDescription);

							string TaskStatusString;
							taskList.GetStatusString(out TaskStatusString);

							Guid TaskGuid;
							taskList.GetGUID(out TaskGuid);

							ulong TaskCreatedTicks,TaskStartTicks,TaskEndTicks;
							System.DateTime TaskCreated,TaskStart,TaskEnd;
							taskList.GetTimeCreated(out TaskCreatedTicks);
							// Times are stored as file-time ticks, and DateTime.FromFileTime
							// converts them to local time.
							TaskCreated = System.DateTime.FromFileTime((long)TaskCreatedTicks);
							taskList.GetEndTime(out TaskEndTicks);
							TaskEnd = System.DateTime.FromFileTime((long)TaskEndTicks);

							BTVTaskLib.SSTASK_STATE TaskState;
							taskList.GetState( out TaskState);

							taskList.GetStartTime(out TaskStartTicks);
							TaskStart = System.DateTime.FromFileTime( (long)TaskStartTicks);

							string CurrentString = "<li>Created at: " + TaskCreated.ToString();
							string StartString = "";
							string EndString = "";
							string ErrorString = "" ;
							string TaskStateString ;
							// The state decides which time lines appear. Waiting shows only the
							// creation time, and running adds the start. Success adds start and
							// finish, and failure adds start, failure time and an encoded error
							// when status text exists. Aborted adds only the abort time, and any
							// other state shows UNKNOWN.
							switch( TaskState )
							{
								case BTVTaskLib.SSTASK_STATE.SSTASK_WAITING:
									TaskStateString = "WAITING";
									break;
								case BTVTaskLib.SSTASK_STATE.SSTASK_RUNNING:
									TaskStateString = "RUNNING";
									StartString ="<li>Started at: "+TaskStart.ToString();
									break;
								case BTVTaskLib.SSTASK_STATE.SSTASK_SUCCESS:
									TaskStateString = "SUCCESS";
									StartString ="<li>Started at: "+TaskStart.ToString();
									EndString = "<li>Finished at: "+TaskEnd.ToString();
									break;
								case BTVTaskLib.SSTASK_STATE.SSTASK_FAILURE:
									TaskStateString = "FAILURE";
									StartString ="<li>Started at: "+TaskStart.ToString();
									EndString = "<li>Failed at: "+TaskEnd.ToString();
									if( TaskStatusString != null && TaskStatusString != string.Empty )
									{
										ErrorString = "<li> Error: "+HttpUtility.HtmlEncode(TaskStatusString);
									}
									break;
								case BTVTaskLib.SSTASK_STATE.SSTASK_ABORTED:
									TaskStateString = "ABORTED";
									EndString ="<li>Aborted at: "+TaskEnd.ToString();
									break;
								default:
									TaskStateString = "UNKNOWN";
									break;
							}

              HtmlTableCell jobInformationCell = new HtmlTableCell();
              jobInformationCell.Controls.Add(new LiteralControl(TaskStateString));
              jobInformationCell.Attributes.Add("class", "clsDate");
              newRow.Cells.Add(jobInformationCell);

              HtmlTableCell taskCell = new HtmlTableCell();
              // The file name and task description are HTML-encoded; the other lines hold only
              // formatted dates and fixed text.
              taskCell.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(CurrentFile + " - " + CurrentTaskDescription)+"<br>"));
              taskCell.Controls.Add(new LiteralControl(CurrentString));
              taskCell.Controls.Add(new LiteralControl(StartString));
              taskCell.Controls.Add(new LiteralControl(EndString));
              taskCell.Controls.Add(new LiteralControl(ErrorString));
              taskCell.Attributes.Add("class", "clsDate");
              newRow.Cells.Add(taskCell);

              HtmlTableCell optionCell = new HtmlTableCell();
              Button optionButton = new Button();
              optionButton.Command += new CommandEventHandler(this.OptionButton_Command);
              optionButton.Text = "Options";
              optionButton.CommandArgument = TaskGuid.ToString();
              optionCell.Controls.Add(optionButton);
              newRow.Cells.Add(optionCell);

              newRow.BgColor=sRowColor;
              JobTable.Rows.Add(newRow);

              // swap the backgrounds
              if (sRowColor == BACKGROUND_COLOR_1)
              {
                sRowColor = BACKGROUND_COLOR_2;
              }
              else
              {
                sRowColor = BACKGROUND_COLOR_1;
              }
            } // next
          }
          else  // add a notice if there's no jobs
          {
            // The notice row has one cell and uses the first background color.
            HtmlTableCell noticeCell = new HtmlTableCell();
            HtmlTableRow newRow = new HtmlTableRow();
            noticeCell.Controls.Add(new LiteralControl("There are currently no ShowSqueeze jobs in the queue."));
            noticeCell.Attributes.Add("class", "clsDate");
            newRow.Cells.Add(noticeCell);
            newRow.BgColor = BACKGROUND_COLOR_1;
            JobTable.Rows.Add(newRow);
          }
	      }
			}
			catch
			{
			}

    }

    #region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e,WebAdminImageHeaders.TransferImageHeader);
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
	}
}
