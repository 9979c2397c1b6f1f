/*
 * Backs the player settings page. On the first request it fills the decoder list from the config
 * service's decoder collection, fills the deinterlace list from a shared table, and then selects
 * each control from its stored config value. Each setting is read in its own try block, so an
 * unreadable value leaves only that control at its default. Submit writes every setting back in
 * one try block and reports the result through the shared message label. SeekTweak is shown in
 * units 1000 times larger than stored, so a stored "5000" appears as 5.
 */
using System;
using System.Globalization;
using System.Drawing;
using Microsoft.Win32;
using System.Web;
using System.Web.UI.WebControls;

using PVSConfigServiceLib;
using PVSCOMBaseLib;
using PVSLibrary;

namespace RalnoVia.BeyondTV.WebAdmin {
    public class SetupPlayer : WebAdminBasePage {
        protected ListBox ChannelLatencyBox = new ListBox();
        protected ListBox DeinterlaceModeBox = new ListBox();
        protected ListBox lbRenderer = new ListBox();
        protected Label MessageLabel = new System.Web.UI.WebControls.Label();
        protected Panel MessagePanel = new Panel();
        protected ListBox PrefDecoderBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected ListBox SeekTweakBox = new System.Web.UI.WebControls.ListBox();
        protected System.Web.UI.WebControls.RegularExpressionValidator SkipForwardRegExValidator;
        protected TextBox SkipBackwardText = new TextBox();
        protected TextBox SkipForwardText = new TextBox();
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.WebControls.RegularExpressionValidator SkipBackwardRegExValidator;

        protected System.Web.UI.WebControls.Button SubmitButton;
        protected System.Web.UI.WebControls.Button ResetButton;

        private readonly string SUCCESS_MSG = "The settings have been successfully saved.";
        private readonly string FAILURE_MSG = "The settings were not saved (see below).";

        /// <summary>
        /// On a postback the old message is cleared because the click handlers run after Load and
        /// set their own.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e) {
            if (!this.IsPostBack)
                InitPageObjects();
            else
                ClearMessage();
        }

        protected void ResetButton_Click(object Sender, EventArgs e) {
            InitPageObjects();
        }

        /// <summary>
        /// IsValid reflects the required-field and regular-expression validators on the two skip
        /// text boxes.
        /// </summary>
        protected void SubmitButton_Click(object Sender, EventArgs e) {
            if (this.Page.IsValid) {
                SaveSettings();
                if (MessageLabel.Text != FAILURE_MSG) // SaveSettings could not save and has said so
                    SetSuccessMessage();
            }
            else
                SetFailureMessage();
        }

        /// <summary>
        /// Value is reused for every read. A failed read of one property skips only that control.
        /// </summary>
        private void InitPageObjects() {
            PVSConfigSingleton pConfig = new PVSConfigSingleton();
            String Value = null;

            try {
                pConfig.GetProperty("Decoder", ref Value);

                // The list is built only while it is empty, so a repeat call such as Reset does
                // not append the decoders again while items remain.
                if (PrefDecoderBox.Items.Count == 0)
                {
                    string decodersXml = null;
                    // The collection arrives as serialized text, is deserialized into a props
                    // collection and is then walked by index.
                    pConfig.GetPropertyBagCollection ("Decoders", ref decodersXml);
                    SSPropsCollection coll = new SSPropsCollectionClass ();
                    coll.Deserialize (decodersXml);
                    UInt32 count;
                    coll.GetCount (out count);

                    for (UInt32 i = 0; i < count; i++)
                    {
                        SSProps p;
                        coll.ItemByIndex(i, out p);

                        if (p != null)
                        {
                            string guidSource;
                            try {
                                // An entry without a readable Guid property is skipped entirely.
                                p.GetProperty("Guid", out guidSource);
                            }
                            catch {continue;}
                            string guidString;
                            // Strips the braces, which are added back when the registry path is
                            // built below.
                            guidString = guidSource.Trim("{}".ToCharArray());
                            // A decoder with any other GUID is listed only if its CLSID key exists
                            // under HKLM\Software\Classes. One equal to Guid.Empty's string form
                            // is listed without that check.
                            if (guidString != Guid.Empty.ToString ())
                            {
                                string keyPath;
                                keyPath = "Software\\Classes\\CLSID\\{" + guidString + "}";
                                RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath);
                                if (key == null)
                                    continue;
                                key.Close();
                            }
                            try
                            {
                                string filterName;
                                p.GetProperty("Filter Name", out filterName);
                                // Display text and value are both the filter name, and that name
                                // is what SaveSettings stores as "Decoder".
                                ListItem li = new ListItem(filterName, filterName);
                                PrefDecoderBox.Items.Add(li);
                            }
                            catch {};
                        }
                    }
                }
                SetSelectedByValue(PrefDecoderBox, Value);
            }
            catch {
            }

            // Unlike the decoder list, this list is cleared and rebuilt on every call.
            PopulateDeinterlaceMode();

            try {
                pConfig.GetProperty("DeinterlaceMode", ref Value);
                // Matched by text because SaveSettings stores SelectedItem.Text for this setting.
                SetSelectedByText(DeinterlaceModeBox, Value);
            }
            catch {
            }

            try {
                pConfig.GetProperty("UseVMR9", ref Value);
                SetSelectedByValue(lbRenderer, Value);
            } catch {
            }

            try {
                pConfig.GetProperty("ChannelChangeLatency", ref Value);
                // Normalizes the value to two invariant decimals so it matches the item values:
                // "0.5" becomes "0.50". A non-number throws and leaves the selection unchanged.
                double d = Convert.ToDouble(Value, NumberFormatInfo.InvariantInfo);
                SetSelectedByValue(ChannelLatencyBox, d.ToString("F2", NumberFormatInfo.InvariantInfo));
            } catch {
            }

            try {
                pConfig.GetProperty("SkipForward", ref Value);
                SkipForwardText.Text = Value;
            } catch {
            }

            try {
                pConfig.GetProperty("SkipBack", ref Value);
                SkipBackwardText.Text = Value;
            } catch {
            }
            try {
                pConfig.GetProperty("SeekTweak", ref Value);
                // Integer division truncates: "3500" shows as 3, and saving then writes 3000.
                int i = int.Parse(Value);
                i=i/1000;
                SetSelectedByValue(this.SeekTweakBox, i.ToString());
            } catch {
            }
        }

        /// <summary>
        /// Each item's text comes from the shared table and its value is the numeric mode that the
        /// helper maps the text to.
        /// </summary>
        private void PopulateDeinterlaceMode() {
            try {
                DeinterlaceModeBox.Items.Clear();
                for (int i = 0; i < WebAdminHelper.DeinterlaceStrings.Length; i++) {
                    string deinterlaceModeString = WebAdminHelper.DeinterlaceStrings[i];
                    int deinterlaceModeValue = (int) WebAdminHelper.GetDeinterlaceModeFromString (deinterlaceModeString);

                    ListItem li = new ListItem(deinterlaceModeString, deinterlaceModeValue.ToString());
                    DeinterlaceModeBox.Items.Add(li);
                }
            }
            catch {
            }
        }

        /// <summary>
        /// A single try covers all writes, so an exception midway leaves the earlier properties
        /// saved and the later ones unchanged. No selection in lbRenderer (empty value for
        /// int.Parse) or in DeinterlaceModeBox (null SelectedItem) throws, and that is reported as
        /// failure.
        /// </summary>
        private void SaveSettings() {
            try {
                PVSConfigSingleton pConfig = new PVSConfigSingleton();
                pConfig.SetProperty("Decoder", PrefDecoderBox.SelectedValue);
                pConfig.SetProperty("DeinterlaceMode", DeinterlaceModeBox.SelectedItem.Text);
                pConfig.SetPropertyFromBOOL("UseVMR9", int.Parse (lbRenderer.SelectedValue));
                pConfig.SetProperty ("ChannelChangeLatency", ChannelLatencyBox.SelectedValue);
                pConfig.SetProperty("SkipForward", SkipForwardText.Text);
                pConfig.SetProperty("SkipBack", SkipBackwardText.Text);
                // Converts back to stored units: selected "3" is written as "3000".
                int value = int.Parse(SeekTweakBox.SelectedValue);
                value = value*1000;
                pConfig.SetProperty("SeekTweak", value.ToString());

                SetSuccessMessage();
            }
            catch {
                SetFailureMessage();
            }
        }

        private void SetSuccessMessage() {
            MessagePanel.Visible = true;
            MessageLabel.Text = SUCCESS_MSG;
            MessageLabel.ForeColor = Color.White;
            MessageLabel.Font.Size = FontUnit.Medium;
        }

        private void SetFailureMessage() {
            MessagePanel.Visible = true;
            MessageLabel.Text = FAILURE_MSG;
            MessageLabel.ForeColor = Color.Yellow;
            MessageLabel.Font.Size = FontUnit.Small;
        }

        /// <summary>
        /// Emptying the text keeps SubmitButton_Click from seeing a stale FAILURE_MSG.
        /// </summary>
        private void ClearMessage() {
            MessagePanel.Visible = false;
            MessageLabel.Text = "";
        }

        /// <summary>
        /// Page_Load is wired before the base initialization, which receives the header to show for
        /// this page.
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
