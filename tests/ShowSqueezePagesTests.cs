/*
 * Tests the ShowSqueeze and Smart Chapters pages by reading the task-list processor directly.
 * Queue submits a task without the pages, and Queued loads every queued task list by index. File,
 * State, and Submitted pull a list's file, state, and the properties the page sent. Show writes a
 * file into a new folder and adds that folder to the library, so the pages can open it by path.
 * Features needing an upgrade are checked by the redirect to Default.aspx or the failure message,
 * and by nothing being queued.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using BTVTaskLib;
using BTVTaskListProcessorLib;
using BTVTaskListProcessorServiceLib;
using Xunit;

namespace BeyondTV.Tests
{
    // ShowSqueeze and Smart Chapters pages with the trial's features (both upgrades are off).
    [Collection("site")]
    public class ShowSqueezePagesTests
    {
        readonly Site _site;
        readonly SSTaskListProcessorSingletonClass _tasks = new SSTaskListProcessorSingletonClass();

        public ShowSqueezePagesTests(Site site)
        {
            _site = site;
            Environment.SetEnvironmentVariable("BTV_DATA", site.DataDir);
        }

        // The task lists in the queue, last submitted last.
        List<SSTaskListClass> Queued()
        {
            var lists = new List<SSTaskListClass>();
            uint count = 0;
            // The count is read once and items are fetched for indexes 0 through count-1; an empty
            // queue gives an empty list.
            _tasks.GetCount(ref count);
            for (uint i = 0; i < count; i++)
            {
                string xml = null;
                _tasks.ItemByIndex(i, ref xml);
                var list = new SSTaskListClass();
                list.put_XML(xml);
                lists.Add(list);
            }
            return lists;
        }

        /// <summary>
        /// Only the file is kept; the current task name is discarded.
        /// </summary>
        static string File(SSTaskListClass list) { string file, task; list.GetCurrentFileAndTask(out file, out task); return file; }
        static SSTASK_STATE State(SSTaskListClass list) { SSTASK_STATE state; list.GetState(out state); return state; }

        // The property name that the page submitted with the task list last queued for file.
        string Submitted(string file, string name)
        {
            string value = null;
            uint count = 0;
            _tasks.GetCount(ref count);
            // Each item's outer properties hold File and a serialized "Props" bag with what was
            // submitted, which is deserialized a second time.
            for (uint i = 0; i < count; i++)
            {
                string xml = null, props;
                _tasks.ItemByIndex(i, ref xml);
                var list = new PVSCOMBaseLib.SSPropsClass();
                list.Deserialize(xml);
                list.GetProperty("Props", out props);
                var submitted = new PVSCOMBaseLib.SSPropsClass();
                submitted.Deserialize(props);
                // Each later match overwrites value, so the last queued list for the file decides;
                // with no match the result is null.
                if (list.Has("File", file)) submitted.GetProperty(name, out value);
            }
            return value;
        }

        // Queues a ShowSqueeze task for file straight at the task list; returns its id.
        Guid Queue(string file)
        {
            var props = new PVSCOMBaseLib.SSPropsClass();
            props.SetProperty("FullName", file);
            string xml;
            props.Serialize(out xml);
            // The file is submitted under FullName in a serialized property bag.
            _tasks.SubmitRecompress(xml);
            Guid id;
            // FindLast picks the newest list when the same path was queued before. If no list
            // carries the file, FindLast gives null and GetGUID throws.
            Queued().FindLast(l => File(l) == file).GetGUID(out id);
            return id;
        }

        // A show file in a new library folder.
        static string Show(string name)
        {
            // Each call gets its own folder, and the file holds its own name as content.
            string dir = Run.TempDir(), file = Path.Combine(dir, name);
            System.IO.File.WriteAllText(file, name);
            new RalnoVia.BeyondTV.Library.LibraryManagerSingleton().AddFolder(dir, false, true, "", false);
            return file;
        }

        /// <summary>
        /// A one-field form naming the button that was pressed and its value.
        /// </summary>
        static Dictionary<string, string> Click(string button, string value) { return new Dictionary<string, string> { { button, value } }; }

        [Fact]
        public void TheQueueNeedsTheShowSqueezeUpgrade()
        {
            // The task is queued directly, so only the page's upgrade check is tested.
            Queue("/recordings/queue-list.mpg");
            var b = new Browser(_site).SignIn();
            string html = b.Get("/ShowSqueeze.aspx");
            // The page sends the browser to Default.aspx without listing the queued file.
            Assert.EndsWith("/Default.aspx", b.Url);
            Assert.DoesNotContain("queue-list.mpg", html);
        }

        [Fact]
        public void QueueAShowSqueezeWithTheDefaults()
        {
            string show = Show("Nova & Co - Squeeze.mpg");
            var b = new Browser(_site).SignIn();
            // The page shows "Nova & Co" from the file name, with the ampersand encoded as &amp;.
            Assert.Contains(">Nova &amp; Co<", b.Get("/ShowSqueezeGen.aspx?show=" + HttpUtility.UrlEncode(show)));
            Assert.Contains("The Show Squeeze Job has been added successfully.", b.Post(Click("SubmitButton", "Squeeze")));
            var list = Queued().FindLast(l => File(l) == show);
            // A newly queued squeeze starts out waiting.
            Assert.Equal(SSTASK_STATE.SSTASK_WAITING, State(list));
        }

        [Fact]
        public void QueueAShowSqueezeWithChosenSettings()
        {
            string show = Show("Nova - Chosen.mpg");
            var b = new Browser(_site).SignIn();
            b.Get("/ShowSqueezeGen.aspx?show=" + HttpUtility.UrlEncode(show));
            // Each post changes one control and passes that control's name as the second argument,
            // so each change is applied before the next.
            b.Post(new Dictionary<string, string> { { "lbShowOptions", "1" } }, "lbShowOptions");
            // a format chosen and then the override undone: the shown default is used
            b.Post(new Dictionary<string, string> { { "checkFormatOverride", "on" } }, "checkFormatOverride");
            b.Post(new Dictionary<string, string> { { "lbFileFormat", "1" } }, "lbFileFormat");
            b.Post(new Dictionary<string, string> { { "checkFormatOverride", null } }, "checkFormatOverride");
            Assert.Contains("The Show Squeeze Job has been added successfully.", b.Post(Click("SubmitButton", "Squeeze")));
            // The page sent Windows Media as the format, not the choice made before the override
            // was undone.
            Assert.Equal("Windows Media", Submitted(show, "FileFormat"));
        }

        [Fact]
        public void OverridingTheQualityWithNoneToChooseQueuesNothing()
        {
            string show = Show("Nova - No Quality.mpg");
            var config = new PVSConfigServiceLib.PVSConfigSingletonClass();
            string profiles = null;
            // The current profiles are saved so the finally can put them back.
            config.GetProfiles(ref profiles);
            var b = new Browser(_site).SignIn();
            try
            {
                // Profiles are empty only while the page loads, so the page is rendered with no
                // quality to choose and later posts work from that page.
                config.SetProfiles("<collection></collection>", 0);
                b.Get("/ShowSqueezeGen.aspx?show=" + HttpUtility.UrlEncode(show));
            }
            finally { config.SetProfiles(profiles, 0); }
            b.Post(new Dictionary<string, string> { { "lbShowOptions", "1" } }, "lbShowOptions");
            b.Post(new Dictionary<string, string> { { "checkWMVOverride", "on" } }, "checkWMVOverride");
            // Overriding the quality with nothing to choose makes the job fail, and no list for
            // the show is queued.
            Assert.Contains("The Show Squeeze Job was not added successfully.", b.Post(Click("SubmitButton", "Squeeze")));
            Assert.Null(Queued().Find(l => File(l) == show));
        }

        [Fact]
        public void ViewATaskStartItAndDeleteIt()
        {
            // The ampersand in the path checks that the actions page HTML-encodes it.
            Guid id = Queue("/recordings/Tom & Jerry.mpg");
            var b = new Browser(_site).SignIn();
            string html = b.Get("/ShowSqueezeActions.aspx?id=" + id);
            Assert.Contains("/recordings/Tom &amp; Jerry.mpg", html);
            Assert.Contains(">WAITING<", html);

            html = b.Post(Click("StartButton", "Start"));
            Assert.Contains("The job has been started.", html);
            Assert.Contains(">RUNNING<", html);
            Assert.Contains("<li>Created at:", html);
            // Starting from the page changes the task's state in the processor, not just the page
            // text.
            Assert.Equal(SSTASK_STATE.SSTASK_RUNNING, State(Queued().Find(l => File(l) == "/recordings/Tom & Jerry.mpg")));

            b.Post(Click("DeleteButton", "Delete"));
            // Delete removes the list from the processor's queue.
            Assert.Null(Queued().Find(l => File(l) == "/recordings/Tom & Jerry.mpg"));
        }

        [Fact]
        public void StartingATaskDeletedMeanwhileFails()
        {
            Guid id = Queue("/recordings/stale.mpg");
            var b = new Browser(_site).SignIn();
            b.Get("/ShowSqueezeActions.aspx?id=" + id);
            // The task is removed after the page loaded it, so Start acts on an id that no longer
            // exists.
            _tasks.Remove(id);
            Assert.Contains("The job could not be started.", b.Post(Click("StartButton", "Start")));
        }

        [Fact]
        public void SetTheTimeWindow()
        {
            var b = new Browser(_site).SignIn();
            b.Get("/ShowSqueezeConstraints.aspx");
            // The enable box is posted alone first, as its own postback, before the times and
            // Save.
            b.Post(new Dictionary<string, string> { { "EnableConstraintsBox", "1" } }, "EnableConstraintsBox");
            // The assertions below show the times are minutes after midnight: 60 reads back as
            // 1:00 AM and 360 as 6:00 AM.
            string html = b.Post(new Dictionary<string, string> { { "StartTimeBox", "60" }, { "EndTimeBox", "360" }, { "SubmitButton", "Save" } });
            Assert.Contains("The settings have been successfully saved.", html);

            int enabled = 0;
            string start = null, end = null;
            _tasks.GetEnableTimeConstraint(ref enabled);
            _tasks.GetTimeConstraint(ref start, ref end);
            Assert.Equal(1, enabled);
            // The stored constraints are turned back into clock text with the site's own helper,
            // so both sides use the same format.
            Assert.Equal("1:00 AM", RalnoVia.BeyondTV.WebAdmin.WebAdminHelper.SSTimePropsToString(start));
            Assert.Equal("6:00 AM", RalnoVia.BeyondTV.WebAdmin.WebAdminHelper.SSTimePropsToString(end));
        }

        [Fact]
        public void TheShowSqueezeDefaultsNeedTheUpgrade()
        {
            var b = new Browser(_site).SignIn();
            b.Get("/SetupShowSqueeze.aspx");
            Assert.EndsWith("/Default.aspx", b.Url);
        }

        [Fact]
        public void SmartChaptersNeedTheUpgrade()
        {
            string show = Show("Nova & Co - Chapters.mpg");
            var b = new Browser(_site).SignIn();
            Assert.Contains(">Nova &amp; Co<", b.Get("/SmartChapterGen.aspx?show=" + HttpUtility.UrlEncode(show)));
            // Without the upgrade the job is refused and no list for the show is queued.
            Assert.Contains("The Smart Chapter Job was not added successfully.", b.Post(Click("SubmitButton", "Create")));
            Assert.Null(Queued().Find(l => File(l) == show));
        }
    }
}
