using System;
using Extensibility;
using System.Runtime.InteropServices;
using EnvDTE;
using System.Collections;
using System.Xml;

namespace MCXDoc
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("7778C18F-7EC3-4A18-9FBC-B6DBFA71B8A2"), ProgId("MCXDoc.Connect")]
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
		public Connect()
		{
		}

		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <param term='application'>Root object of the host application.</param>
		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param term='addInInst'>Object representing this Add-in.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			_Application = (_DTE) application;
			_Instance = (AddIn) addInInst;
			if(connectMode == Extensibility.ext_ConnectMode.ext_cm_UISetup)
			{
				object[]	contextGUIDS = new object[] { };
				_Application.Commands.AddNamedCommand(_Instance, "MCXDoc", "MCXDoc", "Executes the command for MCXDoc", true, 59, ref contextGUIDS, (int) vsCommandStatus.vsCommandStatusSupported + (int) vsCommandStatus.vsCommandStatusEnabled);
			}

			_TextEditEvents = _Application.Events.get_TextEditorEvents(null);
			_TextEditEvents.LineChanged += new _dispTextEditorEvents_LineChangedEventHandler(_TextEditEvents_LineChanged);

			_BuildEvents = _Application.Events.BuildEvents;
			_BuildEvents.OnBuildBegin += new _dispBuildEvents_OnBuildBeginEventHandler(_BuildEvents_OnBuildBegin);
			_BuildEvents.OnBuildDone += new _dispBuildEvents_OnBuildDoneEventHandler(_BuildEvents_OnBuildDone);
			_BuildEvents.OnBuildProjConfigDone += new _dispBuildEvents_OnBuildProjConfigDoneEventHandler(_BuildEvents_OnBuildProjConfigDone);
		}

		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom){}

		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref System.Array custom){}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete( ref System.Array custom ) { }
		
		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref System.Array custom){}
		
		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the command's availability is updated</summary>
		/// <param term='commandName'>The name of the command to determine state for.</param>
		/// <param term='neededText'>Text that is needed for the command.</param>
		/// <param term='status'>The state of the command in the user interface.</param>
		/// <param term='commandText'>Text requested by the neededText parameter.</param>
		/// <seealso class='Exec' />
		public void QueryStatus( string commandName, EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText )
		{
			if( neededText == EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedNone && commandName == "MCXDoc.Connect.MCXDoc" )
			{
				status = vsCommandStatus.vsCommandStatusSupported|vsCommandStatus.vsCommandStatusEnabled;
			}
		}

		/// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is invoked.</summary>
		/// <param term='commandName'>The name of the command to execute.</param>
		/// <param term='executeOption'>Describes how the command should be run.</param>
		/// <param term='varIn'>Parameters passed from the caller to the command handler.</param>
		/// <param term='varOut'>Parameters passed from the command handler to the caller.</param>
		/// <param term='handled'>Informs the caller if the command was handled or not.</param>
		/// <seealso class='Exec' />
		public void Exec( string commandName, EnvDTE.vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled )
		{
			handled = false;
			if( executeOption == EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault )
			{
				if( commandName == "MCXDoc.Connect.MCXDoc" )
				{
					handled = true;
				}
			}
		}

		const string		prjKindVCProject = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public enum LineType { CLASS=1, FUNCTION, VARIABLE, UNKNOWN, COMMENT, INTERFACE, ATTRIBUTE };

		private		_DTE			_Application;
		private		AddIn			_Instance;
		private		XmlDocument		_XmlDocument = null;
		
		private		TextEditorEvents	_TextEditEvents = null;
		
		private void _TextEditEvents_LineChanged(TextPoint StartPoint, TextPoint EndPoint, int Hint)
		{
			// Hint 0 carries no change flags; this handler only reacts to edits the editor reports
			// with a nonzero hint, such as a new line being inserted.
			if(Hint == 0)
				return;

			if(_Application.ActiveDocument == null)
				return;

			if(_Application.ActiveDocument.Language != "C/C++")
				return;

			if(!_Application.ActiveDocument.Name.EndsWith(".h"))
				return;

			TextSelection		ts = (TextSelection) _Application.ActiveWindow.Selection;
			EditPoint			ep = ts.ActivePoint.CreateEditPoint();

			ep.StartOfLine();
			string				thisLineStr = ep.GetText(ep.LineLength);
			ep.LineUp(1);
			ep.StartOfLine();
			string				prevLineStr = ep.GetText(ep.LineLength);

			string				t = prevLineStr.Trim();
			if(!t.StartsWith("///"))
				return;

			// Acts only when the caret line is empty and the line above is a triple-slash comment,
			// which is the state right after pressing Enter on a freshly typed "///".
			if(t.Length > 0 && thisLineStr.Length > 0)
				return;

			string				nextLine;
			int					iCount;
			// FindNextLine leaves the edit point on the declaration it found and reports in iCount
			// how many lines down it went; the LineUp below walks back by that count.
			if(!FindNextLine(ep, out iCount, out nextLine))
				return;

			ep.LineUp(iCount);
			ep.StartOfLine();

			string				prevLine;
			// FindPreviousLine reports a negative count, so LineUp(iCount) here moves the edit
			// point down again, back to the line where the comment was typed.
			if(!FindPreviousLine(ep, out iCount, out prevLine))
				return;

			ep.LineUp(iCount);
			ep.StartOfLine();

			LineType			lt = GetLineType(nextLine);
			switch(lt)
			{
				case LineType.FUNCTION:
				case LineType.VARIABLE:
					// A function or variable whose nearest nonblank line above is already a "///"
					// comment gets no new skeleton, so a comment block keeps only one summary.
					if(GetLineType(prevLine) == LineType.COMMENT)
						return;
					break;
			}

			ArrayList			al = new ArrayList();
			switch(lt)
			{
				case LineType.UNKNOWN:
					return;
				case LineType.CLASS:
				case LineType.INTERFACE:
					GetClassListing(nextLine, ref al);
					break;
				case LineType.FUNCTION:
					GetFunctionListing(nextLine, ref al);
					break;
				case LineType.VARIABLE:
					GetVariableListing(nextLine, ref al);
					break;
				case LineType.COMMENT:
					GetCommentListing(nextLine, ref al);
					break;
			}
			// Text goes after the "///" the user typed, which is why every listing starts with
			// "<summary>" without a leading "///".
			ep.EndOfLine();

			foreach(string s in al)
			{
				ep.Insert(s);
			}

			ep.LineDown(1);
			// Deletes the line break after the inserted block, so the empty line the user's Enter
			// created does not stay below the skeleton.
			ep.Delete(1);		// Delete the last new line.
			ep.EndOfLine();
			ts.EndOfLine(false);
		}

		private bool FindNextLine(EditPoint ep, out int count, out string nextLine)
		{
			count = 0;
			nextLine = "";

			// Measures the distance to the end of the document, then returns to the start line, so
			// EOF holds the last line number for the loop bound.
			int				thisLine = ep.Line;
			ep.EndOfDocument();
			int				EOF = ep.Line;
			ep.LineUp(EOF - thisLine);

			do
			{
				ep.LineDown(1);
				++count;
				ep.StartOfLine();
				nextLine = ep.GetText(ep.LineLength);
				// Blank lines, attribute lines and unrecognised lines are skipped; the first
				// class, interface, function, variable or comment line ends the search.
				if(nextLine.Length > 0)
				{
					switch(GetLineType(nextLine))
					{
						case LineType.UNKNOWN:
						case LineType.ATTRIBUTE:
							break;
						default:
							return true;
					}
				}
			} while(ep.Line < EOF);

			return false;
		}
		private bool FindPreviousLine(EditPoint ep, out int count, out string prevLine)
		{
			count = 0;
			prevLine = "";
			// EOF is never set: the loop ends at a nonblank line, or at the top of the file, which
			// counts as a blank line above.
			bool			EOF = false;
			do
			{
				if(ep.Line <= 1)
					return true;
				ep.LineUp(1);
				count = count-1;
				ep.StartOfLine();
				prevLine = ep.GetText(ep.LineLength);
				if(prevLine.Length > 0)
					return true;
			}while(!EOF);

			return false;
		}

		private LineType GetLineType(string text)
		{
			// Attribute is between '[' and ']'

			if(System.Text.RegularExpressions.Regex.IsMatch(text, @"\[(.)*\]"))
			{
				return LineType.ATTRIBUTE;
			}

			// Argument is between '(' and ')'
			if(System.Text.RegularExpressions.Regex.IsMatch(text, @"\([0-9a-zA-Z\* _,&=:]*\)"))
			{
				return LineType.FUNCTION;
			}

			if(System.Text.RegularExpressions.Regex.IsMatch(text, @"[0-9a-zA-Z _]*class [0-9a-zA-Z _]+"))
			{
				return LineType.CLASS;
			}
			if(System.Text.RegularExpressions.Regex.IsMatch(text, @"[0-9a-zA-Z _]*interface [0-9a-zA-Z _]+"))
			{
				return LineType.INTERFACE;
			}

			if(text.Trim().StartsWith("///"))
			{
				return LineType.COMMENT;
			}

			// Variables have a semicolon.		double _Ksp;//Local variable
			int				index = text.IndexOf(";");
			// A variable needs at least a type and a name before the semicolon, so "double _Ksp;"
			// matches while "x;" stays UNKNOWN.
			if(index >= 0)
			{
				string t = text.Substring(0, index).Trim();
				string [] ss = t.Split(' ');
				if(ss.Length >= 2)
				{
					return LineType.VARIABLE;
				}
			}

			return LineType.UNKNOWN;
		}
		private void GetFunctionListing(string line, ref ArrayList al)
		{
			string		s = "";
			
			// Strip out any attributes
			bool		stripping = false;
			// Bracketed attribute text is dropped so its parentheses do not get mistaken for the
			// argument list.
			for(int i=0; i<line.Length; ++i)
			{
				if(line[i] == '[' && stripping == false)
				{
					stripping = true;
				}
				else if(line[i] == ']' && stripping != false)
				{
					stripping = false;
				}
				else if(stripping == false)
				{
					s+=line[i];
				}
			}
			// Leading whitespace of the declaration is reused for every generated line so the
			// skeleton lines up with the code.
			int		indexLeading = s.IndexOf(s.Trim());
			string	LeadingSpaces;
			if(indexLeading < 0)
			{
				LeadingSpaces = "";
			}
			else
			{
				LeadingSpaces = s.Substring(0, indexLeading);
			}
			al.Add("<summary>\n");
			al.Add(String.Format("{0}/// \n", LeadingSpaces));
			al.Add(String.Format("{0}///</summary>", LeadingSpaces));

			int		middleStart	= s.IndexOf("(") + 1;
			int		middleEnd	= s.IndexOf(")");

			// Uses the first '(' and the first ')'; for "int Add(int a, int b)" middle is "int a,
			// int b".
			string		middle	= s.Substring(middleStart, middleEnd-middleStart).Trim();

			string[]		arglist = middle.Split(new char[]{','});
			int	t=0;
			for(int i=0; i<arglist.Length; ++i)
			{
				string		arg = arglist[i];
				// An empty list or "void" yields no param tags; "void" is compared untrimmed, so "
				// void" is not skipped.
				if(arg=="void" || arg.Length==0)
				{
					continue;
				}
				if(t==0)
				{
					al.Add("\n");
				}

				// The name is the last word before any default value: "int a", "const int x" and
				// "int y = 0" give "a", "x" and "y".
				string		[]argarry = arg.Split('=')[0].Trim().Split(' ');

				string		arg1 = String.Format("{0}///<param name=\"{1}\"> </param>",
									LeadingSpaces, argarry[argarry.Length-1]);
				if(i < arglist.Length-1)
				{
					arg1 += "\n";
				}

				al.Add(arg1);
				t++;
			}

			// Everything before '(' is split to decide on a returns tag: a single word (a
			// constructor, or a name alone) or a leading "void" gets none.
			string	begin = s.Substring(indexLeading, middleStart-indexLeading-1);

			
			string[]	s1 = begin.Split(' ', '\t');
			if(s1.Length <= 1)
			{
				return;
			}
			if(s1[0].StartsWith("void"))
			{
				return;
			}
			al.Add("\n");
			al.Add(String.Format("{0}///<returns> </returns>", LeadingSpaces));
		}
		private void GetClassListing(string line, ref ArrayList al)
		{
			int		indexLeading = line.IndexOf(line.Trim());
			string	LeadingSpaces;
			if(indexLeading < 0)
			{
				LeadingSpaces = "";
			}
			else
			{
				LeadingSpaces = line.Substring(0, indexLeading);
			}
			al.Add("<summary>\n");
			al.Add(String.Format("{0}/// \n", LeadingSpaces));
			al.Add(String.Format("{0}///</summary>", LeadingSpaces));
		}
		private void GetCommentListing(string line, ref ArrayList al)
		{
			int		indexLeading = line.IndexOf(line.Trim());
			string	LeadingSpaces;
			if(indexLeading < 0)
			{
				LeadingSpaces = "";
			}
			else
			{
				LeadingSpaces = line.Substring(0, indexLeading);
			}
			
			al.Add("\n");
			al.Add(String.Format("{0}/// ", LeadingSpaces));
		}
		private void GetVariableListing(string line, ref ArrayList al)
		{
			int		indexLeading = line.IndexOf(line.Trim());
			string	LeadingSpaces;
			if(indexLeading < 0)
			{
				LeadingSpaces = "";
			}
			else
			{
				LeadingSpaces = line.Substring(0, indexLeading);
			}
			al.Add("<summary>\n");
			al.Add(String.Format("{0}/// \n", LeadingSpaces));
			al.Add(String.Format("{0}///</summary>", LeadingSpaces));
		}

		#region XML Document Stuff
		private	BuildEvents		_BuildEvents = null;
		public bool				_BuildFail = false;

		private void _BuildEvents_OnBuildProjConfigDone(string Project, string ProjectConfig, string Platform, string SolutionConfig, bool Success)
		{
			if(Success != true)
			{
				// One failed project configuration marks the whole build as failed until the next
				// build begins.
				_BuildFail = true;
			}
		}

		private void _BuildEvents_OnBuildBegin(vsBuildScope Scope, vsBuildAction Action)
		{
			_BuildFail = false;
		}

		private void _BuildEvents_OnBuildDone(vsBuildScope Scope, vsBuildAction Action)
		{
			bool			done = false;
			if(Action == vsBuildAction.vsBuildActionClean)
			{
				return;
			}
			if(Action == vsBuildAction.vsBuildActionDeploy)
			{
				return;
			}
			if(_BuildFail)
			{
				return;
			}

			foreach(object o in (System.Array) _Application.ActiveSolutionProjects)
			{
				Project		p = (Project) o;
				if(p.Kind == prjKindVCProject)
				{
					string managedExtensions = p.ConfigurationManager.ActiveConfiguration.Properties.Item("ManagedExtensions").Value.ToString();
					// A Visual C++ project without managed extensions is passed over, like a project
					// that is not Visual C++.
					if(managedExtensions != "True")
						continue;
					if(!done)
					{
						OutputText("-------------- Generating XML Files --------------", "");
						done = true;
					}
					BuildXMLFile(p);
				}
			}
			if(done)
				OutputText("", "---------------------- Done ----------------------", "");
		}
		private void BuildXMLFile(Project p)
		{
			OutputText("Project: "+p.Name, "");

			Microsoft.VisualStudio.VCProjectEngine.VCProject vp = (Microsoft.VisualStudio.VCProjectEngine.VCProject) p.Object;

			// Every project gets a fresh document, replacing the one built for the previous
			// project.
			GetDefaultXMLDocument(p.Name);

			XmlNode		xNode = _XmlDocument["doc"]["members"];

			

			try
			{
				// A failure while walking the code model is reported, and whatever members were
				// gathered before it are still saved.
				ExamineCodeElements(xNode, p.CodeModel.CodeElements);
			}
			catch(Exception ex)
			{
				OutputText("Exception: "+ex.Message);
				OutputText("StackTrace: ", ex.StackTrace);
			}

			StoreXMLFile(p);
		}
		private void GetDefaultXMLDocument(String assemblyName)
		{
			_XmlDocument = new XmlDocument();

			XmlNode		doc = _XmlDocument.CreateNode(XmlNodeType.Element, "doc", "");
			_XmlDocument.AppendChild(doc);
			XmlNode		assemblyNode = _XmlDocument.CreateNode(XmlNodeType.Element, "assembly", "");
			doc.AppendChild(assemblyNode);

			XmlNode		assemblyNameNode = _XmlDocument.CreateNode(XmlNodeType.Element, "name", "");
			assemblyNameNode.InnerText = assemblyName;
			assemblyNode.AppendChild(assemblyNameNode);

			XmlNode		membersNode = _XmlDocument.CreateNode(XmlNodeType.Element, "members", "");
			doc.AppendChild(membersNode);
		}
		private void StoreXMLFile(Project p)
		{
			string		FileName = p.FileName;
			string		dir = System.IO.Path.GetDirectoryName(FileName);
			string		config = p.ConfigurationManager.ActiveConfiguration.ConfigurationName; //debug or release

			string		name = p.Name;

			// The file goes to a folder named after the active configuration beside the project
			// file, for example "dir\Debug\Name.xml".
			string		xmlFileName = String.Format("{0}\\{1}\\{2}.xml", dir, config, name);
			try
			{
				_XmlDocument.Save(xmlFileName);
			}
			catch(Exception e)
			{
				OutputText(String.Format("Unable to save {0}: {1}", xmlFileName, e.Message));
			}
		}
		private void ExamineCodeElements(XmlNode xNode, CodeElements ceM)
		{
			foreach(CodeElement ce in ceM)
			{
				switch(ce.Kind)
				{
					case vsCMElement.vsCMElementNamespace:
						OutputText("  Namespace: "+ce.Name);
						if(ce.Children.Count > 0)
						{
							// Only namespaces are walked at the top level; types outside any
							// namespace produce no member entries.
							ExamineCodeElementItem(xNode, ce.Name, ce.Children);
						}
						break;
				}
			}

		}

		private void ExamineCodeElementItem(XmlNode xNode, String Tag, CodeElements ceM)
		{
			System.Xml.XmlNode	node = null;
			foreach(CodeElement ce in ceM)
			{
				switch(ce.Kind)
				{
					case vsCMElement.vsCMElementNamespace:
						if(ce.Children.Count > 0)
						{
							ExamineCodeElementItem(xNode, Tag+"."+ce.Name, ce.Children);
						}
						break;
					case vsCMElement.vsCMElementClass:
					case vsCMElement.vsCMElementInterface:
					case vsCMElement.vsCMElementEnum:
						OutputText("     Class: "+ce.Name);
						// The ID is the kind prefix, the dotted namespace and outer type path,
						// then the name, for example "T:NS.Outer.Inner".
						node = CreateMemberNode("T:" + Tag + ".", ce);
						xNode.AppendChild(node);


						if(ce.Children.Count > 0)
						{
							ExamineCodeElementItem(xNode, Tag+"."+ce.Name, ce.Children);
						}
						break;
					case vsCMElement.vsCMElementVariable:
						OutputText("     Variable: "+ce.Name);
						node = CreateMemberNode("F:" + Tag + ".", ce);
						xNode.AppendChild(node);

						if(ce.Children.Count > 0)
						{
							ExamineCodeElementItem(xNode, Tag+"."+ce.Name, ce.Children);
						}
						break;

					case vsCMElement.vsCMElementFunction:
						OutputText("     Function: "+ce.Name);
						node = CreateMemberNode("M:" + Tag + ".", ce);
						xNode.AppendChild(node);
						break;

					case vsCMElement.vsCMElementParameter: 
						OutputText("     Variable: "+ce.Name);
						// Parameter and event elements are written with the "P:" prefix, the same
						// one used for properties.
						node = CreateMemberNode("P:" + Tag + ".", ce);
						xNode.AppendChild(node);

						if(ce.Children.Count > 0)
						{
							ExamineCodeElementItem(xNode, Tag+"."+ce.Name, ce.Children);
						}
						break;
					case vsCMElement.vsCMElementEvent:
						OutputText("     Variable: "+ce.Name);
						node = CreateMemberNode("P:" + Tag + ".", ce);
						xNode.AppendChild(node);

						if(ce.Children.Count > 0)
						{
							ExamineCodeElementItem(xNode, Tag+"."+ce.Name, ce.Children);
						}
						break;
					case vsCMElement.vsCMElementProperty:
						OutputText("     Property: "+ce.Name);
						node = CreateMemberNode("P:" + Tag + ".", ce);
						xNode.AppendChild(node);

						if(ce.Children.Count > 0)
						{
							ExamineCodeElementItem(xNode, Tag+"."+ce.Name, ce.Children);
						}
						break;

					case vsCMElement.vsCMElementAttribute: break;
					case vsCMElement.vsCMElementDelegate: break;
				}
			}
		}
		private string GetParameterText(CodeElement ce)
		{
			// Called only for function elements; a function with no parameters gets no "()"
			// appended.
			CodeFunction	cf = (CodeFunction) ce;
			if(cf.Parameters.Count == 0)
				return "";

			string			sP = "(";

			int				counter = 0;
			foreach(CodeParameter cp in cf.Parameters)
			{
				if(counter > 0)
				{
					sP+=",";
				}
				switch(cp.Type.TypeKind)
				{
					case vsCMTypeRef.vsCMTypeRefArray: break;   // Array
					case vsCMTypeRef.vsCMTypeRefCodeType: break;   // CodeType
					case vsCMTypeRef.vsCMTypeRefBool:	// bool
						sP+=typeof(System.Boolean);
						break;
					case vsCMTypeRef.vsCMTypeRefByte:	// byte
						sP+=typeof(System.Byte);
						break;
					case vsCMTypeRef.vsCMTypeRefChar:	// char
						sP+=typeof(System.Char);
						break;
					case vsCMTypeRef.vsCMTypeRefDecimal:	// decimal
						sP+=typeof(System.Decimal);
						break;
					case vsCMTypeRef.vsCMTypeRefDouble:	// double
						sP+=typeof(System.Double);
						break;
					case vsCMTypeRef.vsCMTypeRefFloat:	// float
						sP+=typeof(System.Single);
						break;
					case vsCMTypeRef.vsCMTypeRefInt:	// int
						sP+=typeof(System.Int32);
						break;
					case vsCMTypeRef.vsCMTypeRefLong:	// long
						sP+=typeof(System.Int64);
						break;
					case vsCMTypeRef.vsCMTypeRefObject:	// object
						sP+=typeof(System.Object);
						break;
					case vsCMTypeRef.vsCMTypeRefOther:	// Other
						// First tries the name as a System type, for example "String" becomes
						// "System.String"; otherwise the C++ full name is converted with "::" as
						// "." and '*' removed.
						string s = "System." + cp.Type.AsString.Trim();
						System.Type	t = System.Type.GetType(s);
						if(t != null)
						{
							sP += t.ToString();
						}
						else
						{
							s = cp.Type.AsFullName;
							s = s.Replace("::", ".");
							s = s.Replace("*", "");
							s = s.TrimEnd(' ');
							sP += s;
						}
						break;
					case vsCMTypeRef.vsCMTypeRefPointer:	// vsCMTypeRefPointer -- *
						s = cp.Type.AsFullName;
						s = s.Replace("__gc", "");
						s = s.Replace("::", ".");
						s = s.Replace("*", "").Trim();
						sP += s;
						break;
					case vsCMTypeRef.vsCMTypeRefShort:	// short
						sP+=typeof(System.Int16);
						break;
					case vsCMTypeRef.vsCMTypeRefString:	// string
						sP+=typeof(System.String);
						break;
					case vsCMTypeRef.vsCMTypeRefVariant:	// Variant
						sP+="Variant";
						break;
					case vsCMTypeRef.vsCMTypeRefVoid:	// void
						sP+=typeof(void);
						break;
					default:
						sP+=cp.Type.AsString;
						break;
				}
				counter++;
			}

			sP += ")";



			return sP;
		}

		private XmlNode CreateMemberNode(string prefix, CodeElement ce)
		{
			string		name = prefix + ce.Name;
			if(ce.Kind == vsCMElement.vsCMElementFunction)
			{
				name += GetParameterText(ce);
			}
		
			XmlNode			member = _XmlDocument.CreateNode(XmlNodeType.Element, "member", "");

			XmlAttribute	attrName = _XmlDocument.CreateAttribute("","name","");
			attrName.InnerText = name;
			member.Attributes.Append(attrName);

			XmlDocument cXMLDocument = GetXMLDocumentation(ce);

			foreach(XmlNode n in cXMLDocument["Documentation"])
			{
				if(n.NodeType == XmlNodeType.Element)
				{
					XmlNode			documentationNode = _XmlDocument.CreateNode(n.NodeType, n.Name, "");
					if(n.InnerXml.Length > 0)
					{
						documentationNode.InnerXml = n.InnerXml;
					}
					foreach(XmlAttribute	xa in n.Attributes)
					{
						XmlAttribute	attrName2 = _XmlDocument.CreateAttribute("",xa.Name,"");
						attrName2.InnerXml = xa.InnerXml;
						documentationNode.Attributes.Append(attrName2);
					}
					member.AppendChild(documentationNode);
				}
			}
			return member;
		}

		private XmlNode CreateParameterNode(string name, string desc)
		{
			XmlNode		xn = _XmlDocument.CreateNode(XmlNodeType.Element, "param", "");
			xn.InnerText = desc;
			XmlAttribute	xa = _XmlDocument.CreateAttribute("","name","");
			xa.InnerText = name;
			xn.Attributes.Append(xa);

			return xn;
		}
		private void OutputText(params string[] strs)
		{
			Window		window = _Application.DTE.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
			OutputWindow	win = (OutputWindow) window.Object;

			// Writes to the first pane of the Output window, whichever pane that is.
			OutputWindowPane	wpane = win.OutputWindowPanes.Item(1);

			foreach(string s in strs)
			{
				wpane.OutputString(s+System.Environment.NewLine);
			}
		}
		
		private XmlDocument GetXMLDocumentation(CodeElement e)
		{
			XmlDocument			xmlD = new XmlDocument();
			XmlNode				documentation = xmlD.CreateNode(XmlNodeType.Element, "Documentation", "");
			xmlD.AppendChild(documentation);

			System.Collections.ArrayList al = new System.Collections.ArrayList();

			EditPoint			ep = null;

			// For a definition in a .cpp file the comment is looked for in the header of the same
			// base name, at the first occurrence of "Name(".
			string				FileName = e.ProjectItem.Name;
			if(FileName.EndsWith(".cpp"))
			{
				string		SearchData = e.Name + "(";
				FileName = System.IO.Path.ChangeExtension(FileName, ".h");
				Project p = e.ProjectItem.ContainingProject;
				
				foreach(object o in p.ProjectItems)
				{
					ProjectItem	pi = (ProjectItem) o;
					ProjectItem	fpi = FindFileProjectItem(FileName, pi);
					if(fpi != null)
					{
						// Opening the header makes it the active document, which the next line
						// relies on to get its text.
						fpi.Open(EnvDTE.Constants.vsViewKindCode);
						TextDocument td = (TextDocument) _Application.DTE.ActiveDocument.Object("TextDocument");
						ep = td.CreateEditPoint(td.StartPoint);

						EditPoint	tpMatchEnd = null;
						TextRanges	tTextRanges = null;
						ep.FindPattern(SearchData, (int) vsFindOptions.vsFindOptionsNone, ref tpMatchEnd, ref tTextRanges);
						if(tpMatchEnd == null)
							break;

						ep.MoveToPoint(tpMatchEnd);
						break;
					}
				}
			}
			else
			{
				try
				{
					ep = e.StartPoint.CreateEditPoint();
				}
				catch(Exception)
				{
				}
				if(ep == null)
				{
					// When the element itself gives no start point, the first child that does is
					// used instead; code model item indexes start at 1.
					for(int i=0; i<e.Children.Count; ++i)
					{
						CodeElement		ce = e.Children.Item(i+1);

						try
						{
							ep = ce.StartPoint.CreateEditPoint();
						}
						catch(Exception)
						{
						}

						if(ep != null)
							break;
					}
				}
			}
			if(ep == null)
			{
				OutputText("Unable to extract XML: Edit Point not found");
				return xmlD;
			}

			string		s;
			do
			{
				// Walks upward from the declaration; blank and attribute lines are passed over,
				// and any other code line, or the top of the file, means the element has no comment.
				if(ep.Line <= 1)
					return xmlD;
				ep.LineUp(1);
				ep.StartOfLine();
				s = ep.GetText(ep.LineLength);
				LineType	lt = GetLineType(s);
				switch(lt)
				{
					case LineType.CLASS:
					case LineType.FUNCTION:
					case LineType.VARIABLE:
					case LineType.INTERFACE:
						return xmlD;
					case LineType.UNKNOWN:
						if(s.Length!=0)
							return xmlD;
						break;
					case LineType.ATTRIBUTE:
						continue;
				}

				if(lt == LineType.COMMENT)
					break;
			}while(true);

			
			// Text after "///" is collected from the bottom of the block upward, then reversed so
			// the lines come back in source order.
			al.Add(s.Substring(s.IndexOf("///")+3));

			bool	found = false;
			do
			{
				// The block ends at the first line of the file at the latest.
				if(ep.Line <= 1)
					break;
				ep.LineUp(1);
				ep.StartOfLine();
				s = ep.GetText(ep.LineLength);

				found = !s.Trim().StartsWith("///");

				if(!found)
				{
					al.Add(s.Substring(s.IndexOf("///")+3));
				}
			}while(!found);

			al.Reverse();

			System.Text.StringBuilder	s1 = new System.Text.StringBuilder();
			foreach(object o in al)
			{
				s1.Append(o.ToString());
			}

			try
			{
				// Comment text that is not well-formed XML is reported and dropped, leaving the
				// member without documentation children.
				documentation.InnerXml = s1.ToString();
			}
			catch(Exception ex)
			{
				OutputText(String.Format("Unable to read the comment of {0}: {1}", e.Name, ex.Message));
			}

			return xmlD;
		}

		/// <summary>
		/// Depth-first search through nested project items; matches by file name only, without
		/// path.
		/// </summary>
		private ProjectItem FindFileProjectItem(string file, ProjectItem pi)
		{
			if(pi.Name == file)
			{
				return pi;
			}
			foreach(object o in pi.ProjectItems)
			{
				ProjectItem		tpi = (ProjectItem) o;
				ProjectItem		tpi2 = FindFileProjectItem(file, tpi);
				if(tpi2 != null)
					return tpi2;
			}
			return null;
		}
		#endregion XML Document Stuff
	}
}
