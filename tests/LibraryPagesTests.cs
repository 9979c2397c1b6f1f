/*
 * Builds real library folders of small files, registers them through LibraryManagerSingleton, and
 * then drives the library, move, video folder, expiration and recording preference pages with a
 * signed-in Browser. Each test checks the HTML and also the state outside the page: files on disk,
 * folder records, drive limits or config properties. Folder gives its files staggered write times,
 * so list order is predictable. Link and Fields build the postback targets and form bodies that
 * Browser.Post takes. The preference test swaps in a single quality profile and restores the saved
 * ones in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using PVSConfigServiceLib;
using RalnoVia.BeyondTV.Library;
using Xunit;

namespace BeyondTV.Tests
{
    /// <summary>
    /// Sharing the "site" collection with ChannelsPagesTests means the same Site fixture is used,
    /// and xUnit never runs the two classes in parallel.
    /// </summary>
    [Collection("site")]
    public class LibraryPagesTests
    {
        readonly Site _site;
        /// <summary>
        /// Sets BTV_DATA process-wide, so the library and config objects created in these tests use
        /// the site's data directory.
        /// </summary>
        public LibraryPagesTests(Site site) { _site = site; Environment.SetEnvironmentVariable("BTV_DATA", site.DataDir); }

        // A new library folder holding small files; the shows get a minute apart, the first newest.
        static string Folder(string description, bool recurse, params string[] files)
        {
            string dir = Run.TempDir();
            for (int i = 0; i < files.Length; i++)
            {
                // A file name may contain a subfolder, as "extra/Cartoonia.mpg" does, so its
                // directory is created first.
                string file = Path.Combine(dir, files[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Each file's content is its own name, which keeps every file small but non-empty.
                File.WriteAllText(file, files[i]);
                // File i is i minutes older than file 0; for example, the third file is two
                // minutes earlier, so listings sorted newest first follow the argument order.
                File.SetLastWriteTime(file, new DateTime(2024, 5, 1, 20, 0, 0).AddMinutes(-i));
            }
            new LibraryManagerSingleton().AddFolder(dir, recurse, true, description, false);
            return dir;
        }

        static string Link(string html, string text)
        {
            // Matches the anchor text exactly, so callers must pass already HTML-encoded text such
            // as "Rock &amp; Roll"; when nothing matches, this returns an empty string.
            return Regex.Match(html, "<a id=\"(\\w+)\" href=\"javascript:__doPostBack[^>]*>" + Regex.Escape(text) + "</a>").Groups[1].Value;
        }

        static Dictionary<string, string> Fields(params string[] pairs)
        {
            var d = new Dictionary<string, string>();
            // Pairs are read as name, value; an odd count throws on pairs[i + 1], and a repeated
            // name keeps its last value.
            for (int i = 0; i < pairs.Length; i += 2) d[pairs[i]] = pairs[i + 1];
            return d;
        }

        [Fact]
        public void LibraryListsShowsByDateBySeriesAndByFolder()
        {
            // Recursion is on, so extra/Cartoonia.mpg is listed; notes.txt is expected to be left
            // out.
            string dir = Folder("lists", true, "Quizzo-Final.mpg", "Quizzo-Heat.wmv", "Drama.avi", "notes.txt", "extra/Cartoonia.mpg", "Rock & Roll-Live.mpg");
            var b = new Browser(_site).SignIn();
            string html = b.Get("/Library.aspx");
            // The order follows the write times set by Folder: Quizzo-Final (newest), then
            // Quizzo-Heat, then Drama.
            Assert.True(html.IndexOf("Quizzo-Final") < html.IndexOf("Quizzo-Heat") && html.IndexOf("Quizzo-Heat") < html.IndexOf("Drama"));
            Assert.Contains("Cartoonia", html);
            Assert.DoesNotContain("notes", html);
            Assert.Contains(">Rock &amp; Roll-Live<", html);

            b.Post(Fields(), "LinkButtonBySeries");
            // Quizzo-Final and Quizzo-Heat both fall under the series "Quizzo", the text before
            // the dash, while Drama does not.
            html = b.Post(Fields(), Link(b.Html, "Quizzo"));
            Assert.Contains("Quizzo-Heat", html);
            Assert.DoesNotContain("Drama", html);
            b.Post(Fields(), "LinkButtonAllShows");
            // Returns to all shows and back to the series view, so the series links are rendered
            // again for the next Link lookup.
            b.Post(Fields(), "LinkButtonBySeries");
            Assert.Contains("<b>Rock &amp; Roll</b>", b.Post(Fields(), Link(b.Html, "Rock &amp; Roll")));

            b.Post(Fields(), "LinkButtonByFolder");
            // A folder link reads as the path followed by its description in parentheses.
            html = b.Post(Fields(), Link(b.Html, dir + " (lists)"));
            Assert.Contains("Drama", html);
            Assert.DoesNotContain("Cartoonia", html);
            // Following the subfolder shows only its own files, not those of the parent folder.
            html = b.Post(Fields(), Link(html, "extra"));
            Assert.Contains("Cartoonia", html);
            Assert.DoesNotContain("Drama", html);
        }

        [Fact]
        public void LibraryKeepsLetsExpireAndDeletesTheTickedShows()
        {
            string dir = Folder("ticks", false, "Ticka.mpg", "Tickb.mpg");
            string a = Path.Combine(dir, "Ticka.mpg"), c = Path.Combine(dir, "Tickb.mpg");
            var b = new Browser(_site).SignIn();
            b.Get("/Library.aspx");
            // Checkbox names are the shows' full paths; keeping a show makes its file read-only.
            Assert.Contains("will be kept until you delete them", b.Post(Fields(a, "on", c, "on"), "LinkButtonFixShows"));
            Assert.True(new FileInfo(a).IsReadOnly && new FileInfo(c).IsReadOnly);
            // Only Tickb is released, so Ticka stays read-only.
            b.Post(Fields(c, "on"), "LinkButtonUnfixShows");
            Assert.True(new FileInfo(a).IsReadOnly && !new FileInfo(c).IsReadOnly);
            // Ticka is still read-only here and is deleted anyway.
            string html = b.Post(Fields(a, "on"), "LinkButtonDeleteShows");
            Assert.Contains("The show(s) have been deleted.", html);
            Assert.False(File.Exists(a));
            Assert.DoesNotContain("Ticka", html);
            // The file is already gone, so a second delete reports an error instead of succeeding.
            Assert.Contains("An error occured when deleting the show.", b.Post(Fields(a, "on"), "LinkButtonDeleteShows"));
        }

        [Fact]
        public void LibraryOptionsShowsOneRecordingAndDeletesIt()
        {
            string show = Path.Combine(Folder("options", false, "Opera-Act One.mpg", "libretto.txt", "Opera & Ballet.mpg"), "Opera-Act One.mpg");
            Folder("elsewhere", false);
            var b = new Browser(_site).SignIn();
            // No show exists at the .txt path, so the page reports it as not found.
            Assert.Contains("The show was not found.", b.Get("/LibraryOptions.aspx?show=" + HttpUtility.UrlEncode(show.Replace(".mpg", ".txt"))));
            string html = b.Get("/LibraryOptions.aspx?show=" + HttpUtility.UrlEncode(show));
            Assert.Contains("Opera-Act One", html);
            Assert.Matches("name=\"ShowSqueezeButton\"[^>]*disabled", html);
            Assert.Matches("name=\"SmartChaptersButton\"[^>]*disabled", html);
            // The replacement yields "Opera & Ballet.mpg" in the same folder, which checks that
            // the title is encoded.
            Assert.Contains("Opera &amp; Ballet", b.Get("/LibraryOptions.aspx?show=" + HttpUtility.UrlEncode(show.Replace("-Act One", " & Ballet"))));
            b.Post(Fields("MoveButton", "Move"));
            Assert.Contains("/LibraryMove.aspx?show=", b.Url);
            // The Move post navigated to another page, so the options page is loaded again before
            // Delete.
            b.Get("/LibraryOptions.aspx?show=" + HttpUtility.UrlEncode(show));
            Assert.Contains("The show has been deleted.", b.Post(Fields("DeleteButton", "Delete")));
            Assert.False(File.Exists(show));
        }

        [Fact]
        public void LibraryMoveMovesTheShowAndItsChaptersToAnotherFolder()
        {
            string from = Folder("from", false, "Voyage.wmv", "Voyage.wmv.chapters.xml", "Sail & Sea.wmv"), to = Folder("to", false);
            var b = new Browser(_site).SignIn();
            Assert.Contains("Sail &amp; Sea", b.Get("/LibraryMove.aspx?show=" + HttpUtility.UrlEncode(Path.Combine(from, "Sail & Sea.wmv"))));
            b.Get("/LibraryMove.aspx?show=" + HttpUtility.UrlEncode(Path.Combine(from, "Voyage.wmv")));
            b.Post(Fields("TargetFolderBox", to, "SubmitButton", "Move"));
            // Polls at most 50 times, 200 ms apart (about 10 seconds), while the page still says
            // Waiting, re-getting the same path and query each time.
            for (int i = 0; i < 50 && b.Html.Contains("Waiting"); i++) { System.Threading.Thread.Sleep(200); b.Get(new Uri(b.Url).PathAndQuery); }
            Assert.Contains("was successfully moved to", b.Html);
            // The chapters file next to the show is moved together with it.
            Assert.True(File.Exists(Path.Combine(to, "Voyage.wmv")) && File.Exists(Path.Combine(to, "Voyage.wmv.chapters.xml")));
            Assert.False(File.Exists(Path.Combine(from, "Voyage.wmv")));
        }

        [Fact]
        public void SetupVideoFoldersCreatesEditsAndDeletesFoldersButNotAMissingOne()
        {
            string dir = Path.Combine(Run.TempDir(), "made"), other = Folder("other", false);
            var b = new Browser(_site).SignIn();
            b.Get("/SetupVideoFolders.aspx");
            b.Post(Fields("CreateButton", "x"));
            // Without CreateDirCheck, a path that does not exist is refused and nothing is created
            // on disk.
            Assert.Contains("The folder does not exist.", b.Post(Fields("PathText", dir, "SubmitFolderButton", "x")));
            Assert.False(Directory.Exists(dir));
            string html = b.Post(Fields("PathText", dir, "CreateDirCheck", "on", "txtDescription", "made here", "SubmitFolderButton", "x"));
            Assert.Contains("The Video Folder was created successfully.", html);
            Assert.True(Directory.Exists(dir));

            // The edit control's id is "Edit" followed by the Base64 of the path's ASCII bytes;
            // Delete rows use the same scheme.
            b.Post(Fields(), "Edit" + Convert.ToBase64String(Encoding.ASCII.GetBytes(dir)));
            html = b.Post(Fields("txtDescription", "made again", "RecurseBox", "1", "SubmitFolderButton", "x"));
            Assert.Contains(dir + " (made again)", html);
            Assert.True(new LibraryManagerSingleton().GetFolderByFullname(dir).Recurse);
            b.Post(Fields(), "Edit" + Convert.ToBase64String(Encoding.ASCII.GetBytes(dir)));
            // Changing this folder's path to another registered folder is refused, and the
            // assertion below shows that the stored description stays as it was.
            Assert.Contains("already exists", b.Post(Fields("PathText", other, "SubmitFolderButton", "x")));
            Assert.Equal("made again", new LibraryManagerSingleton().GetFolderByFullname(dir).Description);

            Assert.Contains("The Video Folder was deleted successfully.", b.Post(Fields(), "Delete" + Convert.ToBase64String(Encoding.ASCII.GetBytes(dir))));
            Assert.Null(new LibraryManagerSingleton().GetFolderByFullname(dir));
            // Deleting only removes the folder record; the directory stays on disk.
            Assert.True(Directory.Exists(dir));
        }

        [Fact]
        public void SetupExpirationShowsTheDriveAndStoresItsLimitsButNotAWrongOne()
        {
            string drive = Path.GetPathRoot(Folder("drive", false, "Space.mpg"));
            var b = new Browser(_site).SignIn();
            // Bytes are divided by 1024 twice with integer division; for example, 500107862016
            // bytes shows as 476940 MB.
            Assert.Contains("Total Disk Space: " + new DriveInfo(drive).TotalSize / 1024 / 1024 + " MB", b.Get("/SetupExpiration.aspx"));
            b.Post(Fields(), "Edit" + Convert.ToBase64String(Encoding.ASCII.GetBytes(drive)));
            // The drive limits read below show the max-space limit enforced after this post.
            b.Post(Fields("MaxSpaceBox", "1"), "MaxSpaceBox");
            Assert.Contains("The size must be a whole number of MB.", b.Post(Fields("MaxSpaceText", "lots", "ApplyLimitsButton", "Apply")));
            b.Post(Fields("MaxSpaceText", "700", "ApplyLimitsButton", "Apply"));
            // The limits are looked up for the drive root, with an empty media array.
            DriveLimitProps limits = new ExpirationManagerSingleton().GetDriveLimitsByName(drive, new PVSMedia[0]);
            Assert.True(limits.EnforceMaxOccupiedSpace && !limits.EnforceMinFreeSpace);
            // 700 MB is stored in bytes: 700 × 1024 × 1024 = 734003200.
            Assert.Equal(700L * 1024 * 1024, limits.MaxOccupiedSpace);
            // " +" lets the page put one or more spaces before the number.
            Assert.Matches("Use up to: +700 MB", b.Html);
        }

        [Fact]
        public void SetupRecordingPreferencesSavesTheDefaultsAndKeepsLicensedOnesLocked()
        {
            string dir = Folder("preferences", false);
            var config = new PVSConfigSingletonClass();
            string profiles = null;
            config.GetProfiles(ref profiles);
            // Replaces every profile with a single MPEG profile, {P1}, so that it is the only
            // choice; the finally block restores the saved XML.
            config.SetProfiles("<collection><props><p n=\"Name\">Pref test</p><p n=\"Guid\">{P1}</p><p n=\"Type\">QUALITY_TYPE_MPEG</p><p n=\"VideoBitrate\">6000000</p></props></collection>", 0);
            try
            {
                var b = new Browser(_site).SignIn();
                b.Get("/SetupRecordingPreferences.aspx");
                Assert.Contains("/LearnMore.htm#SmartSkip", b.Html);
                string html = b.Post(Fields("VideoFoldersBox", dir, "DefaultQualityBox", "{P1}", "SmartSkipBox", "1", "PadRecordingsBox", "1", "SubmitButton", "Save"));
                Assert.Contains("The settings have been successfully saved.", html);
                // SmartSkip and Pad are posted as 1 but expected to be stored as 0, and
                // FileFormatDefault is expected as MPEG-2 although no format is posted.
                string[] expect = { "StoreDefault", dir, "FileFormatDefault", "MPEG-2", "ProfileDefault", "{P1}", "GenChapterList", "0", "Pad", "0" };
                for (int i = 0; i < expect.Length; i += 2)
                {
                    string value = null;
                    config.GetProperty(expect[i], ref value);
                    Assert.Equal(expect[i + 1], value);
                }
                Assert.Matches("<select disabled=\"disabled\" name=\"SmartSkipBox\"", html);
                // After Reset, the value {P1} appears exactly once in the page.
                Assert.Single(Regex.Matches(b.Post(Fields("ResetButton", "Reset")), "value=\"\\{P1}\""));
            }
            finally { config.SetProfiles(profiles, 0); }
        }
    }
}
