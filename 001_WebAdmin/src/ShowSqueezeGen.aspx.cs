/*
 * Builds and submits a recompress job for one library media item. On the first request,
 * InitPageObjects looks up the item named by the "show" query string. It fills the target folder,
 * file format and quality lists from the config service and the remote library manager, then
 * selects the configured defaults. Every change handler calls ShowControls, which hides everything
 * and then shows only the rows that the current format, override boxes and option lists call for.
 * SubmitJob copies the media item's properties into a property bag and adds format, profile,
 * folder, timing and delete settings, taken from either config defaults or the page. It then
 * serializes the bag for SubmitRecompress and reports success or failure in MessagePanel.
 */
namespace RalnoVia.BeyondTV.WebAdmin
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Drawing;

	public class ShowSqueezeGen : WebAdminBasePage
	{
		protected System.Web.UI.WebControls.ListBox lbShowOptions = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox lbDeleteSource  = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.ListBox lbIntelligentQuality = new System.Web.UI.WebControls.ListBox();
		/// <summary>
		/// SetSuccessMessage and SetFailureMessage display these texts. FAILURE_MSG is also the
		/// text of the exception thrown when an override is checked but its quality list is empty.
		/// </summary>
		private readonly String SUCCESS_MSG = "The Show Squeeze Job has been added successfully.";
		private readonly String FAILURE_MSG = "The Show Squeeze Job was not added successfully. Please verify a default quality exists.";
		protected System.Web.UI.WebControls.CheckBox checkDIVXOverride  = new System.Web.UI.WebControls.CheckBox();
		protected System.Web.UI.HtmlControls.HtmlTableRow DIVXQualityRow  = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.WebControls.ListBox DIVXQualityBox  = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.Label DIVXQualityLabel  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.ListBox lbFileFormat  = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.Label labelFileFormat  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Label FilenameLabel  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.CheckBox checkFormatOverride  = new System.Web.UI.WebControls.CheckBox();
		protected System.Web.UI.WebControls.Label MessageLabel  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Panel MessagePanel  = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.ListBox NowLaterBox  = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.Label labelQualityContext  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Label SourceVideoFolderLabel  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Button Submit  = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.ListBox TargetVideoFolderBox  = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.Label TitleLabel  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.CheckBox checkWMVOverride  = new System.Web.UI.WebControls.CheckBox();
		protected System.Web.UI.WebControls.ListBox WMVQualityBox  = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.Label WMVQualityLabel  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.HtmlControls.HtmlTableRow WMVQualityRow  = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.HtmlControls.HtmlTableRow rowTargetFileFormat  = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.HtmlControls.HtmlTableRow rowSourceVideoFolder  = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.HtmlControls.HtmlTableRow rowTargetVideoFolder  = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.HtmlControls.HtmlTableRow rowSchedule  = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.HtmlControls.HtmlTableRow rowDeleteSource  = new System.Web.UI.HtmlControls.HtmlTableRow();
		protected System.Web.UI.WebControls.Label FileFormatLabel  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.ListBox FileFormatBox  = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.CheckBox FormatOverrideCheck  = new System.Web.UI.WebControls.CheckBox();
		protected System.Web.UI.WebControls.Label QualityContextLabel  = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Button SubmitButton  = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.HtmlControls.HtmlTableRow rowQualityContext  = new System.Web.UI.HtmlControls.HtmlTableRow();
		/// <summary>
		/// Set from media.FullName on the first load. SubmitJob looks the media item up again by
		/// this value, not by the query string.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenFullName  = new System.Web.UI.HtmlControls.HtmlInputHidden();
		/// <summary>
		/// These hold the default quality value picked on the first load. ShowControls and both
		/// Read methods use them whenever the matching override box is unchecked, because
		/// InitPageObjects does not run again on postbacks.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenWindowsMedia  = new System.Web.UI.HtmlControls.HtmlInputHidden();
		protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenDIVX  = new System.Web.UI.HtmlControls.HtmlInputHidden();

		/// <summary>
		/// Like the other change handlers, this one rebuilds the whole visibility state through
		/// ShowControls rather than toggling a single control.
		/// </summary>
		protected void lbShowOptions_Changed(object sender, System.EventArgs e)
		{
			ShowControls();
		}

		protected void checkDIVXOverride_Changed(object sender, System.EventArgs e)
		{
			ShowControls();
		}

		protected void DIVXQualityBox_Changed(object sender, System.EventArgs e)
		{
			ShowControls();
		}

		protected void checkFormatOverride_Changed(object sender, System.EventArgs e)
		{
			ShowControls();
		}

		private void Page_Load(Object Sender, EventArgs e)
		{
			// Lists and defaults are filled only on the first request. Postbacks rely on the
			// controls keeping their items and selections, so refilling here would reset the
			// user's choices.
			if (!this.IsPostBack)
			{
				InitPageObjects();
			}
		}

		// Event Handlers
		// - - - - - - - - - - - - - - -
		public void SubmitButton_Click(Object Sender, EventArgs e)
		{
			SubmitJob();
		}

		protected void lbFileFormat_Changed(Object Sender, EventArgs e)
		{
			ShowControls();
		}

		protected void checkWMVOverride_Changed(Object Sender, EventArgs e)
		{
			ShowControls();
		}

		protected void WMVQualityBox_Changed(Object Sender, EventArgs e)
		{
			ShowControls();
		}

		protected void lbIntelligentQuality_Changed(object sender, EventArgs e)
		{
			ShowControls();
		}

		// Worker Methods
		// ------------------------------
		private void FillTargetVideoFolders()
		{
			// Activator.GetObject returns a .NET remoting proxy to the library manager, so each
			// Folders access below is a remote call.
			RalnoVia.BeyondTV.Library.LibraryManagerSingleton libraryManagerSingleton = (RalnoVia.BeyondTV.Library.LibraryManagerSingleton)Activator.GetObject(typeof (RalnoVia.BeyondTV.Library.LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");

			// The empty value means that choosing this item sends an empty TargetDirectory with
			// the job.
			TargetVideoFolderBox.Items.Add(new ListItem("-- Same as source --", ""));

			for (int i = 0; i < libraryManagerSingleton.Folders.Length; i++)
			{
				RalnoVia.BeyondTV.Library.LibraryFolder libFolder = libraryManagerSingleton.Folders[i];
				ListItem item;
				// Text is shown to the user, and the value is the folder's FullName, which ends up
				// as TargetDirectory.
				item = new ListItem(libFolder.NameAndDescription, libFolder.FullName);
				TargetVideoFolderBox.Items.Add(item);
			}

		}

		private void FillDIVXQualities()
		{
			uint count = 0;
			String scPropsCollectionString = null;

			PVSConfigServiceLib.PVSConfigSingletonClass manager = new PVSConfigServiceLib.PVSConfigSingletonClass();
			PVSCOMBaseLib.SSPropsCollection profiles = new PVSCOMBaseLib.SSPropsCollectionClass();

			// The config service returns all profiles as one serialized string, which is
			// deserialized into a collection and walked by index from 0 to count minus one.
			manager.GetProfiles(ref scPropsCollectionString);
			profiles.Deserialize(scPropsCollectionString);
			profiles.GetCount(out count);

			for (uint x = 0; x < count; x++)
			{
				string pName;
				PVSCOMBaseLib.SSProps psProps;
				profiles.ItemByIndex(x, out psProps);
				psProps.GetProperty("Name", out pName);

				String quality;
				psProps.GetProperty("Guid", out quality);

				String qualityType;
				psProps.GetProperty("Type", out qualityType);

				// Only DivX-type profiles are kept. Item text is the profile Name, and item value
				// is its Guid property, which InitPageObjects matches against
				// TranscodeProfileDefaultDIVX.
				if (qualityType == "QUALITY_TYPE_DIVX")
				{
					ListItem item = new ListItem(pName, quality);
					DIVXQualityBox.Items.Add(item);
				}
			}


		}

		private void FillWindowsMediaQualities()
		{
			uint					count = 0;
			String	scPropsCollectionString = null;
			
			PVSConfigServiceLib.PVSConfigSingletonClass manager = new PVSConfigServiceLib.PVSConfigSingletonClass();
			PVSCOMBaseLib.SSPropsCollection				profiles = new PVSCOMBaseLib.SSPropsCollectionClass(); 

			manager.GetProfiles(ref scPropsCollectionString);
			profiles.Deserialize(scPropsCollectionString);
			profiles.GetCount(out count);   

			for (uint x = 0; x < count; x++)     
			{
				string	pName;
				PVSCOMBaseLib.SSProps	psProps;   
				profiles.ItemByIndex(x, out psProps);
				psProps.GetProperty("Name", out pName);	

				String	quality;
				psProps.GetProperty("Guid", out quality);

				String qualityType;
				psProps.GetProperty("Type", out qualityType);
                
				// Same walk as FillDIVXQualities, but it keeps only streaming-type profiles for
				// the Windows Media list, with the Guid property as value.
				if (qualityType == "QUALITY_TYPE_STREAMING")
				{
					ListItem item = new ListItem(pName, quality);
					WMVQualityBox.Items.Add(item);
				}
			}				

		}

		// Two cases can trigger changes to the visible controls
		// 1) User checks the override box for qualities
		// 2) User checks the override box for file format
		private void ShowControls()
		{
			// Everything is hidden first, so the checks below only ever switch controls on. Each
			// call then yields a layout set by the current state alone.
			HideAll();

			String selectedFormat = "";

			// With the override checked, the format comes from the list's selected text. Otherwise
			// it comes from the label holding the configured default. This text is compared with
			// the display names below.
			if (checkFormatOverride.Checked)
			{
				lbFileFormat.Visible = true;
				selectedFormat = lbFileFormat.SelectedItem.Text;
			}
			else
			{
				labelFileFormat.Visible = true;
				selectedFormat = labelFileFormat.Text;
			}


			// "1" shows the extra option rows, and any other value leaves them hidden. SubmitJob
			// uses the same list to choose between page settings and config defaults.
			if (lbShowOptions.SelectedValue == "1")
			{
				rowTargetFileFormat.Visible = true;
				rowSourceVideoFolder.Visible = true;
				rowTargetVideoFolder.Visible = true;
				rowSchedule.Visible = true;
				rowDeleteSource.Visible = true;
			}

			// When automatic quality is selected, no quality row is shown. SubmitJob later blanks
			// TargetProfile in this case.
			if (lbIntelligentQuality.SelectedValue == "1")
				return;

			PVSConfigServiceLib.PVSConfigSingleton	pvsConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
			 
			// A format of "-- Copy --" matches neither branch, so no quality row or context is
			// shown.
			if (selectedFormat == "Windows Media")
			{
				WMVQualityRow.Visible = true;
				rowQualityContext.Visible = true;

				String quality;
				String wmvContext;

				if (checkWMVOverride.Checked)
				{
					WMVQualityBox.Visible = true;
					quality = WMVQualityBox.SelectedValue;
				}
				else
				{
					WMVQualityLabel.Visible = true;
					quality = hiddenWindowsMedia.Value;
				}

				// The quality value, either the override selection or the hidden default, is
				// passed to getQualityInfo. The string it returns is shown as the quality context.
				WebAdminHelper.getQualityInfo(quality, out wmvContext);

				labelQualityContext.Text = wmvContext;
			}

			else if (selectedFormat == "DivX Video (AVI format)")
			{
				// DivX mirrors the Windows Media branch, using the DivX box, label and hidden
				// default.
				DIVXQualityRow.Visible = true;
				rowQualityContext.Visible = true;
				String quality;
				String divxContext;

				if (checkDIVXOverride.Checked)
				{
					DIVXQualityBox.Visible = true;
					quality = DIVXQualityBox.SelectedValue;
				}
				else
				{
					DIVXQualityLabel.Visible = true;
					quality = hiddenDIVX.Value;
				}

				WebAdminHelper.getQualityInfo(quality, out divxContext);

				labelQualityContext.Text = divxContext;
			}

		}

		/// <summary>
		/// Resets every control that ShowControls can reveal. Any control added to ShowControls
		/// needs a matching line here, or it stays visible after the state changes.
		/// </summary>
		private void HideAll()
		{
			labelFileFormat.Visible = false;
			lbFileFormat.Visible = false;
			rowTargetFileFormat.Visible = false;
			rowSourceVideoFolder.Visible = false;
			rowTargetVideoFolder.Visible = false;
			rowSchedule.Visible = false;
			rowDeleteSource.Visible = false;
			WMVQualityRow.Visible = false;
			rowQualityContext.Visible = false;
			DIVXQualityRow.Visible = false;

			WMVQualityLabel.Visible = false;
			WMVQualityBox.Visible = false;

			DIVXQualityLabel.Visible = false;
			DIVXQualityBox.Visible = false;
		}


		private void InitPageObjects()
		{
			PVSConfigServiceLib.PVSConfigSingletonClass	pvsConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();

			// Gather source video info
			RalnoVia.BeyondTV.Library.LibraryManagerSingleton libraryManagerSingleton = (RalnoVia.BeyondTV.Library.LibraryManagerSingleton)Activator.GetObject(typeof (RalnoVia.BeyondTV.Library.LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");

			// The "show" query string names the media item. Title, name and folder are
			// HTML-encoded for display, while FullName is kept raw in the hidden field for the
			// later lookup.
			String pvsMediaFullname = Request.QueryString["show"];
			RalnoVia.BeyondTV.Library.PVSMedia media = libraryManagerSingleton.GetItemByFullname(pvsMediaFullname);

			TitleLabel.Text = HttpUtility.HtmlEncode(media.Title);
			FilenameLabel.Text = HttpUtility.HtmlEncode(media.Name);
			SourceVideoFolderLabel.Text = HttpUtility.HtmlEncode(media.Folder);
			hiddenFullName.Value = media.FullName;

			// Set all the controls to the default Config Values.
			String defaultValue = null;

			pvsConfigMgr.GetProperty("AutoSelectTranscodeQuality", ref defaultValue);
			// The config value is used to select the automatic quality list, so its values must
			// match that list's item values.
			SetSelectedByValue(lbIntelligentQuality, defaultValue);

			pvsConfigMgr.GetProperty("TranscodeStoreDefault", ref defaultValue);
			// The folder list is filled only once, then TranscodeStoreDefault is selected by
			// value, which is a folder FullName or empty.
			if (TargetVideoFolderBox.Items.Count == 0)
			{
				this.FillTargetVideoFolders();
				SetSelectedByValue(TargetVideoFolderBox, defaultValue);
			}

			lbFileFormat.Items.Clear();
			if (lbFileFormat.Items.Count == 0)
			{
				PVSConfigServiceLib.IPVSFeatureManager config = pvsConfigMgr;
				ListItem item;
				int allowDivx = 0;

				// Item values "1", "3" and "4" are the codes that ReadSettingsFromPage checks for
				// copy, Windows Media and DivX. The DivX item is added only when the AllowDivX
				// feature is on.
				item = new ListItem("-- Copy --", "1");
				lbFileFormat.Items.Add(item);
				item = new ListItem("Windows Media", "3");
				lbFileFormat.Items.Add(item);

				config.GetFeatureAsBOOL("AllowDivX", ref allowDivx);
				if (Convert.ToBoolean(allowDivx))
				{
					item = new ListItem("DivX Video (AVI format)", "4");
					lbFileFormat.Items.Add(item);
				}
			}

			// The default format is stored as display text, so the label shows it as is and the
			// list is selected by text. A failed selection is ignored, and the label keeps the
			// value.
			pvsConfigMgr.GetProperty("FileFormatTranscodeDefault", ref defaultValue);
			labelFileFormat.Text = defaultValue;
			try
			{
				SetSelectedByText(lbFileFormat, defaultValue);
			}
			catch
			{
			}

			if (WMVQualityBox.Items.Count == 0)
			{
				FillWindowsMediaQualities();
			}
			pvsConfigMgr.GetProperty("TranscodeProfileDefaultWMV", ref defaultValue);
			// Any exception in this block, such as a null SelectedItem when no item matched, sends
			// control to the fallback below.
			try
			{
				SetSelectedByValue(WMVQualityBox, defaultValue);
				WMVQualityLabel.Text = WMVQualityBox.SelectedItem.Text;
				hiddenWindowsMedia.Value = defaultValue;
			}
			catch
			{
				// Wasn't able to set the default if it doesn't exist. Pick the first one if there is one otherwise just display none found.

				if (WMVQualityBox.Items.Count > 0)
				{
					// Fallback: the first Windows Media quality becomes both the label text and
					// the hidden default.
					WMVQualityBox.SelectedIndex = 0;
					WMVQualityLabel.Text = WMVQualityBox.SelectedItem.Text;
					hiddenWindowsMedia.Value = WMVQualityBox.SelectedItem.Value;
				}
				else
					WMVQualityLabel.Text = "No qualities found. Please create a new Windows Media quality.";
			}

			if (DIVXQualityBox.Items.Count == 0)
			{
				FillDIVXQualities();
			}
			// Same default-or-first-item logic as for Windows Media, applied to the DivX quality
			// list and hidden field.
			pvsConfigMgr.GetProperty("TranscodeProfileDefaultDIVX", ref defaultValue);
			try
			{
				SetSelectedByValue(DIVXQualityBox, defaultValue);
				DIVXQualityLabel.Text = DIVXQualityBox.SelectedItem.Text;
				hiddenDIVX.Value = defaultValue;
			}
			catch
			{
				if (DIVXQualityBox.Items.Count > 0)
				{
					DIVXQualityBox.SelectedIndex = 0;
					DIVXQualityLabel.Text = DIVXQualityBox.SelectedItem.Text;
					hiddenDIVX.Value = DIVXQualityBox.SelectedItem.Value;
				}
				else
					DIVXQualityLabel.Text = "No qualities found. Please create a new Divx quality.";
			}

			pvsConfigMgr.GetProperty("DeleteOnAutoTranscode", ref defaultValue);
			// Only the config value "1" selects delete-source, and any other value, including
			// null, selects "0".
			if (defaultValue == "1")
				lbDeleteSource.SelectedValue = "1";
			else
				lbDeleteSource.SelectedValue = "0";

			// The page starts in quick mode, showing file format and quality only. ShowControls
			// then applies that layout to the defaults just set.
			lbShowOptions.SelectedValue = "0";
			ShowControls();
		}

		private void SubmitJob()
		{
			PVSConfigServiceLib.IPVSFeatureManager config;
			int allowSqueeze = 0;
			try
			{
				config = new PVSConfigServiceLib.PVSConfigSingletonClass();
				config.GetFeatureAsBOOL("AllowSmartChapters", ref allowSqueeze);

				// Send the MediaID/TVDB to the task list
				PVSCOMBaseLib.SSProps taskProps = new PVSCOMBaseLib.SSPropsClass();
				RalnoVia.BeyondTV.Library.LibraryManagerSingleton libraryManagerSingleton = (RalnoVia.BeyondTV.Library.LibraryManagerSingleton)Activator.GetObject(typeof (RalnoVia.BeyondTV.Library.LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");


				// Every property of the media item is copied into the task bag first. The Read
				// methods then add to it or overwrite keys such as FileFormat and TargetProfile.
				RalnoVia.BeyondTV.Library.PVSMedia media = libraryManagerSingleton.GetItemByFullname(hiddenFullName.Value);

				String	key, val;
				int	i, n;
				for(i = 0, n = media.GetCount(); i < n; i++)
				{
					media.GetPropertyByIndex(i, out key, out val);
					taskProps.SetProperty(key, val);
				}
				
				// "0" builds the job from config defaults plus the quality overrides. Any other
				// value builds it from every control on the page.
				if (lbShowOptions.SelectedValue == "0")
				{
					// This sets up a quick squeeze with no options selected by reading from the config defaults
					ReadSettingsFromDefaults(taskProps);
				}
				else
				{
					// This sets up a squeeze based off of the extra information provided
					ReadSettingsFromPage(taskProps);
				}

				// This runs after the Read methods, so automatic quality always ends with an empty
				// TargetProfile, whatever profile they set.
				if (lbIntelligentQuality.SelectedValue == "1")
					taskProps.SetProperty("TargetProfile", "");


				String serializedProps;
				taskProps.Serialize(out serializedProps);

				// Add to the Task List
				BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass processor = new BTVTaskListProcessorServiceLib.SSTaskListProcessorSingletonClass();
				// The whole bag, media properties plus job settings, goes to the task list
				// processor as one serialized string.
				processor.SubmitRecompress(serializedProps);

				SetSuccessMessage();
			}
			catch 
			{
				SetFailureMessage();
			}
		}
		// Take the settings from the page and use the props for that
		private void ReadSettingsFromPage(PVSCOMBaseLib.SSProps taskProps)
		{

			// Set the file format if it's not being overridden
			if (!checkFormatOverride.Checked)
			{
				// With the format override unchecked, the list is set to the default format's
				// text, so the value checks below follow the default.
				SetSelectedByText(lbFileFormat, labelFileFormat.Text);
			}

			// Code "3" is Windows Media. An unchecked override sends the hidden default quality,
			// and a checked one sends the box's selection.
			if (lbFileFormat.SelectedValue == "3")
			{
				// Set the file format and quality according to the user settings
				if (!checkWMVOverride.Checked)
				{
					// Use the default setting
					taskProps.SetProperty("FileFormat", "Windows Media");
					taskProps.SetProperty("TargetProfile", hiddenWindowsMedia.Value);
				}
				else
				{
					// use what is selected in the  WMVQualityBox
					if (WMVQualityBox.Items.Count == 0)
					{
						SetFailureMessage();
						// Throwing stops job creation, and SubmitJob's catch turns it into the
						// failure message.
						throw new InvalidOperationException(FAILURE_MSG);
					}

					taskProps.SetProperty("FileFormat", "Windows Media");
					taskProps.SetProperty("TargetProfile", WMVQualityBox.SelectedValue);
				}
			}

			// Code "4" is DivX, handled like Windows Media but sending the format name "DivX AVI".
			if (lbFileFormat.SelectedValue == "4")
			{
				// divx video
				if (!checkDIVXOverride.Checked)
				{
					taskProps.SetProperty("FileFormat", "DivX AVI");
					taskProps.SetProperty("TargetProfile", hiddenDIVX.Value);
				}

				else
				{
					if (DIVXQualityBox.Items.Count == 0)
					{
						SetFailureMessage();
						throw new InvalidOperationException(FAILURE_MSG);
					}

					taskProps.SetProperty("FileFormat", "DivX AVI");
					taskProps.SetProperty("TargetProfile", DIVXQualityBox.SelectedValue);
				}
			}


			// Code "1" is copy, which sends the literal format "FileFormat NULL" with an empty
			// profile.
			if (lbFileFormat.SelectedValue == "1")
			{
				// this is for copy
				taskProps.SetProperty("FileFormat", "FileFormat NULL");
				taskProps.SetProperty("TargetProfile", "");
			}

			// Set the job timing according to the user settings
			if (NowLaterBox.SelectedValue == "0")
			{
				taskProps.SetProperty("StartImmediate", "FALSE");
			}
			else
			{
				taskProps.SetProperty("StartImmediate", "TRUE");
			}

			// An empty value here means the "-- Same as source --" item.
			taskProps.SetProperty("TargetDirectory", TargetVideoFolderBox.SelectedValue);

			// "0" keeps the source, and any other value deletes it.
			if (lbDeleteSource.SelectedValue == "0")
			{
				taskProps.SetProperty("DeleteSource", "FALSE");
			}
			else
			{
				taskProps.SetProperty("DeleteSource", "TRUE");
			}

		}

		private void ReadSettingsFromDefaults(PVSCOMBaseLib.SSProps taskProps)
		{
			PVSConfigServiceLib.PVSConfigSingletonClass pvsConfigMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();

			String defaultValue = null;

			// Get the Target Directory
			pvsConfigMgr.GetProperty("TranscodeStoreDefault", ref defaultValue);
			// In quick mode the target folder always comes from config, never from
			// TargetVideoFolderBox.
			taskProps.SetProperty("TargetDirectory", defaultValue);

			pvsConfigMgr.GetProperty("FileFormatTranscodeDefault", ref defaultValue);

			// In quick mode a copy default becomes Windows Media. For example, with "-- Copy --"
			// configured, defaultValue becomes "Windows Media", and the block below sends the
			// hidden Windows Media default or the overridden box selection.
			if (defaultValue == "-- Copy --")
			{
				defaultValue = "Windows Media";
				taskProps.SetProperty("FileFormat", "Windows Media");
			}
			else
			{
				if (defaultValue == "Windows Media")
					taskProps.SetProperty("FileFormat", "Windows Media");
				else if (defaultValue == "DivX Video (AVI format)")
					taskProps.SetProperty("FileFormat", "DivX AVI");
			}


			// Even in quick mode the quality override boxes are honoured. With no override, the
			// hidden default set on the first load is used.
			if (defaultValue == "Windows Media")
			{
				if (!checkWMVOverride.Checked)
				{
					// Use the default setting
					taskProps.SetProperty("FileFormat", "Windows Media");
					taskProps.SetProperty("TargetProfile", hiddenWindowsMedia.Value);
				}
				else
				{
					// use what is selected in the  WMVQualityBox
					if (WMVQualityBox.Items.Count == 0)
					{
						SetFailureMessage();
						throw new InvalidOperationException(FAILURE_MSG);
					}

					taskProps.SetProperty("FileFormat", "Windows Media");
					taskProps.SetProperty("TargetProfile", WMVQualityBox.SelectedValue);
				}
			}
			else if (defaultValue == "DivX Video (AVI format)")
			{
				if (!checkDIVXOverride.Checked)
				{
					// Use the default setting
					taskProps.SetProperty("FileFormat", "DivX AVI");
					taskProps.SetProperty("TargetProfile", hiddenDIVX.Value);
				}
				else
				{
					// use what is selected in the  DIVXQualityBox
					if (DIVXQualityBox.Items.Count == 0)
					{
						SetFailureMessage();
						throw new InvalidOperationException(FAILURE_MSG);
					}

					taskProps.SetProperty("FileFormat", "DivX AVI");
					taskProps.SetProperty("TargetProfile", DIVXQualityBox.SelectedValue);
				}
			}

			pvsConfigMgr.GetProperty("DeleteOnAutoTranscode", ref defaultValue);
			// Only the config value "0" keeps the source, and any other value, including null,
			// sends DeleteSource TRUE.
			if (defaultValue == "0")
			{
				taskProps.SetProperty("DeleteSource", "FALSE");
			}
			else
			{
				taskProps.SetProperty("DeleteSource", "TRUE");
			}
			// Quick-mode jobs are always queued rather than started immediately.
			taskProps.SetProperty("StartImmediate", "FALSE");
		}


		private void SetFailureMessage()
		{
			// Both message methods show the panel and style the label the same way, differing only
			// in text.
			this.MessagePanel.Visible = true;
			MessageLabel.Text = FAILURE_MSG;
			MessageLabel.ForeColor = Color.White;
			MessageLabel.Font.Size = FontUnit.Medium;
		}

		private void SetSuccessMessage()
		{
			this.MessagePanel.Visible = true;
			MessageLabel.Text = SUCCESS_MSG;
			MessageLabel.ForeColor = Color.White;
			MessageLabel.Font.Size = FontUnit.Medium;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// After InitializeComponent wires Page_Load, the base page's two-argument OnInit is
			// called with the transfer header image.
			this.OnInit(e, WebAdminImageHeaders.TransferImageHeader);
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
