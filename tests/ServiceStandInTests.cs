using System;
using System.Diagnostics;
using System.IO;
using PVSConfigServiceLib;
using Xunit;

namespace BeyondTV.Tests
{
    public class ServiceStandInTests
    {
        [Fact]
        public void TerminatorEndsTheRunningService()
        {
            string data = Run.TempDir();
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Run.Repo, "stubs/bin/Debug/net48/BTVService.exe") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["BTV_DATA"] = data;
            using (var service = Process.Start(psi))
            {
                // Blocks until the service prints its first line, so the terminator is not
                // launched before the service is up.
                service.StandardOutput.ReadLine();
                Assert.False(service.HasExited);

                Run.Mono("002_BTVServiceTerminator/bin/Debug/net48/BTVServiceTerminator.exe", "", data);

                // WaitForExit returns false if the service is still running after 10 seconds.
                Assert.True(service.WaitForExit(10000));
            }
        }

        [Fact]
        public void SettingsPersistAndTheTrialStaysATrial()
        {
            // BTV_DATA is set for the whole test process to a fresh folder before any config
            // object is created.
            Environment.SetEnvironmentVariable("BTV_DATA", Run.TempDir());
            new PVSConfigSingletonClass().SetProperty("WebServerPort", "8129");
            string port = null, status = null;
            // A separate instance reads the value back, so the value was stored rather than kept
            // in the first object.
            new PVSConfigSingletonClass().GetProperty("WebServerPort", ref port);
            Assert.Equal("8129", port);

            IPVSFeatureManager features = new PVSConfigSingletonClass();
            // Starting at 1 shows that the call itself wrote the 0.
            int allowed = 1;
            features.GetFeatureAsBOOL("AllowRecompression", ref allowed);
            features.GetFeature("Status", ref status);
            Assert.Equal(0, allowed);
            Assert.Equal("Trial", status);
            Assert.ThrowsAny<Exception>(() => features.Register("ABCDE-12345-FGHIJ-67890"));
        }
    }
}
