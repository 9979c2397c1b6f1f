/*
 * Lists the configured video sources in a table and lets the user reorder, enable or disable,
 * delete and apply them. Every request runs Page_Load, which either handles a delete or
 * apply-changes action from the query string or rebuilds the table through GeneratePage. Each edit
 * reads the device list from the configuration object, rewrites it, stores it back and sets
 * ApplySourceChangesNeeded. It then calls ApplyChanges_Click, which passes the list to the
 * dispatcher only when no recording or live session is active, and redraws the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using PVSConfigServiceLib;
using PVSCOMBaseLib;
using PVSRecordingEngineLib;
using PVSSchedulerLib;
using PVSSchedulerServiceLib;
using PVSLibrary;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public class SetupVideoSources : WebAdminBasePage
	{
		protected System.Web.UI.HtmlControls.HtmlTable VideoSourceTable;
		protected System.Web.UI.WebControls.Button CreateNewButton;
		/// <summary>
		/// Shown instead of btnApplyChanges when recordings or live sessions are active; its
		/// handler passes the device list on without that check.
		/// </summary>
		protected System.Web.UI.WebControls.Button btnApplyChangesAnyway;
		/// <summary>
		/// Warning is shown together with btnApplyChangesAnyway when recorders are busy, and
		/// Warning2 is shown whenever ApplySourceChangesNeeded is true.
		/// </summary>
		protected System.Web.UI.WebControls.Label WarningLabel;
		protected System.Web.UI.WebControls.Panel	 Warning;
		protected System.Web.UI.WebControls.Label WarningLabel2;
		protected System.Web.UI.WebControls.Panel	 Warning2;
		/// <summary>
		/// Shown only when more than one device is listed and CheckSWDevice judges at least one of
		/// them to be a software device.
		/// </summary>
		protected System.Web.UI.WebControls.Label SWWarningLabel;
		protected System.Web.UI.WebControls.Panel	 SWWarning;
		protected System.Web.UI.WebControls.Button btnEnterLicense;
		protected System.Web.UI.WebControls.Button btnApplyChanges;

		/// <summary>
		/// Runs on every request, including postbacks, so the table and its dynamic buttons exist
		/// before button command events are raised. When HandleRequests has handled an action, it
		/// returns without rendering again, because ApplyChanges_Click has already rebuilt the
		/// table.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
				try
				{
					if (HandleRequests() == false)
					{
				GeneratePage();
				}
					else
						return;
				}
				catch
				{
					throw;
				}
		}

		protected void CreateNew_Click(Object sender, CommandEventArgs e)
		{
			Response.Redirect("/EditVideoSource.aspx?mode=new");
		}

		protected void LicenseTuners_Click(Object sender, CommandEventArgs e)
		{
			Response.Redirect("/TunerLicense.aspx");
		}

		/// <summary>
		/// Passes the stored device list to the dispatcher only if RecordersInUse reports nothing
		/// active. Otherwise the list stays stored, and GeneratePage shows the warning with the
		/// apply-anyway button. Every edit calls this directly with a null argument.
		/// </summary>
		protected void ApplyChanges_Click(Object sender, CommandEventArgs e)
		{
			IPVSDispatcher pvsDispatcher = new PVSSchedulerSingletonClass();
			IPVSConfig pvsConfig = new PVSConfigSingletonClass();
			string publicDeviceData = null;

			if( !RecordersInUse() )
			{
				pvsConfig.GetDevices(ref publicDeviceData);
				pvsDispatcher.SetSources(publicDeviceData);
			}
			GeneratePage();
		}

		/// <summary>
		/// Same as ApplyChanges_Click but without the RecordersInUse check, so the dispatcher
		/// receives the list even while recordings or live sessions run.
		/// </summary>
		protected void ApplyChangesAnyway_Click(Object sender, CommandEventArgs e)
		{
			IPVSDispatcher pvsDispatcher = new PVSSchedulerSingletonClass();
			IPVSConfig pvsConfig = new PVSConfigSingletonClass();
			string publicDeviceData = null;

			pvsConfig.GetDevices(ref publicDeviceData);
			pvsDispatcher.SetSources(publicDeviceData);

			GeneratePage();
		}

		/// <summary>
		/// Swaps the device at the given index with the one above it by copying the whole list into
		/// a new collection. Example with count 3 and index 2: i=0 takes item 0, i=1 takes item 2
		/// and i=2 takes item 1, giving the order 0, 2, 1. Index 0, or any index at or past the
		/// count, leaves the list unchanged.
		/// </summary>
		private void btnMoveUp_Command(Object sender, CommandEventArgs e)
		{
			uint			index = Convert.ToUInt32(e.CommandArgument);
			if (index == 0)
				return;
			
			PVSConfigSingletonClass	PVSConfig = new PVSConfigSingletonClass();
			string					publicDevices = null;

			PVSConfig.GetDevices(ref publicDevices);

			uint					count;
			SSPropsCollectionClass	devices = new SSPropsCollectionClass();
			SSPropsCollectionClass  UpdatedDevices = new SSPropsCollectionClass();

			devices.Deserialize(publicDevices);
			devices.GetCount(out count);

			// Checked only after deserializing, because the count is unknown until then.
			if (index >= count)
				return;

			for (uint i=0; i<count; i++)
			{
				if (i == index-1)
				{
					SSProps device;
					devices.ItemByIndex(i+1, out device);
					UpdatedDevices.Insert(device);
				}
				else if( i == index )
				{
					SSProps device;
					devices.ItemByIndex(i-1, out device);
					UpdatedDevices.Insert(device);
				}
				else
				{
					SSProps device;
					devices.ItemByIndex(i, out device);
					UpdatedDevices.Insert(device);
				}
			}

			string updatedDeviceData;
			UpdatedDevices.Serialize(out updatedDeviceData);

			// The new order is stored and the flag is set before applying. If ApplyChanges_Click
			// skips the dispatcher because recorders are busy, the redrawn page still shows the
			// pending change.
			PVSConfig.SetDevices(updatedDeviceData);
			PVSConfig.SetProperty("ApplySourceChangesNeeded", bool.TrueString);

			ApplyChanges_Click(this, null);
		}

		/// <summary>
		/// Mirror of btnMoveUp_Command that swaps the device at the index with the one below it.
		/// Example with count 3 and index 0: i=0 takes item 1, i=1 takes item 0 and i=2 takes item
		/// 2, giving 1, 0, 2.
		/// </summary>
		private void btnMoveDown_Command(Object sender, CommandEventArgs e)
		{
			uint			index = Convert.ToUInt32(e.CommandArgument);
			PVSConfigSingletonClass	PVSConfig = new PVSConfigSingletonClass();
			string					publicDevices = null;

			PVSConfig.GetDevices(ref publicDevices);

			uint					count;
			SSPropsCollectionClass	devices = new SSPropsCollectionClass();
			SSPropsCollectionClass  UpdatedDevices = new SSPropsCollectionClass();

			devices.Deserialize(publicDevices);
			devices.GetCount(out count);

			// The last index, count - 1, has nothing below it, so it returns unchanged; with count
			// 3, an index of 2 stops here.
			if( index+1 >= count )
				return;

			for (uint i=0; i<count; i++)
			{
				if (i == index)
				{
					SSProps device;
					devices.ItemByIndex(i+1, out device);
					UpdatedDevices.Insert(device);
				}
				else if( i == index+1 )
				{
					SSProps device;
					devices.ItemByIndex(i-1, out device);
					UpdatedDevices.Insert(device);
				}
				else
				{
					SSProps device;
					devices.ItemByIndex(i, out device);
					UpdatedDevices.Insert(device);
				}
			}

			string updatedDeviceData;
			UpdatedDevices.Serialize(out updatedDeviceData);

			PVSConfig.SetDevices(updatedDeviceData);
			PVSConfig.SetProperty("ApplySourceChangesNeeded", bool.TrueString);

			ApplyChanges_Click(this, null);
		}

		private void btnEnable_Command(Object sender, CommandEventArgs e)
		{
			uint index = Convert.ToUInt32(e.CommandArgument);
			
			PVSConfigSingletonClass	PVSConfig = new PVSConfigSingletonClass();
			string					publicDevices = null;

			PVSConfig.GetDevices(ref publicDevices);

			uint					count;
			SSPropsCollectionClass	devices = new SSPropsCollectionClass();
			SSPropsCollectionClass  UpdatedDevices = new SSPropsCollectionClass();

			devices.Deserialize(publicDevices);
			devices.GetCount(out count);

			if( index >= count )
				return;

			for (uint i=0; i<count; i++)
			{
				SSProps device;
				devices.ItemByIndex(i, out device);
				if (i == index)
				{
					string isEnabled;
					// A device whose Enabled property cannot be read counts as enabled, so the
					// first click disables it.
					try
					{
						device.GetProperty("Enabled", out isEnabled);
					}
					catch
					{
						isEnabled = "True";
					}
					// Only the exact text False becomes True; any other value, including True or
					// unexpected text, becomes False.
					if( isEnabled == "False" )
					{
						isEnabled = "True";
					}
					else
						isEnabled = "False";
					device.SetProperty("Enabled", isEnabled);
				}

				UpdatedDevices.Insert(device);
			}

			string updatedDeviceData;
			UpdatedDevices.Serialize(out updatedDeviceData);

			PVSConfig.SetDevices(updatedDeviceData);
			PVSConfig.SetProperty("ApplySourceChangesNeeded", bool.TrueString);

			ApplyChanges_Click(this, null);
		}

		/// <summary>
		/// Handles actions carried in the query string and returns true when one ran, telling
		/// Page_Load not to render again. Any other mode, or a delete with no guid, returns false,
		/// and the page renders normally.
		/// </summary>
		private bool HandleRequests()
		{
			string mode = Request.QueryString["mode"];
			string publicDeviceData = null;
			try
			{
				if( mode == "delete" )
				{
					string guid = Request.QueryString["guid"];
					if( guid == null )
						return false;
					
					PVSConfigSingletonClass pvsConfig = new PVSConfigSingletonClass();
					pvsConfig.GetDevices(ref publicDeviceData);

					SSPropsCollection devices = new SSPropsCollectionClass();
					devices.Deserialize(publicDeviceData);
					// Removes the device whose Guid property equals the query value; GetDeviceRow
					// builds this link for each row.
					devices.DeleteByProperty("Guid", guid);
					devices.Serialize(out publicDeviceData);
					pvsConfig.SetDevices(publicDeviceData);
					pvsConfig.SetProperty("ApplySourceChangesNeeded", bool.TrueString);

					ApplyChanges_Click(this, null);

					return true;
				}
				else if( mode == "applyChanges" )
				{
					PVSConfigSingletonClass pvsConfig = new PVSConfigSingletonClass();
					// Sets the pending flag before applying, so if recorders are busy the redrawn
					// page still shows the apply-changes warning.
					pvsConfig.SetProperty("ApplySourceChangesNeeded", bool.TrueString);

					ApplyChanges_Click(this, null);

					return true;
				}
			}
			catch
			{
				throw;
			}
			return false;
		}

		private void GeneratePage()
		{
			string sRowColor = "#BBCEF2";
			uint				numTuners;
			string	publicDeviceData = null;

			// Cleared first because ApplyChanges_Click can call this after Page_Load has already
			// filled the table in the same request.
			VideoSourceTable.Rows.Clear();

			try
			{
				IPVSConfig pvsConfig = new PVSConfigSingletonClass();
				pvsConfig.GetDevices(ref publicDeviceData);

				SSPropsCollectionClass devices = new SSPropsCollectionClass();
				devices.Deserialize(publicDeviceData);

				devices.GetCount(out numTuners);

				bool usingSW = false;
				for (uint i=0; i<numTuners; i++)
				{
					bool isSWDevice;
					HtmlTableRow newRow = GetDeviceRow(i, devices, sRowColor, out isSWDevice);
					VideoSourceTable.Rows.Add(newRow);

					if( isSWDevice )
						usingSW = true;

					// Alternates the two row backgrounds, so rows 0, 2 and 4 get the first color
					// and rows 1 and 3 get the second.
					sRowColor = sRowColor == "#BBCEF2" ? "#7AA1E6" : "#BBCEF2";
				}

				// Everything is hidden first and re-shown below, since this can run more than once
				// per request.
				Warning.Visible = false;
				Warning2.Visible = false;
				SWWarning.Visible = false;
				btnApplyChanges.Visible = false;
				btnApplyChangesAnyway.Visible = false;

				if( numTuners > 1 )
				{
					if( usingSW )
						SWWarning.Visible = true;
				}

				// When changes are pending, busy recorders bring up Warning and the apply-anyway
				// button; otherwise the plain apply button shows.
				if( ShowApplyChanges() )
				{
					Warning2.Visible = true;

					if( RecordersInUse() )
					{
						Warning.Visible = true;
						btnApplyChangesAnyway.Visible = true;
					}
					else
						btnApplyChanges.Visible = true;
				}

			}
			catch
			{
				throw;
			}

		}

		/// <summary>
		/// Reads the pending-changes flag. bool.Parse accepts only True or False text, in any
		/// letter case, and throws otherwise; the exception propagates through GeneratePage.
		/// </summary>
		private bool ShowApplyChanges()
		{
			IPVSConfig pvsConfig = new PVSConfigSingletonClass();

			string strValue = null;
			pvsConfig.GetProperty("ApplySourceChangesNeeded", ref strValue);

			return bool.Parse(strValue);
		}

		/// <summary>
		/// Returns true if there is at least one active recording. Otherwise it checks for at least
		/// one live TV session, which it fetches only when no recording is active.
		/// </summary>
		private bool RecordersInUse()
		{
			IPVSDispatcher pvsDispatcher = new PVSSchedulerSingletonClass();
			IPVSLiveTVManager tvMgr = (IPVSLiveTVManager) pvsDispatcher;

			string activeRecordingData = null;
			pvsDispatcher.GetActiveRecordings(ref activeRecordingData);

			string sessionData = null;
			uint numItems = 0;

			SSRecordingCollection recordings = new SSRecordingCollectionClass();
			recordings.Deserialize(activeRecordingData);
			recordings.GetCount(ref numItems);
			if( numItems > 0 )
				return true;

			tvMgr.GetSessions(ref sessionData);

			SSPropsCollection sessions = new SSPropsCollectionClass();
			sessions.Deserialize(sessionData);
			sessions.GetCount(out numItems);
			if( numItems > 0 )
				return true;


			return false;
		}

		/// <summary>
		/// Decides whether a device counts toward the software warning. The stored CaptureCardType
		/// text is read as the enum's integer value, defaulting to the video type when empty. The
		/// WDM TV type returns true and the video tuner type returns false. Other types build a
		/// card builder and count as software unless its HardwareEncoder property is exactly TRUE.
		/// Any exception falls through to the final return true.
		/// </summary>
		private bool CheckSWDevice(SSProps device)
		{
			PVSBaseEngineClass engine = new PVSBaseEngineClass();
			IPVSCardBuilder cardBuilder=null;

			try
			{
				string cardName;
				string tunerName;
				string supportHardwareEncoder;
				string captureCardText;
				CAPTURECARD_TYPE cardType = CAPTURECARD_TYPE.CAPTURECARD_TYPE_VIDEO;
				device.GetProperty("CaptureCardType", out captureCardText);
				if( captureCardText != null && captureCardText != "" )
				{
					cardType = ((CAPTURECARD_TYPE)Convert.ToInt32(captureCardText));
				}

				if( cardType == CAPTURECARD_TYPE.CAPTURECARD_TYPE_WDM_TV )
					return true;
				else if( cardType == CAPTURECARD_TYPE.CAPTURECARD_TYPE_VIDEO_TUNER )
					return false;

				device.GetProperty("VideoDeviceFriendlyName", out cardName);
				device.GetProperty("VideoDeviceName", out tunerName);
				engine.CreateCardBuilder(cardName, tunerName, cardType, Convert.ToInt32(false), ref cardBuilder);
				cardBuilder.GetProperty("HardwareEncoder", out supportHardwareEncoder);
				return supportHardwareEncoder != "TRUE";
			}
			catch
			{
			}

			return true;
		}

		/// <summary>
		/// Builds one table row for the device at the given index and reports through isSWDevice
		/// how CheckSWDevice classed it.
		/// </summary>
		private HtmlTableRow GetDeviceRow(uint index, SSPropsCollection devices, string sRowColor, out bool isSWDevice)
		{
			SSProps device;
			devices.ItemByIndex(index, out device);
			isSWDevice = CheckSWDevice(device);

			string name, guid;
			device.GetProperty("Guid", out guid);

			device.GetProperty("Name", out name);
			string isEnabled;
			try
			{
				device.GetProperty("Enabled", out isEnabled);
			}
			catch
			{
				isEnabled = "True";
			}

			HtmlTableRow newRow = new HtmlTableRow();
			newRow.Attributes.Add("bgcolor", sRowColor);

			HtmlTableCell moveUpDownCell = new HtmlTableCell();

			Button moveUpButton = new Button();
			// The IDs and command arguments carry the row index, so the rebuilt buttons match on
			// postback and each handler learns which device was clicked. The index is only digits,
			// so UrlEncode leaves it unchanged.
			moveUpButton.ID = "btnMoveUp_" + index.ToString();
			moveUpButton.Command += new CommandEventHandler(this.btnMoveUp_Command);
			moveUpButton.Text = "Up";
			moveUpButton.CommandArgument = Server.UrlEncode(index.ToString());
			moveUpDownCell.Controls.Add(moveUpButton);
			Button moveDownButton = new Button();
			moveDownButton.ID = "btnMoveDown_" + index.ToString();
			moveDownButton.Command += new CommandEventHandler(this.btnMoveDown_Command);
			moveDownButton.Text = "Down";
			moveDownButton.CommandArgument = Server.UrlEncode(index.ToString());
			moveUpDownCell.Controls.Add(moveDownButton);

			newRow.Cells.Add(moveUpDownCell);

			Button enableButton = new Button();
			enableButton.ID = "btnEnable_" + index.ToString();
			enableButton.Command += new CommandEventHandler(this.btnEnable_Command);
			enableButton.Text = "Disable";
			if( isEnabled == "False" )
			{
				enableButton.Text = "Enable";
			}	
			
			enableButton.CommandArgument = Server.UrlEncode(index.ToString());
			moveUpDownCell.Controls.Add(enableButton);
			newRow.Cells.Add(moveUpDownCell);


			HtmlTableCell nameCell = new HtmlTableCell();
			if( isEnabled == "False" )
			{
				// Device names are HTML-encoded before going into the literal markup; disabled
				// devices get a different font color.
				nameCell.Controls.Add(new LiteralControl("<font color=\"#ffffff\" class=\"body\"><b>&nbsp;" + Server.HtmlEncode(name) + "</b></font>"));
			}
			else
			{
				nameCell.Controls.Add(new LiteralControl("<font class=\"body\"><b>&nbsp;" + Server.HtmlEncode(name) + "</b></font>"));
			}

			newRow.Cells.Add(nameCell);

			HtmlTableCell editCell = new HtmlTableCell();
			editCell.Attributes.Add("width", "140"); // We REALLY don't want this to wrap!
			editCell.Attributes.Add("align", "center");
			editCell.Controls.Add(new LiteralControl("<b><a href=\"EditVideoSource.aspx?mode=edit&guid="+guid+"\">Edit Settings</a></b>"));
			newRow.Cells.Add(editCell);

			HtmlTableCell deleteCell = new HtmlTableCell();
			deleteCell.Attributes.Add("width", "70"); // We REALLY don't want this to wrap!
			deleteCell.Attributes.Add("align", "center");
			// The link reloads this page with mode=delete, and HandleRequests acts on it during
			// the next Page_Load.
			deleteCell.Controls.Add(new LiteralControl("<b><a href=\"?mode=delete&guid="+guid.ToString()+"\">Delete</a></b>"));
			newRow.Cells.Add(deleteCell);

			return newRow;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e,WebAdminImageHeaders.ConfigureImageHeader);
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
