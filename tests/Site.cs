using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeyondTV.Tests
{
    // A server started the README way, by its start script with the given environment, until it
    // answers the probe; stopped (SIGTERM to the script) at the end.
    public abstract class StartedServer : IDisposable
    {
        /// <summary>
        /// The start script's process; Dispose signals it by its id.
        /// </summary>
        readonly Process _start;

        /// <summary>
        /// environment holds name/value pairs in turn: "PORT", "18080", "BTV_DATA", dir. An odd
        /// count throws IndexOutOfRangeException when the last name has no value.
        /// </summary>
        protected StartedServer(string script, Action probe, params string[] environment)
        {
            var psi = new ProcessStartInfo("bash", "\"" + Path.Combine(Run.Repo, script) + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            for (int i = 0; i < environment.Length; i += 2) psi.EnvironmentVariables[environment[i]] = environment[i + 1];
            _start = Process.Start(psi);
            // Blocks until the script prints its first line, or closes its output, before any
            // probe is sent.
            _start.StandardOutput.ReadLine();
            // The probe runs every 500 ms. Failures while i is below 120 are swallowed, so about
            // 121 tries over roughly a minute. After that the probe's own exception escapes the
            // constructor.
            for (int i = 0; ; i++)
            {
                try { probe(); return; }
                catch (Exception) when (i < 120) { System.Threading.Thread.Sleep(500); }
            }
        }

        public void Dispose()
        {
            // kill with no signal option sends SIGTERM. It waits for kill itself, then gives the
            // script up to 20 s to exit.
            Process.Start("kill", _start.Id.ToString()).WaitForExit();
            _start.WaitForExit(20000);
        }
    }

    // The site started the README way (001_WebAdmin/start) on its own port and data folder.
    public class Site : StartedServer
    {
        public const int Port = 18080;
        public readonly string DataDir;

        public Site() : this(Run.TempDir()) { }

        /// <summary>
        /// The probe fails while no connection can be made or the page answers 500 or above, since
        /// Send throws then. Any other answer counts as started.
        /// </summary>
        Site(string dataDir) : base("001_WebAdmin/start", () => new Browser(Port).Get("/Login.aspx"), "PORT", Port.ToString(), "BTV_DATA", dataDir)
        {
            DataDir = dataDir;
        }
    }

    /// <summary>
    /// One Site is shared by every class in this collection. With parallel runs off, tests use it
    /// one at a time.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> { }

    // A small browser for WebForms pages: keeps cookies, follows redirects, and posts a page's form
    // back with its current field values (view state included), the given fields changed.
    public class Browser
    {
        readonly int _port;
        readonly CookieContainer _cookies = new CookieContainer();
        public string Html, Url;
        // Off: a redirect is not followed, and its target is in Location.
        public bool FollowRedirects = true;
        public string Location;

        public Browser(Site site) : this(Site.Port) { }

        public Browser(int port) { _port = port; }

        public string Get(string path) { return Send(path, null); }

        // Posts the form of the last page fetched. A field with value null is left out.
        public string Post(Dictionary<string, string> fields, string eventTarget = null)
        {
            // Needs a page fetched first, since Html is the form source; a null Html makes the
            // regex calls throw.
            var values = FormValues(Html);
            // Acts as a WebForms __doPostBack by the named control, as an auto-postback would
            // send.
            if (eventTarget != null) { values["__EVENTTARGET"] = eventTarget; values["__EVENTARGUMENT"] = ""; }
            // Given fields overwrite the page's values. A null value here drops the field from the
            // body.
            foreach (var f in fields) values[f.Key] = f.Value;
            var body = new StringBuilder();
            foreach (var v in values)
                if (v.Value != null) body.Append(body.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(v.Key)).Append('=').Append(HttpUtility.UrlEncode(v.Value));
            // Posts back to the final URL after redirects, query included, so a ReturnUrl survives
            // the post.
            return Send(new Uri(Url).PathAndQuery, body.ToString());
        }

        // Security off lets the login page sign in at once.
        public Browser SignIn() { Get("/Login.aspx"); return this; }

        string Send(string path, string body)
        {
            var req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + _port + path);
            req.CookieContainer = _cookies;
            req.Timeout = 60000;
            req.AllowAutoRedirect = FollowRedirects;
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            HttpWebResponse resp;
            // Error statuses arrive as a WebException carrying the response, and are read like any
            // page. Without a response, such as a refused connection or timeout, the exception
            // propagates.
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
            using (resp)
            using (var r = new StreamReader(resp.GetResponseStream()))
            {
                Url = resp.ResponseUri.ToString();
                Location = resp.Headers["Location"];
                Html = r.ReadToEnd();
                // Throws only after Html and Url are set, with the body in the message.
                if ((int)resp.StatusCode >= 500) throw new Exception(path + ": " + resp.StatusCode + "\n" + Html);
                return Html;
            }
        }

        static string Attr(string tag, string name)
        {
            // Only double-quoted attributes preceded by whitespace are found; anything else gives
            // null.
            var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        static bool Disabled(string tag) { return Regex.IsMatch(tag, "\\sdisabled", RegexOptions.IgnoreCase); }

        static Dictionary<string, string> FormValues(string html)
        {
            var values = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string tag = m.Value, name = Attr(tag, "name"), type = (Attr(tag, "type") ?? "text").ToLower();
                // No button is sent as part of the form; the caller names the clicked one in
                // fields, e.g. SubmitButton.
                if (name == null || type == "submit" || type == "image" || type == "button" || Disabled(tag)) continue;
                // For checked radios sharing a name, the last one wins.
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(tag, "\\schecked", RegexOptions.IgnoreCase)) continue;
                // A checked box with no value sends "on".
                values[name] = Attr(tag, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(html, "<select([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attr(m.Groups[1].Value, "name");
                var options = Regex.Matches(m.Groups[2].Value, "<option([^>]*)>", RegexOptions.IgnoreCase);
                if (name == null || options.Count == 0 || Disabled(m.Groups[1].Value)) continue;
                string value = null;
                // The last option marked selected wins; with none marked, the first option's value
                // is used.
                foreach (Match o in options) if (Regex.IsMatch(o.Value, "selected", RegexOptions.IgnoreCase)) value = Attr(o.Value, "value");
                values[name] = value ?? Attr(options[0].Value, "value");
            }
            // Leading CR/LF is trimmed from textarea content. Fields are read inputs, then
            // selects, then textareas, so a later same-named field overwrites an earlier one.
            foreach (Match m in Regex.Matches(html, "<textarea([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                if (Attr(m.Groups[1].Value, "name") != null) values[Attr(m.Groups[1].Value, "name")] = HttpUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            return values;
        }
    }
}
