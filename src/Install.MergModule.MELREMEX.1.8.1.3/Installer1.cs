/*
 * Runs vendor batch scripts when this assembly is used as an installer: after the base commit, it
 * picks a set of folders from the Windows version and runs a driver install script from the
 * MELREMEX folder, then one from the Fenreria folder. Rollback and Uninstall both call the private
 * parameterless Uninstall, which runs Uninstall.bat in the same two folders. All paths are built
 * from the directory of the executing assembly, and each script is waited for before the next one
 * starts.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Configuration.Install;

namespace Install.MergModule.MELREMEX._1._8._1._3 
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil or setup custom actions find and
    /// run this class.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class Installer1 : Installer
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose; nothing else is added to it
        /// here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Constructor
        /// </summary> 
        public Installer1()
        {
            InitializeComponent();
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary> 
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on explicit disposal, not on the finalizer
            // path.
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {
            // Install adds nothing beyond the base call; the scripts run in Commit, which the
            // framework calls after every installer's Install has completed.
            base.Install(stateSaver);
        }

        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand)]
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            // The script folders are expected to sit in the same directory as this assembly.
            String installDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            String osString = "";
            // Major 5 picks the XP set, 6.0 Vista, and every other version, 6.1 and later among them,
            // Windows7. Uninstall() repeats this mapping, and the two must stay in step.
            switch (System.Environment.OSVersion.Version.Major)
            {
                case 5:
                    osString = "XP";
                    break;
                case 6:
                    // Only the minor version separates Vista from later 6.x releases; 6.2 and
                    // above fall to default and also get Windows7.
                    switch (System.Environment.OSVersion.Version.Minor)
                    {
                        case 0:
                            osString = "Vista";
                            break;
                        case 1:
                        default:
                            osString = "Windows7";
                            break;
                    }
                    break;
                default:
                    osString = "Windows7";
                    break;
            }
            // Example: on version 6.1 this gives a "MELREMEXWindows732" folder beside this assembly,
            // holding "Windows7DriverInstall.bat".
            installDir = Path.Combine(installDir, "MELREMEX" + osString + "32");

            ProcessStartInfo installStartInfo = new ProcessStartInfo();
            installStartInfo.FileName = Path.Combine(installDir, osString+"DriverInstall.bat");

            installStartInfo.WorkingDirectory = installDir;
            // WaitForExit blocks here, so the Fenreria script starts only after the MELREMEX
            // script has finished.
            Process installProcess = Process.Start(installStartInfo);
            installProcess.WaitForExit();

            installStartInfo = new ProcessStartInfo();
            // Rebuilt from the assembly folder because installDir now holds the MELREMEX path.
            installDir =
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "Fenreria" + osString + "32"
                );
            // Unlike the first script, this name carries no OS prefix; for example, on 6.0 it is
            // Fenreria Vista32\FenreriaDriverInstall.bat, with no space between the folder-name
            // parts.
            installStartInfo.FileName = Path.Combine(installDir, "FenreriaDriverInstall.bat");
            installStartInfo.WorkingDirectory = installDir;
            installProcess = Process.Start(installStartInfo);
            installProcess.WaitForExit();
        }

        /// <summary>
        /// Shared by Rollback and Uninstall. It runs Uninstall.bat from the MELREMEX folder, then from
        /// the Fenreria folder, the same order Commit installed them.
        /// </summary>
        private void Uninstall()
        {
            String osString = "";
            // Same version-to-folder mapping as in Commit, so uninstall finds the folders that
            // Commit used.
            switch (System.Environment.OSVersion.Version.Major)
            {
                case 5:
                    osString = "XP";
                    break;
                case 6:
                    switch (System.Environment.OSVersion.Version.Minor)
                    {
                        case 0:
                            osString = "Vista";
                            break;
                        case 1:
                        default:
                            osString = "Windows7";
                            break;
                    }
                    break;
                default:
                    osString = "Windows7";
                    break;
            }
            ProcessStartInfo uninstallStartInfo = new ProcessStartInfo();
            String installDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            installDir = Path.Combine(installDir, "MELREMEX" + osString + "32");
            // Both folders use the same script name, so only the folder tells the two calls apart.
            uninstallStartInfo.FileName = Path.Combine(installDir, "Uninstall.bat");
            uninstallStartInfo.WorkingDirectory = installDir;
            // Each uninstall script is awaited, keeping the two removals one after the other.
            Process uninstallProcess = Process.Start(uninstallStartInfo);
            uninstallProcess.WaitForExit();

            uninstallStartInfo = new ProcessStartInfo();
            installDir =
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "Fenreria" + osString + "32"
                );
            uninstallStartInfo.FileName = Path.Combine(installDir, "Uninstall.bat");
            uninstallStartInfo.WorkingDirectory = installDir;
            uninstallProcess = Process.Start(uninstallStartInfo);
            uninstallProcess.WaitForExit();
        }

        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand)]
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            // The base rollback runs first, then the scripts remove what Commit set up.
            base.Rollback(savedState);
            Uninstall();
        }

        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand)]
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            // The base uninstall runs before the scripts, the same order that Rollback uses.
            base.Uninstall(savedState);
            Uninstall();
        }
    }
}
