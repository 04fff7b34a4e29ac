/*
 * Reads and writes string values under HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER through two
 * matching sets of methods that differ only in the root key. When a subkey is missing, the
 * existence checks return false and the single-value reads return the default. Listing, setting
 * and deleting throw ApplicationException instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public class SystemRegistry : ISystemRegistry
	{
		public bool IsKeyExistsInLocalMachine(string keyName)
		{
			// The opened key only proves existence, so it is closed right away.
			var key = Registry.LocalMachine.OpenSubKey(keyName);
			if (key == null)
				return false;

			key.Close();
			return true;
		}

		public string GetValueFromLocalMachine(string keyName, string valueName, string @default)
		{
			var key = Registry.LocalMachine.OpenSubKey(keyName);
			if (key == null)
				return @default;

			using (key)
			{
				// GetValue also returns the default when the key exists but the value does not.
				// The result is cast to string.
				return (string)key.GetValue(valueName, @default);
			}
		}

		public string[] GetValuesFromLocalMachine(string keyName)
		{
			var key = Registry.LocalMachine.OpenSubKey(keyName);
			if (key == null)
				throw new ApplicationException("Registry key [" + keyName + "] not found in LocalMachine");

			using (key)
			{
				return ReadValuesFromKey(key);
			}
		}

		public void SetValueToLocalMachine(string keyName, string valueName, string value)
		{
			// The key is opened writable because SetValue needs write access. A string value is
			// stored as a registry string.
			var key = Registry.LocalMachine.OpenSubKey(keyName, true);
			if (key == null)
				throw new ApplicationException("Registry key [" + keyName + "] not found in LocalMachine");

			using (key)
			{
				key.SetValue(valueName, value);
				key.Close();
			}
		}

		public void DeleteValueFromLocalMachine(string keyName, string value)
		{
			var key = Registry.LocalMachine.OpenSubKey(keyName, true);
			if (key == null)
				throw new ApplicationException("Registry key [" + keyName + "] not found in LocalMachine");

			using (key)
			{
				// throwOnMissingValue is false, so deleting an absent value does nothing.
				key.DeleteValue(value, false);
				key.Close();
			}
		}

		public bool IsKeyExistsInCurrentUser(string keyName)
		{
			var key = Registry.CurrentUser.OpenSubKey(keyName);
			if (key == null)
				return false;

			key.Close();
			return true;
		}

		public string GetValueFromCurrentUser(string keyName, string valueName, string @default)
		{

			var key = Registry.CurrentUser.OpenSubKey(keyName);
			if (key == null)
				return @default;

			using (key)
			{
				return (string)key.GetValue(valueName, @default);
			}
		}

		public string[] GetValuesFromCurrentUser(string keyName)
		{
			var key = Registry.CurrentUser.OpenSubKey(keyName);
			if (key == null)
				throw new ApplicationException("Registry key [" + keyName + "] not found in CurrentUser");

			using (key)
			{
				return ReadValuesFromKey(key);
			}
		}

		public void SetValueToCurrentUser(string keyName, string valueName, string value)
		{
			var key = Registry.CurrentUser.OpenSubKey(keyName, true);
			if (key == null)
				throw new ApplicationException("Registry key [" + keyName + "] not found in CurrentUser");

			using (key)
			{
				key.SetValue(valueName, value);
				key.Close();
			}
		}

		public void DeleteValueFromCurrentUser(string keyName, string value)
		{
			var key = Registry.CurrentUser.OpenSubKey(keyName, true);
			if (key == null)
				throw new ApplicationException("Registry key [" + keyName + "] not found in CurrentUser");

			using (key)
			{
				key.DeleteValue(value, false);
				key.Close();
			}
		}

		/// <summary>
		/// Collects the data of every string-typed value, dropping the value names and skipping
		/// values of other types, such as numbers or binary data.
		/// </summary>
		private string[] ReadValuesFromKey(RegistryKey key)
		{
			var list = new List<string>();
			foreach (var valueName in key.GetValueNames())
			{
				var value = key.GetValue(valueName);
				if (value is string)
				{
					list.Add((string)value);
				}
			}
			return list.ToArray();
		}
	}
}
