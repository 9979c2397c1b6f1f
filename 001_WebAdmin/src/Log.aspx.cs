/*
 * Shows the service's message log by asking the config service for messages one at a time and
 * appending each one, HTML-encoded and followed by a line break, to Literal1. The loop has no exit
 * condition of its own; it ends only when GetNextMessage throws. That exception is swallowed,
 * leaving every line gathered so far on the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Security.Principal;



namespace RalnoVia.BeyondTV.WebAdmin
{
    public partial class Log : WebAdminBasePage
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

        #region Private Members

        private PVSConfigServiceLib.PVSConfigSingletonClass _logger = null;


        #endregion

        #region Private Methods

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Nothing is loaded when IsRunning returns false.
            if (!IsRunning())
                return;


            _logger = new PVSConfigServiceLib.PVSConfigSingletonClass();

            string messageText = string.Empty;
            ulong seqNumber = 0;
            Literal1.Text= "";
            try
            {
                while (true)
                {
                    // seqNumber starts at 0 and is passed by ref, so whatever value the service
                    // writes back is sent on the next call.
                    _logger.GetNextMessage(ref seqNumber, ref messageText);

                    // Encoding keeps message text from being read as markup.
                    string encodedMessage = Server.HtmlEncode(messageText);
                    Literal1.Text += encodedMessage;
                    Literal1.Text += "<br>\r\n";
                }

            }
            catch { }

        }

        #endregion
    }
}
