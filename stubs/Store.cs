// Stand-in for the BeyondTV service's own storage: every COM singleton and remoting server of the
// real service keeps its state in one data folder here, so that the site, the stand-in service and
// the console programs all see the same state. The folder is $BTV_DATA, by default <temp>/beyondtv.
// Values that nothing has stored yet come from the defaults shipped in stubs/defaults/.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace RalnoVia.BeyondTV
{
    public static class Store
    {
        public static string Dir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("BTV_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "beyondtv");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string PathOf(string name) { return Path.Combine(Dir, name); }

        // The stored text of name, else the shipped default, else null.
        public static string Read(string name)
        {
            string file = PathOf(name);
            for (int tries = 0; ; tries++)
            {
                try { if (File.Exists(file)) return File.ReadAllText(file, Encoding.UTF8); break; }
                catch (IOException) { if (tries > 20) throw; Thread.Sleep(50); }
            }
            return Default(name);
        }

        public static string Default(string name)
        {
            Stream s = typeof(Store).Assembly.GetManifestResourceStream("defaults." + name);
            if (s == null) return null;
            using (StreamReader r = new StreamReader(s)) return r.ReadToEnd();
        }

        public static void Write(string name, string text)
        {
            string file = PathOf(name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string temp = file + "." + Guid.NewGuid().ToString("N");
            File.WriteAllText(temp, text ?? "", new UTF8Encoding(false));
            for (int tries = 0; ; tries++)
            {
                try { if (File.Exists(file)) File.Delete(file); File.Move(temp, file); return; }
                catch (IOException) { if (tries > 20) throw; Thread.Sleep(50); }
            }
        }

        public static void Delete(string name)
        {
            if (File.Exists(PathOf(name))) File.Delete(PathOf(name));
        }
    }
}
