/*
 * Drives the recording pages of the running site with a signed-in Browser, and checks the results
 * directly through the configuration and scheduler services. The constructor makes sure the user
 * has a lineup with channels 4 and 7, since the pages list those channels. AddJob stores manual
 * jobs straight through the scheduler so pages have something to show. Dispose deletes the jobs
 * file after each test. The static helpers pull button names and option counts out of page HTML
 * with regular expressions. Tests that change configuration or sessions restore them in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PVSCOMBaseLib;
using PVSConfigServiceLib;
using PVSSchedulerLib;
using PVSSchedulerServiceLib;
using Xunit;

namespace BeyondTV.Tests
{
    // Recording jobs, record now, upcoming recordings, live TV, log and program guide pages, through the running site.
    [Collection("site")]
    public class RecordingsPagesTests : IDisposable
    {
        readonly Site _site;
        readonly PVSConfigSingletonClass _config = new PVSConfigSingletonClass();
        readonly PVSSchedulerSingletonClass _scheduler = new PVSSchedulerSingletonClass();

        public RecordingsPagesTests(Site site)
        {
            _site = site;
            Environment.SetEnvironmentVariable("BTV_DATA", site.DataDir);
            // The pages list the channels of the user's lineups: have one.
            string xml = null;
            // Only adds a lineup when the user has none; with a shared site, a lineup from an
            // earlier test or run is reused as is.
            _config.GetUserLineups(ref xml);
            var lineups = new PVSLineupCollection2Class();
            lineups.Deserialize(xml);
            lineups.GetCount(out uint count);
            if (count > 0) return;
            var lineup = new PVSChannelCollection2Class();
            lineup.SetProperty("Guid", Guid.NewGuid().ToString());
            lineup.SetProperty("Name", "Recordings lineup");
            // Marked as a lineup the user built, with only the two channels below.
            lineup.SetProperty("DalmeRenLineup", "False");
            foreach (int n in new[] { 4, 7 })
            {
                var channel = new SSPropsClass();
                channel.SetProperty("TMSChannel", n.ToString()); channel.SetProperty("StationName", "Station " + n);
                channel.SetProperty("StationCallsign", "ST" + n); channel.SetProperty("Display", "TRUE");
                lineup.Insert(channel);
            }
            lineups.Insert(lineup);
            // The new lineup is saved together with the deserialized collection, which was empty
            // at this point.
            lineups.Serialize(out xml);
            _config.SetUserLineups(xml);
        }

        // No job is left to start while other areas' tests expect the recorders idle.
        public void Dispose() { RalnoVia.BeyondTV.Store.Delete(System.IO.Path.Combine("scheduler", "jobs.xml")); }

        // Stores a manual job starting at start, 30 minutes long; returns its guid.
        string AddJob(string title, DateTime start, string repeat)
        {
            var job = new SSJobClass();
            string guid = Guid.NewGuid().ToString(), xml = null;
            // The start is split into fields. Duration is in ticks, so 30 minutes is
            // 18,000,000,000. The day of week is always "1", and the channel is always 4.
            var props = new Dictionary<string, string> { ["GUID"] = guid, ["Rules"] = "Manual", ["Title"] = title, ["DisplayTitle"] = title,
                ["ManualRepeat"] = repeat, ["TimeParameterYear"] = start.Year.ToString(), ["TimeParameterMonth"] = start.Month.ToString(),
                ["TimeParameterDay"] = start.Day.ToString(), ["TimeParameterDayOfWeek"] = "1", ["TimeParameterHour"] = start.Hour.ToString(),
                ["TimeParameterMinute"] = start.Minute.ToString(), ["TimeParameterSecond"] = "0", ["Duration"] = TimeSpan.FromMinutes(30).Ticks.ToString(),
                ["RequestedVideoDeviceGuid"] = "", ["UniqueChannelID"] = "", ["Channel"] = "4" };
            foreach (var p in props) job.SetProperty(p.Key, p.Value);
            job.Serialize(ref xml);
            _scheduler.AddRecordingJob(xml, 1);
            return guid;
        }

        static string Button(string html, string title, string text)
        {
            // Finds the name of the first button on the same line after a cell holding exactly the
            // title; the title is not escaped, so it is read as a regex pattern. It returns an
            // empty string when nothing matches.
            return Regex.Match(html, "<td>" + title + "</td>[^\n]*?name=\"([^\"]+)\" value=\"" + text + "\"").Groups[1].Value;
        }

        static int VideoSources(string html)
        {
            // Singleline lets the lazy match span lines up to the first closing select, so only
            // that list's options are counted.
            return Count(Regex.Match(html, "<select name=\"VideoSourceBox\".*?</select>", RegexOptions.Singleline).Value, "<option");
        }

        /// <summary>
        /// The text is escaped, so it is counted literally.
        /// </summary>
        static int Count(string html, string text) { return Regex.Matches(html, Regex.Escape(text)).Count; }

        static int Options(string html, string list)
        {
            return Count(Regex.Match(html, "<select name=\"" + list + "\".*?</select>", RegexOptions.Singleline).Value, "<option");
        }

        [Fact]
        public void ManualJobIsCreatedAndListed()
        {
            var b = new Browser(_site).SignIn();
            // a postback lists each tuner once, as the first page did
            int sources = VideoSources(b.Get("/EditJob.aspx?mode=new"));
            Assert.Equal(sources, VideoSources(b.Post(new Dictionary<string, string>(), "TargetStartMonthBox")));
            // a reset lists each choice once
            string page = b.Get("/EditJob.aspx?mode=new"), reset = b.Post(new Dictionary<string, string> { ["ResetButton"] = "Reset" });
            foreach (string list in new[] { "lbSmartSkip", "ShowSqueezeBox", "TargetStartYearBox", "ManualRepeatBox" })
                Assert.Equal(Options(page, list), Options(reset, list));
            string html = b.Post(new Dictionary<string, string> { ["TitleText"] = "Created Show", ["SubmitButton"] = "Save" });
            // A successful save moves the browser to the recordings list.
            Assert.EndsWith("/SetupRecordings.aspx", b.Url);
            Assert.Matches("<td>Created Show</td><td>Once</td>", html);
        }

        [Fact]
        public void EditedJobIsSavedAndShown()
        {
            string guid = AddJob("Edit Me", DateTime.Now.AddDays(2), "Once");
            var b = new Browser(_site).SignIn();
            Assert.Contains("value=\"Edit Me\"", b.Get("/EditJob.aspx?mode=edit&job=" + guid));
            string html = b.Post(new Dictionary<string, string> { ["TitleText"] = "Edited Show", ["DescriptionText"] = "Playoff game", ["ManualRepeatBox"] = "Daily", ["SubmitButton"] = "Save" });
            Assert.Contains("The settings have been successfully saved.", html);
            Assert.Matches("<td>Edited Show</td><td>Daily</td>", b.Get("/SetupRecordings.aspx"));
            // saved again as the page shows it, the description is still what was typed
            b.Get("/EditJob.aspx?mode=edit&job=" + guid);
            b.Post(new Dictionary<string, string> { ["SubmitButton"] = "Save" });
            string jobs = null;
            _scheduler.GetJobs(ref jobs);
            Assert.Contains("<p n=\"Description\">Playoff game</p>", jobs);
            // a save that fails says so; a stored title with markup is shown as it reads
            Assert.Contains("The settings were not saved.", b.Post(new Dictionary<string, string> { ["ChannelBox"] = null, ["SubmitButton"] = "Save" }));
            string other = AddJob("Tom & <b>Jerry</b>", DateTime.Now.AddDays(2), "Once");
            // The markup in the stored title is HTML-encoded on the edit page.
            Assert.Contains(">Tom &amp; &lt;b&gt;Jerry&lt;/b&gt;</span>", b.Get("/EditJob.aspx?mode=edit&job=" + other));
        }

        [Fact]
        public void DeletedJobLeavesTheList()
        {
            AddJob("Delete Me", DateTime.Now.AddDays(3), "Once");
            AddJob("Keep <b>Me</b> & Co", DateTime.Now.AddDays(3), "Once");
            var b = new Browser(_site).SignIn();
            // The button name is read from the row of "Delete Me", so only that job is deleted.
            string button = Button(b.Get("/SetupRecordings.aspx"), "Delete Me", "Delete this Job");
            string html = b.Post(new Dictionary<string, string> { [button] = "Delete this Job" });
            Assert.DoesNotContain("<td>Delete Me</td>", html);
            Assert.Contains("<td>Keep &lt;b&gt;Me&lt;/b&gt; &amp; Co</td>", html);
        }

        [Fact]
        public void RecordNowWarnsOfAConflictOnTheSameSourceAndSubmitsAnyway()
        {
            var b = new Browser(_site).SignIn();
            // Takes the value of an option directly followed by the closing select tag, the last
            // choice of the first such list.
            string source = Regex.Match(b.Get("/RecordNow.aspx"), "<option[^>]*value=\"([^\"]+)\">[^<]*</option>\\s*</select>").Groups[1].Value;
            // Posting the source box as event target lets the page react to the source change
            // before the title is submitted.
            b.Post(new Dictionary<string, string> { ["SourceBox"] = source }, "SourceBox");
            b.Post(new Dictionary<string, string> { ["TitleBox"] = "Now Show", ["Submit"] = "Record" });
            Assert.EndsWith("/SetupRecordings.aspx", b.Url);
            b.Get("/RecordNow.aspx");
            b.Post(new Dictionary<string, string> { ["SourceBox"] = source }, "SourceBox");
            string html = b.Post(new Dictionary<string, string> { ["TitleBox"] = "Now Show", ["Submit"] = "Record" });
            // The second recording on the same source at the same time brings up the warning
            // panel.
            Assert.Contains("id=\"WarningPanel\"", html);
            html = b.Post(new Dictionary<string, string> { ["SubmitAnyway"] = "Record anyway" });
            Assert.EndsWith("/SetupRecordings.aspx", b.Url);
            // Both recordings are listed after the forced submit.
            Assert.Equal(2, Count(html, "<td>Now Show</td>"));
        }

        [Fact]
        public void UpcomingRecordingsAreListedAndOneIsDeleted()
        {
            AddJob("Daily Show", DateTime.Now.AddHours(1), "Daily");
            AddJob("News & <b>Weather</b>", DateTime.Now.AddDays(2), "Once");
            var b = new Browser(_site).SignIn();
            string html = b.Get("/SetupRecordings.aspx?display=ur");
            // A daily job starting in an hour shows seven upcoming rows, one per day in the list.
            Assert.Equal(7, Count(html, "<td>Daily Show</td>"));
            Assert.Contains("<td>News &amp; &lt;b&gt;Weather&lt;/b&gt;</td>", html);
            html = b.Post(new Dictionary<string, string> { [Button(html, "Daily Show", "Delete this episode")] = "Delete this episode" });
            Assert.EndsWith("/SetupRecordings.aspx?display=ur", b.Url);
            // Deleting one episode leaves six rows; the job itself stays.
            Assert.Equal(6, Count(html, "<td>Daily Show</td>"));
        }

        [Fact]
        public void CurrentRecordingsAreStopped()
        {
            // Started a minute ago and 30 minutes long, so the job is recording now and the stop
            // button shows.
            AddJob("Running Show", DateTime.Now.AddMinutes(-1), "Once");
            var b = new Browser(_site).SignIn();
            Assert.Matches("name=\"StopRecordings\" value=\"Stop recordings\" id", b.Get("/SetupRecordings.aspx"));
            string html = b.Post(new Dictionary<string, string> { ["StopRecordings"] = "Stop recordings" });
            Assert.Contains("The recording was stopped successfully.", html);
            string active = null;
            _scheduler.GetActiveRecordings(ref active);
            Assert.DoesNotContain("Running Show", active);
        }

        [Fact]
        public void LiveTVSessionChangesChannelAndIsKeptAlive()
        {
            string streaming = null, lineup = null, channel = null;
            // The old setting is saved so finally can put it back whatever happens.
            _config.GetProperty("MPEGStreamingEnabled", ref streaming);
            _config.SetProperty("MPEGStreamingEnabled", "1");
            try
            {
                _config.GetUnifiedLineup(ref lineup);
                var channels = new PVSChannelCollection2Class();
                channels.Deserialize(lineup);
                SSProps second = null;
                // Index 1 is the second channel of the unified lineup.
                channels.ItemByIndex(1, ref second);
                second.GetProperty("UniqueChannelID", out string id);

                var b = new Browser(_site).SignIn();
                // The session guid is taken from the page's hidden box and used in the mode
                // requests that follow.
                string session = Regex.Match(b.Get("/LiveTV.aspx"), "value=\"([^\"]+)\" name=\"SessionGuidBox\"").Groups[1].Value;
                b.Get("/LiveTV.aspx?mode=SetChannel&SessionGuid=" + session + "&channel=" + id);
                b.Get("/LiveTV.aspx?mode=KeepAlive&SessionGuid=" + session);
                Assert.Contains("value=\"" + session + "\" name=\"SessionGuidBox\"", b.Get("/LiveTV.aspx?mode=Existing&guid=" + session));
                // posted back, the page keeps its session and lists each channel once
                int listed = Options(b.Html, "ChannelList");
                string html = b.Post(new Dictionary<string, string>());
                Assert.Contains("value=\"" + session + "\" name=\"SessionGuidBox\"", html);
                Assert.Equal(listed, Options(html, "ChannelList"));
                _scheduler.GetChannel(new Guid(session), ref channel);
                // The scheduler confirms the session was switched to the chosen channel.
                Assert.Equal(id, channel);
                b.Get("/LiveTV.aspx?mode=KeepAlive&SessionGuid=" + Guid.NewGuid());
                // A keep-alive for an unknown session sends the browser to the join page.
                Assert.EndsWith("/JoinSession.aspx", b.Url);
            }
            finally
            {
                _config.SetProperty("MPEGStreamingEnabled", streaming);
                RalnoVia.BeyondTV.Store.Delete(System.IO.Path.Combine("scheduler", "sessions.xml")); // the viewer has left
            }
        }

        [Fact]
        public void LogShowsTheLoggedMessages()
        {
            _config.LogError(4, 1, "Tuner <3> lost its signal");
            // The logged message is HTML-encoded on the log page and ends with a line break.
            Assert.Contains("Tuner &lt;3&gt; lost its signal<br>", new Browser(_site).SignIn().Get("/Log.aspx"));
        }

        [Fact]
        public void ProgramGuideFramesTheConfiguredListings()
        {
            string listings = null;
            _config.GetProperty("TVListings", ref listings);
            _config.SetProperty("TVListings", "http://127.0.0.1:18080/Guide.html");
            // The configured address is framed as given; the setting is restored afterwards.
            try { Assert.Contains("<iframe src=\"http://127.0.0.1:18080/Guide.html\"", new Browser(_site).SignIn().Get("/ProgramGuide.aspx")); }
            finally { _config.SetProperty("TVListings", listings); }
        }

        [Fact]
        public void ZeroLengthRecordNowSchedulesNothing()
        {
            var b = new Browser(_site).SignIn();
            b.Get("/RecordNow.aspx");
            b.Post(new Dictionary<string, string> { ["TitleBox"] = "Zero Show", ["LengthMinuteBox"] = "0", ["Submit"] = "Record" });
            // A zero length keeps the browser on the record-now page, and no job is stored.
            Assert.EndsWith("/RecordNow.aspx", b.Url);
            string jobs = null;
            _scheduler.GetJobs(ref jobs);
            Assert.DoesNotContain("Zero Show", jobs);
            // with no channel chosen the page says so and schedules nothing
            Assert.Contains("no channel is selected", b.Post(new Dictionary<string, string> { ["TitleBox"] = "No Channel Show", ["LengthMinuteBox"] = "30", ["ChannelBox"] = null, ["Submit"] = "Record" }));
            _scheduler.GetJobs(ref jobs);
            Assert.DoesNotContain("No Channel Show", jobs);
        }
    }
}
