// Plain stand-ins for the BeyondTV service's device layers: the recording engine's card builder
// (PVSRecordingEngineLib) and DirectShow utilities (PVSDXBaseLib). There are no capture cards here;
// the card builder reports a software encoder, and the monitor has the display modes shipped in
// stubs/defaults/Monitors. The other namespaces only exist for the code's using lines.
using System;

namespace PVSRecordingEngineLib
{
    public enum CAPTURECARD_TYPE
    {
        CAPTURECARD_TYPE_NULL,
        CAPTURECARD_TYPE_PVR350_PCI,
        CAPTURECARD_TYPE_TELLYMASTER_600,
        CAPTURECARD_TYPE_VIDEO,
        CAPTURECARD_TYPE_WDM_TV,
        CAPTURECARD_TYPE_VIDEO_TUNER
    }

    public interface IPVSCardBuilder
    {
        void GetProperty(string name, out string value);
    }

    public interface IPVSRecordingEngine
    {
        void CreateCardBuilder(string category, string displayName, CAPTURECARD_TYPE type, int index, ref IPVSCardBuilder builder);
    }

    public class PVSBaseEngineClass : IPVSRecordingEngine
    {
        class CardBuilder : IPVSCardBuilder
        {
            public void GetProperty(string name, out string value) { value = name == "HardwareEncoder" ? "FALSE" : ""; }
        }

        public void CreateCardBuilder(string category, string displayName, CAPTURECARD_TYPE type, int index, ref IPVSCardBuilder builder)
        {
            builder = new CardBuilder();
        }
    }
}

namespace PVSDXBaseLib
{
    public interface PVSDXUtil
    {
        void GetFriendlyNameFromCategoryAndDisplayName(ref Guid category, string displayName, out string friendlyName);
        void GetMonitorResolutions(out string resolutions);
    }

    public class PVSDXUtilClass : PVSDXUtil
    {
        public void GetFriendlyNameFromCategoryAndDisplayName(ref Guid category, string displayName, out string friendlyName)
        {
            friendlyName = displayName;
        }

        public void GetMonitorResolutions(out string resolutions) { resolutions = RalnoVia.BeyondTV.Store.Default("Monitors").Trim(); }
    }
}

namespace DShowNET { public static class Interop { } }
namespace PVSLibrary { public static class Interop { } }
namespace PVSWORKERDXLib { public static class Interop { } }
namespace BTVInteropBase { public static class Interop { } }
namespace BTVGuideUpdateManagerLib { public static class Interop { } }
namespace BTVGuideUpdateManagerSingleton { public static class Interop { } }
namespace RalnoVia.BeyondTV.BTVAPIWrapper { public static class Interop { } }
