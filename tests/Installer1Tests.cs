/*
 * Checks that the MELREMEX installer runs the right batch scripts for one OS script set. Commit is
 * run through Mono's installutil.exe in a separate process, and Uninstall and Rollback are called
 * in process. Each test lays out stub scripts for all three sets, runs the installer, then reads
 * the log the scripts append to. It requires exactly the MELREMEX script followed by the Fenreria
 * one, both from a single set.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Install.MergModule.MELREMEX._1._8._1._3;
using Xunit;

namespace Tests
{
    public class Installer1Tests
    {
        // The three script sets; every OS version, this machine's among them, picks one.
        static readonly string[] Sets = { "XP", "Vista", "Windows7" };

        /// <summary>
        /// Lays out every set's scripts in the folder; each appends its folder and name to the log returned.
        /// </summary>
        static string LayOut(string folder)
        {
            string log = Path.Combine(folder, "log");
            // The uninstall theory reuses the assembly folder for both of its cases, so a leftover
            // log would add lines and break the exact sequence match.
            File.Delete(log);
            foreach (string os in Sets)
                foreach (string script in new[] {
                    "MELREMEX" + os + "32/" + os + "DriverInstall.bat", "MELREMEX" + os + "32/Uninstall.bat",
                    "Fenreria" + os + "32/FenreriaDriverInstall.bat", "Fenreria" + os + "32/Uninstall.bat" })
                    Host.Script(Path.Combine(folder, script),
                        "echo \"$(basename \"$PWD\")/$(basename \"$0\")\" >> \"" + log + "\"");
            return log;
        }

        [Fact]
        public void Commit_ThroughInstallUtil_RunsMelremexThenFenreriaInstallScriptOfOneSet()
        {
            string folder = Host.NewFolder(), dll = "Install.MergModule.MELREMEX.1.8.1.3.dll";
            File.Copy(Path.Combine(AppContext.BaseDirectory, dll), Path.Combine(folder, dll));
            string log = LayOut(folder);

            Host.Mono(folder, null,
                Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe"), dll);

            string[] ran = File.ReadAllLines(log);
            // Passes if any one set matches exactly. The folder name in each log line comes from
            // $PWD, so it also shows that each script ran from its own folder.
            Assert.Contains(Sets, os => ran.SequenceEqual(new[] {
                "MELREMEX" + os + "32/" + os + "DriverInstall.bat", "Fenreria" + os + "32/FenreriaDriverInstall.bat" }));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UninstallAndRollback_RunMelremexThenFenreriaUninstallOfOneSet(bool rollback)
        {
            // The scripts go beside the Installer1 assembly rather than into a temp folder, since
            // the in-process installer is expected to find them there.
            string log = LayOut(Path.GetDirectoryName(typeof(Installer1).Assembly.Location));
            Installer1 installer = new Installer1();

            if (rollback)
                installer.Rollback(new Hashtable());
            else
                installer.Uninstall(new Hashtable());

            string[] ran = File.ReadAllLines(log);
            Assert.Contains(Sets, os => ran.SequenceEqual(new[] {
                "MELREMEX" + os + "32/Uninstall.bat", "Fenreria" + os + "32/Uninstall.bat" }));
        }
    }
}
