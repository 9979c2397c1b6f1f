/*
 * Edits the recording defaults held by the config service: the storage folder, file format,
 * default quality profile for that format, padding, SmartSkip chapter generation and encoder. On
 * the first request InitPageObjects reads each property and selects the matching list item.
 * Postbacks keep the posted selections and only clear the message. Changing the file format
 * refills the quality list with profiles of the matching type. Submit writes each setting back,
 * keeping the MPEG-2 and Windows Media default profiles in separate properties. Feature checks run
 * on every load and can disable the SmartSkip or padding list and show an upgrade panel.
 */
namespace RalnoVia.BeyondTV.WebAdmin
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using DShowNET;
    using RalnoVia.BeyondTV.Library;

	public class SetupRecordingPreferences : RalnoVia.BeyondTV.WebAdmin.WebAdminBasePage
	{
		protected System.Web.UI.WebControls.ListBox		
            DefaultQualityBox = new ListBox(),
            RecordingFileFormatBox = new ListBox(),
            PadRecordingsBox = new ListBox(),
            SmartSkipBox = new ListBox(),
            VideoFoldersBox = new ListBox();
        protected System.Web.UI.WebControls.Label
            MessageLabel = new Label(),	
            QualityInfoLabel = new Label ();
        protected System.Web.UI.WebControls.Panel
            MessagePanel = new Panel(), 
            SmartSkipPanel = new Panel(), 
            PaddingPanel = new Panel();
        protected System.Web.UI.WebControls.Button 
            SubmitButton,
            ResetButton;
        protected System.Web.UI.HtmlControls.HtmlAnchor 
            SmartSkipUpgradeAnchor = new HtmlAnchor(),
            PaddingUpgradeAnchor = new HtmlAnchor ();
		protected System.Web.UI.WebControls.ListBox Codec;
        
        /// <summary>
        /// Item texts used to select the SmartSkip entry when loading; saving reads the item values
        /// "0", "1" and "2" instead.
        /// </summary>
        private const string SMARTSKIPDISABLED = "Disabled";
        private const string SMARTSKIPDEFERRED = "Generate During Off Peak Times";
        private const string SMARTSKIPIMMEDIATE = "Generate Immediately";
        private const string SUCCESS_MSG = "The settings have been successfully saved.";
        private const string FAILURE_MSG = "The settings were not saved (see below).";
        private const string FOLDERS_FAILURE_MSG = "The video folders could not be listed.";
        
        /// <summary>
        /// Refreshes the description label for the newly selected profile Guid. If the helper
        /// throws, the label keeps its previous text.
        /// </summary>
        protected void DefaultQualityBox_Changed (Object sender, EventArgs e)
        {
            try
            {
                string qualityInfo;
                WebAdminHelper.getQualityInfo (DefaultQualityBox.SelectedValue, out qualityInfo);
                QualityInfoLabel.Text = qualityInfo;
            }  
            catch {} 
        }
		private void Page_Load(object sender, System.EventArgs e)
		{
            try
            {
                // Runs on every request, not only the first, so the lists stay disabled on
                // postbacks as well.
                AllowSmartSkip ();
                AllowPadding ();
                // Initial values load only on the first request; reloading on a postback would
                // replace the selections the user just posted.
                if (! IsPostBack)
                {
                    InitPageObjects();
                }
                else
                {
                    ClearMessage ();
                }
            }
            catch 
            {} 
		}

        /// <summary>
        /// Reloads the stored values and discards unsaved changes. The folder list is not refilled
        /// because it already has items.
        /// </summary>
        protected void ResetButton_Click(Object Sender, EventArgs e)
        {
            InitPageObjects ();
        }

        /// <summary>
        /// The quality list is rebuilt for the new format, and the label then describes whichever
        /// item PopulateDefaultQualityBox selected.
        /// </summary>
        protected void RecordingFileFormatBox_Changed (Object sender, EventArgs e)
        {
            try
            {
                DefaultQualityBox.Items.Clear ();
                PopulateDefaultQualityBox (RecordingFileFormatBox.SelectedValue);
                string qualityInfo;
                WebAdminHelper.getQualityInfo (DefaultQualityBox.SelectedValue, out qualityInfo);
                QualityInfoLabel.Text = qualityInfo;
            }  
            catch {} 
        }


        protected void SubmitButton_Click(Object Sender, EventArgs e)
        {
            if(this.Page.IsValid)
            {
                SaveSettings();
            }
            else
            {
                SetFailureMessage();
            }
        }

        /// <summary>
        /// When the AllowSmartChapters flag is zero, shows the upgrade panel, points its anchor at
        /// the SmartSkip section of the learn-more page and disables the list. If the feature call
        /// throws, the list stays enabled.
        /// </summary>
        private void AllowSmartSkip ()
        {
            int iAllowSmartSkip = 0;
            try
            {
                PVSConfigServiceLib.IPVSFeatureManager config;

                config = new PVSConfigServiceLib.PVSConfigSingletonClass();
                config.GetFeatureAsBOOL ("AllowSmartChapters", ref iAllowSmartSkip);
                
                if (!Convert.ToBoolean (iAllowSmartSkip))
                {
                    SmartSkipPanel.Visible = true;
                    SmartSkipUpgradeAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#SmartSkip";
                    SmartSkipBox.Enabled = false;
                }
            }
            catch {}
        }

        /// <summary>
        /// Same pattern for padding, except that the list is also forced to its first item before
        /// it is disabled.
        /// </summary>
        private void AllowPadding ()
        {
            int iAllowPadding = 0;
            try
            {
                PVSConfigServiceLib.PVSConfigSingletonClass config;

                config = new PVSConfigServiceLib.PVSConfigSingletonClass();
                config.GetFeatureAsBOOL ("AllowPadding", ref iAllowPadding);
                
                if (iAllowPadding == 0)
                {
                    PaddingPanel.Visible = true;
                    PaddingUpgradeAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#Padding";
                    PadRecordingsBox.SelectedIndex = 0;
                    PadRecordingsBox.Enabled = false;
                }
            }
            catch {}
        }

        /// <summary>
        /// Loads the stored settings into the controls in a fixed order: folder, file format,
        /// quality profile and its description, padding, SmartSkip, then encoder. tempLong is
        /// reused for several string properties. An exception at any step leaves the remaining
        /// controls unset.
        /// </summary>
        private void InitPageObjects()
        {
            PVSConfigServiceLib.IPVSFeatureManager config;
            string tempLong = null, chapterGen = null, chapterDef = null;
            string allowedFormats = null;
            try
            {
                PVSConfigServiceLib.PVSConfigSingletonClass beyondTVConfig;
                beyondTVConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
                config = beyondTVConfig;
                beyondTVConfig.GetProperty("StoreDefault", ref tempLong);
                // Filled only once, so a reset doesn't add the folders a second time.
                if (VideoFoldersBox.Items.Count == 0)
                {
                    PopulateVideoFolderBox ();
                }
                SetSelectedByValue (VideoFoldersBox, tempLong);

                beyondTVConfig.GetProperty("FileFormatDefault", ref tempLong);
                config.GetFeature("AllowedRecordingFormats", ref allowedFormats);
                // Windows-Media-only licensing without a hardware encoder locks the format to
                // Windows Media. A hardware encoder locks it to MPEG-2 whatever is allowed.
                // Otherwise the stored format is selected and left editable.
                if (allowedFormats == "WindowsMedia" &&
                   !WebAdminHelper.UsingHardwareEncoder())
                {
                    SetSelectedByValue (RecordingFileFormatBox, "Windows Media");
                    RecordingFileFormatBox.Enabled = false;
                }
                else if (WebAdminHelper.UsingHardwareEncoder())
                {
                    SetSelectedByValue (RecordingFileFormatBox, "MPEG-2");
                    RecordingFileFormatBox.Enabled = false;
                }
                else
                {
                    SetSelectedByValue (RecordingFileFormatBox, tempLong);
                }
                
                // MPEG-2 selects the default from ProfileDefault; every other format value uses
                // WMVProfileDefault.
                if (RecordingFileFormatBox.SelectedValue == "MPEG-2")
                {
                    PopulateDefaultQualityBox (RecordingFileFormatBox.SelectedValue);
                    beyondTVConfig.GetProperty("ProfileDefault", ref tempLong);
                    SetSelectedByValue (DefaultQualityBox, tempLong);
                }
                else
                {
                    PopulateDefaultQualityBox (RecordingFileFormatBox.SelectedValue);
                    beyondTVConfig.GetProperty("WMVProfileDefault", ref tempLong);
                    SetSelectedByValue (DefaultQualityBox, tempLong);
                }

                string qualityInfo;
                WebAdminHelper.getQualityInfo (DefaultQualityBox.SelectedValue, out qualityInfo);
                QualityInfoLabel.Visible = true;
                QualityInfoLabel.Text = qualityInfo;


                beyondTVConfig.GetProperty("Pad", ref tempLong);                
                SetSelectedByValue (PadRecordingsBox, tempLong);

                beyondTVConfig.GetProperty("GenChapterList", ref chapterGen);
                beyondTVConfig.GetProperty("GenChapterListDeferred", ref chapterDef);
                
                // "0" means disabled; "1" with deferred "0" means immediate; "1" with deferred "1"
                // means off-peak. Any other combination leaves the selection unchanged, and a null
                // chapterGen throws, so the encoder list is not set either.
                if(chapterGen.Equals ("0"))
                {
                    SetSelectedByText(SmartSkipBox, SMARTSKIPDISABLED);
                }
                else if (chapterGen.Equals ("1") && chapterDef.Equals("0"))
                {
                    SetSelectedByText(SmartSkipBox, SMARTSKIPIMMEDIATE);
                }
                else if (chapterGen.Equals ("1") && chapterDef.Equals("1"))
                {
                    SetSelectedByText(SmartSkipBox, SMARTSKIPDEFERRED);
                }
                
                // The stored encoder is selected by value in Codec.
                beyondTVConfig.GetProperty("EncodeSDK", ref tempLong);
                SetSelectedByValue (Codec, tempLong);
            }
            catch {}
        }

        /// <summary>
        /// Refills DefaultQualityBox from the full profile collection on each call. "Windows Media"
        /// lists QUALITY_TYPE_STREAMING profiles, and any other format lists QUALITY_TYPE_MPEG
        /// ones, so DivX profiles never appear. Each item shows the name and carries the Guid as
        /// its value. The stored default for the format is then selected.
        /// </summary>
        private void PopulateDefaultQualityBox (string FileFormat)
        {
            try
            {
                PVSConfigServiceLib.PVSConfigSingletonClass config;
                PVSCOMBaseLib.SSPropsCollection Profiles;
                PVSCOMBaseLib.SSProps profile;

                string sXmlProfiles = null;
                uint iCount;
                config = new PVSConfigServiceLib.PVSConfigSingletonClass();
                Profiles = new PVSCOMBaseLib.SSPropsCollectionClass();
                config.GetProfiles(ref sXmlProfiles);
                DefaultQualityBox.Items.Clear ();

                Profiles.Deserialize(sXmlProfiles);
                Profiles.GetCount(out iCount);

                for(uint id = 0; id < iCount; ++id)
                {
                    string profileName;

                    Profiles.ItemByIndex(id, out profile);            
                    profile.GetProperty("Name", out profileName);
                    string guid;
                    profile.GetProperty("Guid", out guid);
                    string type;
                    profile.GetProperty("Type", out type);
                    ListItem tempProfile;
                    if (FileFormat == "Windows Media")
                    {
                        if (type == "QUALITY_TYPE_STREAMING")
                        {
                            tempProfile = new ListItem (profileName, guid);
                            DefaultQualityBox.Items.Add (tempProfile);
                        }
                    }
                    else
                    {
                        if (type == "QUALITY_TYPE_MPEG")
                        {
                            tempProfile = new ListItem (profileName, guid);
                            DefaultQualityBox.Items.Add (tempProfile);
                        }
                    }
                }
                if (FileFormat == "Windows Media")
                {
                    // sXmlProfiles is reused here to hold the stored default Guid.
                    config.GetProperty("WMVProfileDefault", ref sXmlProfiles);
                    SetSelectedByValue (DefaultQualityBox, sXmlProfiles);
                }
                else
                {
                    config.GetProperty("ProfileDefault", ref sXmlProfiles);
                    // An empty stored MPEG default falls back to the first listed profile.
                    if (sXmlProfiles == "")
                    {
                        DefaultQualityBox.SelectedIndex = 0;
                    }
                    else
                    {
                        SetSelectedByValue (DefaultQualityBox, sXmlProfiles);
                    }
                }
            }
            catch {}
        }
        /// <summary>
        /// Fills the folder list through a .NET Remoting proxy to the library manager on the local
        /// machine. Each item shows NameAndDescription and carries FullName, the value stored in
        /// StoreDefault.
        /// </summary>
        private void PopulateVideoFolderBox() 
        {
            try
            {
                ListItem tempVideoFolder;
                LibraryManagerSingleton Manager;

                Manager = (LibraryManagerSingleton) System.Activator.GetObject
                            (typeof (LibraryManagerSingleton), 
                            "http://localhost:8131/LibraryManagerRemote.soap");

				LibraryFolder[] folders = Manager.Folders;

                foreach (LibraryFolder folder in folders)
                {
                    tempVideoFolder = new ListItem (folder.NameAndDescription, folder.FullName);
                    VideoFoldersBox.Items.Add (tempVideoFolder);
                }
            }
            catch
            {
                SetFailureMessage ();
                // Set after SetFailureMessage so this more specific text replaces the generic
                // failure text.
                MessageLabel.Text = FOLDERS_FAILURE_MSG;
            }
        }

        /// <summary>
        /// Writes each control's selection back to the config service in sequence. A throw partway
        /// through leaves the earlier writes stored and shows the failure message instead of the
        /// success message.
        /// </summary>
        private void SaveSettings()
        {
            PVSConfigServiceLib.PVSConfigSingletonClass config;

            try
            {
                config = new PVSConfigServiceLib.PVSConfigSingletonClass();
                // Skipped when the folder list is empty, so a failed folder listing doesn't
                // overwrite the stored folder with an empty value.
                if (VideoFoldersBox.Items.Count > 0)
                {
                    config.SetProperty("StoreDefault", VideoFoldersBox.SelectedValue);
                }
                config.SetProperty("FileFormatDefault", RecordingFileFormatBox.SelectedValue);
                // The chosen Guid goes to the property that matches the format, mirroring how
                // InitPageObjects reads it.
                if (RecordingFileFormatBox.SelectedValue == "MPEG-2")
                {
                    config.SetProperty("ProfileDefault", DefaultQualityBox.SelectedValue);
                }
                else
                {
                    config.SetProperty("WMVProfileDefault", DefaultQualityBox.SelectedValue);
                }

                config.SetProperty("Pad", PadRecordingsBox.SelectedValue);
                // Each SmartSkip value maps to a pair of chapter flags; any other value leaves
                // both stored flags untouched.
                switch (SmartSkipBox.SelectedValue)
                {
                    case "0":
                    {
                        config.SetProperty("GenChapterList", "0");
                        config.SetProperty("GenChapterListDeferred", "0");
                        break;
                    }
                    case "1":
                    {
                        config.SetProperty("GenChapterList", "1");
                        config.SetProperty("GenChapterListDeferred", "0");
                        break;
                    }
                    case "2":
                    {
                        config.SetProperty("GenChapterList", "1");
                        config.SetProperty("GenChapterListDeferred", "1");
                        break;
                    }
                }
                config.SetProperty("EncodeSDK", Codec.SelectedValue);
                SetSuccessMessage();
            }
            catch
            {
                SetFailureMessage();
            }
        }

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

        /// <summary>
        /// Called on each postback, so a message from an earlier submit doesn't stay visible.
        /// </summary>
        private void ClearMessage()
        {
            MessagePanel.Visible = false;
            MessageLabel.Text = "";
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {    
            this.RecordingFileFormatBox.SelectedIndexChanged +=
                new System.EventHandler (this.RecordingFileFormatBox_Changed);
           
            this.DefaultQualityBox.SelectedIndexChanged +=
                new System.EventHandler (this.DefaultQualityBox_Changed);
            
            this.Load += new System.EventHandler(this.Page_Load);
        }
		#endregion
    }
}
