namespace RestartApp
{
	using System.Reflection;
	using System.Diagnostics;
	using System;
	
	class Program
	{
		static void Main()
		{
			string ApplicationPath;
			
			ApplicationPath = Assembly.GetExecutingAssembly().Location;
			ApplicationPath = ApplicationPath.Substring(0, ApplicationPath.LastIndexOf(@"\", StringComparison.Ordinal)) + @"\iStatusMonitor.exe";
			
			var myProcess = new Process {
				StartInfo =	{
					FileName = ApplicationPath
				}
			};
			
			myProcess.Start();
		}
	}
}
