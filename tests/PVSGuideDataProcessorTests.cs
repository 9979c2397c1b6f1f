/*
 * Runs the guide data processor example under Mono on a download file written per test, then reads
 * the rewritten file back. Rec builds the input records, and Transform writes them, runs the
 * example with a mode argument and returns the rewritten records. Find picks one output record by
 * a field, and its Single call fails if duplicates survive. The tests cover lineups, full and diff
 * program records, and full and diff episode records, each with its own field count and derived
 * fields.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace BeyondTV.Tests
{
    // Runs the example as the guide update service would, on a downloaded file the test writes.
    // The processor reads a record's children by position, so the input names them all <v>.
    public class PVSGuideDataProcessorTests
    {
        /// <summary>
        /// For example, Rec("ss-station", "A", "") gives
        /// &lt;ss-station&gt;&lt;v&gt;A&lt;/v&gt;&lt;v&gt;&lt;/v&gt;&lt;/ss-station&gt;. Values are
        /// concatenated raw, so markup characters in them are not escaped.
        /// </summary>
        static string Rec(string name, params string[] values)
        {
            return "<" + name + ">" + string.Concat(values.Select(v => "<v>" + v + "</v>")) + "</" + name + ">";
        }

        static XElement[] Transform(string args, params string[] records)
        {
            // Each call gets its own temporary folder, so the file count below sees only this run.
            string dir = Run.TempDir(), file = Path.Combine(dir, "download.xml");
            File.WriteAllText(file, "<download>" + string.Concat(records) + "</download>");
            // FILE in the arguments becomes the quoted path, so spaces in the temp path stay one
            // argument; the example must report rewriting that path.
            Assert.Contains("Rewrote " + file, Run.Mono("005_PVSGuideDataProcessor/example/bin/Debug/net48/PVSGuideDataProcessorExample.exe",
                args.Replace("FILE", "\"" + file + "\"")));
            // A single file afterwards means the download was rewritten in place and no side file
            // was left behind.
            Assert.Single(Directory.GetFiles(dir));
            return XDocument.Load(file).Root.Elements().ToArray();
        }

        // The rewritten record whose child `key` is `value`, as child name -> text.
        static System.Collections.Generic.Dictionary<string, string> Find(XElement[] records, string key, string value)
        {
            // Single throws unless exactly one record matches, so a duplicate key fails the
            // lookup. The dictionary is keyed by local name, so a repeated child name would also
            // throw.
            return records.Single(r => (string)r.Element(key) == value).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
        }

        [Fact]
        public void LineupBecomesAChannelCollectionWithoutDuplicates()
        {
            // WABC2 repeats WABC's channel 007 and station 10003, so it must be dropped as a
            // duplicate; only WABC and WNBC become channels.
            XElement[] output = Transform("lineup FILE",
                Rec("ss-station", "WABC", "WABC New York", "007", "1", "1", "10", "7", "10003", "ABC", "NY31519:-"),
                Rec("ss-station", "WABC2", "Same channel", "007", "0", "1", "11", "7", "10003", "ABC", "NY31519:-"),
                Rec("ss-station", "WNBC", "WNBC", "4", "0", "2", "12", "4", "10004", "NBC", "NY31519:-"));

            // The output holds two leading Property elements ahead of the channels.
            Assert.Equal(new[] { "Property", "Property", "Channel", "Channel" }, output.Select(e => e.Name.LocalName));
            Assert.Equal("True", (string)output[1].Element("Value"));
            // Each channel holds Property children of Name and Value, turned here into a lookup by
            // name.
            var channel = output[2].Elements().ToDictionary(p => (string)p.Element("Name"), p => (string)p.Element("Value"));
            Assert.Equal(11, channel.Count);
            Assert.Equal("WABC", channel["StationCallsign"]);
            Assert.Equal("7", channel["TMSChannel"]);
            Assert.Equal("TRUE", channel["Display"]);
            // The expected id begins with the padded channel 0007 and ends with the station number
            // 10003.
            Assert.Equal("0007000000010003", channel["UniqueChannelID"]);
        }

        [Fact]
        public void LineupWithNoReadableStationFails()
        {
            string file = Path.Combine(Run.TempDir(), "download.xml");
            // One station with a single empty field yields no channel, and the example must then
            // exit with 1.
            File.WriteAllText(file, "<download><ss-station><v/></ss-station></download>");
            Assert.Contains("Failed to transform any channels", Run.Mono("005_PVSGuideDataProcessor/example/bin/Debug/net48/PVSGuideDataProcessorExample.exe",
                "lineup \"" + file + "\"", expectExit: 1));
        }

        [Fact]
        public void FullProgramsGetTitlesKeysAndGenresAndLoseDuplicates()
        {
            // The third record repeats the first key; the first one is kept, so the description is
            // "Desc one" and the genre Drama, not Comedy.
            XElement[] output = Transform("program FILE",
                Rec("ss-progrec", "EP0123450001", "Desc one", "The Show", "Pilot", "", "Drama", "2005-01-01", "", "", ""),
                Rec("ss-progrec", "EP0123450002", "Desc two", "The Show", "Second", "", "", "", "", "", ""),
                Rec("ss-progrec", "EP0123450001", "Duplicate", "The Show", "Pilot", "", "Comedy", "", "", "", ""),
                Rec("ss-progrec", "MV0000123450000", "A film", "A Movie Título", "", "PG", "Western", "", "", "", "1999"));

            Assert.Equal(3, output.Length);
            var pilot = Find(output, "ss-databasekey", "EP0123450001");
            Assert.Equal(13, pilot.Count);
            Assert.Equal("Desc one", pilot["ss-desc"]);
            // The series key is taken from the database key: EP0123450001 gives 012345.
            Assert.Equal("012345", pilot["ss-serieskey"]);
            Assert.Equal("Show, The", pilot["ss-displaytitle"]);
            // A leading "The" moves to the end in both titles: "The Show" becomes "Show, The" for
            // display and "show the", lower case with no comma, for search.
            Assert.Equal("show the", pilot["ss-searchtitle"]);
            // The second episode has no genre of its own but shares series key 012345 with the
            // pilot, and gets Drama.
            Assert.Equal("Drama", Find(output, "ss-databasekey", "EP0123450002")["ss-genre"]);
            var movie = Find(output, "ss-databasekey", "MV0000123450000");
            Assert.Equal("Movies", movie["ss-title"]);
            Assert.Equal("A Movie Título", movie["ss-epititle"]);
            Assert.Equal("Movie Título, A", movie["ss-displaytitle"]);
            // The search title also drops accents, so Título becomes titulo.
            Assert.Equal("movie titulo a", movie["ss-searchtitle"]);
            // For the movie key MV0000123450000, the series key is 0000123450.
            Assert.Equal("0000123450", movie["ss-serieskey"]);
        }

        [Fact]
        public void DiffProgramsKeepTheirDiffAction()
        {
            // The trailing "diff" argument makes the eleventh value read as the record's diff
            // action.
            XElement[] output = Transform("program FILE diff",
                Rec("ss-progrec", "SH0123450000", "Desc", "An Hour", "", "", "News", "", "", "", "", "D"));

            var record = Find(output, "ss-databasekey", "SH0123450000");
            // 14 fields are the 13 of a full program record plus ss-diffaction.
            Assert.Equal(14, record.Count);
            Assert.Equal("Hour, An", record["ss-displaytitle"]);
            Assert.Equal("D", record["ss-diffaction"]);
        }

        [Fact]
        public void FullEpisodesGetChannelAndLineup()
        {
            // The lineup id argument is copied into every episode as ss-lineupID.
            XElement[] output = Transform("episode FILE NY31519:-",
                Rec("ss-schedrec", "EP0123450001", "10003", "2007-11-06T17:00:00", "2007-11-06T17:30:00", " 7", " 1 ", " 2"));

            var episode = Find(output, "ss-databasekey", "EP0123450001");
            Assert.Equal(9, episode.Count);
            // The channel " 7" is trimmed and zero-padded to four digits, giving 0007.
            Assert.Equal("0007", episode["ss-tmschan"]);
            Assert.Equal("NY31519:-", episode["ss-lineupID"]);
            Assert.Equal("0007000000010003", episode["ss-uniqueChannelID"]);
            Assert.Equal("2007-11-06T17:00:00", episode["ss-starttime2"]);
            // The part values " 1 " and " 2" are stored trimmed.
            Assert.Equal("1", episode["ss-partnum"]);
            Assert.Equal("2", episode["ss-numofparts"]);
        }

        [Fact]
        public void DiffEpisodesCarryProgramDataAndTimeslot()
        {
            // In the diff form, each schedule record carries its action after the channel, then
            // the program fields.
            XElement[] output = Transform("episode FILE NY31519:- diff",
                Rec("ss-schedrec", "EP0123450001", "10003", "2007-11-06T17:00:00", "2007-11-06T17:30:00", " 7", "A",
                    "Desc one", "The Show", "Pilot", "", "Drama", "", "", "", "", "0", "0"),
                Rec("ss-schedrec", "EP0123450002", "10003", "2007-11-06T17:30:00", "2007-11-06T18:00:00", "7", "U",
                    "", "The Show", "Second", "", "", "", "", "", "", "0", "0"),
                Rec("ss-schedrec", "MV0000123450000", "10004", "2007-11-06T20:00:00", "2007-11-06T22:00:00", "4", "A",
                    "A film", "An Old Film", "", "", "Western", "", "", "", "1950", "0", "0"));

            Assert.Equal(3, output.Length);
            // The timeslot is the unique channel id with the start time appended: 0007000000010003
            // followed by 2007-11-06T17:30:00.
            var second = Find(output, "ss-timeslot", "00070000000100032007-11-06T17:30:00");
            Assert.Equal(23, second.Count);
            Assert.Equal("EP0123450002", second["ss-databasekey"]);
            Assert.Equal("NY31519:-", second["ss-lineupID"]);
            // The second episode lists no genre but shares series 012345 with the first record, so
            // it gets Drama.
            Assert.Equal("Drama", second["ss-genre"]);
            Assert.Equal("show the", second["ss-searchtitle"]);
            Assert.Equal("U", second["ss-diffaction"]);
            var movie = Find(output, "ss-databasekey", "MV0000123450000");
            Assert.Equal("Movies", movie["ss-title"]);
            Assert.Equal("An Old Film", movie["ss-epititle"]);
            Assert.Equal("Old Film, An", movie["ss-displaytitle"]);
        }
    }
}
