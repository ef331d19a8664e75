/*
 * Checks the XML documentation file the add-in writes when a build is done, and what it logs to
 * the Output pane. Each test declares its projects and their code model by hand, builds through
 * its own Host, and reads the file back by the path the add-in builds. A failed build, a clean, or
 * a project without managed extensions gets no file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using EnvDTE;
using VisualStudio;
using Xunit;
using CodeElement = VisualStudio.CodeElement;
using Project = VisualStudio.Project;
using ProjectItem = VisualStudio.ProjectItem;

namespace Tests
{
	public class XmlDocumentTests
	{
		/// <summary>
		/// The closing banner the log ends with after a build that writes a file.
		/// </summary>
		const string	Done = "\n---------------------- Done ----------------------\n\n";

		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts with an empty solution
		/// and an empty Output pane.
		/// </summary>
		readonly Host	_Host = new Host();

		public XmlDocumentTests()
		{
			_Host.LoadAddIn(new MCXDoc.Connect());
		}

		/// <summary>The XML file of a project, by the path string the add-in builds; null when there is none.</summary>
		static XmlDocument XmlFile(Project p)
		{
			// The backslashes are kept on every platform. For a project in /tmp/x/Calc, the path
			// is "/tmp/x/Calc\Debug\Calc.xml".
			string			path = String.Format("{0}\\{1}\\{2}.xml", Path.GetDirectoryName(p.FileName), p.ConfigurationName, p.Name);
			XmlDocument		xml = new XmlDocument();
			if(!File.Exists(path))
				return null;
			xml.Load(path);
			return xml;
		}

		[Fact]
		public void SampleBuildWritesEachMembersDocumentationAndLogsIt()
		{
			Project			calc = Example.Program.DeclareCalc(_Host);
			_Host.Build(vsBuildAction.vsBuildActionBuild);

			// The members are named with the T:, F: and M: prefixes, in the order the code model
			// declares them, and int parameters become System.Int32.
			Assert.Equal("<doc><assembly><name>Calc</name></assembly><members>" +
				"<member name=\"T:Calc.Adder\"><summary> Adds numbers and keeps their total.</summary></member>" +
				"<member name=\"F:Calc.Adder._Total\"><summary> The total of all sums so far.</summary></member>" +
				"<member name=\"M:Calc.Adder.Add(System.Int32,System.Int32)\"><summary> Adds two numbers to the total.</summary>" +
				"<param name=\"a\">The first number.</param><param name=\"b\">The second number.</param><returns>Their sum.</returns></member>" +
				"</members></doc>", XmlFile(calc).OuterXml);
			Assert.Equal("-------------- Generating XML Files --------------\n\nProject: Calc\n\n" +
				"  Namespace: Calc\n     Class: Adder\n     Variable: _Total\n     Function: Add\n" + Done, _Host.Output.Text.ToString());
		}

		[Theory]
		[InlineData(false, vsBuildAction.vsBuildActionBuild)]
		[InlineData(true, vsBuildAction.vsBuildActionClean)]
		public void FailedOrCleanBuildWritesNothing(bool succeeds, vsBuildAction action)
		{
			Project			calc = Example.Program.DeclareCalc(_Host);
			// A build that fails and a clean action must each leave no file and nothing at all in
			// the Output pane.
			calc.BuildSucceeds = succeeds;
			_Host.Build(action);

			Assert.Null(XmlFile(calc));
			Assert.Equal("", _Host.Output.Text.ToString());
		}

		[Fact]
		public void UnmanagedProjectBeforeAManagedOneIsPassedOver()
		{
			// This project is added first and has no managed extensions, so the build reports it
			// before Calc, which must still get its file.
			Project			native = new Project(_Host, Path.Combine(Path.GetTempPath(), "Native.vcproj"), false);
			Project			calc = Example.Program.DeclareCalc(_Host);
			_Host.Build(vsBuildAction.vsBuildActionBuild);

			Assert.Null(XmlFile(native));
			Assert.NotNull(XmlFile(calc));
			Assert.EndsWith(Done, _Host.Output.Text.ToString());
		}

		[Theory]
		[InlineData("\nnamespace Lib\n{\n}\n", " />")]
		[InlineData("[Obsolete]\nvoid Run(int count);\n", " />")]
		[InlineData("///<summary>Runs.</summary>\nvoid Run(int count);\n", "><summary>Runs.</summary></member>")]
		[InlineData("///<summary>Runs.</summary>\n///<param name=\"count\">How often.</param>\nvoid Run(int count);\n", "><summary>Runs.</summary><param name=\"count\">How often.</param></member>")]
		public async Task DefinitionIsNamedByItsParameterTypesAndTakesTheCommentAboveItInItsHeader(string headerText, string documentation)
		{
			string			dir = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(dir, "Lib.h"), headerText);
			File.WriteAllText(Path.Combine(dir, "Lib.cpp"), "void Lib::Run(int count, DateTime when, System::Text::StringBuilder* text)\n{\n}\n");
			Project			lib = new Project(_Host, Path.Combine(dir, "Lib.vcproj"), true);
			ProjectItem		header = lib.Add(Path.Combine(dir, "Lib.h"));
			ProjectItem		source = lib.Add(Path.Combine(dir, "Lib.cpp"));
			// Run's element stands in the source, while the expected documentation is the comment
			// above its declaration in the header.
			CodeElement		run = lib.CodeElements.Add(new CodeElement(vsCMElement.vsCMElementNamespace, "Lib", header, 2))
								.Children.Add(new CodeElement(vsCMElement.vsCMElementFunction, "Run", source, 1));
			run.Parameters.Add(new CodeElement(vsCMElement.vsCMElementParameter, "count", source, 1)).Type = new TypeRef { TypeKind = vsCMTypeRef.vsCMTypeRefInt, AsString = "int", AsFullName = "int" };
			run.Parameters.Add(new CodeElement(vsCMElement.vsCMElementParameter, "when", source, 1)).Type = new TypeRef { TypeKind = vsCMTypeRef.vsCMTypeRefOther, AsString = "DateTime", AsFullName = "System::DateTime" };
			// The three types are an int, another named type and a __gc pointer. The expected id
			// turns them into System.Int32, System.DateTime and System.Text.StringBuilder.
			run.Parameters.Add(new CodeElement(vsCMElement.vsCMElementParameter, "text", source, 1)).Type = new TypeRef { TypeKind = vsCMTypeRef.vsCMTypeRefPointer, AsString = "StringBuilder __gc *", AsFullName = "System::Text::StringBuilder __gc *" };

			Task			build = Task.Run(() => _Host.Build(vsBuildAction.vsBuildActionBuild));
			// The build gets 30 seconds, so a build that never ends fails the test.
			Assert.Same(build, await Task.WhenAny(build, Task.Delay(TimeSpan.FromSeconds(30))));
			// When the header has no comment above Run, only a namespace or an attribute line, the
			// member element is empty.
			Assert.Equal("<member name=\"M:Lib.Run(System.Int32,System.DateTime,System.Text.StringBuilder)\"" + documentation, XmlFile(lib)["doc"]["members"].InnerXml);
			Assert.EndsWith(Done, _Host.Output.Text.ToString());
		}
	}
}
