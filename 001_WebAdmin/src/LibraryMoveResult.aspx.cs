/*
 * Reports the outcome of a background move started by LibraryMove, looked up in ThreadResults by
 * the RequestId query parameter. When an entry is found, it is taken out of the map and shown as a
 * success or failure sentence built from the stored source and target paths. Otherwise the page
 * shows a waiting message and has the browser reload every ten seconds until the result appears.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Reflection;

namespace RalnoVia.BeyondTV.WebAdmin
{
	public partial class LibraryMoveResult : WebAdminBasePage
	{

        protected Literal Literal1;

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
        }

        /// <summary>
        /// wires up the page method events
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Nothing else is filled in when IsRunning returns false.
            if (!IsRunning())
                return;

            Assembly myAssembly = Assembly.GetExecutingAssembly();
            AssemblyName myName = myAssembly.GetName();
            Version version = myName.Version;
            Literal1.Text = "Version: " + 
                version.Major + "." + 
                version.Minor + "." + 
                version.Build;

            // A missing RequestId parameter or a value that is not a valid Guid makes this line
            // throw.
            Guid requestId = new Guid(this.Page.Request.QueryString["RequestId"].ToString());
            if (ThreadResults.Contains(requestId))
            {
                Hashtable htResult = (Hashtable)ThreadResults.Get(requestId);
                // Each result is removed as soon as it is read, so the static map does not keep
                // finished moves.
                ThreadResults.Remove(requestId);
                string sourceFullPath = (string)htResult["Source"];
                string targetFullPath = (string)htResult["Target"];
                string success = (string)htResult["Success"];
                // Boolean.Parse accepts the "True" or "False" written by CustomMoveFile.
                bool bSuccess = Boolean.Parse(success);
                this.Literal1.Text = string.Format("The file {0} was successfully moved to {1}.", sourceFullPath, targetFullPath);
                if (!bSuccess)
                {
                    this.Literal1.Text = string.Format("We're sorry, but the file {0} could not be moved to {1}.", sourceFullPath, targetFullPath);
                }
            }
            else
            {
                this.Literal1.Text = "Waiting for the file move to complete...";
                // The Refresh header with value "10" makes the browser reload this page after ten
                // seconds.
                this.Page.Response.AddHeader("Refresh", "10");
            }
        }
	}
}
