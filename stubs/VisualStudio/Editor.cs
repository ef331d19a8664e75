// Part of the stand-in for Visual Studio, which cannot run here: the text editor, with Visual Studio's
// rules (lines start at 1, a newline is one character).
using System;
using System.IO;
using System.Linq;
using EnvDTE;

namespace VisualStudio
{
	/// <summary>A file open in the editor. It answers as Document and as its TextDocument.</summary>
	public class Document
	{
		/// <summary>The file name.</summary>
		public string		Name;
		/// <summary>"C/C++" for a .h or .cpp file.</summary>
		public string		Language;
		/// <summary>The text, each line ended by "\n".</summary>
		public string		Text;
		/// <summary>The caret.</summary>
		public Point		Caret;

		/// <summary>Opens a file.</summary>
		public Document(string path)
		{
			Name = Path.GetFileName(path);
			Language = Name.EndsWith(".h") || Name.EndsWith(".cpp") ? "C/C++" : "Plain Text";
			Text = File.ReadAllText(path);
			Caret = new Point(this, 0);
		}

		/// <summary>The document as a TextDocument.</summary>
		public object Object(string kind)
		{
			return Dispatch.Wrap<TextDocument>(this);
		}

		/// <summary>The start of the text.</summary>
		public Point		StartPoint => new Point(this, 0);

		/// <summary>A new edit point at the given point.</summary>
		public Point CreateEditPoint(Point point)
		{
			return new Point(this, point.Offset);
		}

		/// <summary>The offset at which a line starts.</summary>
		public int LineStart(int line)
		{
			int				offset = 0;
			for(int i=1; i<line; ++i)
			{
				offset = Text.IndexOf('\n', offset) + 1;
			}
			return offset;
		}
	}

	/// <summary>A place in a document, as an offset into its text. It answers as TextPoint, VirtualPoint and
	/// EditPoint; the document's caret also answers as the TextSelection.</summary>
	public class Point
	{
		/// <summary>The document.</summary>
		public Document		Document;
		/// <summary>The offset into the document's text.</summary>
		public int			Offset;

		/// <summary>A place in a document.</summary>
		public Point(Document document, int offset)
		{
			Document = document;
			Offset = offset;
		}

		/// <summary>The line, from 1.</summary>
		public int			Line => Document.Text.Take(Offset).Count(c => c == '\n') + 1;
		/// <summary>The length of the line, without its newline.</summary>
		public int			LineLength => LineEnd - LineStart;

		private int			LineStart => Offset == 0 ? 0 : Document.Text.LastIndexOf('\n', Offset - 1) + 1;
		private int			LineEnd
		{
			get
			{
				int			end = Document.Text.IndexOf('\n', Offset);
				return end < 0 ? Document.Text.Length : end;
			}
		}

		/// <summary>The selection's active end: the caret itself.</summary>
		public Point		ActivePoint => this;

		/// <summary>A new edit point here.</summary>
		public Point CreateEditPoint()
		{
			return new Point(Document, Offset);
		}

		/// <summary>Moves to the start of the line.</summary>
		public void StartOfLine()
		{
			Offset = LineStart;
		}

		/// <summary>Moves to the end of the line.</summary>
		public void EndOfLine()
		{
			Offset = LineEnd;
		}

		/// <summary>Moves the selection to the end of the line.</summary>
		public void EndOfLine(bool extend)
		{
			EndOfLine();
		}

		/// <summary>Moves to the end of the text.</summary>
		public void EndOfDocument()
		{
			Offset = Document.Text.Length;
		}

		/// <summary>Moves down count lines, up when count is negative, keeping the column where the line is
		/// long enough, and stopping at the first or last line.</summary>
		public void LineDown(int count)
		{
			int				column = Offset - LineStart;
			int				line = Math.Clamp(Line + count, 1, Document.Text.Split('\n').Length);
			Offset = Document.LineStart(line);
			Offset += Math.Min(column, LineLength);
		}

		/// <summary>Moves up count lines, down when count is negative.</summary>
		public void LineUp(int count)
		{
			LineDown(-count);
		}

		/// <summary>The next count characters, as far as the text goes.</summary>
		public string GetText(object count)
		{
			return Document.Text.Substring(Offset, Math.Min((int) count, Document.Text.Length - Offset));
		}

		/// <summary>Inserts text here and moves past it.</summary>
		public void Insert(string text)
		{
			Document.Text = Document.Text.Insert(Offset, text);
			Offset += text.Length;
		}

		/// <summary>Finds text from here on, ignoring case as the options 0 ask: moves to the match, puts
		/// endPoint after it and returns true; returns false when there is none.</summary>
		public bool FindPattern(string pattern, int options, ref Point endPoint, ref object tags)
		{
			int				found = Document.Text.IndexOf(pattern, Offset, StringComparison.OrdinalIgnoreCase);
			if(found < 0)
				return false;
			Offset = found;
			endPoint = new Point(Document, found + pattern.Length);
			return true;
		}

		/// <summary>Moves to the given point.</summary>
		public void MoveToPoint(Point point)
		{
			Offset = point.Offset;
		}

		/// <summary>Deletes the next count characters, as far as the text goes.</summary>
		public void Delete(object count)
		{
			Document.Text = Document.Text.Remove(Offset, Math.Min((int) count, Document.Text.Length - Offset));
		}
	}
}
