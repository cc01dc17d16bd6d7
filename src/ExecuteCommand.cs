using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ASPNETVersionSwitcher.Classes;
using System.Resources;

namespace ASPNETVersionSwitcher
{
	/// <summary>
	/// Output window for one run of the registration utility. It is shown before the work starts
	/// and filled in when the run ends.
	/// </summary>
	public class ExecuteCommand : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtOutput;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExecuteCommand()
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
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(ExecuteCommand));
			this.txtOutput = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtOutput
			// 
			this.txtOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtOutput.Location = new System.Drawing.Point(10, 13);
			this.txtOutput.Multiline = true;
			this.txtOutput.Name = "txtOutput";
			this.txtOutput.ReadOnly = true;
			this.txtOutput.Size = new System.Drawing.Size(356, 164);
			this.txtOutput.TabIndex = 0;
			this.txtOutput.Text = "";
			// 
			// ExecuteCommand
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 190);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.txtOutput});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ExecuteCommand";
			this.Text = "ExecuteCommand";
			this.ResumeLayout(false);

		}
		#endregion

		public delegate void SwitchFrameworkVersionDelegate(string webPath, FrameworkVersion version, bool registerRecursive);

		public void SwitchFrameworkVersion(string webPath, FrameworkVersion version, bool registerRecursive)
		{
			// previously relative paths where used but in an IIS script factory environment 'Path' does not work

			string executable = string.Empty;
			string arguments = string.Empty;

			// try to execute the iis management tool
			executable = version.Path;
			executable += @"\" + ASPNETVersionSwitcher.COMMAND_LINE_UTIL;
			
			// "-s" registers the path and its subdirectories; "-sn" registers only the given path.
			if (registerRecursive)
				arguments = "-s ";
			else
				arguments = "-sn ";
			// remove the iis path and use the full web path
			arguments +=  "\"" + webPath.Replace(ASPNETVersionSwitcher.SERVERNAME, string.Empty) + "\"";
			// This runs on a worker thread, so the text box is written through Invoke on the
			// thread that created it.
			this.Invoke(new MethodInvoker(delegate
			{
				this.txtOutput.Text = "Starting: " + executable + " " + arguments + Environment.NewLine + Environment.NewLine;
				// Refresh paints the start line before the run blocks, up to the 120 passed to
				// Cmd.Run.
				this.txtOutput.Refresh();
			}));
			string output = Cmd.Run(executable, arguments, 120, false);
			this.Invoke(new MethodInvoker(delegate { this.txtOutput.Text = this.txtOutput.Text + output; }));
		}
	}
}
