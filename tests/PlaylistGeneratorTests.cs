/*
 * Checks that the playlist generator does nothing useful without being unlocked, both through its
 * example program and through the library. Stats writes matching audio and video statistics files
 * into a fresh folder. Each test then counts the folder's files to show no output file was
 * written.
 */
using System;
using System.IO;
using RalnoVia;
using Xunit;

namespace BeyondTV.Tests
{
    // No test has the key: every try begins, and stays, behind the Unlock check.
    public class PlaylistGeneratorTests
    {
        static string Stats(string dir)
        {
            // Three frames, about a third of a second apart, where the middle one is quiet, dark
            // and a scene change.
            File.WriteAllText(Path.Combine(dir, "audio.xml"), "<AudioStats><frame timestamp=\"0\" RMS=\"5000\"/>" +
                "<frame timestamp=\"333667\" RMS=\"200\"/><frame timestamp=\"667334\" RMS=\"5000\"/></AudioStats>");
            File.WriteAllText(Path.Combine(dir, "video.xml"), "<VideoStats><frame timestamp=\"0\" level=\"150\" scene_change=\"0\"/>" +
                "<frame timestamp=\"333667\" level=\"10\" scene_change=\"1\"/><frame timestamp=\"667334\" level=\"150\" scene_change=\"0\"/></VideoStats>");
            // Returned with a trailing separator so callers can append file names directly.
            return dir + Path.DirectorySeparatorChar;
        }

        [Fact]
        public void ExampleWithAWrongKeyIsRefusedAndWritesNothing()
        {
            string d = Stats(Run.TempDir());
            string output = Run.Mono("004_part/example/bin/Debug/net48/PlaylistGeneratorExample.exe", "not-the-key " +
                string.Join(" ", Array.ConvertAll(new[] { "audio.xml", "video.xml", "aa.xml", "va.xml", "cut.xml" }, f => "\"" + d + f + "\"")),
                expectExit: 1);
            // Refused with exit code 1 and "Invalid key" before any processing.
            Assert.Contains("Invalid key", output);
            // Only the two input files remain, so none of the three output paths was created.
            Assert.Equal(2, Directory.GetFiles(d).Length);
        }

        [Fact]
        public void BeforeUnlockCalibrateThrowsAndAnalyzeAndDetectWriteNoFile()
        {
            string d = Stats(Run.TempDir());
            IPlaylistGenerator generator = new PlaylistGenerator();
            // Assert.Throws matches the exact type, so the call must throw a plain Exception and
            // not a subclass.
            Assert.Throws<Exception>(() => generator.Calibrate(d + "audio.xml", d + "video.xml"));
            generator.Analyze(d + "audio.xml", d + "video.xml", d + "aa.xml", d + "va.xml");
            generator.Detect(d + "aa.xml", d + "va.xml", d + "cut.xml");
            // Analyze and Detect return without throwing, yet neither writes its output file.
            Assert.Equal(2, Directory.GetFiles(d).Length);
        }
    }
}
