/*
 * On page load, the home admin page asks a configuration service whether recompression is allowed
 * and styles one feature's controls to match. When the flag is off, both anchors link to a section
 * of the learn-more page, the two labels turn gray, an upgrade note is appended and the large
 * button gets alternate images. Otherwise both labels turn white. OnInit wires the load handler,
 * then hands the home header image to the base page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public class _Default : WebAdminBasePage
	{
		protected System.Web.UI.HtmlControls.HtmlAnchor ShowSqueezeButtonAnchor;
		protected System.Web.UI.HtmlControls.HtmlAnchor ShowSqueezeTextAnchor;
		protected System.Web.UI.WebControls.Label ShowSqueezeText;
		protected System.Web.UI.WebControls.Label ShowSqueezeURLLabel;
		protected RolloverImageButton ShowSqueezeLarge;

		private void Page_Load(object sender, System.EventArgs e)
		{	
			ConfigPage();
		}

		private void ConfigPage()
		{
			// Starts at 0, so the feature stays disabled if the service call leaves the value
			// unchanged.
			int AllowRecompression = 0;
			PVSConfigServiceLib.IPVSFeatureManager myConfigManager = new PVSConfigServiceLib.PVSConfigSingletonClass();
			myConfigManager.GetFeatureAsBOOL("AllowRecompression", ref AllowRecompression);
			// Convert.ToBoolean on an int treats any nonzero flag as enabled.
			if ( !Convert.ToBoolean(AllowRecompression))
			{
				// turn off and tell them they need more
				ShowSqueezeButtonAnchor.HRef = WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze"; 
				ShowSqueezeText.ForeColor = WebAdminHelper.DISABLED_GRAY; 
				ShowSqueezeURLLabel.ForeColor = WebAdminHelper.DISABLED_GRAY; 
				ShowSqueezeTextAnchor.HRef =  WebAdminHelper.LEARNMORE_URL + "#ShowSqueeze"; 
				ShowSqueezeText.Text = ShowSqueezeText.Text + "  Upgrade Beyond TV to enable ShowSqueeze."; 
				ShowSqueezeLarge.Src = "images/xpimages/icon_transfer.jpg"; 
				ShowSqueezeLarge.MouseOverSrc = "images/xpimages/icon_transfer_over.jpg"; 
				// Mouse-out restores the plain image assigned two lines above.
				ShowSqueezeLarge.MouseOutSrc = ShowSqueezeLarge.Src;
			}
			else
			{
				ShowSqueezeText.ForeColor = System.Drawing.Color.White;
				ShowSqueezeURLLabel.ForeColor = System.Drawing.Color.White;
			}

		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Runs after InitializeComponent, so the Load handler is already attached when the
			// base page initializes.
			base.OnInit(e, RalnoVia.BeyondTV.WebAdmin.WebAdminImageHeaders.HomeImageHeader);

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
