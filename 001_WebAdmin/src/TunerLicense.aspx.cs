/*
 * Lists licensed tuners in a table and lets the user add an extended tuner-card license. Before
 * the base page init runs, the allowed tuner count is read from the feature manager into
 * _maxTuners, falling back to "2" on error. A first, non-postback load stores any license passed
 * in the "tunerLicense" query string. It then builds one row per base tuner plus one per extended
 * license that can still be read. Saving appends the license-box text at the next free index and
 * redirects back to this page; on error it rebuilds the table and shows the error literal.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using PVSDXBaseLib;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	/// Summary description for TunerLicense.
	/// </summary>
	public class TunerLicense : RalnoVia.BeyondTV.WebAdmin.WebAdminBasePage
	{
        /// <summary>
        /// Filled by InitMaxTuners during OnInit and parsed as an unsigned number by LoadPage.
        /// </summary>
        protected string _maxTuners;

/* Form Elements */
        protected string _registryLocation = "Software\\Ralnovia Media\\Beyond TV";
        protected string _keyName = "TunerLicense_";

		protected System.Web.UI.WebControls.Button Save;
		protected System.Web.UI.WebControls.TextBox LicenseBox;
		protected System.Web.UI.WebControls.Literal ErrorLiteral;
		protected System.Web.UI.HtmlControls.HtmlTable LicenseTable;

        /// <summary>
        /// Postbacks skip table building, so on a postback the table is rebuilt only by the Save
        /// handler's failure path.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (IsPostBack)
            {
                return;
            }
            ErrorLiteral.Visible = false;
            LoadPage();
        }

        private void LoadPage()
        {
            uint iCardNum = 0;
            uint iMaxTuners = uint.Parse(_maxTuners);
            uint i = 0;
            String sBgColor = "#7AA1E6";
            string sTunerLicense = Request.QueryString["tunerLicense"];

            // The new license is written at index iCardNum, the current count of extended tuner
            // licenses, so it goes after the existing ones. If that fails, the text is put back in
            // the box and the error is shown.
            if (sTunerLicense != null)
            {
                try
                {
                    PVSConfigServiceLib.IPVSFeatureManager featureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
                    featureMgr.GetTotalExtendedLicenses(PVSConfigServiceLib.BTVExtendedLicenseType.BTV_EXTENDED_TUNER_CARD_LICENSE, ref iCardNum);
                    featureMgr.SetExtendedLicense(PVSConfigServiceLib.BTVExtendedLicenseType.BTV_EXTENDED_TUNER_CARD_LICENSE, iCardNum, sTunerLicense.Trim());
                }
                catch (Exception)
                {
                    LicenseBox.Text = sTunerLicense;
                    ErrorLiteral.Visible = true;

                }
            }

            // Row i is shown for each base tuner (i below iMaxTuners) and then for each extended
            // license index i - iMaxTuners that can be read, stopping at the first that cannot.
            // Example: with iMaxTuners 2 and one readable license at index 0, the rows are Tuner
            // 1, 2 and 3; then i = 3 checks index 1, which fails, and the loop ends.
            for (; ; i++)
            {
                HtmlTableRow row    = new HtmlTableRow();
                HtmlTableCell cell1 = new HtmlTableCell();
                HtmlTableCell cell2 = new HtmlTableCell();
                // The colour flips before the stop check, so the first row gets the second of the
                // two values and rows alternate from there.
                if (sBgColor == "#7AA1E6")
                {
                    sBgColor = "#bbcef2";
                }
                else
                {
                    sBgColor = "#7AA1E6";
                }

                if ((i >= iMaxTuners) && (!ValidLicense(i - iMaxTuners)))
                {
                    break;
                }

                cell1.Attributes.Add("bgcolor", sBgColor);
                cell1.Attributes.Add("colspan", "1");
                cell1.Controls.Add(new LiteralControl("<p align=\"center\" class=\"body\"><b>Tuner " + (i+1) + "</b>"));
                row.Cells.Add(cell1);

                cell2.Attributes.Add("bgcolor", sBgColor);
                cell2.Attributes.Add("colspan", "1");
                cell2.Controls.Add(new LiteralControl("<p align=\"center\" class=\"body\">Licensed"));
                row.Cells.Add(cell2);

                LicenseTable.Rows.Add(row);
            }
        }
        /// <summary>
        ///			Save the tuner license entered in the license box
        /// </summary>
        private void SavePage()
        {
            // Uses the same append-at-count rule as the query-string path in LoadPage; exceptions
            // are left to Save_Command.
            PVSConfigServiceLib.IPVSFeatureManager featureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();

            uint iCardNum = 0;
            featureMgr.GetTotalExtendedLicenses(PVSConfigServiceLib.BTVExtendedLicenseType.BTV_EXTENDED_TUNER_CARD_LICENSE, ref iCardNum);
            featureMgr.SetExtendedLicense(PVSConfigServiceLib.BTVExtendedLicenseType.BTV_EXTENDED_TUNER_CARD_LICENSE, iCardNum, LicenseBox.Text.Trim());
        }
		/// <summary>
		/// A license index counts as valid when reading it does not throw; the returned text itself
		/// is not examined.
		/// </summary>
		private bool ValidLicense(uint index)
		{
			PVSConfigServiceLib.IPVSFeatureManager featureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();

			string license = null;
			try {
			featureMgr.GetExtendedLicense(PVSConfigServiceLib.BTVExtendedLicenseType.BTV_EXTENDED_TUNER_CARD_LICENSE, index, ref license);
			} catch ( Exception ) { return false; }
			return true;

		}

		/// <summary>
		/// Must run before LoadPage parses _maxTuners; OnInit calls it before the Load event can
		/// fire.
		/// </summary>
		private void InitMaxTuners()
		{
			try
			{
				PVSConfigServiceLib.IPVSFeatureManager featureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
				featureMgr.GetFeature("MaxTunersAllowed", ref _maxTuners);

			}
			catch ( Exception)
			{
				_maxTuners = "2";
			}
		}

		protected void Save_Command(Object sender, CommandEventArgs e)
		{
            try
            {
                SavePage();
            }
            catch (Exception)
            {
                // Page_Load skipped the table on this postback, so it is rebuilt here before the
                // error is shown. The redirect is reached only after a successful save, and it
                // starts a fresh non-postback load.
                LoadPage();
                ErrorLiteral.Visible = true;
                return;
            }
            Response.Redirect("/TunerLicense.aspx");
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			InitMaxTuners();
			OnInit( e, RalnoVia.BeyondTV.WebAdmin.WebAdminImageHeaders.ConfigureImageHeader );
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
