/*
 * Shows one job from the task-list processor, identified by the GUID in the "id" query string, and
 * lets the user delete, reset, start, stop or set it waiting. InitPageObjects fetches the job as
 * XML and loads it into a task list. It reads the title, path and state, then picks the visible
 * buttons and the HTML detail lines that match that state. Each button handler sends one command
 * through JobActionHelper and shows the result in the shared message panel. Every handler except
 * delete then calls InitPageObjects again, so the page shows the job's new state.
 */
namespace RalnoVia.BeyondTV.WebAdmin
{
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


public class ShowSqueezeActions : WebAdminBasePage
{
protected void BackButton_Click(object Sender, System.EventArgs e)
{
// Returns to the job list page without changing anything.
Response.Redirect("/ShowSqueeze.aspx");
}

protected void DeleteButton_Click(object Sender, System.EventArgs e)
{
// The redirect that follows discards whatever message JobDelete set, so the user lands on the list
// page whether the delete worked or not.
JobDelete();
Response.Redirect("/ShowSqueeze.aspx");
}

private void Page_Load(object Sender, System.EventArgs e)
{
try
{
// On a postback the message from the previous action is hidden first; Page_Load runs before the
// button handlers, so a handler can set a new message afterwards. Any exception is swallowed,
// leaving the page as the controls stand.
if (!IsPostBack)  //New connection
{
InitPageObjects();
}
else
{
ClearMessage();
}
}
catch
{
}
}

protected void ResetButton_Click(object Sender, System.EventArgs e)
{
JobReset();
}

protected void StartButton_Click(object Sender, System.EventArgs e)
{
JobStart();
}

protected void StopButton_Click(object Sender, System.EventArgs e)
{
JobStop();
}

protected void WaitButton_Click(object Sender, System.EventArgs e)
{
JobWait();
}

private void InitPageObjects()
{
try
{
BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass processor = new BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass();
string id = Request.QueryString["id"];
// A missing or malformed id makes this constructor throw, which jumps to the catch below and shows
// GUID_MISSING_MSG.
Guid uid = new Guid(id);
string xml = null;
processor.ItemByID(uid, ref xml);
	
BTVTaskListProcessorLib.SSTaskListClass taskList = new BTVTaskListProcessorLib.SSTaskListClass();
taskList.put_XML(xml);

string title;
string path;
BTVTaskLib.SSTASK_STATE state;
string statusOut = "";
string startDateOut = "";
string finishDateOut = "";
string errorOut = "";
							
// Title and path come from the job's current file and task; both are HTML-encoded before display.
taskList.GetCurrentFileAndTask(out path, out title);
taskList.GetState(out state);
// statusOut receives the "Created at" line here for every state, including UNKNOWN; the WAITING
// case below only recomputes the same line.
GetCreatedString(taskList, out statusOut);

string status;
switch (state)
{
case BTVTaskLib.SSTASK_STATE.SSTASK_WAITING:
status = "WAITING";
SetWaitOptions();
GetCreatedString(taskList, out statusOut);
break;
case BTVTaskLib.SSTASK_STATE.SSTASK_RUNNING:
status = "RUNNING";
SetRunningOptions();
GetStartedString(taskList, out startDateOut);
break;
case BTVTaskLib.SSTASK_STATE.SSTASK_SUCCESS:
status = "SUCCESS";
SetSuccessOptions();
GetStartedString(taskList, out startDateOut);
GetFinishedString(taskList, out finishDateOut);
break;
case BTVTaskLib.SSTASK_STATE.SSTASK_FAILURE:
status = "FAILURE";
SetFailureOptions();
GetStartedString(taskList, out startDateOut);
// For a failed job, finishDateOut carries the "Failed at" line instead of "Finished at".
GetFailedString(taskList, out finishDateOut);	
GetFailedMessage(taskList, out errorOut);
break;
case BTVTaskLib.SSTASK_STATE.SSTASK_ABORTED:
status = "ABORTED";
SetAbortOptions();
// An aborted job reports its end time, but it is stored in startDateOut, so it appears in the
// start-date slot.
GetAbortedString(taskList, out startDateOut);
break;
default:
// No Set*Options call is made here, so the buttons keep whatever visibility they already had.
status = "UNKNOWN";
break;
}
				
TitleLabel.Text = HttpUtility.HtmlEncode(title);
PathLabel.Text = HttpUtility.HtmlEncode(path);
StatusLabel.Text = status;

// The four fragments are appended as raw HTML in a fixed order: created, started or aborted,
// finished or failed, error. Fragments never set stay empty and add nothing.
DetailsCell.Controls.Add(new LiteralControl(statusOut));
DetailsCell.Controls.Add(new LiteralControl(startDateOut));
DetailsCell.Controls.Add(new LiteralControl(finishDateOut));
DetailsCell.Controls.Add(new LiteralControl(errorOut));
					
}
catch
{
// When a job action has already shown its own message, that message is kept; only a failure with
// no message showing reports the missing-id text.
if (!MessagePanel.Visible)
SetFailureMessage(GUID_MISSING_MSG);
}
}

private void SetSuccessMessage(string msg)
{
MessagePanel.Visible = true;
MessageLabel.Text = msg;
MessageLabel.ForeColor = Color.White;
MessageLabel.Font.Size = FontUnit.Medium;
}

private void SetFailureMessage(string msg)
{
MessagePanel.Visible = true;
MessageLabel.Text = msg;
MessageLabel.ForeColor = Color.Yellow;
MessageLabel.Font.Size = FontUnit.Small;
}

private void ClearMessage()
{
MessagePanel.Visible = false;
MessageLabel.Text = "";
}

/// <summary>
/// If GetEndTime fails, the raw time becomes 0, which FromFileTime turns into the file-time epoch
/// of 1 January 1601 instead of omitting the line. Because the conversion sits outside the try, an
/// exception there goes up to InitPageObjects.
/// </summary>
private void GetAbortedString(BTVTaskListProcessorLib.SSTaskListClass batchList, out string htmlOut)
{
	ulong abortedTimeRaw;			
		            
	 try
	 {
		 batchList.GetEndTime(out abortedTimeRaw);
	 }
	 catch
	 {
		 abortedTimeRaw = 0;
	 }
	 
	 DateTime abortedTime = DateTime.FromFileTime((long) abortedTimeRaw);
	 htmlOut = "<li>Aborted at: " + abortedTime.ToString();
}

/// <summary>
/// Works like GetAbortedString, using the creation time: a failed read shows the 1601 epoch, and a
/// failed conversion propagates to the caller.
/// </summary>
private void GetCreatedString(BTVTaskListProcessorLib.SSTaskListClass batchList, out string htmlOut)
{
	ulong createdTimeRaw;			
		            
	 try
	 {
		 batchList.GetTimeCreated(out createdTimeRaw);
	 }
	 catch
	 {
		 createdTimeRaw = 0;
	 }
	 
	 DateTime createdTime = DateTime.FromFileTime((long) createdTimeRaw);
	 htmlOut = "<li>Created at: " + createdTime.ToString();
}

/// <summary>
/// Yields an empty string when the status string is null, empty, or cannot be read. Otherwise it
/// yields one HTML-encoded "Error:" line preceded by a line break.
/// </summary>
private void GetFailedMessage(BTVTaskListProcessorLib.SSTaskListClass batchList, out string htmlOut)
{
	
	try
	{
		string errorMessage;
		htmlOut = "";
		batchList.GetStatusString(out errorMessage); 
	
		if ((errorMessage != null) && (errorMessage != String.Empty))
			htmlOut = "\r\n<li> Error: " + HttpUtility.HtmlEncode(errorMessage); 
	}
	catch
	{
		htmlOut = String.Empty;
	}
	 
}

/// <summary>
/// Any failure, in either the read or the conversion, produces an empty string, so the "Failed at"
/// line is simply left out.
/// </summary>
private void GetFailedString(BTVTaskListProcessorLib.SSTaskListClass batchList, out string htmlOut)
{
	try
	{
		ulong finishTimeRaw;
		batchList.GetEndTime(out finishTimeRaw);
		DateTime finishTime = DateTime.FromFileTime((long) finishTimeRaw); 
		htmlOut = "<li>Failed at: " + finishTime.ToString();
	}
	catch
	{
		htmlOut = String.Empty;
	}
}

/// <summary>
/// Unlike its neighbours this method has no try. Any failure in GetEndTime or FromFileTime goes up
/// to InitPageObjects, whose catch abandons the rest of the render.
/// </summary>
private void GetFinishedString(BTVTaskListProcessorLib.SSTaskListClass batchList, out string htmlOut)
{
	ulong finishTimeRaw;
	batchList.GetEndTime(out finishTimeRaw);
	DateTime finishTime = DateTime.FromFileTime((long) finishTimeRaw); 
	htmlOut = "<li>Finished at: " + finishTime.ToString();
}

private void GetStartedString(BTVTaskListProcessorLib.SSTaskListClass batchList, out string htmlOut)
{
	try
	{
		ulong startTimeRaw;
		batchList.GetStartTime(out startTimeRaw);
		DateTime startTime = DateTime.FromFileTime((long) startTimeRaw);
		htmlOut = "<li>Started at: " + startTime.ToString();
	}
	catch
	{
		htmlOut = String.Empty;
	}
}

/// <summary>
/// Sends one command for the job in the query string to the processor. It shows successMsg only
/// when the call returns normally, and failureMsg when the call throws.
/// </summary>
private void JobActionHelper(string action, string successMsg, string failureMsg)
{
	string id = Request.QueryString["id"];
	
	if (id == null)
	{
		SetFailureMessage(GUID_MISSING_MSG);
		return;
	}
	
	BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass processor = new BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass();
	// This Guid parse sits outside the try, so a malformed id throws out of this method instead of
	// showing failureMsg.
	Guid uid = new Guid(id);

	try
	{
		switch (action)
		{
		case ACTION_DELETE:
			processor.Remove(uid);
			break;
		case ACTION_RESET:
			processor.Reset(uid);
			break;
		case ACTION_START:
			processor.Run(uid);
			break;
		case ACTION_STOP:
			processor.Halt(uid);
			break;
		case ACTION_WAIT:
			processor.Wait(uid);
			break;
		// Reached only for an action string that matches none of the ACTION_* constants. It
		// returns before the success message can be set.
		default:
			SetFailureMessage(UNKNOWN_ACTION_MSG);
			return;
		}

		SetSuccessMessage(successMsg);
	}
	catch
	{
		SetFailureMessage(failureMsg);
	}
}

private void JobDelete()
{
	JobActionHelper(ACTION_DELETE, DELETE_JOB_SUCCEEDED_MSG, DELETE_JOB_FAILED_MSG);
	// Hides the job details and shows the empty table in their place, since the job no longer
	// exists to be re-read.
	JobTable.Visible = false;
	BlankTable.Visible = true;
}

private void JobReset()
{
	JobActionHelper(ACTION_RESET, RESET_JOB_SUCCEEDED_MSG, RESET_JOB_FAILED_MSG);
	// Re-reads the job so the status, detail lines and buttons reflect the reset. The helper's
	// message survives because of the MessagePanel.Visible check in InitPageObjects.
	InitPageObjects();
}

private void JobStart()
{
	JobActionHelper(ACTION_START, START_JOB_SUCCEEDED_MSG, START_JOB_FAILED_MSG);
	InitPageObjects();
}

private void JobStop()
{
	JobActionHelper(ACTION_STOP, STOP_JOB_SUCCEEDED_MSG, STOP_JOB_FAILED_MSG);
	InitPageObjects();
}

private void JobWait()
{
	JobActionHelper(ACTION_WAIT, WAIT_JOB_SUCCEEDED_MSG, WAIT_JOB_FAILED_MSG);
	InitPageObjects();
}

/// <summary>
/// Each Set*Options method keeps Delete visible. Each shows only the commands that suit its state:
/// Reset for aborted and failed jobs, Start for waiting jobs, Stop and Wait for running jobs, and
/// nothing else for a job that succeeded.
/// </summary>
private void SetAbortOptions()
{
	DeleteButton.Visible = true;
	ResetButton.Visible = true;
	StartButton.Visible = false;
	StopButton.Visible = false;
	WaitButton.Visible = false;
}

private void SetFailureOptions()
{
	DeleteButton.Visible = true;
	ResetButton.Visible = true;
	StartButton.Visible = false;
	StopButton.Visible = false;
	WaitButton.Visible = false;
}

private void SetRunningOptions()
{
	DeleteButton.Visible = true;
	ResetButton.Visible = false;
	StartButton.Visible = false;
	StopButton.Visible = true;
	WaitButton.Visible = true;
}

private void SetSuccessOptions()
{
	DeleteButton.Visible = true;
	ResetButton.Visible = false;
	StartButton.Visible = false;
	StopButton.Visible = false;
	WaitButton.Visible = false;
}

private void SetWaitOptions()
{
	DeleteButton.Visible = true;
	ResetButton.Visible = false;
	StartButton.Visible = true;
	StopButton.Visible = false;
	WaitButton.Visible = false;
}

#region Web Form Designer generated code
protected override void OnInit(EventArgs e)
{
	//
	// CODEGEN: This call is required by the ASP.NET Web Form Designer.
	//
	InitializeComponent();
	base.OnInit(e, WebAdminImageHeaders.TransferImageHeader);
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

		//Constants
private readonly string DELETE_JOB_FAILED_MSG = "The job could not be deleted.  Try clicking back and selecting options again.";
private readonly string DELETE_JOB_SUCCEEDED_MSG = "The job has been deleted.";
private readonly string GUID_MISSING_MSG = "Can not find the unique identifier for the job.  Try clicking back and selecting options again.";
private readonly string RESET_JOB_FAILED_MSG = "The job could not be reset.  Try clicking back and selecting options again.";
private readonly string RESET_JOB_SUCCEEDED_MSG = "The job has been reset.";
private readonly string START_JOB_FAILED_MSG = "The job could not be started.  Try clicking back and selecting options again.";
private readonly string START_JOB_SUCCEEDED_MSG = "The job has been started.";
private readonly string STOP_JOB_FAILED_MSG = "The job could not be stopped.  Try clicking back and selecting options again.";
private readonly string STOP_JOB_SUCCEEDED_MSG = "The job has been stopped.";
private readonly string UNKNOWN_ACTION_MSG = "The selected action is invalid.  Try clicking back and selecting options again.";
private readonly string WAIT_JOB_FAILED_MSG = "The job could not be set to waiting.  Try clicking back and selecting options again.";
private readonly string WAIT_JOB_SUCCEEDED_MSG = "The job is now waiting.";
/// <summary>
/// The action names are const, not readonly, because C# switch case labels in JobActionHelper
/// require compile-time constants.
/// </summary>
private const string ACTION_DELETE = "delete";
private const string ACTION_RESET = "reset";
private const string ACTION_START = "start";
private const string ACTION_STOP = "stop";
private const string ACTION_WAIT = "wait";

		protected System.Web.UI.HtmlControls.HtmlTable BlankTable = new System.Web.UI.HtmlControls.HtmlTable();
		protected System.Web.UI.WebControls.Button DeleteButton = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.HtmlControls.HtmlTableCell DetailsCell = new System.Web.UI.HtmlControls.HtmlTableCell();
		protected System.Web.UI.HtmlControls.HtmlTable JobTable = new System.Web.UI.HtmlControls.HtmlTable();
		protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Label PathLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Button ResetButton = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.Button StartButton = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.Label StatusLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Button StopButton = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.Label TitleLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Button WaitButton = new System.Web.UI.WebControls.Button();
		}
}
