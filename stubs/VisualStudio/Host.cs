// Part of the stand-in for Visual Studio, which cannot run here: the running host, and what it does for
// the caller (the example, the tests) in place of its user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;
using Extensibility;

namespace VisualStudio
{
	/// <summary>The running Visual Studio. It answers as _DTE, and as its own Events, Commands and event
	/// sources: the editor's LineChanged and the build's events are raised here.</summary>
	public class Host
	{
		/// <summary>The add-ins loaded.</summary>
		public List<AddIn>		AddIns = new List<AddIn>();
		/// <summary>The named commands registered, each as "ProgID.Name".</summary>
		public List<string>		CommandNames = new List<string>();
		/// <summary>The documents open in the editor, by path.</summary>
		public Dictionary<string, Document>	Documents = new Dictionary<string, Document>();
		/// <summary>The document of the active window.</summary>
		public Document			ActiveDocument;
		/// <summary>The projects of the solution, all of them active.</summary>
		public List<Project>	Projects = new List<Project>();
		/// <summary>The Output window.</summary>
		public OutputWindow		Output = new OutputWindow();

		/// <summary>Raised when the editor changes a line.</summary>
		public event _dispTextEditorEvents_LineChangedEventHandler			LineChanged;
		/// <summary>Raised when a build begins.</summary>
		public event _dispBuildEvents_OnBuildBeginEventHandler				OnBuildBegin;
		/// <summary>Raised when a build is done.</summary>
		public event _dispBuildEvents_OnBuildDoneEventHandler				OnBuildDone;
		/// <summary>Raised when one project configuration is built.</summary>
		public event _dispBuildEvents_OnBuildProjConfigDoneEventHandler	OnBuildProjConfigDone;

		/// <summary>The DTE itself.</summary>
		public Host				DTE => this;
		/// <summary>The event sources.</summary>
		public Host				Events => this;
		/// <summary>The commands.</summary>
		public Host				Commands => this;
		/// <summary>The build's events.</summary>
		public Host				BuildEvents => this;
		/// <summary>The active window: the editor of the active document.</summary>
		public Host				ActiveWindow => this;
		/// <summary>The active window's selection: the caret of the active document.</summary>
		public object			Selection => Dispatch.Wrap<TextSelection>(ActiveDocument.Caret);
		/// <summary>The windows.</summary>
		public Host				Windows => this;
		/// <summary>The active projects.</summary>
		public object			ActiveSolutionProjects => Projects.Select(Dispatch.Wrap<EnvDTE.Project>).ToArray();

		/// <summary>A window by its kind: the Output window.</summary>
		public OutputWindow Item(object kind)
		{
			return (string) kind == Constants.vsWindowKindOutput ? Output : null;
		}

		/// <summary>The editor's events, for every text document whatever the filter.</summary>
		public Host get_TextEditorEvents(object filter)
		{
			return this;
		}

		/// <summary>Registers a named command of an add-in as "ProgID.Name".</summary>
		public Command AddNamedCommand(AddIn addIn, string name, string buttonText, string tooltip, bool msoButton, int bitmap, ref object[] contextUIGUIDs, int disabledFlags)
		{
			CommandNames.Add(addIn.ProgID + "." + name);
			return null;
		}

		/// <summary>Loads an add-in as Visual Studio does: OnConnection with ext_cm_UISetup, then OnStartupComplete.</summary>
		public void LoadAddIn(IDTExtensibility2 addIn)
		{
			AddIn			instance = new AddIn(addIn);
			Array			custom = new object[0];
			AddIns.Add(instance);
			addIn.OnConnection(Dispatch.Wrap<_DTE>(this), ext_ConnectMode.ext_cm_UISetup, Dispatch.Wrap<EnvDTE.AddIn>(instance), ref custom);
			addIn.OnStartupComplete(ref custom);
		}

		/// <summary>Runs a named command through the add-in whose ProgID begins the name: asks its status, and
		/// runs it when enabled. Returns whether the add-in handled it.</summary>
		public bool RunCommand(string name, out vsCommandStatus status)
		{
			IDTCommandTarget	target = (IDTCommandTarget) AddIns.Find(a => name.StartsWith(a.ProgID + ".")).Object;
			object				text = null, varIn = null, varOut = null;
			bool				handled = false;

			status = vsCommandStatus.vsCommandStatusUnsupported;
			target.QueryStatus(name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
			if((status & vsCommandStatus.vsCommandStatusEnabled) != 0)
			{
				target.Exec(name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			}
			return handled;
		}

		/// <summary>The document of a file, opened when it is not open yet.</summary>
		public Document Open(string path)
		{
			if(!Documents.ContainsKey(path))
				Documents[path] = new Document(path);
			return Documents[path];
		}

		/// <summary>Opens a file in the editor as the active document, with the caret at the end of the given line.</summary>
		public void Edit(string path, int line)
		{
			ActiveDocument = Open(path);
			ActiveDocument.Caret.Offset = ActiveDocument.LineStart(line);
			ActiveDocument.Caret.EndOfLine();
		}

		/// <summary>Presses Enter: a newline at the caret, the caret on the new line, and LineChanged.</summary>
		public void PressEnter()
		{
			Point			start = ActiveDocument.Caret.CreateEditPoint();
			ActiveDocument.Caret.Insert("\n");
			LineChanged?.Invoke(Dispatch.Wrap<TextPoint>(start), Dispatch.Wrap<TextPoint>(ActiveDocument.Caret), (int) vsTextChanged.vsTextChangedNewline);
		}

		/// <summary>Builds the solution: OnBuildBegin, OnBuildProjConfigDone a project with the success the
		/// caller gave it, then OnBuildDone. Nothing is compiled.</summary>
		public void Build(vsBuildAction action)
		{
			OnBuildBegin?.Invoke(vsBuildScope.vsBuildScopeSolution, action);
			foreach(Project p in Projects)
			{
				OnBuildProjConfigDone?.Invoke(p.Name, p.ConfigurationName, "Win32", p.ConfigurationName, p.BuildSucceeds);
			}
			OnBuildDone?.Invoke(vsBuildScope.vsBuildScopeSolution, action);
		}
	}

	/// <summary>An add-in as the host knows it.</summary>
	public class AddIn
	{
		/// <summary>Read from the add-in class's ProgIdAttribute.</summary>
		public string		ProgID;
		/// <summary>The add-in object.</summary>
		public object		Object;

		/// <summary>The add-in object as the host knows it.</summary>
		public AddIn(object addIn)
		{
			Object = addIn;
			ProgID = addIn.GetType().GetCustomAttribute<ProgIdAttribute>().Value;
		}
	}
}
