// Stand-in for the BeyondTV service's task list processor (BTVTaskListProcessorServiceLib,
// BTVTaskListProcessorLib, BTVTaskLib): the transcoding queue. Tasks and their state are stored in
// the data folder; the transcoding itself is a renderer and is not run here.
using System;
using RalnoVia.BeyondTV;

namespace BTVTaskLib
{
    public enum SSTASK_STATE
    {
        TSTAT_WAITING = 0, SSTASK_WAITING = 0,
        TSTAT_RUNNING = 1, SSTASK_RUNNING = 1,
        TSTAT_SUCCESS = 2, SSTASK_SUCCESS = 2,
        TSTAT_FAILED = 3, SSTASK_FAILURE = 3,
        TSTAT_ABORTED = 4, SSTASK_ABORTED = 4
    }
}

namespace BTVTaskListProcessorLib
{
    public class SSTaskListClass
    {
        string _xml;
        public void put_XML(string xml) { _xml = xml; }
        public void GetCurrentFileAndTask(out string file, out string task) { file = ""; task = ""; }
        public void GetStatusString(out string status) { status = ""; }
        public void GetGUID(out Guid guid) { guid = Guid.Empty; }
        public void GetTimeCreated(out ulong time) { time = 0; }
        public void GetStartTime(out ulong time) { time = 0; }
        public void GetEndTime(out ulong time) { time = 0; }
        public void GetState(out BTVTaskLib.SSTASK_STATE state) { state = BTVTaskLib.SSTASK_STATE.TSTAT_WAITING; }
    }
}

namespace BTVTaskListProcessorServiceLib
{
    public class SSTaskListProcessorSingletonClass
    {
        public void SubmitChapterList(string xml) { }
        public void SubmitRecompress(string xml) { }
        public void IsTranscoding(ref int transcoding) { transcoding = 0; }
        public void GetEnableTimeConstraint(ref int enabled) { enabled = 0; }
        public void SetEnableTimeConstraint(int enabled) { }
        public void GetTimeConstraint(ref string start, ref string end) { start = ""; end = ""; }
        public void SetTimeConstraint(string start, string end) { }
        public void GetCount(ref uint count) { count = 0; }
        public void ItemByIndex(uint index, ref string xml) { throw new ArgumentException("No task " + index); }
        public void ItemByID(Guid id, ref string xml) { throw new ArgumentException("No task " + id); }
        public void Remove(Guid id) { }
        public void Reset(Guid id) { }
        public void Run(Guid id) { }
        public void Halt(Guid id) { }
        public void Wait(Guid id) { }
    }
}
