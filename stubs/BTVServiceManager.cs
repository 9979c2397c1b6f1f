// Stand-in for the BeyondTV service's service manager: it reports, starts, shuts down and terminates
// the stand-in service program (this assembly run as BTVService.exe, see BTVServiceProgram), found by
// the pid it writes to the data folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace RalnoVia.BeyondTV
{
    public class BTVServiceManager
    {
        public string[] IgnoredServices;

        public global::BTVServiceManager.BTVServiceState State
        {
            get
            {
                return Running() != null ? global::BTVServiceManager.BTVServiceState.BTVServiceState_Running
                                         : global::BTVServiceManager.BTVServiceState.BTVServiceState_NotRunning;
            }
        }

        static Process Running()
        {
            string pid = Store.Read("service.pid");
            if (pid == null) return null;
            try
            {
                Process p = Process.GetProcessById(int.Parse(pid.Trim()));
                return p.HasExited || !IsService(p.Id) ? null : p;
            }
            catch (ArgumentException) { return null; }
        }

        // The pid file outlives the service, and its pid may since belong to another program: only a
        // process whose command line names BTVService.exe is the service.
        static bool IsService(int pid)
        {
            try { return File.ReadAllText("/proc/" + pid + "/cmdline").Contains("BTVService.exe"); }
            catch (IOException) { return false; }
        }

        // Mono can't wait for a process it did not start: poll until it is gone.
        static void WaitForEnd()
        {
            for (int i = 0; i < 100 && Running() != null; i++) Thread.Sleep(100);
        }

        public void Startup()
        {
            if (Running() != null) return;
            string exe = new Uri(typeof(BTVServiceManager).Assembly.CodeBase).LocalPath;
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
            psi.EnvironmentVariables["BTV_DATA"] = Store.Dir;
            Store.Delete("service.ready");
            Process.Start(psi);
            for (int i = 0; i < 100 && !File.Exists(Store.PathOf("service.ready")); i++) Thread.Sleep(100);
        }

        // Asks the service to stop (SIGTERM) and waits for it to end.
        public void Shutdown()
        {
            Process p = Running();
            if (p == null) return;
            Process.Start("kill", p.Id.ToString()).WaitForExit();
            WaitForEnd();
        }

        public void Terminate()
        {
            Process p = Running();
            if (p == null) return;
            p.Kill();
            WaitForEnd();
        }
    }
}
