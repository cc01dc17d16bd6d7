/*
 * Builds a Windows Forms tool that reads the local IIS metabase through DirectoryServices, shows
 * web sites and virtual directories as a tree, and runs aspnet_regiis from a chosen framework
 * folder against the selected application. ReadIISConfig clears the shared ParsedApplicationRoots
 * table and calls the recursive AddWebSite, which stores each application root's metabase path,
 * detected framework version and physical path in its node's Tag. The selection, double-click and
 * switch handlers read that Tag by index. At load, InitCommandBars must run before ReadIISConfig,
 * because selecting the first node raises AfterSelect, which writes to btnRecursive. Main returns
 * returnCode, which becomes 2 when the user accepts a restart after an update.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Diagnostics;
using System.Security.Principal;
using System.Xml;
using System.Resources;
using Reflector.UserInterface;
using Microsoft.Samples.AppUpdater;
using ASPNETVersionSwitcher.Classes;
using ASPNETVersionSwitcher.localhost;

namespace ASPNETVersionSwitcher
{
	public class ASPNETVersionSwitcher : System.Windows.Forms.Form
	{
		public const string SERVERNAME = "IIS://localhost/";
		/// <summary>
		/// Joined to FrameworkVersion.Path with a backslash to build the full path of the
		/// executable.
		/// </summary>
		public const string COMMAND_LINE_UTIL = "aspnet_regiis.exe";
		private const string CONFIGFILENAME = "ASPNETVersionSwitcher.exe.config";
		/// <summary>
		/// XPath into appSettings, read in Load; a non-empty value replaces the matching default
		/// below.
		/// </summary>
		private const string CONFIG_HOMEPAGEURL = "//configuration/appSettings/add[@key='HomepageURL']";
		private const string CONFIG_UPDATEWEBSERVICE = "//configuration/appSettings/add[@key='UpdateWebService']";
		
		private static string _homepageurl = "http://www.DaldaNia.example/NETTools.aspx";
		private static string _updatewebservice = "http://www.DaldaNia.example/AppUpdater/AppUpdaterWS.asmx";
		/// <summary>
		/// Exit code returned by Main; it stays 0 unless the update-complete handler sets it to 2.
		/// </summary>
		private static int returnCode = 0;

		/// <summary>
		/// Keys are AppRoot strings already tagged during the current scan, so each application
		/// root gets a Tag only once.
		/// </summary>
		private readonly Hashtable _parsedApplicationRoots = new Hashtable();
		private readonly FrameworkVersions _frameworkVersions = new FrameworkVersions();
		
		private System.Windows.Forms.TreeView trvWebSites;
		private System.Windows.Forms.Button btnSwitchVersion;
		private System.Windows.Forms.ListBox lstFrameworkVersions;

		/// <summary>
		/// Hosts menuBar and toolBar; both are filled in InitCommandBars.
		/// </summary>
		CommandBarManager reBar = new CommandBarManager();
		CommandBar menuBar = new CommandBar(CommandBarStyle.Menu);
		CommandBar toolBar = new CommandBar(CommandBarStyle.ToolBar);

		private Microsoft.Samples.AppUpdater.AppUpdater appUpdater;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created in InitCommandBars, not InitializeComponent, so RegisterRecursive is unusable
		/// until that has run.
		/// </summary>
		private Reflector.UserInterface.CommandBarButton btnRecursive;

		public ASPNETVersionSwitcher()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(ASPNETVersionSwitcher));
			this.trvWebSites = new System.Windows.Forms.TreeView();
			this.lstFrameworkVersions = new System.Windows.Forms.ListBox();
			this.btnSwitchVersion = new System.Windows.Forms.Button();
			this.appUpdater = new Microsoft.Samples.AppUpdater.AppUpdater(this.components);
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			((System.ComponentModel.ISupportInitialize)(this.appUpdater)).BeginInit();
			this.SuspendLayout();
			// 
			// trvWebSites
			// 
			this.trvWebSites.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)  
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.trvWebSites.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.trvWebSites.HideSelection = false;
			this.trvWebSites.ImageIndex = -1;
			this.trvWebSites.Location = new System.Drawing.Point(8, 64);
			this.trvWebSites.Name = "trvWebSites";
			this.trvWebSites.SelectedImageIndex = -1;
			this.trvWebSites.Size = new System.Drawing.Size(312, 384);
			this.trvWebSites.TabIndex = 2;
			this.trvWebSites.DoubleClick += new System.EventHandler(this.trvWebSites_DoubleClick);
			this.trvWebSites.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvWebSites_AfterSelect);
			// 
			// lstFrameworkVersions
			// 
			this.lstFrameworkVersions.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lstFrameworkVersions.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lstFrameworkVersions.Location = new System.Drawing.Point(8, 456);
			this.lstFrameworkVersions.Name = "lstFrameworkVersions";
			this.lstFrameworkVersions.Size = new System.Drawing.Size(312, 82);
			this.lstFrameworkVersions.TabIndex = 3;
			// 
			// btnSwitchVersion
			// 
			this.btnSwitchVersion.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnSwitchVersion.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSwitchVersion.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnSwitchVersion.Location = new System.Drawing.Point(48, 552);
			this.btnSwitchVersion.Name = "btnSwitchVersion";
			this.btnSwitchVersion.Size = new System.Drawing.Size(232, 32);
			this.btnSwitchVersion.TabIndex = 4;
			this.btnSwitchVersion.Text = "Switch .NET Framework version";
			this.btnSwitchVersion.Click += new System.EventHandler(this.btnSwitchVersion_Click);
			// 
			// appUpdater
			// 
			this.appUpdater.Poller.DownloadOnDetection = false;
			this.appUpdater.Poller.PollInterval = 86400;
			this.appUpdater.UpdateUrl = "";
			this.appUpdater.OnCheckForUpdate += new Microsoft.Samples.AppUpdater.AppUpdater.CheckForUpdateEventHandler(this.appUpdater_OnCheckForUpdate);
			this.appUpdater.OnUpdateDetected += new Microsoft.Samples.AppUpdater.AppUpdater.UpdateDetectedEventHandler(this.appUpdater_OnUpdateDetected);
			this.appUpdater.OnUpdateComplete += new Microsoft.Samples.AppUpdater.AppUpdater.UpdateCompleteEventHandler(this.appUpdater_OnUpdateComplete);
			// 
			// notifyIcon
			// 
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "DaldaNia\'s ASP.NET Version Switcher";
			this.notifyIcon.Visible = true;
			this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
			// 
			// ASPNETVersionSwitcher
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(328, 598);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnSwitchVersion,
																		  this.lstFrameworkVersions,
																		  this.trvWebSites});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(250, 350);
			this.Name = "ASPNETVersionSwitcher";
			this.Text = "DaldaNia\'s ASP.NET Version Switcher";
			this.Resize += new System.EventHandler(this.ASPNETVersionSwitcher_Resize);
			this.Load += new System.EventHandler(this.ASPNETVersionSwitcher_Load);
			((System.ComponentModel.ISupportInitialize)(this.appUpdater)).EndInit();
			this.ResumeLayout(false);

		}

		[STAThread]
		static int Main() 
		{
			Application.Run(new ASPNETVersionSwitcher());
			return returnCode;
		}


		#region Properties

		private Hashtable ParsedApplicationRoots
		{
			get {return this._parsedApplicationRoots;}
		}
		public FrameworkVersions FrameworkVersions
		{
			get {return this._frameworkVersions;}
		}

		/// <summary>
		/// Stored as the check state of one button object that appears in both the menu and the
		/// toolbar, so both show the same state.
		/// </summary>
		public bool RegisterRecursive
		{
			get {return btnRecursive.IsChecked;}
			set {btnRecursive.IsChecked = value;}
		}
		#endregion

		#region Parse ConfigChanges

		/// <summary>
		/// Returns how many tagged application roots lie at or below parent. Site nodes are
		/// labelled by ServerComment and directory nodes by Name. A web server's properties and
		/// children are read from its virtual-directory child instead. A node is removed if it has
		/// no tag and no tagged descendants, so branches hold only switchable applications.
		/// </summary>
		private int AddWebSite(DirectoryEntry parent, object parentNode)
		{
			int count = 0;

			foreach (DirectoryEntry entry in parent.Children)
			{
				TreeNode newNode = null;

				// node may be swapped for the server's virtual-directory child, and the disposal
				// code below compares node with entry.
				DirectoryEntry node = entry;
				if (node.SchemaClassName == "IIsWebServer")
				{
					string comment = node.Properties["ServerComment"].Value.ToString();
					newNode = new TreeNode(comment);
	
					if (parentNode is TreeView)
						((TreeView)parentNode).Nodes.Add(newNode);
					else 
						((TreeNode)parentNode).Nodes.Add(newNode);
					
					// find the virtual folder; the children not kept are disposed here
					foreach (DirectoryEntry vs in entry.Children)
						if (vs.SchemaClassName == "IIsWebVirtualDir")
						{
							// With several virtual-directory children, each earlier one is
							// disposed and only the last is kept.
							if (node != entry)
								node.Dispose();
							node = vs;
						}
						else
							vs.Dispose();
				}
				else if (node.SchemaClassName == "IIsWebVirtualDir" || node.SchemaClassName == "IIsWebDirectory")
				{
					newNode = new TreeNode(node.Name);

					if (parentNode is TreeView)
						((TreeView)parentNode).Nodes.Add(newNode);
					else 
						((TreeNode)parentNode).Nodes.Add(newNode);
				}

				if (newNode != null)
				{
					FrameworkVersion framework = null;
					// For a web server this reads AppRoot from the kept virtual directory, not
					// from the server entry.
					string applicationRoot = node.Properties["AppRoot"].Value.ToString();

					// only virtual directories have an application root
					if (!this.ParsedApplicationRoots.ContainsKey(applicationRoot) && applicationRoot != string.Empty)
					{
						// Marks the root as seen, so a later entry reporting the same AppRoot gets
						// no Tag.
						this.ParsedApplicationRoots.Add(applicationRoot, true);

						object[] scriptMaps;
						// ScriptMaps can hold a single value instead of an array, so it is wrapped
						// to always pass an array.
						if (node.Properties["ScriptMaps"].Value is object[])
							scriptMaps = (object[])node.Properties["ScriptMaps"].Value;
						else
							scriptMaps = new object[] {node.Properties["ScriptMaps"].Value};

						// Null when no .aspx mapping exists or no known framework path matches it.
						framework = GetFrameworkVersion(scriptMaps);

						// WInnt/system32/adsutil.vbs GET w3svc/1/ROOT/Path
						string physicalPath = string.Empty;
						try 
						{
							if (node.Properties.Contains("Path") && node.Properties["Path"].Value is string)
								physicalPath = node.Properties["Path"].Value.ToString();
						}
						catch {} // item path has been changed in a unsupported way

						// Highlights nodes that have a physical path, since only those open in
						// Explorer on double-click.
						if (physicalPath != string.Empty)
							newNode.ForeColor = SystemColors.HotTrack;

						// Tag layout: [0] metabase path used as the switch target, [1] current
						// framework or null, [2] physical path or empty string.
						newNode.Tag = new object[] {node.Path, framework, physicalPath};
						count++;
					}
					
					// search for web sites
					int childWebSiteCount = AddWebSite(node, newNode);
					// The recursive result counts all tagged descendants, not only direct
					// children.
					count += childWebSiteCount;
						
					// remove nodes that are neither application root nor contain web sites
					if (childWebSiteCount == 0 && newNode.Tag == null)
						newNode.Remove();

					// When a web server was found, this disposes its virtual-directory child, and the
					// server entry after it.
					node.Dispose();
					// Disposes the server entry when its virtual-directory child took its place.
					if (node != entry)
						entry.Dispose();
				}
				else
					entry.Dispose();
			}

			return count;
		}

		private void ReadIISConfig()
		{
			DirectoryEntry websites = new DirectoryEntry("IIS://localhost/w3svc");

			// Without clearing, a rescan would treat every root as already seen and tag nothing.
			this.ParsedApplicationRoots.Clear();
			this.trvWebSites.Nodes.Clear();
			AddWebSite(websites, this.trvWebSites);
			this.trvWebSites.ExpandAll();
			// Setting SelectedNode raises AfterSelect for the first node.
			if (this.trvWebSites.Nodes.Count > 0)
				this.trvWebSites.SelectedNode = this.trvWebSites.Nodes[0];

			websites.Dispose();
		}

		/// <summary>
		/// Entries are upper-cased, and the first one containing ".ASPX" is matched against each
		/// framework Path, also upper-cased. The outer break means only that first .aspx entry is
		/// checked. For example, a map naming C:\FW\V2\ASPNET_ISAPI.DLL matches a framework whose
		/// Path is c:\fw\v2, and the first match in the collection wins.
		/// </summary>
		private FrameworkVersion GetFrameworkVersion(object[] scriptMaps)
		{
			FrameworkVersion version = null;

			for (int i = 0; i < scriptMaps.Length; i++)
			{
				string scriptMap = scriptMaps[i].ToString().ToUpper();
				if (scriptMap.IndexOf(".ASPX") > -1)
				{
					// find appropriate framework version
					foreach (FrameworkVersion fw in this.FrameworkVersions)
						if (scriptMap.IndexOf(fw.Path.ToUpper()) > -1)
						{
							version = fw;
							break;
						}
					break;
				}
			}
		
			return version;
		}

		/// <summary>
		/// The list and the button are always enabled or disabled together.
		/// </summary>
		private void EnableSwitchButton(bool enable)
		{
			this.lstFrameworkVersions.Enabled = enable;
			this.btnSwitchVersion.Enabled = enable;
		}

		/// <summary>
		/// Runs the switch on a thread-pool thread so the main window stays responsive. The output
		/// window is created on this thread, and the delegate writes to its text box through
		/// Invoke.
		/// </summary>
		private void SwitchFrameworkVersion(string webPath, FrameworkVersion version)
		{
			// Created on the UI thread, so ExecuteCommand's Invoke calls marshal back to this
			// thread.
			ExecuteCommand cmd = new ExecuteCommand();
			cmd.Show();

			ExecuteCommand.SwitchFrameworkVersionDelegate switchFrameworkVersion = new ExecuteCommand.SwitchFrameworkVersionDelegate( cmd.SwitchFrameworkVersion);
			// RegisterRecursive is read here on the UI thread, so the value at click time is used.
			switchFrameworkVersion.BeginInvoke(webPath, version, RegisterRecursive, null, null);
		}
		#endregion		


		#region Init CommandBars
		private void InitCommandBars()
		{
			CommandBarMenu fileMenu = this.menuBar.Items.AddMenu("&File");
			CommandBarMenu helpMenu = this.menuBar.Items.AddMenu("&Help");

			// The same button instances are added to both bars below, so shortcuts, handlers and
			// check state are shared.
			CommandBarButton btnRefresh = new CommandBarButton(Classes.Images.Refresh, "Refresh IIS &Config", new EventHandler(this.mnuRefreshIIS_Click), Keys.F5);
			this.btnRecursive = new CommandBarButton(Classes.Images.Icons, "&Register Recursively", new EventHandler(this.mnuRecursive_Click), Keys.F4);
			CommandBarButton btnIISMgr = new CommandBarButton(Classes.Images.Tools, "Run &IIS Manager", new EventHandler(this.mnuRunIISManager_Click), Keys.F2);
			CommandBarButton btnExit = new CommandBarButton("E&xit", new EventHandler(this.mnuExit_Click));
			fileMenu.Items.Add(btnRefresh);
			fileMenu.Items.Add(this.btnRecursive);
			fileMenu.Items.Add(btnIISMgr);
			fileMenu.Items.AddSeparator();
			fileMenu.Items.Add(btnExit);

			CommandBarButton btnHomepage = new CommandBarButton(Classes.Images.Home, "&Homepage", new EventHandler(this.mnuHomepage_Click), Keys.Control|Keys.H);
			CommandBarButton btnAbout = new CommandBarButton(Classes.Images.Help, "&About ASP.NET Version Switcher", new EventHandler(this.mnuAbout_Click), Keys.F1);
			helpMenu.Items.Add(btnHomepage);
			helpMenu.Items.AddSeparator();
			helpMenu.Items.Add(btnAbout);


			this.toolBar.Items.Add(btnRefresh);
			this.toolBar.Items.Add(this.btnRecursive);
			this.toolBar.Items.Add(btnIISMgr);
			this.toolBar.Items.Add(btnAbout);

			this.reBar.CommandBars.Add(this.menuBar);
			this.reBar.CommandBars.Add(this.toolBar);
			this.Controls.Add(this.reBar);
		}
		#endregion


		#region Events
		private void ASPNETVersionSwitcher_Load(object sender, System.EventArgs e)
		{
			// load config
			XmlDocument document;
			// The config file is expected next to the executable.
			string appPath = AppDomain.CurrentDomain.BaseDirectory + CONFIGFILENAME;

			// convert '/' to '\'
			appPath = appPath.Replace('/', '\\');

			document = new XmlDocument();
			document.Load(appPath);

			string homepage = ((XmlElement)document.SelectSingleNode(CONFIG_HOMEPAGEURL)).Attributes["value"].InnerText;
			string updateservice = ((XmlElement)document.SelectSingleNode(CONFIG_UPDATEWEBSERVICE)).Attributes["value"].InnerText;
			// Empty or missing values keep the compiled-in defaults.
			if (updateservice != null && updateservice != string.Empty)
				_updatewebservice = updateservice;
			if (homepage != null && homepage != string.Empty)
				_homepageurl = homepage;

			// Must come before ReadIISConfig; see the file overview.
			InitCommandBars();
			ReadIISConfig();
			this.btnSwitchVersion.Image = Classes.Images.Edit;
			// DisplayMember and ValueMember let AfterSelect pick a version by assigning its Path
			// to SelectedValue.
			this.lstFrameworkVersions.DataSource = FrameworkVersions;
			this.lstFrameworkVersions.DisplayMember = "Label";
			this.lstFrameworkVersions.ValueMember = "Path";
			// Repeated by hand because the list had no items when ReadIISConfig's selection raised
			// AfterSelect.
			this.trvWebSites_AfterSelect(null, null);
		}

		private void trvWebSites_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// nodes without application information cannot be switched
			if (this.trvWebSites.SelectedNode == null || this.trvWebSites.SelectedNode.Tag == null)
			{
				EnableSwitchButton(false);
				return;
			}
			object[] nodeInfo = (object[])this.trvWebSites.SelectedNode.Tag;

			// valid application root with an aspx extension
			if (nodeInfo[0] != null)
			{
				// When the version is unknown, the list keeps its previous selection.
				if (nodeInfo[1] != null) 
					this.lstFrameworkVersions.SelectedValue = ((FrameworkVersion)nodeInfo[1]).Path;

				EnableSwitchButton(true);
				// Top-level site nodes default to non-recursive and nested nodes to recursive,
				// overwriting any earlier toggle on each selection.
				RegisterRecursive = this.trvWebSites.SelectedNode.Parent != null;
			}
			else
				EnableSwitchButton(false);
		}

		private void trvWebSites_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.trvWebSites.SelectedNode == null || this.trvWebSites.SelectedNode.Tag == null)
				return;
			object[] nodeInfo = (object[])this.trvWebSites.SelectedNode.Tag;

			// Empty when no string Path property was found for the node.
			string webPath = (string)nodeInfo[2];
			if (webPath != string.Empty)
				StartExplorer(webPath);
		}

		private void btnSwitchVersion_Click(object sender, System.EventArgs e)
		{
			// The button is enabled only when the selected node has a Tag, so nodeInfo is non-null
			// here.
			object[] nodeInfo = (object[])this.trvWebSites.SelectedNode.Tag;
			FrameworkVersion newVersion = (FrameworkVersion)this.lstFrameworkVersions.SelectedItem;

			SwitchFrameworkVersion((string)nodeInfo[0], newVersion);

			// update the tag
			nodeInfo[1] = newVersion;
			// The Tag is updated as soon as the command starts, before aspnet_regiis has produced
			// output.
			this.trvWebSites.SelectedNode.Tag = nodeInfo;
		}

		private void btnReloadIISConfig_Click(object sender, System.EventArgs e)
		{
			ReadIISConfig();
		}
		
		private void linkHomepage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			OpenHomepage();
		}

		private void btnRunIISMgr_Click(object sender, System.EventArgs e)
		{
			RunIISManager();
		}

		private void notifyIcon_Click(object sender, System.EventArgs e)
		{
			if (Visible)
				Hide();
			else
			{
				// Restore from minimized state
				Show();
				// Needed because the resize handler hides the form while it is minimized.
				this.WindowState = FormWindowState.Normal;
			}
		}

		private void ASPNETVersionSwitcher_Resize(object sender, System.EventArgs e)
		{
			// Hide the form when it is minimized
			if (this.WindowState == FormWindowState.Minimized)
				Hide();
		}
		#endregion


		#region CustomEvents
		public static void RunIISManager()
		{
			// Opens the IIS Manager console from the inetsrv folder under the system directory.
			ProcessStartInfo psi = new ProcessStartInfo(Environment.SystemDirectory + "\\inetsrv\\iis.msc");
			Process.Start(psi);
		}

		/// <summary><![CDATA[
		/// Opens the homepage"
		/// ]]></summary>
		public static void OpenHomepage()
		{
			ProcessStartInfo psi = new ProcessStartInfo("iexplore.exe", "-new " + _homepageurl);
			Process.Start(psi);
		}

		/// <summary><![CDATA[
		/// Opens the windows exlorer and selects the specified path
		/// ]]></summary>
		public static void StartExplorer(string path)
		{
			// "/e," opens Explorer in its folder-tree view at the given path.
			ProcessStartInfo psi = new ProcessStartInfo("explorer.exe", "/e," + path);
			Process.Start(psi);
		}

		private void mnuRefreshIIS_Click(object sender, System.EventArgs e)
		{
			ReadIISConfig();	
		}

		private void mnuRecursive_Click(object sender, System.EventArgs e)
		{
			this.RegisterRecursive = !this.RegisterRecursive;
		}

		private void mnuRunIISManager_Click(object sender, System.EventArgs e)
		{
			RunIISManager();
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void mnuHomepage_Click(object sender, System.EventArgs e)
		{
			OpenHomepage();	
		}

		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			AboutBox about = new AboutBox();
			about.ShowDialog(this);
		}
		#endregion

		#region AppUpdater
		private bool appUpdater_OnCheckForUpdate(object sender, System.EventArgs e)
		{
			bool isUpdated;
			string updateUrl;
			AppUpdaterWS service = new AppUpdaterWS();
			service.Url = _updatewebservice;

			// call to the web service to check for an update
			isUpdated = service.CheckForUpdate(this.ProductName, Microsoft.Samples.AppUpdater.AppUpdater.GetLatestInstalledVersion().ToString(), out updateUrl);
			
			if (isUpdated == true)
			{
				// set the url for the update, this is used as the default update location for the "Check Now" menu item
				appUpdater.UpdateUrl = updateUrl;
			}

			return isUpdated;			
		}

		private void appUpdater_OnUpdateDetected(object sender, System.EventArgs e)
		{
			string msg = @"An update of ASP.NET Version Switcher was detected. You can find futher information on the homepage." + Environment.NewLine 
						 + @"Do you want to download the update now?";
			// The poller is set not to download on detection, so downloading waits for this
			// confirmation.
			if (MessageBox.Show(msg, "Update Detected", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				this.appUpdater.DownloadUpdate();
		}

		private void appUpdater_OnUpdateComplete(object sender, UpdateCompleteEventArgs e)
		{
			if (e.UpdateSucceeded == true)
			{
				string msg = "The update was successfully downloaded. " + Environment.NewLine
							 + @"Do you want to restart the application using the new udpate now?";
				if (MessageBox.Show(msg, "Update Complete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Closing the main form ends Application.Run, and Main then returns 2.
					returnCode = 2;	
					this.Close();
				}
			}
			else
			{
				string msg = "An attempt to udpate this application failed.  This applicaiton will attempt to update itself the next time the app is run.";
				MessageBox.Show(msg);
			}
		}
		#endregion


	}
}
