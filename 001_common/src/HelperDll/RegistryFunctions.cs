/*
 * Wraps registry access to HKLM and HKCR behind calls that turn a missing key, a missing value or
 * a thrown exception into a false, null or empty answer instead of an error. Reading, enumerating
 * and deleting values pass through OpenKey, which picks the hive and the registry view. The plain
 * names use the process's default view, the *64 ones the 64-bit view, and EnumSubKeysAll merges
 * the 32-bit and 64-bit views. Writes go through SetValue, which creates the key path as needed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace _HelperDll
{
	/// <summary>
	/// Registry access for the wrapper: every function answers with its result and never throws.
	/// The *64 functions read the 64-bit view of the registry.
	/// </summary>
	public static class RegistryFunctions
	{
		/// <summary>
		/// Any value other than ClassesRoot maps to HKLM, both in OpenKey and in SetValue.
		/// </summary>
		public enum Regkind { LocalMachine, ClassesRoot }

		/// <summary>
		/// OpenSubKey answers null for an absent sub key, but exceptions such as denied access
		/// reach the caller, so each caller here wraps it in try.
		/// </summary>
		private static RegistryKey OpenKey(Regkind kind, RegistryView view, string sKey, bool writable)
		{
			RegistryKey oBase = RegistryKey.OpenBaseKey(kind == Regkind.ClassesRoot ? RegistryHive.ClassesRoot : RegistryHive.LocalMachine, view);
			return oBase.OpenSubKey(sKey, writable);
		}

		/// <summary>
		/// Gives true only when a value came back; an absent key, an absent value and an exception
		/// all give false with oValue null.
		/// </summary>
		private static bool GetValue(Regkind kind, RegistryView view, string sKey, string sValName, out object oValue)
		{
			oValue = null;
			try
			{
				using (RegistryKey oKey = OpenKey(kind, view, sKey, false))
				{
					if (oKey != null)
						oValue = oKey.GetValue(sValName);
				}
			}
			catch (Exception)
			{
			}
			return oValue != null;
		}

		public static bool GetRegVal(Regkind kind, string sKey, string sValName, out string sValue)
		{
			object oValue;
			bool blFound = GetValue(kind, RegistryView.Default, sKey, sValName, out oValue);
			// The raw object is turned into text with ToString, so a DWORD 5 becomes "5".
			sValue = blFound ? oValue.ToString() : "";
			return blFound;
		}

		/// <summary>
		/// Convert.ToInt32 turns a REG_SZ "42" into 42, but "abc" throws FormatException, which is
		/// caught: the answer is false and nValue stays 0.
		/// </summary>
		public static bool GetRegVal(Regkind kind, string sKey, string sValName, out int nValue)
		{
			object oValue;
			nValue = 0;
			try
			{
				if (GetValue(kind, RegistryView.Default, sKey, sValName, out oValue))
				{
					nValue = Convert.ToInt32(oValue);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		public static bool GetRegVal64(Regkind kind, string sKey, string sValName, out string sValue)
		{
			object oValue;
			bool blFound = GetValue(kind, RegistryView.Registry64, sKey, sValName, out oValue);
			sValue = blFound ? oValue.ToString() : "";
			return blFound;
		}

		public static bool GetRegMultiSz(Regkind kind, string sKey, string sValName, out string[] sValues)
		{
			object oValue;
			sValues = new string[0];
			// A value of another kind, such as a plain REG_SZ, also answers false and leaves the
			// empty array.
			if (!GetValue(kind, RegistryView.Default, sKey, sValName, out oValue) || !(oValue is string[]))
				return false;
			sValues = (string[])oValue;
			return true;
		}

		private static bool EnumSubKeys(Regkind kind, RegistryView view, string sKey, out string[] subKeys)
		{
			subKeys = null;
			try
			{
				using (RegistryKey oKey = OpenKey(kind, view, sKey, false))
				{
					if (oKey != null)
						subKeys = oKey.GetSubKeyNames();
				}
			}
			catch (Exception)
			{
			}
			return subKeys != null && subKeys.Length > 0;
		}

		/// <summary>
		/// The names of the sub keys (null when the key does not exist); false when there is none.
		/// </summary>
		public static bool EnumSubKeys(Regkind kind, string sKey, out string[] subKeys)
		{
			return EnumSubKeys(kind, RegistryView.Default, sKey, out subKeys);
		}

		public static bool EnumSubKeys(Regkind kind, string sKey, ref List<string> subKeys)
		{
			string[] sNames;
			bool blFound = EnumSubKeys(kind, RegistryView.Default, sKey, out sNames);
			// The list is replaced, not filled: it is null for a missing key and empty for a key
			// without sub keys.
			subKeys = sNames == null ? null : new List<string>(sNames);
			return blFound;
		}

		public static bool EnumSubKeys64(Regkind kind, string sKey, out string[] subKeys)
		{
			return EnumSubKeys(kind, RegistryView.Registry64, sKey, out subKeys);
		}

		/// <summary>
		/// The sub keys of both registry views, each name once.
		/// </summary>
		public static bool EnumSubKeysAll(Regkind kind, string sKey, out string[] subKeys)
		{
			string[] sNames32, sNames64;
			EnumSubKeys(kind, RegistryView.Registry32, sKey, out sNames32);
			EnumSubKeys(kind, RegistryView.Registry64, sKey, out sNames64);
			List<string> lNames = new List<string>(sNames32 ?? new string[0]);
			foreach (string sName in sNames64 ?? new string[0])
			{
				// Names are compared case-insensitively, as the registry does: 32-bit {"A","b"}
				// and 64-bit {"B","C"} give {"A","b","C"}, keeping the 32-bit spelling.
				if (!lNames.Exists(s => string.Equals(s, sName, StringComparison.OrdinalIgnoreCase)))
					lNames.Add(sName);
			}
			// The result is null only when neither view had the key; a key present but empty gives
			// an empty array and false.
			subKeys = sNames32 == null && sNames64 == null ? null : lNames.ToArray();
			return lNames.Count > 0;
		}

		public static RegistryKey GetRegKey(Regkind kind, string sKey)
		{
			return GetRegKey(kind, sKey, false);
		}

		/// <summary>
		/// The caller owns the returned key and must dispose it; the result is null when the key is
		/// absent or opening it throws.
		/// </summary>
		public static RegistryKey GetRegKey(Regkind kind, string sKey, bool writable)
		{
			try
			{
				return OpenKey(kind, RegistryView.Default, sKey, writable);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static bool ExistKey(Regkind kind, string sKey)
		{
			// The using block disposes the opened key, and using on a null key is allowed.
			using (RegistryKey oKey = GetRegKey(kind, sKey))
			{
				return oKey != null;
			}
		}

		private static bool SetValue(Regkind kind, string sKey, string sValName, object oValue)
		{
			try
			{
				// CreateSubKey creates each missing key on the path, always in the default view.
				RegistryKey oBase = RegistryKey.OpenBaseKey(kind == Regkind.ClassesRoot ? RegistryHive.ClassesRoot : RegistryHive.LocalMachine, RegistryView.Default);
				using (RegistryKey oKey = oBase.CreateSubKey(sKey))
				{
					// The registry kind follows the .NET type: a string is stored as REG_SZ, an
					// int as REG_DWORD, a string[] as REG_MULTI_SZ.
					oKey.SetValue(sValName, oValue);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool SetRegVal(Regkind kind, string sKey, string sValName, string sValue)
		{
			return SetValue(kind, sKey, sValName, sValue);
		}

		public static bool SetRegVal(Regkind kind, string sKey, string sValName, int nValue)
		{
			return SetValue(kind, sKey, sValName, nValue);
		}

		public static bool DeleteSubKey(Regkind kind, string sParentKey, string sSubKey)
		{
			try
			{
				// A missing parent makes GetRegKey return null, so the call throws and the answer
				// is false.
				using (RegistryKey oKey = GetRegKey(kind, sParentKey, true))
				{
					// A missing sub key still answers true. A sub key with children of its own
					// throws, so it stays and the answer is false; DeleteSubKeyTree removes the
					// children too.
					oKey.DeleteSubKey(sSubKey, false);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool DeleteSubKeyTree(Regkind kind, string sParentKey, string sSubKey)
		{
			try
			{
				using (RegistryKey oKey = GetRegKey(kind, sParentKey, true))
				{
					oKey.DeleteSubKeyTree(sSubKey, false);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static bool DeleteValue(Regkind kind, RegistryView view, string sKey, string sValName)
		{
			try
			{
				using (RegistryKey oKey = OpenKey(kind, view, sKey, true))
				{
					// A missing value still answers true; a missing key throws and gives false.
					oKey.DeleteValue(sValName, false);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool DeleteRegVal(Regkind kind, string sKey, string sValName)
		{
			return DeleteValue(kind, RegistryView.Default, sKey, sValName);
		}

		public static bool DeleteRegVal64(Regkind kind, string sKey, string sValName)
		{
			return DeleteValue(kind, RegistryView.Registry64, sKey, sValName);
		}

		/// <summary>
		/// Copies all values of the source key into the destination key.
		/// </summary>
		public static bool CopyRegKeyValues(Regkind kind, string sSourceKey, string sDestKey)
		{
			try
			{
				// A missing source key makes the loop throw, giving false; values copied before a
				// failure stay in the destination.
				using (RegistryKey oSource = GetRegKey(kind, sSourceKey))
				{
					foreach (string sValName in oSource.GetValueNames())
						SetValue(kind, sDestKey, sValName, oSource.GetValue(sValName));
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool Is64Bit()
		{
			// This reports the operating system, not whether this process runs as 64-bit.
			return Environment.Is64BitOperatingSystem;
		}
	}
}
