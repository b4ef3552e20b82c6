using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace WeltaVex.Tests
{
    /// <summary>
    /// Regfun's jobs against registry keys of each test's own, removed afterwards.
    /// </summary>
    public class RegfunTests : IDisposable
    {
        private const string Release = "SOFTWARE\\Autodesk\\AutoCAD LT\\R24";
        private readonly string id = "Wvx" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "wvx-" + Guid.NewGuid().ToString("N"));
        private readonly string location;
        private readonly string roam;

        public RegfunTests()
        {
            location = Path.Combine(dir, "acad");
            roam = Path.Combine(dir, "roam") + "/";
            Directory.CreateDirectory(Path.Combine(location, "UserDataCache"));
            Directory.CreateDirectory(roam + "Support");
            Vars.pslpath = Path.Combine(dir, "addon");
            Directory.CreateDirectory(Vars.pslpath);
            Vars.Mode = InstallMode.Install;
            Vars.acadList.Clear();
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree("Software\\" + id, false);
            Registry.CurrentUser.DeleteSubKeyTree("Software\\Wow6432Node\\" + id, false);
            foreach (string product in RFunct.ReadSubKeys(Registry.LocalMachine, Release) ?? new string[0])
            {
                if (product.StartsWith(id, StringComparison.OrdinalIgnoreCase))
                {
                    Registry.LocalMachine.DeleteSubKeyTree(Release + "\\" + product);
                }
            }
            Vars.pslpath = string.Empty;
            Vars.Mode = InstallMode.Install;
            try { Directory.Delete(dir, true); } catch { }
        }

        private string ProductKey(string product)
        {
            RFunct.WriteValue(Registry.CurrentUser, product, "RoamableRootFolder", roam);
            return product;
        }

        private static string Read(string key, string name)
        {
            return RFunct.ReadValue(Registry.CurrentUser, key, name);
        }

        private void WriteMenu(string folder, string text)
        {
            Directory.CreateDirectory(Path.Combine(location, "UserDataCache", folder));
            File.WriteAllText(Path.Combine(location, "UserDataCache", folder, "acadlt.cuix"), text);
        }

        [Fact]
        public void InstallCopiesTheMenuAndRewritesEachProfile()
        {
            string key = ProductKey("Software\\" + id + "\\AutoCAD LT\\R24\\ACADLT-5001:409");
            RFunct.WriteValue(Registry.CurrentUser, key + "\\Profiles\\Default\\General", "Support",
                "C:\\Old\\weltavex\\Support;C:\\Acad\\Support;C:\\Users\\me\\appdata\\roaming\\Acad");
            WriteMenu("Support", "menu");

            new Regfun().doInstall(location, key);
            new Regfun().doInstall(location, key);

            string support = Vars.pslpath + ";C:\\Acad\\Support;%USERPROFILE%\\appdata\\roaming\\Acad";
            Assert.Equal("menu", File.ReadAllText(roam + "Support/acadlt.cuix"));
            Assert.Equal("VVSDLT POP16", Read(key + "\\Profiles\\Default\\Menus", "Pop6"));
            Assert.Equal(support, Read(key + "\\Profiles\\Default\\General", "Support"));
            Assert.Contains("General Support " + support, File.ReadAllText(Path.Combine(Vars.pslpath, "InstallLog.txt")));
        }

        [Fact]
        public void MenuFileFallsBackToTheLanguageFoldersInOrder()
        {
            string key = ProductKey("Software\\" + id + "\\AutoCAD LT\\R24\\ACADLT-5001:409");
            WriteMenu("en-au\\Support", "au");
            WriteMenu("en-uk\\Support", "uk");

            new Regfun().doInstall(location, key);

            Assert.Equal("uk", File.ReadAllText(roam + "Support/acadlt.cuix"));
        }

        [Fact]
        public void Wow6432NodeKeyIsEditedWithoutThatSegment()
        {
            string plain = "Software\\" + id + "\\AutoCAD LT\\R24\\ACADLT-5001:409";
            string key = ProductKey("Software\\Wow6432Node\\" + id + "\\AutoCAD LT\\R24\\ACADLT-5001:409");
            RFunct.WriteValue(Registry.CurrentUser, plain + "\\Profiles\\Default\\General", "Support", "C:\\Acad");

            new Regfun().doInstall(location, key);

            Assert.Equal(Vars.pslpath + ";C:\\Acad", Read(plain + "\\Profiles\\Default\\General", "Support"));
            Assert.Null(RFunct.ReadSubKeys(Registry.CurrentUser, key + "\\Profiles"));
        }

        [Fact]
        public void R191KeyAlsoRewritesTrustedPaths()
        {
            string key = ProductKey("Software\\" + id + "\\AutoCAD\\R19.1\\ACAD-D001:409");
            RFunct.WriteValue(Registry.CurrentUser, key + "\\Profiles\\A\\General", "ACAD", "C:\\Acad");
            RFunct.WriteValue(Registry.CurrentUser, key + "\\Profiles\\A\\Variables", "TRUSTEDPATHS", "C:\\WeltaVex\\Old;C:\\Trusted");
            RFunct.WriteValue(Registry.CurrentUser, key + "\\Profiles\\B\\General", "ACAD", "C:\\Acad");

            new Regfun().doInstall(location, key);

            Assert.Equal(Vars.pslpath + ";C:\\Acad", Read(key + "\\Profiles\\A\\General", "ACAD"));
            Assert.Equal(Vars.pslpath + ";C:\\Trusted", Read(key + "\\Profiles\\A\\Variables", "TRUSTEDPATHS"));
            Assert.Equal(Vars.pslpath, Read(key + "\\Profiles\\B\\Variables", "TRUSTEDPATHS"));
            Assert.Null(Read(key + "\\Profiles\\A\\Menus", "Pop6"));
        }

        [Fact]
        public void ProgeCadKeyRewritesTheConfigPaths()
        {
            string key = ProductKey("Software\\" + id + "\\ProgeCAD\\R24\\P1");
            string config = key + "\\Profiles\\Default\\Config";
            RFunct.WriteValue(Registry.CurrentUser, config, "Blocks", "C:\\B;C:\\WeltaVex\\B");
            RFunct.WriteValue(Registry.CurrentUser, config, "MENUPATH", "C:\\M");

            new Regfun().doInstall(location, key);

            Assert.Equal(Vars.pslpath + ";C:\\B", Read(config, "Blocks"));
            Assert.Equal(Vars.pslpath + ";C:\\M", Read(config, "MENUPATH"));
            Assert.Null(Read(config, "Menu"));
            Assert.Null(RFunct.ReadSubKeys(Registry.CurrentUser, key + "\\Profiles\\Default\\General"));
        }

        [Fact]
        public void UninstallRestoresTheMenuEntryAndCopiesNothing()
        {
            string key = ProductKey("Software\\" + id + "\\AutoCAD LT\\R24\\ACADLT-5001:409");
            RFunct.WriteValue(Registry.CurrentUser, key + "\\Profiles\\Default\\Menus", "Pop6", "VVSDLT POP16");
            WriteMenu("Support", "menu");
            Vars.Mode = InstallMode.UnInstall;

            new Regfun().doUnInstall(location, key);

            Assert.Equal("ACADLT pop6", Read(key + "\\Profiles\\Default\\Menus", "Pop6"));
            Assert.False(File.Exists(roam + "Support/acadlt.cuix"));
        }

        private string[][] Found()
        {
            return Vars.acadList.Where(e => e[2].IndexOf(id, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }

        [Fact]
        public void DiscoveryRecordsEachInstalledProductOnceWithItsKey()
        {
            RFunct.WriteValue(Registry.LocalMachine, Release + "\\" + id + "-A", "ProductName", "AutoCAD LT 2024");
            RFunct.WriteValue(Registry.LocalMachine, Release + "\\" + id + "-A", "Location", " /opt/acad ");
            RFunct.WriteValue(Registry.LocalMachine, Release + "\\" + id + "-B", "ProductName", "No location");
            RFunct.WriteValue(Registry.LocalMachine, Release + "\\" + id + "-progecad", "CurDir", "/opt/Foo 2020");

            new Regfun().DoReg();

            string[][] found = Found().OrderBy(e => e[2]).ToArray();
            Assert.Equal(2, found.Length);
            Assert.Equal(new[] { "AutoCAD LT 2024", "/opt/acad" }, found[0].Take(2));
            Assert.Equal(Release + "\\" + id + "-A", found[0][2], StringComparer.OrdinalIgnoreCase);
            Assert.Equal(new[] { "Foo 2020", "/opt/Foo 2020" }, found[1].Take(2));
        }

        [Fact]
        public void RepairReadsTheRepairFileAndFindsItsProduct()
        {
            string key = Release + "\\" + id + "-A";
            RFunct.WriteValue(Registry.LocalMachine, key, "ProductName", "AutoCAD LT 2024");
            RFunct.WriteValue(Registry.LocalMachine, key, "Location", "/opt/acad");
            File.WriteAllText(Path.Combine(dir, "IxdeRoVVS.in"), "/opt/acad$AutoCAD LT 2024$" + key + "\n");
            Vars.Mode = InstallMode.Repair;
            Vars.RepairPath = dir;

            new Regfun().DoReg();

            Assert.Equal("AutoCAD LT 2024", Vars.ProductToRepair);
            Assert.Equal(key, Vars.RepairRegKey);
            Assert.Single(Found());
        }
    }
}
