// A stand-in for Visual Studio: the start that loads the add-in as Visual Studio would and runs its command.
using System;
using System.IO;
using EnvDTE;
using Extensibility;
using FunctionsAddIn;

namespace VisualStudio {
	public class Program {
		/// <summary>
		///   VisualStudio.exe FILE FIRST LAST: opens FILE, selects lines FIRST to LAST, loads the add-in and runs "Add To Function".
		/// </summary>
		public static void Main(string[] args) {
			Studio studio = new Studio(args[0], File.ReadAllText(args[0]), int.Parse(args[1]), int.Parse(args[2]));
			Connect connect = new Connect();
			studio.Load(connect, ext_ConnectMode.ext_cm_UISetup);
			Console.WriteLine("Code Window: " + string.Join(", ", studio.Bars["Code Window"]));
			vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
			object commandText = null, varIn = null, varOut = null;
			connect.QueryStatus("FunctionsAddIn.Connect.AddToNew", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
			bool enabled = (status & vsCommandStatus.vsCommandStatusEnabled) != 0, handled = false;
			Console.WriteLine("Status: " + status + (enabled ? " (enabled)" : ""));
			if (enabled)
				connect.Exec("FunctionsAddIn.Connect.AddToNew", vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			Console.Write(studio.Document.Text);
		}
	}
}
