// Stand-in for the BeyondTV library service (RalnoVia.BeyondTV.Library), which the pages reach over
// .NET Remoting: LibraryManagerSingleton (port 8131) and ExpirationManagerSingleton (port 8132),
// served by BTVServiceProgram. The library folders are folders on disk, listed in the data folder;
// the shows are the video files in them (the formats the code records and converts to: MPEG-2 .mpg,
// Windows Media .wmv, DivX .avi). A show's series is its file name up to the first '-', its time the
// file's. Keeping a show makes the file read-only. Drive and show limits are stored in the data folder.
using System;
using System.Collections;
using System.IO;

namespace RalnoVia
{
    [Serializable]
    public class PropertyBag
    {
        Hashtable _values = new Hashtable();
        public void SetProperty(string name, string value) { _values[name] = value; }
        public void GetProperty(string name, out string value) { value = (string)_values[name]; }
    }
}

namespace RalnoVia.BeyondTV.Library
{
    public class BeyondTVConstants
    {
        public enum QUALITY_TYPE { QUALITY_TYPE_MPEG, QUALITY_TYPE_STREAMING, QUALITY_TYPE_DIVX }
    }

    [Serializable]
    public class PVSMedia
    {
        public string Title, DisplayTitle, FullName, Name, Folder;
        public long Duration;
        long _time; // ticks: Mono's SOAP formatter can't read a DateTime field back
        public DateTime SortableTime { get { return new DateTime(_time); } }

        internal PVSMedia(FileInfo file)
        {
            FullName = file.FullName;
            Name = file.Name;
            Folder = file.DirectoryName;
            DisplayTitle = Path.GetFileNameWithoutExtension(file.Name);
            Title = DisplayTitle.Split('-')[0].Trim();
            _time = file.LastWriteTime.Ticks;
        }

        string[] Properties()
        {
            return new string[] { "FullName", FullName, "Name", Name, "Folder", Folder, "Title", Title,
                "DisplayTitle", DisplayTitle, "SortableTime", SortableTime.ToString("s"), "Duration", Duration.ToString() };
        }

        public int GetCount() { return Properties().Length / 2; }

        public void GetPropertyByIndex(int index, out string name, out string value)
        {
            string[] p = Properties();
            name = p[2 * index];
            value = p[2 * index + 1];
        }

        // Newest first.
        internal static void SortByDate(ArrayList shows)
        {
            shows.Sort(new ByDate());
        }

        class ByDate : IComparer
        {
            public int Compare(object a, object b) { return ((PVSMedia)b).SortableTime.CompareTo(((PVSMedia)a).SortableTime); }
        }
    }

    [Serializable]
    public class LibraryFolder
    {
        static readonly string[] VideoExtensions = { ".mpg", ".wmv", ".avi" };

        public string FullName, Name, NameAndDescription, Description;
        public bool Recurse, Managed;
        public LibraryFolder[] SubFolders;
        public PVSMedia[] AllShows;

        // The folder as it is on disk now: its video files and, if it recurses, its sub-folders.
        internal LibraryFolder(string fullName, string name, string description, bool recurse, bool managed)
        {
            FullName = fullName;
            Name = name;
            Description = description;
            NameAndDescription = description == "" ? name : name + " (" + description + ")";
            Recurse = recurse;
            Managed = managed;
            ArrayList shows = new ArrayList(), subs = new ArrayList();
            DirectoryInfo dir = new DirectoryInfo(fullName);
            if (dir.Exists)
            {
                foreach (FileInfo f in dir.GetFiles())
                    if (Array.IndexOf(VideoExtensions, f.Extension.ToLower()) >= 0) shows.Add(new PVSMedia(f));
                if (recurse)
                    foreach (DirectoryInfo d in dir.GetDirectories()) subs.Add(new LibraryFolder(d.FullName, d.Name, "", true, managed));
            }
            AllShows = (PVSMedia[])shows.ToArray(typeof(PVSMedia));
            SubFolders = (LibraryFolder[])subs.ToArray(typeof(LibraryFolder));
        }

        public ArrayList GetShowsByDate()
        {
            ArrayList shows = new ArrayList(AllShows);
            PVSMedia.SortByDate(shows);
            return shows;
        }

        // This folder and all below it.
        internal void Collect(ArrayList folders)
        {
            folders.Add(this);
            foreach (LibraryFolder sub in SubFolders) sub.Collect(folders);
        }
    }

    [Serializable]
    public class ShowLimits
    {
        public Guid JobGuid;
        public int MaxShows;
        public ShowLimits(Guid jobGuid, int maxShows) { JobGuid = jobGuid; MaxShows = maxShows; }
    }

    [Serializable]
    public class DriveLimitProps
    {
        public string Drive;
        public long OccupiedSpace, AvailableSpace;
        public Int64 MaxOccupiedSpace, MinFreeSpace;
        public bool EnforceMaxOccupiedSpace, EnforceMinFreeSpace;
    }

    // A list the library service keeps in the data folder: a record a line, its fields split by tabs.
    static class Records
    {
        public static ArrayList Read(string name)
        {
            ArrayList records = new ArrayList();
            foreach (string line in (Store.Read(name) ?? "").Split('\n'))
                if (line != "") records.Add(line.Split('\t'));
            return records;
        }

        public static void Write(string name, ArrayList records)
        {
            string text = "";
            foreach (string[] r in records) text += string.Join("\t", r) + "\n";
            Store.Write(name, text);
        }

        // Replaces the record whose first field is key, or adds it.
        public static void Put(string name, params string[] record)
        {
            lock (typeof(Records))
            {
                ArrayList records = Read(name);
                for (int i = records.Count - 1; i >= 0; i--)
                    if (((string[])records[i])[0] == record[0]) records.RemoveAt(i);
                records.Add(record);
                Write(name, records);
            }
        }
    }

    public class LibraryManagerSingleton : MarshalByRefObject
    {
        // Stored folders: path, recurse, managed, description.
        const string FoldersFile = "library/folders";

        static bool Same(string a, string b) { return string.Compare(a, b, true) == 0; }

        static bool Inside(string path, string folder)
        {
            return path.Length > folder.Length && Same(path.Substring(0, folder.Length), folder)
                && (path[folder.Length] == '/' || path[folder.Length] == '\\');
        }

        public LibraryFolder[] Folders
        {
            get
            {
                ArrayList folders = new ArrayList();
                foreach (string[] r in Records.Read(FoldersFile)) folders.Add(new LibraryFolder(r[0], r[0], r[3], r[1] == "1", r[2] == "1"));
                return (LibraryFolder[])folders.ToArray(typeof(LibraryFolder));
            }
        }

        ArrayList AllFolders()
        {
            ArrayList all = new ArrayList();
            foreach (LibraryFolder f in Folders) f.Collect(all);
            return all;
        }

        ArrayList Shows(bool managedOnly)
        {
            ArrayList shows = new ArrayList();
            foreach (LibraryFolder f in AllFolders())
                if (f.Managed || !managedOnly) shows.AddRange(f.AllShows);
            PVSMedia.SortByDate(shows);
            return shows;
        }

        public PVSMedia GetItemByFullname(string fullName)
        {
            foreach (PVSMedia m in Shows(false)) if (Same(m.FullName, fullName)) return m;
            return null;
        }

        PVSMedia Show(string fullName)
        {
            PVSMedia m = GetItemByFullname(fullName);
            if (m == null) throw new FileNotFoundException("Not a show in the library: " + fullName);
            return m;
        }

        public void DeleteMedia(string fullName) { File.Delete(Show(fullName).FullName); }

        // "ReadOnly" True keeps the show until it is deleted, False lets it expire.
        public void EditMedia(string fullName, PropertyBag props)
        {
            string readOnly;
            props.GetProperty("ReadOnly", out readOnly);
            if (readOnly != null) new FileInfo(Show(fullName).FullName).IsReadOnly = bool.Parse(readOnly);
        }

        public PVSMedia[] FlatViewByDate() { return (PVSMedia[])Shows(false).ToArray(typeof(PVSMedia)); }

        public PropertyBag[] GetSeries()
        {
            ArrayList names = new ArrayList();
            foreach (PVSMedia m in Shows(false)) if (!names.Contains(m.Title)) names.Add(m.Title);
            names.Sort();
            PropertyBag[] series = new PropertyBag[names.Count];
            for (int i = 0; i < series.Length; i++) { series[i] = new PropertyBag(); series[i].SetProperty("Name", (string)names[i]); }
            return series;
        }

        public PVSMedia[] GetItemsBySeries(string series)
        {
            ArrayList shows = new ArrayList();
            foreach (PVSMedia m in Shows(false)) if (m.Title == series) shows.Add(m);
            return (PVSMedia[])shows.ToArray(typeof(PVSMedia));
        }

        public LibraryFolder GetFolderByFullname(string fullName)
        {
            foreach (LibraryFolder f in AllFolders()) if (Same(f.FullName, fullName)) return f;
            return null;
        }

        public PropertyBag[] GetFolders()
        {
            LibraryFolder[] folders = Folders;
            PropertyBag[] bags = new PropertyBag[folders.Length];
            for (int i = 0; i < folders.Length; i++)
            {
                bags[i] = new PropertyBag();
                bags[i].SetProperty("FullName", folders[i].FullName);
                bags[i].SetProperty("NameAndDescription", folders[i].NameAndDescription);
            }
            return bags;
        }

        public void RemoveFolder(string fullName)
        {
            lock (typeof(Records))
            {
                ArrayList records = Records.Read(FoldersFile);
                int count = records.Count;
                for (int i = count - 1; i >= 0; i--) if (Same(((string[])records[i])[0], fullName)) records.RemoveAt(i);
                if (records.Count == count) throw new DirectoryNotFoundException("Not a library folder: " + fullName);
                Records.Write(FoldersFile, records);
            }
        }

        public void AddFolder(string fullName, bool recurse, bool managed, string description, bool notify)
        {
            if (!Path.IsPathRooted(fullName) || !Directory.Exists(fullName)) throw new DirectoryNotFoundException("No such folder: " + fullName);
            lock (typeof(Records))
            {
                foreach (LibraryFolder f in Folders)
                {
                    if (Same(f.FullName, fullName) || f.Recurse && Inside(fullName, f.FullName)) throw new Exception("Folder already exists.");
                    if (recurse && Inside(f.FullName, fullName)) throw new Exception("Cannot add folder with recursion on - child already exists.");
                }
                ArrayList records = Records.Read(FoldersFile);
                records.Add(new string[] { fullName, recurse ? "1" : "0", managed ? "1" : "0", (description ?? "").Replace('\t', ' ') });
                Records.Write(FoldersFile, records);
            }
        }

        // The shows the expiration manager may delete to make room: those in managed folders.
        public PVSMedia[] GetManagedMedia() { return (PVSMedia[])Shows(true).ToArray(typeof(PVSMedia)); }
    }

    public class ExpirationManagerSingleton : MarshalByRefObject
    {
        // Stored: job guid, most shows to keep.
        const string ShowLimitsFile = "library/showlimits";
        // Stored: drive, enforce max occupied, max occupied bytes, enforce min free, min free bytes.
        const string DriveLimitsFile = "library/drives";

        public ShowLimits GetShowLimitsByGuid(Guid jobGuid)
        {
            foreach (string[] r in Records.Read(ShowLimitsFile))
                if (new Guid(r[0]) == jobGuid) return new ShowLimits(jobGuid, int.Parse(r[1]));
            return null;
        }

        public void SetShowLimits(ShowLimits limits) { Records.Put(ShowLimitsFile, limits.JobGuid.ToString(), limits.MaxShows.ToString()); }

        // A drive is named as the pages name it: the root of a path without its trailing '\'.
        static string Root(string path) { return Path.GetPathRoot(path).TrimEnd('\\'); }

        // The limits of a drive that holds library folders (null for any other drive), with the space
        // the managed shows on it take and the space left for recordings: the drive's free space and
        // what the shows that are not kept would free, within the limits.
        public DriveLimitProps GetDriveLimitsByName(string drive, PVSMedia[] managedMedia)
        {
            bool known = false;
            foreach (LibraryFolder f in new LibraryManagerSingleton().Folders) known |= string.Compare(Root(f.FullName), drive, true) == 0;
            if (!known) return null;
            DriveLimitProps limits = new DriveLimitProps();
            limits.Drive = drive;
            foreach (string[] r in Records.Read(DriveLimitsFile))
                if (r[0] == drive)
                {
                    limits.EnforceMaxOccupiedSpace = r[1] == "1";
                    limits.MaxOccupiedSpace = long.Parse(r[2]);
                    limits.EnforceMinFreeSpace = r[3] == "1";
                    limits.MinFreeSpace = long.Parse(r[4]);
                }
            long expirable = 0;
            foreach (PVSMedia m in managedMedia)
            {
                FileInfo file = new FileInfo(m.FullName);
                if (!file.Exists || string.Compare(Root(m.FullName), drive, true) != 0) continue;
                limits.OccupiedSpace += file.Length;
                if (!file.IsReadOnly) expirable += file.Length;
            }
            long available = new DriveInfo(drive).AvailableFreeSpace + expirable;
            if (limits.EnforceMinFreeSpace) available -= limits.MinFreeSpace;
            if (limits.EnforceMaxOccupiedSpace) available = Math.Min(available, limits.MaxOccupiedSpace - limits.OccupiedSpace + expirable);
            limits.AvailableSpace = Math.Max(0, available);
            return limits;
        }

        public void SetDriveLimits(DriveLimitProps limits)
        {
            Records.Put(DriveLimitsFile, limits.Drive, limits.EnforceMaxOccupiedSpace ? "1" : "0", limits.MaxOccupiedSpace.ToString(),
                limits.EnforceMinFreeSpace ? "1" : "0", limits.MinFreeSpace.ToString());
        }
    }
}
