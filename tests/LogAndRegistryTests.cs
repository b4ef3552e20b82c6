using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace WeltaVex.Tests
{
    public class LogAndRegistryTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "wvx-" + Guid.NewGuid().ToString("N"));
        private readonly string key = "Software\\Wvx" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string accessCheck = Path.Combine(Application.StartupPath, "Installlog_AccessChk.txt");

        public LogAndRegistryTests()
        {
            Directory.CreateDirectory(dir);
            File.Delete(accessCheck);
        }

        public void Dispose()
        {
            Vars.pslpath = string.Empty;
            File.Delete(accessCheck);
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
            try { Directory.Delete(dir, true); } catch { }
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("addon", true)]
        [InlineData("missing", false)]
        public void LogEntryGoesToTheAddOnFolderOrBesideTheProgram(string folder, bool inAddOnFolder)
        {
            Vars.pslpath = folder == "" ? string.Empty : Path.Combine(dir, folder);
            Directory.CreateDirectory(Path.Combine(dir, "addon"));

            LogBL.WriteLog("entry one");

            string log = inAddOnFolder ? Path.Combine(dir, "addon", "InstallLog.txt") : accessCheck;
            Match entry = Regex.Match(File.ReadAllText(log), "^\n(\\d\\d-\\d\\d-\\d{4} \\d\\d:\\d\\d:\\d\\d) entry one\n$");
            Assert.True(entry.Success);
            DateTime stamp = DateTime.ParseExact(entry.Groups[1].Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange((DateTime.Now - stamp).TotalMinutes, -1, 1);
            Assert.Equal(!inAddOnFolder, File.Exists(accessCheck));
        }

        [Fact]
        public void ReadsOfMissingKeysAndValuesGiveNull()
        {
            RFunct.WriteValue(Registry.CurrentUser, key, "Present", "x");

            Assert.Null(RFunct.ReadValue(Registry.CurrentUser, key + "\\Absent", "Present"));
            Assert.Null(RFunct.ReadValue(Registry.CurrentUser, key, "Absent"));
            Assert.Null(RFunct.ReadSubKeys(Registry.CurrentUser, key + "\\Absent"));
        }

        [Fact]
        public void WritesCreateKeysAndDeletesPassOverWhatIsMissing()
        {
            RFunct.WriteValue(Registry.CurrentUser, key + "\\A\\B", "Text", "x");
            RFunct.WriteDWordValue(Registry.CurrentUser, key + "\\A", "Number", 5);

            Assert.Equal("x", RFunct.ReadValue(Registry.CurrentUser, key + "\\A\\B", "Text"));
            Assert.Equal(5, Registry.CurrentUser.OpenSubKey(key + "\\A").GetValue("Number"));
            Assert.Equal(new[] { "b" }, RFunct.ReadSubKeys(Registry.CurrentUser, key + "\\A"), StringComparer.OrdinalIgnoreCase);

            RFunct.DeleteValue(Registry.CurrentUser, key + "\\A", "Number");
            RFunct.DeleteValue(Registry.CurrentUser, key + "\\A", "Number");
            RFunct.DeleteValue(Registry.CurrentUser, key + "\\Absent", "Number");
            Assert.Null(RFunct.ReadValue(Registry.CurrentUser, key + "\\A", "Number"));
            RFunct.DeleteSubKeyTree(Registry.CurrentUser, key, "A");
            RFunct.DeleteSubKeyTree(Registry.CurrentUser, key, "A");

            Assert.Null(RFunct.ReadSubKeys(Registry.CurrentUser, key + "\\A"));
        }
    }
}
