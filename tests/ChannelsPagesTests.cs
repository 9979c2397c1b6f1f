/*
 * Drives the channel, video source, quality, tuner licence and product key pages through a
 * signed-in Browser on the shared Site fixture. Each result is checked twice: in the returned
 * HTML, and in the stored configuration read back through PVSConfigSingletonClass. The constructor
 * points BTV_DATA at the site's data directory before any config call. The helpers seed a user
 * lineup through a full XML round trip via GetUserLineups and SetUserLineups, then find it again
 * by guid. The source test restores the saved device XML in a finally block; lineups added by the
 * helper stay stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PVSCOMBaseLib;
using PVSConfigServiceLib;
using Xunit;

namespace BeyondTV.Tests
{
    // Channels, video sources, qualities, tuner licence and product key pages, through the running site.
    [Collection("site")]
    public class ChannelsPagesTests
    {
        readonly Site _site;
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own config
        /// object; the assertions depend on it seeing what the pages stored.
        /// </summary>
        readonly PVSConfigSingletonClass _config = new PVSConfigSingletonClass();

        public ChannelsPagesTests(Site site)
        {
            _site = site;
            // Environment variables are process-wide, so this also holds for every other test
            // running in the same process.
            Environment.SetEnvironmentVariable("BTV_DATA", site.DataDir);
        }

        /// <summary>
        /// Each call deserializes a fresh snapshot of all user lineups, so a lookup made after a
        /// page post sees what that post stored.
        /// </summary>
        PVSLineupCollection2 Lineups()
        {
            string xml = null;
            _config.GetUserLineups(ref xml);
            var lineups = new PVSLineupCollection2Class();
            lineups.Deserialize(xml);
            return lineups;
        }

        // Stores a user lineup of its own with channels named S<n>; returns its guid.
        string AddLineup(string name, params int[] channels)
        {
            var lineups = Lineups();
            var lineup = new PVSChannelCollection2Class();
            // xml stays unassigned here and is filled later by Serialize through its out
            // parameter.
            string guid = Guid.NewGuid().ToString(), xml;
            lineup.SetProperty("Guid", guid);
            lineup.SetProperty("Name", name);
            // The page-created lineup in LineupIsCreatedAndDeleted is expected to carry this same
            // value.
            lineup.SetProperty("DalmeRenLineup", "False");
            foreach (int n in channels)
            {
                var channel = new SSPropsClass();
                channel.SetProperty("TMSChannel", n.ToString());
                // The name is derived from the number, so for example channel 1 is named S1, as
                // ChannelRangeIsAddedAndABadRangeAddsNothing asserts.
                channel.SetProperty("StationName", "S" + n);
                channel.SetProperty("StationCallsign", "");
                channel.SetProperty("Display", "TRUE");
                lineup.Insert(channel);
            }
            // The whole collection, including the lineups that already existed, is serialized and
            // written back, so the new lineup is stored alongside them.
            lineups.Insert(lineup);
            lineups.Serialize(out xml);
            _config.SetUserLineups(xml);
            return guid;
        }

        PVSChannelCollection2 Lineup(string guid)
        {
            PVSChannelCollection2 lineup = null;
            // When no lineup has this guid, the deletion test expects this call to throw
            // ArgumentException; a malformed guid string would fail earlier, in the Guid
            // constructor.
            Lineups().ItemByID(new Guid(guid), ref lineup);
            return lineup;
        }

        static string Property(SSProps props, string name) { string v; props.GetProperty(name, out v); return v; }

        [Fact]
        public void ChannelEditIsSavedAndShownAgain()
        {
            // Range(2, 101) yields channels 2 through 102, so the later jump to the range "102 -
            // 102" has a last channel to land on.
            string guid = AddLineup("Edit lineup", Enumerable.Range(2, 101).ToArray());
            var b = new Browser(_site).SignIn();
            b.Get("/SetupChannels.aspx?mode=edit&guid=" + guid);
            // Row fields are addressed by position: _0 is the first stored channel, as the item-0
            // read at the end of the test confirms.
            b.Post(new Dictionary<string, string> { ["TextBoxName"] = "Renamed lineup", ["stationname_0"] = "News One",
                ["callsign_0"] = "NEWS", ["hide_1"] = "on", ["SaveAndExit"] = "Save & Exit" });
            Assert.EndsWith("/Settings.aspx", b.Url);

            string html = b.Get("/SetupChannels.aspx?mode=edit&guid=" + guid);
            Assert.Contains("value=\"Renamed lineup\"", html);
            // Either attribute order is accepted, because the page may render value before or
            // after name.
            Assert.Matches("name=\"stationname_0\"[^>]*value=\"News One\"|value=\"News One\"[^>]*name=\"stationname_0\"", html);
            Assert.Contains("value=\"NEWS\"", html);
            Assert.Matches("<input[^>]*name=\"hide_1\"[^>]*checked", html);
            // Only row 1 was ticked, so row 0 must come back unhidden.
            Assert.DoesNotMatch("<input[^>]*name=\"hide_0\"[^>]*checked", html);

            // Jumping to the next range keeps the edits of this one.
            b.Post(new Dictionary<string, string> { ["stationname_0"] = "Jumped", ["ChannelRangeBox"] = "102 - 102" }, "ChannelRangeBox");
            Assert.Contains("<td>102</td>", b.Html);
            SSProps first = null;
            // Reading item 0 from the stored configuration proves the range jump wrote the pending
            // edit, not just kept it in the form.
            Lineup(guid).ItemByIndex(0, ref first);
            Assert.Equal("Jumped", Property(first, "StationName"));
        }

        [Fact]
        public void ChannelRangeIsAddedAndABadRangeAddsNothing()
        {
            // The markup in the name checks that the page HTML-encodes the lineup name.
            string guid = AddLineup("Range <i>lineup</i>", 1);
            var b = new Browser(_site).SignIn();
            Assert.Contains("Range &lt;i&gt;lineup&lt;/i&gt;", b.Get("/AddChannels.aspx?guid=" + guid));

            string html = b.Post(new Dictionary<string, string> { ["ChannelMin"] = "3", ["ChannelMax"] = "x", ["AddRange"] = "Add Channels" });
            Assert.Contains("The last channel must be a number.", html);
            // count is passed by ref, and GetCount replaces its value.
            uint count = 0;
            Lineup(guid).GetCount(ref count);
            // The rejected range left the single channel 1 stored by AddLineup untouched.
            Assert.Equal(1u, count);

            // The range 1 to 3 overlaps channel 1, which already exists; the count ends at 3
            // rather than 4, and item 0 keeps its name S1, so the existing channel is neither
            // duplicated nor overwritten.
            b.Post(new Dictionary<string, string> { ["ChannelMin"] = "1", ["ChannelMax"] = "3", ["AddRange"] = "Add Channels" });
            Assert.Contains("/SetupChannels.aspx?mode=edit&guid=" + guid, b.Url);
            Assert.Contains("<td>3</td>", b.Html);
            var lineup = Lineup(guid);
            lineup.GetCount(ref count);
            Assert.Equal(3u, count);
            SSProps first = null;
            lineup.ItemByIndex(0, ref first);
            Assert.Equal("S1", Property(first, "StationName"));
        }

        [Fact]
        public void LineupIsCreatedAndDeleted()
        {
            var b = new Browser(_site).SignIn();
            b.Get("/SetupChannels.aspx");
            b.Post(new Dictionary<string, string> { ["CreateNew"] = "Create New Lineup" });
            // The create post lands on the edit page, and the new lineup's guid is taken from its
            // query string.
            string guid = Regex.Match(b.Url, "guid=([0-9a-f-]+)").Groups[1].Value;
            Assert.Contains("value=\"New Lineup\"", b.Html);
            string dalmeRen = null;
            Lineup(guid).GetProperty("DalmeRenLineup", ref dalmeRen);
            Assert.Equal("False", dalmeRen);

            b.Post(new Dictionary<string, string> { ["Delete"] = "Delete Lineup" });
            // After deletion the result page no longer mentions the guid anywhere.
            Assert.DoesNotContain(guid, b.Html);
            Assert.Throws<ArgumentException>(() => Lineup(guid));
        }

        [Fact]
        public void SourceIsDisabledAndMovedDown()
        {
            string saved = null, xml;
            // The current devices are saved so that the finally block can put them back.
            _config.GetDevices(ref saved);
            // The collection starts empty rather than deserialized from saved, so the site sees
            // only these two sources during the test.
            var devices = new SSPropsCollectionClass();
            // The ampersand and markup in the first name check the HTML encoding asserted further
            // down.
            foreach (string name in new[] { "Source A & <i>1</i>", "Source B" })
            {
                var d = new SSPropsClass();
                d.SetProperty("Guid", Guid.NewGuid().ToString());
                d.SetProperty("Name", name);
                d.SetProperty("Enabled", "True");
                devices.Insert(d);
            }
            devices.Serialize(out xml);
            _config.SetDevices(xml);
            try
            {
                var b = new Browser(_site).SignIn();
                b.Get("/SetupVideoSources.aspx");
                // Index 0 is Source A, the first inserted device; once disabled, its button offers
                // Enable.
                b.Post(new Dictionary<string, string> { ["btnEnable_0"] = "Disable" });
                Assert.Matches("name=\"btnEnable_0\" value=\"Enable\"", b.Html);
                Assert.Contains("#ffffff\" class=\"body\"><b>&nbsp;Source A &amp; &lt;i&gt;1&lt;/i&gt;", b.Html);

                // Moving row 0 down puts Source B ahead of Source A in the page.
                string html = b.Post(new Dictionary<string, string> { ["btnMoveDown_0"] = "Down" });
                Assert.True(html.IndexOf("Source B") < html.IndexOf("Source A"));
                Assert.DoesNotContain("have not been applied", html);

                // The stored sources file is read directly, which proves that both the new order
                // and Enabled=False were written, not only rendered.
                string sources = RalnoVia.BeyondTV.Store.Read("sources.xml");
                Assert.True(sources.IndexOf("Source B") < sources.IndexOf("Source A"));
                Assert.Contains("<p n=\"Enabled\">False</p>", sources);
            }
            finally { _config.SetDevices(saved); }
        }

        [Fact]
        public void QualityProfileIsDeleted()
        {
            // The same xml variable carries the profile XML both in and out.
            string xml = null, guid = Guid.NewGuid().ToString();
            _config.GetProfiles(ref xml);
            var profiles = new SSPropsCollectionClass();
            profiles.Deserialize(xml);
            var p = new SSPropsClass();
            p.SetProperty("Guid", guid);
            p.SetProperty("Name", "Throwaway <b>quality</b>");
            p.SetProperty("Type", "QUALITY_TYPE_STREAMING");
            p.SetProperty("AudioBitrate", "64000");
            p.SetProperty("VideoBitrate", "300000");
            profiles.Insert(p);
            profiles.Serialize(out xml);
            // The second argument to SetProfiles is 1 here, while LibraryPagesTests passes 0.
            _config.SetProfiles(xml, 1);

            var b = new Browser(_site).SignIn();
            Assert.Contains("Throwaway &lt;b&gt;quality&lt;/b&gt;", b.Get("/SetupQualities.aspx"));
            // Deletion is triggered by a plain GET carrying action and guid in the query.
            string html = b.Get("/SetupQualities.aspx?action=delete&guid=" + guid);
            Assert.DoesNotContain("Throwaway", html);
            // The list page still renders after the delete, just without the removed profile.
            Assert.Contains("Windows Media Qualities", html);
            _config.GetProfiles(ref xml);
            // The deleted profile's guid no longer appears anywhere in the stored profile XML.
            Assert.DoesNotContain(guid, xml);
        }

        [Fact]
        public void TunerLicenceIsRefused()
        {
            var b = new Browser(_site).SignIn();
            // A freshly loaded page shows no validation error.
            Assert.DoesNotContain("not valid", b.Get("/TunerLicense.aspx"));
            string html = b.Post(new Dictionary<string, string> { ["LicenseBox"] = "TUNER-0000-1111", ["Save"] = "Save" });
            Assert.Contains("The tuner license you entered is not valid.", html);
            Assert.Contains("Tuner 2", html);
            Assert.DoesNotContain("Tuner 3", html);
            // total starts at 1, so the assertion of 0 proves that the call wrote the value.
            uint total = 1;
            ((IPVSFeatureManager)_config).GetTotalExtendedLicenses(BTVExtendedLicenseType.BTV_EXTENDED_TUNER_CARD_LICENSE, ref total);
            Assert.Equal(0u, total);
        }

        [Fact]
        public void ProductKeyIsRefused()
        {
            var b = new Browser(_site).SignIn();
            b.Get("/RegisterKey.aspx");
            var fields = new Dictionary<string, string> { ["SubmitButton"] = "Register" };
            // Fills ProductKey1Text to ProductKey6Text with AB121 to AB126.
            for (int i = 1; i <= 6; i++) fields["ProductKey" + i + "Text"] = "AB12" + i;
            Assert.Contains("Beyond TV registration failed. Please make sure you have a valid Product Key.", b.Post(fields));
            string status = null;
            ((IPVSFeatureManager)_config).GetFeature("Status", ref status);
            // The refused key leaves the stored Status feature unchanged at Trial.
            Assert.Equal("Trial", status);
        }
    }
}
