// Part of the stand-in for Visual Studio, which cannot run here: projects, their files and code model,
// and the Output window. The host's C++ parser is not rebuilt: the caller declares the code model.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;

namespace VisualStudio
{
	/// <summary>A code element answers as any of these, so that the add-in can cast it to the one it needs.</summary>
	public interface CodeModelElement : EnvDTE.CodeElement, CodeFunction, CodeParameter
	{
	}

	/// <summary>A collection, answering as CodeElements, ProjectItems and the like: items count from 1, each answers as T.</summary>
	public class Items<T>
	{
		/// <summary>The plain items.</summary>
		public List<object>	List = new List<object>();

		/// <summary>The number of items.</summary>
		public int			Count => List.Count;

		/// <summary>Adds an item and returns it.</summary>
		public U Add<U>(U item)
		{
			List.Add(item);
			return item;
		}

		/// <summary>The item at an index from 1.</summary>
		public T Item(object index)
		{
			return Dispatch.Wrap<T>(List[(int) index - 1]);
		}

		/// <summary>The items in order.</summary>
		public IEnumerator GetEnumerator()
		{
			return List.Select(Dispatch.Wrap<T>).GetEnumerator();
		}
	}

	/// <summary>A project of the solution, with one configuration. It answers as Project, as its CodeModel,
	/// ConfigurationManager and active Configuration, and as that configuration's Properties.</summary>
	public class Project
	{
		/// <summary>The host whose solution holds the project.</summary>
		public Host						Host;
		/// <summary>The project's kind: Visual C++ unless the caller says otherwise.</summary>
		public string					Kind = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		/// <summary>The project's name.</summary>
		public string					Name;
		/// <summary>The project file's path.</summary>
		public string					FileName;
		/// <summary>The active configuration's name.</summary>
		public string					ConfigurationName = "Debug";
		/// <summary>Whether the configuration compiles with managed extensions.</summary>
		public bool						ManagedExtensions;
		/// <summary>Whether a build of the configuration succeeds.</summary>
		public bool						BuildSucceeds = true;
		/// <summary>The project's files.</summary>
		public Items<EnvDTE.ProjectItem>	ProjectItems = new Items<EnvDTE.ProjectItem>();
		/// <summary>The code model's top elements.</summary>
		public Items<CodeModelElement>	CodeElements = new Items<CodeModelElement>();

		/// <summary>A project of the host's solution, named after its file.</summary>
		public Project(Host host, string fileName, bool managedExtensions)
		{
			Host = host;
			FileName = fileName;
			Name = Path.GetFileNameWithoutExtension(fileName);
			ManagedExtensions = managedExtensions;
			host.Projects.Add(this);
		}

		/// <summary>The project as a VCProject.</summary>
		public object		Object => Dispatch.Wrap<VCProject>(this);
		/// <summary>The code model.</summary>
		public Project		CodeModel => this;
		/// <summary>The configuration manager.</summary>
		public Project		ConfigurationManager => this;
		/// <summary>The active configuration.</summary>
		public Project		ActiveConfiguration => this;
		/// <summary>The configuration's properties.</summary>
		public Project		Properties => this;

		/// <summary>A property of the configuration: the field of the same name.</summary>
		public Property Item(object name)
		{
			return new Property { Value = GetType().GetField((string) name).GetValue(this) };
		}

		/// <summary>Adds a file of the project.</summary>
		public ProjectItem Add(string path)
		{
			return ProjectItems.Add(new ProjectItem { ContainingProject = this, Path = path, Name = Path.GetFileName(path) });
		}
	}

	/// <summary>A property's value.</summary>
	public class Property
	{
		/// <summary>The value.</summary>
		public object		Value;
	}

	/// <summary>A file of a project.</summary>
	public class ProjectItem
	{
		/// <summary>The file name.</summary>
		public string		Name;
		/// <summary>The file's path.</summary>
		public string		Path;
		/// <summary>The project.</summary>
		public Project		ContainingProject;
		/// <summary>A file holds no items.</summary>
		public Items<EnvDTE.ProjectItem>	ProjectItems = new Items<EnvDTE.ProjectItem>();

		/// <summary>Opens the file in the editor as the active document.</summary>
		public object Open(string viewKind)
		{
			ContainingProject.Host.ActiveDocument = ContainingProject.Host.Open(Path);
			return null;
		}
	}

	/// <summary>An element of the code model, as the caller declares it.</summary>
	public class CodeElement
	{
		/// <summary>The element's kind.</summary>
		public vsCMElement					Kind;
		/// <summary>The element's name.</summary>
		public string						Name;
		/// <summary>The file it stands in.</summary>
		public ProjectItem					ProjectItem;
		/// <summary>The line it starts on.</summary>
		public int							Line;
		/// <summary>The elements it holds.</summary>
		public Items<CodeModelElement>		Children = new Items<CodeModelElement>();
		/// <summary>A function's parameters.</summary>
		public Items<CodeModelElement>		Parameters = new Items<CodeModelElement>();
		/// <summary>A parameter's type.</summary>
		public TypeRef						Type;

		/// <summary>An element of the given kind and name, starting on a line of a file.</summary>
		public CodeElement(vsCMElement kind, string name, ProjectItem projectItem, int line)
		{
			Kind = kind;
			Name = name;
			ProjectItem = projectItem;
			Line = line;
		}

		/// <summary>The start of the element's line in its file's document.</summary>
		public Point StartPoint
		{
			get
			{
				Document	document = ProjectItem.ContainingProject.Host.Open(ProjectItem.Path);
				return new Point(document, document.LineStart(Line));
			}
		}
	}

	/// <summary>A parameter's type.</summary>
	public class TypeRef
	{
		/// <summary>The type's kind.</summary>
		public vsCMTypeRef	TypeKind;
		/// <summary>The type as written.</summary>
		public string		AsString;
		/// <summary>The type with its full name.</summary>
		public string		AsFullName;
	}

	/// <summary>The Output window and its one pane, which keeps what was written to it. It answers as the
	/// Window, as the OutputWindow, as its panes and as the pane.</summary>
	public class OutputWindow
	{
		/// <summary>What was written to the pane.</summary>
		public StringBuilder	Text = new StringBuilder();

		/// <summary>The window's OutputWindow.</summary>
		public object			Object => Dispatch.Wrap<EnvDTE.OutputWindow>(this);
		/// <summary>The panes.</summary>
		public OutputWindow		OutputWindowPanes => this;

		/// <summary>The pane at an index from 1: the one pane.</summary>
		public OutputWindow Item(object index)
		{
			return this;
		}

		/// <summary>Writes to the pane.</summary>
		public void OutputString(string text)
		{
			Text.Append(text);
		}
	}
}
