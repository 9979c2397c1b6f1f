// Stand-in for the BeyondTV service's scheduler COM types (PVSSchedulerLib: jobs and recordings;
// PVSSchedulerServiceLib: the scheduler, dispatcher and live TV manager singleton). Jobs, blocked
// and active recordings and live TV sessions are stored in the data folder (scheduler/*.xml);
// upcoming recordings are computed from the stored manual jobs. The tuners, the recording itself and
// the live TV stream are devices and are not run here: a session keeps its channel as data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PVSCOMBaseLib;
using PVSConfigServiceLib;
using RalnoVia.BeyondTV;

namespace PVSSchedulerLib
{
    public interface SSJob
    {
        void GetProperty(string name, ref string value);
        void SetProperty(string name, string value);
        void Serialize(ref string xml);
        void GetGUID(ref Guid guid);
    }

    public interface ISSJob : SSJob { }

    public class SSJobClass : ISSJob
    {
        internal SSProps props = new SSPropsClass();

        public void GetProperty(string name, ref string value) { props.GetProperty(name, out value); }
        public void SetProperty(string name, string value) { props.SetProperty(name, value); }
        public void Serialize(ref string xml) { props.Serialize(out xml); }
        public void GetGUID(ref Guid guid) { string g; props.GetProperty("GUID", out g); guid = new Guid(g); }
    }

    public interface ISSJobCollection
    {
        void Deserialize(string xml);
        void GetCount(ref uint count);
        void ItemByIndex(uint index, ref SSJob job);
        void ItemByID(Guid id, ref SSJob job);
    }

    public class SSJobCollectionClass : ISSJobCollection
    {
        internal SSPropsCollection items = new SSPropsCollectionClass();

        public void Deserialize(string xml) { items.Deserialize(xml); }
        public void GetCount(ref uint count) { items.GetCount(out count); }

        static SSJob Wrap(SSProps p) { SSJobClass j = new SSJobClass(); j.props = p; return j; }

        public void ItemByIndex(uint index, ref SSJob job) { SSProps p; items.ItemByIndex(index, out p); job = Wrap(p); }

        // An unknown id leaves job null (the pages check for that).
        public void ItemByID(Guid id, ref SSJob job)
        {
            SSProps p;
            try { items.ItemByProperty("GUID", id.ToString(), out p); } catch (ArgumentException) { return; }
            job = Wrap(p);
        }
    }

    public interface SSRecording
    {
        void GetProperty(string name, ref string value);
    }

    public class SSRecordingClass : SSRecording
    {
        internal SSProps props = new SSPropsClass();
        public void GetProperty(string name, ref string value) { props.GetProperty(name, out value); }
    }

    public interface ISSRecordingCollection
    {
        void Deserialize(string xml);
        void Serialize(ref string xml);
        void GetCount(ref uint count);
        void ItemByIndex(uint index, ref SSRecording item);
        void ItemByID(Guid id, ref SSRecording item);
        void Insert(SSRecording item);
    }

    public interface SSRecordingCollection : ISSRecordingCollection { }

    public class SSRecordingCollectionClass : SSRecordingCollection
    {
        internal SSPropsCollection items = new SSPropsCollectionClass();

        static SSRecording Wrap(SSProps p) { SSRecordingClass r = new SSRecordingClass(); r.props = p; return r; }

        public void Deserialize(string xml) { items.Deserialize(xml); }
        public void Serialize(ref string xml) { items.Serialize(out xml); }
        public void GetCount(ref uint count) { items.GetCount(out count); }
        public void ItemByIndex(uint index, ref SSRecording item) { SSProps p; items.ItemByIndex(index, out p); item = Wrap(p); }

        public void ItemByID(Guid id, ref SSRecording item)
        {
            SSProps p;
            items.ItemByProperty("GUID", id.ToString(), out p);
            item = Wrap(p);
        }

        public void Insert(SSRecording item) { items.Insert(((SSRecordingClass)item).props); }
    }
}

namespace PVSSchedulerServiceLib
{
    public interface IPVSScheduler
    {
        void GetJobs(ref string xml);
        void AddRecordingJob(string jobXml, int notify);
        void EditRecordingJob(Guid id, string jobXml);
        void RemoveRecordingJob(Guid id);
        void GetUpcomingRecordings(ref string xml);
        void AddBlockedRecordings(string xml);
        void GetPotentialConflicts(string jobXml, ref string xml);
    }

    public interface IPVSDispatcher
    {
        void GetActiveRecordings(ref string xml);
        void SetSources(string xml);
    }

    public interface IPVSLiveTVManager
    {
        void GetSessions(ref string xml);
        void NewWebSession(ref Guid session);
        void ExistingWebSession(Guid existing, ref Guid session);
        void SetChannel(Guid session, string channel);
        void GetChannel(Guid session, ref string channel);
        void KeepAlive(Guid session);
        void IsRecording(Guid session, ref int recording);
    }

    public class PVSSchedulerSingletonClass : IPVSScheduler, IPVSDispatcher, IPVSLiveTVManager
    {
        static readonly string JobsFile = Path.Combine("scheduler", "jobs.xml"), BlockedFile = Path.Combine("scheduler", "blocked.xml"),
            ActiveFile = Path.Combine("scheduler", "active.xml"), SessionsFile = Path.Combine("scheduler", "sessions.xml");
        // How far ahead recordings are listed, and how long a live TV session lasts without a keep-alive.
        static readonly TimeSpan Ahead = TimeSpan.FromDays(7), SessionLife = TimeSpan.FromMinutes(2);
        static readonly object Sync = new object();

        static string Xml(SSPropsCollection c) { string xml; c.Serialize(out xml); return xml; }

        static string Get(SSProps p, string name) { return (string)p.values[name] ?? ""; }

        static SSProps Find(SSPropsCollection c, string name, string value)
        {
            foreach (SSProps p in c.items) if (p.Has(name, value)) return p;
            return null;
        }

        static DateTime Start(SSProps rec) { return DateTime.FromFileTime(long.Parse(Get(rec, "TargetStart"))); }

        static DateTime End(SSProps rec) { return Start(rec).AddTicks(long.Parse(Get(rec, "TargetDuration"))); }

        // The recordings of a manual job that overlap [from, to): its first start, then for a repeating
        // job the same time on each day its repeat names. EPG jobs follow guide data, not kept here.
        static List<SSProps> Recordings(SSProps job, DateTime from, DateTime to)
        {
            List<SSProps> list = new List<SSProps>();
            if (Get(job, "Rules") != "Manual") return list;
            DateTime first = new DateTime(int.Parse(Get(job, "TimeParameterYear")), int.Parse(Get(job, "TimeParameterMonth")),
                int.Parse(Get(job, "TimeParameterDay")), int.Parse(Get(job, "TimeParameterHour")),
                int.Parse(Get(job, "TimeParameterMinute")), int.Parse(Get(job, "TimeParameterSecond")));
            long duration = long.Parse(Get(job, "Duration"));
            string repeat = Get(job, "ManualRepeat");
            for (DateTime start = first; start < to; start = start.AddDays(1))
            {
                DayOfWeek day = start.DayOfWeek;
                if (repeat != "Daily" && repeat != "Weekdays" && repeat != "Weekly" && start != first) break;
                if (repeat == "Weekdays" && (day == DayOfWeek.Saturday || day == DayOfWeek.Sunday)) continue;
                if (repeat == "Weekly" && (int)day != int.Parse(Get(job, "TimeParameterDayOfWeek")) % 7) continue;
                if (start.AddTicks(duration) <= from) continue;
                SSProps rec = new SSPropsClass();
                foreach (string name in job.names) rec.SetProperty(name, Get(job, name));
                byte[] id = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Get(job, "GUID") + start.Ticks));
                rec.SetProperty("JobGUID", Get(job, "GUID"));
                rec.SetProperty("GUID", new Guid(id).ToString());
                rec.SetProperty("TargetStart", start.ToFileTime().ToString());
                rec.SetProperty("TargetDuration", duration.ToString());
                list.Add(rec);
            }
            return list;
        }

        // The recordings of all stored jobs overlapping [from, to) and not blocked, by start time.
        static List<SSProps> Scheduled(DateTime from, DateTime to)
        {
            SSPropsCollection blocked = SSPropsCollection.Load(BlockedFile);
            List<SSProps> all = new List<SSProps>();
            foreach (SSProps job in SSPropsCollection.Load(JobsFile).items)
                foreach (SSProps rec in Recordings(job, from, to))
                    if (Find(blocked, "GUID", Get(rec, "GUID")) == null) all.Add(rec);
            all.Sort(delegate(SSProps a, SSProps b) { return Start(a).CompareTo(Start(b)); });
            return all;
        }

        // The recorders take what is due now; the dispatcher keeps that as the active recordings.
        static SSPropsCollection Dispatch()
        {
            DateTime now = DateTime.Now;
            SSPropsCollection active = new SSPropsCollectionClass();
            foreach (SSProps rec in Scheduled(now, now.AddTicks(1))) active.Insert(rec);
            active.Save(ActiveFile);
            return active;
        }

        static SSProps ReadJob(string jobXml)
        {
            SSProps job = new SSPropsClass();
            job.Deserialize(jobXml);
            Recordings(job, DateTime.Now, DateTime.Now); // a job whose schedule does not parse is refused
            return job;
        }

        public void GetJobs(ref string xml) { lock (Sync) xml = Xml(SSPropsCollection.Load(JobsFile)); }

        public void AddRecordingJob(string jobXml, int notify)
        {
            SSProps job = ReadJob(jobXml);
            lock (Sync)
            {
                SSPropsCollection jobs = SSPropsCollection.Load(JobsFile);
                jobs.Insert(job);
                jobs.Save(JobsFile);
            }
        }

        public void EditRecordingJob(Guid id, string jobXml)
        {
            SSProps job = ReadJob(jobXml);
            lock (Sync)
            {
                SSPropsCollection jobs = SSPropsCollection.Load(JobsFile);
                int i = jobs.items.IndexOf(Find(jobs, "GUID", id.ToString()));
                if (i < 0) throw new ArgumentException("No job " + id);
                jobs.items[i] = job;
                jobs.Save(JobsFile);
            }
        }

        public void RemoveRecordingJob(Guid id)
        {
            lock (Sync)
            {
                SSPropsCollection jobs = SSPropsCollection.Load(JobsFile);
                jobs.DeleteByProperty("GUID", id.ToString());
                jobs.Save(JobsFile);
            }
        }

        public void GetUpcomingRecordings(ref string xml)
        {
            lock (Sync)
            {
                DateTime now = DateTime.Now;
                SSPropsCollection upcoming = new SSPropsCollectionClass();
                foreach (SSProps rec in Scheduled(now, now + Ahead)) if (Start(rec) > now) upcoming.Insert(rec);
                xml = Xml(upcoming);
            }
        }

        // Blocked recordings are not made (and stop if they are being made).
        public void AddBlockedRecordings(string xml)
        {
            SSPropsCollection add = new SSPropsCollectionClass();
            add.Deserialize(xml);
            lock (Sync)
            {
                SSPropsCollection blocked = SSPropsCollection.Load(BlockedFile);
                foreach (SSProps rec in add.items) if (Find(blocked, "GUID", Get(rec, "GUID")) == null) blocked.Insert(rec);
                blocked.Save(BlockedFile);
                Dispatch();
            }
        }

        // The scheduled recordings that overlap one of the job's on the same source.
        public void GetPotentialConflicts(string jobXml, ref string xml)
        {
            SSProps job = ReadJob(jobXml);
            lock (Sync)
            {
                DateTime now = DateTime.Now;
                List<SSProps> wanted = Recordings(job, now, now + Ahead);
                SSPropsCollection conflicts = new SSPropsCollectionClass();
                foreach (SSProps rec in Scheduled(now, now + Ahead))
                    foreach (SSProps w in wanted)
                        if (Get(rec, "RequestedVideoDeviceGuid") == Get(w, "RequestedVideoDeviceGuid") && Start(rec) < End(w) && Start(w) < End(rec))
                        {
                            conflicts.Insert(rec);
                            break;
                        }
                xml = Xml(conflicts);
            }
        }

        public void GetActiveRecordings(ref string xml) { lock (Sync) xml = Xml(Dispatch()); }

        // The dispatcher takes the new sources: the changes are applied.
        public void SetSources(string xml)
        {
            Store.Write("sources.xml", xml);
            new PVSConfigServiceLib.PVSConfigSingletonClass().SetProperty("ApplySourceChangesNeeded", bool.FalseString);
        }

        // Live TV sessions: SessionGuid, UniqueChannelID and LastKeepAlive (UTC ticks). A session not
        // kept alive for SessionLife is over.
        static SSPropsCollection Sessions()
        {
            SSPropsCollection sessions = SSPropsCollection.Load(SessionsFile);
            long oldest = (DateTime.UtcNow - SessionLife).Ticks;
            for (int i = sessions.items.Count - 1; i >= 0; i--)
                if (long.Parse(Get((SSProps)sessions.items[i], "LastKeepAlive")) < oldest) sessions.items.RemoveAt(i);
            return sessions;
        }

        static SSProps Session(SSPropsCollection sessions, Guid id)
        {
            SSProps s = Find(sessions, "SessionGuid", id.ToString());
            if (s == null) throw new ArgumentException("No live TV session " + id);
            return s;
        }

        static void Touch(SSProps session) { session.SetProperty("LastKeepAlive", DateTime.UtcNow.Ticks.ToString()); }

        public void GetSessions(ref string xml)
        {
            lock (Sync)
            {
                SSPropsCollection sessions = Sessions();
                sessions.Save(SessionsFile);
                xml = Xml(sessions);
            }
        }

        // A new session tunes to the first channel of the guide's lineup.
        public void NewWebSession(ref Guid session)
        {
            string lineup = null, channel;
            new PVSConfigSingletonClass().GetUnifiedLineup(ref lineup);
            PVSChannelCollection2 channels = new PVSChannelCollection2Class();
            channels.Deserialize(lineup);
            SSProps first = null;
            channels.ItemByIndex(0, ref first);
            first.GetProperty("UniqueChannelID", out channel);
            lock (Sync)
            {
                SSPropsCollection sessions = Sessions();
                SSProps s = new SSPropsClass();
                session = Guid.NewGuid();
                s.SetProperty("SessionGuid", session.ToString());
                s.SetProperty("UniqueChannelID", channel);
                Touch(s);
                sessions.Insert(s);
                sessions.Save(SessionsFile);
            }
        }

        public void ExistingWebSession(Guid existing, ref Guid session)
        {
            KeepAlive(existing);
            session = existing;
        }

        public void SetChannel(Guid session, string channel)
        {
            lock (Sync)
            {
                SSPropsCollection sessions = Sessions();
                SSProps s = Session(sessions, session);
                s.SetProperty("UniqueChannelID", channel);
                Touch(s);
                sessions.Save(SessionsFile);
            }
        }

        public void GetChannel(Guid session, ref string channel) { lock (Sync) channel = Get(Session(Sessions(), session), "UniqueChannelID"); }

        public void KeepAlive(Guid session)
        {
            lock (Sync)
            {
                SSPropsCollection sessions = Sessions();
                Touch(Session(sessions, session));
                sessions.Save(SessionsFile);
            }
        }

        // The tuner of a session is taken while something is being recorded.
        public void IsRecording(Guid session, ref int recording)
        {
            lock (Sync)
            {
                Session(Sessions(), session);
                recording = Dispatch().items.Count > 0 ? 1 : 0;
            }
        }
    }
}
