using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// Vars is static: the tests that set it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeltaVex.Tests
{
    /// <summary>
    /// Starts the built launcher as its own mono process in a temporary folder, with a registry of
    /// its own under a temporary HOME and the AutoCAD LT stand-in in a folder beside it.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "wvx-" + Guid.NewGuid().ToString("N"));
        private readonly string app;
        private readonly string acad;

        private static readonly string[] MenuScript =
        {
            "ai_startapp", "IxdeRoVVSUI.exe", "filedia 0", "cuiunload vvsdlt", "cuiload WeltaVex.cuix",
            "filedia 1", "menubar 1", "insunits 4", "INSUNITSDEFSOURCE 0", "INSUNITSDEFTARGET 4",
            "workspace c", "", "menubar 1", "-insert HDLine 0,0 1 1 0"
        };

        private static readonly string[] NoMenuScript =
        {
            "ai_startapp", "IxdeRoVVSUI.exe", "insunits 4", "INSUNITSDEFSOURCE 0", "INSUNITSDEFTARGET 4",
            "menubar 1", "-insert HDLine 0,0 1 1 0"
        };

        public LauncherTests()
        {
            app = Path.Combine(root, "app");
            acad = Path.Combine(root, "acad");
            Directory.CreateDirectory(app);
            Directory.CreateDirectory(acad);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "WeltaVex.exe"), Path.Combine(app, "WeltaVex.exe"));
            File.Copy(Path.Combine(bin, "VVSLTCustomSettings.config"), Path.Combine(app, "VVSLTCustomSettings.config"));
            File.Copy(Path.Combine(bin, "acadlt.exe"), Path.Combine(acad, "acadlt.exe"));
        }

        public void Dispose()
        {
            try { Directory.Delete(root, true); } catch { }
        }

        private void WriteInstallFile(string line)
        {
            File.WriteAllText(Path.Combine(app, "IxdeRoVVS.in"), line + "\n");
        }

        private Process Start(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "WeltaVex.exe " + arguments);
            info.WorkingDirectory = app;
            info.UseShellExecute = false;
            info.EnvironmentVariables["HOME"] = Path.Combine(root, "home");
            info.EnvironmentVariables.Remove("MONO_REGISTRY_PATH");
            return Process.Start(info);
        }

        /// <summary>
        /// Runs the launcher to its end and returns the stand-in's record of the newest start: the
        /// line with its arguments, then the lines of the script it was given.
        /// </summary>
        private string[] Run(string arguments = "")
        {
            int starts = ReadStarts().Length;
            using (Process p = Start(arguments))
            {
                Assert.True(p.WaitForExit(60000), "the launcher did not end");
            }
            string[] all = ReadStarts();
            for (int i = 0; i < 200 && (all.Length <= starts || !all.Last().Contains("-insert HDLine")); i++)
            {
                Thread.Sleep(100);
                all = ReadStarts();
            }
            Assert.Equal(starts + 1, all.Length);
            return all.Last().TrimEnd('\n').Split('\n');
        }

        /// <summary>
        /// The stand-in's log split into its starts; none while it has not written one.
        /// </summary>
        private string[] ReadStarts()
        {
            string log = Path.Combine(acad, "acadlt.log");
            return File.Exists(log) ? File.ReadAllText(log).Split(new[] { "args:" }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
        }

        private string[] ReadLines(string name)
        {
            return File.ReadAllLines(Path.Combine(app, name));
        }

        private void WriteProductLine()
        {
            WriteInstallFile(acad + "$2024$Software\\Autodesk\\AutoCAD LT\\R24\\ACADLT-5001:409");
        }

        [Fact]
        public void FirstStartWritesTheMenuScriptAndStartsAutoCadWithIt()
        {
            WriteProductLine();
            File.WriteAllText(Path.Combine(app, "WeltaVexValidate"), "old");

            string[] start = Run();

            Assert.Equal(0, new FileInfo(Path.Combine(app, "WeltaVexValidate")).Length);
            Assert.Equal(MenuScript, ReadLines("startup.scr"));
            string values = File.ReadAllText(Path.Combine(root, "home", ".mono", "registry", "CurrentUser",
                "software", "weltavex", "settings", "2.21.01", "values.xml"));
            Assert.Matches("name=\"MenuLoaded\"\\s+type=\"string\">true<", values);
            Assert.Equal(" /b " + app + "\\startup.scr", start[0]);
            Assert.Equal(MenuScript, start.Skip(1));
            Assert.Contains("Installing ...", File.ReadAllText(Path.Combine(app, "InstallLog.txt")));
        }

        [Fact]
        public void NextStartUsesTheScriptWithoutTheMenuSwap()
        {
            WriteProductLine();
            Run();

            string[] start = Run();

            Assert.Equal(NoMenuScript, ReadLines("startupnomnuload.scr"));
            Assert.Equal(" /b " + app + "\\startupnomnuload.scr", start[0]);
            Assert.Equal(NoMenuScript, start.Skip(1));
        }

        [Fact]
        public void StartWithAnArgumentLaunchesThroughCallMain()
        {
            WriteProductLine();

            string[] start = Run("extra");

            Assert.Equal(" /b " + app + "\\startup.scr", start[0]);
            Assert.Equal(MenuScript, start.Skip(1));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("folder$2024")]
        public void MissingOrShortInstallFileStartsNothing(string line)
        {
            if (line != null)
            {
                WriteInstallFile(line);
            }

            // The launcher waits on its alert until the user closes it.
            using (Process p = Start(""))
            {
                if (!p.WaitForExit(8000))
                {
                    p.Kill();
                }
            }

            Assert.False(File.Exists(Path.Combine(app, "WeltaVexValidate")));
            Assert.False(File.Exists(Path.Combine(acad, "acadlt.log")));
        }
    }
}
