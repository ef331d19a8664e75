// Part of the stand-in for Visual Studio, which cannot run here: the running host, and what it does for
// the caller (the example, the tests) in place of its user.
using System;
using System.Collections.Generic;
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
