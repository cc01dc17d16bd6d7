/*
 * A fixed-size dialog that shows the product name with the running application's ProductVersion.
 * Its link calls the switcher class's static OpenHomepage, and its OK button, which is also the
 * accept button, closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ASPNETVersionSwitcher
{
	/// <summary>
	/// Shows the product name and version with a link to the homepage.
	/// </summary>
	public class AboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.LinkLabel linkHomepage;
		private System.Windows.Forms.Button btnOK;

		public AboutBox()
		{
			InitializeComponent();
			this.lblProduct.Text = "ASP.NET Version Switcher" + Environment.NewLine + "Version " + Application.ProductVersion;
		}

		private void InitializeComponent()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.linkHomepage = new System.Windows.Forms.LinkLabel();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.Location = new System.Drawing.Point(16, 16);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(248, 32);
			this.lblProduct.TabIndex = 0;
			// 
			// linkHomepage
			// 
			this.linkHomepage.Location = new System.Drawing.Point(16, 56);
			this.linkHomepage.Name = "linkHomepage";
			this.linkHomepage.Size = new System.Drawing.Size(248, 16);
			this.linkHomepage.TabIndex = 1;
			this.linkHomepage.TabStop = true;
			this.linkHomepage.Text = "Homepage";
			this.linkHomepage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkHomepage_LinkClicked);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(96, 88);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(88, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// AboutBox
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(280, 126);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnOK,
																		  this.linkHomepage,
																		  this.lblProduct});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About ASP.NET Version Switcher";
			this.ResumeLayout(false);
		}

		private void linkHomepage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			ASPNETVersionSwitcher.OpenHomepage();
		}
	}
}
