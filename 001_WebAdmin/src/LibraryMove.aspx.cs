/*
 * Lets the user move a recorded show's file into another library folder on a background thread,
 * then sends the browser to a result page. On each load the page reads the show's full path from
 * the "show" query parameter, asks a remote library manager for the show, and lists every library
 * folder except the one the file is in now. On submit, MoveFile starts a thread that moves the
 * file and its ".chapters.xml" companion, then redirects. The thread stores source, target and a
 * success flag in a Hashtable in the static ThreadResults map, keyed by this request's Guid, and
 * LibraryMoveResult reads it from there.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Threading;
using System.IO;
using System.Collections;
using RalnoVia.BeyondTV.Library;

namespace RalnoVia.BeyondTV.WebAdmin
{
    #region ThreadResults

    /// <summary>
    /// Process-wide map from a request Guid to the result object of a background move. It is
    /// static, so a result outlives the page instance that started the work and can be read by a
    /// later request.
    /// </summary>
    public sealed class ThreadResults
    {
        #region Public Methods

        public static object Get(Guid itemId)
        {
            // The Hashtable indexer returns null for an unknown key instead of throwing, so
            // callers check Contains first.
            return results[itemId];
        }

        public static void Add(Guid itemId, object result)
        {
            // Assigning through the indexer overwrites an existing entry for the same Guid, where
            // Hashtable.Add would throw.
            results[itemId] = result;
        }

        public static void Remove(Guid itemId)
        {
            // Removing a key that is not present does nothing.
            results.Remove(itemId);
        }

        public static bool Contains(Guid itemId)
        {
            return results.Contains(itemId);
        }

        #endregion

        #region  Private

        /// <summary>
        /// Hashtable.Synchronized wraps the table so the move thread and request threads can use it
        /// at the same time.
        /// </summary>
        static private Hashtable results = Hashtable.Synchronized(new Hashtable());

        #endregion
    }

    #endregion

    public partial class LibraryMove : WebAdminBasePage
    {
        #region Constants

        /// <summary>
        /// Shown when the query parameter is missing, when the show is unknown, or when loading
        /// throws for any reason.
        /// </summary>
        private readonly string NOTFOUND_MSG = "The show was not found.  Try hitting back and selecting the show again.";

        #endregion

        #region Private Members

        private LibraryManagerSingleton _libraryMgr = null;

        #endregion

        #region Protected Members

        protected Button BackButton = new Button();
        protected Label FolderLabel = new Label();
        protected Label MessageLabel = new Label();
        protected Panel MessagePanel = new Panel();
        protected Panel MovePanel = new Panel();
        protected Label PathLabel = new Label();
        protected Button SubmitButton = new Button();
        protected ListBox TargetFolderBox = new ListBox();
        protected Label TitleLabel = new Label();
        /// <summary>
        /// Keys this request's move result in ThreadResults and is passed to the result page in the
        /// query string.
        /// </summary>
        protected Guid _requestId;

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
        /// eventhandler for the Backbutton
        /// </summary>
        /// <param name="sender">Calling object</param>
        /// <param name="e">Event Information</param>
        protected void BackButton_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("/Library.aspx");
        }


        /// <summary>
        /// eventhandler for the LibraryButton
        /// </summary>
        /// <param name="sender">Calling object</param>
        /// <param name="e">Event Information</param>
        protected void LibraryButton_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("/Library.aspx");
        }




        /// <summary>
        /// eventhandler for the page Load this is wired in in InitializeComponent
        /// </summary>
        /// <param name="sender">Calling object</param>
        /// <param name="e">Event Information</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Activator.GetObject only builds a remoting proxy for the fixed local SOAP endpoint;
            // nothing is sent until a member is used.
            _libraryMgr = (LibraryManagerSingleton)Activator.GetObject(typeof(LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");
            // Runs on every request, including the postback that raises SubmitButton_Click after
            // Load, so the move uses this request's Guid.
            _requestId = Guid.NewGuid();
            InitPageObjects();
        }


        /// <summary>
        /// eventhandler for the SubmitButton
        /// </summary>
        /// <param name="sender">Calling object</param>
        /// <param name="e">Event Information</param>
        protected void SubmitButton_Click(object sender, System.EventArgs e)
        {
            MoveFile();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize the page - wire in dataobjects
        /// </summary>
        private void InitPageObjects()
        {
            string fullname = Request.QueryString["show"];
            if (fullname == null)
            {
                SetFailureMessage(NOTFOUND_MSG);
                MovePanel.Visible = false;
                return;
            }
            try
            {
                LibraryManagerSingleton libraryMgr = (LibraryManagerSingleton)Activator.GetObject(typeof(LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");

                PVSMedia show = libraryMgr.GetItemByFullname(fullname);
                if (show == null)
                {
                    SetFailureMessage(NOTFOUND_MSG);
                    MovePanel.Visible = false;
                    return;
                }
                int folderCount = libraryMgr.Folders.Length;
                TitleLabel.Text = HttpUtility.HtmlEncode(show.Title);
                PathLabel.Text = show.FullName;
                FileInfo file = new FileInfo(show.FullName);
                FolderLabel.Text = file.DirectoryName;


                // Fills the list only when it is empty; on a postback the items restored from view
                // state are kept, which keeps the user's selection and avoids duplicates.
                if (TargetFolderBox.Items.Count == 0)
                {
                    for (int i = 0; i < libraryMgr.Folders.Length; i++)
                    {
                        LibraryFolder folder = libraryMgr.Folders[i];
                        // The third argument makes the comparison ignore case, so "D:\Shows" and
                        // "d:\shows" count as the same folder and are left out.
                        if (string.Compare(folder.FullName, file.DirectoryName, true) != 0)
                        {
                            ListItem item = new ListItem(folder.FullName, folder.FullName);
                            TargetFolderBox.Items.Add(item);
                        }
                    }
                }

                ClearMessage();
                MovePanel.Visible = true;
            }
            catch
            {
                // Remoting errors and file errors end here too, so the user sees the same
                // not-found text.
                SetFailureMessage(NOTFOUND_MSG);
                MovePanel.Visible = false;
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

        private void MoveFile()
        {
            // PathLabel was set by InitPageObjects during this request's Load, so it holds the
            // show's path as read from the library manager.
            FileInfo sourceFile = new FileInfo(PathLabel.Text);
            if (!sourceFile.Exists)
            {
                // Thrown before any thread starts, so no result is stored for this request Guid.
                throw new Exception("Source folder does not exist");
            }

            ThreadStart customThreadDelegate = new ThreadStart(CustomMoveFile);
            Thread customThread = new Thread(customThreadDelegate);
            // Response.Redirect ends the current response, so the move finishes on its own thread
            // while the result page polls ThreadResults.
            customThread.Start();
            Response.Redirect("LibraryMoveResult.aspx?RequestId=" + _requestId.ToString());
        }

        private void CustomMoveFile()
        {
            // All three keys exist from the start, so the result page can read each one even when
            // the move fails early.
            Hashtable table = new Hashtable();
            table.Add("Source", "");
            table.Add("Target", "");
            table.Add("Success", "");
            try
            {
                FileInfo sourceFile = new FileInfo(PathLabel.Text);
                if (!sourceFile.Exists)
                {
                    throw new Exception("Source folder does not exist");
                }
                table["Source"] = PathLabel.Text;
                // The target path is the selected folder, a backslash and the file name; for
                // example "E:\Archive" and "Show.mpg" give "E:\Archive\Show.mpg".
                table["Target"] = TargetFolderBox.SelectedValue + @"\" + sourceFile.Name;
                File.Move(PathLabel.Text, TargetFolderBox.SelectedValue + @"\" + sourceFile.Name);
                try
                {
                    // The chapters file is moved on a best-effort basis; if this throws (for
                    // example because the file does not exist), the error is swallowed and the
                    // main move still counts as a success.
                    File.Move(PathLabel.Text + ".chapters.xml", TargetFolderBox.SelectedValue + @"\" + sourceFile.Name + ".chapters.xml");
                }
                catch { }
            }
            catch
            {
                // Source and Target stay empty when the failure happens before they are set, and
                // are filled in when File.Move itself fails.
                table["Success"] = "False";
                ThreadResults.Add(_requestId, table);
                return;
            }

            // The strings "True" and "False" are what the result page parses with Boolean.Parse.
            table["Success"] = "True";
            ThreadResults.Add(_requestId, table);
        }

        #endregion
    }
}
