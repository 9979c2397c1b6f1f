// Stand-in for the BeyondTV service's scheduler COM types (PVSSchedulerLib: jobs and recordings;
// PVSSchedulerServiceLib: the scheduler, dispatcher and live TV manager singleton). Jobs, active
// recordings and live TV sessions are stored in the data folder; the tuners and the recording itself
// are devices and are not run here.
using System;
using System.Collections;
using System.IO;
using System.Xml;
using PVSCOMBaseLib;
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
        public void GetGUID(ref Guid guid) { string g; props.GetProperty("JobGUID", out g); guid = new Guid(g); }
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

        public void ItemByID(Guid id, ref SSJob job)
        {
            SSProps p;
            items.ItemByProperty("JobGUID", id.ToString(), out p);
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
        static string Read(string name) { return Store.Read(name) ?? "<collection/>"; }

        static SSPropsCollection Load(string name)
        {
            SSPropsCollection c = new SSPropsCollectionClass();
            c.Deserialize(Read(name));
            return c;
        }

        static void Save(string name, SSPropsCollection c) { string xml; c.Serialize(out xml); Store.Write(name, xml); }

        public void GetJobs(ref string xml) { xml = Read("jobs.xml"); }

        public void AddRecordingJob(string jobXml, int notify)
        {
            SSPropsCollection jobs = Load("jobs.xml");
            SSProps job = new SSPropsClass();
            job.Deserialize(jobXml);
            string id;
            try { job.GetProperty("JobGUID", out id); } catch (ArgumentException) { job.SetProperty("JobGUID", Guid.NewGuid().ToString()); }
            jobs.Insert(job);
            Save("jobs.xml", jobs);
        }

        public void EditRecordingJob(Guid id, string jobXml)
        {
            SSPropsCollection jobs = Load("jobs.xml");
            SSProps job = new SSPropsClass();
            job.Deserialize(jobXml);
            job.SetProperty("JobGUID", id.ToString());
            jobs.DeleteByProperty("JobGUID", id.ToString());
            jobs.Insert(job);
            Save("jobs.xml", jobs);
        }

        public void RemoveRecordingJob(Guid id)
        {
            SSPropsCollection jobs = Load("jobs.xml");
            jobs.DeleteByProperty("JobGUID", id.ToString());
            Save("jobs.xml", jobs);
        }

        public void GetUpcomingRecordings(ref string xml) { xml = Read("upcoming.xml"); }

        public void AddBlockedRecordings(string xml) { Store.Write("blocked.xml", xml); }

        public void GetPotentialConflicts(string jobXml, ref string xml) { xml = "<collection/>"; }

        public void GetActiveRecordings(ref string xml) { xml = Read("active.xml"); }

        // The dispatcher takes the new sources: the changes are applied.
        public void SetSources(string xml)
        {
            Store.Write("sources.xml", xml);
            new PVSConfigServiceLib.PVSConfigSingletonClass().SetProperty("ApplySourceChangesNeeded", bool.FalseString);
        }

        public void GetSessions(ref string xml) { xml = Read("sessions.xml"); }

        public void NewWebSession(ref Guid session) { session = Guid.NewGuid(); }

        public void ExistingWebSession(Guid existing, ref Guid session) { session = existing; }

        public void SetChannel(Guid session, string channel) { }

        public void GetChannel(Guid session, ref string channel) { channel = ""; }

        public void KeepAlive(Guid session) { }

        public void IsRecording(Guid session, ref int recording) { recording = 0; }
    }
}
