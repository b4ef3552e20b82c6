/*
 * Appends timestamped messages to a text log kept as a file. The folder comes from Vars.pslpath,
 * and the program's startup folder is the fallback if the first write fails.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace WeltaVex
{
    public class LogBL
    {


        /// <summary>
        /// Writes message to the InstallLog.txt
        /// </summary>
        /// <param name="msg">Message</param>
        public static void WriteLog(string msg)
        {
            // While Vars.pslpath is still empty, entries go to Installlog_AccessChk.txt beside the
            // executable. Once it is set, they go to InstallLog.txt in that folder.
            string _logPath = string.Empty;
            if (Vars.pslpath == string.Empty)
            {
                _logPath = Application.StartupPath + "\\Installlog_AccessChk.txt";
            }
            else
            {
                _logPath = Vars.pslpath + "\\InstallLog.txt";
            }

            try
            {
                using (FileStream fs = new FileStream(_logPath, FileMode.Append))
                {
                    using (StreamWriter w = new StreamWriter(fs, Encoding.UTF8))
                    {
                        // The leading NewLine plus WriteLine leaves a blank line between entries.
                        // The stamp is day-month-year with a 24-hour clock.
                        w.WriteLine(Environment.NewLine + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + " " + msg);
                    }
                }
            }

            catch (Exception)
            {
                // If any part of the first write fails, the entry is written to the startup-folder
                // file. If this write also throws, the exception leaves WriteLog to its caller.
                _logPath = Application.StartupPath + "\\Installlog_AccessChk.txt";
                using (FileStream fs = new FileStream(_logPath, FileMode.Append))
                {
                    using (StreamWriter w = new StreamWriter(fs, Encoding.UTF8))
                    {
                        w.WriteLine(Environment.NewLine + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + " " + msg);
                    }
                }

            }
        }
    }
}
