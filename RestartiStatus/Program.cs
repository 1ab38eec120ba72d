/*
 * Starts iStatusMonitor.exe from this program's folder and exits without waiting for it.
 */
namespace RestartApp
{
	using System.Reflection;
	using System.Diagnostics;
	using System;
	using System.IO;
	
	class Program
	{
		static void Main()
		{
			string ApplicationPath;
			
			ApplicationPath = Assembly.GetExecutingAssembly().Location;
			// Uses the assembly's directory rather than the working directory, so the executable
			// is found wherever this is launched from.
			ApplicationPath = Path.Combine(Path.GetDirectoryName(ApplicationPath), @"iStatusMonitor.exe");
			
			var myProcess = new Process {
				StartInfo =	{
					FileName = ApplicationPath
				}
			};
			
			myProcess.Start();
		}
	}
}
