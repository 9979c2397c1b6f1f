/*
 * Greys out the timeshifting and streaming-server entries of this page when the configuration
 * service reports the matching feature off. Each Set method reads one feature flag. When the flag
 * is off, it greys the title and text, appends an upgrade note, points both links at the
 * learn-more page's matching section and swaps the image. The header, sidebar and service checks
 * come from the base class's two-argument OnInit.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using PVSConfigServiceLib;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	/// Summary description for AdvancedSettings.
	/// </summary>
	/// 

	
    public class AdvancedSettings : WebAdminBasePage
    {
		protected HtmlAnchor TimeshiftingImageAnchor;
		protected HtmlAnchor TimeshiftingTextAnchor;
		protected Label TimeshiftingTitle;
		protected Label TimeshiftingText;
		protected HtmlImage TimeshiftingImage;
		protected HtmlAnchor StreamingServerImageAnchor;
		protected HtmlAnchor StreamingServerTextAnchor;
		protected Label StreamingServerTitle;
		protected Label StreamingServerText;
		protected HtmlImage StreamingServerImage;


        private void Page_Load(object sender, System.EventArgs e)
        {
			SetTimeshiftingState();
			SetStreamingServerState();
        }

        private void SetTimeshiftingState()
        {
			// Starts at 0, so a call that leaves it unchanged counts as disabled;
			// Convert.ToBoolean treats any nonzero value as enabled.
			int mode = 0;
			IPVSFeatureManager featurecopy;

			// Any failure, such as the configuration object not being created, is swallowed and
			// leaves the entry as the markup defined it.
			try
			{ 
				featurecopy = new PVSConfigSingletonClass();
				featurecopy.GetFeatureAsBOOL("AllowTrickPlay", ref mode);
				if( !Convert.ToBoolean(mode) )
				{
					TimeshiftingTitle.ForeColor = WebAdminHelper.DISABLED_GRAY;
					TimeshiftingText.ForeColor = WebAdminHelper.DISABLED_GRAY;
					// += keeps the existing description and adds the note after two spaces.
					TimeshiftingText.Text += "  Upgrade Beyond TV to enable Timeshifting.";
					TimeshiftingImageAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#Timeshifting";
					TimeshiftingTextAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#Timeshifting";
					TimeshiftingImage.Src = "images/configure/time_shifting.gif";
				}
			} 
			catch 
			{}
        }

		private void SetStreamingServerState()
		{
			int mode = 0;
			IPVSFeatureManager featurecopy;

			try
			{
	            featurecopy = new PVSConfigSingletonClass();
	            featurecopy.GetFeatureAsBOOL("AllowWindowsMediaStreaming", ref mode);
				if( !Convert.ToBoolean(mode) )
				{
					StreamingServerTitle.ForeColor = WebAdminHelper.DISABLED_GRAY;
					StreamingServerText.ForeColor = WebAdminHelper.DISABLED_GRAY;
					StreamingServerText.Text += "  Upgrade Beyond TV to enable the Streaming Server.";
					StreamingServerImageAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#StreamingServer";
					StreamingServerTextAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#StreamingServer";
					StreamingServerImage.Src = "images/configure/streaming.gif";
				}
			}
			catch
			{}
		}

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
			// The two-argument overload checks that the services are running, enforces the
			// remote-access setting and adds the header and sidebar, using the configure header
			// image as the page title.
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
