using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs a program as its own mono process from a folder of the test's, with stubs/ first on PATH.
    /// </summary>
    static class Host
    {
        static string Stubs()
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return Path.Combine(dir, "stubs");
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Returns the lines the process printed; a registry of null leaves Mono's own.</summary>
        public static string[] Mono(string folder, string registry, params string[] args)
        {
            var info = new ProcessStartInfo("mono", string.Join(" ", args.Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = folder;
            info.EnvironmentVariables["PATH"] = Stubs() + ":" + Environment.GetEnvironmentVariable("PATH");
            if (registry != null)
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>Writes an executable sh script, creating its folder.</summary>
        public static void Script(string path, string body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }
    }
}
