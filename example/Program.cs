// The start: does Visual Studio's part through its stand-in (stubs/VisualStudio), loads the add-in as
// Visual Studio does, and drives each of its jobs, printing what came back.
using System;
using System.IO;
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

			// The sample is copied, so that what the editor and the build do leaves the shipped files as they are.
			string				dir = Path.Combine(Directory.CreateTempSubdirectory("MCXDoc").FullName, "Calc");
			Directory.CreateDirectory(dir);
			foreach(string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Calc")))
			{
				File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
			}
			string				header = Path.Combine(dir, "Calc.h");

			// Enter at the end of the bare "///" line of the header.
			host.Edit(header, Array.IndexOf(File.ReadAllLines(header), "\t\t///") + 1);
			host.PressEnter();
			Console.WriteLine();
			Console.WriteLine("Calc.h after Enter at the end of its bare \"///\" line:");
			Console.Write(host.ActiveDocument.Text);
		}
	}
}
