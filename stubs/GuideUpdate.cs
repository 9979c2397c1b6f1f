// Stand-in for the BeyondTV guide update service (served by BTVServiceProgram on port 8134). An update
// downloads the account's lineups, programs and schedules through 007's DalmeRenServices and rewrites
// each file with 005's PVSGuideDataProcessor, keeping them in the data folder's guide/ folder;
// guide/status tells how the last update went. 007 references this assembly (PVSConfigServiceLib), so
// 007 and 005 are loaded by name when an update runs instead of being referenced (no reference cycle);
// the site's bin folder, where this service runs, holds both.
using System;
using System.Collections;
using System.Threading;
using System.Xml;
using PVSConfigServiceLib;

namespace RalnoVia.BeyondTV
{
    public class BTVGuideUpdateManagerSingleton : MarshalByRefObject
    {
        const int Days = 14;
        static readonly Hashtable Properties = new Hashtable();
        static Thread _update;
        static volatile bool _cancelled;

        public void SetProperty(string name, string value) { lock (Properties) Properties[name] = value; }

        // Starts an update in the background unless one is running. UpdateType "Clean" downloads the
        // whole guide; any other type what changed since the last update (the whole guide if none yet).
        public void StartUpdate()
        {
            lock (Properties)
            {
                if (_update != null && _update.IsAlive) return;
                bool clean = (string)Properties["UpdateType"] == "Clean";
                _cancelled = false;
                Store.Write("guide/status", "Running");
                _update = new Thread(delegate() { Update(clean); });
                _update.IsBackground = true;
                _update.Start();
            }
        }

        public void CancelUpdate()
        {
            lock (Properties)
            {
                if (_update == null || !_update.IsAlive) return;
                _cancelled = true;
                _update.Abort();
                _update.Join();
            }
        }

        static void Update(bool clean)
        {
            try
            {
                dynamic web = Activator.CreateInstance(Type.GetType("RalnoVia.BeyondTV.DalmeRenServices, DalmeRen", true));
                dynamic processor = Activator.CreateInstance(Type.GetType("RalnoVia.BeyondTV.PVSGuideDataProcessor, PVSGuideDataProcessor", true));
                string last = clean ? null : Store.Read("guide/lastupdate");
                bool diff = last != null;
                string start = DateTime.UtcNow.ToString("s"), end = DateTime.UtcNow.AddDays(Days).ToString("s");
                string xml;
                web.GetExistingLineup(out xml);
                XmlDocument lineups = new XmlDocument();
                lineups.LoadXml(xml);
                processor.LineupTransform(Save("lineup.xml", xml));
                foreach (XmlElement lineup in lineups.DocumentElement.SelectNodes("lineup"))
                {
                    int id = int.Parse(lineup.GetAttribute("id"));
                    if (diff) web.PVSProgRecs_Get_Diff(id, start, end, last, out xml); else web.PVSProgRecs_Get(start, end, id, out xml);
                    processor.ProgramTransform(Save("programs-" + id + ".xml", xml), diff);
                    if (diff) web.PVSSchedRecs_Get_Diff(id, start, end, last, out xml); else web.PVSSchedRecs_Get(start, end, id, out xml);
                    processor.EpisodeTransform(Save("schedules-" + id + ".xml", xml), lineup.GetAttribute("lineupID"), diff);
                }
                web.CheckClockSynchronization();
                Store.Write("guide/lastupdate", start);
                Store.Write("guide/status", "Done " + start);
            }
            catch (Exception e)
            {
                Store.Write("guide/status", _cancelled ? "Cancelled" : "Failed: " + e.Message);
                if (!_cancelled) new PVSConfigSingletonClass().LogError(4, 1, "Guide update failed: " + e.Message);
            }
        }

        static string Save(string name, string xml)
        {
            Store.Write("guide/" + name, xml);
            return Store.PathOf("guide/" + name);
        }
    }
}
