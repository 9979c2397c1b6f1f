/*
 * Lets the user view and change three stored web-server settings: the port forwarder choice, the
 * download-links choice and the admin HTTP port. A first load fills the controls from the
 * configuration object, and Reset reloads them. Submit saves the settings only when the port
 * validator passed. Read and save failures are reported in the shared message panel.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public class SetupWebServer : WebAdminBasePage
	{
		protected ListBox CreateDownloadLinksBox = new ListBox();
		protected TextBox HTTPAdminPortText = new TextBox();
		protected CustomValidator HTTPAdminPortTextValidator = new CustomValidator();
		protected Label MessageLabel = new Label();
		protected Panel MessagePanel = new Panel();
		protected ListBox PortForwarderBox = new ListBox();
		
		private readonly string SUCCESS_MSG = "The settings have been successfully saved. Beyond TV will have to be re-started for changes to take effect.";
		private readonly string FAILURE_MSG = "The settings were not saved (see below).";
		private readonly string PORT_INUSE_MSG = "The selected port number is being used internally by Beyond TV.";
		private readonly string PORT_INVALID_MSG = "The port number must be a whole number from 1 to 65535.";
		private readonly string READ_FAILURE_MSG = "The current settings could not be read.";

		/// <summary>
		/// Rejects text that is not an integer from 1 to 65535, then rejects 8130 through 8134 with
		/// the in-use message. Because InitializeComponent sets ValidateEmptyText, empty input also
		/// runs here and fails TryParse.
		/// </summary>
		protected void HTTPAdminPortText_Validate(object sender, ServerValidateEventArgs e)
		{
	    int port;
			if (!Int32.TryParse(HTTPAdminPortText.Text, out port) || port < 1 || port > 65535)
			{
				HTTPAdminPortTextValidator.Text = PORT_INVALID_MSG;
				e.IsValid = false;
				return;
			}

			switch (port)
      {
				// Currently reserved port numbers
        case 8130:
          HTTPAdminPortTextValidator.Text = PORT_INUSE_MSG;
          e.IsValid = false;
          break;
				
				case 8131:
          HTTPAdminPortTextValidator.Text = PORT_INUSE_MSG;
          e.IsValid = false;
          break;

				case 8132:
	        HTTPAdminPortTextValidator.Text = PORT_INUSE_MSG;
		      e.IsValid = false;
			    break;

				case 8133:
	        HTTPAdminPortTextValidator.Text = PORT_INUSE_MSG;
		      e.IsValid = false;
			    break;
				
				case 8134:
	        HTTPAdminPortTextValidator.Text = PORT_INUSE_MSG;
		      e.IsValid = false;
			    break;
				
				default:
					e.IsValid = true;
					break;
			}
		}

		/// <summary>
		/// Postbacks only clear the message, so the result of the current click is shown on its
		/// own. Exceptions here are discarded.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				if (! IsPostBack)
				{
					InitPageObjects();
				}
				else
				{
					ClearMessage();
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Rereads the stored values, discarding unsaved edits.
		/// </summary>
		protected void ResetButton_Click(Object Sender, System.EventArgs e)
		{
			InitPageObjects();
		}

		protected void SubmitButton_Click(Object Sender, System.EventArgs e)
		{
			// IsValid reflects the validator run that happens before this click handler.
			if (this.Page.IsValid)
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
			try
			{
				// Grab the current port forwarding setting
				PVSConfigServiceLib.PVSConfigSingletonClass pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
				string portForwarder = null;
				pvsConfig.GetProperty("PortForwarder", ref portForwarder);
				SetSelectedByValue(PortForwarderBox, portForwarder);

				// Grab the current Service Metadata setting
				string createDownloadLinks = null;
				pvsConfig.GetProperty("DownloadLinks", ref createDownloadLinks);
				SetSelectedByValue(CreateDownloadLinksBox, createDownloadLinks);
				
				// Grab the Beyond TV HTTP Admin port number setting
				string portNumber = null;
				pvsConfig.GetProperty("HTTPAdminPort", ref portNumber);
				HTTPAdminPortText.Text = portNumber;
			}
			catch
			{
				// The failure styling is applied first, and then its text is replaced with the
				// read-failure message.
				SetFailureMessage();
				MessageLabel.Text = READ_FAILURE_MSG;
			}
		}

		private void SaveSettings()
		{
			try
			{
				// Save the current port forwarding setting
				PVSConfigServiceLib.PVSConfigSingletonClass pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
				// Writes happen in order, so if a later write throws, the earlier values stay
				// saved while the failure message is shown.
				pvsConfig.SetProperty("PortForwarder", PortForwarderBox.SelectedValue);

				// Save the current Service Metadata setting
				pvsConfig.SetProperty("DownloadLinks", CreateDownloadLinksBox.SelectedValue);
				
				// Save the current Beyond TV HTTP Admin port number setting
				pvsConfig.SetProperty("HTTPAdminPort", HTTPAdminPortText.Text);

				SetSuccessMessage();
			}
			catch
			{
				SetFailureMessage();
			}
		}

		/// <summary>
		/// Success uses white medium text and failure uses yellow small text, so the two states
		/// look different in the same panel.
		/// </summary>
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
			base.OnInit(e,WebAdminImageHeaders.ConfigureImageHeader);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
			this.HTTPAdminPortTextValidator.ValidateEmptyText = true;
		}
		#endregion
	}
}
