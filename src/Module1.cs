/*
 * Starts AutoCAD LT for the launcher when it got command-line arguments.
 */
using System.Diagnostics;

namespace WeltaVex_Startup
{
    public static class Module1
    {
        /// <summary>
        /// Starts fileName with arguments without the shell, as Program's direct launch does.
        /// </summary>
        public static void CallMain(string fileName, string arguments)
        {
            ProcessStartInfo oInfo = new ProcessStartInfo(fileName, arguments);
            oInfo.UseShellExecute = false;
            Process.Start(oInfo);
        }
    }
}
