// Stand-in for the BeyondTV library service (RalnoVia.BeyondTV.Library), which the pages reach over
// .NET Remoting: LibraryManagerSingleton (port 8131) and ExpirationManagerSingleton (port 8132),
// served by BTVServiceProgram. Library folders are folders on disk stored in the data folder.
using System;
using System.Collections;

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
        public DateTime SortableTime;
        public long Duration;
        public int GetCount() { return 0; }
        public void GetPropertyByIndex(int index, out string name, out string value) { name = null; value = null; }
    }

    [Serializable]
    public class LibraryFolder
    {
        public string FullName, Name, NameAndDescription, Description;
        public bool Recurse, Managed;
        public LibraryFolder[] SubFolders = new LibraryFolder[0];
        public PVSMedia[] AllShows = new PVSMedia[0];
        public ArrayList GetShowsByDate() { return new ArrayList(AllShows); }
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
        public long OccupiedSpace, AvailableSpace;
        public Int64 MaxOccupiedSpace, MinFreeSpace;
        public bool EnforceMaxOccupiedSpace, EnforceMinFreeSpace;
    }

    public class LibraryManagerSingleton : MarshalByRefObject
    {
        public LibraryFolder[] Folders { get { return new LibraryFolder[0]; } }
        public PVSMedia GetItemByFullname(string fullName) { return null; }
        public void DeleteMedia(string fullName) { }
        public void EditMedia(string fullName, PropertyBag props) { }
        public PVSMedia[] FlatViewByDate() { return new PVSMedia[0]; }
        public PropertyBag[] GetSeries() { return new PropertyBag[0]; }
        public PVSMedia[] GetItemsBySeries(string series) { return new PVSMedia[0]; }
        public LibraryFolder GetFolderByFullname(string fullName) { return null; }
        public PropertyBag[] GetFolders() { return new PropertyBag[0]; }
        public void RemoveFolder(string fullName) { }
        public void AddFolder(string fullName, bool recurse, bool managed, string description, bool notify) { }
        public PVSMedia[] GetManagedMedia() { return new PVSMedia[0]; }
    }

    public class ExpirationManagerSingleton : MarshalByRefObject
    {
        public ShowLimits GetShowLimitsByGuid(Guid jobGuid) { return null; }
        public void SetShowLimits(ShowLimits limits) { }
        public DriveLimitProps GetDriveLimitsByName(string drive, PVSMedia[] managedMedia) { return null; }
        public void SetDriveLimits(DriveLimitProps limits) { }
    }
}
