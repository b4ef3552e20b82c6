/*
 * Settings and results shared by the launcher's parts: the add-on folder that log entries and
 * search paths use, the install mode, the brand texts, the repair file's place and what the
 * product discovery finds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WeltaVex
{
    public static class Vars
    {
        // LogBL writes beside the executable while this is still empty.
        public static string pslpath = string.Empty;
        public static InstallMode Mode = InstallMode.Install;
        public static bool Is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
        // Message caption, and the text by which the add-on's old search-path entries are dropped.
        public static string brandcaption = "WeltaVex";
        // DoReg's repair file is RepairPath\IxdeRoVVS.in, the launcher's own file.
        public static string brandfilename = "IxdeRoVVS";
        public static string RepairPath = Application.StartupPath;
        public static string ProductToRepair = string.Empty;
        public static string RepairRegKey = string.Empty;
        // Each entry is {name, location, HKLM product key, unused}.
        public static List<string[]> acadList = new List<string[]>();
        public static List<string[]> thirdPartyList = new List<string[]>();
        public static List<string> thirdPartyCheck = new List<string>();
    }
}
