/*
 * Exercises RegistryTool against the live registry, through its public methods and through its
 * assembly's entry point as a command line. xUnit builds a new instance for each test, so each
 * test gets its own uniquely named key under Software. Dispose removes that key from both
 * CurrentUser and LocalMachine, because the value-name test writes to LocalMachine.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using CurrentUserRegistyTools.Core;
using Microsoft.Win32;
using Xunit;

namespace CurrentUserRegistyTools.Tests
{
	/// <summary>
	/// Cada prueba trabaja en su propia sub llave y la elimina al terminar
	/// </summary>
	public class RegistryToolTests : IDisposable
	{
		readonly RegistryTool rt = new RegistryTool();
		/// <summary>
		/// The "N" format gives 32 hex digits without hyphens, so concurrent test instances never
		/// share a key.
		/// </summary>
		readonly string key = @"Software\CurrentUserRegistyTools.Tests." + Guid.NewGuid().ToString("N");

		public void Dispose()
		{
			// Passing false stops DeleteSubKeyTree from throwing when a test never created the key
			// in that hive.
			Registry.CurrentUser.DeleteSubKeyTree(key, false);
			Registry.LocalMachine.DeleteSubKeyTree(key, false);
		}

		static int Run(params string[] args)
		{
			// Main receives the whole string array as its one argument, and the result is cast to
			// int as the process exit code.
			return (int)typeof(RegistryTool).Assembly.EntryPoint.Invoke(null, new object[] { args });
		}

		[Fact]
		public void CommandLineWritesAndChecksUsageAndType()
		{
			Assert.Equal(0, Run("Write", key, "Setup", "setup.exe /quiet"));
			Assert.Equal("setup.exe /quiet", rt.Read(Registry.CurrentUser, key, "Setup"));
			Assert.Equal(0, Run("RegistryValueExists", key, "Setup"));
			Assert.Equal(1, Run("RegistryValueExists", key, "Missing"));
			// The tests expect code 10 when Write gets only a key and no value name or value.
			Assert.Equal(10, Run("Write", key));
			Assert.Equal(11, Run("Delete", key, "Setup"));
		}

		[Fact]
		public void WriteThenReadAndMissingGiveNull()
		{
			Assert.True(rt.Write(Registry.CurrentUser, key, "Name", "valor"));
			Assert.Equal("valor", rt.Read(Registry.CurrentUser, key, "Name"));
			Assert.Null(rt.Read(Registry.CurrentUser, key, "Missing"));
			// A missing value and a missing subkey both give null rather than an exception.
			Assert.Null(rt.Read(Registry.CurrentUser, key + @"\Missing", "Name"));
		}

		[Fact]
		public void WriteMultiStringWithSecurityThenReadValues()
		{
			Assert.True(rt.Write(Registry.CurrentUser, key, "Lista", new[] { "uno", "dos" }, new RegistrySecurity(), RegistryValueKind.MultiString));
			Assert.Equal(new List<string> { "uno", "dos" }, rt.ReadValues(Registry.CurrentUser, key, "Lista"));
		}

		[Fact]
		public void ReadSubKeysSortsAndSkipsSubKeyWithoutValue()
		{
			rt.Write(Registry.CurrentUser, key + @"\A", "Name", "b");
			rt.Write(Registry.CurrentUser, key + @"\B", "Name", "a");
			rt.Write(Registry.CurrentUser, key + @"\C", "Other", "c");
			// The value name is matched regardless of case, and the results are sorted by value,
			// so subkey A's "b" comes after B's "a". C has no Name value and adds nothing.
			Assert.Equal(new List<string> { "a", "b" }, rt.ReadSubKeys(Registry.CurrentUser, key, "NAME"));
		}

		[Fact]
		public void GetValueFromSubKeyMatchesPattern()
		{
			rt.Write(Registry.CurrentUser, key + @"\A", "DisplayName", "Other");
			rt.Write(Registry.CurrentUser, key + @"\A", "Version", "1");
			rt.Write(Registry.CurrentUser, key + @"\B", "DisplayName", "Microsoft SQL");
			rt.Write(Registry.CurrentUser, key + @"\B", "Version", "2");
			// Only subkey B's DisplayName matches "Microsoft", so its Version "2" is returned.
			Assert.Equal("2", rt.GetValueFromSubKey(Registry.CurrentUser, key, "VERSION", "DISPLAYNAME", "Microsoft"));
			Assert.Null(rt.GetValueFromSubKey(Registry.CurrentUser, key, "VERSION", "DISPLAYNAME", "Oracle"));
		}

		[Fact]
		public void DeleteKeyRemovesValue()
		{
			rt.Write(Registry.CurrentUser, key, "Name", "valor");
			Assert.True(rt.RegistryValueExists(Registry.CurrentUser, key, "NAME"));
			Assert.True(rt.DeleteKey(Registry.CurrentUser, key, "NAME"));
			Assert.False(rt.RegistryValueExists(Registry.CurrentUser, key, "NAME"));
		}

		[Fact]
		public void DeleteSubKeyTreeRemovesSubKey()
		{
			rt.Write(Registry.CurrentUser, key + @"\A", "Name", "valor");
			// The key exists because writing to its child A created it.
			Assert.True(rt.RegistrySubKeyExists(Registry.CurrentUser, key));
			Assert.True(rt.DeleteSubKeyTree(Registry.CurrentUser, key));
			Assert.False(rt.RegistrySubKeyExists(Registry.CurrentUser, key));
		}

		[Fact]
		public void GetValueNamesListsLocalMachineSubKey()
		{
			rt.Write(Registry.LocalMachine, key, "A", "1");
			rt.Write(Registry.LocalMachine, key, "B", "2");
			// No hive is passed, so this test depends on GetValueNames reading LocalMachine. The
			// result is sorted because the enumeration order is not asserted.
			List<string> names = rt.GetValueNames(key);
			names.Sort();
			Assert.Equal(new List<string> { "A", "B" }, names);
			// A missing subkey gives an empty list, not null.
			Assert.Empty(rt.GetValueNames(key + @"\Missing"));
		}
	}
}
