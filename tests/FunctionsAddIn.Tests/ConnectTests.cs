/*
 * Runs the add-in's Connect against the in-memory Studio and checks what it registers, when its
 * command is enabled, and how running the command changes the document. Exec drives the command's
 * dialog without a user: it hooks Application.Idle so each queued step acts on the topmost open
 * form while the dialog's message loop runs, and Fill builds the step that completes and submits
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using FunctionsAddIn;
using VisualStudio;
using Xunit;

namespace FunctionsAddIn.Tests {
	public class ConnectTests {
		const string Source = "namespace Demo\n{\n\tpublic class Calc\n\t{\n\t\tpublic void Run()\n\t\t{\n\t\t\tint a = 1;\n\t\t\tint b = 2;\n\n\t\t}\n\t}\n}\n";
		const string Function = "\t{\t\r\n\n\t\t/// <summary>\n\t\t///\n\t\t/// </summary>\n\t\tprivate float Sum()\r\n\t\t{\r\n\t\t\t\t\tint a = 1;\n\t\t\tint b = 2;\n\t\t}";

		/// <summary>
		/// Loads the add-in into the stand-in as the start does, runs its command, and takes the steps one at each idle moment on the form on top.
		/// </summary>
		static bool Exec(Studio studio, params Action<Form>[] steps) {
			Connect connect = new Connect();
			studio.Load(connect, ext_ConnectMode.ext_cm_UISetup);
			Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
			// Idle fires while a form's message loop waits, so each step runs once the form on top
			// is ready; when the queue is empty the form is closed, which lets Exec return.
			EventHandler idle = (sender, e) => {
				if (Application.OpenForms.Count > 0)
				{
					// The last open form is taken as the one on top, such as a message box shown
					// over the dialog.
					Form top = Application.OpenForms[Application.OpenForms.Count - 1];
					if (queue.Count > 0)
						queue.Dequeue()(top);
					else
						top.Close();
				}
			};
			object varIn = null, varOut = null;
			bool handled = false;
			Application.Idle += idle;
			try
			{
				connect.Exec("FunctionsAddIn.Connect.AddToNew", vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			}
			finally
			{
				// Unhooked even when Exec throws, so the handler cannot act on forms in a later
				// test.
				Application.Idle -= idle;
			}
			return handled;
		}

		static Action<Form> Fill(string name, int access, int returnType) {
			return form => {
				form.Controls["textboxFunctionName"].Text = name;
				((ComboBox)form.Controls["DDNAccessModifier"]).SelectedIndex = access;
				((ComboBox)form.Controls["DDNReturnType"]).SelectedIndex = returnType;
				((Button)form.Controls["Submit"]).PerformClick();
			};
		}

		[Fact]
		public void LoadPutsAddToFunctionFirstOnTheCodeWindowOnlyInUISetup() {
			Studio setup = new Studio("Calc.cs", Source, 7, 8);
			// A control already on the bar shows that AddControl inserts at position 1, ahead of
			// it.
			setup.Bars["Code Window"].Add("Cut");
			setup.Load(new Connect(), ext_ConnectMode.ext_cm_UISetup);
			Assert.Equal("Add To Function", setup.Named["FunctionsAddIn.Connect.AddToNew"].Text);
			Assert.Equal(new[] { "Add To Function", "Cut" }, setup.Bars["Code Window"]);

			Studio startup = new Studio("Calc.cs", Source, 7, 8);
			startup.Load(new Connect(), ext_ConnectMode.ext_cm_Startup);
			Assert.Empty(startup.Named);
			Assert.Empty(startup.Bars["Code Window"]);
		}

		[Theory]
		[InlineData("Calc.cs", 7, 8, vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported)]
		[InlineData("Calc.cs", 9, 9, vsCommandStatus.vsCommandStatusUnsupported)]
		[InlineData("Calc.txt", 7, 8, vsCommandStatus.vsCommandStatusUnsupported)]
		public void QueryStatusEnablesTheCommandOnlyForSelectedCSharp(string file, int first, int last, vsCommandStatus expected) {
			Studio studio = new Studio(file, Source, first, last);
			Connect connect = new Connect();
			studio.Load(connect, ext_ConnectMode.ext_cm_UISetup);
			// Starting from a value that no expected result has shows that QueryStatus overwrites
			// the status.
			vsCommandStatus status = vsCommandStatus.vsCommandStatusLatched;
			object commandText = null;
			connect.QueryStatus("FunctionsAddIn.Connect.AddToNew", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
			Assert.Equal(expected, status);
		}

		[Fact]
		public void CreateMovesTheSelectedLinesIntoANewFunctionInTheFirstClass() {
			Studio studio = new Studio("Calc.cs", Source, 7, 8);
			// The name's spaces are trimmed away, giving "private float Sum()" in the expected
			// text.
			Assert.True(Exec(studio, Fill("  Sum ", 1, 3)));
			// The selected lines are cut from Run, and the new function is placed straight after
			// the class's opening brace, before the first public member.
			Assert.Equal(Source.Replace("\t\t\tint a = 1;\n\t\t\tint b = 2;", "").Replace("\t{\n\t\tpublic", Function + "\n\t\tpublic"), studio.Document.Text);
			Assert.Equal(Function, studio.Document.get_Text());
		}

		[Fact]
		public void CancelLeavesTheDocumentAsItWas() {
			Studio studio = new Studio("Calc.cs", Source, 7, 8);
			Assert.True(Exec(studio, form => ((Button)form.Controls["Cancel"]).PerformClick()));
			Assert.Equal(Source, studio.Document.Text);
		}

		[Theory]
		[InlineData("", 1, 3, "Function name is mandatory")]
		[InlineData("Sum", -1, 3, "Please select any Access Modifier")]
		[InlineData("Sum", 1, -1, "Please select any Return Type")]
		public void SubmitShowsWhatIsMissingAndKeepsTheDialogOpen(string name, int access, int returnType, string expected) {
			Studio studio = new Studio("Calc.cs", Source, 7, 8);
			string message = null;
			Form afterMessage = null;
			// Three steps: submit the incomplete dialog, read the message box's text from its
			// private field and close it, then record the form left on top.
			Exec(studio, Fill(name, access, returnType),
				form => { message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string; form.Close(); },
				form => { afterMessage = form; form.Close(); });
			Assert.Equal(expected, message);
			Assert.IsType<CreateNewFuncWindow>(afterMessage);
			Assert.Equal(Source, studio.Document.Text);
		}
	}
}
