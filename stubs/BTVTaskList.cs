// Stand-in for the BeyondTV service's task list processor (BTVTaskListProcessorServiceLib,
// BTVTaskListProcessorLib, BTVTaskLib): the transcoding queue. Submitted task lists (ShowSqueeze and
// Smart Chapters), with their properties, state and times, and the ShowSqueeze time window are stored
// in the data folder; starting, stopping, waiting, resetting and deleting change the stored state.
// The transcoding itself is a renderer and is not run here: a started task stays running.
using System;
using PVSCOMBaseLib;
using RalnoVia.BeyondTV;

namespace BTVTaskLib
{
    public enum SSTASK_STATE
    {
        SSTASK_WAITING = 0,
        SSTASK_RUNNING = 1,
        SSTASK_SUCCESS = 2,
        SSTASK_FAILURE = 3,
        SSTASK_ABORTED = 4
    }
}

namespace BTVTaskListProcessorLib
{
    // One task list as the processor hands it out: GUID, File, Task, State, Status, TimeCreated,
    // StartTime, EndTime (FILETIME) and Props (the submitted properties' XML).
    public class SSTaskListClass
    {
        SSProps _props = new SSPropsClass();

        string Get(string name) { string v; _props.GetProperty(name, out v); return v; }

        public void put_XML(string xml) { _props.Deserialize(xml); }
        public void GetCurrentFileAndTask(out string file, out string task) { file = Get("File"); task = Get("Task"); }
        public void GetStatusString(out string status) { status = Get("Status"); }
        public void GetGUID(out Guid guid) { guid = new Guid(Get("GUID")); }
        public void GetTimeCreated(out ulong time) { time = Convert.ToUInt64(Get("TimeCreated")); }
        public void GetStartTime(out ulong time) { time = Convert.ToUInt64(Get("StartTime")); }
        public void GetEndTime(out ulong time) { time = Convert.ToUInt64(Get("EndTime")); }
        public void GetState(out BTVTaskLib.SSTASK_STATE state) { state = (BTVTaskLib.SSTASK_STATE)Convert.ToInt32(Get("State")); }
    }
}

namespace BTVTaskListProcessorServiceLib
{
    public class SSTaskListProcessorSingletonClass
    {
        const string Tasks = "tasklists.xml", Window = "tasklist-window.xml";

        static SSPropsCollection Load() { return SSPropsCollection.Load(Tasks); }

        static void Save(SSPropsCollection c) { c.Save(Tasks); }

        static string Now() { return DateTime.Now.ToFileTime().ToString(); }

        static void Submit(string xml, string task, string fileProperty)
        {
            SSProps props = new SSPropsClass(), list = new SSPropsClass();
            props.Deserialize(xml);
            string file;
            props.GetProperty(fileProperty, out file);
            list.SetProperty("GUID", Guid.NewGuid().ToString());
            list.SetProperty("File", file);
            list.SetProperty("Task", task);
            list.SetProperty("State", ((int)BTVTaskLib.SSTASK_STATE.SSTASK_WAITING).ToString());
            list.SetProperty("Status", "");
            list.SetProperty("TimeCreated", Now());
            list.SetProperty("StartTime", "0");
            list.SetProperty("EndTime", "0");
            list.SetProperty("Props", xml);
            SSPropsCollection c = Load();
            c.Insert(list);
            Save(c);
        }

        public void SubmitChapterList(string xml) { Submit(xml, "Smart Chapters", "FilePathIn"); }
        public void SubmitRecompress(string xml) { Submit(xml, "ShowSqueeze", "FullName"); }

        public void IsTranscoding(ref int transcoding)
        {
            transcoding = 0;
            foreach (SSProps p in Load().items)
                if (p.Has("State", ((int)BTVTaskLib.SSTASK_STATE.SSTASK_RUNNING).ToString())) transcoding++;
        }

        static SSProps LoadWindow()
        {
            SSProps w = new SSPropsClass();
            string xml = Store.Read(Window);
            if (xml != null) w.Deserialize(xml);
            return w;
        }

        static void SaveWindow(SSProps w) { string xml; w.Serialize(out xml); Store.Write(Window, xml); }

        public void GetEnableTimeConstraint(ref int enabled) { enabled = LoadWindow().Has("Enabled", "1") ? 1 : 0; }

        public void SetEnableTimeConstraint(int enabled)
        {
            SSProps w = LoadWindow();
            w.SetProperty("Enabled", enabled != 0 ? "1" : "0");
            SaveWindow(w);
        }

        // The window's ends as SSTime props; midnight to midnight while none was set.
        public void GetTimeConstraint(ref string start, ref string end)
        {
            SSProps w = LoadWindow();
            start = Prop(w, "Start") ?? Midnight();
            end = Prop(w, "End") ?? Midnight();
        }

        static string Prop(SSProps p, string name) { string v = null; try { p.GetProperty(name, out v); } catch (ArgumentException) { } return v; }

        static string Midnight()
        {
            SSProps time = new SSPropsClass();
            time.SetProperty("Hour", "0");
            time.SetProperty("Minute", "0");
            string xml;
            time.Serialize(out xml);
            return xml;
        }

        public void SetTimeConstraint(string start, string end)
        {
            SSProps w = LoadWindow();
            w.SetProperty("Start", start);
            w.SetProperty("End", end);
            SaveWindow(w);
        }

        public void GetCount(ref uint count) { Load().GetCount(out count); }

        public void ItemByIndex(uint index, ref string xml)
        {
            SSProps p;
            Load().ItemByIndex(index, out p);
            p.Serialize(out xml);
        }

        public void ItemByID(Guid id, ref string xml)
        {
            SSProps p;
            Load().ItemByProperty("GUID", id.ToString(), out p);
            p.Serialize(out xml);
        }

        public void Remove(Guid id) { Change(id, -1, null); }

        public void Reset(Guid id) { Change(id, (int)BTVTaskLib.SSTASK_STATE.SSTASK_WAITING, "Reset"); }
        public void Run(Guid id) { Change(id, (int)BTVTaskLib.SSTASK_STATE.SSTASK_RUNNING, "StartTime"); }
        public void Halt(Guid id) { Change(id, (int)BTVTaskLib.SSTASK_STATE.SSTASK_ABORTED, "EndTime"); }
        public void Wait(Guid id) { Change(id, (int)BTVTaskLib.SSTASK_STATE.SSTASK_WAITING, null); }

        // Sets the task's state (-1 deletes it) and stamps the named time now; "Reset" clears the
        // times and status. A task that is not in the list is an error.
        static void Change(Guid id, int state, string time)
        {
            SSPropsCollection c = Load();
            SSProps p;
            c.ItemByProperty("GUID", id.ToString(), out p);
            if (state < 0) c.DeleteByProperty("GUID", id.ToString());
            else p.SetProperty("State", state.ToString());
            if (time == "Reset") { p.SetProperty("StartTime", "0"); p.SetProperty("EndTime", "0"); p.SetProperty("Status", ""); }
            else if (time != null) p.SetProperty(time, Now());
            Save(c);
        }
    }
}
