/*
 * Holds broadcast guide data in four plain classes whose public fields callers fill and read
 * directly, with no methods or checks. Episode records carry airing times and channel identity.
 * Program records carry descriptive metadata. Lineup records describe stations. Episode and
 * program records share sDatabaseKey, while episode and lineup records share the channel and
 * lineup identifiers, so those values can link records across types.
 */
namespace RalnoVia.BeyondTV
{
    /// <summary>
    /// ComVisible(false) keeps the class out of COM type export even when the assembly is
    /// COM-visible; the other three classes carry the same attribute.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PVSEpisodeRecord
    {
        /// <summary>
        /// Fields have no initializers, so each string starts as null and dOpinionScore starts at 0
        /// until a caller assigns it.
        /// </summary>
        public string sDatabaseKey;
        public string sTmsChannel;
        public string sStationNumber;
        public string sLineupID;
        public string sUniqueChannelID;
        public string sStartTime;
        public string sEndTime;
        public string sPartNumber;
        public string sParts;
        public string sDiffAction;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class PVSProgramRecord
    {
        public string sDatabaseKey;
        public string sDesc;
        public string sTitle;
        public string sEpisodeTitle;
        public string sMPAA;
        public string sGenre;
        public string sOriginalAirDate;
        public string sActors;
        public string sCredits;
        public string sMovieYear;
        public string sDisplayTitle;
        public string sSearchTitle;
        public string sSeriesKey;
        public double dOpinionScore;
        public string sDiffAction;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class PVSLineupRecord
    {
        /// <summary>
        /// Unlike the other three record classes, the lineup record has no sDiffAction field.
        /// </summary>
        public string sCallSign;
        public string sStationName;
        public string sTmsChannel;
        public string sStationDisplay;
        public string sServiceTier;
        public string sRowID;
        public string sUserChannelIndex;
        public string sStationNumber;
        public string sStationAffiliation;
        public string sLineupID;
        public string sUniqueChannelID;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class PVSDiffRecord
    {
        /// <summary>
        /// The diff record contains every episode field and every program field, plus sCallSign and
        /// sStationName from the lineup record; sTimeSlot appears only here.
        /// </summary>
        public string sDatabaseKey;
        public string sTmsChannel;
        public string sStationNumber;
        public string sLineupID;
        public string sUniqueChannelID;
        public string sStartTime;
        public string sEndTime;
        public string sPartNumber;
        public string sParts;
        public string sDesc;
        public string sTitle;
        public string sEpisodeTitle;
        public string sMPAA;
        public string sGenre;
        public string sOriginalAirDate;
        public string sActors;
        public string sCredits;
        public string sMovieYear;
        public string sCallSign;
        public string sStationName;
        public string sDisplayTitle;
        public string sSearchTitle;
        public string sSeriesKey;
        public string sTimeSlot;
        public double dOpinionScore;
        public string sDiffAction;
    }
}
