using System;

namespace RalnoVia
{
	// Does the BeyondTV service's part: unlocks with the key its caller gives, then calibrates,
	// analyzes and detects on the caller's files.
	class PlaylistGeneratorExample
	{
		static int Main(string[] args)
		{
			if (args.Length != 6)
			{
				Console.Error.WriteLine("usage: PlaylistGeneratorExample.exe KEY AUDIO_STATS VIDEO_STATS AUDIO_ANALYSIS VIDEO_ANALYSIS CUTLIST");
				return 2;
			}

			IPlaylistGenerator	generator	= new PlaylistGenerator();

			try
			{
				generator.Unlock(args[0]);
				generator.Calibrate(args[1], args[2]);
				generator.Analyze(args[1], args[2], args[3], args[4]);
				generator.Detect(args[3], args[4], args[5]);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("PlaylistGenerator failed: " + e.Message);
				return 1;
			}

			Console.WriteLine("Cutlist written to " + args[5]);
			return 0;
		}
	}
}
