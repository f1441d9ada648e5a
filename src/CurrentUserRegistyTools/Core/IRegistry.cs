/*
 * Declares the registry operations a Windows registry helper offers: reading single values, value
 * lists and subkey listings, writing values, deleting values and subkey trees, checking existence
 * and adjusting security. Most members take a root key plus a subkey path, and success of changes
 * is reported as a bool.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Security.AccessControl;

namespace Britevex.Diagnostic.Common.WindowsRegistry
{
	/// <summary>
	/// Interface IRegistry.-Operaciones fundamentales para la manipulación del registro de windows
	/// </summary>
	public interface IRegistry
	{
		string Read(RegistryKey rk, string subKey, string KeyName);
		List<string> ReadValues(RegistryKey rk, string subKey, string KeyName);
		List<string> ReadSubKeys(RegistryKey rk, string subKey, string KeyName);
		string GetValueFromSubKey(RegistryKey rk, string subkey, string KeyName, string KeyCompare, string pattern);
		bool Write(RegistryKey rk, string subKey, string KeyName, object Value);
		/// <summary>
		/// This overload also takes an access-control object and an explicit value kind, unlike the
		/// three-argument Write.
		/// </summary>
		bool Write(RegistryKey rk, string subKey, string KeyName, object Value, RegistrySecurity rs, RegistryValueKind valueKind);
		bool DeleteKey(RegistryKey rk, string subKey, string KeyName);
		bool DeleteSubKeyTree(RegistryKey rk, string subKey);
		bool RegistryValueExists(RegistryKey rk, string sk, string value);
		bool AddRegistrySecurity(RegistryKey rk, string subKey, string user);
		/// <summary>
		/// Takes only a subkey path and no root key, so which hive is read is left to the
		/// implementation.
		/// </summary>
		List<string> GetValueNames(string subkey);
		RegistryKey GetRegistryVersion(RegistryKey reg);
		bool RegistrySubKeyExists(RegistryKey rk, string sk);
	}
}
