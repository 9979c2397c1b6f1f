/*
 * Exercises the listings web service client against a separately started listings server, then the
 * guide update manager and the guide setup page that consume it. ListingsServer starts once per
 * test class as an xUnit class fixture, and its data folder is where uploads land. Each test
 * builds a fresh client through Web(), which points it at the shared site's data folder first.
 * Most tests open an account with NewAccount, because lineup, download and update calls need its
 * lineup id. The update tests then poll the guide status file with WaitForUpdate before reading
 * the rewritten guide files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;
using PVSConfigServiceLib;
using RalnoVia.BeyondTV;
using Xunit;

namespace BeyondTV.Tests
{
    // The listings service stand-in started the README way, on the port the shipped BaseURL and
    // TrialBaseURL settings name, with its own data folder.
    public class ListingsServer : StartedServer
    {
        /// <summary>
        /// Folder handed to the server through LISTINGS_DATA; tests read uploaded files back from
        /// it.
        /// </summary>
        public readonly string DataDir;

        /// <summary>
        /// Each fixture instance gets a fresh temporary folder, so no data carries over from an
        /// earlier run.
        /// </summary>
        public ListingsServer() : this(Run.TempDir()) { }

        ListingsServer(string dataDir)
            : base("stubs/listings/start", () => new WebClient().DownloadString("http://127.0.0.1:8135/IxteRex.asmx"), "LISTINGS_DATA", dataDir)
        {
            DataDir = dataDir;
        }
    }

    [Collection("site")]
    public class ListingsTests : IClassFixture<ListingsServer>
    {
        readonly Site _site;
        readonly ListingsServer _listings;
        public ListingsTests(Site site, ListingsServer listings) { _site = site; _listings = listings; }

        // The BeyondTV service's client of the listings service, with the site's settings.
        ISSWebServices Web()
        {
            // Set before the client is built, so the client reads the site's settings. The
            // variable is process-wide, so it also affects other code in the test run.
            Environment.SetEnvironmentVariable("BTV_DATA", _site.DataDir);
            return new DalmeRenServices();
        }

        /// <summary>
        /// Parses a reply string and returns its root element. Malformed XML throws, which fails
        /// the calling test.
        /// </summary>
        static XmlElement Xml(string xml) { var d = new XmlDocument(); d.LoadXml(xml); return d.DocumentElement; }

        /// <summary>
        /// Returns the text of every node the XPath selects, in document order. It returns an empty
        /// array when nothing matches.
        /// </summary>
        static string[] All(XmlNode node, string xpath) { return node.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText).ToArray(); }

        // A new trial account (the product key is bound to it) with one lineup; answers its id.
        int NewAccount(ISSWebServices web, string email, int tier)
        {
            // Every account uses the same zip code, headend and provider name, so only the e-mail
            // and the tier differ. A tier of 2 gives a lineup with more stations than tier 1, as
            // the setup test shows.
            web.CreateNewAccount("US", "10001", "c", "Metro Cable", "NY31519", "-", tier, email, "secret", out string xml);
            // The reply's first lineup id is the one later download and delete calls need. A reply
            // without it makes int.Parse throw.
            return int.Parse(Xml(xml).SelectSingleNode("lineup/@id").Value);
        }

        string Guide(string name) { return Path.Combine(_site.DataDir, "guide", name); }

        void WaitForUpdate()
        {
            // Polls at most 120 times at 500 ms, about a minute, while the status reads exactly
            // "Running". A missing status file throws at once instead of waiting.
            for (int i = 0; i < 120 && File.ReadAllText(Guide("status")) == "Running"; i++) Thread.Sleep(500);
            // Fails if the minute ran out while still running, or if the update ended in any state
            // other than one starting with "Done".
            Assert.StartsWith("Done", File.ReadAllText(Guide("status")));
        }

        [Fact]
        public void AccountAndLineupsAreSetUpFromTheProvidersOfAZipCode()
        {
            var web = Web();
            web.GetProviders("US", "10001", "c", out string xml);
            // Zip 10001 with provider type "c" has a single headend, unlike the empty type used in
            // the country test, which returns two.
            Assert.Equal(new[] { "NY31519" }, All(Xml(xml), "provider/@headend"));
            web.GetServiceTiers("US", "NY31519", "-", out xml);
            Assert.Equal(new[] { "Basic", "Standard" }, All(Xml(xml), "tier/@name"));
            web.GetLineup("US", "10001", "c", "NY31519", "-", "1", out xml);
            // Tier "1" of the headend lists two stations; compare the three stations in the tier-2
            // account's lineup below.
            Assert.Equal(new[] { "WABC", "WNBC" }, All(Xml(xml), "ss-station/ss-callsign"));

            int first = NewAccount(web, "setup@listings.example", 2);
            web.VerifyUniqueUser("setup@listings.example", out xml);
            // "false" shows the e-mail is taken once the account exists.
            Assert.Equal("false", Xml(xml).GetAttribute("unique"));
            web.AddNewLineup("US", "10001", "a", "Local", "NY10001", "-", 1, "setup@listings.example", out xml);
            string second = Xml(xml).SelectSingleNode("lineup/@id").Value;
            web.GetExistingLineupSettings(out xml);
            Assert.Equal(new[] { first.ToString(), second }, All(Xml(xml), "lineup/@id"));
            // The second lineup was added with provider type "a" and reads back with the source
            // "Antenna".
            Assert.Equal("Antenna", Xml(xml).SelectSingleNode("lineup[2]/@source").Value);

            web.DeleteLineup("setup@listings.example", int.Parse(second), out xml);
            web.GetExistingLineup(out xml);
            // After the antenna lineup is deleted, only the tier-2 cable lineup remains, and it
            // carries the extra station FLIX.
            Assert.Equal(new[] { "WABC", "WNBC", "FLIX" }, All(Xml(xml), "lineup/ss-station/ss-callsign"));
            web.VerifyAccount("setup@listings.example", out xml);
            Assert.Equal("true", Xml(xml).GetAttribute("verified"));
        }

        [Fact]
        public void AnUnknownCountryCodeIsAskedForAsUS()
        {
            var web = Web();
            web.GetProviders("Mexico", "10001", "", out string mexico);
            web.GetProviders("US", "10001", "", out string us);
            // An empty provider type returns both the cable and the antenna headends for the zip.
            Assert.Equal(new[] { "NY31519", "NY10001" }, All(Xml(mexico), "provider/@headend"));
            // The whole reply is compared, so "Mexico" must be answered exactly as "US" is.
            Assert.Equal(us, mexico);
        }

        [Fact]
        public void ProgramsAndSchedulesDownloadWholeOrWhatChangedSinceATime()
        {
            var web = Web();
            int lineup = NewAccount(web, "downloads@listings.example", 1);
            // The range covers one day, and since is a day earlier, so the diff calls report what
            // changed over that day.
            string day = "2007-11-06T00:00:00", next = "2007-11-07T00:00:00", since = "2007-11-05T00:00:00";

            web.PVSProgRecs_Get(day, next, lineup, out string xml);
            Assert.Equal(new[] { "SH0098760000", "EP0123450001", "EP0123450002" }, All(Xml(xml), "ss-progrec/ss-databasekey"));
            web.PVSSchedRecs_Get(day, next, lineup, out xml);
            Assert.Equal(new[] { "2007-11-06T18:00:00", "2007-11-06T20:00:00", "2007-11-06T20:00:00" }, All(Xml(xml), "ss-schedrec/ss-starttime"));
            // A full schedule record has seven fields. Its diff form below has 17, because it also
            // carries the action and program data.
            Assert.Equal(7, Xml(xml).SelectNodes("ss-schedrec[1]/*").Count);

            web.PVSProgRecs_Get_Diff(lineup, day, next, since, out xml);
            Assert.Equal(new[] { "A" }, All(Xml(xml), "ss-progrec/ss-diffaction"));
            web.PVSSchedRecs_Get_Diff(lineup, day, next, since, out xml);
            var changes = Xml(xml).SelectNodes("ss-schedrec").Cast<XmlElement>().Select(r => r["ss-databasekey"].InnerText + " " + r["ss-diffaction"].InnerText);
            // Against the earlier day, one episode was added and one show's airing was deleted.
            Assert.Equal(new[] { "EP0123450002 A", "SH0098760000 D" }, changes);
            Assert.Equal(17, Xml(xml).SelectNodes("ss-schedrec[1]/*").Count);
        }

        [Fact]
        public void RemotesAreListedDescribedAndAddedUnverified()
        {
            var web = Web();
            web.GetVerifiedRemoteNames(out string xml);
            // The verified list is only checked to contain this name, so other remotes may also be
            // listed.
            Assert.Contains("RalnoVia Firefly", All(Xml(xml), "remote/@name"));
            // The id comes back as a string through the out parameter and is parsed for the
            // lookup.
            web.InsertUnverifiedRemote("<remote name=\"Test Remote\"><button name=\"Power\" code=\"0C\" /></remote>", out string id);
            web.GetRemoteInfo(int.Parse(id), out xml);
            Assert.Equal("false", Xml(xml).GetAttribute("verified"));
            Assert.Equal("0C", Xml(xml).SelectSingleNode("button[@name='Power']/@code").Value);
            web.GetVerifiedRemoteNames(out xml);
            // An inserted remote stays out of the verified list until it is verified.
            Assert.DoesNotContain("Test Remote", All(Xml(xml), "remote/@name"));
        }

        [Fact]
        public void DxDiagIsUploadedAndTheClockAgrees()
        {
            var web = Web();
            web.UploadDxDiag(Convert.ToBase64String(Encoding.UTF8.GetBytes("DxDiag report")), out string xml);
            // The reply's "stored" attribute names the file the server wrote; its bytes must
            // decode back to the uploaded text.
            Assert.Equal("DxDiag report", File.ReadAllText(Path.Combine(_listings.DataDir, "dxdiag", Xml(xml).GetAttribute("stored"))));
            web.CheckClockSynchronization();
            string log = Path.Combine(_site.DataDir, "log.txt");
            // Passes when no log exists, or when the log has no clock warning.
            Assert.False(File.Exists(log) && File.ReadAllText(log).Contains("system clock"));
        }

        [Fact]
        public void AnUpdateThatIsNotCleanDownloadsWhatChangedSinceTheLastOne()
        {
            int lineup = NewAccount(Web(), "update@listings.example", 2);
            // Writing an earlier last-update time gives the diff update a starting point, one day
            // before the schedules.
            Store.Write("guide/lastupdate", "2007-11-05T00:00:00");
            // Reaches the update manager singleton over remoting on port 8134, not through the web
            // client.
            var update = (RalnoVia.BeyondTV.BTVGuideUpdateManagerSingleton)Activator.GetObject(typeof(RalnoVia.BeyondTV.BTVGuideUpdateManagerSingleton), "http://localhost:8134/BTVGuideUpdateManagerRemote.soap");
            // Cancelled first so the property change and start apply to a fresh run, not to one
            // already under way.
            update.CancelUpdate();
            update.SetProperty("UpdateType", "Diff");
            update.StartUpdate();
            WaitForUpdate();

            var schedules = new XmlDocument();
            schedules.Load(Guide("schedules-" + lineup + ".xml"));
            // 23 fields per record, as in the processor's diff-episode output, shows the download
            // was rewritten as a diff.
            Assert.Equal(23, schedules.SelectNodes("/ss-schedulerecords/ss-schedrec[1]/*").Count);
            Assert.Equal(new[] { "A", "D" }, All(schedules, "//ss-diffaction").Distinct().OrderBy(a => a).ToArray());
            // Every timeslot begins with the same channel identifier, because the account's
            // schedules here are all on one channel.
            Assert.All(All(schedules, "//ss-timeslot"), slot => Assert.StartsWith("0004000000010021", slot));
        }

        [Fact]
        public void SetupDalmeRenSavesGuideSettingsAndDownloadsTheGuideButRemoteRecordingsNeedAnUpgrade()
        {
            int lineup = NewAccount(Web(), "page@listings.example", 2);
            var b = new Browser(_site).SignIn();
            b.Get("/SetupDalmeRen.aspx");
            // The upgrade notice shows on the first load, before any form is posted.
            Assert.Contains("Upgrade Beyond TV to download remote recordings.", b.Html);

            // Auto updates are switched off and the personal guide box is sent as null. The saved
            // mode is then read back from the configuration service.
            b.Post(new Dictionary<string, string> { { "EnableAutoUpdatesBox", "0" }, { "PersonalGuideCheck", null }, { "SubmitButton", "Save" } });
            Assert.Contains("The settings have been successfully saved.", b.Html);
            string mode = null;
            new PVSConfigSingletonClass().GetProperty("DataUpdateMode", ref mode);
            Assert.Equal("0", mode);

            // An empty form posted with this link as the event target, as clicking the link would.
            b.Post(new Dictionary<string, string>(), "DLProgramGuideLink");
            Assert.Contains("Database download started.", b.Html);
            WaitForUpdate();
            var channels = new XmlDocument();
            channels.Load(Guide("lineup.xml"));
            // The lineup file becomes a ChannelCollection whose StationCallsign properties list
            // the tier-2 account's three stations.
            Assert.Equal(new[] { "WABC", "WNBC", "FLIX" }, All(channels, "/ChannelCollection/Channel/Property[Name='StationCallsign']/Value"));
            var programs = new XmlDocument();
            programs.Load(Guide("programs-" + lineup + ".xml"));
            // The genre of EP0123450002 is asserted as Drama, the genre carried by its series in
            // the download.
            Assert.Equal("Drama", programs.SelectSingleNode("//ss-progrec[ss-databasekey='EP0123450002']/ss-genre").InnerText);
            // Movies get the shared title "Movies", as in the processor tests.
            Assert.Equal("Movies", programs.SelectSingleNode("//ss-progrec[ss-databasekey='MV0000123400']/ss-title").InnerText);
            Assert.True(File.Exists(Guide("schedules-" + lineup + ".xml")));

            // The remote recordings link does not start anything; it sends the browser to the
            // learn-more page's RemoteRecordings section.
            Assert.Equal(RalnoVia.BeyondTV.WebAdmin.WebAdminHelper.LEARNMORE_URL + "#RemoteRecordings", RedirectOfClick("/SetupDalmeRen.aspx", "DLRemoteRecordingLink"));
        }

        // Clicks a link button of a page, signed in, and answers where the page sends the browser.
        string RedirectOfClick(string page, string linkButton)
        {
            // A new signed-in browser loads the page first, so the postback carries that page's
            // form state.
            var b = new Browser(_site).SignIn();
            b.Get(page);
            // Redirects are not followed, so the response's Location header can be read instead of
            // the next page.
            b.FollowRedirects = false;
            b.Post(new Dictionary<string, string>(), linkButton);
            return b.Location;
        }
    }
}
