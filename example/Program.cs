// The start: does Visual Studio's part through its stand-in (stubs/VisualStudio), loads the add-in as
// Visual Studio does, and drives each of its jobs, printing what came back.
using System;
using EnvDTE;
using VisualStudio;

namespace Example
{
	class Program
	{
		static void Main()
		{
			Host				host = new Host();
			host.LoadAddIn(new MCXDoc.Connect());

			vsCommandStatus		status;
			bool				handled = host.RunCommand("MCXDoc.Connect.MCXDoc", out status);
			Console.WriteLine("Command MCXDoc.Connect.MCXDoc: status {0}, handled {1}", status, handled);
		}
	}
}
