/*
 * Edits the timeshift buffer location and size. On the first request, InitPageObjects shows a
 * disabled panel when the AllowTrickPlay feature is off. Otherwise it loads BufferPath and
 * BufferSize, with the size converted from bytes to megabytes, and shows an estimate of how many
 * minutes the buffer holds at the default profile's video bitrate. On submit, the server
 * validation handlers check the size range and the location, including free disk space.
 * SaveSettings then stores the path and the size converted back to bytes. Postbacks clear the
 * message in Page_Load before the click handlers run.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Drawing;
using System.IO;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public class SetupTimeShifting : WebAdminBasePage
	{
        private readonly String SUCCESS_MSG = "The settings have been successfully saved. Beyond TV will have to be re-started for the changes to take effect.";
        private readonly String FAILURE_MSG = "The settings were not saved (see below).";
        private readonly String DIRFAILURE_MSG = "The Timeshift Buffer location doesn't exist or could not be created. Make sure the location exists and you have permissions to create directories.";
        private readonly String LOWDISKSPACEFAILURE_MSG = "You have insufficient disk space to create a buffer of this size.";
        private readonly String READFAILURE_MSG = "The current settings could not be read.";
        /// <summary>
        /// Inclusive bounds, in megabytes, for the size text box, checked by
        /// TimeshiftBufferSizeText_Validate.
        /// </summary>
        private const int TSLOWERLIMIT = 64;
        private const int TSUPPERLIMIT = 32768;

        /// <summary>
        /// When checked, location validation creates a missing directory, so the directory can be
        /// created even if another validator then fails and nothing is saved.
        /// </summary>
        protected System.Web.UI.WebControls.CheckBox CreateDirectoryCBox = new System.Web.UI.WebControls.CheckBox();
		protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.CustomValidator TimeshiftBufferLocationTextValidator = new System.Web.UI.WebControls.CustomValidator();
		protected System.Web.UI.WebControls.Panel TimeshiftPanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Panel TimeshiftDisabledPanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.TextBox TimeshiftBufferLocationText = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox TimeshiftBufferSizeText = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.Label TimeshiftSettingsLabel = new System.Web.UI.WebControls.Label();
		protected string _TimeshiftSettings = string.Empty;

		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Put user code to initialize the page here
				if (IsPostBack != true) //if this is first time executing
				{							
					InitPageObjects();
				}
				else //page is being posted back
				{	
					ClearMessage();				
				}
			}
			catch
			{
			}
		}

		protected void ResetButton_Click(object Sender, EventArgs e)
		{
			InitPageObjects();
		}

		protected void SubmitButton_Click(object Sender, EventArgs e)
		{
			if (Page.IsValid == true)
			{
				SaveSettings();
			}
            else
            {
                SetFailureMessage(FAILURE_MSG);
            }
		}

		/// <summary>
		/// Recomputes the estimate from the new size; any failure inside SetTimeshiftSettingsLabel
		/// clears the label instead of throwing.
		/// </summary>
		protected void TimeshiftBufferSizeText_Changed(object sender, System.EventArgs e)
		{
			string Info = String.Empty;

			try
			{
				//update estimated time
                SetTimeshiftSettingsLabel(out Info);
				this.TimeshiftSettingsLabel.Text = Info;
			}
			catch
			{
			}
		}

		protected void TimeshiftBufferSizeText_Validate(object sender, System.Web.UI.WebControls.ServerValidateEventArgs e)
		{
			int i = 0;

			// try to convert value to a int, and test bounds
			if (!System.Int32.TryParse(e.Value, out i) || i < TSLOWERLIMIT || i > TSUPPERLIMIT)
			{
				e.IsValid = false;
				return;
			}

			e.IsValid = true;
		}

		protected void TimeshiftBufferLocationText_Validate(object sender, System.Web.UI.WebControls.ServerValidateEventArgs e)
		{
			//test if directory exists and if it can be created
			bool IsValidPath = IsBufferPathValid(e.Value);

			//test if enough disk space is available (a size that is not a number is refused by its own validator)
			ulong MBytes;
			// If the size text is not a UInt64, for example "abc" or "-5", the space check is
			// treated as passing so that only the size validator reports it.
			bool IsDiskSpaceAvailable = !UInt64.TryParse(TimeshiftBufferSizeText.Text, out MBytes) || IsEnoughDiskSpaceAvailable(e.Value, MBytes);

			if (IsValidPath && IsDiskSpaceAvailable)
			{
				e.IsValid = true;
			}
			else
			{
				// A bad path takes precedence; the validator's Text is replaced so it shows which
				// of the two checks failed.
				if (!IsValidPath)
				{
					TimeshiftBufferLocationTextValidator.Text = DIRFAILURE_MSG;
					e.IsValid = false;
				}
				else if (!IsDiskSpaceAvailable)
				{
					TimeshiftBufferLocationTextValidator.Text = LOWDISKSPACEFAILURE_MSG;
					e.IsValid = false;
				}
			}
		}

		private void InitPageObjects()
		{
			PVSConfigServiceLib.IPVSFeatureManager FeatureMgr;
			int LiveTVEnabled = 0;

			string Location_and_Info = string.Empty;
			ulong MBytesBuffer = 0;

			try
			{
				FeatureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
				// The feature arrives as an int, and Convert.ToBoolean treats any nonzero value as
				// enabled.
				FeatureMgr.GetFeatureAsBOOL("AllowTrickPlay", ref LiveTVEnabled);

				//check if liveTV is enabled, if not show LiveTV disabled panel
				if (!Convert.ToBoolean(LiveTVEnabled))
				{
					ShowTimeshiftDisabledPanel();
				}
				else //else get timeshifting settings
				{
					ShowTimeshiftPanel();

					PVSConfigServiceLib.PVSConfigSingletonClass ConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
					
					//set buffer location
					ConfigMgr.GetProperty("BufferPath", ref Location_and_Info);			
					this.TimeshiftBufferLocationText.Text = Location_and_Info;

					//set buffer size (convert Bytes to Mbytes)
					ConfigMgr.GetProperty("BufferSize", ref Location_and_Info);
					// BufferSize is stored in bytes; non-numeric text makes Convert.ToUInt64
					// throw, which shows READFAILURE_MSG even though ShowTimeshiftPanel hid the
					// message panel.
					WebAdminHelper.ConvertBytesToMBytes(Convert.ToUInt64(Location_and_Info), ref MBytesBuffer);
					Location_and_Info = Convert.ToString(MBytesBuffer);
					this.TimeshiftBufferSizeText.Text = Location_and_Info;

					// Reads the size text set just above, so it must come after that assignment.
					SetTimeshiftSettingsLabel(out Location_and_Info);
					this.TimeshiftSettingsLabel.Text = Location_and_Info;
				}
			}
			catch
			{
				SetFailureMessage(READFAILURE_MSG);
			}
		}

		private void SaveSettings()
		{
			try
			{
				PVSConfigServiceLib.PVSConfigSingletonClass ConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();

                //save buffer location
                ConfigMgr.SetProperty("BufferPath", this.TimeshiftBufferLocationText.Text);

                //convert mbytes back to bytes and save buffer size
                string StrSize = System.String.Empty;
                ulong BytesBuffer = 0;
                // Runs only after validation, so the text has already passed the range check.
                WebAdminHelper.ConvertMBytesToBytes(Convert.ToUInt64(this.TimeshiftBufferSizeText.Text), ref BytesBuffer);
                StrSize = Convert.ToString(BytesBuffer);
                // BufferPath is written first, so if the size conversion throws, the new path
                // stays saved while the failure message is shown.
                ConfigMgr.SetProperty("BufferSize", StrSize);

				//success message
				SetSuccessMessage();
			}
			catch
			{
				SetFailureMessage(FAILURE_MSG);
			}
		}

        /// <summary>
        /// Finds the profile whose Guid matches ProfileDefault, then reads its VideoBitrate and
        /// Name; TSProfileDefault is reused to hold that name. Any exception, including a lookup
        /// miss or a zero bitrate that divides by zero, yields an empty string.
        /// </summary>
        private void SetTimeshiftSettingsLabel(out string info)
        {
            string VideoBitrate;
			ulong ByteRate;

			string ProfilesInXML = null;
			string TSProfileDefault = null;

			try
			{
				//calculate estimated time of buffer capacity
				PVSConfigServiceLib.PVSConfigSingletonClass ConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
				PVSCOMBaseLib.SSPropsCollection PropsColl = new PVSCOMBaseLib.SSPropsCollectionClass();

				ConfigMgr.GetProperty("ProfileDefault", ref TSProfileDefault);
				ConfigMgr.GetProfiles(ref ProfilesInXML);
				PropsColl.Deserialize(ProfilesInXML);

				PVSCOMBaseLib.SSProps DefaultProfileProps;
				PropsColl.ItemByProperty("Guid", TSProfileDefault, out DefaultProfileProps);
				DefaultProfileProps.GetProperty("VideoBitrate", out VideoBitrate);
				DefaultProfileProps.GetProperty("Name", out TSProfileDefault);

				ByteRate = Convert.ToUInt64(VideoBitrate);
				// Treats the bitrate as bits per second and converts it to bytes per minute; for
				// example, 6000000 gives 6000000 * 60 / 8 = 45000000.
				ByteRate = (ByteRate * 60) / 8;

				ulong IntBufferSize = Convert.ToUInt64(this.TimeshiftBufferSizeText.Text);

				// Megabytes are converted to bytes and divided with integer division; for example,
				// 2048 MB is 2147483648 bytes, and 2147483648 / 45000000 gives 47 minutes.
				ulong Time = IntBufferSize * 1024 * 1024 / ByteRate;
				info = Time + " minutes at " + TSProfileDefault + " Quality";
			}
			catch
			{
				info = string.Empty;
			}
		}

		private void SetSuccessMessage()
		{
			this.MessagePanel.Visible = true;
			this.MessageLabel.Text = SUCCESS_MSG;
			this.MessageLabel.ForeColor = Color.White;
			this.MessageLabel.Font.Size = FontUnit.Medium;
		}

		private void SetFailureMessage(String Message)
		{
			this.MessagePanel.Visible = true;
			this.MessageLabel.Text = Message;
			this.MessageLabel.ForeColor = Color.Yellow;
			this.MessageLabel.Font.Size = FontUnit.Small;
		}

		private void ClearMessage()
		{
			this.MessagePanel.Visible = false;
			this.MessageLabel.Text = "";
		}

		/// <summary>
		/// An existing directory passes. A missing one passes only when the checkbox is checked and
		/// CreateDirectory succeeds, so validation itself can create the directory. An empty or
		/// null path fails, because Exists returns false and CreateDirectory throws.
		/// </summary>
		private bool IsBufferPathValid(String Path)
		{
			// check if specified buffer path is valid

			bool Exists = false;
			bool DirCreate = false;
			bool CreateStatus = false;

			Exists = Directory.Exists(Path);

			if (Exists)
			{
				return true;
			}
			else
			{
				// test if we can create the directory
				DirCreate = this.CreateDirectoryCBox.Checked;

				if (DirCreate)
				{
					try
					{
                        Directory.CreateDirectory(Path);
						CreateStatus = true;
					}
					catch
					{
						CreateStatus = false;
					}
				}
				else
				{
					return false;
				}

				return CreateStatus;
			}
		}

		/// <summary>
		/// Compares the buffer size in bytes with AvailableFreeSpace on the path's root drive,
		/// which counts only space usable by the current account. A size equal to the free space
		/// fits. Any exception, such as an invalid path or a drive that is not ready, returns
		/// false.
		/// </summary>
		private bool IsEnoughDiskSpaceAvailable(string Path, ulong MBytes)
		{
			// check if specified path has enough space for the buffer size
            string RootDir = string.Empty;
			ulong BytesBuffer = 0;
			ulong DiskSpaceAvailable = 0;

			try
			{
				WebAdminHelper.ConvertMBytesToBytes(MBytes, ref BytesBuffer);
                RootDir = System.IO.Directory.GetDirectoryRoot(Path);
				DriveInfo di = new DriveInfo(RootDir);
				DiskSpaceAvailable = (ulong) di.AvailableFreeSpace;

				//check if we can fit that in
				if (BytesBuffer > DiskSpaceAvailable)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Both panel methods also hide MessagePanel, so a message set earlier in the same request
		/// is hidden.
		/// </summary>
		private void ShowTimeshiftPanel()
		{
			this.TimeshiftPanel.Visible = true;
			this.MessagePanel.Visible = false;
			this.TimeshiftDisabledPanel.Visible = false;
			this.TimeshiftSettingsLabel.Visible = true;
		}

		private void ShowTimeshiftDisabledPanel()
		{
			this.TimeshiftDisabledPanel.Visible = true;
			this.MessagePanel.Visible = false;
			this.TimeshiftPanel.Visible = false;
			this.TimeshiftSettingsLabel.Visible = false;
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Load and TextChanged are attached in InitializeComponent before the WebAdminBasePage
		/// overload runs, ahead of the Load event.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
			this.TimeshiftBufferSizeText.TextChanged += new System.EventHandler(this.TimeshiftBufferSizeText_Changed);
		}
		#endregion
	}
}
