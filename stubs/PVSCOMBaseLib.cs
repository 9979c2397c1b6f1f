// Stand-in for the BeyondTV service's PVSCOMBaseLib COM types: property bags (SSProps), their
// collections, lineups of channels and the shortcut creator. Each is a plain in-memory object that
// serializes to XML; the service stores that XML (see Store) and the pages pass it back and forth.
using System;
using System.Collections;
using System.Text;
using System.Xml;

namespace PVSCOMBaseLib
{
    public interface ISSProps
    {
        void GetProperty(string name, out string value);
        void SetProperty(string name, string value);
        void Serialize(out string xml);
        void Deserialize(string xml);
    }

    public class SSProps : ISSProps
    {
        internal ArrayList names = new ArrayList();
        internal Hashtable values = new Hashtable();

        public void GetProperty(string name, out string value)
        {
            if (!values.ContainsKey(name)) throw new ArgumentException("No property " + name);
            value = (string)values[name];
        }

        public void SetProperty(string name, string value)
        {
            if (!values.ContainsKey(name)) names.Add(name);
            values[name] = value ?? "";
        }

        public bool Has(string name, string value)
        {
            return values.ContainsKey(name) && string.Equals((string)values[name], value, StringComparison.OrdinalIgnoreCase);
        }

        internal void Write(XmlWriter w, string element)
        {
            w.WriteStartElement(element);
            foreach (string n in names) { w.WriteStartElement("p"); w.WriteAttributeString("n", n); w.WriteString((string)values[n]); w.WriteEndElement(); }
        }

        internal void Read(XmlElement e)
        {
            names.Clear(); values.Clear();
            foreach (XmlNode n in e.ChildNodes)
                if (n.Name == "p") SetProperty(((XmlElement)n).GetAttribute("n"), n.InnerText);
        }

        public void Serialize(out string xml)
        {
            xml = Xml.Write(delegate(XmlWriter w) { Write(w, "props"); w.WriteEndElement(); });
        }

        public void Deserialize(string xml) { Read(Xml.Root(xml)); }
    }

    public class SSPropsClass : SSProps { }

    public interface ISSPropsCollection
    {
        void Deserialize(string xml);
        void Serialize(out string xml);
        void GetCount(out uint count);
        void ItemByIndex(uint index, out SSProps item);
        void ItemByProperty(string name, string value, out SSProps item);
        void DeleteByProperty(string name, string value);
        void Insert(SSProps item);
    }

    public class SSPropsCollection : ISSPropsCollection
    {
        internal ArrayList items = new ArrayList();

        public void Deserialize(string xml)
        {
            items.Clear();
            if (string.IsNullOrEmpty(xml)) return;
            foreach (XmlNode n in Xml.Root(xml).ChildNodes)
                if (n.Name == "props") { SSProps p = new SSPropsClass(); p.Read((XmlElement)n); items.Add(p); }
        }

        public void Serialize(out string xml)
        {
            xml = Xml.Write(delegate(XmlWriter w)
            {
                w.WriteStartElement("collection");
                foreach (SSProps p in items) { p.Write(w, "props"); w.WriteEndElement(); }
                w.WriteEndElement();
            });
        }

        public void GetCount(out uint count) { count = (uint)items.Count; }

        public void ItemByIndex(uint index, out SSProps item) { item = (SSProps)items[(int)index]; }

        public void ItemByProperty(string name, string value, out SSProps item)
        {
            foreach (SSProps p in items) if (p.Has(name, value)) { item = p; return; }
            throw new ArgumentException("No item with " + name + " " + value);
        }

        public void DeleteByProperty(string name, string value)
        {
            for (int i = items.Count - 1; i >= 0; i--) if (((SSProps)items[i]).Has(name, value)) items.RemoveAt(i);
        }

        public void Insert(SSProps item) { items.Add(item); }

        // The collection the service keeps in the data folder under name (empty while there is none).
        internal static SSPropsCollection Load(string name)
        {
            SSPropsCollection c = new SSPropsCollectionClass();
            c.Deserialize(RalnoVia.BeyondTV.Store.Read(name));
            return c;
        }

        internal void Save(string name) { string xml; Serialize(out xml); RalnoVia.BeyondTV.Store.Write(name, xml); }
    }

    public class SSPropsCollectionClass : SSPropsCollection { }

    // A lineup: its own properties (Name, Guid, DalmeRenLineup ...) and its channels, each an SSProps
    // with TMSChannel, StationName, StationCallsign, Display, UniqueChannelID ...
    public interface IPVSChannelCollection2
    {
        void Deserialize(string xml);
        void Serialize(ref string xml);
        void GetProperty(string name, ref string value);
        void SetProperty(string name, string value);
        void GetCount(ref uint count);
        void ItemByIndex(uint index, ref SSProps item);
        void ItemByUniqueID(string id, ref SSProps item);
        void ItemByChannel(uint channel, out SSProps item);
        void Insert(SSProps item);
        void Remove(uint channel);
        void GetDisplayedChannels(ref PVSChannelCollection2 displayed);
    }

    public class PVSChannelCollection2 : IPVSChannelCollection2
    {
        internal SSProps props = new SSPropsClass();
        internal ArrayList channels = new ArrayList();

        public void Deserialize(string xml)
        {
            XmlElement root = Xml.Root(xml);
            props.Read(root);
            channels.Clear();
            foreach (XmlNode n in root.ChildNodes)
                if (n.Name == "props") { SSProps p = new SSPropsClass(); p.Read((XmlElement)n); channels.Add(p); }
        }

        internal void Write(XmlWriter w)
        {
            props.Write(w, "lineup");
            foreach (SSProps p in channels) { p.Write(w, "props"); w.WriteEndElement(); }
            w.WriteEndElement();
        }

        public void Serialize(ref string xml) { xml = Xml.Write(Write); }

        public void GetProperty(string name, ref string value) { props.GetProperty(name, out value); }

        public void SetProperty(string name, string value) { props.SetProperty(name, value); }

        public void GetCount(ref uint count) { count = (uint)channels.Count; }

        public void ItemByIndex(uint index, ref SSProps item) { item = (SSProps)channels[(int)index]; }

        public void ItemByUniqueID(string id, ref SSProps item) { item = Find("UniqueChannelID", id); }

        public void ItemByChannel(uint channel, out SSProps item) { item = Find("TMSChannel", channel.ToString()); }

        SSProps Find(string name, string value)
        {
            foreach (SSProps p in channels) if (p.Has(name, value)) return p;
            throw new ArgumentException("No channel with " + name + " " + value);
        }

        // Channels are kept in channel-number order.
        public void Insert(SSProps item)
        {
            if (!item.values.ContainsKey("UniqueChannelID")) item.SetProperty("UniqueChannelID", Guid.NewGuid().ToString());
            int i = 0;
            while (i < channels.Count && Number((SSProps)channels[i]) <= Number(item)) i++;
            channels.Insert(i, item);
        }

        static double Number(SSProps p)
        {
            double d;
            return double.TryParse((string)p.values["TMSChannel"], System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public void Remove(uint channel) { channels.Remove(Find("TMSChannel", channel.ToString())); }

        public void GetDisplayedChannels(ref PVSChannelCollection2 displayed)
        {
            displayed = new PVSChannelCollection2Class();
            displayed.props = props;
            foreach (SSProps p in channels) if (!p.Has("Display", "FALSE")) displayed.channels.Add(p);
        }
    }

    public class PVSChannelCollection2Class : PVSChannelCollection2 { }

    public interface IPVSLineupCollection2
    {
        void Deserialize(string xml);
        void Serialize(out string xml);
        void GetCount(out uint count);
        void ItemByIndex(uint index, ref PVSChannelCollection2 lineup);
        void ItemByID(Guid id, ref PVSChannelCollection2 lineup);
        void Insert(PVSChannelCollection2 lineup);
        void RemoveByID(Guid id);
    }

    public class PVSLineupCollection2 : IPVSLineupCollection2
    {
        internal ArrayList lineups = new ArrayList();

        public void Deserialize(string xml)
        {
            lineups.Clear();
            if (string.IsNullOrEmpty(xml)) return;
            foreach (XmlNode n in Xml.Root(xml).ChildNodes)
                if (n.Name == "lineup") { PVSChannelCollection2 l = new PVSChannelCollection2Class(); l.Deserialize(n.OuterXml); lineups.Add(l); }
        }

        public void Serialize(out string xml)
        {
            xml = Xml.Write(delegate(XmlWriter w)
            {
                w.WriteStartElement("lineups");
                foreach (PVSChannelCollection2 l in lineups) l.Write(w);
                w.WriteEndElement();
            });
        }

        public void GetCount(out uint count) { count = (uint)lineups.Count; }

        public void ItemByIndex(uint index, ref PVSChannelCollection2 lineup) { lineup = (PVSChannelCollection2)lineups[(int)index]; }

        public void ItemByID(Guid id, ref PVSChannelCollection2 lineup)
        {
            foreach (PVSChannelCollection2 l in lineups) if (Id(l) == id) { lineup = l; return; }
            throw new ArgumentException("No lineup " + id);
        }

        static Guid Id(PVSChannelCollection2 l)
        {
            string guid = "";
            try { l.GetProperty("Guid", ref guid); return new Guid(guid); } catch { return Guid.Empty; }
        }

        public void Insert(PVSChannelCollection2 lineup) { lineups.Add(lineup); }

        public void RemoveByID(Guid id)
        {
            PVSChannelCollection2 l = null;
            ItemByID(id, ref l);
            lineups.Remove(l);
        }
    }

    public class PVSLineupCollection2Class : PVSLineupCollection2 { }

    // Windows shell shortcuts (.lnk). Here a shortcut is a small text file holding its target.
    public interface ISSShortcutCreator
    {
        void CreateShortcut(string target, string shortcut, string arguments, string workingDir, string description);
        void GetShortcutTarget(string shortcut, out string target);
    }

    public class SSShortcutCreatorClass : ISSShortcutCreator
    {
        public void CreateShortcut(string target, string shortcut, string arguments, string workingDir, string description)
        {
            // Only the target is written here, and arguments, workingDir and description are
            // dropped, although a Windows .lnk shortcut stores all three.
            System.IO.File.WriteAllText(shortcut, target);
        }

        public void GetShortcutTarget(string shortcut, out string target)
        {
            target = System.IO.File.ReadAllText(shortcut);
        }
    }

    internal static class Xml
    {
        public delegate void Writer(XmlWriter w);

        public static string Write(Writer body)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true })) body(w);
            return sb.ToString();
        }

        public static XmlElement Root(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }
    }
}
