/*
 * Backs a general settings page that reads and writes the web admin option, the log option, the
 * archive command, an all-users Startup shortcut, and the running state of a UPnP media server
 * process. On the first request Page_Load fills the controls from the config service. On later
 * requests it hides the message panel before the button handlers run. SubmitButton_Click saves
 * through SaveSettings and picks its message from what SaveSettings left in MessageLabel and from
 * whether the web admin option changed. The UPnP button starts or kills the server, records the
 * choice in the config, then reloads every control; ViewState carries the start-or-stop decision
 * between requests.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI.WebControls;

using PVSConfigServiceLib;
using PVSCOMBaseLib;
using PVSLibrary;

namespace RalnoVia.BeyondTV.WebAdmin {
    public class SetupMisc : WebAdminBasePage {
        protected ListBox LogToFileBox = new ListBox();
        protected System.Web.UI.WebControls.Button SubmitButton;
        protected System.Web.UI.WebControls.Button ResetButton;
        protected System.Web.UI.WebControls.Label MessageLabel = new Label();
        protected Panel MessagePanel = new System.Web.UI.WebControls.Panel();
        protected System.Web.UI.WebControls.ListBox StartupInterface;
        protected TextBox ArchiveCommandText = new TextBox();
        protected System.Web.UI.WebControls.Button UPnPButton;
        protected System.Web.UI.WebControls.Label UPnPStatus;

        protected System.Web.UI.WebControls.ListBox Listbox1;
        protected System.Web.UI.WebControls.ListBox WebAdminBox;

        /// <summary>
        /// Fills the given StringBuilder with the path of the shell folder named by a CSIDL number.
        /// Both callers pass a 300-character buffer and no window or token.
        /// </summary>
        [DllImport("shell32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        static extern void SHGetFolderPath(IntPtr hwnd, int nFolder, IntPtr Token, int flags,
              System.Text.StringBuilder Path);

        /// <summary>
        /// SubmitButton_Click detects a failed save by comparing MessageLabel.Text with
        /// FAILURE_MSG, so these texts must stay distinct from one another.
        /// </summary>
        private readonly string SUCCESS_RESTART_MSG = "The settings have been successfully saved.  Beyond TV must be restarted for the taskbar menu to update.";
        private readonly string SUCCESS_MSG = "The settings have been successfully saved.";
        private readonly string FAILURE_MSG = "The settings were not saved (see below).";
        private readonly string READ_FAILURE_MSG = "The current settings could not be read.";

        /// <summary>
        /// On a postback the previous message is cleared here because button click handlers run
        /// after Load and set a fresh one.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e) {
            if (!this.IsPostBack) {
                try {
                    InitPageObjects();
                }
                catch {
                }
            } else {
                ClearMessage();
            }
        }

        /// <summary>
        /// Discards whatever was edited in the controls and shows the stored values again.
        /// </summary>
        protected void ResetButton_Click(object Sender, EventArgs e) {
            InitPageObjects();
        }

        /// <summary>
        /// SaveSettings writes either SUCCESS_MSG or FAILURE_MSG itself, so the label text is the
        /// only failure signal; on success the restart message replaces the plain one when needed.
        /// </summary>
        protected void SubmitButton_Click(object Sender, EventArgs e) {
            if (this.Page.IsValid) {
                bool needsRestart = SaveSettings();

                if (MessageLabel.Text == FAILURE_MSG)
                    return; // SaveSettings could not save and has said so

                if (needsRestart)
                    SetSuccessWithRestartMessage();
                else
                    SetSuccessMessage();
            }
            else
                SetFailureMessage();

        }

        protected void UPnPButton_Click(object Sender, EventArgs e) {
            PVSConfigSingleton config = new PVSConfigSingleton();

            // A missing flag, for example when view state is empty, is filled by probing the
            // process list now, so the parse below has a value.
            if (this.ViewState["StartUPnP"] == null)
                SetUPnPOptionText();
            // True means no server was running at the last probe, so this click launches it; false
            // means this click stops it.
            bool startUPnP = bool.Parse(this.ViewState["StartUPnP"].ToString());
            string installPath = null;

            if (startUPnP) {
                try {
                    // Starts by bare file name first and falls back to the config's Working
                    // directory only if that start throws.
                    System.Diagnostics.Process.Start("BTVUPnPMediaServer.exe");
                }
                catch {
                    try {
                        config.GetProperty("Working", ref installPath);
                        System.Diagnostics.Process.Start(installPath + "\\" + "BTVUPnPMediaServer.exe");
                    }
                    catch {
                        // probably couldn't start it.  no biggie.
                    }
                }

                // The browse flag is set to 1 even when both start attempts fail.
                config.SetProperty("EnableUPnPBrowse", "1");
            }
            else {
                // Kills each instance in its own try, so one failing kill does not stop the rest.
                System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("BTVUPnPMediaServer");

                foreach (System.Object o in p) {
                    try {
                        ((System.Diagnostics.Process)o).Kill();
                    }
                    catch {
                    }
                }

                // Polls every 50 ms for at most 1000 ms (20 checks) until no instance remains, so
                // the status shown by InitPageObjects reflects the kill. If one is still running
                // after a second, the loop just ends.
                try {
                    int timeout = 1000;

                    while (timeout > 0) {
                        System.Threading.Thread.Sleep(50);
                        timeout -= 50;

                        p = System.Diagnostics.Process.GetProcessesByName("BTVUPnPMediaServer");

                        if (p.Length == 0)
                            break;
                    }
                }
                catch {
                }

                config.SetProperty("EnableUPnPBrowse", "0");
            }
            // Reloading also re-probes the process, which updates the button text, the status and
            // the ViewState flag.
            InitPageObjects();
        }

        /// <summary>
        /// Value is reused for every read. Any exception skips the remaining steps and shows
        /// READ_FAILURE_MSG in the yellow failure style. SaveSettings stores WebAdminOption and Log
        /// as SelectedIndex text, so selecting them by value here matches only if each item's value
        /// equals its position.
        /// </summary>
        private void InitPageObjects() {
            try {
                PVSConfigSingleton pConfig = new PVSConfigSingleton();
                string Value = null;

                pConfig.GetProperty("WebAdminOption", ref Value);
                SetSelectedByValue(WebAdminBox, Value);

                pConfig.GetProperty("Log", ref Value);
                SetSelectedByValue(LogToFileBox, Value);

                pConfig.GetProperty("Command", ref Value);
                ArchiveCommandText.Text = Value;

                LoadStartupInterface();

                SetUPnPOptionText();

            }
            catch {
                SetFailureMessage();
                MessageLabel.Text = READ_FAILURE_MSG;
            }
        }

        /// <returns>true if Beyond TV should be restarted.</returns>
        private bool SaveSettings() 
        {
            // Stays false if anything throws before the comparison, so a failed save never asks
            // for a restart.
            bool needsRestart = false;
            String path = null, webAdminOptionOld=null;
         
            try {
                PVSConfigSingleton config = new PVSConfigSingleton();
                
                // The old value is read before it is overwritten so a change can be detected: old
                // "0" with index 1 selected gives "1", so needsRestart is true.
                config.GetProperty("WebAdminOption", ref webAdminOptionOld);
                String webAdminOptionNew = System.Convert.ToString(WebAdminBox.SelectedIndex);

                config.SetProperty("WebAdminOption", webAdminOptionNew);
                needsRestart  = webAdminOptionNew != webAdminOptionOld;

                config.SetProperty("Log", System.Convert.ToString(LogToFileBox.SelectedIndex));
                config.SetProperty("Command", ArchiveCommandText.Text);

                // The Working directory is the folder that the startup shortcut target is built
                // from.
                config.GetProperty("Working", ref path);
                SaveStartupInterface(path);

                SetSuccessMessage();
            }
            catch {
                SetFailureMessage();
            }

            return needsRestart;
        }

        /// <summary>
        /// The shortcut in the all-users Startup folder is deleted first, unconditionally. Choice
        /// "0", or any unlisted value, therefore leaves no shortcut, while "1" and "2" recreate it
        /// pointing at one of two executables under installPath. Exceptions propagate to
        /// SaveSettings, which reports failure even though the config properties were already
        /// written.
        /// </summary>
        private void SaveStartupInterface(string installPath)
        {
            System.Text.StringBuilder path =
                             new System.Text.StringBuilder(300);
            SHGetFolderPath(IntPtr.Zero, (int)CSIDL.CSIDL_COMMON_STARTUP, IntPtr.Zero, 0, path);
            string startupFolder = path.ToString();
            startupFolder += "\\Beyond TV.lnk";
            System.IO.FileInfo f = new System.IO.FileInfo (startupFolder);
            // FileInfo.Delete does not throw when the file does not exist, so a first save with no
            // shortcut proceeds.
            f.Delete ();

            String target;
            PVSCOMBaseLib.ISSShortcutCreator factory = new SSShortcutCreatorClass();
            target = installPath;
            switch (StartupInterface.SelectedValue)
            {
                case "0":
                        break;
                case "1":
                    target += "\\BTVAgent2.exe";
                    factory.CreateShortcut (target, startupFolder, "", "", "");
                    break;
                case "2":
                    target += "\\BTVD3DShell.exe";
                    factory.CreateShortcut (target, startupFolder, "", "", "");
                    break;
            }
        }

        /// <summary>
        /// Reverses SaveStartupInterface. If reading the shortcut target throws, for example
        /// because there is no shortcut, the page selects "0". A target containing the
        /// case-sensitive substring checked below maps to "1", and any other target maps to "2",
        /// including one to an unrelated program.
        /// </summary>
        private void LoadStartupInterface()
        {
            System.Text.StringBuilder path =
                             new System.Text.StringBuilder(300);
            SHGetFolderPath(IntPtr.Zero, (int)CSIDL.CSIDL_COMMON_STARTUP, IntPtr.Zero, 0, path);
            string startupFolder = path.ToString();
            startupFolder += "\\Beyond TV.lnk";
            PVSCOMBaseLib.ISSShortcutCreator factory = new SSShortcutCreatorClass();
            string target;

            try {
                factory.GetShortcutTarget (startupFolder, out target);
            }
            catch 
            {
                SetSelectedByValue (StartupInterface, "0");
                return;
            }
            if (target.IndexOf("BTVAgent") >= 0)
            {
                SetSelectedByValue (StartupInterface, "1");
                return;
            }
            else
                SetSelectedByValue (StartupInterface, "2");
        }

        private void SetSuccessMessage() {
            MessagePanel.Visible = true;
            MessageLabel.Text = SUCCESS_MSG;
            MessageLabel.ForeColor = Color.White;
            MessageLabel.Font.Size = FontUnit.Medium;
        }

        private void SetSuccessWithRestartMessage() {
            MessagePanel.Visible = true;
            MessageLabel.Text = SUCCESS_RESTART_MSG;
            MessageLabel.ForeColor = Color.Yellow;
            MessageLabel.Font.Size = FontUnit.Large;
        }


        /// <summary>
        /// Uses the same yellow colour as the restart message but a small font.
        /// </summary>
        private void SetFailureMessage() {
            MessagePanel.Visible = true;
            MessageLabel.Text = FAILURE_MSG;
            MessageLabel.ForeColor = Color.Yellow;
            MessageLabel.Font.Size = FontUnit.Small;
        }

        /// <summary>
        /// Emptying the text also keeps SubmitButton_Click from seeing a stale FAILURE_MSG from an
        /// earlier request.
        /// </summary>
        private void ClearMessage() {
            MessagePanel.Visible = false;
            MessageLabel.Text = "";
        }

        /// <summary>
        /// Probes by process name without the extension. It stores true in ViewState when none is
        /// running, meaning the next UPnP click launches the server, and sets the button and status
        /// text to match.
        /// </summary>
        private void SetUPnPOptionText() {
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("BTVUPnPMediaServer");

            this.ViewState["StartUPnP"] = (p.Length == 0);

            if (p.Length == 0) {
                UPnPButton.Text = "Launch UPnP Media Server";
                UPnPStatus.Text = "UPnP Media Server is not currently running.";
            }
            else {
                UPnPButton.Text = "Stop UPnP Media Server";
                UPnPStatus.Text = "UPnP Media Server is currently running.";
            }
        }

        /// <summary>
        /// Page_Load is wired before base initialization. The base overload also receives the
        /// header to show for this page.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {    
            this.Load += new System.EventHandler(this.Page_Load);

        }
    }
}
