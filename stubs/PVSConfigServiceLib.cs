// Stand-in for the BeyondTV service's configuration COM singleton (PVSConfigServiceLib): settings,
// device, profile and lineup lists, the error log, and the feature manager. Settings are stored in
// the data folder (see Store) so every process sees the same values. The feature manager answers as
// an unregistered copy in its trial; registering a product key or a tuner licence is always refused.
using System;
using System.Collections;
using System.IO;
using RalnoVia.BeyondTV;

namespace PVSConfigServiceLib
{
    public enum BTVExtendedLicenseType
    {
        BTV_EXTENDED_TUNER_CARD_LICENSE = 1
    }

    public interface IPVSConfig
    {
        void GetProperty(string name, ref string value);
        void SetProperty(string name, string value);
        void GetDevices(ref string xml);
        void GetUserLineups(ref string xml);
        void SetUserLineups(string xml);
        void GetUnifiedLineup(ref string xml);
    }

    public interface IPVSFeatureManager
    {
        void GetFeature(string name, ref string value);
        void GetFeatureAsBOOL(string name, ref int value);
        void GetProductKey(ref string key);
        void GetProductKeyEncoded(ref string key);
        void Register(string key);
        void GetTotalExtendedLicenses(BTVExtendedLicenseType type, ref uint count);
        void SetExtendedLicense(BTVExtendedLicenseType type, uint index, string key);
        void GetExtendedLicense(BTVExtendedLicenseType type, uint index, ref string key);
    }

    public class PVSConfigSingleton : IPVSConfig, IPVSFeatureManager
    {
        // An unregistered copy in its trial: what the code sells as an upgrade is off.
        static readonly Hashtable Features = new Hashtable();
        static PVSConfigSingleton()
        {
            Features["Status"] = "Trial";
            Features["WebServerMode"] = "Trial";
            Features["AllowWebCalls"] = "1";
            Features["ShowUpgrade"] = "1";
            Features["MaxTunersAllowed"] = "2";
            Features["AllowedRecordingFormats"] = "All";
            Features["AllowedSchedulingFrequencies"] = "All";
        }

        static readonly string[] DefaultSettings = (Store.Default("settings.txt") ?? "").Split('\n');

        static string Key(string name) { return Path.Combine("config", name); }

        // A property nothing has set reads as its shipped default (stubs/defaults/settings.txt, or the
        // file stubs/defaults/<name> for a list such as Devices or Profiles), else "".
        public void GetProperty(string name, ref string value)
        {
            value = Store.Read(Key(name)) ?? Store.Default(name);
            if (value != null) return;
            value = "";
            foreach (string line in DefaultSettings)
                if (line.StartsWith(name + "=")) value = line.Substring(name.Length + 1).TrimEnd('\r');
        }

        public void SetProperty(string name, string value) { Store.Write(Key(name), value); }

        public void SetPropertyFromBOOL(string name, int value) { SetProperty(name, value != 0 ? "1" : "0"); }

        public void GetPropertyBagCollection(string name, ref string xml) { GetProperty(name, ref xml); }

        public void GetDevices(ref string xml) { GetProperty("Devices", ref xml); }

        public void SetDevices(string xml) { SetProperty("Devices", xml); }

        public void GetProfiles(ref string xml) { GetProperty("Profiles", ref xml); }

        public void SetProfiles(string xml, int notify) { SetProperty("Profiles", xml); }

        public void GetUserLineups(ref string xml) { GetProperty("UserLineups", ref xml); }

        public void SetUserLineups(string xml) { SetProperty("UserLineups", xml); }

        // The lineup the guide is shown for: the channels of all the user's lineups together.
        public void GetUnifiedLineup(ref string xml)
        {
            string all = null;
            GetUserLineups(ref all);
            PVSCOMBaseLib.PVSLineupCollection2 lineups = new PVSCOMBaseLib.PVSLineupCollection2Class();
            lineups.Deserialize(all);
            PVSCOMBaseLib.PVSChannelCollection2 unified = new PVSCOMBaseLib.PVSChannelCollection2Class();
            foreach (PVSCOMBaseLib.PVSChannelCollection2 lineup in lineups.lineups)
                foreach (PVSCOMBaseLib.SSProps channel in lineup.channels) unified.Insert(channel);
            unified.Serialize(ref xml);
        }

        // The error log: one message a line; GetNextMessage walks it and throws past its end.
        public void LogError(int severity, int source, string message)
        {
            lock (Features) File.AppendAllText(Store.PathOf("log.txt"), DateTime.Now + " " + message.Replace('\n', ' ') + "\n");
        }

        public void GetNextMessage(ref ulong sequence, ref string message)
        {
            string[] lines = (Store.Read("log.txt") ?? "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (sequence >= (ulong)lines.Length) throw new InvalidOperationException("No more messages");
            message = lines[sequence++];
        }

        public void GetFeature(string name, ref string value) { value = (string)Features[name] ?? ""; }

        public void GetFeatureAsBOOL(string name, ref int value) { value = Features[name] as string == "1" ? 1 : 0; }

        public void GetProductKey(ref string key) { key = ""; }

        public void GetProductKeyEncoded(ref string key) { key = ""; }

        // The licence server stand-in: every product key and tuner licence is refused.
        public void Register(string key) { throw new UnauthorizedAccessException("The product key is not valid."); }

        public void GetTotalExtendedLicenses(BTVExtendedLicenseType type, ref uint count) { count = 0; }

        public void SetExtendedLicense(BTVExtendedLicenseType type, uint index, string key)
        {
            throw new UnauthorizedAccessException("The licence key is not valid.");
        }

        public void GetExtendedLicense(BTVExtendedLicenseType type, uint index, ref string key)
        {
            throw new ArgumentException("No licence at index " + index);
        }
    }

    public class PVSConfigSingletonClass : PVSConfigSingleton { }
}
