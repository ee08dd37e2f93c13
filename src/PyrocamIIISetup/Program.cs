/*
 * Launches an MSI installer from the executable's own folder, chosen by processor architecture. If
 * any string value under the first CentralProcessor registry key contains "x86", msiexec installs
 * the first "*x86*.msi" file found. Otherwise it installs the first "*x64*.msi" file found and
 * waits for it to exit. When no file matches, nothing runs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;

namespace PyrocamIIISetup
{
	class Program
	{
		static void Main(string[] args)
		{
			string root = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			bool x86 = false;
			var key = Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor\0", false);
			foreach (var name in key.GetValueNames())
			{
				string s = key.GetValue(name) as string;
				if (s != null && s.Contains("x86"))
				{
					x86 = true;
					break;
				}
			}
			if (x86)
			{
				string[] installers = Directory.GetFiles(root, "*x86*.msi");
				if (installers.Length > 0)
				{
					ProcessStartInfo info = new ProcessStartInfo("msiexec.exe");
					// GetFiles returns full paths, so Path.Combine yields installers[0] unchanged;
					// the quotes keep paths with spaces intact.
					info.Arguments = "/i \"" + Path.Combine(root, installers[0]) + "\"";

					Process p = new Process();
					p.StartInfo = info;
					p.Start();
					p.WaitForExit();
				}
			}
			else
			{
				string[] installers = Directory.GetFiles(root, "*x64*.msi");
				if (installers.Length > 0)
				{
					ProcessStartInfo info = new ProcessStartInfo("msiexec.exe");
					info.Arguments = "/i \"" + Path.Combine(root, installers[0]) + "\"";

					Process p = new Process();
					p.StartInfo = info;
					p.Start();
					p.WaitForExit();
				}
			}
		}
	}
}
