/*
 * Checks each settings page against the config class, which the constructor points at the shared
 * site's data folder through BTV_DATA. A test seeds a value through config, checks the signed-in
 * page shows it, posts a Save, and reads both the page and config back. It then posts invalid
 * input to check the refusal message and that the stored value is kept. Selected reads a select's
 * chosen option, Save builds the form fields, and Stored reads config directly, bypassing the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PVSConfigServiceLib;
using Xunit;

namespace BeyondTV.Tests
{
    // The settings pages: each shows the stored values, keeps a changed value, and refuses what its code checks.
    [Collection("site")]
    public class SettingsPagesTests
    {
        readonly Site _site;
        readonly PVSConfigSingletonClass _config = new PVSConfigSingletonClass();
        public SettingsPagesTests(Site site) { _site = site; Environment.SetEnvironmentVariable("BTV_DATA", site.DataDir); }

        static string Selected(string html, string name)
        {
            // Scans lazily from the name attribute to the first option marked selected, without
            // crossing a </select>. A select with no selected option therefore gives null instead
            // of matching a later select. Singleline lets dot match newlines. The match needs
            // selected to come before value, as in <option selected="selected" value="1">, which
            // yields "1".
            var m = Regex.Match(html, "name=\"" + name + "\"(?:(?!</select>).)*?<option selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : null;
        }

        static Dictionary<string, string> Save(params string[] nameValues)
        {
            var f = new Dictionary<string, string> { { "SubmitButton", "Save" } };
            // Arguments are read as name, value pairs, so an odd count indexes past the end and
            // throws. A later pair replaces an earlier one with the same name, and a null value is
            // kept as null.
            for (int i = 0; i < nameValues.Length; i += 2) f[nameValues[i]] = nameValues[i + 1];
            return f;
        }

        string Stored(string name) { string v = null; _config.GetProperty(name, ref v); return v; }

        [Fact]
        public void WebServerKeepsThePortAndRefusesAPortBeyondTVUses()
        {
            _config.SetProperty("HTTPAdminPort", "8201");
            var b = new Browser(_site).SignIn();
            Assert.Contains("value=\"8201\" name=\"HTTPAdminPortText\"", b.Get("/SetupWebServer.aspx"));
            // The port forwarder choice is posted along with the port, so both are checked on the
            // reload.
            Assert.Contains("successfully saved", b.Post(Save("HTTPAdminPortText", "8202", "PortForwarderBox", "TRUE")));
            string html = b.Get("/SetupWebServer.aspx");
            Assert.Contains("value=\"8202\"", html);
            Assert.Equal("TRUE", Selected(html, "PortForwarderBox"));
            Assert.Contains("being used internally by Beyond TV", b.Post(Save("HTTPAdminPortText", "8131")));
            // Three refused forms: a non-digit, a number above 65535, and an empty field.
            foreach (string port in new[] { "80a", "70000", "" })
                Assert.Contains("must be a whole number from 1 to 65535", b.Post(Save("HTTPAdminPortText", port)));
            // After the refusals, the stored value is still the last accepted one, 8202.
            Assert.Equal("8202", Stored("HTTPAdminPort"));
        }

        [Fact]
        public void MiscKeepsItsSettingsAndTheStartupShortcut()
        {
            _config.SetProperty("Command", "archive-old");
            var b = new Browser(_site).SignIn();
            string html = b.Get("/SetupMisc.aspx");
            Assert.Contains("value=\"archive-old\"", html);
            Assert.Contains("UPnP Media Server is not currently running.", html);
            // Turning StartupInterface on makes the page warn about the taskbar menu even though
            // the save goes through.
            Assert.Contains("must be restarted for the taskbar menu",
                b.Post(Save("WebAdminBox", "1", "ArchiveCommandText", "archive-new", "StartupInterface", "1")));
            html = b.Get("/SetupMisc.aspx");
            Assert.Contains("value=\"archive-new\"", html);
            Assert.Equal("1", Selected(html, "WebAdminBox"));
            Assert.Equal("1", Selected(html, "StartupInterface"));

            // a folder where the startup shortcut goes: the save fails and says so
            string shortcut = System.IO.Path.Combine(_site.DataDir, "Startup", "Beyond TV.lnk");
            // Removes the shortcut the previous save made, so a folder can take its path and block
            // the next write.
            System.IO.File.Delete(shortcut);
            System.IO.Directory.CreateDirectory(shortcut);
            // The finally removes the folder, so later saves can write the shortcut again.
            try { Assert.Contains("were not saved", b.Post(Save("WebAdminBox", "0", "StartupInterface", "1"))); }
            finally { System.IO.Directory.Delete(shortcut); }
        }

        [Fact]
        public void PlayerListsInstalledDecodersKeepsItsSettingsAndRefusesANonNumericSkip()
        {
            _config.SetProperty("SkipBack", "12");
            var b = new Browser(_site).SignIn();
            string html = b.Get("/SetupPlayer.aspx");
            Assert.Contains("value=\"12\" name=\"SkipBackwardText\"", html);
            Assert.Contains("Any installed MPEG-2 decoder", html);
            Assert.DoesNotContain("Microsoft DTV-DVD Video Decoder", html);
            Assert.Contains("successfully saved", b.Post(Save("SkipForwardText", "45", "lbRenderer", "0")));
            html = b.Get("/SetupPlayer.aspx");
            Assert.Contains("value=\"45\" name=\"SkipForwardText\"", html);
            Assert.Equal("0", Selected(html, "lbRenderer"));
            // "4x" is not a number, so nothing is saved and SkipForward stays at 45.
            Assert.Contains("were not saved", b.Post(Save("SkipForwardText", "4x")));
            Assert.Equal("45", Stored("SkipForward"));
            // no deinterlace mode selected: the save fails and says so
            Assert.Contains("were not saved", b.Post(Save("SkipForwardText", "45", "DeinterlaceModeBox", null)));
        }

        [Fact]
        public void InterfaceKeepsTheStartScreenAndResolution()
        {
            _config.SetProperty("ScreenSaver", "15");
            var b = new Browser(_site).SignIn();
            Assert.Equal("15", Selected(b.Get("/SetupInterface.aspx"), "ScreenSaverBox"));
            Assert.Contains("successfully saved", b.Post(Save("StartScreenBox", "5", "TrueFSResBox", "2")));
            string html = b.Get("/SetupInterface.aspx");
            Assert.Equal("5", Selected(html, "StartScreenBox"));
            // the monitor's modes: "2" is 1280x720
            Assert.Equal("1280x720", Stored("width") + "x" + Stored("height"));
            Assert.Equal("2", Selected(html, "TrueFSResBox"));
        }

        [Fact]
        public void TimeShiftingIsOffInTheTrial()
        {
            // The trial shows the disabled panel in place of the buffer size field.
            string html = new Browser(_site).SignIn().Get("/SetupTimeShifting.aspx");
            Assert.Contains("id=\"TimeshiftDisabledPanel\"", html);
            Assert.DoesNotContain("TimeshiftBufferSizeText", html);
        }

        [Fact]
        public void StreamingServerKeepsItsSettingsAndRefusesANonNumericPort()
        {
            _config.SetProperty("FileStreamingPort", "8301");
            var b = new Browser(_site).SignIn();
            Assert.Contains("value=\"8301\"", b.Get("/SetupStreamingServer.aspx"));
            // The profile id is posted as given; the reload checks it is selected and that its 488
            // kbps label appears.
            Assert.Contains("successfully saved", b.Post(Save("StreamingQualityBox", "0f3a9d14-7c2b-4e8a-b1f0-5d6e7a8b0004", "TVStreamingListBox", "1")));
            string html = b.Get("/SetupStreamingServer.aspx");
            Assert.Equal("0f3a9d14-7c2b-4e8a-b1f0-5d6e7a8b0004", Selected(html, "StreamingQualityBox"));
            Assert.Contains("488 kbps", html);
            Assert.Equal("1", Selected(html, "TVStreamingListBox"));
            Assert.Contains("were not saved", b.Post(Save("LiveTVPortText", "80a")));
            // Only inequality is checked, because this test never sets the live TV port's starting
            // value.
            Assert.NotEqual("80a", Stored("TVStreamingPort"));

            // recording to Windows Media: the disabled quality box shows the WMV profile, which is not saved as the streaming one
            _config.SetProperty("FileFormatDefault", "Windows Media");
            try
            {
                // The page is loaded after the format change, so the Save below posts back the
                // page rendered for Windows Media.
                b.Get("/SetupStreamingServer.aspx");
                // Save() with no pairs posts only SubmitButton, leaving every field as the page
                // rendered it.
                Assert.Contains("successfully saved", b.Post(Save()));
                // The streaming profile is still the one saved earlier, not the WMV profile the
                // disabled box showed.
                Assert.Equal("0f3a9d14-7c2b-4e8a-b1f0-5d6e7a8b0004", Stored("StreamingProfileDefault"));
            }
            finally { _config.SetProperty("FileFormatDefault", "MPEG-2"); }

            // In SetupStreamingTV mode the page shows the enable prompt and leaves out the quality
            // box.
            html = b.Get("/SetupStreamingServer.aspx?mode=SetupStreamingTV");
            Assert.Contains("In order to view streaming TV, it must be enabled below.", html);
            Assert.DoesNotContain("StreamingQualityBox", html);
        }
    }
}
