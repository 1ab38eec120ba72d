/*
 * Replaces the shared Settings.xml under the common application-data folder with the file given as
 * the first argument, keeps the previous settings as Settings.xml.old, then starts
 * iStatusMonitor.exe from this program's folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ImportConfig {
    class Program {
        static void Main(string[] args) {
            string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garralor\iStatusMonitor");
            // With no argument, nothing is moved, copied or started.
            if (args.Length == 0) return;
            try {
                File.Move(Path.Combine(appData, @"Settings.xml"), Path.Combine(appData, @"Settings.xml.old"));
            }
            catch (FileNotFoundException) {
            }
            catch (Exception) {
                // File.Move fails when the target already exists, so the older backup is deleted
                // and the move retried.
                File.Delete(Path.Combine(appData, @"Settings.xml.old"));
                File.Move(Path.Combine(appData, @"Settings.xml"), Path.Combine(appData, @"Settings.xml.old"));
            }
            File.Copy(args[0], Path.Combine(appData, @"Settings.xml"));

            // The monitor executable is expected to sit beside this assembly.
            var monitorPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"iStatusMonitor.exe");
            Process p = new Process { StartInfo = { FileName = monitorPath } };
            p.Start();
        }
    }
}
