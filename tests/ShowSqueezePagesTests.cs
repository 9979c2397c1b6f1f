using System;
using System.Collections.Generic;
using BTVTaskListProcessorServiceLib;
using Xunit;

namespace BeyondTV.Tests
{
    // ShowSqueeze and Smart Chapters pages with the trial's features (both upgrades are off).
    [Collection("site")]
    public class ShowSqueezePagesTests
    {
        readonly Site _site;
        public ShowSqueezePagesTests(Site site)
        {
            _site = site;
            Environment.SetEnvironmentVariable("BTV_DATA", site.DataDir);
        }

        // Queues a ShowSqueeze task for file straight at the task list; returns its id.
        static Guid Queue(string file)
        {
            var props = new PVSCOMBaseLib.SSPropsClass();
            props.SetProperty("FullName", file);
            string xml, task = null;
            props.Serialize(out xml);
            var tasks = new SSTaskListProcessorSingletonClass();
            tasks.SubmitRecompress(xml);
            uint count = 0;
            tasks.GetCount(ref count);
            tasks.ItemByIndex(count - 1, ref task);
            return TaskList(task).Item2;
        }

        static Tuple<BTVTaskLib.SSTASK_STATE, Guid> TaskList(string xml)
        {
            var list = new BTVTaskListProcessorLib.SSTaskListClass();
            list.put_XML(xml);
            BTVTaskLib.SSTASK_STATE state;
            Guid id;
            list.GetState(out state);
            list.GetGUID(out id);
            return Tuple.Create(state, id);
        }

        [Fact]
        public void TheQueueNeedsTheShowSqueezeUpgrade()
        {
            Queue("/recordings/queue-list.mpg");
            var b = new Browser(_site).SignIn();
            string html = b.Get("/ShowSqueeze.aspx");
            Assert.EndsWith("/Default.aspx", b.Url);
            Assert.DoesNotContain("queue-list.mpg", html);
        }

        [Fact]
        public void ViewATaskStartItAndDeleteIt()
        {
            Guid id = Queue("/recordings/actions.mpg");
            var b = new Browser(_site).SignIn();
            string html = b.Get("/ShowSqueezeActions.aspx?id=" + id);
            Assert.Contains("/recordings/actions.mpg", html);
            Assert.Contains(">WAITING<", html);
            Assert.Contains("Created at:", html);

            html = b.Post(new Dictionary<string, string> { { "StartButton", "Start" } });
            Assert.Contains("The job has been started.", html);
            Assert.Contains(">RUNNING<", html);
            string xml = null;
            new SSTaskListProcessorSingletonClass().ItemByID(id, ref xml);
            Assert.Equal(BTVTaskLib.SSTASK_STATE.SSTASK_RUNNING, TaskList(xml).Item1);

            b.Post(new Dictionary<string, string> { { "DeleteButton", "Delete" } });
            Assert.Throws<ArgumentException>(() => new SSTaskListProcessorSingletonClass().ItemByID(id, ref xml));
        }

        [Fact]
        public void StartingATaskDeletedMeanwhileFails()
        {
            Guid id = Queue("/recordings/stale.mpg");
            var b = new Browser(_site).SignIn();
            b.Get("/ShowSqueezeActions.aspx?id=" + id);
            new SSTaskListProcessorSingletonClass().Remove(id);
            string html = b.Post(new Dictionary<string, string> { { "StartButton", "Start" } });
            Assert.Contains("The job could not be started.", html);
        }

        [Fact]
        public void SetTheTimeWindow()
        {
            var b = new Browser(_site).SignIn();
            b.Get("/ShowSqueezeConstraints.aspx");
            b.Post(new Dictionary<string, string> { { "EnableConstraintsBox", "1" } }, "EnableConstraintsBox");
            string html = b.Post(new Dictionary<string, string> { { "StartTimeBox", "60" }, { "EndTimeBox", "360" }, { "SubmitButton", "Save" } });
            Assert.Contains("The settings have been successfully saved.", html);

            var tasks = new SSTaskListProcessorSingletonClass();
            int enabled = 0;
            string start = null, end = null;
            tasks.GetEnableTimeConstraint(ref enabled);
            tasks.GetTimeConstraint(ref start, ref end);
            Assert.Equal(1, enabled);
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
    }
}
