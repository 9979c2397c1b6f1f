/*
 * Edits the task-list processor's time window: one flag turning the constraint on or off, plus
 * start and end times. On the first request, InitPageObjects reads the stored values from the
 * processor. It converts each time from Hour and Minute properties into minutes since midnight and
 * selects the matching items in the list boxes. SaveSettings writes the flag back, and it writes
 * the times only when the constraint is enabled. The times are hidden whenever the flag selection
 * is "0".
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


public class ShowSqueezeConstraints : WebAdminBasePage
{
protected void EnableConstraintsBox_Changed(object Sender, System.EventArgs e)
{
// Keeps the time lists' visibility in step with the newly selected flag.
ShowHideTimes();
}

private void Page_Load(object sender, System.EventArgs e)
{
try
{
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
// Reloads the stored settings, discarding any unsaved selections.
InitPageObjects();
}

protected void SubmitButton_Click(object Sender, System.EventArgs e)
{
// Settings are saved only when every validator on the page has passed; otherwise the generic
// failure message is shown and nothing is written.
if (Page.IsValid != false)
{
//All is well
SaveSettings();
}
else
{
SetFailureMessage();
}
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

private void InitPageObjects()
{
try
{
BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass processor = new BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass();
int enableTimeConstraint = 0;
string enableValue;
string startTime = null;
string endTime = null;

processor.GetEnableTimeConstraint(ref enableTimeConstraint);
// Any nonzero stored flag is normalised to "1", the value the list box and SaveSettings treat as
// enabled.
if ((enableTimeConstraint != 0))
enableValue = "1";
else
enableValue = "0"; 
	
SetSelectedByValue(EnableConstraintsBox, enableValue);
// Runs before the times are read, so if reading them fails, the flag and the visibility still
// reflect the stored setting.
ShowHideTimes();
			
processor.GetTimeConstraint(ref startTime, ref endTime);
				
string hourOut;
uint hourStart;
uint minuteStart;
uint startTimeOut;
uint hourEnd;
uint minuteEnd;
uint endTimeOut;
PVSCOMBaseLib.SSPropsClass timeProps = new PVSCOMBaseLib.SSPropsClass();
			
timeProps.Deserialize(startTime);
timeProps.GetProperty("Hour", out hourOut);
hourStart = Convert.ToUInt32(hourOut);
timeProps.GetProperty("Minute", out hourOut);
minuteStart = Convert.ToUInt32(hourOut);
// For example, Hour "22" and Minute "30" give 22 * 60 + 30 = 1350, and the item with value "1350"
// is selected.
startTimeOut = (hourStart * 60) + minuteStart;
				
timeProps = null;
// A fresh props object is used so the end time cannot pick up values left over from parsing the
// start time.
timeProps = new PVSCOMBaseLib.SSPropsClass();
timeProps.Deserialize(endTime);
timeProps.GetProperty("Hour", out hourOut);
hourEnd = Convert.ToUInt32(hourOut);
timeProps.GetProperty("Minute", out hourOut);
minuteEnd = Convert.ToUInt32(hourOut);
endTimeOut = (hourEnd * 60) + minuteEnd;

SetSelectedByValue(StartTimeBox, Convert.ToString(startTimeOut));
SetSelectedByValue(EndTimeBox, Convert.ToString(endTimeOut));
}
catch
{
SetFailureMessage();
// Replaces the generic "not saved" text with the load-specific one while keeping the failure
// colour and size.
MessageLabel.Text = LOAD_FAILURE_MSG;
}
}

private void SaveSettings()
{
try
{
BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass processor = new BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass();

processor.SetEnableTimeConstraint(Convert.ToInt32(EnableConstraintsBox.SelectedValue));
	
// When the constraint is disabled, the stored start and end times are left unchanged, so enabling
// it again later restores them.
if (EnableConstraintsBox.SelectedValue == "1")
{
string start = WebAdminHelper.MinutesToSSTimeProps(StartTimeBox.SelectedValue);
string end = WebAdminHelper.MinutesToSSTimeProps(EndTimeBox.SelectedValue);
			
processor.SetTimeConstraint(start, end);
}

SetSuccessMessage();
}
catch (Exception ex)
{
SetFailureMessage();
// Appends the exception text, HTML-encoded, after a line break, so the "(see below)" in
// FAILURE_MSG refers to it.
MessageLabel.Text += "<br>" + Server.HtmlEncode(ex.Message);
}
}

private readonly string SUCCESS_MSG = "The settings have been successfully saved.";
private readonly string FAILURE_MSG = "The settings were not saved (see below).";
private readonly string LOAD_FAILURE_MSG = "The settings could not be loaded.";

private void SetSuccessMessage()
{
MessagePanel.Visible = true;
MessageLabel.Text = SUCCESS_MSG;
MessageLabel.ForeColor = Color.White;
MessageLabel.Font.Size = FontUnit.Medium;
}

private void SetFailureMessage()
{
MessagePanel.Visible = true;
MessageLabel.Text = FAILURE_MSG;
MessageLabel.ForeColor = Color.Yellow;
MessageLabel.Font.Size = FontUnit.Small;
}

private void ClearMessage()
{
MessagePanel.Visible = false;
MessageLabel.Text = "";
}

private void ShowHideTimes()
{
if (EnableConstraintsBox.SelectedValue == "1")
{
StartTimeBox.Visible = true;
EndTimeBox.Visible = true;
}
else
{
StartTimeBox.Visible = false;
EndTimeBox.Visible = false;
}
					
}
			
protected System.Web.UI.WebControls.ListBox EnableConstraintsBox = new System.Web.UI.WebControls.ListBox();
protected System.Web.UI.WebControls.ListBox EndTimeBox = new System.Web.UI.WebControls.ListBox();
protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();
protected System.Web.UI.WebControls.ListBox StartTimeBox = new System.Web.UI.WebControls.ListBox();
}
}
