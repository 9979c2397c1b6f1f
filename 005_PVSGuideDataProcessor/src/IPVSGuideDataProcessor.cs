/*
 * COM dual interface for rewriting guide files in place: one call each for lineup, program and
 * schedule files, the last two taking a full or diff flag.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Net.Mail;

namespace RalnoVia.BeyondTV
{
    [Guid("A6670DDD-E1A3-43A7-80B5-5FB35B6ED661")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPVSGuideDataProcessor
    {
        void LineupTransform(string sFilename);

        void ProgramTransform(string sFilename, bool bDiffUpdate);

        void EpisodeTransform(string sFilename, string sLineupID, bool bDiffUpdate);
    }
}
