using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using PVSConfigServiceLib;
using PVSSchedulerLib;
using PVSSchedulerServiceLib;

namespace RalnoVia.BeyondTV.WebAdmin
{	
	/// <summary>
	/// Page that turns password security on or off and, with mode=changepwd, changes the existing
	/// password.
	/// </summary>
	public class SetupSecurity : WebAdminBasePage
	{
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.HtmlControls.HtmlAnchor	ChangeExistingPasswordAnchor	= new System.Web.UI.HtmlControls.HtmlAnchor();
		protected System.Web.UI.WebControls.Panel		ChangePasswordPanel				= new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.TextBox		ConfirmNewPasswordText			= new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox		ConfirmChangeNewPasswordText	= new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox		CurrentPasswordText				= new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.Label		MessageLabel					= new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Panel		MessagePanel					= new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.TextBox		NewPasswordText					= new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.TextBox		NewChangePasswordText			= new System.Web.UI.WebControls.TextBox();
		protected System.Web.UI.WebControls.Panel		PasswordPanel					= new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.ListBox		SecurityBox						= new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.Button		SubmitButton					= new System.Web.UI.WebControls.Button();
	
		private readonly string INCORRECT_CURRENT_PASSWORD					= "Please confirm you have correctly typed in your current password.";
		private readonly string PASSWORD_BADLENGTH							= "Invalid password. Please select a password at least 4 but no more than 15 characters in length.";
		private readonly string PASSWORD_BAD								= "Invalid password. Please select a password comprised exclusively of numbers and/or letters.";
		private readonly string PASSWORD_MISMATCH							= "The new password and confirm password do not match.";
		private readonly string SUCCESS_MSG									= "Your settings have been saved.";

		private readonly string PWD_MODE									= "changepwd";

		private void Page_Load(object sender, System.EventArgs e)
		{						
			// On postbacks the controls keep their values from view state, so the stored setting
			// is only loaded on first display.
			if (!IsPostBack) 
			{
				InitPageObjects();
			}
		}

		protected void SecurityBox_Changed(Object sender, System.EventArgs e)
		{
			string  origSetting = null;
			PVSConfigServiceLib.PVSConfigSingletonClass pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
			pvsConfig.GetProperty("Security", ref origSetting);

			// The password panel appears only when switching from a stored "FALSE" to "TRUE".
			// Turning security off, or reselecting the stored value, needs no password.
			if ((SecurityBox.SelectedValue == "TRUE") && (origSetting == "FALSE"))
			{
				// The user wants to turn security on, make them enter a password
				ShowPasswordPanel();
			}
			else
			{
				// Either an item other than Security has changed, or the user wants to turn security off
				HidePasswordPanel();
			}
		}

		/// <summary>
		/// The mode query value, not the visible panel, decides which action the submit performs.
		/// </summary>
		protected void SubmitButton_Clicked(Object sender, System.EventArgs e)
		{
			// Process Changing of Current Password, if required.
			if (Request.QueryString["mode"] == PWD_MODE) 
			{
				TryChangePasswords();
			} 
			else 
			{
				SaveSettings();
			}
		}


		private void InitPageObjects() 
		{
			string		security = null;

			try
			{
				// Are we trying to change password?
				if (Request.QueryString["mode"] == PWD_MODE) 
				{
					// In change-password mode the security list is never loaded, and
					// ShowChangePasswordPanel disables it.
					ShowChangePasswordPanel();
					return;
				}

				// Otherwise, we're just changing security settings.
				PVSConfigSingletonClass pvsConfig = new PVSConfigSingletonClass();

				pvsConfig.GetProperty("Security", ref security);		
				SetSelectedByValue(this.SecurityBox, security);
				
				// The change-password link is only offered when security is already on.
				if (security == "TRUE") 
				{
					ChangeExistingPasswordAnchor.Visible		= true;
					ChangeExistingPasswordAnchor.HRef			= "/SetupSecurity.aspx?mode=changepwd";
				}
			}
			catch
			{
				// unable to get security info
			}
		}

		private void ShowPasswordPanel()
		{
			PasswordPanel.Visible			= true;
			ChangePasswordPanel.Visible		= false;
			MessagePanel.Visible			= false;
		}

		private void HidePasswordPanel()
		{
			PasswordPanel.Visible			= false;
			ChangePasswordPanel.Visible		= false;
			MessagePanel.Visible			= false;
		}

		private void ShowChangePasswordPanel() 
		{
			PasswordPanel.Visible			= false;
			MessagePanel.Visible			= false;

			ChangePasswordPanel.Visible		= true;
			SecurityBox.Enabled				= false;
		}


		/// <summary>
		/// When security is being turned on, the checks run in the order match, length, characters,
		/// and only the first failure is reported. Security is written before the password, then
		/// the user is signed out and sent to the login page.
		/// </summary>
		private void SaveSettings()
		{
			string		origSetting = null;
			
			// First get the original Security setting
			PVSConfigSingletonClass pvsConfig = new PVSConfigSingletonClass();

			pvsConfig.GetProperty("Security", ref origSetting);

			// Has the user checked the box to activate security?
			if ((SecurityBox.SelectedValue == "TRUE") && (origSetting == "FALSE"))
			{				
				// Save the password, activate security, and end the current session.	
				// We need to verify the password entered is valid as defined in the UI
				if (!DoPasswordsMatch(this.NewPasswordText.Text, this.ConfirmNewPasswordText.Text))
				{
					SetFailureMessage(PASSWORD_MISMATCH);
					return;
				}
				if (!CheckPasswordLength(this.NewPasswordText.Text))
				{
					SetFailureMessage(PASSWORD_BADLENGTH);
					return;
				}
				if (!CheckPassword(this.NewPasswordText.Text))
				{
					SetFailureMessage(PASSWORD_BAD);
					return;
				}
				pvsConfig.SetProperty("Security", SecurityBox.SelectedValue);

				pvsConfig.SetProperty("Password", NewPasswordText.Text);                
                                                                            			
				// Sign out and clear the session
				FormsAuthentication.SignOut();
				Session.Clear();

				// We don't want them navigating anyplace else, so redirect to the login page.
				Response.Redirect("/Login.aspx"); 
			}

			else if ((SecurityBox.SelectedValue == "FALSE") && (origSetting == "TRUE"))
			{
				// Deactivate security, sign out, and clear the session
				pvsConfig.SetProperty("Security", SecurityBox.SelectedValue);

				// Sign out and clear the session
				FormsAuthentication.SignOut();
				// No redirect follows here. The page renders again in its non-secure mode after
				// sign-out.
				Session.Clear();
				
				// Skipping the redirect to the login page here, since the login page will appear without security anyhow.
				// Page will now be redisplayed in its non-secure mode.      
			}
			else
			{
				// Not changing the security setting, just save the new settings
				pvsConfig.SetProperty("Security", SecurityBox.SelectedValue);
			}			
		}

		private void SetFailureMessage(string message) 
		{
			MessagePanel.Visible		= true;
			MessageLabel.Text			= message;
			MessageLabel.ForeColor		= Color.Yellow;
			MessageLabel.Font.Size		= FontUnit.Small;
		}

		private void SetSuccessMessage(string message) 
		{
			MessagePanel.Visible		= true;
			MessageLabel.Text			= message;
			MessageLabel.ForeColor		= Color.Yellow;
			MessageLabel.Font.Size		= FontUnit.Small;
		}



		/// <summary>
		/// Both sides are lowercased before comparing, so "Abc1" and "aBC1" count as a match. A
		/// null argument throws.
		/// </summary>
		private bool DoPasswordsMatch(string psswd1, string psswd2) 
		{
			if (psswd1.ToLower() == psswd2.ToLower()) 
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts 4 to 15 characters inclusive, matching PASSWORD_BADLENGTH.
		/// </summary>
		private bool CheckPasswordLength(string psswd) 
		{
			if (psswd.Length < 4) 
			{
				return false;
			}
			if (psswd.Length > 15) 
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII. An empty
		/// string passes here and is left to the length check.
		/// </summary>
		private bool CheckPassword(string psswd) 
		{
			foreach (char c in psswd)
			{
				if (!Char.IsLetterOrDigit(c)) 
				{
					return false;
				}
			}
			return true;
		}



		private void TryChangePasswords() 
		{
			string			password = null;
			
			PVSConfigSingletonClass pvsConfig = new PVSConfigSingletonClass();

			pvsConfig.GetProperty("Password", ref password);
			
			// The current password is compared after lowercasing both sides. The remaining checks
			// follow the same order as in SaveSettings.
			if (CurrentPasswordText.Text.ToLower() != password.ToLower()) 
			{
				SetFailureMessage(INCORRECT_CURRENT_PASSWORD);
			} 
			else if (!DoPasswordsMatch(NewChangePasswordText.Text, ConfirmChangeNewPasswordText.Text)) 
			{
				SetFailureMessage(PASSWORD_MISMATCH);
			} 
			else if (!CheckPasswordLength(NewChangePasswordText.Text)) 
			{
				SetFailureMessage(PASSWORD_BADLENGTH);
			} 
			else if (!CheckPassword(NewChangePasswordText.Text)) 
			{
				SetFailureMessage(PASSWORD_BAD);
			} 
			else 
			{
				pvsConfig.SetProperty("Password", NewChangePasswordText.Text);
				SetSuccessMessage(SUCCESS_MSG);
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		/// <remarks>Raises the Init event.</remarks>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.SecurityBox.SelectedIndexChanged += new System.EventHandler(this.SecurityBox_Changed);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
