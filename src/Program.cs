/*
 * Launches AutoCAD LT for the add-on after checking it is installed. It reads the AutoCAD folder
 * and the rn value from IxdeRoVVS.in and runs Regfun.doInstall with them. It then reads the
 * insunits value from VVSLTCustomSettings.config. A registry flag picks one of two startup
 * scripts: one also loads the add-on's menu, the other does not. AutoCAD is then started with that
 * script, either directly or through Module1.CallMain when the program got command-line arguments.
 * WriteValue and ReadValue wrap the current user's registry for the MenuLoaded flag.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Xml;
using WeltaVex_Startup;

namespace WeltaVex
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                ProcessStartInfo oInfo = new ProcessStartInfo();
                string autocadpath = string.Empty, rn = string.Empty,autocadver=string.Empty;

                // Without IxdeRoVVS.in beside the executable, an alert is shown and the process
                // exits before any other work.
                FileInfo _install = new FileInfo(Application.StartupPath + "\\IxdeRoVVS.in");
                if (!_install.Exists)
                {
                    frmAlertWPF ofrm = new frmAlertWPF();
                    ofrm.ShowDialog();

                    Environment.Exit(0);
                }
                using (StreamReader sr = new StreamReader(Application.StartupPath + "\\IxdeRoVVS.in"))
                {

                    string line;
                    // Every line overwrites the fields, so with several lines the last one wins.
                    while ((line = sr.ReadLine()) != null)
                    {
                        try
                        {
                            // Fields are split on '$': a line "a$b$c" gives folder a, executable
                            // a\acadlt.exe, version b and rn c.
                            oInfo.FileName = line.Trim().Split('$')[0] + "\\acadlt.exe";
                            autocadpath = line.Trim().Split('$')[0];
                            autocadver = line.Trim().Split('$')[1];
                            rn = line.Trim().Split('$')[2];
                        }
                        catch (Exception ex)
                        {
                            // A line with fewer than three fields throws IndexOutOfRangeException,
                            // so the error is shown and the program exits.
                            MessageBox.Show(ex.Message + " " + ex.StackTrace);
                            Environment.Exit(0);
                        }
                    }

                }





                // Creates an empty WeltaVexValidate file, or empties an existing one.
                TextWriter txtw = new StreamWriter(Application.StartupPath + "\\WeltaVexValidate");
                txtw.Close();



                // From here on, LogBL.WriteLog writes to InstallLog.txt in the startup folder
                // instead of Installlog_AccessChk.txt.
                Vars.pslpath = Application.StartupPath;
                Regfun _regfun = new Regfun();
                Vars.Mode = InstallMode.Install;
                _regfun.doInstall(autocadpath, rn);

                // ReadValue returns null when the key or value is missing, which counts as the
                // menu not yet loaded.
                string menuLoaded = ReadValue(Registry.CurrentUser, "Software\\WeltaVex\\Settings\\2.21.01", "MenuLoaded");

                FileInfo oFile = new FileInfo(Assembly.GetExecutingAssembly().Location);
                XmlDocument cDoc = new XmlDocument();
                // The config file is looked up in the folder of the running assembly. A missing or
                // malformed file throws into the outer catch.
                cDoc.Load(oFile.Directory.FullName + "\\VVSLTCustomSettings.config");
                XmlNodeList cnodes = cDoc.GetElementsByTagName("VARIABLE");
                string strInsUnit = string.Empty;
                foreach (XmlNode cnode in cnodes)
                {
                    string variableName = cnode.Attributes["NAME"].InnerXml;
                    string variableValue = cnode.Attributes["VALUE"].InnerXml;
                    // The name match ignores case and stops at the first match. If no VARIABLE
                    // matches, strInsUnit stays empty.
                    if (variableName.ToLower() == "vvs_insunits")
                    {
                        strInsUnit = variableValue;
                        break;
                    }
                }

                // The comparison is case-sensitive, so a stored "True" also takes this branch and
                // writes the menu-loading script again.
                if (menuLoaded == null || menuLoaded != "true")
                {
                    TextWriter txtI = new StreamWriter(Application.StartupPath + "\\startup.scr");

                    // Script lines run in order as AutoCAD commands: file dialogs are turned off
                    // while the cuix menus are swapped, then turned back on.
                    txtI.WriteLine("ai_startapp");
                    txtI.WriteLine("IxdeRoVVSUI.exe");
                    txtI.WriteLine("filedia 0");
                    txtI.WriteLine("cuiunload vvsdlt");
                    txtI.WriteLine("cuiload WeltaVex.cuix");
                    txtI.WriteLine("filedia 1");
                    txtI.WriteLine("menubar 1");
                    txtI.WriteLine("insunits " + strInsUnit);
                    txtI.WriteLine("INSUNITSDEFSOURCE 0");
                    txtI.WriteLine("INSUNITSDEFTARGET " + strInsUnit);
                    txtI.WriteLine("workspace c");
                    // In a script, an empty line acts as pressing Enter at the current prompt.
                    txtI.WriteLine("");
                    txtI.WriteLine("menubar 1");
                    // The leading dash runs INSERT in its command-line form, placing HDLine at 0,0
                    // with scale 1,1 and rotation 0.
                    txtI.WriteLine("-insert HDLine 0,0 1 1 0");
                    txtI.Close();

                    // The /b switch tells AutoCAD to run the named script on startup. The quotes
                    // keep paths with spaces intact.
                    if (Vars.Is64BitOperatingSystem)
                        oInfo.Arguments = " /b \"" + Application.StartupPath + "\\startup.scr\""; // for 64-bit applications
                    else
                        oInfo.Arguments = " /b \"" + Application.StartupPath + "\\startup.scr\"";
                    // The flag is written before AutoCAD starts, so every later run uses
                    // startupnomnuload.scr even if this launch fails.
                    WriteValue(Registry.CurrentUser, "Software\\WeltaVex\\Settings\\2.21.01", "MenuLoaded", "true");
                }
                else
                {
                    // Same setup as the first-run script, without the menu swap and workspace
                    // step.
                    TextWriter txtI = new StreamWriter(Application.StartupPath + "\\startupnomnuload.scr");
                    txtI.WriteLine("ai_startapp");
                    txtI.WriteLine("IxdeRoVVSUI.exe");
                    txtI.WriteLine("insunits " + strInsUnit);
                    txtI.WriteLine("INSUNITSDEFSOURCE 0");
                    txtI.WriteLine("INSUNITSDEFTARGET " + strInsUnit);
                    txtI.WriteLine("menubar 1");
                    txtI.WriteLine("-insert HDLine 0,0 1 1 0");
                    txtI.Close();
                    oInfo.Arguments = " /b \"" + Application.StartupPath + "\\startupnomnuload.scr\"";
                    if (Vars.Is64BitOperatingSystem)
                        oInfo.Arguments = " /b \"" + Application.StartupPath + "\\startupnomnuload.scr\""; // for 64-bit applications
                    else
                        oInfo.Arguments = " /b \"" + Application.StartupPath + "\\startupnomnuload.scr\"";
                }

                // With shell execution off, FileName must name the executable itself, here
                // acadlt.exe in the folder read from the .in file.
                oInfo.UseShellExecute = false;

                string[] commandLineArgs = Environment.GetCommandLineArgs();
                // Element 0 is the program path, so any extra argument sends the launch through
                // Module1.CallMain instead of Process.Start.
                if (commandLineArgs.Length > 1)
                {
                    Module1.CallMain(oInfo.FileName, oInfo.Arguments);
                }
                else
                {
                    Process.Start(oInfo);
                }
                
                // Exceptions from any step above reach the catch below, which only shows the
                // message and stack trace.
                Application.Exit();
            }
            catch (Exception oEx)
            {
                MessageBox.Show(oEx.Message + " " + oEx.StackTrace);

            }

        }

        /// <summary>
        /// CreateSubKey opens the key or creates it with any missing parents.
        /// </summary>
        public static void WriteValue(RegistryKey regGroup, string subKey, string KeyName, object Value)
        {

            RegistryKey registry = regGroup.CreateSubKey(subKey);
            if (registry != null)
            {
                try
                {
                    // A failure in SetValue is swallowed, so the caller cannot tell whether the
                    // value was stored.
                    registry.SetValue(KeyName, Value);
                    registry.Close();
                }

               
                catch
                {

                }

            }

        }

        /// <summary>
        /// Returns the value as a string, or null when the key or the value does not exist.
        /// </summary>
        public static string ReadValue(RegistryKey regGroup, string subKey, string keyName)
        {

            RegistryKey registry = regGroup.OpenSubKey(subKey);
            if (registry == null)
                return null;

            try
            {
                // A missing value makes GetValue return null, so ToString throws and the catch
                // turns that into null.
                return registry.GetValue(keyName).ToString();
            }
            catch
            {
                return null;
            }
            finally
            {
                registry.Close();
            }
        }

    }
}
