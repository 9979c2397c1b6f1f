// Stand-in for the online listings service (the RalnoVia.Net trial server) that 007's DalmeRenServices
// calls: the SOAP web services IxteRex.asmx (providers, lineups, accounts, remotes), UserInfo.asmx
// (DxDiag uploads), PVSWebServices.asmx and PVSWebServices_Diff.asmx (program and schedule records,
// the clock). Guide data comes from guide.xml beside it; accounts, lineups, inserted remotes and
// uploads are stored in $LISTINGS_DATA (default <temp>/listings). Served by stubs/listings/start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace Listings
{
    static class Data
    {
        public const string Ns = "http://www.tvservice.example";
        static XmlDocument _guide;

        public static XmlDocument Guide
        {
            get
            {
                if (_guide == null) { XmlDocument d = new XmlDocument(); d.Load(Path.Combine(HttpRuntime.AppDomainAppPath, "guide.xml")); _guide = d; }
                return _guide;
            }
        }

        public static string Dir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("LISTINGS_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "listings");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // The stored accounts and remotes; callers hold the lock on Guide while they read or change it.
        public static XmlDocument Load()
        {
            XmlDocument d = new XmlDocument();
            string file = Path.Combine(Dir, "accounts.xml");
            if (File.Exists(file)) d.Load(file); else d.LoadXml("<listings next=\"1\" />");
            return d;
        }

        public static void Save(XmlDocument d) { d.Save(Path.Combine(Dir, "accounts.xml")); }

        public static int NextId(XmlDocument d)
        {
            int id = int.Parse(d.DocumentElement.GetAttribute("next"));
            d.DocumentElement.SetAttribute("next", (id + 1).ToString());
            return id;
        }

        // A new answer element (in a document of its own) with the given attribute name/value pairs.
        public static XmlElement Answer(string name, params string[] attrs)
        {
            XmlDocument d = new XmlDocument();
            return Set((XmlElement)d.AppendChild(d.CreateElement(name)), attrs);
        }

        public static XmlElement Add(XmlNode parent, string name, params string[] attrs)
        {
            return Set((XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name)), attrs);
        }

        static XmlElement Set(XmlElement e, string[] attrs)
        {
            for (int i = 0; i < attrs.Length; i += 2) e.SetAttribute(attrs[i], attrs[i + 1]);
            return e;
        }

        // A record of the shape 005 reads: one child element per value, in order, named "ss-" + name.
        public static void Record(XmlNode parent, string name, string[] names, List<string> values)
        {
            XmlElement e = Add(parent, name);
            for (int i = 0; i < values.Count; i++) Add(e, "ss-" + names[i]).InnerText = values[i];
        }

        public static XmlElement Copy(XmlElement to, XmlElement from)
        {
            return (XmlElement)to.AppendChild(to.OwnerDocument.ImportNode(from, true));
        }

        public static XmlElement Provider(string country, string headend, string device)
        {
            XmlElement p = (XmlElement)Guide.SelectSingleNode("/guide/provider[@country='" + country + "' and @headend='" + headend + "' and @device='" + device + "']");
            if (p == null) throw new ArgumentException("No provider " + headend + " (" + device + ") in " + country + ".");
            return p;
        }

        static readonly string[] StationNames = { "callsign", "stationname", "tmschan", "stationdisplay", "servicetier", "rowid", "userchanindex", "stationnum", "stationaffiliation", "lineupID" };

        // The provider's stations up to the tier, as ss-station records of the lineup headend:device.
        public static void Stations(XmlElement to, XmlElement provider, int tier)
        {
            string lineupId = provider.GetAttribute("headend") + ":" + provider.GetAttribute("device");
            int row = 0;
            foreach (XmlElement s in provider.SelectNodes("station"))
                if (int.Parse(s.GetAttribute("tier")) <= tier)
                    Record(to, "ss-station", StationNames, new List<string> { s.GetAttribute("callsign"), s.GetAttribute("name"), s.GetAttribute("chan"), "1",
                        s.GetAttribute("tier"), (++row).ToString(), s.GetAttribute("chan").TrimStart('0'), s.GetAttribute("num"), s.GetAttribute("affiliation"), lineupId });
        }

        public static XmlElement Account(XmlDocument d, string email)
        {
            XmlElement a = (XmlElement)d.SelectSingleNode("/listings/account[@email='" + email + "']");
            if (a == null) throw new ArgumentException("No account for " + email + ".");
            return a;
        }

        // The account the product key was last bound to (by creating or verifying it).
        public static XmlElement AccountOfKey(XmlDocument d, string cdKey)
        {
            XmlElement a = (XmlElement)d.SelectSingleNode("/listings/account[@key='" + cdKey + "']");
            if (a == null) throw new ArgumentException("No account for this product key.");
            return a;
        }

        public static void Bind(XmlDocument d, XmlElement account, string cdKey)
        {
            foreach (XmlElement a in d.SelectNodes("/listings/account[@key='" + cdKey + "']")) a.RemoveAttribute("key");
            account.SetAttribute("key", cdKey);
        }

        public static XmlElement Settings(XmlElement account)
        {
            XmlElement answer = Answer("account", "email", account.GetAttribute("email"), "expires", account.GetAttribute("expires"));
            foreach (XmlElement l in account.SelectNodes("lineup")) Copy(answer, l);
            return answer;
        }

        public static XmlElement NewLineup(XmlDocument d, XmlElement account, string zipCode, string serviceType, string device, string headendID, string providerString, int serviceTier, string country)
        {
            XmlElement p = Provider(country, headendID, device);
            return Add(account, "lineup", "id", NextId(d).ToString(), "lineupID", headendID + ":" + device, "country", country, "zip", zipCode,
                "source", serviceType, "headend", headendID, "device", device, "provider", providerString, "tier", serviceTier.ToString(), "name", p.GetAttribute("name"));
        }

        public static string Time(DateTime t) { return t.ToString("yyyy-MM-ddTHH:mm:ss"); }

        public static DateTime Time(string s) { return DateTime.Parse(s, CultureInfo.InvariantCulture); }

        static bool Changed(XmlElement e, DateTime since) { return Time(e.GetAttribute("changed")) > since; }

        static readonly string[] ProgramNames = { "databasekey", "desc", "title", "epititle", "MPAA", "genre", "origairdate", "actors", "credits", "movieyear", "diffaction" };
        static readonly string[] ScheduleNames = { "databasekey", "stationnum", "starttime", "endtime", "tmschan", "partnum", "numofparts" };
        static readonly string[] DiffScheduleNames = { "databasekey", "stationnum", "starttime", "endtime", "tmschan", "diffaction", "desc", "title", "epititle", "MPAA", "genre", "origairdate", "actors", "credits", "movieyear", "partnum", "numofparts" };
        static readonly string[] ProgramAttributes = { "desc", "title", "epititle", "mpaa", "genre", "airdate", "actors", "credits", "year" };

        // Programs (programs=true) or schedules of a stored lineup airing between two times. With a
        // last update time (a diff) only what changed since then, each with its diff action: A added
        // or changed, D removed.
        public static XmlElement Records(bool programs, int lineupID, string startTime, string endTime, string lastUpdateTime)
        {
            XmlElement lineup;
            lock (Guide)
            {
                lineup = (XmlElement)Load().SelectSingleNode("/listings/account/lineup[@id='" + lineupID + "']");
                if (lineup == null) throw new ArgumentException("No lineup " + lineupID + ".");
                if (Time(((XmlElement)lineup.ParentNode).GetAttribute("expires")) < DateTime.UtcNow) throw new InvalidOperationException("The trial of this account has ended.");
            }
            bool diff = lastUpdateTime != null;
            DateTime start = Time(startTime), end = Time(endTime), since = diff ? Time(lastUpdateTime) : DateTime.MinValue;
            XmlElement stations = Answer("stations");
            Stations(stations, Provider(lineup.GetAttribute("country"), lineup.GetAttribute("headend"), lineup.GetAttribute("device")), int.Parse(lineup.GetAttribute("tier")));
            XmlElement answer = Answer(programs ? "ss-programs" : "ss-schedule");
            foreach (XmlElement slot in Guide.SelectNodes("/guide/slot"))
            {
                XmlNode chan = stations.SelectSingleNode("ss-station[ss-stationnum='" + slot.GetAttribute("station") + "']/ss-tmschan");
                XmlElement program = (XmlElement)Guide.SelectSingleNode("/guide/program[@key='" + slot.GetAttribute("program") + "']");
                string key = program.GetAttribute("key");
                bool removed = slot.GetAttribute("removed") == "true";
                bool listed = programs ? !removed && Changed(program, since) : diff ? Changed(slot, since) || Changed(program, since) : !removed;
                if (chan == null || !listed) continue;
                List<string> data = new List<string>();
                foreach (string a in ProgramAttributes) data.Add(program.GetAttribute(a));
                for (DateTime day = start.Date; day < end; day = day.AddDays(1))
                {
                    DateTime at = day + TimeSpan.Parse(slot.GetAttribute("time"));
                    if (at < start || at >= end) continue;
                    List<string> values = new List<string> { key };
                    if (programs)
                    {
                        if (answer.SelectSingleNode("ss-progrec[ss-databasekey='" + key + "']") != null) break;
                        values.AddRange(data);
                        if (diff) values.Add("A");
                        Record(answer, "ss-progrec", ProgramNames, values);
                        break;
                    }
                    values.AddRange(new string[] { slot.GetAttribute("station"), Time(at), Time(at.AddMinutes(int.Parse(slot.GetAttribute("minutes")))), chan.InnerText });
                    if (diff) { values.Add(removed ? "D" : "A"); values.AddRange(data); }
                    values.AddRange(new string[] { "0", "0" });
                    Record(answer, "ss-schedrec", diff ? DiffScheduleNames : ScheduleNames, values);
                }
            }
            return answer;
        }
    }

    [WebService(Namespace = Data.Ns)]
    public class IxteRexServices : WebService
    {
        [WebMethod]
        public XmlElement GetProviders(string appID, string countryCode, string cdKey, string zipcode, string source)
        {
            XmlElement answer = Data.Answer("providers");
            foreach (XmlElement p in Data.Guide.SelectNodes("/guide/provider[@country='" + countryCode + "']"))
                if ((" " + p.GetAttribute("zip") + " ").Contains(" " + zipcode + " ") && p.GetAttribute("source").StartsWith(source, StringComparison.OrdinalIgnoreCase))
                    Data.Add(answer, "provider", "headend", p.GetAttribute("headend"), "device", p.GetAttribute("device"), "name", p.GetAttribute("name"), "source", p.GetAttribute("source"));
            return answer;
        }

        [WebMethod]
        public XmlElement GetServiceTiers(string appID, string countryCode, string cdKey, string headendID, string device)
        {
            XmlElement answer = Data.Answer("tiers");
            foreach (XmlElement t in Data.Provider(countryCode, headendID, device).SelectNodes("tier")) Data.Copy(answer, t);
            return answer;
        }

        [WebMethod]
        public XmlElement GetLineup(string appID, string countryCode, string cdKey, string zipcode, string source, string headendid, string device, string servicetier)
        {
            XmlElement answer = Data.Answer("ss-lineup");
            Data.Stations(answer, Data.Provider(countryCode, headendid, device), int.Parse(servicetier));
            return answer;
        }

        [WebMethod]
        public XmlElement CreateNewAccount(string appID, string cdKey, int trialDays, string zipCode, string serviceType, string device, string headendID, string providerString, int serviceTier, string country, string eMail, string password)
        {
            lock (Data.Guide)
            {
                XmlDocument d = Data.Load();
                if (d.SelectSingleNode("/listings/account[@email='" + eMail + "']") != null) throw new ArgumentException("An account for " + eMail + " already exists.");
                XmlElement account = Data.Add(d.DocumentElement, "account", "email", eMail, "password", password, "expires", Data.Time(DateTime.UtcNow.AddDays(trialDays)));
                Data.NewLineup(d, account, zipCode, serviceType, device, headendID, providerString, serviceTier, country);
                Data.Bind(d, account, cdKey);
                Data.Save(d);
                return Data.Settings(account);
            }
        }

        [WebMethod]
        public XmlElement AddNewLineup_2(string appID, string cdKey, string username, string zipCode, string serviceType, string device, string headendID, string providerString, int serviceTier, string country)
        {
            lock (Data.Guide)
            {
                XmlDocument d = Data.Load();
                XmlElement answer = Data.Answer("added");
                Data.Copy(answer, Data.NewLineup(d, Data.Account(d, username), zipCode, serviceType, device, headendID, providerString, serviceTier, country));
                Data.Save(d);
                return answer;
            }
        }

        [WebMethod]
        public XmlElement DeleteLineup_2(string appID, string cdKey, string username, int lineupID)
        {
            lock (Data.Guide)
            {
                XmlDocument d = Data.Load();
                XmlElement account = Data.Account(d, username);
                XmlNode lineup = account.SelectSingleNode("lineup[@id='" + lineupID + "']");
                if (lineup == null) throw new ArgumentException("No lineup " + lineupID + " in the account of " + username + ".");
                account.RemoveChild(lineup);
                Data.Save(d);
                return Data.Settings(account);
            }
        }

        // An existing account: the product key is bound to it, so its lineups are downloaded from now on.
        [WebMethod]
        public XmlElement VerifyAccount_2(string appID, string cdKey, string username)
        {
            lock (Data.Guide)
            {
                XmlDocument d = Data.Load();
                XmlElement account = (XmlElement)d.SelectSingleNode("/listings/account[@email='" + username + "']");
                if (account == null) return Data.Answer("account", "email", username, "verified", "false");
                Data.Bind(d, account, cdKey);
                Data.Save(d);
                XmlElement answer = Data.Settings(account);
                answer.SetAttribute("verified", "true");
                return answer;
            }
        }

        [WebMethod]
        public XmlElement VerifyUniqueUser(string appID, string cdkey, string username)
        {
            lock (Data.Guide)
                return Data.Answer("user", "email", username, "unique", Data.Load().SelectSingleNode("/listings/account[@email='" + username + "']") == null ? "true" : "false");
        }

        [WebMethod]
        public XmlElement GetExistingLineupSettings(string appID, string cdKey)
        {
            lock (Data.Guide) return Data.Settings(Data.AccountOfKey(Data.Load(), cdKey));
        }

        // The account's lineups, each with its stations as ss-station records.
        [WebMethod]
        public XmlElement GetExistingLineup(string appID, string cdKey)
        {
            XmlElement answer = Data.Answer("lineups");
            lock (Data.Guide)
                foreach (XmlElement l in Data.AccountOfKey(Data.Load(), cdKey).SelectNodes("lineup"))
                {
                    XmlElement lineup = Data.Copy(answer, l);
                    Data.Stations(lineup, Data.Provider(l.GetAttribute("country"), l.GetAttribute("headend"), l.GetAttribute("device")), int.Parse(l.GetAttribute("tier")));
                }
            return answer;
        }

        [WebMethod]
        public XmlElement GetVerifiedRemoteNames(string appID)
        {
            XmlElement answer = Data.Answer("remotes");
            foreach (XmlElement r in Data.Guide.SelectNodes("/guide/remote[@verified='true']"))
                Data.Add(answer, "remote", "id", r.GetAttribute("id"), "name", r.GetAttribute("name"));
            return answer;
        }

        [WebMethod]
        public XmlElement GetRemoteInfo(string appID, int remoteID)
        {
            XmlNode r = Data.Guide.SelectSingleNode("/guide/remote[@id='" + remoteID + "']");
            lock (Data.Guide) if (r == null) r = Data.Load().SelectSingleNode("/listings/remote[@id='" + remoteID + "']");
            if (r == null) throw new ArgumentException("No remote " + remoteID + ".");
            return Data.Copy(Data.Answer("remoteinfo"), (XmlElement)r);
        }

        // Stores the remote (an XML description) as unverified and answers its new id.
        [WebMethod]
        public string InsertUnverifiedRemote(string appID, string remoteXml)
        {
            XmlDocument remote = new XmlDocument();
            remote.LoadXml(remoteXml);
            lock (Data.Guide)
            {
                XmlDocument d = Data.Load();
                int id = 100 + Data.NextId(d);
                XmlElement r = Data.Add(d.DocumentElement, "remote");
                foreach (XmlAttribute a in remote.DocumentElement.Attributes) r.SetAttribute(a.Name, a.Value);
                foreach (XmlNode n in remote.DocumentElement.ChildNodes) r.AppendChild(d.ImportNode(n, true));
                r.SetAttribute("id", id.ToString());
                r.SetAttribute("verified", "false");
                Data.Save(d);
                return id.ToString();
            }
        }
    }

    [WebService(Namespace = Data.Ns)]
    public class UserInfo : WebService
    {
        // Stores the uploaded DxDiag report (base64 text) in the data folder's dxdiag/.
        [WebMethod]
        public XmlElement UserSetupInfo(string appID, string cdKey, string DXDiag_b64)
        {
            byte[] report = Convert.FromBase64String(DXDiag_b64);
            string dir = Path.Combine(Data.Dir, "dxdiag");
            Directory.CreateDirectory(dir);
            string name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + ".txt";
            File.WriteAllBytes(Path.Combine(dir, name), report);
            return Data.Answer("dxdiag", "stored", name, "bytes", report.Length.ToString());
        }
    }

    [WebService(Namespace = Data.Ns)]
    public class PVSWebServices : WebService
    {
        [WebMethod]
        public XmlElement PVSProgRecs_Get_3_5(string appID, string cdKey, string startTime, string endTime, int lineupID)
        {
            return Data.Records(true, lineupID, startTime, endTime, null);
        }

        [WebMethod]
        public XmlElement PVSSchedRecs_Get_3_5(string appID, string cdKey, string startTime, string endTime, int lineupID)
        {
            return Data.Records(false, lineupID, startTime, endTime, null);
        }

        [WebMethod]
        public long GetServerTimeUTC(string appID, string cdKey) { return DateTime.UtcNow.Ticks; }
    }

    [WebService(Namespace = Data.Ns)]
    public class PVSWebServices_Diff : WebService
    {
        [WebMethod]
        public XmlElement PVSProgRecs_Get_Diff(string appID, string cdKey, int lineupID, string startTime, string endTime, string lastUpdateTime)
        {
            return Data.Records(true, lineupID, startTime, endTime, lastUpdateTime);
        }

        [WebMethod]
        public XmlElement PVSSchedRecs_Get_Diff(string appID, string cdKey, int lineupID, string startTime, string endTime, string lastUpdateTime)
        {
            return Data.Records(false, lineupID, startTime, endTime, lastUpdateTime);
        }
    }
}
