/*
 * Picks one of three transforms from the command-line verb and the argument count, and runs it on
 * the named file, which it rewrites; exit code 0 means done, 1 means the transform threw, 2 means
 * bad usage.
 */
using System;

namespace RalnoVia.BeyondTV
{
    // Does the guide update service's part after a download: one transform rewrites the downloaded file in place.
    class PVSGuideDataProcessorExample
    {
        static int Main(string[] args)
        {
            IPVSGuideDataProcessor processor = new PVSGuideDataProcessor();
            // With fewer than two arguments the command is empty, so the usage branch is taken.
            string command = args.Length > 1 ? args[0] : "";

            try
            {
                // A literal trailing "diff" sets the transform's flag: "program f.xml diff" has
                // three arguments, so ProgramTransform gets true.
                if (command == "lineup" && args.Length == 2)
                    processor.LineupTransform(args[1]);
                else if (command == "program" && (args.Length == 2 || args.Length == 3 && args[2] == "diff"))
                    processor.ProgramTransform(args[1], args.Length == 3);
                else if (command == "episode" && (args.Length == 3 || args.Length == 4 && args[3] == "diff"))
                    processor.EpisodeTransform(args[1], args[2], args.Length == 4);
                else
                {
                    Console.Error.WriteLine("usage: PVSGuideDataProcessorExample.exe lineup FILE | program FILE [diff] | episode FILE LINEUPID [diff]");
                    return 2;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Transform failed: " + e.Message);
                return 1;
            }

            Console.WriteLine("Rewrote " + args[1]);
            return 0;
        }
    }
}
