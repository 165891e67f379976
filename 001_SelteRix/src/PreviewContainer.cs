using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using System;

namespace SelteRix
{
	/// <summary>
	/// Summary description for PreviewControl.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PreviewContainer : UserControl
	{

		#region private components

		private System.ComponentModel.IContainer components;
		
		#endregion

		#region private properties

		private MatrixWorkspacePreview _Workspace;
		
		#endregion

		#region public methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{

			if (disposing && (components != null))
				components.Dispose();

			// Also reached when the parent form or a Control reference disposes this container.
			if (disposing)
				_Workspace.Dispose();
			
			base.Dispose(disposing);
		
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// WorkspacePreviewContainer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.DoubleBuffered = true;
			this.Name = "PreviewContainer";
			this.Size = new System.Drawing.Size(458, 328);
			this.Resize += new System.EventHandler(this.WorkspacePreviewContainer_Resize);
			this.ResumeLayout(false);

		}

		#endregion
		
		public MatrixWorkspacePreview Workspace
		{
			get	{ return _Workspace; }
		}

		public PreviewContainer()
		{

			_Workspace = new MatrixWorkspacePreview(this);

			InitializeComponent();

		}

		public PreviewContainer(MatrixWorkspacePreview workspace)
		{

			_Workspace = workspace;
			
			InitializeComponent();
		
		}

		public void Run()
		{

			_Workspace.Resize(this.Size);
			_Workspace.Run();

		}
		
		public void Dispose()
		{

			_Workspace.Dispose();
			base.Dispose();

		}

		#endregion

		#region private methods
		
		private void WorkspacePreviewContainer_Resize(object sender, System.EventArgs e)
		{
		
			_Workspace.Resize(this.Size);
			
		}

		[ComRegisterFunction()]
		public static void RegisterClass(string key)
		{

			// Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
			StringBuilder sb = new StringBuilder(key);
			sb.Replace(@"HKEY_CLASSES_ROOT\", "");
    
			// Open the CLSID\{guid} key for write access
			RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
    
			// And create the 'Control' key - this allows it to show up in the ActiveX control container 
			RegistryKey ctrl = k.CreateSubKey("Control");
			ctrl.Close();

			// Next create the CodeBase entry - needed if not string named and GACced.
			RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);
			inprocServer32.SetValue("CodeBase", System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
			inprocServer32.Close();
    
			// Finally close the main key
			k.Close();

		}

		[ComUnregisterFunction()]
		public static void UnregisterClass(string key)
		{

			// Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
			StringBuilder sb = new StringBuilder(key);
			sb.Replace(@"HKEY_CLASSES_ROOT\", "");
    
			// Open HKCR\CLSID\{guid} for write access
			RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
    
			// Delete the 'Control' key, but don't throw an exception if it does not exist
			k.DeleteSubKey("Control", false);

			// Next open up InprocServer32
			RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);
     
			// And delete the CodeBase value, again not throwing if missing 
			inprocServer32.DeleteValue("CodeBase", false);
			inprocServer32.Close();
    
			// Finally close the main key
			k.Close();

		}

		#endregion
	}
}
