using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RalnoVia.BeyondTV.WebAdmin {
	/// <summary>
	/// Summary description for preferences.
	/// </summary>
	public class Settings : WebAdminBasePage {

		#region Controls

		protected HtmlAnchor ShowSqueezeImageAnchor;
		protected HtmlAnchor ShowSqueezeTextAnchor;
		protected Label ShowSqueezeTitle;
		protected Label ShowSqueezeText;
		protected HtmlImage ShowSqueezeImage;

		protected HtmlAnchor SetupDalmeRenImageAnchor;
		protected HtmlAnchor SetupDalmeRenTextAnchor;
		protected Label SetupDalmeRenTitle;
		protected Label SetupDalmeRenText;
		protected HtmlImage SetupDalmeRenImage;

		#endregion

		/// <summary>
		/// Handler for page-load.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		private void Page_Load(object sender, System.EventArgs e) {
			// Each link is set in its own try, so a failure reading one feature leaves the other
			// link unaffected.
			SetShowSqueezeState();
			SetSetupDalmeRenState();
		}

		/// <summary>
		/// Sets the ShowSqueeze link state.
		/// </summary>
		private void SetShowSqueezeState() {
			// If reading the feature throws, the empty catch leaves the link as declared in
			// markup, not dimmed.
			int shouldAllowRecompression = 0;

			try {
				PVSConfigServiceLib.IPVSFeatureManager oFeature = new PVSConfigServiceLib.PVSConfigSingletonClass();
				oFeature.GetFeatureAsBOOL("AllowRecompression", ref shouldAllowRecompression);


				// Convert.ToBoolean treats any nonzero value as true; only zero dims the link and
				// points it at the learn-more anchor.
				if ( !Convert.ToBoolean(shouldAllowRecompression) ) {
					ShowSqueezeTitle.ForeColor = WebAdminHelper.DISABLED_GRAY; 
					ShowSqueezeText.ForeColor = WebAdminHelper.DISABLED_GRAY; 
					// Appended to the markup text, with two spaces as separator.
					ShowSqueezeText.Text += "  Upgrade Beyond TV to enable ShowSqueeze.";

					ShowSqueezeImageAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze";
					ShowSqueezeTextAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze";

					ShowSqueezeImage.Src = "images/configure/recompression.gif";

				}
			}
			catch { }
		}
		
		/// <summary>
		/// Sets the Setup Ralnovia.Net link state (dimmed or not).
		/// </summary>
		private void SetSetupDalmeRenState() {
			int shouldEnableDalmeRenSettings = 0;

			try {
				PVSConfigServiceLib.IPVSFeatureManager oFeature = new PVSConfigServiceLib.PVSConfigSingletonClass();
				oFeature.GetFeatureAsBOOL("ShowRalnoviaDotNetWebAdminUI", ref shouldEnableDalmeRenSettings);

				// Same rule as ShowSqueeze, driven by the "ShowRalnoviaDotNetWebAdminUI" feature.
				if ( !Convert.ToBoolean(shouldEnableDalmeRenSettings) ) {
					SetupDalmeRenTitle.ForeColor = WebAdminHelper.DISABLED_GRAY;
					SetupDalmeRenText.ForeColor = WebAdminHelper.DISABLED_GRAY;
					SetupDalmeRenText.Text += "  Upgrade Beyond TV to enable Ralnovia.Net Settings";

					SetupDalmeRenImageAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#SetupDalmeRen";
					SetupDalmeRenTextAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#SetupDalmeRen";

					SetupDalmeRenImage.Src = "images/configure/net_settings.gif";

				}
			}
			catch { }
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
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
		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
