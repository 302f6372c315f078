// A stand-in for Visual Studio: a DTE whose active document is a text buffer in memory,
// with only the members that the add-in calls, handed out through the real EnvDTE types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using EnvDTE;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;

namespace VisualStudio {
	/// <summary>
	///   Hands out an interface of Visual Studio's over a plain object that holds the called members.
	/// </summary>
	public class Host : RealProxy {
		private object target;
		private Host(Type type, object target) : base(type) {
			this.target = target;
		}
		public static T Of<T>(object target) {
			return (T)new Host(typeof(T), target).GetTransparentProxy();
		}
		public static object Unwrap(object proxy) {
			return ((Host)RemotingServices.GetRealProxy(proxy)).target;
		}
		public override IMessage Invoke(IMessage msg) {
			IMethodCallMessage call = (IMethodCallMessage)msg;
			object[] args = call.Args;
			object result = target.GetType().GetMethod(call.MethodName).Invoke(target, args);
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}
	}

	/// <summary>
	///   The DTE: its commands, its command bars and its active document; a clipboard of its own.
	/// </summary>
	public class Studio {
		/// <summary>
		/// This is a field of the host, not the Windows clipboard that Visual Studio's Cut and
		/// Paste use.
		/// </summary>
		public static string Clipboard = "";
		public Dictionary<string, Cmd> Named = new Dictionary<string, Cmd>();
		public Dictionary<string, List<string>> Bars = new Dictionary<string, List<string>> { { "Code Window", new List<string>() } };
		public Doc Document;
		public Studio(string file, string text, int first, int last) {
			Document = new Doc(file, text, first, last);
		}
		/// <summary>
		///   Loads an add-in as Visual Studio does: OnConnection with the DTE and an AddIn of the add-in's ProgID.
		/// </summary>
		public void Load(IDTExtensibility2 addIn, ext_ConnectMode connectMode) {
			Array custom = new object[0];
			string progId = ((ProgIdAttribute)Attribute.GetCustomAttribute(addIn.GetType(), typeof(ProgIdAttribute))).Value;
			addIn.OnConnection(Host.Of<_DTE>(this), connectMode, Host.Of<AddIn>(new Plugin { ProgID = progId }), ref custom);
		}
		public Commands get_Commands() { return Host.Of<Commands>(this); }
		public object get_CommandBars() { return Host.Of<_CommandBars>(this); }
		public Document get_ActiveDocument() { return Host.Of<Document>(Document); }
		public CommandBar get_Item(object name) { return Host.Of<CommandBar>(Bars[(string)name]); }
		public Command AddNamedCommand(AddIn addIn, string name, string buttonText, string tooltip, bool msoButton, int bitmap, ref object[] contextUIGUIDs, int disabledFlags) {
			Cmd cmd = new Cmd { Text = buttonText };
			Named[addIn.ProgID + "." + name] = cmd;
			return Host.Of<Command>(cmd);
		}
	}

	/// <summary>
	///   A named command; AddControl puts its button text on a command bar.
	/// </summary>
	public class Cmd {
		public string Text;
		public object AddControl(object owner, int position) {
			((List<string>)Host.Unwrap(owner)).Insert(position - 1, Text);
			return null;
		}
	}

	/// <summary>
	///   The AddIn object that the host hands to OnConnection.
	/// </summary>
	public class Plugin {
		public string ProgID { get; set; }
	}

	/// <summary>
	///   The active document, its TextDocument and its one selection, from Anchor to Active.
	/// </summary>
	public class Doc {
		public string Text;
		public string Language;
		public int Anchor, Active;
		public Doc(string file, string text, int first, int last) {
			Text = text;
			Language = Path.GetExtension(file) == ".cs" ? "CSharp" : "Plain Text";
			Anchor = LineStart(first);
			Active = Anchor + Text.Substring(Anchor, LineStart(last + 1) - Anchor).TrimEnd('\r', '\n').Length;
		}
		public int LineStart(int line) {
			int pos = 0;
			for (int n = 1; n < line; n++) {
				int next = Text.IndexOf('\n', pos);
				if (next < 0)
					return Text.Length;
				pos = next + 1;
			}
			return pos;
		}
		public string get_Language() { return Language; }
		public object get_Selection() { return Host.Of<TextSelection>(this); }
		public object Object(string modelKind) { return Host.Of<TextDocument>(this); }
		public TextPoint get_StartPoint() { return Host.Of<TextPoint>(new Point { Doc = this }); }
		public string get_Text() { return Text.Substring(Math.Min(Anchor, Active), Math.Abs(Active - Anchor)); }
		/// <summary>
		/// Gives null here, while Visual Studio hands back a collection of ranges.
		/// </summary>
		public TextRanges get_TextRanges() { return null; }
		public void Cut() {
			Studio.Clipboard = get_Text();
			Anchor = Active = Math.Min(Anchor, Active);
			Text = Text.Remove(Active, Studio.Clipboard.Length);
		}
		public void MoveToLineAndOffset(int line, int offset, bool extend) {
			Active = LineStart(line) + Math.Max(offset - 1, 0);
			if (!extend)
				Anchor = Active;
		}
		public void MoveToPoint(TextPoint point, bool extend) {
			Active = ((Point)Host.Unwrap(point)).Pos;
			if (!extend)
				Anchor = Active;
		}
		/// <summary>
		/// Does nothing here, while Visual Studio reformats the selected text.
		/// </summary>
		public void SmartFormat() {
		}
	}

	/// <summary>
	///   A TextPoint or EditPoint: a place in the document's text.
	/// </summary>
	public class Point {
		public Doc Doc;
		public int Pos;
		public EditPoint CreateEditPoint() { return Host.Of<EditPoint>(new Point { Doc = Doc, Pos = Pos }); }
		public int get_Line() { return Doc.Text.Substring(0, Pos).Split('\n').Length; }
		public bool FindPattern(string pattern, int options, ref EditPoint endPoint, ref TextRanges tags) {
			// Only the whole-word option is honoured here; other find options, such as regular
			// expressions, are ignored, unlike Visual Studio.
			pattern = Regex.Escape(pattern);
			if ((options & (int)vsFindOptions.vsFindOptionsMatchWholeWord) != 0)
				pattern = @"(?<!\w)" + pattern + @"(?!\w)";
			Match match = new Regex(pattern).Match(Doc.Text, Pos);
			if (!match.Success)
				return false;
			Pos = match.Index;
			((Point)Host.Unwrap(endPoint)).Pos = match.Index + match.Length;
			return true;
		}
		public void Insert(string text) {
			Doc.Text = Doc.Text.Insert(Pos, text);
			Pos += text.Length;
		}
		public void Paste() {
			Insert(Studio.Clipboard);
		}
	}
}
