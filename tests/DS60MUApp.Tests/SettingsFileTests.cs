/*
 * Checks that SysPm writes an AppInfo to an XML file and reads it back field by field. It also
 * checks that reading a truncated file returns false and leaves the caller's AppInfo reference
 * unchanged. The assembly attribute here turns off parallel runs for every test class, and the
 * shared static SysPm and link state depend on that.
 */
using System.IO;
using DS60MUApp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DS60MUApp.Tests
{
    public class SettingsFileTests
    {
        [Fact]
        public void SavedSettingsAreReadBack()
        {
            string path = Path.GetTempFileName();
            var saved = new AppInfo { IPv4Address = "127.0.0.1", Station422 = 5, wbPasswordEnabled = false };
            Assert.True(SysPm.WriteAppInfoXMLData(saved, path));

            var read = new AppInfo();
            Assert.True(SysPm.ReadAppInfoXMLData(ref read, path));
            Assert.Equal("127.0.0.1", read.IPv4Address);
            Assert.Equal(5, read.Station422);
            Assert.False(read.wbPasswordEnabled);
        }

        [Fact]
        public void BrokenFileIsRefusedAndSettingsKept()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<AppInfo><IPv4Address>");
            var info = new AppInfo { IPv4Address = "127.0.0.1" };
            var before = info;
            Assert.False(SysPm.ReadAppInfoXMLData(ref info, path));
            // Assert.Same compares references: the ref argument must still point to the object
            // passed in, not to a new one.
            Assert.Same(before, info);
        }
    }
}
