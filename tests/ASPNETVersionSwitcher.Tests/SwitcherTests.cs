/*
 * Drives the real form through reflection against a temporary windir. It holds framework folders,
 * copies of aspnet_regiis.exe and shell scripts named explorer.exe and iexplore.exe that log each
 * start. Each test gets its form from Open, which first restores the metabase, and then reaches
 * private fields and handlers by name. It sends shortcuts through ProcessCmdKey and polls with
 * DoEvents until UI-thread work lands. Tests run one at a time because they all share the
 * environment variables, the metabase, the log and the config file beside the test assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ASPNETVersionSwitcher.Classes;
using Xunit;
using Switcher = ASPNETVersionSwitcher.ASPNETVersionSwitcher;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ASPNETVersionSwitcher.Tests
{
	/// <summary>
	/// Drives the program's own form against a stand-in Windows folder in a temp folder (windir),
	/// whose metabase is copied afresh from stubs/ for each form.
	/// </summary>
	public class SwitcherTests
	{
		/// <summary>
		/// These flags let Get and Call reach private instance members as well as the static Main.
		/// </summary>
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		/// <summary>
		/// The config's UpdateWebService points here, and RunMain starts the update service on this
		/// same prefix, so the form's check reaches it.
		/// </summary>
		const string Service = "http://localhost:8739/AppUpdater/";
		static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
		/// <summary>
		/// A GUID-named folder, so two runs never share a metabase or a log.
		/// </summary>
		static readonly string Windows = Path.Combine(Path.GetTempPath(), "switcher-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Each script appends one line per start here.
		/// </summary>
		static readonly string Log = Path.Combine(Windows, "started.log");

		/// <summary>
		/// This runs once, before any form exists. windir must be set first because
		/// FrameworkVersions reads it when it is constructed.
		/// </summary>
		static SwitcherTests()
		{
			// v3.0 lacks aspnet_regiis.exe, so it is no installed version
			foreach (string version in new[] {"v3.0", "v2.0.50727", "v1.1.4322"})
			{
				string folder = Path.Combine(Windows, "Microsoft.NET/Framework/" + version);
				Directory.CreateDirectory(folder);
				if (version != "v3.0")
					File.Copy(Path.Combine(Base, "aspnet_regiis.exe"), Path.Combine(folder, "aspnet_regiis.exe"));
			}
			Directory.CreateDirectory(Path.Combine(Windows, "system32/inetsrv"));
			// explorer and the browser log how they were started
			foreach (string program in new[] {"explorer.exe", "iexplore.exe"})
			{
				// The script logs its own name and arguments: a start of explorer.exe with "/e,X"
				// appends "explorer.exe /e,X".
				File.WriteAllText(Path.Combine(Windows, program), "#!/bin/sh\necho \"$(basename $0) $*\" >> " + Log + "\n");
				// The scripts are made executable, and the call waits until that is done, so they
				// can be started as programs.
				Process.Start("chmod", "+x " + Path.Combine(Windows, program)).WaitForExit();
			}
			Environment.SetEnvironmentVariable("windir", Windows);
			// The folder is put first on PATH (Unix ':' separator), so a start by bare name finds
			// these scripts.
			Environment.SetEnvironmentVariable("PATH", Windows + ":" + Environment.GetEnvironmentVariable("PATH"));
			WriteConfig(true);
		}

		/// <summary>
		/// HomepageURL is written empty, yet the first test expects a fixed address in the form's
		/// field. Without UpdateWebService, the form's Load is expected to throw.
		/// </summary>
		static void WriteConfig(bool withUpdateService)
		{
			// where Load looks: the test domain's base folder has no trailing separator
			File.WriteAllText(Base + "ASPNETVersionSwitcher.exe.config", "<configuration><appSettings><add key=\"HomepageURL\" value=\"\" />"
				+ (withUpdateService ? "<add key=\"UpdateWebService\" value=\"" + Service + "AppUpdaterWS.asmx\" />" : "") + "</appSettings></configuration>");
		}

		static void CopyMetaBase()
		{
			// The file is overwritten from the build folder, which undoes any version switch an
			// earlier test saved.
			File.Copy(Path.Combine(Base, "MetaBase.xml"), Path.Combine(Windows, "system32/inetsrv/MetaBase.xml"), true);
		}

		static Switcher Open()
		{
			CopyMetaBase();
			Switcher form = new Switcher();
			form.Show();
			// Mono raises Load from the message queue
			Application.DoEvents();
			return form;
		}

		static object Get(object target, string name)
		{
			return target.GetType().GetField(name, All).GetValue(target);
		}

		static object Call(object target, string name, params object[] args)
		{
			// A method that throws reaches the caller wrapped in TargetInvocationException, and
			// the Start test relies on that.
			return target.GetType().GetMethod(name, All).Invoke(target, args);
		}

		static void Press(Switcher form, Keys keys)
		{
			// a key press in the tree, as WM_KEYDOWN
			Call(form, "ProcessCmdKey", Message.Create(((Control)Get(form, "trvWebSites")).Handle, 0x100, (IntPtr)keys, IntPtr.Zero), keys);
		}

		static ToolStrip Bar(Switcher form, bool menu)
		{
			// MenuStrip derives from ToolStrip, so OfType alone would match both. Comparing "is
			// MenuStrip" with menu picks exactly one bar.
			return ((Control)Get(form, "reBar")).Controls.OfType<ToolStrip>().Single(bar => bar is MenuStrip == menu);
		}

		/// <summary>
		/// The path gives child indexes from the top: (0, 0, 0) is the first site, then its first
		/// child, then that child's first child. An empty path gives null.
		/// </summary>
		static TreeNode Node(Switcher form, params int[] path)
		{
			TreeNodeCollection nodes = ((TreeView)Get(form, "trvWebSites")).Nodes;
			TreeNode node = null;
			foreach (int index in path)
			{
				node = nodes[index];
				nodes = node.Nodes;
			}
			return node;
		}

		static string Version(TreeNode node)
		{
			// Each tagged node holds object[]: the entry path at 0, the FrameworkVersion at 1
			// (null when none), the physical folder at 2.
			FrameworkVersion version = (FrameworkVersion)((object[])node.Tag)[1];
			return version == null ? null : version.Label;
		}

		static void WaitFor(Func<bool> done)
		{
			// Polls up to 300 times at 100 ms, about 30 seconds, pumping messages in between. The
			// final assert makes a timeout fail the test instead of hanging it.
			for (int i = 0; i < 300 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}
			Assert.True(done());
		}

		/// <summary>Runs action, answering each dialog it opens with result; returns their captions.</summary>
		static List<string> Answering(DialogResult result, Action action)
		{
			List<string> captions = new List<string>();
			using (Timer timer = new Timer())
			{
				timer.Interval = 200;
				// A Windows Forms timer ticks on the UI thread even while the action's modal loop
				// runs. Setting DialogResult closes the dialog, and the None filter keeps a
				// closing dialog from being counted twice.
				timer.Tick += delegate
				{
					foreach (Form dialog in Application.OpenForms.OfType<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToList())
					{
						captions.Add(dialog.Text);
						dialog.DialogResult = result;
					}
				};
				timer.Start();
				action();
			}
			return captions;
		}

		[Fact]
		public void Start_ReadsConfigBuildsBarsAndBindsVersions()
		{
			using (Switcher form = Open())
			{
				Assert.Equal("http://www.DaldaNia.example/NETTools.aspx", Get(form, "_homepageurl"));
				Assert.Equal(Service + "AppUpdaterWS.asmx", Get(form, "_updatewebservice"));
				ToolStripMenuItem[] menus = Bar(form, true).Items.Cast<ToolStripMenuItem>().ToArray();
				Assert.Equal(new[] {"&File", "&Help"}, menus.Select(menu => menu.Text));
				// These counts include any separators in each menu.
				Assert.Equal(new[] {5, 3}, menus.Select(menu => menu.DropDownItems.Count));
				Assert.Equal(4, Bar(form, false).Items.Count);
				// v3.0 is absent, and the versions come in folder-name order with the leading 'v'
				// trimmed.
				Assert.Equal(new[] {"1.1.4322", "2.0.50727"}, form.FrameworkVersions.Cast<FrameworkVersion>().Select(version => version.Label));
				Assert.Equal(2, ((TreeView)Get(form, "trvWebSites")).Nodes.Count);
				Assert.NotNull(form.Icon);
			}
			WriteConfig(false);
			try
			{
				using (Switcher form = new Switcher())
					Assert.Throws<TargetInvocationException>(() => Call(form, "ASPNETVersionSwitcher_Load", null, EventArgs.Empty));
			}
			finally
			{
				// The config is restored even if the assert fails, because later tests need the
				// update service entry.
				WriteConfig(true);
			}
		}

		[Fact]
		public void ListSites_TagsApplicationRootsAndRemovesTheRest()
		{
			using (Switcher form = Open())
			{
				TreeNode site = Node(form, 0), shop = Node(form, 0, 0), admin = Node(form, 0, 0, 0), intranet = Node(form, 1);
				Assert.Equal(new[] {"Default Web Site", "Shop", "Admin", "Intranet"}, new[] {site.Text, shop.Text, admin.Text, intranet.Text});
				// images only inherits the root's AppRoot
				Assert.Single(site.Nodes);
				Assert.Equal(new object[] {"IIS://localhost/W3SVC/1/ROOT", @"C:\Inetpub\wwwroot"}, new[] {((object[])site.Tag)[0], ((object[])site.Tag)[2]});
				Assert.Equal(new[] {"1.1.4322", "2.0.50727", "2.0.50727", null}, new[] {Version(site), Version(shop), Version(admin), Version(intranet)});
				Assert.Equal(SystemColors.HotTrack, shop.ForeColor);
				Assert.NotEqual(SystemColors.HotTrack, admin.ForeColor);

				// The paths are built with backslashes, as script maps write them. In the first
				// call, the ".asp" line is skipped and the first ".aspx" line gives 2.0.50727,
				// although a later one names 1.1.4322.
				string v1 = Windows + @"\Microsoft.NET\Framework\v1.1.4322\aspnet_isapi.dll", v2 = v1.Replace("v1.1.4322", "v2.0.50727");
				Assert.Equal("2.0.50727", ((FrameworkVersion)Call(form, "GetFrameworkVersion", (object)new object[] {".asp," + v1, ".aspx," + v2, ".aspx," + v1})).Label);
				// only the first .aspx mapping counts
				Assert.Null(Call(form, "GetFrameworkVersion", (object)new object[] {@".aspx,C:\v9\aspnet_isapi.dll", ".aspx," + v1}));
			}
		}

		[Fact]
		public void SelectNode_SelectsVersionAndEnablesSwitch()
		{
			using (Switcher form = Open())
			{
				TreeView tree = (TreeView)Get(form, "trvWebSites");
				ListBox list = (ListBox)Get(form, "lstFrameworkVersions");
				tree.SelectedNode = Node(form, 0, 0);
				Assert.Equal("2.0.50727", ((FrameworkVersion)list.SelectedItem).Label);
				Assert.True(list.Enabled && ((Button)Get(form, "btnSwitchVersion")).Enabled && form.RegisterRecursive);
				tree.SelectedNode = Node(form, 0);
				Assert.Equal("1.1.4322", ((FrameworkVersion)list.SelectedItem).Label);
				Assert.False(form.RegisterRecursive);
				// A node with no Tag disables both the list and the button.
				tree.SelectedNode = tree.Nodes.Add("untagged");
				Assert.False(list.Enabled || ((Button)Get(form, "btnSwitchVersion")).Enabled);
			}
		}

		/// <summary>
		/// Selects Shop, sets the flag and picks a list index (0 gives 1.1.4322, 1 gives
		/// 2.0.50727), then clicks. It waits in the single ExecuteCommand window until
		/// aspnet_regiis prints "Registered". Disposing that window lets the next call find exactly
		/// one.
		/// </summary>
		static string Switch(Switcher form, int version, bool recursive)
		{
			((TreeView)Get(form, "trvWebSites")).SelectedNode = Node(form, 0, 0);
			form.RegisterRecursive = recursive;
			((ListBox)Get(form, "lstFrameworkVersions")).SelectedIndex = version;
			((Button)Get(form, "btnSwitchVersion")).PerformClick();
			using (ExecuteCommand window = Application.OpenForms.OfType<ExecuteCommand>().Single())
			{
				TextBox output = (TextBox)Get(window, "txtOutput");
				WaitFor(() => output.Text.Contains("Registered"));
				return output.Text;
			}
		}

		[Fact]
		public void SwitchVersion_RunsRegiisAndRefreshShowsTheNewMapping()
		{
			// the output window is written from the UI thread only
			Control.CheckForIllegalCrossThreadCalls = true;
			using (Switcher form = Open())
			{
				// A recursive switch rewrites Shop and Admin, which sets its own ScriptMaps. F5
				// then rebuilds the tree from the saved metabase.
				Assert.Contains("aspnet_regiis.exe -s \"W3SVC/1/ROOT/Shop\"", Switch(form, 0, true));
				Press(form, Keys.F5);
				Assert.Equal(new[] {"1.1.4322", "1.1.4322"}, new[] {Version(Node(form, 0, 0)), Version(Node(form, 0, 0, 0))});

				Assert.Contains("aspnet_regiis.exe -sn \"W3SVC/1/ROOT/Shop\"", Switch(form, 1, false));
				// Before any refresh, only the switched node shows the new version.
				Assert.Equal("2.0.50727", Version(Node(form, 0, 0)));
				Press(form, Keys.F5);
				// -sn touches Shop alone, so Admin keeps the 1.1.4322 from the first switch.
				Assert.Equal(new[] {"2.0.50727", "1.1.4322"}, new[] {Version(Node(form, 0, 0)), Version(Node(form, 0, 0, 0))});
			}
			Control.CheckForIllegalCrossThreadCalls = false;
		}

		[Fact]
		public void RegisterRecursively_ShortcutAndToolbarToggleTheCheck()
		{
			using (Switcher form = Open())
			{
				// Both are items of one CommandBarButton, so setting IsChecked updates them
				// together.
				ToolStripButton button = (ToolStripButton)Bar(form, false).Items[1];
				ToolStripMenuItem item = (ToolStripMenuItem)((ToolStripMenuItem)Bar(form, true).Items[0]).DropDownItems[1];
				Press(form, Keys.F4);
				Assert.True(form.RegisterRecursive && button.Checked && item.Checked);
				button.PerformClick();
				Assert.False(form.RegisterRecursive || button.Checked || item.Checked);
			}
		}

		[Fact]
		public void DoubleClickAndHomepage_StartExplorerAndBrowser()
		{
			using (Switcher form = Open())
			{
				// Deleting the log first means only this test's starts are counted.
				File.Delete(Log);
				// Admin has no physical path
				((TreeView)Get(form, "trvWebSites")).SelectedNode = Node(form, 0, 0, 0);
				Call(form, "trvWebSites_DoubleClick", null, EventArgs.Empty);
				((TreeView)Get(form, "trvWebSites")).SelectedNode = Node(form, 0);
				// Admin's double-click starts nothing, so the log should hold exactly two lines:
				// explorer for the root and the browser for Ctrl+H.
				Call(form, "trvWebSites_DoubleClick", null, EventArgs.Empty);
				Press(form, Keys.Control | Keys.H);
				// The two scripts run as separate processes and may finish in either order, hence
				// the sorting below.
				WaitFor(() => File.Exists(Log) && File.ReadAllLines(Log).Length == 2);
				// Mono reads a backslash in a started program's arguments as an escape
				Assert.Equal(new[] {"explorer.exe /e,C:Inetpubwwwroot", "iexplore.exe -new http://www.DaldaNia.example/NETTools.aspx"}, File.ReadAllLines(Log).OrderBy(line => line));
			}
		}

		[Fact]
		public void About_F1OpensTheAboutBox()
		{
			using (Switcher form = Open())
				Assert.Equal(new[] {"About ASP.NET Version Switcher"}, Answering(DialogResult.OK, () => Press(form, Keys.F1)));
		}

		[Fact]
		public void Tray_TheIconHidesAndShowsAndMinimizingHides()
		{
			using (Switcher form = Open())
			{
				// The first click hides the form and the second shows it again. The show is
				// awaited because it completes through the message queue.
				Call(form, "notifyIcon_Click", null, EventArgs.Empty);
				Assert.False(form.Visible);
				Call(form, "notifyIcon_Click", null, EventArgs.Empty);
				WaitFor(() => form.Visible && form.WindowState == FormWindowState.Normal);
				// minimizing needs the window manager that the test command starts
				form.WindowState = FormWindowState.Minimized;
				WaitFor(() => !form.Visible);
			}
		}

		[Fact]
		public void Cmd_ReturnsBothStreamsAndEndsAtTheTimeout()
		{
			// Run merges both streams into one string.
			string output = Cmd.Run("/bin/sh", "-c \"echo out; echo err >&2\"", 10, false);
			Assert.Contains("out", output);
			Assert.Contains("err", output);
			Stopwatch watch = Stopwatch.StartNew();
			Assert.Contains("Ended after 1 seconds", Cmd.Run("/bin/sleep", "10", 1, false));
			// Finishing well under the 10-second sleep shows that Run killed the process rather
			// than waiting for it.
			Assert.True(watch.Elapsed.TotalSeconds < 5);
		}

		static int RunMain(string latest, List<string> asked)
		{
			// The service offers version latest and serves files from the build folder, where
			// ASPNETVersionSwitcher.exe lies.
			ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(Base, "UpdateService.exe"), Service + " " + latest + " \"" + Base + "\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			using (Process service = Process.Start(psi))
			{
				// The service prints its first line after listener.Start, so reading it means the
				// service is listening before Main runs.
				service.StandardOutput.ReadLine();
				try
				{
					int code = 0;
					// Main runs its own message loop on this thread. Answering answers Yes to each
					// dialog, and the lambda captures Main's exit code.
					asked.AddRange(Answering(DialogResult.Yes, () => code = (int)typeof(Switcher).GetMethod("Main", All).Invoke(null, null)));
					return code;
				}
				finally
				{
					// Kill runs whatever Main does, so no service outlives the run.
					service.Kill();
				}
			}
		}

		[Fact]
		public void UpdateCheck_AsksForANewerVersionAndRestartReturnsTwo()
		{
			// Main builds the form itself, bypassing Open, so the metabase is restored here.
			CopyMetaBase();
			List<string> asked = new List<string>();
			// the same version: nothing is asked, and File > Exit ends Main with 0
			Timer exit = new Timer();
			exit.Interval = 3000;
			exit.Tick += delegate
			{
				// The timer is disposed on its first tick so it fires only once. It then clicks
				// item 4 of the File menu three seconds into Main's loop.
				exit.Dispose();
				((ToolStripMenuItem)Bar(Application.OpenForms.OfType<Switcher>().Single(), true).Items[0]).DropDownItems[4].PerformClick();
			};
			exit.Start();
			// The service answers false because the given version is not lower than 1.0.0.0.
			Assert.Equal(0, RunMain("1.0.0.0", asked));
			Assert.Empty(asked);

			Assert.Equal(2, RunMain("2.0.0.0", asked));
			Assert.Equal(new[] {"Update Detected", "Update Complete"}, asked);
			Assert.True(File.Exists(Path.Combine(Base, "2.0.0.0/ASPNETVersionSwitcher.exe")));
		}
	}
}
