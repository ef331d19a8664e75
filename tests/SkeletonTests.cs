/*
 * Checks how the add-in edits a file when Enter is pressed after a "///" line. Each case writes
 * its own file, loads the add-in into a fresh Host, and compares the whole text afterwards with
 * either the expected comment skeleton or the input plus one empty line.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VisualStudio;
using Xunit;

namespace Tests
{
	public class SkeletonTests
	{
		/// <summary>Writes a file, opens it in the host with the add-in loaded, presses Enter at the end of the
		/// given line, and returns the text as the add-in left it.</summary>
		static string Enter(string name, string text, int line)
		{
			string		path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
			Host		host = new Host();
			File.WriteAllText(path, text);
			host.LoadAddIn(new MCXDoc.Connect());
			// Edit leaves the caret at the end of the given line, so Enter splits no text, and
			// LineChanged reports the new line.
			host.Edit(path, line);
			host.PressEnter();
			return host.ActiveDocument.Text;
		}

		[Fact]
		public void FunctionGetsSummaryAParamAnArgumentAndReturns()
		{
			string		text = Enter("Calc.h", "    public:\n        ///\n        int Add(int a, int b);\n", 2);

			Assert.Equal("    public:\n" +
				"        ///<summary>\n" +
				"        /// \n" +
				"        ///</summary>\n" +
				"        ///<param name=\"a\"> </param>\n" +
				"        ///<param name=\"b\"> </param>\n" +
				"        ///<returns> </returns>\n" +
				"        int Add(int a, int b);\n", text);
		}

		[Theory]
		[InlineData("    ///", "    public __gc class Adder", "    ///<summary>\n    /// \n    ///</summary>")]
		[InlineData("        ///", "        void Clear();", "        ///<summary>\n        /// \n        ///</summary>")]
		[InlineData("        ///", "        int _Total;", "        ///<summary>\n        /// \n        ///</summary>")]
		[InlineData("        ///<summary>", "        /// Adds.", "        ///<summary>\n        /// ")]
		public void OtherDeclarationsGetTheirListing(string comment, string below, string expected)
		{
			string		text = Enter("Calc.h", "public:\n" + comment + "\n" + below + "\n", 2);

			Assert.Equal("public:\n" + expected + "\n" + below + "\n", text);
		}

		[Theory]
		[InlineData("///\npublic __gc class Adder\n", 1)]
		[InlineData("\n\n///\npublic __gc class Adder\n", 3)]
		public async Task CommentWithNothingButBlankLinesAboveGetsItsListing(string text, int line)
		{
			// Enter runs on a worker and gets 30 seconds, so an Enter that never returns fails the
			// test instead of stalling the run.
			Task<string>	enter = Task.Run(() => Enter("Calc.h", text, line));
			Assert.Same(enter, await Task.WhenAny(enter, Task.Delay(TimeSpan.FromSeconds(30))));

			// Only the bare "///" line changes: it becomes the three summary lines, and the blank
			// lines above it stay as they were.
			Assert.Equal(text.Replace("///\n", "///<summary>\n/// \n///</summary>\n"), enter.Result);
		}

		[Theory]
		[InlineData("Calc.cpp", "public:\n        ///\n        int Add(int a, int b);\n", 2)]
		[InlineData("Calc.h", "public:\n        int _Total;\n        int Add(int a, int b);\n", 2)]
		[InlineData("Calc.h", "public:\n        /// Adds.\n        ///\n        int Add(int a, int b);\n", 3)]
		public void EnterAloneWhereNoSkeletonBelongs(string name, string text, int line)
		{
			string[]	lines = text.Split('\n');
			string		entered = string.Join("\n", lines.Take(line).Append("").Concat(lines.Skip(line)));

			Assert.Equal(entered, Enter(name, text, line));
		}
	}
}
