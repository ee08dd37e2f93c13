/*
 * Removes an installed product through msiexec, then installs an MSI package found next to the
 * running executable. The product's uninstall entry under HKLM is checked first, and each GUID
 * found is passed to msiexec for removal. The last file matching the package name pattern is then
 * installed. Each msiexec run is awaited before the next step, and failures to start a process are
 * ignored.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace NSSetup
{
    class Program
    {
        static void Main(string[] args)
        {
            Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

            string myfolder = Path.GetDirectoryName(asm.Location);

            string productGuid   = "{7499e34d-0473-417d-a851-d83a73b387f4}",
                   productAppName = "NanoScanv2";

            List<string> uninstall = new List<string>();

            bool checkprevinstallations = true;

            DirectoryInfo dir = new DirectoryInfo(myfolder);
            // Matches names such as Install.NanoScanv2.1.0.msi in the executable's own folder.
            FileInfo[] files = dir.GetFiles("Install." + productAppName + ".*.msi");

            if (checkprevinstallations)
            {
                string uninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productGuid;
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(uninstallKey);
                // The key exists only if the product is registered as installed, so the uninstall
                // list stays empty otherwise.
                if (rk != null)
                {
                    uninstall.Add(productGuid);
                    rk.Close();
                }

                foreach (var id in uninstall)
                {
                    Process p = new Process();
                    // The /qb! switch shows basic progress UI without a cancel button.
                    p.StartInfo.Arguments = "/x" + id + " /qb!";
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.FileName = System.IO.Path.Combine(Environment.SystemDirectory, "msiexec.exe");
                    p.StartInfo.WorkingDirectory = myfolder;
                    try
                    {
                        p.Start();
                        // Waiting ensures the removal ends before the new install starts.
                        p.WaitForExit();
                    }
                    catch
                    {
                    }
                }
            }


            RegistryKey regEnvironment = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment");
            string osProcessorType = regEnvironment.GetValue("PROCESSOR_ARCHITECTURE") as string;

            // Any value lacking "x86", such as "AMD64", yields true.
            bool isX64 = (!osProcessorType.Contains("x86"));

            string startup = null;
            // Only the last file returned survives; with no match, startup stays null and nothing
            // is installed.
            foreach (FileInfo fil in files)
            {
                startup = fil.FullName;
            }

            if (startup != null)
            {
                // install
                Process p = new Process();
                // Quoting keeps a path containing spaces as one argument.
                p.StartInfo.Arguments = "/i " + "\"" + startup + "\"";
                p.StartInfo.FileName = System.IO.Path.Combine(Environment.SystemDirectory, "msiexec.exe");
                p.StartInfo.WorkingDirectory = myfolder;
                try
                {
                    p.Start();
                    p.WaitForExit();
                }
                catch
                {
                }
            }

        }
    }
}
