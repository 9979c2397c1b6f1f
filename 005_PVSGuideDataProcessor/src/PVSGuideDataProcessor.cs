/*
 * Rewrites downloaded guide XML files in place for three kinds of data: a channel lineup, program
 * records and schedule records. Each public entry point streams the source with XmlTextReader and
 * builds typed records field by field. It derives extra values (padded unique channel IDs,
 * article-moved display titles, searchable titles, series keys, time slots) and writes a new
 * UTF-16 file with XmlTextWriter. That file either replaces the source or feeds a second pass that
 * writes over the source. Program and diff schedule data take two passes: the first derives
 * traits, and for programs drops repeated database keys; the second groups records by title and
 * fills blank genres with that title's most frequent genre. Apart from the read-only translation
 * table, no state outlives a call.
 */
namespace RalnoVia.BeyondTV
{
    using System;
    using System.Text;

    using System.IO;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Collections;

    using RalnoVia.BeyondTV;

    /// <summary>
    /// Summary description for PVSGuideDataProcessor.
    /// </summary>
    /// <remarks>
    /// This class implements the methods required by 
    /// the <c>IPVSGuideDataProcessor</c> interface.
    /// </remarks>
    [Guid("68C1A3CA-EE84-4c9b-9526-D971F63C829B")]
    [ClassInterface(ClassInterfaceType.None)]
    public class PVSGuideDataProcessor : IPVSGuideDataProcessor
    {
        /// <summary>
        /// Public parameterless constructor, as COM activation needs; the object holds no per-call
        /// state.
        /// </summary>
        public PVSGuideDataProcessor()
        {
        }

        #region IPVSGuideDataProcessor Members

        // Called after listing info has been downloaded from the PVS
        public void LineupTransform(string sFilename)
        {
            // The new lineup goes to a side file named after the source and is then copied over
            // the source, so if TransformChannels throws, the copy never runs and the source keeps
            // its old content.
            try
            {
                TransformChannels(sFilename, sFilename + ".padded_channels.xml");

                // overwrite original file with encoded version
                File.Copy(sFilename + ".padded_channels.xml", sFilename, true);

                // delete working file
                try
                {
                    // A failed delete only leaves the side file behind; the source already holds
                    // the new content, so the error is traced and not rethrown.
                    File.Delete(sFilename + ".padded_channels.xml");
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }
            }
            catch (Exception xcpt)
            {
                System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                // Two collections plus a wait for finalizers give readers and writers abandoned
                // mid-pass, now unreachable, a chance to release their files before the exception
                // reaches the caller.
                System.GC.Collect();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                throw xcpt;
            }

        }
        // xml file should already exist in the data folder - open it up, modify it, and save it again
        public void ProgramTransform(string sFilename, bool bDiffUpdate)
        {

            try
            {
               // GenerateSearchableTraits reads the source and writes enriched, key-deduplicated
               // records to a side file. The bDiffUpdate flag must be the same in both calls
               // because it decides whether each record carries an ss-diffaction element after
               // ss-movieyear.
               GenerateSearchableTraits(sFilename, sFilename + ".searchable_titles.xml", bDiffUpdate);
               // PatchGenres reads the whole side file before it opens sFilename for writing, so
               // the source is fully consumed before being overwritten, and a failure in the first
               // pass leaves it untouched.
               PatchGenres(sFilename + ".searchable_titles.xml", sFilename, bDiffUpdate);

               try
                {
                    File.Delete(sFilename + ".searchable_titles.xml");
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }
            }
            catch (Exception xcpt)
            {
                System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                System.GC.Collect();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                throw xcpt;
            }
            // The collection also runs on success here, after both passes have closed their files.
            System.GC.Collect();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

    
        public void EpisodeTransform(string sFilename, string sLineupID, bool bDiffUpdate)
        {
            // The flag picks the file layout: a diff file carries program fields inside each
            // schedule record and gets the two-pass genre treatment, while a full file holds
            // schedule fields only and is rewritten in one pass.
            if (bDiffUpdate)
            {
                DiffEpisodeTransform(sFilename, sLineupID);
            }
            else
            {
                FullEpisodeTransform(sFilename, sLineupID);
            }
        }


        public void FullEpisodeTransform(string sFilename, string sLineupID)
        {
            try
            {
                // Same side-file, copy-over, delete sequence as LineupTransform; the caller's
                // lineup ID is stamped onto each written schedule record.
                FullParseEpisodes(sFilename, sFilename + ".parsed_episodes.xml", sLineupID);

                // overwrite original file with encoded version
                File.Copy(sFilename + ".parsed_episodes.xml", sFilename, true);

                // delete working file
                try
                {
                    File.Delete(sFilename + ".parsed_episodes.xml");
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }
            }
            catch (Exception xcpt)
            {
                System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                System.GC.Collect();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                throw xcpt;
            }

        }

        public void DiffEpisodeTransform(string sFilename, string sLineupID)
        {
            try
            {
                // Two passes through a side file as in ProgramTransform, but schedule records are
                // not deduplicated here, and the second pass writes straight over the source.
                DiffGenerateSearchableTraits(sFilename, sFilename + ".searchable_titles.xml", sLineupID);
                DiffPatchGenres(sFilename + ".searchable_titles.xml", sFilename);

                try
                {
                    File.Delete(sFilename + ".searchable_titles.xml");
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }
            }

            catch (Exception xcpt)
            {
                System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                System.GC.Collect();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                throw xcpt;
            }
            System.GC.Collect();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        #endregion


        /// <summary>
        /// Streams station records from the source and writes a ChannelCollection whose Channel
        /// elements are lists of Name/Value Property pairs, preceded by two collection-level
        /// properties. Stations are keyed by lineup ID plus unique channel ID, and only the first
        /// station read for a key is written.
        /// </summary>
        private void TransformChannels(string sFilename, string sOutputFilename)
        {
            // iChannelCount counts each ss-station node met and iBadRecCount those that threw; the
            // pass fails only when both are non-zero and equal, so an input with no stations still
            // succeeds with an otherwise empty collection.
            int iChannelCount = 0;
            int iBadRecCount = 0;

            // this prevents files from getting large - there is TMS data associated with each
            // show, and TV data in particuler tends to enumerate this for each episode.
            Hashtable hashRecordsAdded = new Hashtable();

            // Setting a null resolver keeps the reader from fetching external DTDs or entities the
            // file refers to.
            XmlTextReader reader = new XmlTextReader(sFilename);
            reader.XmlResolver = null;
            // Output is UTF-16 (Encoding.Unicode) whatever the input encoding was.
            XmlTextWriter writer = new XmlTextWriter(sOutputFilename, Encoding.Unicode);
            string sCollectionName = "ChannelCollection";

            // Parse the file and transform the data
            reader.WhitespaceHandling = WhitespaceHandling.None;
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteStartElement(sCollectionName);
            WriteProperty(writer, "Name", "RalnoVia.Net Lineup");
            WriteProperty(writer, "DalmeRenLineup", "True");

            // The ten ReadElementString calls below consume consecutive elements, so their order
            // must match the element order of the downloaded station record exactly; any mismatch
            // puts values in the wrong fields or throws.
            while (reader.Read())
            {
                if (reader.Name == "ss-station")
                {
                    iChannelCount++;
                    try
                    {
                        string sKey;
                        PVSLineupRecord record = new PVSLineupRecord();

                        // A station whose elements are missing or out of step throws here and is
                        // counted as bad.
                        record.sCallSign = reader.ReadElementString();
                        record.sStationName = reader.ReadElementString();
                        record.sTmsChannel = reader.ReadElementString();
                        record.sStationDisplay = reader.ReadElementString();
                        record.sServiceTier = reader.ReadElementString();
                        record.sRowID = reader.ReadElementString();
                        record.sUserChannelIndex = reader.ReadElementString();
                        record.sStationNumber = reader.ReadElementString();
                        record.sStationAffiliation = reader.ReadElementString();
                        record.sLineupID = reader.ReadElementString();
                        // For TMS channel "7" and station number "11234" this gives "0007" +
                        // "000000011234" = "0007000000011234"; PadLeft never truncates, so longer
                        // inputs give longer IDs.
                        record.sUniqueChannelID = record.sTmsChannel.PadLeft(4, '0') + record.sStationNumber.PadLeft(12, '0');

                        // Keying on lineup plus channel ID lets one channel appear once in each
                        // lineup; a repeat within the same lineup is dropped even if its other
                        // fields differ.
                        sKey = record.sLineupID + record.sUniqueChannelID;
                        if (!hashRecordsAdded.Contains(sKey))
                        {
                            hashRecordsAdded.Add(sKey, null);
                            // Leading zeros are stripped only after the ID is built, so the ID
                            // keeps the padded form while the written TMSChannel does not: "0007"
                            // is written as "7", and "0000" becomes an empty string.
                            record.sTmsChannel = record.sTmsChannel.TrimStart('0');
                            WriteChannel(writer, record);
                        }
                    }
                    catch (Exception xcpt)
                    {
                        // A malformed station is counted and skipped; reading continues from
                        // wherever the reader stopped.
                        System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                        iBadRecCount++;
                    }
                }
            }
            reader.Close();

            writer.WriteEndElement();
            writer.Close();
            // The exception comes after the writer is closed, so the side file exists, but
            // LineupTransform then skips the copy and the source keeps its old content.
            if ((iChannelCount != 0) && (iChannelCount == iBadRecCount))
            {
                throw new Exception("Failed to transform any channels");
            }
        }

        /// <summary>
        /// Copies each downloaded schedule record to the output in a new element order, adding the
        /// caller's lineup ID and the unique channel ID; nothing is deduplicated, so repeated
        /// records pass through.
        /// </summary>
        private void FullParseEpisodes(string sFilename, string sOutputFilename, string sLineupID)
        {
            int iEpisodeCount = 0;
            int iBadRecCount = 0;

            XmlTextReader reader = new XmlTextReader(sFilename);
            reader.XmlResolver = null;
            XmlTextWriter writer = new XmlTextWriter(sOutputFilename, Encoding.Unicode);

            // Parse the file and transform the data

            reader.WhitespaceHandling = WhitespaceHandling.None;
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteStartElement("ss-schedulerecords");

            while (reader.Read())
            {
                if (reader.Name == "ss-schedrec")
                {
                    iEpisodeCount++;
                    try
                    {
                        PVSEpisodeRecord record = new PVSEpisodeRecord();
                        // Read order is key, station number, start, end, TMS channel, part number,
                        // number of parts, and must match the downloaded file.
                        record.sDatabaseKey = reader.ReadElementString();
                        record.sStationNumber = reader.ReadElementString();
                        record.sStartTime = reader.ReadElementString();
                        record.sEndTime = reader.ReadElementString();
                        // The channel is trimmed and padded to four digits at read time, so the
                        // later PadLeft when building the ID changes nothing and the written
                        // ss-tmschan keeps its zeros, unlike the lineup output.
                        record.sTmsChannel = reader.ReadElementString().Trim().PadLeft(4, '0');
                        record.sPartNumber = reader.ReadElementString().Trim();
                        record.sParts = reader.ReadElementString().Trim();
                        // The lineup ID is not read from the record; each written record gets the
                        // caller's value.
                        record.sLineupID = sLineupID;
                        record.sUniqueChannelID = record.sTmsChannel.PadLeft(4, '0') + record.sStationNumber.PadLeft(12, '0');
                        WriteEpisodeRecord(writer, record);
                    }
                    catch (Exception xcpt)
                    {
                        System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                        iBadRecCount++;
                    }
                }
            }
            reader.Close();

            writer.WriteEndElement();
            writer.Close();

            if ((iEpisodeCount != 0) && (iEpisodeCount == iBadRecCount))
            {
                throw new Exception("Failed to parse any episodes.");
            }
        }


        /// <summary>
        /// First program pass: reads each ss-progrec, adds display title, search title and series
        /// key, and writes only the first record read for each database key.
        /// </summary>
        private void GenerateSearchableTraits(string sFilename, string sOutputFilename, bool bDiffUpdate)
        {

            int iProgramCount = 0;
            int iBadRecCount = 0;

            // this prevents files from getting large - there is TMS data associated with each
            // show, and TV data in particuler tends to enumerate this for each episode.
            Hashtable hashRecordsAdded = new Hashtable();

            XmlTextReader reader = new XmlTextReader(sFilename);
            reader.XmlResolver = null;
            XmlTextWriter writer = new XmlTextWriter(sOutputFilename, Encoding.Unicode);

            // Parse the file and transform the data
            reader.WhitespaceHandling = WhitespaceHandling.None;
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteStartElement("ss-programrecords");

            while (reader.Read())
            {
                if (reader.Name == "ss-progrec")
                {
                    iProgramCount++;
                    try
                    {
                        PVSProgramRecord record = new PVSProgramRecord();
                        // Read order is key, description, title, episode title, rating, genre, air
                        // date, actors, credits, movie year, and must match the downloaded program
                        // file.
                        record.sDatabaseKey = reader.ReadElementString();
                        record.sDesc = reader.ReadElementString();
                        record.sTitle = reader.ReadElementString();
                        record.sEpisodeTitle = reader.ReadElementString();
                        record.sMPAA = reader.ReadElementString();
                        record.sGenre = reader.ReadElementString();
                        record.sOriginalAirDate = reader.ReadElementString();
                        record.sActors = reader.ReadElementString();
                        record.sCredits = reader.ReadElementString();
                        record.sMovieYear = reader.ReadElementString();
                        // Diff program files carry one more element, the diff action, after the
                        // movie year; the flag must match the file or later fields are read out of
                        // step.
                        if (bDiffUpdate)
                        {
                            record.sDiffAction = reader.ReadElementString();
                        }

                        // The derived titles come from the original title before the movie swap
                        // below: a movie titled "The Long Road" gets display title "Long Road,
                        // The" and search title "long road the", while its ss-title becomes
                        // "Movies".
                        record.sDisplayTitle = MoveOpeningArticle(record.sTitle);
                        record.sSearchTitle = GenerateSearchableTitle(record.sDisplayTitle);
                        record.sSeriesKey = GenerateSeriesKey(record.sDatabaseKey);
                        // Keys starting "MV" move the real title into the episode title and share
                        // the fixed title "Movies", which makes PatchGenres treat all movies as
                        // one genre group.
                        if (record.sDatabaseKey.StartsWith("MV"))
                        {
                            record.sEpisodeTitle = record.sTitle;
                            record.sTitle = "Movies";
                        }

                        // The first record read for a key wins; later ones with the same key are
                        // dropped even if their fields differ, and an exception before this point
                        // skips the record without marking its key.
                        if (!hashRecordsAdded.Contains(record.sDatabaseKey))
                        {
                            hashRecordsAdded.Add(record.sDatabaseKey, null);
                            WriteProgramRecord(writer, record, bDiffUpdate);
                        }
                    }
                    catch (Exception xcpt)
                    {
                        System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                        iBadRecCount++;
                    }
                }
            }
            reader.Close();

            writer.WriteEndElement();
            writer.Close();

            if ((iProgramCount != 0) && (iProgramCount == iBadRecCount))
            {
                // A message-less exception signals that every program record seen failed.
                throw new Exception();
            }
        }


        /// <summary>
        /// First diff pass: each ss-schedrec carries schedule and program fields together. It
        /// derives the same titles and series key as GenerateSearchableTraits, plus lineup ID,
        /// unique channel ID and time slot, and writes every record without deduplication.
        /// </summary>
        private void DiffGenerateSearchableTraits(string sFilename, string sOutputFilename, string sLineupID)
        {
            int iEpisodeCount = 0;
            int iBadRecCount = 0;

            XmlTextReader reader = new XmlTextReader(sFilename);
            reader.XmlResolver = null;
            XmlTextWriter writer = new XmlTextWriter(sOutputFilename, Encoding.Unicode);


            // Parse the file and transform the data
            reader.WhitespaceHandling = WhitespaceHandling.None;
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteStartElement("ss-schedulerecords");

            while (reader.Read())
            {
                if (reader.Name == "ss-schedrec")
                {
                    iEpisodeCount++;
                    try
                    {
                        PVSDiffRecord record = new PVSDiffRecord();
                        // Read order (key, station, start, end, channel, diff action, program
                        // fields, part number, number of parts) must match the downloaded diff
                        // file; WriteDiffEpisodeRecord writes a different order, which
                        // DiffPatchGenres expects.
                        record.sDatabaseKey = reader.ReadElementString();
                        record.sStationNumber = reader.ReadElementString();
                        record.sStartTime = reader.ReadElementString();
                        record.sEndTime = reader.ReadElementString();
                        record.sTmsChannel = reader.ReadElementString().Trim().PadLeft(4, '0');
                        record.sDiffAction = reader.ReadElementString();
                        record.sDesc = reader.ReadElementString();
                        record.sTitle = reader.ReadElementString();
                        record.sEpisodeTitle = reader.ReadElementString();
                        record.sMPAA = reader.ReadElementString();
                        record.sGenre = reader.ReadElementString();
                        record.sOriginalAirDate = reader.ReadElementString();
                        record.sActors = reader.ReadElementString();
                        record.sCredits = reader.ReadElementString();
                        record.sMovieYear = reader.ReadElementString();
                        record.sPartNumber = reader.ReadElementString().Trim();
                        record.sParts = reader.ReadElementString().Trim();

                        record.sDisplayTitle = MoveOpeningArticle(record.sTitle);
                        record.sSearchTitle = GenerateSearchableTitle(record.sDisplayTitle);
                        record.sSeriesKey = GenerateSeriesKey(record.sDatabaseKey);
                        // As in the program pass, movie records take "Movies" as title after their
                        // display and search titles were built from the real one.
                        if (record.sDatabaseKey.StartsWith("MV"))
                        {
                            record.sEpisodeTitle = record.sTitle;
                            record.sTitle = "Movies";
                        }

                        record.sLineupID = sLineupID;
                        // With TMS channel "7" and station "11234" the ID is "0007000000011234",
                        // and the time slot is that ID followed directly by the start time string,
                        // with no separator.
                        record.sUniqueChannelID = record.sTmsChannel.PadLeft(4, '0') + record.sStationNumber.PadLeft(12, '0');

                        // now that the records are created, create the TimeSlot
                        record.sTimeSlot = record.sUniqueChannelID + record.sStartTime;

                        // Written per airing; the same program key can appear in many records
                        // here.
                        WriteDiffEpisodeRecord(writer, record);
                    }
                    catch (Exception xcpt)
                    {
                        System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                        iBadRecCount++;
                    }
                }
            }
            reader.Close();

            writer.WriteEndElement();
            writer.Close();

            if ((iEpisodeCount != 0) && (iEpisodeCount == iBadRecCount))
            {
                throw new Exception();
            }
        }


        /// <summary>
        /// Second program pass: loads every record of the side file into lists keyed by title,
        /// fills each blank genre with the genre seen most often under that title, then writes all
        /// records out to sOutputFileName.
        /// </summary>
        private void PatchGenres(string sFilename, string sOutputFileName, bool bDiffUpdate)
        {
            XmlTextReader reader = new XmlTextReader(sFilename);
            reader.XmlResolver = null;

            // Parse the file and transform the data
            Hashtable hashProgramsByTitle = new Hashtable();

            reader.WhitespaceHandling = WhitespaceHandling.None;

            while (reader.Read())
            {
                try
                {

                    if (reader.Name == "ss-progrec")
                    {
                        PVSProgramRecord record = new PVSProgramRecord();
                        // These reads follow WriteProgramRecord's element order exactly, including
                        // the optional diff action, so changing that writer means changing this
                        // list too.
                        record.sDatabaseKey = reader.ReadElementString();
                        record.sSeriesKey = reader.ReadElementString();
                        record.sDesc = reader.ReadElementString();
                        record.sTitle = reader.ReadElementString();
                        record.sDisplayTitle = reader.ReadElementString();
                        record.sSearchTitle = reader.ReadElementString();
                        record.sEpisodeTitle = reader.ReadElementString();
                        record.sMPAA = reader.ReadElementString();
                        record.sGenre = reader.ReadElementString();
                        record.sOriginalAirDate = reader.ReadElementString();
                        record.sActors = reader.ReadElementString();
                        record.sCredits = reader.ReadElementString();
                        record.sMovieYear = reader.ReadElementString();
                        if (bDiffUpdate)
                        {
                            record.sDiffAction = reader.ReadElementString();
                        }

                        // Grouping uses the raw ss-title, so titles that differ only in case fall
                        // into separate groups, while all movies share the group "Movies".
                        if (hashProgramsByTitle.Contains(record.sTitle))
                        {
                            ArrayList arrayRecords = (ArrayList)hashProgramsByTitle[record.sTitle];
                            arrayRecords.Add(record);
                        }
                        else
                        {
                            ArrayList arrayRecords = new ArrayList();
                            arrayRecords.Add(record);
                            hashProgramsByTitle.Add(record.sTitle, arrayRecords);
                        }
                    }
                }
                catch (Exception xcpt)
                {
                    // A record that fails to read is traced and left out of the output; this pass
                    // keeps no failure count and does not throw because of bad records.
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }
            }
            reader.Close();

            // Now we have a hashtable for each unique show.  Some of these will have blank genres, so for each one
            // we create a hashtable of all of the different genres, with a count of # of times that genre occurs for
            // the show. Then we patch the empty genres with the genre that has the highest count

            foreach (ArrayList arrayPrograms in hashProgramsByTitle.Values)
            {
                try
                {
                    // Blank genres are not counted. For a title whose records have genres "Drama",
                    // "Drama", "Comedy" and "", the counts are Drama 2 and Comedy 1, so the blank
                    // becomes "Drama".
                    Hashtable hashGenres = new Hashtable();
                    foreach (PVSProgramRecord record in arrayPrograms)
                    {
                        if (record.sGenre.Length > 0)
                        {
                            if (hashGenres.Contains(record.sGenre))
                            {
                                int count = (int)hashGenres[record.sGenre];
                                hashGenres[record.sGenre] = count + 1;
                            }
                            else
                            {
                                hashGenres.Add(record.sGenre, 1);
                            }
                        }
                    }
                    int iHighestCount = 0;
                    string sHighestGenre = "";
                    foreach (string sGenre in hashGenres.Keys)
                    {
                        int iCount = (int)hashGenres[sGenre];
                        // The strict comparison keeps the first genre to reach the top count in
                        // Hashtable key order, not input order, so a tie goes to whichever key
                        // enumerates first; if no record in the group has a genre, sHighestGenre
                        // stays empty and blanks stay blank.
                        if (iCount > iHighestCount)
                        {
                            iHighestCount = iCount;
                            sHighestGenre = sGenre;
                        }

                    }
                    foreach (PVSProgramRecord record in arrayPrograms)
                    {
                        if (record.sGenre.Length == 0)
                        {
                            record.sGenre = sHighestGenre;
                        }
                    }
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }
            }


            // Get the records back out of the hashtable and into a file and write them all
            XmlTextWriter writer = new XmlTextWriter(sOutputFileName, Encoding.Unicode);

            // The writer is opened only after all reading has finished, which lets
            // ProgramTransform pass the original source as the target while the side file is the
            // input.
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteStartElement("ss-programrecords");

            // Records come out grouped by title in Hashtable order, not in the order they were
            // read.
            foreach (ArrayList arrayPrograms in hashProgramsByTitle.Values)
            {
                try
                {
                    foreach (PVSProgramRecord record in arrayPrograms)
                    {
                        try
                        {
                            WriteProgramRecord(writer, record, bDiffUpdate);

                        }
                        catch (Exception xcpt)
                        {
                            System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");

                        }
                    }
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }

            }

            writer.WriteEndElement();
            writer.Close();
        }

        /// <summary>
        /// Diff counterpart of PatchGenres: reads the merged schedule records written by
        /// WriteDiffEpisodeRecord, groups them by title, fills blank genres the same way and writes
        /// them all back with WriteDiffEpisodeRecord.
        /// </summary>
        private void DiffPatchGenres(string sFilename, string sOutputFileName)
        {
            XmlTextReader reader = new XmlTextReader(sFilename);
            reader.XmlResolver = null;

            // Parse the file and transform the data
            Hashtable hashProgramsByTitle = new Hashtable();

            reader.WhitespaceHandling = WhitespaceHandling.None;

            while (reader.Read())
            {
                try
                {
                    if (reader.Name == "ss-schedrec")
                    {
                        PVSDiffRecord record = new PVSDiffRecord();
                        // These reads mirror WriteDiffEpisodeRecord's element order, schedule
                        // fields first and program fields after, ending with the diff action.
                        record.sTimeSlot = reader.ReadElementString();
                        record.sTmsChannel = reader.ReadElementString();
                        record.sStationNumber = reader.ReadElementString();
                        record.sLineupID = reader.ReadElementString();
                        record.sUniqueChannelID = reader.ReadElementString();
                        record.sStartTime = reader.ReadElementString();
                        record.sEndTime = reader.ReadElementString();
                        record.sPartNumber = reader.ReadElementString().Trim();
                        record.sParts = reader.ReadElementString().Trim();

                        record.sDatabaseKey = reader.ReadElementString();
                        record.sSeriesKey = reader.ReadElementString();
                        record.sDesc = reader.ReadElementString();
                        record.sTitle = reader.ReadElementString();
                        record.sDisplayTitle = reader.ReadElementString();
                        record.sSearchTitle = reader.ReadElementString();
                        record.sEpisodeTitle = reader.ReadElementString();
                        record.sMPAA = reader.ReadElementString();
                        record.sGenre = reader.ReadElementString();
                        record.sOriginalAirDate = reader.ReadElementString();
                        record.sActors = reader.ReadElementString();
                        record.sCredits = reader.ReadElementString();
                        record.sMovieYear = reader.ReadElementString();
                        record.sDiffAction = reader.ReadElementString();

                        // Each airing is its own record here, so genre counts are per airing: a
                        // title aired three times as "News" and once with no genre gets "News" for
                        // the blank one.
                        if (hashProgramsByTitle.Contains(record.sTitle))
                        {
                            ArrayList arrayRecords = (ArrayList)hashProgramsByTitle[record.sTitle];
                            arrayRecords.Add(record);
                        }
                        else
                        {
                            ArrayList arrayRecords = new ArrayList();
                            arrayRecords.Add(record);
                            hashProgramsByTitle.Add(record.sTitle, arrayRecords);
                        }
                    }
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }
            }
            reader.Close();

            // Now we have a hashtable for each unique show.  Some of these will have blank genres, so for each one
            // we create a hashtable of all of the different genres, with a count of # of times that genre occurs for
            // the show. Then we patch the empty genres with the genre that has the highest count

            foreach (ArrayList arrayPrograms in hashProgramsByTitle.Values)
            {
                try
                {
                    Hashtable hashGenres = new Hashtable();
                    foreach (PVSDiffRecord record in arrayPrograms)
                    {
                        if (record.sGenre.Length > 0)
                        {
                            if (hashGenres.Contains(record.sGenre))
                            {
                                int count = (int)hashGenres[record.sGenre];
                                hashGenres[record.sGenre] = count + 1;
                            }
                            else
                            {
                                hashGenres.Add(record.sGenre, 1);
                            }
                        }
                    }
                    int iHighestCount = 0;
                    string sHighestGenre = "";
                    foreach (string sGenre in hashGenres.Keys)
                    {
                        int iCount = (int)hashGenres[sGenre];
                        if (iCount > iHighestCount)
                        {
                            iHighestCount = iCount;
                            sHighestGenre = sGenre;
                        }

                    }
                    foreach (PVSDiffRecord record in arrayPrograms)
                    {
                        if (record.sGenre.Length == 0)
                        {
                            record.sGenre = sHighestGenre;
                        }
                    }
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }

            }


            // Get the records back out of the hashtable and into a file and write them all
            XmlTextWriter writer = new XmlTextWriter(sOutputFileName, Encoding.Unicode);

            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteStartElement("ss-schedulerecords");

            // As in PatchGenres, the output follows Hashtable group order rather than input order,
            // and a record that fails to write is traced and skipped.
            foreach (ArrayList arrayPrograms in hashProgramsByTitle.Values)
            {
                try
                {
                    foreach (PVSDiffRecord record in arrayPrograms)
                    {
                        try
                        {
                            WriteDiffEpisodeRecord(writer, record);

                        }
                        catch (Exception xcpt)
                        {
                            System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                        }
                    }
                }
                catch (Exception xcpt)
                {
                    System.Diagnostics.Trace.Write("Exception " + xcpt.Message + xcpt.StackTrace + "\r\n");
                }

            }

            writer.WriteEndElement();
            writer.Close();
        }



        /// <summary>
        /// Writes one Channel element as Name/Value Property pairs; Display is "TRUE" only when the
        /// station display value was exactly "1", and anything else, including "01" or an empty
        /// value, gives "FALSE".
        /// </summary>
        private void WriteChannel(XmlTextWriter writer, PVSLineupRecord record)
        {
            // Write the <Channel> element
            writer.WriteStartElement("Channel");
            string val = "FALSE";
            if (record.sStationDisplay == "1")
            {
                val = "TRUE";
            }
            WriteProperty(writer, "StationCallsign", record.sCallSign);
            WriteProperty(writer, "StationName", record.sStationName);
            WriteProperty(writer, "TMSChannel", record.sTmsChannel);
            WriteProperty(writer, "Display", val);
            WriteProperty(writer, "ServiceTier", record.sServiceTier);
            WriteProperty(writer, "RowID", record.sRowID);
            WriteProperty(writer, "UserChannelIndex", record.sUserChannelIndex);
            WriteProperty(writer, "StationNumber", record.sStationNumber);
            WriteProperty(writer, "StationAffiliation", record.sStationAffiliation);
            WriteProperty(writer, "LineupID", record.sLineupID);
            WriteProperty(writer, "UniqueChannelID", record.sUniqueChannelID);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Emits a Property element holding a Name element and a Value element; WriteString escapes
        /// markup characters in both, so callers pass raw text.
        /// </summary>
        private void WriteProperty(XmlTextWriter writer,  string name, string val)
        {
            writer.WriteStartElement("Property");
            writer.WriteStartElement("Name");
            writer.WriteString(name);
            writer.WriteEndElement();
            writer.WriteStartElement("Value");
            writer.WriteString(val);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }


        /// <summary>
        /// Writes a lineup record in station form, one child element per field in the same field
        /// order TransformChannels reads, plus the unique channel ID at the end.
        /// </summary>
        private void WriteStationRecord(XmlTextWriter writer, PVSLineupRecord record)
        {
            // Write the station element
            writer.WriteStartElement("ss-station");
            writer.WriteStartElement("ss-callsign");
            writer.WriteString(record.sCallSign);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-stationname");
            writer.WriteString(record.sStationName);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-tmschan");
            writer.WriteString(record.sTmsChannel);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-stationdisplay");
            writer.WriteString(record.sStationDisplay);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-servicetier");
            writer.WriteString(record.sServiceTier);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-rowid");
            writer.WriteString(record.sRowID);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-userchanindex");
            writer.WriteString(record.sUserChannelIndex);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-stationnum");
            writer.WriteString(record.sStationNumber);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-stationaffiliation");
            writer.WriteString(record.sStationAffiliation);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-lineupID");
            writer.WriteString(record.sLineupID);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-uniqueChannelID");
            writer.WriteString(record.sUniqueChannelID);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a schedule record with key, channel and lineup identity first, then start and end
        /// times as ss-starttime2 and ss-endtime2, then the part fields; this order differs from
        /// the downloaded one.
        /// </summary>
        private void WriteEpisodeRecord(XmlTextWriter writer, PVSEpisodeRecord record)
        {
            // Write Episode data

            writer.WriteStartElement("ss-schedrec");

            writer.WriteStartElement("ss-databasekey");
            writer.WriteString(record.sDatabaseKey);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-tmschan");
            writer.WriteString(record.sTmsChannel);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-stationnum");
            writer.WriteString(record.sStationNumber);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-lineupID");
            writer.WriteString(record.sLineupID);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-uniqueChannelID");
            writer.WriteString(record.sUniqueChannelID);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-starttime2");
            writer.WriteString(record.sStartTime);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-endtime2");
            writer.WriteString(record.sEndTime);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-partnum");
            writer.WriteString(record.sPartNumber);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-numofparts");
            writer.WriteString(record.sParts);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a program record in the order PatchGenres reads back: key, series key,
        /// description, title, display title, search title, episode title, rating, genre, air date,
        /// actors, credits, movie year and, in diff mode only, the diff action.
        /// </summary>
        private void WriteProgramRecord(XmlTextWriter writer, PVSProgramRecord record, bool bDiffUpdate)
        {
            // Write the tranformed data

            writer.WriteStartElement("ss-progrec");

            writer.WriteStartElement("ss-databasekey");
            writer.WriteString(record.sDatabaseKey);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-serieskey");
            writer.WriteString(record.sSeriesKey);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-desc");
            writer.WriteString(record.sDesc);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-title");
            writer.WriteString(record.sTitle);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-displaytitle");
            writer.WriteString(record.sDisplayTitle);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-searchtitle");
            writer.WriteString(record.sSearchTitle);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-epititle");
            writer.WriteString(record.sEpisodeTitle);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-MPAA");
            writer.WriteString(record.sMPAA);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-genre");
            writer.WriteString(record.sGenre);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-origairdate");
            writer.WriteString(record.sOriginalAirDate);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-actors");
            writer.WriteString(record.sActors);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-credits");
            writer.WriteString(record.sCredits);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-movieyear");
            writer.WriteString(record.sMovieYear);
            writer.WriteEndElement();

            // The optional element must be written exactly when the reader of this file expects
            // it, which is why both sides take the same flag.
            if (bDiffUpdate)
            {
                writer.WriteStartElement("ss-diffaction");
                writer.WriteString(record.sDiffAction);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the merged schedule and program fields in the order DiffPatchGenres reads them,
        /// with the time slot first and the diff action last.
        /// </summary>
        private void WriteDiffEpisodeRecord(XmlTextWriter writer, PVSDiffRecord record)
        {
            // Write Episode data (this is used only for diff updates) - it has all parts of episode (schedule)
            // and program (title/desc) records in it.

            writer.WriteStartElement("ss-schedrec");

            writer.WriteStartElement("ss-timeslot");
            writer.WriteString(record.sTimeSlot);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-tmschan");
            writer.WriteString(record.sTmsChannel);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-stationnum");
            writer.WriteString(record.sStationNumber);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-lineupID");
            writer.WriteString(record.sLineupID);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-uniqueChannelID");
            writer.WriteString(record.sUniqueChannelID);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-starttime2");
            writer.WriteString(record.sStartTime);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-endtime2");
            writer.WriteString(record.sEndTime);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-partnum");
            writer.WriteString(record.sPartNumber);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-numofparts");
            writer.WriteString(record.sParts);
            writer.WriteEndElement();

            // moved from program record element

            writer.WriteStartElement("ss-databasekey");
            // From here on the elements repeat WriteProgramRecord's layout, but the diff action is
            // written unconditionally.
            writer.WriteString(record.sDatabaseKey);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-serieskey");
            writer.WriteString(record.sSeriesKey);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-desc");
            writer.WriteString(record.sDesc);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-title");
            writer.WriteString(record.sTitle);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-displaytitle");
            writer.WriteString(record.sDisplayTitle);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-searchtitle");
            writer.WriteString(record.sSearchTitle);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-epititle");
            writer.WriteString(record.sEpisodeTitle);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-MPAA");
            writer.WriteString(record.sMPAA);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-genre");
            writer.WriteString(record.sGenre);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-origairdate");
            writer.WriteString(record.sOriginalAirDate);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-actors");
            writer.WriteString(record.sActors);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-credits");
            writer.WriteString(record.sCredits);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-movieyear");
            writer.WriteString(record.sMovieYear);
            writer.WriteEndElement();

            writer.WriteStartElement("ss-diffaction");
            writer.WriteString(record.sDiffAction);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Moves a leading "A", "An" or "The" followed by a space to the end after a comma,
        /// matching case-insensitively but always appending the article in title case: "THE LONG
        /// ROAD" becomes "LONG ROAD, The". Only one article is moved; "Another Day" is unchanged
        /// because the test needs the space, and so is a bare "The".
        /// </summary>
        private string MoveOpeningArticle(string sIn)
        {
            string sOut;

            string sLower = sIn.ToLower();
            if (sLower.StartsWith("a "))
            {
                sOut = sIn.Remove(0, 2) + ", A";
            }
            else if (sLower.StartsWith("an "))
            {
                sOut = sIn.Remove(0, 3) + ", An";
            }
            else if (sLower.StartsWith("the "))
            {
                sOut = sIn.Remove(0, 4) + ", The";
            }
            else
            {
                sOut = sIn;
            }

            return (sOut);
        }

        /// <summary>
        /// Builds a lowercase key holding only letters, digits and single spaces: codes 192–254 go
        /// through TranslateExtendedAscii, runs of spaces collapse to one, everything else is
        /// dropped, and the result is trimmed. Example: "Night  Shift: Part 2!" gives "night shift
        /// part 2".
        /// </summary>
        private string GenerateSearchableTitle(string sIn)
        {
            string sOut = "";
            string sLower = sIn.ToLower();
            int iLen = sLower.Length;
            bool bLastCharIsSpace = false;
            for (int i = 0; i < iLen; i++)
            {
                // Codes in this range after lowercasing are sent to the table; a space returned
                // from it means no mapping, and nothing is added.
                if ((sLower[i] >= 192) && (sLower[i] <= 254))
                {
                    char c = TranslateExtendedAscii(sLower[i]);
                    if (c != ' ')
                    {
                        sOut = sOut + c;
                    }
                }
                else if ((sLower[i] >= 'a' && sLower[i] <= 'z') ||
                         (sLower[i] >= 'A' && sLower[i] <= 'Z') ||
                         (sLower[i] >= '0' && sLower[i] <= '9') ||
                         (sLower[i] == ' ' && !bLastCharIsSpace))
                {
                    sOut = sOut + sLower[i];
                    // The flag makes a second consecutive space fail the test above, so "a   b"
                    // becomes "a b"; any kept letter or digit clears it.
                    if (sLower[i] == ' ')
                    {
                        bLastCharIsSpace = true;
                    }
                    else
                    {
                        bLastCharIsSpace = false;
                    }
                }
                // skip all the other chars
            }
            // Trim removes a single space left at either end, e.g. "- x" loses the dash, keeps "
            // x", and trims to "x".
            sOut = sOut.Trim();

            return (sOut);
        }

        /// <summary>
        /// Thirty-two replacement letters for codes 192–223, one per code as the inline comments
        /// list; TranslateExtendedAscii reaches the same slot for the code 32 higher.
        /// </summary>
        private char[] ExtendedAsciiTranslationTable =
        {
			// 192	193	194	195	196	197	198	199	
            'a', 'a', 'a', 'a', 'a', 'a', 'a', 'c',
			// 200	201	202	203	204	205	206	207
            'e', 'e', 'e', 'e', 'i', 'i', 'i', 'i', 
			// 208	209	210	211	212	213	214	215
			'd', 'n', 'o', 'o', 'o', 'o', 'o', '_',
			// 216	217	218	219	220	221	222	223
			'_', 'u', 'u', 'u', 'u', 'y', 'p', 'b', 
        };

        /// <summary>
        /// Maps a code to a plain letter: codes under 224 are first raised by 32, then 224 is
        /// subtracted to index the table. Example: 201 becomes 233, index 9, which holds 'e'; 233
        /// itself also lands on index 9. A code outside the table, such as 256 or anything below
        /// 192, returns a space, which the caller treats as no mapping.
        /// </summary>
        private char TranslateExtendedAscii(char cIn)
        {		// Param is assumed to be a lowercase Extended Ascii Character

            char c;
            int iOrigChar;
            int iExtendedAsciiTranslationTableSize = ExtendedAsciiTranslationTable.Length;
            int iEffectiveIndex;

            //	Make sure character is lowercase; Some of the extended chars are 
            //  uppercase but we are working on the assumption that the main part of the
            //  current title has converted the whole thing to lower case.
            if (cIn < 224)
            {
                // Raising by 32 puts 192–223 onto 224–255, so both ranges share table slots 0–31.
                iOrigChar = (int)cIn + 32;
            }
            else
            {
                iOrigChar = (int)cIn;
            }
            iEffectiveIndex = iOrigChar - 224;
            // Any index outside 0 to 31 falls back to a space rather than throwing.
            if ((iEffectiveIndex < 0) || (iEffectiveIndex > (iExtendedAsciiTranslationTableSize - 1)))
            {
                c = ' ';
            }
            else
            {
                c = ExtendedAsciiTranslationTable[iEffectiveIndex];
            }

            return (c);
        }

        /// <summary>
        /// Takes a fixed slice of the database key: six characters from index 2 for keys starting
        /// "SH" or "EP", ten characters from index 2 otherwise. Example: "EP0123450001" gives
        /// "012345" and "MV0000123456" gives "0000123456". A key shorter than the slice throws
        /// ArgumentOutOfRangeException, which the calling pass counts as a bad record.
        /// </summary>
        private string GenerateSeriesKey(string sIn)
        {
            string sOut;
            if (sIn.StartsWith("SH") || sIn.StartsWith("EP"))
            {
                sOut = sIn.Substring(2, 6);
            }
            else
            {
                sOut = sIn.Substring(2, 10);
            }

            return sOut;
        }

        /// <summary>
        /// Returns true only for nine program element names: key, description, title, episode
        /// title, rating, genre, air date, actors and credits. Names such as ss-serieskey,
        /// ss-displaytitle, ss-searchtitle, ss-movieyear and ss-diffaction return false, and the
        /// comparison is exact and case-sensitive, so "ss-mpaa" is not known.
        /// </summary>
        public bool IsKnownElement(string sNodeName)
        {
            if ((sNodeName == "ss-databasekey") ||
                (sNodeName == "ss-desc") ||
                (sNodeName == "ss-title") ||
                (sNodeName == "ss-epititle") ||
                (sNodeName == "ss-MPAA") ||
                (sNodeName == "ss-genre") ||
                (sNodeName == "ss-origairdate") ||
                (sNodeName == "ss-actors") ||
                (sNodeName == "ss-credits")) 
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    // class


}
