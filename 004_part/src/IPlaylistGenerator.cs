/*
 * Declares a COM interface whose four methods all take only strings and return nothing, so any
 * results must leave through something other than return values.
 */
namespace RalnoVia
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The fixed GUID is the identity COM callers request; deriving only from IUnknown means calls
    /// go through the vtable, without IDispatch late binding.
    /// </summary>
    [Guid("16AB7A7E-0489-4b99-A2AC-ED7AAB3271BD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPlaylistGenerator
    {
        void Unlock(string sKey);
        
        void Calibrate(string sAudioStats, string sVideoStats);
        
        void Analyze(string sAudioStats, string sVideoStats,
            string sAudioAnalysis, string sVideoAnalysis);

        void Detect(string sAudioAnalysis, string sVideoAnalysis, string sCutlist);
    }
}
