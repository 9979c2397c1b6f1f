using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RalnoVia.BeyondTV.WebAdmin {
	/// <summary>
	/// Register KeyUI code - called from the BeyondTV Agent.
	/// </summary>
	public class RegisterKey : WebAdminBasePage {
		#region Controls

		protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Panel ProductKeyPanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.TextBox ProductKey1Text = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox ProductKey2Text = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox ProductKey3Text = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox ProductKey4Text = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox ProductKey5Text = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox ProductKey6Text = new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.Button SubmitButton = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.Button PasteButton = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.Label InvisibleLabel = new System.Web.UI.WebControls.Label();
		#endregion

		#region Private Constants

		private readonly string SUCCESS_MSG = "Beyond TV has been successfully registered.";

		private readonly string FAILURE_MSG = "Beyond TV registration failed. Please make sure you have a valid Product Key.";

		private readonly string ALREADY_REGISTERED_MSG = "This copy of Beyond TV is already registered.";

		/// <summary>
		/// Window message that asks a window to close.
		/// </summary>
		private const uint WM_CLOSE = 0x0010;

		#endregion

		#region EventHandlers

		/// <summary>
		/// Triggered when page is loaded.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e">EventArgs of page load.</param>
		private void Page_Load(object sender, System.EventArgs e) {
			InitPageObjects();
		}

		/// <summary>
		/// Triggered when the submit button is clicked.
		/// Submits the product key to Register.
		/// </summary>
		protected void SubmitButton_Click(Object Sender, System.EventArgs e) {
			// The six boxes are joined in order with a hyphen between each, so the key always has
			// five hyphens, even when a box is left empty.
			string productKey = ProductKey1Text.Text + "-"
				+ ProductKey2Text.Text + "-"
				+ ProductKey3Text.Text + "-"
				+ ProductKey4Text.Text + "-"
				+ ProductKey5Text.Text + "-"
				+ ProductKey6Text.Text;

			try {
				TryRegister(productKey);
			}
			catch { }
		}

		#endregion

		/// <summary>
		/// Initializes the page objects.
		/// </summary>
		private void InitPageObjects() {
			try {
				// If we don't need to register, tell the user.
				bool showUniversalUpgrade = WebAdminHelper.IsShowUpgrade();

				// When no upgrade is offered the method returns here, so a productKey in the query
				// string is never registered.
				if (!showUniversalUpgrade) {
					DisableControls();
					SetSuccessMessage(ALREADY_REGISTERED_MSG);
					return;
				}

				// Check for product key.
				string key = Request.QueryString["productKey"];

				// Only a non-empty productKey query value starts registration. The inputs are
				// disabled first, so a key taken from the URL is not shown as an editable form.
				if (key != String.Empty && key != null) {
					DisableControls();
					TryRegister(key);
				}
			}
			catch { }
		}

		/// <summary>
		/// Disables inputs and buttons.
		/// </summary>
		private void DisableControls() {
			ProductKey1Text.Enabled = false;
			ProductKey2Text.Enabled = false;
			ProductKey3Text.Enabled = false;
			ProductKey4Text.Enabled = false;
			ProductKey5Text.Enabled = false;
			ProductKey6Text.Enabled = false;
			SubmitButton.Enabled = false;
		}

		/// <summary>
		/// This delegate gets called for each window on the desktop.  Close BTVAgent's
		/// registration dialog.
		/// </summary>
		/// <param name="ipHwnd">The IP HWND.</param>
		/// <param name="lparam">The lparam.</param>
		/// <returns></returns>
		private static bool CloseBTVAgent(IntPtr ipHwnd, IntPtr lparam) {
			string windowText, windowClass, exeName;
			WebAdminHelper.GetWindowInfo(ipHwnd, out windowText, out windowClass, out exeName);

			// A window must match both the title and "#32770", the standard Windows dialog class.
			// Returning false stops the enumeration, so only the first match is sent WM_CLOSE.
			if (windowText == "BTVAgent2Form" && windowClass == "#32770") {
				// PostMessage queues the close and returns without waiting for the dialog to
				// handle it.
				WebAdminHelper.PostMessage(ipHwnd, WM_CLOSE, 0, 0);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tries to Register with the PVSConfig product key.
		/// </summary>
		/// <param name="key">Product key.</param>
		private void TryRegister(string key) {
			// These are two separate instances of the same class; Register is called through the
			// feature-manager interface.
			PVSConfigServiceLib.IPVSFeatureManager oFeature = new PVSConfigServiceLib.PVSConfigSingletonClass();
			PVSConfigServiceLib.PVSConfigSingletonClass oConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();

			try {
				// AllowEPG is read before Register so that a change from FALSE to TRUE can be
				// detected afterwards; reading it only later would lose the earlier value.
				int i = 0;
				oConfig.GetFeatureAsBOOL("AllowEPG", ref i);
				bool bWasAllowEPGAlreadySet = Convert.ToBoolean(i);

				// If Register throws, no success message is set. Any exception after this point
				// lets the outer catch overwrite the success text with the failure text.
				oFeature.Register(key);
				SetSuccessMessage(SUCCESS_MSG);

				// Check to see if the Setup Wizard needs to be run (SRC-983, SRC-768)
				if (!bWasAllowEPGAlreadySet) // AllowEPG value transitions from FALSE to TRUE after registration (which implies upgrade)
				{
					int bShowEPGWiz = 0;
					oConfig.GetFeatureAsBOOL("AllowEPG", ref bShowEPGWiz);
					bool bEPGEnabled = Convert.ToBoolean(bShowEPGWiz);
					if (bEPGEnabled)
					{
						DialogResult res = MessageBox.Show("Beyond TV has been upgraded. You have many new features available,\n" +
							"and the Setup Wizard must be run in order to take advantage of them.\n\n" +
							"WARNING: All of your scheduled recordings will be lost!\n" +
							"You will have to reschedule them after the Setup Wizard has been run.\n\n"	+
							"Would you like to shut down Beyond TV and launch the Setup Wizard now?",
							"Thank you for upgrading Beyond TV",
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
						if (res == DialogResult.Yes)							
						{
							// The wizard flag is set before jobs are removed, so it stays set even
							// if removal fails.
							oConfig.SetPropertyFromBOOL("RunSetupWizardOnShutdown", 1);
							try
							{
								PVSSchedulerServiceLib.IPVSScheduler oScheduler = new PVSSchedulerServiceLib.PVSSchedulerSingletonClass();
								PVSSchedulerLib.ISSJobCollection oJobs = new PVSSchedulerLib.SSJobCollectionClass();
								String sJobsSerialized = null;
								// Jobs arrive as one serialized string and are deserialized into a
								// collection before counting. With zero jobs the loop body never
								// runs.
								oScheduler.GetJobs(ref sJobsSerialized);
								oJobs.Deserialize(sJobsSerialized);
								uint numJobs = 0;
								oJobs.GetCount(ref numJobs);
								// Each job is removed by its GUID. An exception part-way leaves
								// the remaining jobs in place and is caught by the empty catch, so
								// the agent dialog is still closed.
								for (uint i2 = 0; i2 < numJobs; i2++)
								{
									PVSSchedulerLib.SSJob job = null;
									Guid jobGUID = Guid.Empty;
									oJobs.ItemByIndex(i2, ref job);
									job.GetGUID(ref jobGUID);
									oScheduler.RemoveRecordingJob( jobGUID);
								}
							}
							catch 
							{}
							// Runs after a Yes answer whether or not job removal succeeded.
							WebAdminHelper.EnumWindows( new WebAdminHelper.EnumWindowsCB( CloseBTVAgent), IntPtr.Zero);
						}
					}
				}
			}
			catch {
				SetFailureMessage(FAILURE_MSG);
			}
		}
		
		/// <summary>
		/// Sets the success message.
		/// </summary>
		/// <param name="message">Message to display.</param>
		private void SetSuccessMessage(string message) {
			MessagePanel.Visible = true;
			MessageLabel.Text = message;
			MessageLabel.ForeColor = Color.Yellow;
			MessageLabel.Font.Size = FontUnit.Small;
		}

		/// <summary>
		/// Sets the failure message.
		/// </summary>
		/// <param name="message">Message to display.</param>
		private void SetFailureMessage(string message) {
			MessagePanel.Visible = true;
			MessageLabel.Text = message;
			MessageLabel.ForeColor = Color.Yellow;
			MessageLabel.Font.Size = FontUnit.Small;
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
