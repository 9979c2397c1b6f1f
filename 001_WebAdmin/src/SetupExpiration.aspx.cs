/*
 * Lists each drive that holds library folders, showing its size, free space, space used by
 * recordings and its expiration limits, and lets the user edit and save those limits for one drive
 * at a time. Page_Load creates remoting proxies to the expiration and library managers and
 * rebuilds the drive table on every request, so the Options link buttons created in code exist in
 * time to raise their Command events. An Options click fills the edit panel for one drive and
 * stores the drive name in DriveLabel. Apply reads that label, fetches a fresh limit object,
 * writes the edited values back and rebuilds the table. Sizes are shown in whole megabytes and
 * stored in bytes.
 */
namespace RalnoVia.BeyondTV.WebAdmin
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using System.IO;
    using System.Text;


    public class SetupExpiration : WebAdminBasePage
    {
        /// <summary>
        /// The two colors alternate between consecutive drive rows in the table.
        /// </summary>
        private readonly string BACKGROUND_COLOR_1 = "#BBCEF2";
        private readonly string BACKGROUND_COLOR_2 = "#7AA1E6";
        /// <summary>
        /// These messages are shown through SetFailureMessage when a drive cannot be edited or its
        /// limits cannot be written.
        /// </summary>
        private readonly string DRIVE_NOT_FIXED =
            "This type of drive cannot be managed.";
        private readonly string DRIVE_NOT_FOUND =
            "Could not find the selected drive.  Try hitting back and selecting the drive again.";
        private readonly string LIMITS_NOT_SAVED =
            "The limits could not be saved.";

        /// <summary>
        /// This remoting proxy is reassigned on every Page_Load and is not kept between requests.
        /// </summary>
        private RalnoVia.BeyondTV.Library.ExpirationManagerSingleton _expMgr;

        protected System.Web.UI.WebControls.Panel DrivePanel = new System.Web.UI.WebControls.Panel();
        protected System.Web.UI.HtmlControls.HtmlTable DriveTable = new System.Web.UI.HtmlControls.HtmlTable();
        protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
        protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();

        protected System.Web.UI.WebControls.Label AvailableLabel = new System.Web.UI.WebControls.Label();
        protected System.Web.UI.WebControls.Label DriveLabel = new System.Web.UI.WebControls.Label();
        protected System.Web.UI.WebControls.Panel EditPanel = new System.Web.UI.WebControls.Panel();
        protected System.Web.UI.WebControls.Label InUseLabel = new System.Web.UI.WebControls.Label();
        /// <summary>
        /// MaxSpaceBox and MinSpaceBox use the value "1" to enforce a limit and "0" to disable it,
        /// and the matching row holds the limit in MB in a text box.
        /// </summary>
        protected System.Web.UI.WebControls.ListBox MaxSpaceBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.HtmlControls.HtmlTableRow MaxSpaceRow = new System.Web.UI.HtmlControls.HtmlTableRow();
        protected System.Web.UI.WebControls.TextBox MaxSpaceText = new System.Web.UI.WebControls.TextBox();
        protected System.Web.UI.WebControls.ListBox MinSpaceBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.HtmlControls.HtmlTableRow MinSpaceRow = new System.Web.UI.HtmlControls.HtmlTableRow();
        protected System.Web.UI.WebControls.TextBox MinSpaceText = new System.Web.UI.WebControls.TextBox();
        protected System.Web.UI.WebControls.Label TotalFreeSpaceLabel = new System.Web.UI.WebControls.Label();
        protected System.Web.UI.WebControls.Label TotalSpaceLabel = new System.Web.UI.WebControls.Label();
        protected System.Web.UI.WebControls.Button SettingsButton;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
        protected System.Web.UI.WebControls.Button ApplyLimitsButton;

        private RalnoVia.BeyondTV.Library.LibraryManagerSingleton _libraryMgr;

        /// <summary>
        /// Each drive's Options link is wired to this handler, and its command argument carries the
        /// root name built by CategorizeByDrives, such as "C:".
        /// </summary>
        protected void EditButton_Command(Object sender, CommandEventArgs e)
        {
            // when they hit "options", show edit panel so they can configure things
            InitEditPanel(e.CommandArgument.ToString());
        }

        /// <summary>
        /// Activator.GetObject only creates transparent proxies, so the remote services are first
        /// contacted when InitPageObjects calls a member.
        /// </summary>
        private void Page_Load(Object sender, System.EventArgs e)
        {
            // when the page loads, connect to Expiration Manager singleton and 
            // Library Manager singleton
            _expMgr = (RalnoVia.BeyondTV.Library.ExpirationManagerSingleton)Activator.GetObject(typeof(RalnoVia.BeyondTV.Library.ExpirationManagerSingleton), "http://localhost:8132/ExpirationManagerSingleton.soap");
            _libraryMgr = (RalnoVia.BeyondTV.Library.LibraryManagerSingleton)Activator.GetObject(typeof(RalnoVia.BeyondTV.Library.LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");
            // The table is rebuilt on postbacks too, before any button event runs, because the
            // drive rows and their link buttons are created in code and are not restored from view
            // state.
            InitPageObjects();

            // On postbacks, panel visibility comes back from view state, so it is set here only on
            // the first request.
            if (!IsPostBack)
            {
                // start off showing the drive panel
                ShowDrivePanel();
            }

        }

        protected void SettingsButton_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("/Settings.aspx");
        }

        /// <summary>
        /// Limits are saved only when the page validators pass. After saving, the drive table is
        /// rebuilt a second time so it shows the new limits rather than the ones read during
        /// Page_Load.
        /// </summary>
        protected void ApplyLimitsButton_Click(object sender, System.EventArgs e)
        {
            // input validation hast to happen manually for buttons with visibility=false

            if (!Page.IsValid)
            {
                return;
            }

            UpdateNewLimits();

            InitPageObjects();
        }

        /// <summary>
        /// This runs when either enforce box changes its selection. It only toggles the value rows,
        /// and nothing is saved until Apply.
        /// </summary>
        protected void MaxMinSpaceBox_Changed(object sender, System.EventArgs e)
        {
            ShowHideRows();
        }

        /// <summary>
        /// Rebuilds DriveTable from scratch. The header row at index 0 is kept, and it must already
        /// exist or Rows[0] throws. Then one row is appended for each drive of an accepted type
        /// that the expiration manager returns limits for.
        /// </summary>
        private void InitPageObjects()
        {
            PVSConfigServiceLib.PVSConfigSingletonClass config = new PVSConfigServiceLib.PVSConfigSingletonClass();
            String str = null;

            // get list of drives, store in dictionary by drive
            HtmlTableRow headerRow = DriveTable.Rows[0];
            DriveTable.Rows.Clear();
            DriveTable.Rows.Add(headerRow);

            config.GetProperty("StoreDefault", ref str);

            // Keys are root names without the trailing backslash, such as "C:". Hashtable
            // enumeration order is not defined, so the rows need not follow the folder order.
            Hashtable driveLettersToFolders = CategorizeByDrives(_libraryMgr.Folders);
            //
            // create all our css table elements
            //
            String backgroundColor = BACKGROUND_COLOR_1;

            foreach (String rootDrive in driveLettersToFolders.Keys)
            {
                DriveInfo driveInfoObject = new DriveInfo(rootDrive);
                // Only fixed, network and no-root-directory drive types get a row. Other drive
                // types are passed over.
                if (driveInfoObject.DriveType == DriveType.Fixed
                    || driveInfoObject.DriveType == DriveType.Network
                    || driveInfoObject.DriveType == DriveType.NoRootDirectory)
                {
                    // skip drives that can't be managed
                    RalnoVia.BeyondTV.Library.DriveLimitProps limitGroup = _expMgr.GetDriveLimitsByName(rootDrive, _libraryMgr.GetManagedMedia());

                    // A null result means the expiration manager returned no limits for the drive,
                    // and no row is added.
                    if (null != limitGroup)
                    {
                        HtmlTableRow row = new HtmlTableRow();

                        HtmlTableCell cell = new HtmlTableCell();
                        Label labelObject = new Label();
                        labelObject.Text = rootDrive;
                        cell.Controls.Add(labelObject);
                        row.Cells.Add(cell);

                        cell = new HtmlTableCell();
                        labelObject = new Label();
                        // Byte counts are shown in whole megabytes by integer division. For
                        // example, 5,368,709,120 bytes gives 5120 MB, and anything under 1,048,576
                        // bytes gives 0 MB.
                        labelObject.Text = "Total Disk Space: "
                            + Convert.ToString(driveInfoObject.TotalSize / 1024 / 1024)
                            + " MB";
                        cell.Controls.Add(labelObject);
                        cell.Controls.Add(new LiteralControl("<br>"));

                        labelObject = new Label();
                        labelObject.Text = "Total Free Space: "
                            + Convert.ToString(driveInfoObject.TotalFreeSpace / 1024 / 1024)
                            + " MB";
                        cell.Controls.Add(labelObject);
                        cell.Controls.Add(new LiteralControl("<br>"));

                        cell.Controls.Add(new LiteralControl("<br>"));

                        labelObject = new Label();
                        labelObject.Text = "In Use:           "
                            + Convert.ToString(limitGroup.OccupiedSpace / 1024 / 1024)
                            + " MB";
                        cell.Controls.Add(labelObject);
                        cell.Controls.Add(new LiteralControl("<br>"));

                        labelObject = new Label();
                        labelObject.Text = "Available:        "
                            + Convert.ToString(limitGroup.AvailableSpace / 1024 / 1024)
                            + " MB";
                        cell.Controls.Add(labelObject);
                        cell.Controls.Add(new LiteralControl("<br>"));

                        cell.Controls.Add(new LiteralControl("<br>"));

                        labelObject = new Label();

                        // The stored limit is shown only when it is enforced. Otherwise the text
                        // reads disabled, whatever value is stored.
                        if (limitGroup.EnforceMaxOccupiedSpace == true)
                        {
                            labelObject.Text = "Use up to:        "
                                + Convert.ToString(limitGroup.MaxOccupiedSpace / 1024 / 1024)
                                + " MB";
                        }
                        else
                        {
                            labelObject.Text = "Use up to:        disabled";
                        }

                        cell.Controls.Add(labelObject);
                        cell.Controls.Add(new LiteralControl("<br>"));

                        labelObject = new Label();
                        if (limitGroup.EnforceMinFreeSpace == true)
                        {
                            labelObject.Text = "Leave at least:   "
                                + Convert.ToString(limitGroup.MinFreeSpace / 1024 / 1024)
                                + " MB";
                        }
                        else
                        {
                            labelObject.Text = "Leave at least:   disabled";
                        }

                        cell.Controls.Add(labelObject);
                        cell.Controls.Add(new LiteralControl("<br>"));
                        row.Cells.Add(cell);

                        cell = new HtmlTableCell();

                        LinkButton linkButton = new LinkButton();
                        // The ID is the Base64 of the drive name's ASCII bytes, so a drive gets
                        // the same ID on every request and the rebuilt button can be matched to
                        // its postback.
                        linkButton.ID = "Edit" + QsEncode(rootDrive);
                        linkButton.Text = "Options";
                        linkButton.Command += new CommandEventHandler(EditButton_Command);
                        linkButton.CommandArgument = rootDrive;
                        cell.Controls.Add(linkButton);

                        row.Cells.Add(cell);

                        row.BgColor = backgroundColor;
                        DriveTable.Rows.Add(row);

                        // color selector
                        if (backgroundColor == BACKGROUND_COLOR_1)
                        {
                            backgroundColor = BACKGROUND_COLOR_2;
                        }
                        else
                        {
                            backgroundColor = BACKGROUND_COLOR_1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups the library folders into ArrayLists keyed by path root. A folder whose root
        /// matches an earlier one is appended to that drive's list, so each drive appears once as a
        /// key.
        /// </summary>
        private Hashtable CategorizeByDrives(RalnoVia.BeyondTV.Library.LibraryFolder[] folders)
        {
            Hashtable driveLettersToFolders = new Hashtable();
            //
            // categorize folders by drive.  folders are stored here in the order 
            // specified.
            //
            foreach (RalnoVia.BeyondTV.Library.LibraryFolder folder in folders)
            {
                // get the root for the path, i.e. "C:\" and store in hash table.
                // the path must exist in the first place.
                String pathRoot = Path.GetPathRoot(folder.FullName);
                // c:\ becomes c:
                pathRoot = pathRoot.TrimEnd("\\".ToCharArray());
                if (driveLettersToFolders.Contains(pathRoot))
                {
                    ArrayList handle = (ArrayList)driveLettersToFolders[pathRoot];
                    handle.Add(folder);
                }
                else
                {
                    ArrayList newDrive = new ArrayList();
                    newDrive.Add(folder);
                    driveLettersToFolders.Add(pathRoot, newDrive);
                }
            }
            return driveLettersToFolders;
        }

        /// <summary>
        /// Success and failure messages differ only in color and font size, and both reuse
        /// MessagePanel and MessageLabel.
        /// </summary>
        private void SetSuccessMessage(string message)
        {
            MessagePanel.Visible = true;
            MessageLabel.Text = message;
            MessageLabel.ForeColor = System.Drawing.Color.White;
            MessageLabel.Font.Size = FontUnit.Medium;
        }

        private void SetFailureMessage(string message)
        {
            MessagePanel.Visible = true;
            MessageLabel.Text = message;
            MessageLabel.ForeColor = System.Drawing.Color.Yellow;
            MessageLabel.Font.Size = FontUnit.Small;
        }

        private void ClearMessage()
        {
            MessagePanel.Visible = false;
            MessageLabel.Text = "";
        }

        /// <summary>
        /// Under Encoding.ASCII, any non-ASCII character becomes '?' before the Base64 step.
        /// </summary>
        private String QsEncode(String input)
        {
            byte[] tmpBytes = Encoding.ASCII.GetBytes(input);
            return Convert.ToBase64String(tmpBytes);
        }

        /// <summary>
        /// The drive list and the edit form are never shown together, and these two helpers switch
        /// between them.
        /// </summary>
        private void ShowDrivePanel()
        {
            DrivePanel.Visible = true;
            EditPanel.Visible = false;
        }

        private void ShowEditPanel()
        {
            DrivePanel.Visible = false;
            EditPanel.Visible = true;
        }

        /// <summary>
        /// Fills the edit form for one drive from DriveInfo and a freshly fetched limit object,
        /// then switches to the edit panel. For an unaccepted drive type or a drive with no limits,
        /// it shows a message and returns to the list.
        /// </summary>
        private void InitEditPanel(String driveName)
        {
            try
            {
                // DriveInfo throws for names it cannot parse. The catch below turns that, and any
                // failing remote call, into DRIVE_NOT_FOUND without changing which panel is
                // visible.
                DriveInfo driveInfoObject = new DriveInfo(driveName);
                if (driveInfoObject.DriveType != DriveType.Fixed
                    && driveInfoObject.DriveType != DriveType.Network
                    && driveInfoObject.DriveType != DriveType.NoRootDirectory)
                {
                    SetFailureMessage(DRIVE_NOT_FIXED);
                    ShowDrivePanel();
                    return;
                }

                RalnoVia.BeyondTV.Library.DriveLimitProps limitGroup =
                    _expMgr.GetDriveLimitsByName(driveName,
                                                 _libraryMgr.GetManagedMedia());

                if (null == limitGroup)
                {
                    SetFailureMessage(DRIVE_NOT_FOUND);
                    ShowDrivePanel();
                    return;
                }

                // DriveLabel's text survives the postback in view state, and it is the only record
                // of which drive UpdateNewLimits must save.
                DriveLabel.Text = driveName;
                TotalSpaceLabel.Text = Convert.ToString(driveInfoObject.TotalSize / 1024 / 1024) + " MB";
                TotalFreeSpaceLabel.Text = Convert.ToString(driveInfoObject.TotalFreeSpace / 1024 / 1024) + " MB";
                InUseLabel.Text = Convert.ToString(limitGroup.OccupiedSpace / 1024 / 1024) + " MB";
                AvailableLabel.Text = Convert.ToString(limitGroup.AvailableSpace / 1024 / 1024) + " MB";

                if (limitGroup.EnforceMaxOccupiedSpace == true)
                {
                    SetSelectedByValue(MaxSpaceBox, "1");
                }
                else
                {
                    SetSelectedByValue(MaxSpaceBox, "0");
                }
                // The text box is filled even when the limit is disabled, so re-enabling it shows
                // the last stored value in MB.
                MaxSpaceText.Text = Convert.ToString(limitGroup.MaxOccupiedSpace / 1024 / 1024);

                if (limitGroup.EnforceMinFreeSpace == true)
                {
                    SetSelectedByValue(MinSpaceBox, "1");
                }
                else
                {
                    SetSelectedByValue(MinSpaceBox, "0");
                }

                MinSpaceText.Text = Convert.ToString(limitGroup.MinFreeSpace / 1024 / 1024);

                // Row visibility must follow the selections just made, or a disabled limit's row
                // could stay visible.
                ShowHideRows();
                ShowEditPanel();
            }
            catch
            {
                SetFailureMessage(DRIVE_NOT_FOUND);
            }
        }

        /// <summary>
        /// A selection of "0" hides the matching MB row, and any other value, "1" included, shows
        /// it.
        /// </summary>
        private void ShowHideRows()
        {
            // "use up to" row
            if (MaxSpaceBox.SelectedValue == "0")
            {
                MaxSpaceRow.Visible = false;
            }
            else
            {
                MaxSpaceRow.Visible = true;
            }

            if (MinSpaceBox.SelectedValue == "0")
            {
                MinSpaceRow.Visible = false;
            }
            else
            {
                MinSpaceRow.Visible = true;
            }
        }

        /// <summary>
        /// Writes the edited limits back for the drive named in DriveLabel. It starts from a fresh
        /// copy, so fields the form does not touch keep their current values.
        /// </summary>
        private void UpdateNewLimits()
        {
            // get us a fresh copy of limitgroup from the Expiration Manager Singleton

            try
            {
                RalnoVia.BeyondTV.Library.DriveLimitProps limitGroup =
                    _expMgr.GetDriveLimitsByName(DriveLabel.Text,
                                                 _libraryMgr.GetManagedMedia());

                if (null == limitGroup)
                {
                    SetFailureMessage(DRIVE_NOT_FOUND);
                    ShowDrivePanel();
                    return;
                }

                limitGroup.EnforceMaxOccupiedSpace =
                    (MaxSpaceBox.SelectedValue == "1");
                // Converts MB to bytes: 500 in the text box becomes 500 * 1024 * 1024 =
                // 524,288,000. When a limit is disabled, its old byte value is left as stored.
                if (limitGroup.EnforceMaxOccupiedSpace)
                {
                    // Non-numeric or out-of-range text makes Convert.ToInt64 throw. The catch
                    // reports that as LIMITS_NOT_SAVED and leaves the edit panel showing.
                    Int64 adjustedSpace = Convert.ToInt64(MaxSpaceText.Text)
                        * 1024 * 1024;
                    limitGroup.MaxOccupiedSpace = adjustedSpace;
                }

                limitGroup.EnforceMinFreeSpace =
                    (MinSpaceBox.SelectedValue == "1");
                if (limitGroup.EnforceMinFreeSpace)
                {
                    Int64 adjustedSpace = Convert.ToInt64(MinSpaceText.Text)
                        * 1024 * 1024;
                    limitGroup.MinFreeSpace = adjustedSpace;
                }

                _expMgr.SetDriveLimits(limitGroup);

                // The page returns to the drive list only after SetDriveLimits returns without
                // throwing.
                ShowDrivePanel();
            }

            catch
            {
                SetFailureMessage(LIMITS_NOT_SAVED);
            }
        }

        /// <summary>
        /// InitializeComponent runs first so Page_Load is attached. The configure image header is
        /// then passed to the base page's two-argument OnInit.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
        }
        private void InitializeComponent()
        {
            Load += new System.EventHandler(this.Page_Load);
        }
    }
}
