/*
 * Loads the full-screen interface settings from the configuration singleton into list boxes and
 * writes them back on submit. InitPageObjects runs on the first request and on Reset. It fills the
 * resolution, start screen and screensaver lists only when they are empty, since list items
 * persist across postbacks, and then selects the stored values. SaveSettings writes each setting
 * in its own try block, so one failing write doesn't stop the rest, and SuccessPanel shows only
 * when every write succeeded. Page_Load hides SuccessPanel on each postback so an earlier success
 * message doesn't linger.
 */
namespace RalnoVia.BeyondTV.WebAdmin
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using PVSDXBaseLib;
    using PVSConfigServiceLib;

    public class SetupInterface : WebAdminBasePage
    {
        protected System.Web.UI.WebControls.ListBox FSExitBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.WebControls.ListBox FSMouseBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.WebControls.ListBox GuideTimeoutBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.WebControls.ListBox HudTimeoutBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.WebControls.ListBox ScreenSaverBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.WebControls.ListBox StartScreenBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.WebControls.Panel SuccessPanel = new System.Web.UI.WebControls.Panel();
        protected System.Web.UI.WebControls.Button SubmitButton = new System.Web.UI.WebControls.Button();
        protected System.Web.UI.WebControls.Button ResetButton = new System.Web.UI.WebControls.Button();
        protected System.Web.UI.WebControls.ListBox TrueFSResBox = new System.Web.UI.WebControls.ListBox();

        /// <summary>
        /// These are screen numbers used as StartScreen list values, and they are written to the
        /// configuration as decimal strings.
        /// </summary>
        private const int FSGUI_SCREEN_MAINMENU = 2;
        private const int FSGUI_SCREEN_LIBRARY = 3;
        private const int FSGUI_SCREEN_THEATER = 4;
        private const int FSGUI_SCREEN_PROGRAMGUIDE = 5;
        private const int FSGUI_SCREEN_JOBS = 6;
        private const int FSGUI_SCREEN_RECORDINGS = 7;
        private const int FSGUI_SCREEN_CONFIGMENU = 8;
        private const int FSGUI_SCREEN_SEARCHMENU = 9;
        private const int FSGUI_SCREEN_DVD = 16;

        private void Page_Load(System.Object sender, System.EventArgs e)
        {
            if (IsPostBack == false)
            {
                InitPageObjects();
                return;
            }

            SuccessPanel.Visible = false;
        }

        protected void ResetButton_Click(System.Object Sender, System.EventArgs e)
        {
            InitPageObjects();
        }

        protected void SubmitButton_Click(System.Object Sender, System.EventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Fills TrueFSResBox from the monitor resolution string. Entries are split on ';', and
        /// each entry with an 'x' after its first character is split on '=' into value and text.
        /// For example, "a=800x600" gives the text "800x600" with the value "a".
        /// </summary>
        private void PopulateScreenResolutions()
        {
            try
            {
                PVSDXUtil util = new PVSDXUtilClass();
                string resolutions;
                util.GetMonitorResolutions(out resolutions);
                char[] delimiter = {';'};
                foreach (string r in resolutions.Split(delimiter))
                {
                    if (r.IndexOf("x") > 0)
                    {
                        char[] delim2 = {'='};
                        string[] temp = r.Split(delim2);
                        // An entry without '=' throws here at temp[1], which ends the loop
                        // silently and keeps the items added so far.
                        ListItem li = new ListItem(temp[1], temp[0]);
                        TrueFSResBox.Items.Add((li));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Selects the item whose text equals the stored width and height, for example "1280" and
        /// "720" form "1280x720". When nothing matches, the first item stays selected. An empty
        /// list makes SelectedIndex = 0 throw, and the catch swallows it.
        /// </summary>
        private void SetTrueFSResolution()
        {
            // update the selection to the value in the db
            try
            {
                TrueFSResBox.SelectedIndex = 0;
                string width = null;
                string height = null;

                PVSConfigSingletonClass config = new PVSConfigSingletonClass();
                config.GetProperty("width", ref width);
                config.GetProperty("height", ref height);
                string reso = width + "x" + height;

                ListItem li = TrueFSResBox.Items.FindByText(reso);
                if (li != null)
                {
                    // The first item is deselected before the match is selected, so a
                    // single-selection ListBox never holds two selected items.
                    TrueFSResBox.SelectedItem.Selected = false;
                    li.Selected = true;
                }
            }
            catch
            {
            }
        }

        private void InitPageObjects()
        {
            // configure webform based on values stored in BeyondTV's databsase

            String strResult = null;
            ListItem li;

            PVSConfigSingletonClass config = new PVSConfigSingletonClass();

            // get resolutions for true fullscreen mode
            if (0 == TrueFSResBox.Items.Count)
            {
                PopulateScreenResolutions();
            }
            SetTrueFSResolution();


            // start screen
            config.GetProperty("StartScreen", ref strResult);
            if (0 == StartScreenBox.Items.Count)
            {
                // initialize the startscreen box on first run
                li = new ListItem("Home Screen", FSGUI_SCREEN_MAINMENU.ToString());
                StartScreenBox.Items.Add(li);
                li = new ListItem("Recorded Shows", FSGUI_SCREEN_LIBRARY.ToString());
                StartScreenBox.Items.Add(li);
                li = new ListItem("Program Guide", FSGUI_SCREEN_PROGRAMGUIDE.ToString());
                StartScreenBox.Items.Add(li);
                li = new ListItem("Live TV", FSGUI_SCREEN_THEATER.ToString());
                StartScreenBox.Items.Add(li);
                li = new ListItem("Recordings Screen", FSGUI_SCREEN_RECORDINGS.ToString());
                StartScreenBox.Items.Add(li);
                li = new ListItem("Jobs Screen", FSGUI_SCREEN_JOBS.ToString());
                StartScreenBox.Items.Add(li);
            }
            // The main menu is selected first as a fallback, and the stored value then replaces it
            // if it matches an item.
            SetSelectedByValue(StartScreenBox, FSGUI_SCREEN_MAINMENU.ToString());
            SetSelectedByValue(StartScreenBox, strResult);

            // Exit button mapping
            try
            {
                config.GetProperty("FSExitOption", ref strResult);
                SetSelectedByValue(FSExitBox, strResult);
            }
            catch
            {
            }

            // Mouse Mode for Remote Control
            try
            {
                config.GetProperty("EnableMouse", ref strResult);
                SetSelectedByValue(FSMouseBox, strResult);
            }
            catch
            {
            }

            // transparent HUD timeout after live playback begins
            try
            {
                config.GetProperty("TheaterHUDTimeout", ref strResult);
                // Stored timeouts are reformatted to one decimal place with the invariant culture
                // so they match the list values, for example "3" becomes "3.0". A non-numeric
                // value throws and leaves the current selection.
                double tmp = Convert.ToDouble(strResult,
                                              NumberFormatInfo.InvariantInfo);
                SetSelectedByValue(HudTimeoutBox, tmp.ToString("F1", NumberFormatInfo.InvariantInfo));
            }
            catch
            {
            }

            // guide timeout when pressing info button
            try
            {
                config.GetProperty("TransparentGuideTimeout", ref strResult);
                double tmp = Convert.ToDouble(strResult, NumberFormatInfo.InvariantInfo);
                SetSelectedByValue(GuideTimeoutBox, tmp.ToString("F1", NumberFormatInfo.InvariantInfo));
            }
            catch
            {
            }

            // screensaver return to live tv after idle for X minutes
            try
            {
                // The values run from "0" to "60" minutes, 61 items in all, with "0" labelled
                // Disabled.
                if (0 == ScreenSaverBox.Items.Count)
                {
                    // initialize the screen saver box on first run
                    li = new ListItem("Disabled", "0");
                    ScreenSaverBox.Items.Add(li);
                    li = new ListItem("1 minute", "1");
                    ScreenSaverBox.Items.Add(li);
                    for (int i = 2; i <= 60; i++)
                    {
                        li = new ListItem(i + " minutes", i.ToString());
                        ScreenSaverBox.Items.Add(li);
                    }
                }

                config.GetProperty("ScreenSaver", ref strResult);
                SetSelectedByValue(ScreenSaverBox, strResult);
            }
            catch
            {
            }
        }

        private void SaveSettings()
        {
            PVSConfigSingletonClass config = new PVSConfigSingletonClass();
            bool saved = true;
            try
            {
                char[] delimiterChars = {'x'};
                // The item text, not the value, holds the resolution, so "1280x720" splits into
                // "1280" and "720". With nothing selected, SelectedItem is null, the write throws
                // and it is counted as failed.
                string reso = TrueFSResBox.SelectedItem.Text;
                string[] dimensions = reso.Split(delimiterChars);
                config.SetProperty("width", dimensions[0]);
                config.SetProperty("height", dimensions[1]);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine(
                  "SetupInterface.aspx - Setting width and height exceptioned.");
                saved = false;
            }

            try
            {
                config.SetProperty("StartScreen", StartScreenBox.SelectedValue);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine(
                  "SetupInterface.aspx - Setting StartScreen exceptioned.");
                saved = false;
            }

            try
            {
                config.SetProperty("FSExitOption", FSExitBox.SelectedValue);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine(
                  "SetupInterface.aspx - Setting FSExitOption exceptioned.");
                saved = false;
            }

            try
            {
              config.SetProperty("EnableMouse", FSMouseBox.SelectedValue);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine(
                  "SetupInterface.aspx - Setting EnableMouse exceptioned.");
                saved = false;
            }

            try
            {
                config.SetProperty("TheaterHUDTimeout", HudTimeoutBox.SelectedValue);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine(
                  "SetupInterface.aspx - Setting TheaterHUDTimeout exceptioned.");
                saved = false;
            }

            try
            {
                config.SetProperty("TransparentGuideTimeout", GuideTimeoutBox.SelectedValue);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine(
                  "SetupInterface.aspx - Setting TransparentGuideTimeout exceptioned.");
                saved = false;
            }

            try
            {
                config.SetProperty("ScreenSaver", ScreenSaverBox.SelectedValue);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine(
                  "SetupInterface.aspx - Setting ScreenSaver exceptioned.");
                saved = false;
            }

            // This is true only if all seven try blocks above completed without an exception.
            SuccessPanel.Visible = saved;
        }

        /// <summary>
        /// Page_Load is attached first, and then the configure image header is passed to the base
        /// page's two-argument OnInit, as in SetupExpiration.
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
