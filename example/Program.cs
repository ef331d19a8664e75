// The start: does Visual Studio's part through its stand-in (stubs/VisualStudio), loads the add-in as
// Visual Studio does, and drives each of its jobs, printing what came back.
using System;
using System.IO;
using EnvDTE;
using VisualStudio;
using CodeElement = VisualStudio.CodeElement;
using Project = VisualStudio.Project;
using ProjectItem = VisualStudio.ProjectItem;

namespace Example
{
	/// <summary>The start.</summary>
	public class Program
	{
		static void Main()
		{
			Host				host = new Host();
			host.LoadAddIn(new MCXDoc.Connect());

			vsCommandStatus		status;
			bool				handled = host.RunCommand("MCXDoc.Connect.MCXDoc", out status);
			Console.WriteLine("Command MCXDoc.Connect.MCXDoc: status {0}, handled {1}", status, handled);

			// A build of the sample project, into the folder of the active configuration as a build would.
			Project				calc = DeclareCalc(host);
			string				dir = Path.GetDirectoryName(calc.FileName);
			Directory.CreateDirectory(Path.Combine(dir, "Debug"));
			host.Build(vsBuildAction.vsBuildActionBuild);
			Console.WriteLine();
			Console.WriteLine("Output window after the build:");
			Console.Write(host.Output.Text);

			// The add-in names the file with backslashes, which on Linux stay in the file's name.
			string				xmlFile = dir + "\\Debug\\Calc.xml";
			Console.WriteLine("{0}:", xmlFile);
			Console.WriteLine(File.ReadAllText(xmlFile));

			// Enter at the end of the bare "///" line of the header.
			string				header = Path.Combine(dir, "Calc.h");
			host.Edit(header, Array.IndexOf(File.ReadAllLines(header), "\t\t///") + 1);
			host.PressEnter();
			Console.WriteLine();
			Console.WriteLine("Calc.h after Enter at the end of its bare \"///\" line:");
			Console.Write(host.ActiveDocument.Text);
		}

		/// <summary>Copies the sample project Calc to a new folder, so that the shipped files stay as they are, and
		/// adds it to the host's solution with the code model that Visual Studio's parser gives for Adder.</summary>
		public static Project DeclareCalc(Host host)
		{
			string				dir = Path.Combine(Directory.CreateTempSubdirectory("MCXDoc").FullName, "Calc");
			Directory.CreateDirectory(dir);
			foreach(string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Calc")))
			{
				File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
			}

			Project				calc = new Project(host, Path.Combine(dir, "Calc.vcproj"), true);
			ProjectItem			header = calc.Add(Path.Combine(dir, "Calc.h"));
			ProjectItem			source = calc.Add(Path.Combine(dir, "Calc.cpp"));
			CodeElement			calcNamespace = calc.CodeElements.Add(new CodeElement(vsCMElement.vsCMElementNamespace, "Calc", header, LineOf(header, "namespace Calc")));
			CodeElement			adder = calcNamespace.Children.Add(new CodeElement(vsCMElement.vsCMElementClass, "Adder", header, LineOf(header, "class Adder")));
			adder.Children.Add(new CodeElement(vsCMElement.vsCMElementVariable, "_Total", header, LineOf(header, "int _Total;")));
			CodeElement			add = adder.Children.Add(new CodeElement(vsCMElement.vsCMElementFunction, "Add", source, LineOf(source, "Adder::Add(")));
			foreach(string name in new[] { "a", "b" })
			{
				add.Parameters.Add(new CodeElement(vsCMElement.vsCMElementParameter, name, source, add.Line)).Type = new TypeRef { TypeKind = vsCMTypeRef.vsCMTypeRefInt, AsString = "int", AsFullName = "int" };
			}
			return calc;
		}

		/// <summary>The first line of a file that holds the text, from 1.</summary>
		static int LineOf(ProjectItem file, string text)
		{
			return Array.FindIndex(File.ReadAllLines(file.Path), line => line.Contains(text)) + 1;
		}
	}
}
