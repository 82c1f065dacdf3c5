/*
 * Checks that LogCS.Clean trims a log folder down to the requested number of .log files by
 * removing the oldest one, while leaving a non-log file in place. The folder has a fresh random
 * name under the temp path. Afterwards the test deletes that folder and any .log files in the temp
 * path whose names start with the folder's name.
 */
using System.IO;
using System.Threading;
using Xunit;

namespace DS60MUApp.Tests
{
    public class AppLogTests
    {
        [Fact]
        public void CleanDeletesTheOldestLogAndLeavesOtherFiles()
        {
            // LogCS puts a backslash after the folder, which on this machine is part of its name.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string dir = root + "\\";
            Directory.CreateDirectory(dir);
            foreach (string name in new[] { "notes.txt", "2020-01-01-00-00-00.log", "2020-01-02-00-00-00.log", "2020-01-03-00-00-00.log" })
            {
                File.WriteAllText(Path.Combine(dir, name), name);
                // The pause gives each file a later write time than the one before it, in the same
                // order as the names.
                Thread.Sleep(20);
            }

            var log = new Log.LogCS();
            log.init(root, "");
            log.Clean(2);
            log.close();

            Assert.True(File.Exists(Path.Combine(dir, "notes.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "2020-01-01-00-00-00.log")));
            Assert.Equal(2, Directory.GetFiles(dir, "*.log").Length);
            foreach (string own in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(dir) + "*.log")) File.Delete(own);
            Directory.Delete(dir, true);
        }
    }
}
