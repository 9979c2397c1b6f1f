/*
 * Runs the built EditPathInFile.exe under Run.Mono on a temporary ini file. It checks that the old
 * name phrase is replaced on every line holding it whole, and that a line holding only part of it
 * stays the same. A longer leftover .temp file must add no lines and must be gone afterwards.
 */
using System.IO;
using Xunit;

namespace BeyondTV.Tests
{
    public class EditPathInFileTests
    {
        [Fact]
        public void RewritesThePhraseOnEveryLineAndNothingElse()
        {
            string file = Path.Combine(Run.TempDir(), "setup.ini");
            File.WriteAllLines(file, new[] {
                "[Paths]",
                "Dir=C:\\Program Files\\Personal Video Station\\bin",
                "Title=Personal Video Station 4 - Personal Video Station",
                "Other=untouched Personal Video" });
            // a longer temp file left by an interrupted run leaves none of its lines behind
            File.WriteAllText(file + ".temp", new string('x', 300) + "\nleft over\n");

            // The path is quoted so that a temp directory containing spaces reaches the program as
            // one argument.
            Run.Mono("003_EditPathInFile/bin/Debug/net48/EditPathInFile.exe", "\"" + file + "\"");

            Assert.Equal(new[] {
                "[Paths]",
                "Dir=C:\\Program Files\\Beyond TV\\bin",
                "Title=Beyond TV 4 - Beyond TV",
                "Other=untouched Personal Video" }, File.ReadAllLines(file));
            // The program must remove its temp file, including the stale one written before the
            // run.
            Assert.False(File.Exists(file + ".temp"));
        }
    }
}
