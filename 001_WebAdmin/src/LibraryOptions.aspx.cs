/*
 * Shows one library show's details, with play, download, edit, move, delete, ShowSqueeze and
 * SmartChapters actions. Page_Load creates a remoting proxy for the library manager, then
 * InitPageObjects looks up the show from the "show" query parameter, fills the labels, builds
 * links that depend on whether the client is local, and stores the show's full path as the
 * CommandArgument of each action button. The command handlers either redirect to another page with
 * that path URL-encoded, or call DeleteShow directly. Feature flags from the config service decide
 * whether the ShowSqueeze and SmartChapters buttons are enabled.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RalnoVia.BeyondTV.Library;
using System.IO;
using System.Reflection;
using PVSConfigServiceLib;


namespace RalnoVia.BeyondTV.WebAdmin
{
    public partial class LibraryOptions : WebAdminBasePage
    {
        #region Constants

        /// <summary>
        /// The delete messages come from DeleteShow; NOTFOUND_MSG covers a missing or unknown show;
        /// LOAD_FAILED covers any exception while filling the page.
        /// </summary>
        private readonly string DELETE_FAILED = "An error occured when deleting the show.";
        private readonly string DELETE_SUCCEEDED = "The show has been deleted.";
        private readonly string NOTFOUND_MSG = "The show was not found.  Try hitting back and selecting the show again.";
        private readonly string LOAD_FAILED = "An error occured when reading the show.";

        #endregion

        #region Protected Members

        protected Button DeleteButton = new Button();
        protected Button EditButton = new Button();
        protected Label FolderLabel = new Label();
        protected Label MessageLabel = new Label();
        protected Panel MessagePanel = new Panel();
        protected Button MoveButton = new Button();
        protected Panel OptionsPanel = new Panel();
        protected Label PathLabel = new Label();
        protected Button ShowSqueezeButton = new Button();
        protected Button SmartChaptersButton = new Button();
        protected Label TitleLabel = new Label();
        protected Literal PlayLink = new Literal();
        protected Literal DownloadLink = new Literal();

        #endregion

        #region Private Members

        /// <summary>
        /// Set in Page_Load before InitPageObjects runs; both DeleteShow and InitPageObjects call
        /// through it.
        /// </summary>
        private LibraryManagerSingleton _libraryMgr = null;

        #endregion

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e, WebAdminImageHeaders.WatchImageHeader);
        }

        /// <summary>
        /// wires up the page method events
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }

        #endregion

        #region Event Methods

        /// <summary>
        /// wired into the DeleteButton button
        /// </summary>
        /// <param name="sender">Sending Object</param>
        /// <param name="e">Event Parameters</param>
        protected void DeleteButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // The argument is the full path that InitPageObjects stored. Load, and so
            // InitPageObjects, runs before this handler on the postback.
            DeleteShow(e.CommandArgument.ToString());
        }

        /// <summary>
        /// Sends a file to the client as a download attachment, writing and flushing one chunk at a
        /// time, and stops early once the client disconnects.
        /// </summary>
        protected void CustomWriteFile(string fullName)
        {
            Stream fileStream = null;
            // The buffer is 0x4000 = 16384 bytes, the same as numberBytesToTransfer, so a single
            // Read never overruns it.
            byte[] readData = new byte[0x4000];  //16KB
            int realRead = 0;
            long fileLength;
            string filename;
            int numberBytesToTransfer = 16384;
            filename = Path.GetFileName(fullName);

            try
            {
                fileStream = new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read);
                fileLength = fileStream.Length;

                Response.ContentType = "application/octet-stream";
                // Only the file name part of the path is offered to the browser as the download
                // name.
                Response.AddHeader("Content-Disposition", "attachment; filename=" + filename);

                // Counts down the remaining bytes by each read. For example, a 40,000-byte file is
                // sent as 16384 + 16384 + 7232 bytes, and the count reaches 0.
                while (fileLength > 0)
                {
                    if (Response.IsClientConnected)
                    {
                        realRead = fileStream.Read(readData, 0, numberBytesToTransfer);
                        Response.OutputStream.Write(readData, 0, realRead);
                        Response.Flush();
                        readData = new byte[0x4000];
                        fileLength = fileLength - realRead;
                    }
                    else
                    {
                        // Setting the count to -1 ends the loop when the client has gone away.
                        fileLength = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error text is written into the response body, after any file bytes already
                // sent.
                Response.Write("Error : " + ex.Message);
            }
            finally
            {
                // The stream is closed on success, on error and on disconnect.
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        /// <summary>
        /// wired into the EditButton button
        /// </summary>
        /// <param name="sender">Sending Object</param>
        /// <param name="e">Event Parameters</param>
        protected void EditButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // The path is URL-encoded so backslashes and spaces survive in the query string.
            Response.Redirect("/EditShow.aspx?show=" + Server.UrlEncode(e.CommandArgument.ToString()));
        }


        /// <summary>
        /// wired into the MoveButton button
        /// </summary>
        /// <param name="sender">Sending Object</param>
        /// <param name="e">Event Parameters</param>
        protected void MoveButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            Response.Redirect("/LibraryMove.aspx?show=" + Server.UrlEncode(e.CommandArgument.ToString()));
        }


        /// <summary>
        /// Page Load Method, dynamically wired into InitializeComponent with InitializeComponent().+= schema
        /// </summary>
        /// <param name="sender">Sending Object</param>
        /// <param name="e">Event Parameters</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Any exception here is swallowed, and the page renders with its controls as they
                // stand.
                _libraryMgr = (LibraryManagerSingleton)Activator.GetObject(typeof(LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");
                InitPageObjects();
            }
            catch { }
        }



        /// <summary>
        /// wired into the ShowSqueezeButton button
        /// </summary>
        /// <param name="sender">Sending Object</param>
        /// <param name="e">Event Parameters</param>
        protected void ShowSqueezeButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            Response.Redirect("/ShowSqueezeGen.aspx?show=" + Server.UrlEncode(e.CommandArgument.ToString()));
        }

        /// <summary>
        /// wired into the SmartChaptersButton button
        /// </summary>
        /// <param name="sender">Sending Object</param>
        /// <param name="e">Event Parameters</param>
        protected void SmartChaptersButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            Response.Redirect("/SmartChapterGen.aspx?show=" + Server.UrlEncode(e.CommandArgument.ToString()));
        }

        #endregion

        #region Private Methods

        private string GenerateDownloadLink(PVSMedia show, string folderID)
        {
            string urlPath = string.Empty;
            string port = string.Empty;

            try
            {
                PVSConfigSingletonClass pvsConfig = new PVSConfigSingletonClass();
                pvsConfig.GetProperty("HTTPFileRequestPort", ref port);

                urlPath += "http";

                string hostName = Request.Headers["Host"];
                // Removes the browser's port, so "tvbox:8129" becomes "tvbox" and the configured
                // file port is used instead.
                if (hostName.IndexOf(':') != -1)  // This strips the port off
                    hostName = hostName.Substring(0, hostName.IndexOf(':'));

                urlPath += "://" + hostName + ":" + port + "/shows/" + Server.UrlEncode(@folderID + "\\" + show.Name);
            }
            catch { }
            return urlPath;
        }

        /// <summary>
        /// Deletes the show with a given fullname (path + filename)
        /// </summary>
        /// <param name="fullname">the path + filename of the show to delete</param>
        private void DeleteShow(string fullname)
        {
            try
            {
                _libraryMgr.DeleteMedia(fullname);
                SetSuccessMessage(DELETE_SUCCEEDED);
                // Hiding the options after a successful delete removes the buttons that point at a
                // file that no longer exists.
                OptionsPanel.Visible = false;
            }
            catch
            {
                SetFailureMessage(DELETE_FAILED);
            }
        }

        /// <summary>
        /// Initialize the page - wire in dataobjects
        /// </summary>
        private void InitPageObjects()
        {
            string fullname = Request.QueryString["show"];
            if (fullname == null)
            {
                SetFailureMessage(NOTFOUND_MSG);
                OptionsPanel.Visible = false;
                return;
            }
            try
            {
                PVSMedia show = _libraryMgr.GetItemByFullname(fullname);
                if (show == null)
                {
                    SetFailureMessage(NOTFOUND_MSG);
                    OptionsPanel.Visible = false;
                    return;
                }
                // Only the title is HTML-encoded; the path and folder labels show their raw
                // values.
                TitleLabel.Text = HttpUtility.HtmlEncode(show.DisplayTitle);
                PathLabel.Text = show.FullName;
                FolderLabel.Text = show.Folder;

                PlayLink.Visible = true;
                if (IsLocalIP())
                {
                    PlayLink.Text = "<b><a href=\"file:///" + show.FullName + "\">Play</a></b>";
                    // ToArgb formatted as "X8" gives AARRGGBB, and Substring(2) drops the alpha;
                    // LightGray is FFD3D3D3, which gives "D3D3D3".
                    string DisabledColor = Color.LightGray.ToArgb().ToString("X8").Substring(2);
                    DownloadLink.Text = "<FONT color=\"#" + DisabledColor + "\"><b>Download</b></FONT>";

                    DeleteButton.Visible = true;
                    DeleteButton.CommandArgument = show.FullName;
                    ShowSqueezeButton.Visible = true;
                    ShowSqueezeButton.CommandArgument = show.FullName;
                    SmartChaptersButton.Visible = true;
                    SmartChaptersButton.CommandArgument = show.FullName;

                    // Move only makes sense with more than one library folder, because LibraryMove
                    // lists every folder except the one the show is in now.
                    if (_libraryMgr.Folders.Length > 1)
                    {
                        MoveButton.Visible = true;
                    }
                    else
                    {
                        MoveButton.Visible = false;
                    }
                    MoveButton.CommandArgument = show.FullName;
                    EditButton.Visible = true;
                    EditButton.CommandArgument = show.FullName;
                }
                else
                {
                    // The folder ID and the Host header are passed to the helper so it can build a
                    // playable stream reference for a remote client.
                    string folderID = WebAdminHelper.GetFolderID(show, _libraryMgr.Folders);
                    string showURI = WebAdminHelper.GetASXFile(show, folderID, Request.Headers["Host"]);
                    PlayLink.Text = "<b><a href=\"" + showURI + "\">Play</a></b>";
                    FileInfo fInfo = new FileInfo(show.FullName);
                    // Files whose extension is not ".wmv" (compared without regard to case) get a
                    // grey, non-clickable Play label in place of the link.
                    if (string.Compare(fInfo.Extension, ".wmv", true) != 0)
                    {
                        string DisabledColor = Color.LightGray.ToArgb().ToString("X8").Substring(2);
                        PlayLink.Text = "<FONT color=\"#" + DisabledColor + "\"><b>Play</b></FONT>";
                    }

                    // If GenerateDownloadLink fails and returns an empty string, the link's href
                    // is empty.
                    DownloadLink.Text = "<b><a href=\"" + GenerateDownloadLink(show, folderID) + "\">Download</a></b>";
                    DeleteButton.Visible = true;
                    DeleteButton.CommandArgument = show.FullName;
                    ShowSqueezeButton.Visible = true;
                    ShowSqueezeButton.CommandArgument = show.FullName;
                    SmartChaptersButton.Visible = true;
                    SmartChaptersButton.CommandArgument = show.FullName;
                    if (_libraryMgr.Folders.Length > 1)
                    {
                        MoveButton.Visible = true;
                    }
                    else
                    {
                        MoveButton.Visible = false;
                    }
                    MoveButton.CommandArgument = show.FullName;
                    EditButton.Visible = true;
                    EditButton.CommandArgument = show.FullName;
                }
                // These run after the buttons are made visible, so a feature flag can still
                // disable them.
                SetShowSqueezeButtonState();
                SetSmartChaptersButtonState();
                ClearMessage();
                OptionsPanel.Visible = true;
            }
            catch
            {
                // OptionsPanel's visibility is left as it was on this path.
                SetFailureMessage(LOAD_FAILED);
            }
        }



        /// <summary>
        /// Reads the AllowRecompression feature as an integer; Convert.ToBoolean treats any nonzero
        /// value as true, so only 0 disables the button.
        /// </summary>
        private void SetShowSqueezeButtonState()
        {
            int iShowSqueeze = 0;
            IPVSFeatureManager pvsSqueeze = new PVSConfigSingletonClass();
            pvsSqueeze.GetFeatureAsBOOL("AllowRecompression", ref iShowSqueeze);
            ShowSqueezeButton.Enabled = true;
            if (!Convert.ToBoolean(iShowSqueeze))
            {
                ShowSqueezeButton.Enabled = false;
            }
        }

        /// <summary>
        /// Same rule as the ShowSqueeze button, using the AllowSmartChapters feature.
        /// </summary>
        private void SetSmartChaptersButtonState()
        {
            int iAllowSmartChapters = 0;
            IPVSFeatureManager pvsManager = new PVSConfigSingletonClass();
            pvsManager.GetFeatureAsBOOL("AllowSmartChapters", ref iAllowSmartChapters);
            SmartChaptersButton.Enabled = true;
            if (!Convert.ToBoolean(iAllowSmartChapters))
            {
                SmartChaptersButton.Enabled = false;
            }
        }

        private void SetSuccessMessage(string message)
        {
            MessagePanel.Visible = true;
            MessageLabel.Text = message;
            MessageLabel.CssClass = "mainText";
        }

        private void SetFailureMessage(string message)
        {
            MessagePanel.Visible = true;
            MessageLabel.Text = message;
            MessageLabel.CssClass = "mainErrorText";
        }

        private void ClearMessage()
        {
            MessagePanel.Visible = false;
            MessageLabel.Text = "";
        }


        #endregion
    }
}
