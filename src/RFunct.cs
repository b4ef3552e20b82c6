/*
 * Wrappers over Microsoft.Win32 registry calls that turn missing keys, missing values and
 * exceptions into null results or silent no-ops, so callers test for null instead of catching.
 */
namespace WeltaVex
{
	using Microsoft.Win32;
	using System;

	public static class RFunct
	{
		public static string[] ReadSubKeys(RegistryKey regGroup, string subKey)
		{
			// Opened read-only; null means the key is missing or its children could not be listed.
			RegistryKey registryKey = regGroup.OpenSubKey(subKey);
			string[] result;
			if (registryKey == null)
			{
				result = null;
			}
			else
			{
				try
				{
					result = registryKey.GetSubKeyNames();
				}
				catch
				{
					result = null;
				}
				registryKey.Close();
			}
			return result;
		}

		public static string ReadValue(RegistryKey regGroup, string subKey, string keyName)
		{
			RegistryKey registryKey = regGroup.OpenSubKey(subKey);
			string result;
			if (registryKey == null)
			{
				result = null;
			}
			else
			{
				try
				{
					// A missing value makes GetValue return null and ToString throw, so both a
					// missing key and a missing value give null. Non-string values come back as
					// their ToString text.
					result = registryKey.GetValue(keyName).ToString();
				}
				catch
				{
					result = null;
				}
				registryKey.Close();
			}
			return result;
		}

		public static void WriteDWordValue(RegistryKey regGroup, string subKey, string KeyName, object Value)
		{
			RegistryKey registryKey = regGroup.CreateSubKey(subKey);
			if (registryKey != null)
			{
				try
				{
					registryKey.SetValue(KeyName, Value, RegistryValueKind.DWord);
					registryKey.Close();
				}
				catch
				{
				}
			}
		}

		public static void WriteValue(RegistryKey regGroup, string subKey, string KeyName, object Value)
		{
			// CreateSubKey opens the key writable or creates it, so writing to an absent profile
			// path creates it.
			RegistryKey registryKey = regGroup.CreateSubKey(subKey);
			if (registryKey != null)
			{
				try
				{
					registryKey.SetValue(KeyName, Value);
					registryKey.Close();
				}
				catch
				{
				}
			}
		}

		public static void DeleteSubKeyTree(RegistryKey regGroup, string subKey, string keyName)
		{
			try
			{
				RegistryKey registryKey = regGroup.OpenSubKey(subKey + "\\" + keyName);
				if (registryKey != null)
				{
					regGroup.DeleteSubKeyTree(subKey + "\\" + keyName);
				}
			}
			catch (Exception)
			{
			}
		}

		public static void DeleteValue(RegistryKey regGroup, string subKey, string keyName)
		{
			// Opened writable; a missing key is skipped, and a missing value or denied access is
			// swallowed.
			RegistryKey registryKey = regGroup.OpenSubKey(subKey, true);
			if (registryKey != null)
			{
				try
				{
					registryKey.DeleteValue(keyName);
				}
				catch
				{
				}
				registryKey.Close();
			}
		}
	}
}
