/*
 * Runs icacls twice to give the local Users group modify and write rights under a ProgramData
 * folder, first on its existing contents, then on the folder itself.
 */
using System;
using System.Diagnostics;

namespace FirstRun {
    class Program {
        static void Main() {
            // Start does not wait for exit, so the two icacls runs may overlap.
            new Process {
                StartInfo = {
                    FileName = Environment.ExpandEnvironmentVariables(@"%windir%\system32\icacls.exe"),
                    Arguments = Environment.ExpandEnvironmentVariables(@"%programdata%\Thinix\iStatusMonitor\* /grant Users:(M,W)")
                }
            }.Start();
            // No (OI)(CI) flags are given, so files created later do not inherit this grant.
            new Process {
                StartInfo = {
                    FileName = Environment.ExpandEnvironmentVariables(@"%windir%\system32\icacls.exe"),
                    Arguments = Environment.ExpandEnvironmentVariables(@"%programdata%\Thinix\iStatusMonitor\ /grant Users:(M,W)")
                }
            }.Start();
        }
    }
}
