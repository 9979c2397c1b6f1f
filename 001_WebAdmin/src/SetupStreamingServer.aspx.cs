/*
 * Loads the streaming server settings from a PVSConfigSingletonClass configuration object into the
 * page's controls on the first request and on Reset, and writes them back when a submit passes
 * validation. InitPageObjects fills the quality list from the configured profiles only while the
 * list is empty, then selects each stored value. It also hides rows when the query string mode is
 * SetupStreamingTV and disables the live TV controls when a hardware encoder is reported. On a
 * postback, Page_Load clears the message before the click handlers run, so each submit shows only
 * its own result. Most handlers swallow exceptions, leaving the controls as they were.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Drawing;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public class SetupStreamingServer : WebAdminBasePage
	{
		/// <summary>
		/// Shown by SetSuccessMessage once every SetProperty call in SaveSettings has returned
		/// without an exception.
		/// </summary>
		private readonly String SUCCESS_MSG = "The settings have been successfully saved.";
		private readonly String FAILURE_MSG = "The settings were not saved (see below).";
        /// <summary>
        /// Shown instead of a save result when the page is opened with mode=SetupStreamingTV, using
        /// the same yellow, small styling as a failure.
        /// </summary>
        private readonly String TV_MSG = "In order to view streaming TV, it must be enabled below.";

		protected System.Web.UI.WebControls.ListBox ForceTCPStreamingBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.TextBox LiveTVPortText = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.ListBox StreamingQualityBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox StreamingServerEnabledBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.TextBox StreamingServerPortText = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.Label QualityInfoLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.ListBox TVStreamingListBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.RegularExpressionValidator StreamingServerPortRegExValidator;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.RegularExpressionValidator LiveTVPortRegExValidator;
		protected System.Web.UI.WebControls.Button SubmitButton;
		protected System.Web.UI.WebControls.Button ResetButton;
		protected System.Web.UI.HtmlControls.HtmlTableRow QualityRow;
		protected System.Web.UI.HtmlControls.HtmlTableRow EnabledRow;
		protected System.Web.UI.HtmlControls.HtmlTableRow FilePortRow;
		protected System.Web.UI.HtmlControls.HtmlTableRow ForceTCPRow;
		protected System.Web.UI.WebControls.Label EnableStreamingHWLabel;
		protected System.Web.UI.WebControls.Label StreamingPortHWLabel;

		/// <summary>
		/// Only the first request reads the configuration. On postbacks the controls keep the
		/// values the user posted, so a submit saves the edits and only the old message is removed.
		/// </summary>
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

		/// <summary>
		/// Reloads the stored values over any unsaved edits; the quality list is not rebuilt
		/// because it already has items.
		/// </summary>
		protected void ResetButton_Click(object Sender, EventArgs e)
		{
			InitPageObjects();
		}

		protected void StreamingQualityBox_Changed(object Sender, EventArgs e)
		{
			try
			{
				//set quality info text box according to selceted quality mode
				string InfoText;
				// The selected value is a profile Guid from PopulateStreamingQualityBox; if the
				// lookup throws, the label keeps its previous text.
				WebAdminHelper.getQualityInfo(this.StreamingQualityBox.SelectedValue, out InfoText);
				QualityInfoLabel.Text = InfoText;
			}
			catch
			{
			}
		}

		protected void SubmitButton_Click(object Sender, EventArgs e)
		{
			// When any validator on the page fails, nothing is written and only the failure
			// message appears.
			if (Page.IsValid == true)
			{
				SaveSettings();
			}
			else
			{
				SetFailureMessage();
			}
		}

		private void InitPageObjects()
		{
			string TmpStr = null;

			try
			{
				//populate streaming quality listbox
				if (StreamingQualityBox.Items.Count == 0)
				{
					// Filled only while empty, so a Reset postback does not add the profiles a
					// second time.
					PopulateStreamingQualityBox();
				}

				//set quality dropdown according to selected format
				PVSConfigServiceLib.PVSConfigSingletonClass ConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
				ConfigMgr.GetProperty("FileFormatDefault", ref TmpStr);
				if (TmpStr == "Windows Media")
				{
					//disable quality option cause it doesn't apply to wmv
					this.StreamingQualityBox.Enabled = false;
					// When recordings default to Windows Media, the disabled box shows the WMV
					// profile; SaveSettings skips a disabled box, so this value is never stored as
					// the streaming profile.
					ConfigMgr.GetProperty("WMVProfileDefault", ref TmpStr);
					SetSelectedByValue(this.StreamingQualityBox, TmpStr);
				}
				else
				{
					ConfigMgr.GetProperty("StreamingProfileDefault", ref TmpStr);
					SetSelectedByValue(this.StreamingQualityBox, TmpStr);
				}

				//set quality info according to selected profile
				string InfoText;
				WebAdminHelper.getQualityInfo(this.StreamingQualityBox.SelectedValue, out InfoText);
				QualityInfoLabel.Visible = true;
				QualityInfoLabel.Text = InfoText;

				//set server enabled listbox
				ConfigMgr.GetProperty("StreamingServerEnabled", ref TmpStr);
				// Loading selects by the stored value, but SaveSettings writes SelectedIndex back,
				// so the two agree only if each item's value equals its position, such as "1" for
				// the second item.
				SetSelectedByValue(this.StreamingServerEnabledBox, TmpStr);

				//set force tcp listbox
				ConfigMgr.GetProperty("ForceTCP", ref TmpStr);
				SetSelectedByValue(this.ForceTCPStreamingBox, TmpStr);

				//set file port textbox
				ConfigMgr.GetProperty("FileStreamingPort", ref TmpStr);
				this.StreamingServerPortText.Text = TmpStr;

				//set tv port textbox
				ConfigMgr.GetProperty("TVStreamingPort", ref TmpStr);
				this.LiveTVPortText.Text = TmpStr;

				//set tv enabled listbox
				ConfigMgr.GetProperty("MPEGStreamingEnabled", ref TmpStr);
				SetSelectedByValue(this.TVStreamingListBox, TmpStr);

                //check if we are in SetupStreamingTV mode and display the msg
                if (Request.QueryString["mode"] == "SetupStreamingTV")
                {
                    // Leaves only the TV streaming rows visible; SaveSettings still writes every
                    // setting, including those in the hidden rows, from the values loaded here.
                    this.QualityRow.Visible = false;
                    this.EnabledRow.Visible = false;
                    this.FilePortRow.Visible = false;
                    this.ForceTCPRow.Visible = false;
                    this.MessagePanel.Visible = true;
                    this.MessageLabel.Text = TV_MSG;
                    this.MessageLabel.ForeColor = Color.Yellow;
                    this.MessageLabel.Font.Size = FontUnit.Small;
                }

                //check if we are using hardware encoding, if so disable tv streaming options
                this.EnableStreamingHWLabel.ForeColor = Color.Black;
                this.StreamingPortHWLabel.ForeColor = Color.Black;

                this.EnableStreamingHWLabel.Font.Bold = false;
                this.StreamingPortHWLabel.Font.Bold = false;

                // The disabled TV controls are still written by SaveSettings, which uses the
                // values loaded above.
                if (WebAdminHelper.UsingHardwareEncoder() == true)
                {
                    this.LiveTVPortText.Enabled = false;
                    this.TVStreamingListBox.Enabled = false;
                    this.EnableStreamingHWLabel.ForeColor = Color.Yellow;
                    this.StreamingPortHWLabel.ForeColor = Color.Yellow;

                    this.EnableStreamingHWLabel.Font.Bold = true;
                    this.StreamingPortHWLabel.Font.Bold = true;
                }
			}
			catch
			{
			}
		}

		/// <summary>
		/// Deserializes the profile XML into a collection and walks it by index, adding only
		/// profiles whose Type is QUALITY_TYPE_STREAMING, with Name as the text and Guid as the
		/// value. An exception partway through keeps the items already added.
		/// </summary>
		private void PopulateStreamingQualityBox()
		{
			uint NumProfiles;
			string ProfilesInXml = null;

			try
			{
				PVSConfigServiceLib.PVSConfigSingletonClass ConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
				PVSCOMBaseLib.SSPropsCollection PropsColl = new PVSCOMBaseLib.SSPropsCollectionClass();

				ConfigMgr.GetProfiles(ref ProfilesInXml);
				PropsColl.Deserialize(ProfilesInXml);
				PropsColl.GetCount(out NumProfiles);

				for (uint i = 0; i < NumProfiles; i++)
				{
					string ProfilePropVal;
					PVSCOMBaseLib.SSProps ProfileProps;
					PropsColl.ItemByIndex(i, out ProfileProps);
					ProfileProps.GetProperty("Name", out ProfilePropVal);
					string ProfileGUID;
					ProfileProps.GetProperty("Guid", out ProfileGUID);
					string ProfileType;
					ProfileProps.GetProperty("Type", out ProfileType);

					if (ProfileType == "QUALITY_TYPE_STREAMING")
					{
						ListItem item = new ListItem(ProfilePropVal, ProfileGUID);
						this.StreamingQualityBox.Items.Add(item);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Properties are written one at a time, so an exception partway leaves the earlier ones
		/// stored even though the failure message is shown.
		/// </summary>
		private void SaveSettings()
		{
			//set config stuff
			try
			{
				PVSConfigServiceLib.PVSConfigSingletonClass ConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
				// A selected index of 1 is stored as "1"; with nothing selected, SelectedIndex is
				// -1 and "-1" is stored.
				ConfigMgr.SetProperty("StreamingServerEnabled", Convert.ToString(this.StreamingServerEnabledBox.SelectedIndex));
				ConfigMgr.SetProperty("ForceTCP", Convert.ToString(this.ForceTCPStreamingBox.SelectedIndex));
				ConfigMgr.SetProperty("FileStreamingPort", this.StreamingServerPortText.Text);
				ConfigMgr.SetProperty("TVStreamingPort", this.LiveTVPortText.Text);
				ConfigMgr.SetProperty("MPEGStreamingEnabled", Convert.ToString(this.TVStreamingListBox.SelectedIndex));

				//the quality box shows the wmv profile and is disabled when recording to wmv
				if (this.StreamingQualityBox.Enabled)
					ConfigMgr.SetProperty("StreamingProfileDefault", this.StreamingQualityBox.SelectedValue);

                SetSuccessMessage();
			}
			catch
			{
                SetFailureMessage();
			}
		}

        private void SetSuccessMessage()
        {
            this.MessagePanel.Visible = true;
            this.MessageLabel.Text = SUCCESS_MSG;
            this.MessageLabel.ForeColor = Color.White;
            this.MessageLabel.Font.Size = FontUnit.Medium;
        }

        private void SetFailureMessage()
        {
            this.MessagePanel.Visible = true;
            this.MessageLabel.Text = FAILURE_MSG;
            this.MessageLabel.ForeColor = Color.Yellow;
            this.MessageLabel.Font.Size = FontUnit.Small;
        }

		private void ClearMessage()
		{
			this.MessagePanel.Visible = false;
			this.MessageLabel.Text = "";
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches the Load and SelectedIndexChanged handlers before the
		/// WebAdminBasePage overload runs; OnInit happens before Load, so Page_Load is in place in
		/// time.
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
			this.StreamingQualityBox.SelectedIndexChanged += new System.EventHandler(this.StreamingQualityBox_Changed);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

}
