/*
 * Stores per-user console settings under one fixed key in HKEY_CURRENT_USER, where each section is
 * a subkey of that root and an empty section name means the root itself. Initialize creates the
 * root, the section methods create, test and empty subkeys, and write, read and delete work on
 * named values inside a section. Reads fall back to a default supplied by the caller, while writes
 * and deletes swallow registry errors, so callers get no failure signal from them. The developer
 * and session-password flags are worked out by reading particular values through read.
 */
using System;
using Microsoft.Win32;

namespace melleVan.Core
{
	public static class AppSettings
	{
		static internal string RegistryRoot
		{
			get
			{
				return string.Format("Software\\{0}\\{1}", "Barracuda", "ngadmin");
			}
		}

		/// <summary>
		/// True only when the root holds exactly NoCritWarning under InternalUsageLevel; a missing
		/// value reads as empty and gives false.
		/// </summary>
		static public bool IsDeveloperSetting
		{
			get
			{
				if (read("", "InternalUsageLevel", "") == "NoCritWarning")
					return true;
				return false;
			}
		}

		/// <summary>
		/// Returns true if the root already existed and false when it had to be created, so false
		/// means a first run rather than a failure.
		/// </summary>
		static public bool Initialize()
		{
			RegistryKey key = Registry.CurrentUser;
			key = key.OpenSubKey(RegistryRoot);
			if (key != null)
				return true;

			key = Registry.CurrentUser;
			key = key.CreateSubKey(RegistryRoot);
			return false;
		}

		/// <summary>
		/// deletes the given section with containing values
		/// </summary>
		static public void DeleteSection(string section)
		{
			// Values and subkeys are removed but the section key itself stays, so SectionExisting
			// still returns true afterwards.
			if (!SectionExisting(section))
				return;

			RegistryKey key = Registry.CurrentUser;
			using (RegistryKey rootKey = key.OpenSubKey(RegistryRoot, true))
				key = rootKey.OpenSubKey(section, true);
			foreach (var name in key.GetValueNames())
			{
				key.DeleteValue(name);
			}
			foreach (var name in key.GetSubKeyNames())
			{
				key.DeleteSubKeyTree(name);
			}
			key.Close();
		}

		/// <summary>
		/// creates the registry section given by parameter
		/// </summary>
		static public bool CreateSection(string name)
		{
			if (SectionExisting(name))
				return true;
			RegistryKey key = null;
			RegistryKey rootKey = null;

			rootKey = Registry.CurrentUser;
			rootKey = rootKey.OpenSubKey(RegistryRoot, true);
			// This method never creates the root, so it returns false until Initialize or a write
			// has created it.
			if (rootKey == null)
			{
				// root not found, so sections do not exist either
				return false;
			}

			using (rootKey)
			{
				if (name == "")
					return true;

				key = rootKey.OpenSubKey(name);
				if (key == null)
					key = rootKey.CreateSubKey(name);
				using (key)
					return (key != null);
			}
		}

		/// <summary>
		/// checks if the registry path/section exists
		/// </summary>
		static public bool SectionExisting(string sectionPath)
		{
			RegistryKey key = null;
			RegistryKey rootKey = null;


			rootKey = Registry.CurrentUser;
			rootKey = rootKey.OpenSubKey(RegistryRoot, true);
			if (rootKey == null)
			{
				// root not found, so sections do not exist either
				return false;
			}

			using (rootKey)
			{
				if (sectionPath == "")
					return true;
				using (key = rootKey.OpenSubKey(sectionPath))
					return (key != null);
			}
		}

		static public bool UseSessionPassword()
		{
			// Any nonzero OTPusage gives true; otherwise a missing sessionpwd defaults to 1, so a
			// fresh profile with neither value also gets true.
			int value = read<int>("Settings", "OTPusage", 0);
			if (value != 0)
				return true;

			value = read<int>("Settings", "sessionpwd", 1);
			if (value == 1)
				return true;
			return false;
		}

		static public void write<T>(string section, string name, T value)
		{
			CreateSection(section);
			string subkey = string.Empty;
			if (section == string.Empty)
				subkey = string.Format(@"{0}", RegistryRoot, section);
			else
				subkey = string.Format(@"{0}\{1}", RegistryRoot, section);

			RegistryKey key = Registry.CurrentUser;
			key = key.OpenSubKey(subkey, true);

			// Creating the full path here also creates a missing root, which CreateSection above
			// would not do.
			if (key == null)
			{
				try
				{
					key = Registry.CurrentUser.CreateSubKey(subkey);
				}
				catch (Exception)
				{
					return;
				}
			}
			try
			{
				key.SetValue(name, value);
			}
			catch (Exception)
			{
			}
			finally
			{
				key.Close();
			}
		}

		static public T read<T>(string section, string name, T defaultValue)
		{
			object value = null;

			string subkey = string.Empty;
			if (section == string.Empty)
				subkey = string.Format(@"{0}", RegistryRoot, section);
			else
				subkey = string.Format(@"{0}\{1}", RegistryRoot, section);
			RegistryKey key = Registry.CurrentUser;
			key = key.OpenSubKey(subkey, true);
			try
			{
				if (key == null)
					return defaultValue;
				value = key.GetValue(name);
			}
			catch (Exception)
			{
				return defaultValue;
			}
			finally
			{
				if (key != null)
					key.Close();
			}

			if (value == null)
				return defaultValue;

			// The stored object is cast directly, so T must match the registry type: a DWORD reads
			// back as int, and a mismatch throws InvalidCastException outside the try.
			return (T)value;
		}

		static public void delete(string section, string name)
		{
			string subkey = string.Format(@"{0}\{1}", RegistryRoot, section);

			RegistryKey key = Registry.CurrentUser;
			key = key.OpenSubKey(subkey, true);

			try
			{
				key.DeleteValue(name);
			}
			catch (Exception)
			{
			}
			finally
			{
				if (key != null)
					key.Close();
			}
		}

		static public RegistryKey getKey(string section, bool writable)
		{
			string subkey = string.Format(@"{0}\{1}", RegistryRoot, section);

			RegistryKey key = Registry.CurrentUser;
			return key.OpenSubKey(subkey, writable);
		}
	}
}
