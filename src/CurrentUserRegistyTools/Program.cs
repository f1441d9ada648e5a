/*
 * Runs one registry command against HKEY_CURRENT_USER from the command-line arguments and reports
 * the result as the exit code: 10 for a wrong argument count, 11 for an unknown command, 1 when
 * the call returns false, 0 otherwise.
 */
using System;
using CurrentUserRegistyTools.Core;
using Microsoft.Win32;



namespace CurrentUserRegistyTools
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args == null || (args.Length != 3 && args.Length != 4))
			{
				Console.Error.WriteLine("Usage: type CurrentUserRegistryTools WindowsRunOnceKey SSMSkey Value");
				return 10;
			}

			RegistryTool rt = new RegistryTool();
			bool done = false;

			switch (args[0]) {
				case "Write":
					done = rt.Write (Registry.CurrentUser, args[1], args[2], args[3]);
					break;
				case "RegistryValueExists":
					// The name is upper-cased here because Write stores value names upper-cased.
					done = rt.RegistryValueExists (Registry.CurrentUser, args[1], args[2].ToUpper());
					break;
				default:
					Console.Error.WriteLine ("type " + args[0] + " is not valid.");
					Console.Error.WriteLine ("valid types: Write, RegistryValueExists.");
					return 11;
			}

			if (!done)
			{
				return 1;
			}

			return 0;
		}
	}
}
