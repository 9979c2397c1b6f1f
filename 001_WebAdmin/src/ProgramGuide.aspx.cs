using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Diagnostics;
using BTVInteropBase;

namespace RalnoVia.BeyondTV.WebAdmin {
	/// <summary>
	/// Displays the GuideData program guide.
	/// </summary>
	public class ProgramGuide : WebAdminBasePage {
		#region Private Constants

		/// <summary>
		/// RalnoVia.net address.
		/// </summary>
		private const string WWWRALNOVIANET = "http://www.ralnovia.net/default.aspx?PVSLocalIP=1&inline=1";

		/// <summary>
		/// Trial version of RalnoVia.net address.
		/// </summary>
		private const string TRIALRALNOVIANET = "http://trial.ralnovia.net/default.aspx?PVSLocalIP=1&inline=1";

		#endregion

		#region Event Handlers

		/// <summary>
		/// Triggered when the page is loaded.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">EventArgs for the page load.</param>
		private void Page_Load(object sender, System.EventArgs e) {
			bool isLocalIP = IsLocalIP();

			// url already holds the license-dependent default from OnInit, and the TVListings
			// setting can replace it.
			SetProgramGuideURL(ref url);

			if (isLocalIP) {
				ShowIFramePanel();
			}
			else {
				// BTV not inside Server's LAN.  Show failure info.
				SetFailureMessage();
			}
		}
		#endregion

		/// <summary>
		/// Sets the program guide URL.
		/// </summary>
		/// <param name="url">Non-null, url string will be set to the URL for the program guide.</param>
		private void SetProgramGuideURL(ref string url) {
			string sTVListingsProperty = null;

			try {
				PVSConfigServiceLib.PVSConfigSingletonClass oPVSConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
				oPVSConfig.GetProperty("TVListings", ref sTVListingsProperty);

				// With no TVListings setting, the OnInit default is kept.
				if (sTVListingsProperty == null) {
					return;
				}

				// Only ralnovia.net listings viewed locally get the local query appended and the
				// trusted-site registration. For example, ".../default.aspx" becomes
				// ".../default.aspx?PVSLocalIP=1&inline=1".
				int i = sTVListingsProperty.IndexOf("ralnovia.net");

				if (i != -1 && IsLocalIP()) {
					// If the url is internal and it's local, add the param to make Server recognize it as local.
					url = sTVListingsProperty + "?PVSLocalIP=1&inline=1";

					SetTrustedSite();
				}
				else {
					url = sTVListingsProperty;
				}
			}
			catch {
				// On failure url is empty, so the fallback link gets an empty href.
				url = String.Empty;
			}
		}

		/// <summary>
		/// Shows the IFramePanel.
		/// </summary>
		private void ShowIFramePanel() {
			IFramePanel.Visible = true;
			NoProgramGuidePanel.Visible = false;
			LinkLiteral.Visible = false;
			LinkLiteral.Text = String.Empty;
		}

		/// <summary>
		/// Sets the failure message.
		/// </summary>
		private void SetFailureMessage() {
			NoProgramGuidePanel.Visible = true;
			LinkLiteral.Visible = true;
			// This link is the only way to reach the guide when it cannot be shown inline.
			LinkLiteral.Text = "<A href=\"" + url + "\">Click Here to go to Guide</A>";

			MessageLabel.Text = FAILURE_MSG;
			MessageLabel.ForeColor = Color.Yellow;
			MessageLabel.Font.Size = FontUnit.Small;
		}

		/// <summary>
		/// Tries to register RalnoVia.net as a trusted site.
		/// </summary>
		private void SetTrustedSite() {
			// Writes the default value 1 under P3P\History\ralnovia.net in the hive of the account
			// running the web process.
			try {
				Microsoft.Win32.RegistryKey HKCU = Microsoft.Win32.Registry.CurrentUser;
				Microsoft.Win32.RegistryKey ralnoviaKey = HKCU.OpenSubKey(INTERNET_SETTINGS_REGKEY, true);
				// A missing parent key makes OpenSubKey return null. The resulting exception lands
				// in the catch and is only traced.
				ralnoviaKey = ralnoviaKey.CreateSubKey(DALMEREN_REGKEY);
				// The key is reopened writable by its full path before the default value is set.
				ralnoviaKey = HKCU.OpenSubKey(INTERNET_SETTINGS_REGKEY + "\\" + DALMEREN_REGKEY, true);
				ralnoviaKey.SetValue("", 1);
			}
			catch {
				System.Diagnostics.Trace.WriteLine("Could not make ralnovia.net trusted site.");
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			// url must be set before Page_Load, which only overrides it when TVListings is
			// present.
			WebAdminHelper.getRegistrationStatus(out _licenseMode);
			if (_licenseMode == WebAdminHelper.LicenseMode.Paid) {
				url = WWWRALNOVIANET;
			}
			else {
				url = TRIALRALNOVIANET;
			}
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			OnInit(e, WebAdminImageHeaders.GuideImageHeader);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region Misc Variables

		private readonly string FAILURE_MSG = "The Program Guide cannot be accessed inline from a remote machine.";

		private readonly string INTERNET_SETTINGS_REGKEY
			= "software\\microsoft\\windows\\CurrentVersion\\Internet Settings\\P3P\\History";

		private readonly string DALMEREN_REGKEY = "ralnovia.net";

		#endregion
		protected System.Web.UI.WebControls.Panel IFramePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Panel NoProgramGuidePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
		protected Literal LinkLiteral = new Literal();
		protected string url = String.Empty;
		private WebAdminHelper.LicenseMode _licenseMode = WebAdminHelper.LicenseMode.Trial;
	}
}
