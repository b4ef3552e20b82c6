/*
 * Finds installed releases of the CAD product under HKLM and records each one's name, location and
 * key in Vars.acadList. For a chosen entry, it copies the menu customization file into the user's
 * roamable folder and rewrites each profile's search paths, its menu entry and, for one release,
 * its trusted paths. DoReg runs discovery through doAutoCAD. doInstall and doUnInstall call
 * doAllprofiles, which normalizes the key and passes it to doAllprofilesAdmin for HKCU and to
 * doAllprofilesLocalUsers for users loaded under HKEY_USERS. Every path edit drops entries
 * containing Vars.brandcaption and puts Vars.pslpath first. All registry access goes through
 * RFunct, which returns null instead of throwing.
 */
namespace WeltaVex
{
	using Microsoft.Win32;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	public class Regfun
	{
		/// <summary>
		/// Locally unique identifier filled by LookupPrivilegeValue and carried inside
		/// TOKEN_PRIVILEGES.
		/// </summary>
		public struct LUID
		{
			public int LowPart;
			public int HighPart;
		}

		/// <summary>
		/// Passed by ref to AdjustTokenPrivileges together with SE_PRIVILEGE_ENABLED in Attributes.
		/// </summary>
		public struct TOKEN_PRIVILEGES
		{
			public Regfun.LUID Luid;
			public int Attributes;
			public int PrivilegeCount;
		}

		public const int TOKEN_ADJUST_PRIVILEGES = 32;

		public const int TOKEN_QUERY = 8;

		public const int SE_PRIVILEGE_ENABLED = 2;

		public const string SE_RESTORE_NAME = "SeRestorePrivilege";

		public const string SE_BACKUP_NAME = "SeBackupPrivilege";

		/// <summary>
		/// Predefined root handle given to RegLoadKey and RegUnLoadKey.
		/// </summary>
		public const uint HKEY_USERS = 2147483651;

		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		public static extern int OpenProcessToken(int ProcessHandle, int DesiredAccess, ref int tokenhandle);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern int GetCurrentProcess();

		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		public static extern int LookupPrivilegeValue(string lpsystemname, string lpname, [MarshalAs(UnmanagedType.Struct)] ref Regfun.LUID lpLuid);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
		public static extern int AdjustTokenPrivileges(int tokenhandle, int disableprivs, [MarshalAs(UnmanagedType.Struct)] ref Regfun.TOKEN_PRIVILEGES Newstate, int bufferlength, int PreivousState, int Returnlength);

		/// <summary>
		/// Mounts a hive file under the given subkey name of the root handle; the result is a
		/// status code rather than an exception, and SetLastError lets the Win32 error be read
		/// afterwards.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int RegLoadKey(uint hKey, string lpSubKey, string lpFile);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int RegUnLoadKey(uint hKey, string lpSubKey);

		/// <summary>
		/// Fills Vars.acadList; in repair mode it also sets Vars.ProductToRepair and
		/// Vars.RepairRegKey from the repair file.
		/// </summary>
		public void DoReg()
		{
			// Each entry is handed to doAutoCAD, which enumerates its product subkeys as given.
			string[] regKeyACAD = new string[]
			{
				"SOFTWARE\\Autodesk\\AutoCAD LT\\R20",
				"SOFTWARE\\Autodesk\\AutoCAD LT\\R21",
				"SOFTWARE\\Autodesk\\AutoCAD LT\\R22",
				"SOFTWARE\\Autodesk\\AutoCAD LT\\R23",
				"SOFTWARE\\Autodesk\\AutoCAD LT\\R24",
				"SOFTWARE\\Autodesk\\AutoCAD LT\\R25",
				"SOFTWARE\\Autodesk\\AutoCAD LT\\R26",
				"SOFTWARE\\Autodesk\\AutoCAD LT\\R27"
			};
			string[] regKey3P;
			if (Vars.Mode == InstallMode.Repair)
			{
				// The repair file lives at Vars.RepairPath with Vars.brandfilename and the ".in"
				// extension; each line carries '$'-separated fields.
				FileInfo fileInfo = new FileInfo(Vars.RepairPath + "\\" + Vars.brandfilename + ".in");
				if (fileInfo.Exists)
				{
					using (StreamReader streamReader = new StreamReader(fileInfo.FullName))
					{
						string line;
						while ((line = streamReader.ReadLine()) != null)
						{
							try
							{
								// For the line "a$Name$SOFTWARE\X\Y", field 1 gives "Name" and
								// field 2 gives "SOFTWARE\X\Y". A line with fewer than three
								// fields throws IndexOutOfRangeException, which shows the message
								// and ends the process.
								Vars.ProductToRepair = line.Trim().Split('$')[1];
								Vars.RepairRegKey = line.Trim().Split('$')[2];
								this.doAutoCAD(line.Trim().Split('$')[2]);
							}
							catch (Exception ex)
							{
								MessageBox.Show(ex.Message, Vars.brandcaption, MessageBoxButtons.OK);
								Environment.Exit(0);
							}
						}
					}
				}
				else
				{
					// A missing repair file is fatal: the user is told and the process exits
					// without touching the registry.
					MessageBox.Show("Some files has been modified or deleted.", Vars.brandcaption, MessageBoxButtons.OK);
					Environment.Exit(0);
				}
			}
			else
			{
				foreach (string curKey in regKeyACAD)
				{
					this.doAutoCAD(curKey);
				}
			}
			regKey3P = new string[]
			{
				"SOFTWARE\\drcauto\\!SlingShot Max\\Release 2008\\APPLICATIONS\\Toolkit Max",
				"SOFTWARE\\drcauto\\!SlingShot Max\\Release 2009\\APPLICATIONS\\Toolkit Max",
				"SOFTWARE\\drcauto\\!SlingShot Max\\Release 2010\\APPLICATIONS\\Toolkit Max",
				"SOFTWARE\\Wow6432Node\\drcauto\\!SlingShot Max\\Release 2008\\APPLICATIONS\\Toolkit Max",
				"SOFTWARE\\Wow6432Node\\drcauto\\!SlingShot Max\\Release 2009\\APPLICATIONS\\Toolkit Max",
				"SOFTWARE\\Wow6432Node\\drcauto\\!SlingShot Max\\Release 2010\\APPLICATIONS\\Toolkit Max",
				"SOFTWARE\\CADSTA\\CADSTA Elements\\Release 2008\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\CADSTA\\CADSTA Elements\\Release 2009\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\CADSTA\\CADSTA Elements\\Release 2010\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\CADSTA\\CADSTA Elements\\Release 2011\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\CADSTA\\CADSTA Elements\\Release 2012\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\CADSTA\\CADSTA Elements\\Release 2013\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\Wow6432Node\\CADSTA\\CADSTA Elements\\Release 2008\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\Wow6432Node\\CADSTA\\CADSTA Elements\\Release 2009\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\Wow6432Node\\CADSTA\\CADSTA Elements\\Release 2010\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\Wow6432Node\\CADSTA\\CADSTA Elements\\Release 2011\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\Wow6432Node\\CADSTA\\CADSTA Elements\\Release 2012\\APPLICATIONS\\CADSTA Max",
				"SOFTWARE\\Wow6432Node\\CADSTA\\CADSTA Elements\\Release 2013\\APPLICATIONS\\CADSTA Max"
			};
		}

		/// <summary>
		/// Copies the menu file for one found product and then updates its profiles; location is
		/// the install folder and keyName is the HKLM product key recorded by doAutoCAD.
		/// </summary>
		public void doInstall(string location, string keyName)
		{
			string roamableRootFolder = RFunct.ReadValue(Registry.CurrentUser, keyName, "RoamableRootFolder");
			string destFilename;
			// Keys containing "LT" with R15 through R18 get the LT .cui name, other LT keys the
			// LT .cuix name. Non-LT keys with R18.0, R18.1, R18.2 or R19.0 get the .cuix name, all
			// others the .cui name. For example, "...\R24\..." with "LT" gives the LT .cuix
			// name.
			if (keyName.Contains("LT"))
			{
				if (keyName.Contains("R15") || keyName.Contains("R16") || keyName.Contains("R17") || keyName.Contains("R18"))
				{
					destFilename = "acadlt.cui";
				}
				else
				{
					destFilename = "acadlt.cuix";
				}
			}
			else if (keyName.Contains("R18.0") || keyName.Contains("R18.1") || keyName.Contains("R18.2") || keyName.Contains("R19.0"))
			{
				destFilename = "acad.cuix";
			}
			else
			{
				destFilename = "acad.cui";
			}
			// The roamable root value is joined directly to "Support\", so it is expected to end
			// with a backslash.
			this.fileCopy(location + "\\UserDataCache\\Support\\" + destFilename, roamableRootFolder + "Support\\" + destFilename);
			LogBL.WriteLog("Installing ...");
			// Profile updates run whether or not the copy succeeded, because fileCopy reports
			// nothing.
			Regfun.doAllprofiles(keyName);
		}

		/// <summary>
		/// Copies nothing; the profile methods check Vars.Mode and write the uninstall menu
		/// value instead of the add-on one.
		/// </summary>
		public void doUnInstall(string location, string keyName)
		{
			string roamableRootFolder = RFunct.ReadValue(Registry.CurrentUser, keyName, "RoamableRootFolder");
			LogBL.WriteLog("UnInstalling ...");
			Regfun.doAllprofiles(keyName);
		}

		/// <summary>
		/// In repair mode the key is the product key itself, so its last path segment is removed:
		/// "SOFTWARE\X\Y\R24\P" becomes "SOFTWARE\X\Y\R24" and the method enumerates that key's
		/// children. In install and uninstall modes the release key is enumerated as given.
		/// </summary>
		public void doAutoCAD(string curKey)
		{
			if (Vars.Mode == InstallMode.Repair)
			{
				curKey = curKey.Replace("\\" + curKey.Split('\\').LastOrDefault(), string.Empty);
			}
			// Null when the HKLM key is missing or unreadable, in which case nothing is added.
			string[] productKeys = RFunct.ReadSubKeys(Registry.LocalMachine, curKey);
			if(productKeys != null)
			{
				foreach (string productKey in productKeys)
				{
					string[] entry = new string[4];
					string subKey = curKey + "\\" + productKey;
					string productName;
					string location;
					// For keys whose lowercase path contains the tested marker, both values come
					// from CurDir: the name is its last folder, so "C:\Apps\Foo 2020" gives "Foo
					// 2020" and the location is the full path.
					if (!subKey.ToLower().Contains("progecad"))
					{
						productName = RFunct.ReadValue(Registry.LocalMachine, subKey, "ProductName");
						location = RFunct.ReadValue(Registry.LocalMachine, subKey, "Location");
					}
					else
					{
						productName = RFunct.ReadValue(Registry.LocalMachine, subKey, "CurDir");
						if (productName != null)
						{
							productName = new DirectoryInfo(productName).Name;
						}
						location = RFunct.ReadValue(Registry.LocalMachine, subKey, "CurDir");
					}
					// An entry is recorded only when both name and location were read; its layout
					// is [0] name, [1] trimmed location, [2] full HKLM subkey, and slot 3 stays
					// null.
					if (subKey != null && productName != null && location != null)
					{
						entry[0] = productName;
						if (subKey.Contains("Wow6432Node"))
						{
							entry[1] = location.Trim();
						}
						else
						{
							entry[1] = location.Trim();
						}
						entry[2] = subKey;
						Vars.acadList.Add(entry);
					}
				}
			}
		}

		/// <summary>
		/// Reads Module and Name under an HKLM key and records a third-party entry plus its release
		/// text.
		/// </summary>
		private void doThirdParty(string subKey)
		{
			string text = RFunct.ReadValue(Registry.LocalMachine, subKey, "Module");
			string text2 = RFunct.ReadValue(Registry.LocalMachine, subKey, "Name");
			if (text != null && text2 != null)
			{
				string[] array = new string[3];
				// IndexOf("Release") + 7 lands on the space after "Release", so for "...\Release
				// 2010\..." the five characters are " 2010". The name then reads "Name" followed
				// by two spaces and "2010".
				string item = string.Concat(new string[]
				{
					text2,
					" ",
					subKey.Substring(subKey.IndexOf("Release") + 7, 5)
				});
				// Keeps the folder of the Module path, so "C:\Tk\mod.dll" becomes "C:\Tk". A value
				// without a backslash makes Remove(-1) throw, and nothing here catches it.
				string text3 = text.Remove(text.LastIndexOf('\\'));
				if (subKey != null && item != null && text3 != null)
				{
					array[0] = item;
					array[1] = text3;
					array[2] = subKey;
					Vars.thirdPartyList.Add(array);
					Vars.thirdPartyCheck.Add(subKey.Substring(subKey.IndexOf("Release") + 7, 5));
				}
			}
		}

		/// <summary>
		/// Copies with overwrite, trying the plain source first and then the en-us, en-uk, en-au
		/// and en-nz variants in that order. The first file that exists is used.
		/// </summary>
		private void fileCopy(string sourceFilename, string destFilename)
		{
			try
			{
				if (File.Exists(sourceFilename))
				{
					File.Copy(sourceFilename, destFilename, true);
				}
				else if (File.Exists(sourceFilename.Replace("Support", "en-us\\Support")))
				{
					File.Copy(sourceFilename.Replace("Support", "en-us\\Support"), destFilename, true);
				}
				else if (File.Exists(sourceFilename.Replace("Support", "en-uk\\Support")))
				{
					File.Copy(sourceFilename.Replace("Support", "en-uk\\Support"), destFilename, true);
				}
				else if (File.Exists(sourceFilename.Replace("Support", "en-au\\Support")))
				{
					File.Copy(sourceFilename.Replace("Support", "en-au\\Support"), destFilename, true);
				}
				else if (File.Exists(sourceFilename.Replace("Support", "en-nz\\Support")))
				{
					File.Copy(sourceFilename.Replace("Support", "en-nz\\Support"), destFilename, true);
				}
			}
			catch
			{
			}
		}

		private void makelog()
		{
		}

		/// <summary>
		/// Applies the profile edits for one product key, first to the current user and then to
		/// each user hive loaded under HKEY_USERS.
		/// </summary>
		private static void doAllprofiles(string keyName)
		{
			// Per-user settings are read without the 32-bit redirection segment, so
			// "SOFTWARE\Wow6432Node\X" becomes "SOFTWARE\X".
			if (keyName.Contains("Wow6432Node"))
			{
				Regfun.doAllprofilesAdmin(keyName.Replace("Wow6432Node\\", ""));
			}
			else
			{
				Regfun.doAllprofilesAdmin(keyName);
			}
			ArrayList userNames = new ArrayList();
			if (userNames.Count > 0)
			{
				foreach (string userName in userNames)
				{
					try
					{
						// The hive path comes from the current Desktop path, swapping in the other
						// user's name and dropping "Desktop". For example, "C:\Users\me\Desktop"
						// with user "bob" gives "C:\Users\bob\ntuser.dat", mounted under the
						// subkey "bob".
						Regfun.RegLoadKey(Regfun.HKEY_USERS, userName, Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Replace(Environment.UserName, userName).Replace("Desktop", "") + "ntuser.dat");
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, Vars.brandcaption, MessageBoxButtons.OK);
						Regfun.RegUnLoadKey(Regfun.HKEY_USERS, userName);
					}
					string[] profileNames = RFunct.ReadSubKeys(Registry.Users, string.Concat(new string[]
					{
						userName,
						"\\",
						keyName,
						"\\Profiles"
					}));
					// Keys without Wow6432Node are read as given; redirected keys are read again
					// without that segment, because user hives hold the plain path.
					if (!keyName.Contains("Wow6432Node") && profileNames != null)
					{
						Regfun.doAllprofilesLocalUsers(profileNames, userName, keyName);
					}
					if (keyName.Contains("Wow6432Node"))
					{
						string[] plainProfileNames = RFunct.ReadSubKeys(Registry.Users, string.Concat(new string[]
						{
							userName,
							"\\",
							keyName.Replace("Wow6432Node\\", ""),
							"\\Profiles"
						}));
						if (plainProfileNames != null)
						{
							Regfun.doAllprofilesLocalUsers(plainProfileNames, userName, keyName.Replace("Wow6432Node\\", ""));
						}
					}
					// Unmounts the hive after its profiles are processed so the file is released.
					Regfun.RegUnLoadKey(Regfun.HKEY_USERS, userName);
				}
			}
		}

		/// <summary>
		/// Same edits as doAllprofilesAdmin, but under HKEY_USERS\strUser for each profile name in
		/// list, with failures reported in a message box.
		/// </summary>
		private static void doAllprofilesLocalUsers(string[] list, string strUser, string keyName)
		{
			string text = string.Empty;
			if (keyName.Contains("LT"))
			{
				string subKey = strUser + "\\" + keyName + "\\FixedProfile\\General";
				if (Vars.Mode != InstallMode.Install)
				{
					string[] array = new string[0];
					for (int i = 0; i < array.Length; i++)
					{
						if (array[i].ToLower() == "setenv")
						{
							RFunct.WriteValue(Registry.Users, subKey, array[i + 1], array[i + 2]);
						}
					}
				}
			}
			for (int j = 0; j < list.Length; j++)
			{
				string profileName = list[j];
				string subKey2 = string.Concat(new string[]
				{
					strUser,
					"\\",
					keyName,
					"\\Profiles\\",
					profileName,
					"\\General"
				});
				// Marker keys keep their paths under Config in five values, each rebuilt
				// independently.
				if (keyName.ToLower().Contains("progecad"))
				{
					subKey2 = string.Concat(new string[]
					{
						strUser,
						"\\",
						keyName,
						"\\Profiles\\",
						profileName,
						"\\Config"
					});
					text = RFunct.ReadValue(Registry.Users, subKey2, "TEMPLATESPATH");
					string[] array2 = new string[]
					{
						"Blocks",
						"Menu",
						"SRCHPATH",
						"BLOCKSPATH",
						"MENUPATH"
					};
					string[] array3 = array2;
					for (int k = 0; k < array3.Length; k++)
					{
						string valueName = array3[k];
						try
						{
							// A missing value makes ReadValue return null, so Split throws and the
							// empty catch skips just that value.
							string text5 = RFunct.ReadValue(Registry.Users, subKey2, valueName);
							string[] array4 = text5.Split(new char[]
							{
								';'
							}, StringSplitOptions.RemoveEmptyEntries);
							string text6 = "";
							string[] array5 = array4;
							for (int l = 0; l < array5.Length; l++)
							{
								string text7 = array5[l];
								// Filtering is case-insensitive. With brandcaption "Brand" and
								// pslpath "P:\Add", "C:\A;C:\Brand\x;C:\B" becomes ";C:\A;C:\B"
								// and then "P:\Add;C:\A;C:\B".
								if (!text7.ToUpper().Contains(Vars.brandcaption.ToUpper()))
								{
									text6 = text6 + ";" + text7;
								}
							}
							text6 = Vars.pslpath + text6;
							if (text6.StartsWith(";"))
							{
								text6 = text6.Substring(1);
							}
							RFunct.WriteValue(Registry.Users, subKey2, valueName, text6);
							LogBL.WriteLog(string.Concat(new object[]
							{
								"doAllprofilesLocalUsers writing registry ",
								Registry.Users,
								" ",
								subKey2,
								" ",
								valueName,
								" ",
								text6
							}));
						}
						catch
						{
						}
					}
				}
				else
				{
					// LT keys keep search paths in the Support value and also get their Menus\Pop6
					// entry set; other keys use the ACAD value.
					text = RFunct.ReadValue(Registry.Users, subKey2, "TemplatePath");
					string searchPathName;
					if (keyName.Contains("LT"))
					{
						searchPathName = "Support";
						string subKey3 = strUser + "\\" + keyName + "\\Profiles\\" + profileName + "\\Menus";
						string keyName2 = "Pop6";
						// The first value is written on uninstall and the other in install and
						// repair modes, so a rerun always leaves exactly one of them.
						if (Vars.Mode == InstallMode.UnInstall)
						{
							RFunct.WriteValue(Registry.Users, subKey3, keyName2, "ACADLT pop6");
						}
						else
						{
							RFunct.WriteValue(Registry.Users, subKey3, keyName2, "VVSDLT POP16");
						}
					}
					else
					{
						searchPathName = "ACAD";
					}
					try
					{
						string text9 = RFunct.ReadValue(Registry.Users, subKey2, searchPathName);
						string[] array6 = text9.Split(new char[]
						{
							';'
						}, StringSplitOptions.RemoveEmptyEntries);
						string text10 = "";
						string[] array7 = array6;
						for (int m = 0; m < array7.Length; m++)
						{
							string text11 = array7[m];
							string text12 = text11;
							// The case-sensitive test rewrites "C:\Users\me\appdata\roaming\X" to
							// "%USERPROFILE%\appdata\roaming\X", which lets brand entries from any
							// user match. An entry with "appdata" but no "\appdata\" makes
							// Substring(-1) throw, which lands in the catch below.
							if (text12.Contains("appdata"))
							{
								text12 = "%USERPROFILE%" + text12.Substring(text12.IndexOf("\\appdata\\"));
							}
							if (!text12.ToUpper().Contains(Vars.brandcaption.ToUpper()))
							{
								text10 = text10 + ";" + text12;
							}
						}
						// Unlike the marker branch, the add-on path is prepended only when it is
						// not already present, compared case-insensitively.
						if (!text10.ToUpper().Contains(Vars.pslpath.ToUpper()))
						{
							text10 = Vars.pslpath + text10;
						}
						if (text10.StartsWith(";"))
						{
							text10 = text10.Substring(1);
						}
						RFunct.WriteValue(Registry.Users, subKey2, searchPathName, text10);
						LogBL.WriteLog(string.Concat(new object[]
						{
							"doAllprofilesLocalUsers writing registry ",
							Registry.Users,
							" ",
							subKey2,
							" ",
							searchPathName,
							" ",
							text10
						}));
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message + " " + ex.StackTrace, Vars.brandcaption);
					}
					// Only keys containing "r19.1" get trusted paths. A missing TRUSTEDPATHS is
					// set to Vars.pslpath alone; otherwise it is filtered like the search paths
					// and the add-on path is always put first.
					if (keyName.ToLower().Contains("r19.1"))
					{
						subKey2 = strUser + "\\" + keyName + "\\Profiles\\" + profileName + "\\Variables";
						try
						{
							string text13 = RFunct.ReadValue(Registry.Users, subKey2, "TRUSTEDPATHS");
							if (text13 == null)
							{
								RFunct.WriteValue(Registry.Users, subKey2, "TRUSTEDPATHS", Vars.pslpath);
							}
							else
							{
								string[] array8 = text13.Split(new char[]
								{
									';'
								}, StringSplitOptions.RemoveEmptyEntries);
								string text14 = "";
								string[] array9 = array8;
								for (int n = 0; n < array9.Length; n++)
								{
									string text15 = array9[n];
									string text16 = text15;
									if (text16.Contains("appdata"))
									{
										text16 = "%USERPROFILE%" + text16.Substring(text16.IndexOf("\\appdata\\"));
									}
									if (!text16.ToUpper().Contains(Vars.brandcaption.ToUpper()))
									{
										text14 = text14 + ";" + text16;
									}
								}
								text14 = Vars.pslpath + text14;
								if (text14.StartsWith(";"))
								{
									text14 = text14.Substring(1);
								}
								RFunct.WriteValue(Registry.Users, subKey2, "TRUSTEDPATHS", text14);
								LogBL.WriteLog(string.Concat(new object[]
								{
									"doAllprofilesLocalUsers writing registry TRUSTEDPATHS",
									Registry.Users,
									" ",
									subKey2,
									" ",
									searchPathName,
									" ",
									text14
								}));
							}
						}
						catch (Exception ex2)
						{
							MessageBox.Show(ex2.Message + " " + ex2.StackTrace, Vars.brandcaption);
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the per-profile edits under HKCU for keyName; if the key has no Profiles subkey,
		/// nothing is written.
		/// </summary>
		private static void doAllprofilesAdmin(string keyName)
		{
			string[] profileNames = RFunct.ReadSubKeys(Registry.CurrentUser, keyName + "\\Profiles");
			if (profileNames != null)
			{
				string text = string.Empty;
				if (keyName.Contains("LT"))
				{
					string subKey = keyName + "\\FixedProfile\\General";
					if (Vars.Mode != InstallMode.Install)
					{
						string[] array2 = new string[0];
						for (int i = 0; i < array2.Length; i++)
						{
							if (array2[i].ToLower() == "setenv")
							{
								RFunct.WriteValue(Registry.CurrentUser, subKey, array2[i + 1], array2[i + 2]);
							}
						}
					}
				}
				for (int j = 0; j < profileNames.Length; j++)
				{
					string profileName = profileNames[j];
					// Each profile name gives keyName\Profiles\<name>\General, or \Config for
					// marker keys.
					string subKey2 = keyName + "\\Profiles\\" + profileName + "\\General";
					if (keyName.ToLower().Contains("progecad"))
					{
						subKey2 = keyName + "\\Profiles\\" + profileName + "\\Config";
						text = RFunct.ReadValue(Registry.CurrentUser, subKey2, "TEMPLATESPATH");
						string[] array4 = new string[]
						{
							"Blocks",
							"Menu",
							"SRCHPATH",
							"BLOCKSPATH",
							"MENUPATH"
						};
						string[] array5 = array4;
						for (int k = 0; k < array5.Length; k++)
						{
							string valueName = array5[k];
							try
							{
								// Any failure on one of the five values is swallowed, so the
								// others are still processed.
								string text5 = RFunct.ReadValue(Registry.CurrentUser, subKey2, valueName);
								string[] array6 = text5.Split(new char[]
								{
									';'
								}, StringSplitOptions.RemoveEmptyEntries);
								string text6 = "";
								string[] array7 = array6;
								for (int l = 0; l < array7.Length; l++)
								{
									string text7 = array7[l];
									if (!text7.ToUpper().Contains(Vars.brandcaption.ToUpper()))
									{
										text6 = text6 + ";" + text7;
									}
								}
								text6 = Vars.pslpath + text6;
								if (text6.StartsWith(";"))
								{
									text6 = text6.Substring(1);
								}
								RFunct.WriteValue(Registry.CurrentUser, subKey2, valueName, text6);
								LogBL.WriteLog("doAllprofilesAdmin writing registry " + Registry.CurrentUser.ToString() + " " + subKey2 + " " + valueName + " " + text6);
							}
							catch
							{
							}
						}
					}
					else
					{
						// The template path read here is never used when values are written.
						text = RFunct.ReadValue(Registry.CurrentUser, subKey2, "TemplatePath");
						string searchPathName;
						if (keyName.Contains("LT"))
						{
							searchPathName = "Support";
							string subKey3 = keyName + "\\Profiles\\" + profileName + "\\Menus";
							string keyName2 = "Pop6";
							if (Vars.Mode == InstallMode.UnInstall)
							{
								RFunct.WriteValue(Registry.CurrentUser, subKey3, keyName2, "ACADLT pop6");
							}
							else
							{
								// Writes the add-on menu into Pop6 unless Vars.Mode is
								// UnInstall.
								RFunct.WriteValue(Registry.CurrentUser, subKey3, keyName2, "VVSDLT POP16");
							}
						}
						else
						{
							searchPathName = "ACAD";
						}
						try
						{
							string text9 = RFunct.ReadValue(Registry.CurrentUser, subKey2, searchPathName);
							string[] array8 = text9.Split(new char[]
							{
								';'
							}, StringSplitOptions.RemoveEmptyEntries);
							string text10 = "";
							string[] array9 = array8;
							for (int m = 0; m < array9.Length; m++)
							{
								string text11 = array9[m];
								string text12 = text11;
								if (text12.Contains("appdata"))
								{
									text12 = "%USERPROFILE%" + text12.Substring(text12.IndexOf("\\appdata\\"));
								}
								if (!text12.ToUpper().Contains(Vars.brandcaption.ToUpper()))
								{
									text10 = text10 + ";" + text12;
								}
							}
							// The prefix check avoids stacking the add-on path when no existing
							// entry contains brandcaption.
							if (!text10.ToUpper().Contains(Vars.pslpath.ToUpper()))
							{
								text10 = Vars.pslpath + text10;
							}
							if (text10.StartsWith(";"))
							{
								text10 = text10.Substring(1);
							}
							RFunct.WriteValue(Registry.CurrentUser, subKey2, searchPathName, text10);
							LogBL.WriteLog("doAllprofilesAdmin writing registry " + Registry.CurrentUser.ToString() + " " + subKey2 + " " + searchPathName + " " + text10);
						}
						catch
						{
						}
						if (keyName.ToLower().Contains("r19.1"))
						{
							subKey2 = keyName + "\\Profiles\\" + profileName + "\\Variables";
							try
							{
								string text13 = RFunct.ReadValue(Registry.CurrentUser, subKey2, "TRUSTEDPATHS");
								// A null read means the value is absent, so a new trusted path
								// list is created holding only the add-on path.
								if (text13 == null)
								{
									RFunct.WriteValue(Registry.CurrentUser, subKey2, "TRUSTEDPATHS", Vars.pslpath);
								}
								else
								{
									string[] array10 = text13.Split(new char[]
									{
										';'
									}, StringSplitOptions.RemoveEmptyEntries);
									string text14 = "";
									string[] array11 = array10;
									for (int n = 0; n < array11.Length; n++)
									{
										string text15 = array11[n];
										string text16 = text15;
										if (text16.Contains("appdata"))
										{
											text16 = "%USERPROFILE%" + text16.Substring(text16.IndexOf("\\appdata\\"));
										}
										if (!text16.ToUpper().Contains(Vars.brandcaption.ToUpper()))
										{
											text14 = text14 + ";" + text16;
										}
									}
									text14 = Vars.pslpath + text14;
									if (text14.StartsWith(";"))
									{
										text14 = text14.Substring(1);
									}
									RFunct.WriteValue(Registry.CurrentUser, subKey2, "TRUSTEDPATHS", text14);
									LogBL.WriteLog("doAllprofilesAdmin writing registry TRUSTEDPATHS" + Registry.CurrentUser.ToString() + " " + subKey2 + " " + searchPathName + " " + text14);
								}
							}
							catch
							{
							}
						}
					}
				}
			}
		}
	}
}
