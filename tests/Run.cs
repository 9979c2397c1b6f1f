/*
 * Finds the repository root, makes unique temporary data folders, and runs repository programs
 * through mono. Mono sets BTV_DATA only for the child process, returns the child's output, and
 * checks its exit code; tests pass a TempDir folder as its dataDir.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace BeyondTV.Tests
{
    // Runs one of the repository's programs under Mono, as its users run it.
    static class Run
    {
        public static string Repo
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "BeyondTV.slnx"))) dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string TempDir()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call makes a new folder.
            // Nothing here deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "btvtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // exe is relative to the repository root; returns what it printed, stdout then stderr.
        public static string Mono(string exe, string args, string dataDir = null, int expectExit = 0)
        {
            // Only the executable path is quoted, so it survives spaces in the repository path;
            // args go in verbatim and callers quote their own.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Repo, exe) + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // With no dataDir the child inherits this process's environment unchanged.
            if (dataDir != null) psi.EnvironmentVariables["BTV_DATA"] = dataDir;
            using (var p = Process.Start(psi))
            {
                // All of stdout is read before stderr, so the two are joined rather than
                // interleaved.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                // A negative expectExit, such as -1, accepts any exit code.
                if (expectExit >= 0 && p.ExitCode != expectExit)
                    throw new Exception(exe + " exited " + p.ExitCode + ": " + output);
                return output;
            }
        }
    }
}
