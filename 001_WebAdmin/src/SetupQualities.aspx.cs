/*
 * Builds the page that lists recording quality profiles, grouped by encoding type and ordered by
 * total bitrate, with an edit link and a delete link for each profile. On every load the profile
 * collection is fetched as XML from the config service and deserialized into _profiles. A delete
 * request removes one profile by its Guid and writes the whole collection back before the table is
 * built, so the listing already shows the change. PopulateTable splits the profiles into per-type
 * lists through LoadProfiles and sorts each list with ProfileComparer, which ranks by GetBitrate.
 * It then appends a header row and one GetProfileRow row per profile. Feature flags decide whether
 * the MPEG-2 and DivX sections appear, while the Windows Media section has no such check.
 */
namespace RalnoVia.BeyondTV.WebAdmin
{
	using System;
    using System.Collections;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
    using PVSCOMBaseLib;

	public class SetupQualities : RalnoVia.BeyondTV.WebAdmin.WebAdminBasePage
	{
        /// <summary>
        /// Section titles passed to GetQualityTypeRow. They are inserted into the header markup
        /// unencoded, so the character entity in DIVX is rendered by the browser.
        /// </summary>
        private const string MPEG2 = "MPEG-2";
        private const string WINDOWS_MEDIA = "Windows Media";
        private const string DIVX          = "DivX&#174 Video";
		protected System.Web.UI.HtmlControls.HtmlTable ProfileTable;
		/// <summary>
		/// Kept in a field so DeleteProfile writes the edited collection back through the same
		/// config object that read it.
		/// </summary>
		PVSConfigServiceLib.PVSConfigSingletonClass _config;
		/// <summary>
		/// Set only when fetching and deserializing succeed. Otherwise it stays null, LoadProfiles
		/// throws, and Page_Load's catch leaves the already cleared table empty.
		/// </summary>
		SSPropsCollection _profiles;
		/// <summary>
		/// Per-type buckets filled by LoadProfiles. They are cleared and refilled on each
		/// PopulateTable call.
		/// </summary>
		ArrayList _WMVProfiles;
        ArrayList _MPEG2Profiles;
        ArrayList _DIVXProfiles;
		/// <summary>
		/// Background colour for the next profile row. PopulateTable resets it and GetProfileRow
		/// toggles it, and header rows don't touch it, so the alternation continues across
		/// sections.
		/// </summary>
		string _sCurColor;
		System.Web.UI.WebControls.Button CreateNewButton = new System.Web.UI.WebControls.Button();

        public SetupQualities()
        {   
            _WMVProfiles   = new ArrayList();
            _MPEG2Profiles = new ArrayList();
            _DIVXProfiles  = new ArrayList();
        }

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// Only the value "delete" triggers a deletion; any other value, or none, just lists
			// the profiles.
			string sAction = Request.QueryString["action"];
			try
			{
				// Must run first, because DeleteProfile and PopulateTable both read _profiles and
				// DeleteProfile also uses _config.
				GetProfileCollectionAndConfig();
				if (sAction == "delete")
				{
					DeleteProfile();
				}
				// Runs after the delete so the rendered table reflects the updated collection.
				PopulateTable();
			}
			catch {} //The datagrid will simply not display
		}

        /// <summary>
        /// This method loads the config object from the PVSConfigService and then extracts
        /// the Profile Collection from it and stores it in a member variable
        /// </summary>
        protected void GetProfileCollectionAndConfig()
        {
            string sXmlProfiles = "";
            try
            {
                _config = new PVSConfigServiceLib.PVSConfigSingletonClass();
                // The config service fills the XML through the ref argument. It starts as an empty
                // string, so the variable is never null here.
                _config.GetProfiles(ref sXmlProfiles);
                _profiles = new PVSCOMBaseLib.SSPropsCollectionClass();
                _profiles.Deserialize(sXmlProfiles);
            }
            catch {}
        }

        /// <summary>
        /// Removes the profile whose Guid equals the guid query value, serializes the remaining
        /// collection and stores it through SetProfiles. With no guid in the query nothing changes.
        /// On any failure it redirects to this page without a query string, so a reload doesn't
        /// repeat the delete request.
        /// </summary>
        protected void DeleteProfile()
        {
            string guid = Request.QueryString["guid"];
            try
            {
                if (guid != null)
                {
                    // Matches on the "Guid" property, the same value GetProfileRow puts into the
                    // delete link.
                    _profiles.DeleteByProperty("Guid", guid);
                    string sNewProfiles;
                    _profiles.Serialize(out sNewProfiles);
                    this._config.SetProfiles(sNewProfiles, 1);
                }
            }
            catch 
            {
                Response.Redirect("/SetupQualities.aspx");
            }
        }

        /// <summary>
        /// Returns a one-cell nested table titled Bitrate. It goes into the first header cell, so
        /// the title sits above the 120-pixel bitrate column of the profile rows.
        /// </summary>
        protected HtmlTable GetBitrateTable()
        {
            HtmlTableRow BitrateRow;
            HtmlTableCell BitrateCell;

            HtmlTable BitrateTable = new HtmlTable();
            BitrateRow = new HtmlTableRow();
            BitrateCell = new HtmlTableCell();

            BitrateCell.Attributes.Add("width", "100%");
            BitrateCell.Attributes.Add("align", "center");

            BitrateTable.Attributes.Add("border", "0");
            BitrateTable.Attributes.Add("width", "100%");
            BitrateTable.Attributes.Add("cellpadding", "0");
            BitrateTable.Attributes.Add("cellspacing", "3");
            BitrateTable.Attributes.Add("class", "body");

            BitrateCell.Controls.Add(new LiteralControl("<font size=\"3\" color=\"#FFFFFF\"><b>Bitrate</b></font>"));
            BitrateRow.Cells.Add(BitrateCell);
            BitrateTable.Rows.Add(BitrateRow);

            return BitrateTable;
        }

        /// <summary>
        /// Builds a section header row with two cells. The first spans one column and holds the
        /// Bitrate title; the second spans three columns, covering the name, edit and delete cells
        /// of each profile row, for four columns in total. For example, "MPEG-2" produces the
        /// heading "MPEG-2 Qualities".
        /// </summary>
        protected HtmlTableRow GetQualityTypeRow(string sProfileType)
        {
            HtmlTableRow QualityTypeRow    = new HtmlTableRow();
            HtmlTableRow QualityTypeBRow   = new HtmlTableRow();
            HtmlTableCell FirstCell        = new HtmlTableCell();
            HtmlTableCell LastCell         = new HtmlTableCell();
            HtmlTableCell QualityTypeBCell = new HtmlTableCell();
            HtmlTable QualityTypeBTable    = new HtmlTable();

            FirstCell.Attributes.Add("bgcolor", "#00659C");
            FirstCell.Attributes.Add("colspan", "1");

            LastCell.Attributes.Add("bgcolor", "#00659C");
            LastCell.Attributes.Add("colspan", "3");
            
            QualityTypeBTable.Attributes.Add("border", "0");
            QualityTypeBTable.Attributes.Add("width", "100%");
            QualityTypeBTable.Attributes.Add("cellpadding", "0");
            QualityTypeBTable.Attributes.Add("cellspacing", "3");
            QualityTypeBTable.Attributes.Add("class", "body");

            QualityTypeBCell.Attributes.Add("width", "100%");
            QualityTypeBCell.Controls.Add(new LiteralControl ("<font size=\"3\" color=\"#FFFFFF\"><b>" + 
                                       sProfileType + " Qualities</b></font>"));
            QualityTypeBRow.Cells.Add(QualityTypeBCell);
            QualityTypeBTable.Rows.Add(QualityTypeBRow);

            FirstCell.Controls.Add(GetBitrateTable());
            LastCell.Controls.Add(QualityTypeBTable);
            QualityTypeRow.Cells.Add(FirstCell);
            QualityTypeRow.Cells.Add(LastCell);

            return QualityTypeRow;
        }

		protected void PopulateTable()
		{
			// Clearing first keeps repeated calls from duplicating rows.
			ProfileTable.Rows.Clear();
            // Reset so the first profile row of each rendering gets the first of the two colours.
            _sCurColor = "#7AA1E6";

            // Called outside the try below, so a failure here (such as a null _profiles)
            // propagates to Page_Load and no sections are added.
            LoadProfiles();

            try
            {
                PVSConfigServiceLib.IPVSFeatureManager oPVSFeatureManager = new PVSConfigServiceLib.PVSConfigSingletonClass();
                string globalRecordingFileFormat = null;
                oPVSFeatureManager.GetFeature("AllowedRecordingFormats", ref globalRecordingFileFormat);

                // The MPEG-2 section appears when the allowed formats are "All" or "MPEG2", or
                // whenever a hardware encoder is in use regardless of that setting.
                if((globalRecordingFileFormat == "All") || 
                   (globalRecordingFileFormat == "MPEG2") ||
                   WebAdminHelper.UsingHardwareEncoder())
                {
                    ProfileTable.Rows.Add(GetQualityTypeRow(MPEG2));
                    _MPEG2Profiles.Sort(new ProfileComparer());

                    foreach (PVSCOMBaseLib.SSProps sProfile in _MPEG2Profiles)
                    {
                        // Each row has its own try, so a profile that fails to render, for example
                        // one whose bitrate string is empty, is left out while the rest still
                        // appear.
                        try
                        {
                            ProfileTable.Rows.Add(GetProfileRow(sProfile));
                        }
                        catch {}
                    }             
                }

                ProfileTable.Rows.Add(GetQualityTypeRow(WINDOWS_MEDIA));
                _WMVProfiles.Sort(new ProfileComparer());
                foreach (PVSCOMBaseLib.SSProps sProfile in _WMVProfiles)
                {
                    try
                    {
                        ProfileTable.Rows.Add(GetProfileRow(sProfile));
                    }
                    catch {}
                }

                int iAllowDIVX = 0;
                // The flag comes back as an integer, and any nonzero value counts as true for
                // Convert.ToBoolean.
                oPVSFeatureManager.GetFeatureAsBOOL("AllowDivX", ref iAllowDIVX);
                if (Convert.ToBoolean (iAllowDIVX))
                {
                    ProfileTable.Rows.Add(GetQualityTypeRow(DIVX));

                    _DIVXProfiles.Sort(new ProfileComparer());
                    foreach (PVSCOMBaseLib.SSProps sProfile in _DIVXProfiles)
                    {
                        try
                        {
                            ProfileTable.Rows.Add(GetProfileRow(sProfile));
                        }
                        catch {}
                    }
                }
            }
            catch {}

		}

        /// <summary>
        /// Sorts each profile in _profiles into one of the three lists by its "Type" property.
        /// Types other than the three listed are ignored, and an item that throws while being read
        /// is skipped. The lists are cleared first so that repeated calls don't accumulate entries.
        /// </summary>
        protected void LoadProfiles()
        {
            _WMVProfiles.Clear();
            _MPEG2Profiles.Clear();
            _DIVXProfiles.Clear();

            SSProps tempProps;
            uint iCount;
            string profileType;
            _profiles.GetCount(out iCount);
            for (uint i = 0; i < iCount; ++i)
            {
                try
                {
                    _profiles.ItemByIndex(i, out tempProps);
                    tempProps.GetProperty("Type", out profileType);
                    if (profileType == "QUALITY_TYPE_MPEG")
                    {
                        _MPEG2Profiles.Add(tempProps);
                    }
                    else if (profileType == "QUALITY_TYPE_STREAMING")
                    {
                        _WMVProfiles.Add(tempProps);
                    }
                    else if (profileType == "QUALITY_TYPE_DIVX")
                    {
                        _DIVXProfiles.Add(tempProps);
                    }

                }
                catch{}
            }
        }


        /// <summary>
        /// Orders profiles by ascending numeric total bitrate as computed by GetBitrate.
        /// </summary>
        protected class ProfileComparer : IComparer
        {
            public ProfileComparer(){}

            int IComparer.Compare(Object x, Object y)
            {
                try
                {
                    SSProps cSX = (SSProps) x;
                    SSProps cSY = (SSProps) y;
                    string sX = SetupQualities.GetBitrate(cSX), sY = SetupQualities.GetBitrate(cSY);
                    long lX = sX == string.Empty ? -1 : Convert.ToInt64 (sX); // an unreadable bitrate sorts first
                    long lY = sY == string.Empty ? -1 : Convert.ToInt64 (sY);
                    
  
                    if (  lX > lY ) //greater than
                    {
						return 1;
					}
					else if ( lX == lY )
					{
						return 0;
					}
                }
                catch (Exception )
                {
                }
 
				// Also reached when a cast or a conversion throws, so such pairs compare as less
				// than.
				return -1; //less than
            }
        }

        /// <summary>
        /// Returns the total bitrate as a decimal string, or an empty string if any read or
        /// conversion fails. DivX and streaming profiles add AudioBitrate and VideoBitrate. MPEG
        /// profiles add AudioBitrate to VideoBitrate when VBREnabled is "FALSE", and to BaseBitrate
        /// otherwise. For example, audio "192000" plus video "6000000" yields "6192000". An
        /// unrecognised type returns "0".
        /// </summary>
        protected static string GetBitrate(SSProps profile)
        {
            try
            {
                uint iBitRate;
                string sType, sTemp;
                profile.GetProperty("Name", out sTemp);// trap for profile by bag deserialization error
                profile.GetProperty("Type", out sType);
                iBitRate = 0;
                if (sType == "QUALITY_TYPE_DIVX")
                {
                    profile.GetProperty("AudioBitrate", out sTemp);
                    iBitRate += Convert.ToUInt32 (sTemp, 10);
                    profile.GetProperty("VideoBitrate", out sTemp);
                    iBitRate += Convert.ToUInt32 (sTemp);
                }
                else if (sType == "QUALITY_TYPE_MPEG")
                {
                    profile.GetProperty("AudioBitrate", out sTemp);
                    iBitRate = Convert.ToUInt32 (sTemp, 10);
                    profile.GetProperty("VBREnabled", out sTemp);
                    // Only the exact string "FALSE" selects the constant-rate path; any other
                    // value, including a differently cased one, uses BaseBitrate.
                    if (sTemp == "FALSE")
                    {
                        profile.GetProperty("VideoBitrate", out sTemp);
                    } 
                    else
                    {
                        profile.GetProperty("BaseBitrate", out sTemp);
                        iBitRate += Convert.ToUInt32 (sTemp, 10);
                        // Returns the same sum the shared return below would produce.
                        return iBitRate.ToString ();
                    }
                    iBitRate += Convert.ToUInt32 (sTemp, 10);
                }
                else if (sType == "QUALITY_TYPE_STREAMING")
                {
                    profile.GetProperty("AudioBitrate", out sTemp);
                    iBitRate = Convert.ToUInt32 (sTemp, 10);
                    profile.GetProperty("VideoBitrate", out sTemp);
                    iBitRate += Convert.ToUInt32 (sTemp, 10);
                }
                return iBitRate.ToString();

            }
            catch
            {
                return string.Empty;
            }
            
        }

		/// <summary>
		/// Builds one four-cell profile row: the bitrate in kbps, the HTML-encoded name followed by
		/// the reason text from IsProfileDefault, an edit link, and either a delete link or greyed
		/// text. Row colours alternate through _sCurColor.
		/// </summary>
		protected HtmlTableRow GetProfileRow(SSProps profile)
		{
            string sReason = "";
            bool bProfileIsDefault = WebAdminHelper.IsProfileDefault (profile, out sReason);

            HtmlTableRow newRow = new HtmlTableRow();
            newRow.Attributes.Add("bgcolor", _sCurColor);
            string sProfileName;
			string sGUID; 
            string type;

            profile.GetProperty("Type", out type);
            profile.GetProperty("Name", out sProfileName);
            profile.GetProperty("Guid", out sGUID);

			HtmlTableCell BitrateCell = new HtmlTableCell();
            BitrateCell.Attributes.Add ("width", "120");
            // The division is integer division, so 6192000 becomes 6192 kbps. An empty bitrate
            // string makes Convert.ToInt64 throw, and the caller's catch drops the row.
            long tempBitrate = Convert.ToInt64 (GetBitrate (profile)) / 1000;
            string sBitrate = tempBitrate.ToString () + " kbps";
            BitrateCell.Controls.Add(new LiteralControl( "<p align=\"center\" class=\"body\"><b>" + sBitrate + "</b>"));
            newRow.Cells.Add(BitrateCell);

			HtmlTableCell ProfileNameCell = new HtmlTableCell();
            ProfileNameCell.Controls.Add(new LiteralControl ("<font class=\"body\"><b>&nbsp;"+HttpUtility.HtmlEncode(sProfileName) + "</b></font>&nbsp;<font class=\"noWarningSpecial\">" +
                                                         sReason + "</font>"));
            newRow.Cells.Add(ProfileNameCell);

			HtmlTableCell EditProfileCell = new HtmlTableCell();
			EditProfileCell.Attributes.Add ("width", "40");
			EditProfileCell.Attributes.Add("align", "center");
			EditProfileCell.Controls.Add(new LiteralControl("<p align=\"center\" class=\"body\"><b><a href=\"/" +
				"EditQuality.aspx?mode=edit&guid=" + sGUID + "\">Edit</a></b>" ));
			newRow.Cells.Add(EditProfileCell);
			
			HtmlTableCell DeleteProfileCell = new HtmlTableCell();
			DeleteProfileCell.Attributes.Add ("width", "40");
			DeleteProfileCell.Attributes.Add("align", "center");
			

            // A profile the helper reports as default gets plain grey text instead of a delete
            // link.
            if (bProfileIsDefault)            
            {
                DeleteProfileCell.Controls.Add(new LiteralControl("<font color=\"#888888\">Delete</font>" ));
            }
            else
            {
                // The relative link returns to this page with action=delete, which Page_Load
                // handles on the next request.
                DeleteProfileCell.Controls.Add(new LiteralControl("<b><a href=\"?action=delete&" +
                    "guid=" + sGUID + "\">Delete</a></b>" ));
            }
			newRow.Cells.Add(DeleteProfileCell);
			
            
			// Alternates between the two row colours after each row.
			if(_sCurColor == "#7AA1E6")
			{
				_sCurColor = "#BBCEF2";
			}
			else
			{
				_sCurColor = "#7AA1E6";
			}
		
			return newRow;
		}

		/// <summary>
		/// Sends the browser to the quality editor in new-profile mode.
		/// </summary>
		protected void CreateNew_Command(Object sender, CommandEventArgs e)
		{
			Response.Redirect("/EditQuality.aspx?mode=new");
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
            this.Load += new System.EventHandler(this.Page_Load);
        }
		#endregion
	}
}
