using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.CommandBars;
using Extensibility;
using EnvDTE;
using System.Windows.Forms;

namespace FunctionsAddIn {
	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("9579A410-17C0-49D0-973C-389EAC241DAD"), ProgId("FunctionsAddIn.Connect")]
	public class Connect : Object, Extensibility.IDTExtensibility2, IDTCommandTarget {
		private EnvDTE._DTE applicationObject;
		private EnvDTE.AddIn addInInstance;

		/// <summary>
		///		Implements the constructor for the Add-in object.
		///		Place your initialization code within this method.
		/// </summary>
		public Connect() {
		}
		
		/// <summary>
		///      Implements the OnConnection method of the IDTExtensibility2 interface.
		///      Receives notification that the Add-in is being loaded.
		/// </summary>
		/// <param term='application'>
		///      Root object of the host application.
		/// </param>
		/// <param term='connectMode'>
		///      Describes how the Add-in is being loaded.
		/// </param>
		/// <param term='addInInst'>
		///      Object representing this Add-in.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref Array custom) {
			applicationObject = (EnvDTE._DTE)application;
			addInInstance = (EnvDTE.AddIn) addInInst;
			// The command and its Code Window button are created only when the host loads the
			// add-in in UI setup mode, not on ordinary loads.
			if(connectMode == Extensibility.ext_ConnectMode.ext_cm_UISetup)
			  {
				
				object []contextGUIDS = new object[] { };
				Commands cm = applicationObject.Commands;
				_CommandBars commandBars = (_CommandBars)applicationObject.CommandBars;
				try
				{
					CommandBar codeBar = commandBars["Code Window"];
					Command cr = cm.AddNamedCommand(addInInstance, "AddToNew","Add To Function", "select the lines of code for new function" ,true,1554, ref contextGUIDS,(int)
					(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported));
					// Position 1 places the button first on the Code Window command bar.
					cr.AddControl(codeBar, 1);
				}
				catch(System.Exception )
				{ }
			}
		}
		
		/// <summary>
		///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
		///     Receives notification that the Add-in is being unloaded.
		/// </summary>
		/// <param term='disconnectMode'>
		///      Describes how the Add-in is being unloaded.
		/// </param>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom) {
		}
		
		/// <summary>
		///      Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
		///      Receives notification that the collection of Add-ins has changed.
		/// </summary>
		/// <param term='custom'>
		///		Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate (ref System.Array custom){
		}
		
		/// <summary>
		///      Implements the OnStartupComplete method of the IDTExtensibility2 interface.
		///      Receives notification that the host application has completed loading.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref System.Array custom) {
		}

		/// <summary>
		///      Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
		///      Receives notification that the host application is being unloaded.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref System.Array custom) {
		}

		/// <summary>
		/// Implements the QueryStatus method of the IDTCommandTarget interface.
		/// </summary>
		/// <param name="commandName">Context Menu Command Name</param>
		/// <param name="neededText">Decides if the command's name needs to be updated</param>
		/// <param name="status">returns the status of the command supported or enabled</param>
		/// <param name="commandText">Used to update the command's text</param>
		/// <seealso class="IDTCommandTarget">IDTCommandTarget</seealso>
		public void QueryStatus(string commandName, EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText){
			//Decides whether the command name supported or enabled
			if(neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone){
				// The full command name is the ProgId "FunctionsAddIn.Connect" plus the short name
				// "AddToNew" given to AddNamedCommand. Renaming either one means changing this
				// string and the one in Exec.
				if(commandName == "FunctionsAddIn.Connect.AddToNew"){
					TextSelection selection = applicationObject.ActiveDocument.Selection as TextSelection;
					string language=applicationObject.ActiveDocument.Language;
					//Can activate the command only when some lines of code selected
					//Can activate the command only when the language is CSharp
					if(selection.Text.Length>0 && language.Equals("CSharp")){
						status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
					}else{
						status = vsCommandStatus.vsCommandStatusUnsupported;
					}
				}
			}
		}
		/// <summary>
		/// Implements the Exec method of the IDTCommandTarget interface.
		/// </summary>
		/// <seealso class="IDTCommandTarget">IDTCommandTarget</seealso>
		public void Exec(string commandName,EnvDTE.vsCommandExecOption executeOption,ref object varIn,ref object varOut,ref bool handled){
			// handled stays false for other commands or execute options, so the host can route
			// them elsewhere.
			handled=false;
			if(executeOption==vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				if(commandName == "FunctionsAddIn.Connect.AddToNew")
				{
					bool isAddNewSuccess=AddToNewFunc();
					handled=true;
					// Formatting runs only when a function was actually inserted. It acts on the
					// selection range that AddToNewFunc leaves behind.
					if(isAddNewSuccess)
					{
						TextDocument td=applicationObject.ActiveDocument.Object("TextDocument") as TextDocument;
						td.Selection.SmartFormat();
					}
				}
			}
		}

		/// <summary>
		/// Implements Add Lines To New Function Functionality
		/// </summary>
		/// <seealso class="Exec">Exec Method</seealso>
		private bool AddToNewFunc()
		{
			bool isAddNewSuccess=false;
			CreateNewFuncWindow newFuncWindow=new CreateNewFuncWindow();
			// The document is edited only after the dialog returns OK. A cancelled dialog leaves
			// the selection untouched.
			if(newFuncWindow.ShowDialog()==DialogResult.OK)
			{
				TextSelection selection = applicationObject.ActiveDocument.Selection as TextSelection; //Get Selection
				// Cut places the selected lines on the clipboard. Paste below reuses them as the
				// new function's body, which replaces whatever the clipboard held before.
				selection.Cut(); //Cut selected text
			
				TextDocument td=applicationObject.ActiveDocument.Object("TextDocument") as TextDocument;
				EditPoint entryPoint=td.StartPoint.CreateEditPoint();
				//Search for pattern "class" from the starting point
				TextRanges textRange=selection.TextRanges;
				// The search starts at the top of the document. The first "class" word that is
				// followed by a "{" receives the new function, and the break stops after one
				// insertion. If nothing matches, the method returns false.
				while(entryPoint.FindPattern("class",(int)vsFindOptions.vsFindOptionsMatchWholeWord,ref entryPoint,ref textRange))
				{
					if(entryPoint.FindPattern("{",(int)vsFindOptions.vsFindOptionsMatchWholeWord,ref entryPoint,ref textRange))
					{
						// The brace line is recorded before inserting, because later insertions
						// shift the edit point and the selection must return here afterwards.
						int line=entryPoint.Line;
						selection.MoveToLineAndOffset(line,0,true); //Move to the starting line of "{"
						entryPoint.Insert("\t" + "\r\n" + "\n"); //Insert Tab
						
						//Insert Function Comment
						entryPoint.Insert("\t\t/// <summary>" + "\n");
						entryPoint.Insert("\t\t///" + "\n");
						entryPoint.Insert("\t\t/// </summary>" + "\n");
						
						//Insert Function
						entryPoint.Insert("\t\t" + newFuncWindow.AccessType + " " + newFuncWindow.DataType + " " + newFuncWindow.FunctionName + "()");
						entryPoint.Insert("\r\n");
						entryPoint.Insert("\t\t{"); 
						entryPoint.Insert("\r\n");
						entryPoint.Insert("\t\t");
						entryPoint.Paste(); //Paste additional Lines
						entryPoint.Insert("\n");
						entryPoint.Insert("\t\t}"); //Close function

						// The selection first collapses to the end of the inserted function and is
						// then extended back to the brace line, so SmartFormat in Exec reindents
						// the whole inserted block.
						selection.MoveToPoint(entryPoint,false); //Move Selection to next activity
						selection.MoveToLineAndOffset(line,0,true); //Back to the starting line
						isAddNewSuccess=true;
						break;
					}
				}
			}
			// The dialog is disposed on both the OK and the cancel path, after its properties have
			// been read.
			newFuncWindow.Dispose(); //Dispose the Window
			return isAddNewSuccess;
		}
	}
	/// <summary>
	///     UI Form Gets the Necessary Input from the user
	/// </summary>
	public class CreateNewFuncWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textboxFunctionName;

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox DDNAccessModifier;

		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox DDNReturnType;

		private string functionName;
		private string accessType;
		private string dataType;
		private System.Windows.Forms.Button Submit;
		private System.Windows.Forms.Button Cancel;
		public string FunctionName
		{
			get {return functionName;}
		}
		public string AccessType
		{
			get {return accessType;}
		}
		public string DataType
		{
			get {return dataType;}
		}
		private System.ComponentModel.Container components = null;
		public CreateNewFuncWindow()
		{		
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// When disposing is false, the call comes from finalization and the components are not
			// touched.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textboxFunctionName = new System.Windows.Forms.TextBox();
			this.Submit = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.DDNAccessModifier = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.DDNReturnType = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(82, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Function name";
			// 
			// textboxFunctionName
			// 
			this.textboxFunctionName.Location = new System.Drawing.Point(96, 16);
			this.textboxFunctionName.Name = "textboxFunctionName";
			this.textboxFunctionName.Size = new System.Drawing.Size(121, 20);
			this.textboxFunctionName.TabIndex = 0;
			this.textboxFunctionName.Text = "";
			// 
			// Submit
			// 
			this.Submit.Location = new System.Drawing.Point(64, 96);
			this.Submit.Name = "Submit";
			this.Submit.Size = new System.Drawing.Size(48, 23);
			this.Submit.TabIndex = 3;
			this.Submit.Text = "&Create";
			this.Submit.Click += new System.EventHandler(this.Submit_Click);
			// 
			// Cancel
			// 
			this.Cancel.Location = new System.Drawing.Point(120, 96);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(56, 23);
			this.Cancel.TabIndex = 4;
			this.Cancel.Text = "C&ancel";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Access Modifier";
			// 
			// DDNAccessModifier
			// 
			this.DDNAccessModifier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DDNAccessModifier.Items.AddRange(new object[] {
				"internal",
				"private",
				"public",
				"protected",
				"static\t"});
			this.DDNAccessModifier.Location = new System.Drawing.Point(96, 40);
			this.DDNAccessModifier.Name = "DDNAccessModifier";
			this.DDNAccessModifier.Size = new System.Drawing.Size(121, 21);
			this.DDNAccessModifier.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 64);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Return Type";
			// 
			// DDNReturnType
			// 
			this.DDNReturnType.Items.AddRange(new object[] {
				"sbyte ",
				"byte",
				"char ",
				"float",
				"decimal",
				"double",
				"ushort",
				"short",
				"uint",
				"int",
				"ulong",
				"long",
				"bool",
				"string",
				"object "});
			this.DDNReturnType.Location = new System.Drawing.Point(96, 64);
			this.DDNReturnType.Name = "DDNReturnType";
			this.DDNReturnType.Size = new System.Drawing.Size(80, 21);
			this.DDNReturnType.TabIndex = 2;
			// 
			// CreateNewFuncWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(232, 126);
			this.Controls.Add(this.DDNReturnType);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.DDNAccessModifier);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.Submit);
			this.Controls.Add(this.textboxFunctionName);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateNewFuncWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create New Function";
			this.Load += new System.EventHandler(this.CreateNewFuncWindow_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Implements Submit Click Function
		/// </summary>
		/// <param name="sender">Object that Invoke this event</param>
		/// <param name="e">Event Param</param>
		private void Submit_Click(object sender, System.EventArgs e) {
			try
			{
				if(textboxFunctionName.Text.Length==0)
				{
					MessageBox.Show("Function name is mandatory");
					return;
				}
				if(DDNAccessModifier.SelectedItem==null || DDNAccessModifier.SelectedItem.ToString().Length==0)
				{
					MessageBox.Show("Please select any Access Modifier");
					return;
				}
				if(DDNReturnType.SelectedItem==null || DDNReturnType.SelectedItem.ToString().Length==0)
				{
					MessageBox.Show("Please select any Return Type");
					return;
				}
				functionName=textboxFunctionName.Text.Trim();
				// The fields are filled only after every check passes, so the properties stay null
				// unless the dialog returned OK.
				accessType=DDNAccessModifier.SelectedItem.ToString();
				dataType=DDNReturnType.SelectedItem.ToString();
				// Setting DialogResult closes the modal form. Each early return above leaves the
				// form open so the user can correct the input.
				this.DialogResult=DialogResult.OK;
			}
			catch(System.Exception)
			{}
		}
		private void Cancel_Click(object sender, System.EventArgs e) {
			this.DialogResult=DialogResult.Cancel;
		}
		private void CreateNewFuncWindow_Load(object sender, System.EventArgs e) {
			textboxFunctionName.Focus();
		}		
	}
}
