/*
 * Forms login page whose username is always "administrator". On load it reads the "Security"
 * setting; if that is "FALSE", the user is signed in as DefaultUser and redirected without a
 * password. An already-authenticated user is sent to Default.aspx. Otherwise the submitted
 * password is compared, ignoring case, with the configured "Password", and a match sets the
 * session user and a non-persistent auth cookie. In both sign-in paths the user is redirected to
 * ReturnUrl only when IsLocalUrl accepts it, and to /default.aspx otherwise.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using PVSConfigServiceLib;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public partial class Login : System.Web.UI.Page
	{
        #region Constants

        private readonly string FAILURE_MSG = "Authentication failed. Please check your username and password.";

        #endregion

        #region Control Members

        protected Label MessageLabel = new Label();
        protected Panel MessagePanel = new Panel();
        protected TextBox UsernameText = new TextBox();
        protected TextBox PasswordText = new TextBox();
        protected Button SubmitButton = new Button();

        #endregion

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }


        /// <summary>
        /// wires up the page method events
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }

        #endregion

        #region Page Methods

        private void Page_Load(object sender, System.EventArgs e)
        {
            InitPageObjects();
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// eventhandler for the submit button
        /// </summary>
        /// <param name="sender">Calling object</param>
        /// <param name="e">Event Information</param>
        protected void SubmitButton_Click(object Sender, System.EventArgs e)
        {
            TryAuthenticate();
        }

        #endregion

        #region private Methods


        private void InitLoginObjects()
        {
            // Because InitPageObjects runs on every load, this also resets the name on the submit
            // postback, so TryAuthenticate always sees "administrator".
            UsernameText.Text = "administrator";
            UsernameText.Enabled = false;
        }

        /// <summary>
        /// Initialize the page database objects and such
        /// </summary>
        private void InitPageObjects()
        {
            string security = null;
            PVSConfigServiceLib.PVSConfigSingletonClass config = new PVSConfigSingletonClass();
            config.GetProperty("Security", ref security);
            // The check is case-sensitive: only the exact string "FALSE" turns off the password.
            if (security == "FALSE")
            {
                Session["User"] = "DefaultUser";
                FormsAuthentication.SetAuthCookie("DefaultUser", false);
                // QueryString keys are case-insensitive, so "ReturnURL" and "ReturnUrl" read the
                // same value.
                if (Request.QueryString["ReturnURL"] == string.Empty || Request.QueryString["ReturnURL"] == null || !IsLocalUrl(Server.UrlDecode(Request.QueryString["ReturnUrl"])))
                    Response.Redirect("/default.aspx");
                // Response.Redirect(string) ends the response, so this line is reached only when
                // the redirect above did not run.
                Response.Redirect(Server.UrlDecode(Request.QueryString["ReturnUrl"]));
                return;
            }
            if (User.Identity.IsAuthenticated)
            {
                Response.Redirect("/Default.aspx");
                return;
            }
            InitLoginObjects();
        }

        // only a page of this site is returned to after the login
        private static bool IsLocalUrl(string url)
        {
            // Accepts only paths on this site that start with a single "/". It rejects "//host/x"
            // and "/\host/x", which browsers treat as links to another host.
            return url.StartsWith("/") && !url.StartsWith("//") && !url.StartsWith("/\\");
        }

        private void SetSuccessMessage(string message)
        {
            MessagePanel.Visible = true;
            MessageLabel.Text = message;
            MessageLabel.ForeColor = Color.Yellow;
            MessageLabel.Font.Size = FontUnit.Small;
        }

        /// <summary>
        /// Uses the same styling as SetSuccessMessage.
        /// </summary>
        private void SetFailureMessage(string message)
        {
            MessagePanel.Visible = true;
            MessageLabel.Text = message;
            MessageLabel.ForeColor = Color.Yellow;
            MessageLabel.Font.Size = FontUnit.Small;
        }

        private void TryAuthenticate()
        {
            string password = null;
            PVSConfigServiceLib.PVSConfigSingletonClass config = new PVSConfigSingletonClass();
            config.GetProperty("Password", ref password);

            // Both sides are lowercased, so "Secret" matches a stored "secret".
            if (PasswordText.Text.ToLower() == password.ToLower())
            {
                Session["User"] = UsernameText.Text;
                FormsAuthentication.SetAuthCookie(UsernameText.Text, false);


                // Same ReturnUrl handling as the no-security path in InitPageObjects.
                if (Request.QueryString["ReturnURL"] == string.Empty || Request.QueryString["ReturnURL"] == null || !IsLocalUrl(Server.UrlDecode(Request.QueryString["ReturnUrl"])))
                    Response.Redirect("/default.aspx");
                Response.Redirect(Server.UrlDecode(Request.QueryString["ReturnUrl"]));
                return;
            }

            SetFailureMessage(FAILURE_MSG);
        }




        #endregion
	}
}
