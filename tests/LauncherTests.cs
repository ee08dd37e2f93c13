/*
 * Runs each launcher exe under Mono against a fresh Mono file registry that describes processor 0
 * and, optionally, an installed NanoScan v2. It then compares the msiexec command lines the
 * launcher printed with the expected ones. Launch builds both temp folders anew, so every call is
 * independent. The tests vary the processor identifier, the registration and which packages lie
 * beside the exe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class LauncherTests
    {
        const string X86 = "x86 Family 6 Model 15 Stepping 13",
                     X64 = "Intel64 Family 6 Model 158 Stepping 10",
                     NanoScanGuid = "{7499e34d-0473-417d-a851-d83a73b387f4}";

        /// <summary>
        /// Writes one string value in the values.xml layout of Mono's file-based registry under
        /// LocalMachine. A second call on the same path replaces the file, so each key holds only
        /// one value.
        /// </summary>
        static void Key(string registry, string path, string name, string value)
        {
            string dir = Path.Combine(registry, "LocalMachine", path);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"),
                "<values><value name=\"" + name + "\" type=\"string\">" + value + "</value></values>");
        }

        /// <summary>
        /// Runs a copy of the launcher from a new folder beside the given empty packages, on a machine
        /// whose processor 0 has the given identifier; returns the msiexec lines it printed, with the
        /// folder's path left out.
        /// </summary>
        static string[] Launch(string exe, string identifier, bool nanoScanRegistered, params string[] packages)
        {
            string folder = Host.NewFolder(), registry = Host.NewFolder();
            File.Copy(Path.Combine(AppContext.BaseDirectory, exe), Path.Combine(folder, exe));
            foreach (string package in packages)
                File.WriteAllText(Path.Combine(folder, package), "");
            Key(registry, "hardware/description/system/centralprocessor/0", "Identifier", identifier);
            // Kept consistent with the identifier: X86 gives x86, and any other identifier gives
            // AMD64.
            Key(registry, "system/currentcontrolset/control/session manager/environment",
                "PROCESSOR_ARCHITECTURE", identifier == X86 ? "x86" : "AMD64");
            // Only the key folder is created, with no values in it, so the launcher is expected to
            // test just for the key's presence.
            if (nanoScanRegistered)
                Directory.CreateDirectory(Path.Combine(registry, "LocalMachine",
                    "software/microsoft/windows/currentversion/uninstall", NanoScanGuid));
            // Removing the folder prefix turns, say, msiexec /i /tmp/abc/Pyrocam_x64.msi into
            // msiexec /i Pyrocam_x64.msi, and printed lines not starting with msiexec are dropped.
            return Host.Mono(folder, registry, exe)
                .Where(line => line.StartsWith("msiexec"))
                .Select(line => line.Replace(folder + "/", ""))
                .ToArray();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NSSetup_RemovesARegisteredNanoScanv2_ThenInstallsItsPackage(bool registered)
        {
            // Order matters here: removing the registered product must come before the install.
            var expected = new List<string>();
            if (registered)
                expected.Add("msiexec /x" + NanoScanGuid + " /qb!");
            expected.Add("msiexec /i Install.NanoScanv2.3.1.msi");

            // Other.msi lies beside the exe to show that only the named package is picked up.
            Assert.Equal(expected, Launch("NSSetup.exe", X86, registered, "Install.NanoScanv2.3.1.msi", "Other.msi"));
        }

        [Theory]
        [InlineData(X86, "Pyrocam_x86.msi")]
        [InlineData(X64, "Pyrocam_x64.msi")]
        public void PyrocamIIISetup_InstallsThePackageOfTheProcessor(string identifier, string package)
        {
            Assert.Equal(new[] { "msiexec /i " + package },
                Launch("PyrocamIIISetup.exe", identifier, false, "Pyrocam_x86.msi", "Pyrocam_x64.msi"));
        }

        [Fact]
        public void WelroTro_InstallsQuietlyOnX86Only()
        {
            Assert.Equal(new[] { "msiexec /i Welro.msi /quiet" }, Launch("WelroTro.exe", X86, false, "Welro.msi"));
            Assert.Empty(Launch("WelroTro.exe", X64, false, "Welro.msi"));
        }

        [Theory]
        [InlineData("NSSetup.exe")]
        [InlineData("PyrocamIIISetup.exe")]
        [InlineData("WelroTro.exe")]
        public void WithNoPackageBesideIt_ALauncherStartsNoMsiexec(string exe)
        {
            Assert.Empty(Launch(exe, X86, false, "Readme.txt"));
        }
    }
}
