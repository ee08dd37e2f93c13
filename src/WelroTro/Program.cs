/*
 * Silently installs the first MSI package found beside the executable, but only when processor 0's
 * registry description contains "x86". The registry check runs first and ends the program early
 * otherwise. Only string values are inspected, and the installer is awaited before exit.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;

namespace WelroTro
{
    class Program
    {
        static void Main(string[] args)
        {
            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Stays true unless a string value contains "x86", so a key without one counts as
            // 64-bit.
            Boolean x64 = true;
           
            RegistryKey procSet = Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor\0", false);
           
            foreach (string name in procSet.GetValueNames())
            {
                string value = procSet.GetValue(name) as string;
                if (value != null)
                    if (value.Contains("x86"))
                        {
                            x64 = false;
                            break;
                        }
            }

            // Nothing is installed on a machine judged 64-bit.
            if (x64) return;

            string[] files = Directory.GetFiles(path, "*.msi");

            if (files.Length > 0)
            {

                var processStart = new System.Diagnostics.ProcessStartInfo("msiexec.exe");
                // Directory.GetFiles returns full paths, so Path.Combine yields files[0]
                // unchanged.
                processStart.Arguments = @"/i """ + Path.Combine(path, files[0]) + @""" /quiet";

                var setupProcess = new System.Diagnostics.Process();
                setupProcess.StartInfo = processStart;
                setupProcess.Start();
                // Blocks until msiexec finishes.
                setupProcess.WaitForExit();
            }
        }
    }
}
