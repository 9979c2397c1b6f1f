using System;
using BTV = RalnoVia.BeyondTV;
using RalnoVia.BeyondTV.BTVAPIWrapper;
using RalnoVia.BeyondTV.Library;
using PVSLibrary;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using PVSCOMBaseLib;
using PVSConfigServiceLib;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	/// Settings page for automatic recompression: target folder, output format, quality profiles,
	/// and whether the source is deleted.
	/// </summary>
	public class SetupShowSqueeze : WebAdminBasePage
	{

		protected ListBox AutoQualityBox = new ListBox();
		protected ListBox lbAutomaticShowSqueeze = new ListBox();
		protected ListBox lbDeleteSource = new ListBox();
		protected ListBox DivXTranscodeQualityBox = new ListBox();
		protected Label MessageLabel = new Label();
		protected Panel MessagePanel = new Panel();
		protected Label QualityLabel = new Label();
		protected ListBox RecompressionFormatBox = new ListBox();
		protected HtmlTableRow RecompressionQualityRow = new HtmlTableRow();
		protected Button SubmitButton;
		protected Button ResetButton;
		protected ListBox TargetVideoFolderBox = new ListBox();
		protected ListBox WMVTranscodeQualityBox = new ListBox();

		private readonly string FAILURE_MSG    = "The settings were not saved (see below).";
		private readonly string SUCCESS_MSG    = "The settings have been successfully saved.";
		private RalnoVia.BeyondTV.Library.LibraryManagerSingleton _libraryMgr;

		// for indicating what destination container format has been chosen (based on selection of destination format list)
		private const uint QUALITY_TYPE_MPEG2 = 0;
		private const uint QUALITY_TYPE_STREAMING = 1;
		private const uint QUALITY_TYPE_DIVX = 2;

		protected void AutoQualityBox_Changed(object sender, EventArgs e)
		{
			ShowHideQualityRow();
		}

		private void Page_Load(object sender, EventArgs e)
		{
			try
			{
				// check whether user has paid for recompression
				int paid = 0;
				IPVSFeatureManager featureMgr = new PVSConfigSingletonClass();
				// GetFeatureAsBOOL reports through an int, and any nonzero value means enabled.
				// Without AllowRecompression the user is sent to the default page.
				featureMgr.GetFeatureAsBOOL("AllowRecompression", ref paid);
				if (!Convert.ToBoolean(paid))
				{
					Response.Redirect("/Default.aspx");
					return;
				}

				// hook up here and only once
				_libraryMgr = (LibraryManagerSingleton)Activator.GetObject(typeof(LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");


				// initialize page when it's first loaded
				if (!IsPostBack)
				{
					// The remoting proxy above is created on every request that passes the feature
					// check, before InitPageObjects reads _libraryMgr.Folders through it.
					this.InitPageObjects();
				}
				else
				{
					// otherwise, clear the message label
					this.ClearMessage();
				}
			}
			catch
			{
			}
		}

		protected void RecompressionFormatBox_Changed(object Sender, EventArgs e)
		{
			this.ShowHideQualityRow();
		}

		/// <summary>
		/// Rebuilds every list from the stored configuration, discarding unsaved selections.
		/// </summary>
		protected void ResetButton_Click(object Sender, EventArgs e)
		{
			this.InitPageObjects();
		}

		protected void SubmitButton_Click(object Sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				this.SaveSettings();
				if (MessageLabel.Text != FAILURE_MSG)
					SetSuccessMessage(SUCCESS_MSG);
			}
			else
			{
				SetFailureMessage(FAILURE_MSG);
			}
		}

		protected void DivXTranscodeQualityBox_Changed(object Sender, EventArgs e)
		{
			this.SetDivXQuality();
		}

		protected void WMVTranscodeQualityBox_Changed(object Sender, EventArgs e)
		{
			this.SetWMVQuality();
		}
		
		/////////////////////////////////////////////////////////////////////////////////////
		//								PRIVATE METHODS
		/////////////////////////////////////////////////////////////////////////////////////

		private void InitPageObjects()
		{
			try
			{
                // (1) setup the auto-transcode and delete source options
                PVSConfigSingletonClass	config = new PVSConfigSingletonClass();
				IPVSFeatureManager featureMgr = (IPVSFeatureManager)config;
				string val = null;
				config.GetProperty("AutoTranscode", ref val);
				this.SetSelectedByValue(lbAutomaticShowSqueeze, val);

				// (2) setup the default save folder option
				config.GetProperty("TranscodeStoreDefault", ref val);

				// secondly, grab the list of folders to present to the user
				this.TargetVideoFolderBox.Items.Clear();
				// The empty value stands for saving next to the source recording.
				this.TargetVideoFolderBox.Items.Add(new ListItem("-- Same as source --", ""));

                // get the list of folders in the library
                foreach (LibraryFolder folder in _libraryMgr.Folders)
                {
                    string displayName = folder.Name;
                    // The stored default folder gets " *" in its label. Its value stays the full
                    // path, so saving is unaffected.
                    if (folder.FullName == val)
                    {
                        displayName += " *";
                    }

                    System.Diagnostics.Debug.WriteLine(folder.Name + ", " + folder.FullName);
					ListItem item = new ListItem(displayName, folder.FullName);
					this.TargetVideoFolderBox.Items.Add(item);
				}
				this.SetSelectedByValue(this.TargetVideoFolderBox, val);

				// (3) setup the output file format, options are:  copy, wmv and divx
				string format = "1";	// the "Copy" index value
				// Format item values are "1" Copy, "3" Windows Media and "4" DivX.
				// FileFormatTranscodeDefault holds the display name, so matching is done on names.
				// With no match, such as "Copy", or DivX without the feature, "1" is selected.
				this.RecompressionFormatBox.Items.Clear();
				config.GetProperty("FileFormatTranscodeDefault", ref val);
				if (this.RecompressionFormatBox.Items.Count == 0)
				{
					// always add the copy format as an option
					ListItem item = new ListItem("-- Copy --", "1");
					this.RecompressionFormatBox.Items.Add(item);

					// create windows media option
					string displayName = "Windows Media";
					string value = "3";
					if (displayName == val)
					{
						format = value;
						// The "*" is added without a space. SaveSettings trims trailing "*" from
						// the label to get the stored name back.
						displayName += "*";
					}

					{
						item = new ListItem(displayName, value);
						this.RecompressionFormatBox.Items.Add(item);
					}

					// we need to check whether users paid for divx
					int divxAllowed = 0;
					// DivX is offered only when the AllowDivX feature is enabled.
					featureMgr.GetFeatureAsBOOL("AllowDivX", ref divxAllowed);
					if (Convert.ToBoolean(divxAllowed))
					{
						displayName = "DivX Video (AVI format)";
						value = "4";		// the "DivX" index value

						if (displayName == val)
						{
							format = value;
							displayName += "*";
						}
						item = new ListItem(displayName, value);
						this.RecompressionFormatBox.Items.Add(item);
					}
				}
				this.SetSelectedByValue(this.RecompressionFormatBox, format);
				
				// (4) now populate the quality boxes and format them with a star as well
				this.PopulateQualityBoxes();
				// The quality boxes must be refilled above before the stored profiles are selected
				// and starred. Profiles are matched by GUID value, so the star in the label does
				// not change what is saved.
				ListItem itemFound;
				config.GetProperty("TranscodeProfileDefaultWMV", ref val);
				this.SetSelectedByValue(this.WMVTranscodeQualityBox, val);
				itemFound = this.WMVTranscodeQualityBox.Items.FindByValue(val);
				if (itemFound != null)
				{
					itemFound.Text = itemFound.Text + " *";
				}
				config.GetProperty("TranscodeProfileDefaultDIVX", ref val);
				this.SetSelectedByValue(this.DivXTranscodeQualityBox, val);
				itemFound = this.DivXTranscodeQualityBox.Items.FindByValue(val);
				if (itemFound != null)
				{
					itemFound.Text = itemFound.Text + " *";
				}
				
				// (5) setup whether or not to delete the source on auto-transcode
				config.GetProperty("DeleteOnAutoTranscode", ref val);
				this.SetSelectedByValue(this.lbDeleteSource, val);

				// (6) setup whether or not to select the best quality
				config.GetProperty("AutoSelectTranscodeQuality", ref val);
				this.SetSelectedByValue(this.AutoQualityBox, val);

				// (7) finally, show or hide the quality stuff
				this.ShowHideQualityRow();

			}
			catch (Exception e)
			{
				System.Diagnostics.Debug.Assert(false, e.ToString());
			}
		}

		private void PopulateQualityBoxes()
		{
			string val = null;
			try
			{
				uint ProfileListCount;
				ListItem item;
				string id;

				// create a new collection from the config manager singleton
				SSPropsCollection profiles = new SSPropsCollectionClass();
				// Profiles arrive as a serialized string. MPEG profiles are skipped, STREAMING
				// goes to the WMV box, DIVX goes to the DivX box, and other types are dropped.
				PVSConfigServiceLib.PVSConfigSingletonClass config = new PVSConfigSingletonClass();
				config.GetProfiles(ref val);
				profiles.Deserialize(val);
				profiles.GetCount(out ProfileListCount);

				// populate the list
				this.WMVTranscodeQualityBox.Items.Clear();
				this.DivXTranscodeQualityBox.Items.Clear();
				for (uint x=0; x<ProfileListCount; x++)
				{
					// get the list of profiles
					SSProps	profile;
					profiles.ItemByIndex(x, out profile);
					
					// profiles of type MPEG are not shown
					// for the SHOWSQUEEZE option
					profile.GetProperty("Type", out id);
					if (id == "QUALITY_TYPE_MPEG")
						continue;

					// grab the name and value of each item in
					// the profile list and display it in the
					// video quality box
					string name;
					profile.GetProperty("Name", out name);
					string guid;
					profile.GetProperty("Guid", out guid);
					item = new ListItem(name, guid);
					switch (id)
					{
						case ("QUALITY_TYPE_STREAMING"):
							this.WMVTranscodeQualityBox.Items.Add(item);
							break;
						case ("QUALITY_TYPE_DIVX"):
							this.DivXTranscodeQualityBox.Items.Add(item);
							break;
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Debug.Assert(false, e.ToString());
			}
		}

		private void SaveSettings()
		{
			try
			{
				string val;
				PVSConfigServiceLib.PVSConfigSingletonClass config = new PVSConfigServiceLib.PVSConfigSingletonClass();

				// (1) save the automatic transcode setting
				config.SetProperty("AutoTranscode", this.lbAutomaticShowSqueeze.SelectedValue);

				// (2) save the target video folder setting
				config.SetProperty("TranscodeStoreDefault", this.TargetVideoFolderBox.SelectedValue);

				// (3) save the output format setting
				val = this.RecompressionFormatBox.SelectedItem.Text;
				// trim off the star
				val = val.TrimEnd("*".ToCharArray());
				// NOTE I strongly discourage this, it should use an EnumT ID and not the UI text,
				// but the conversion from the combobox is too much hassle at this point. This will work currently.
				if (val == "-- Copy --")
				{
					val = "Copy";
				}
				// Example: "DivX Video (AVI format)*" is stored as "DivX Video (AVI format)", and
				// "-- Copy --" as "Copy". "Copy" matches no option name in InitPageObjects, so
				// Copy is selected there by default.
				config.SetProperty("FileFormatTranscodeDefault", val);



				// (4) save the transcode profile setting
				if (RecompressionQualityRow.Visible == true)
				{
					// A profile is saved only when the row is shown, which means WMV or DivX
					// without auto-select. Otherwise the stored profiles stay as they are.
					if (this.RecompressionFormatBox.SelectedValue != "1")
					{
						if (this.RecompressionFormatBox.SelectedValue == "3")
						{
							config.SetProperty("TranscodeProfileDefaultWMV", this.WMVTranscodeQualityBox.SelectedValue);
						}
						else if (this.RecompressionFormatBox.SelectedValue == "4")
						{
							config.SetProperty("TranscodeProfileDefaultDIVX", this.DivXTranscodeQualityBox.SelectedValue);
						}
					}
				}


				// (5) save whether or not to delete the source after a transcode
				config.SetProperty("DeleteOnAutoTranscode", this.lbDeleteSource.SelectedValue);

				// (6) save whether or not to auto-select quality based on format
				config.SetProperty("AutoSelectTranscodeQuality", this.AutoQualityBox.SelectedValue);
				this.SetSuccessMessage(SUCCESS_MSG);
			}
			catch
			{
				// Any exception, such as no format being selected, shows FAILURE_MSG.
				this.SetFailureMessage(FAILURE_MSG);
			}
		}

		private void SetSuccessMessage(string message)
		{
			MessagePanel.Visible = true;
			MessageLabel.Text        = message;
			MessageLabel.ForeColor   = System.Drawing.Color.White;
			MessageLabel.Font.Size   = FontUnit.Medium ;
		}

		private void SetFailureMessage(string message)
		{
			MessagePanel.Visible = true;
			MessageLabel.Text        = message;
			MessageLabel.ForeColor   = System.Drawing.Color.Yellow;
			MessageLabel.Font.Size   = FontUnit.Small; 
		}

		private void ClearMessage()
		{
			MessagePanel.Visible = false;
			MessageLabel.Text        = "";
		}

		private void SetDivXQuality()
		{
			try
			{
				string profileInfo;
				// QualityLabel describes the profile selected in the box currently shown.
				WebAdminHelper.getQualityInfo(DivXTranscodeQualityBox.SelectedValue, out profileInfo);
				QualityLabel.Text = profileInfo;
			}
			catch
			{
			}
		}

		private void SetWMVQuality()
		{
			try
			{
                string profileInfo;
                WebAdminHelper.getQualityInfo(WMVTranscodeQualityBox.SelectedValue, out profileInfo);
                QualityLabel.Text = profileInfo;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Displays the row for compression quality depending on the setting in the compression
		/// format box.  If the selected format is WMV, the WMV video quality box is displayed.
		/// If the selected format is DivX, the DivX video quality box is displayed.
		/// This is a topmost-level function that calls two other private routines.
		/// </summary>
		private void ShowHideQualityRow()
		{
			// no qualities available if we're not recompressing
			if (this.RecompressionFormatBox.SelectedValue == "1")
			{
				// Copy has no quality to choose. Likewise, AutoQualityBox value "1" means the
				// quality is picked automatically.
				RecompressionQualityRow.Visible = false;
				return;
			}

			// similarly if we're auto-selecting
			if (this.AutoQualityBox.SelectedValue == "1")
			{
				RecompressionQualityRow.Visible = false;
				return;
			}
			RecompressionQualityRow.Visible = true;
			
			if (this.RecompressionFormatBox.SelectedValue == "3")
			{
				WMVTranscodeQualityBox.Visible = true;
				this.DivXTranscodeQualityBox.Visible = false;
				SetWMVQuality();
			}
			else if (this.RecompressionFormatBox.SelectedValue == "4")
			{
				this.WMVTranscodeQualityBox.Visible = false;
				DivXTranscodeQualityBox.Visible = true;
				SetDivXQuality();
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Calls the base page's two-argument overload with this page's header image.
			OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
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
	}
}
