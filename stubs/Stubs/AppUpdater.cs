// Stand-in for the Microsoft.Samples.AppUpdater updater component, which no registry serves: the
// members that ASPNETVersionSwitcher calls. It polls through OnCheckForUpdate and downloads the
// program's own file from UpdateUrl into a folder named after the new version.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Microsoft.Samples.AppUpdater
{
	public class ServerPoller
	{
		public bool DownloadOnDetection { get; set; }

		/// <summary>Seconds between two checks.</summary>
		public int PollInterval { get; set; }
	}

	public class UpdateCompleteEventArgs : EventArgs
	{
		private readonly bool updateSucceeded;

		public UpdateCompleteEventArgs(bool updateSucceeded)
		{
			this.updateSucceeded = updateSucceeded;
		}

		public bool UpdateSucceeded
		{
			get { return this.updateSucceeded; }
		}
	}

	public class AppUpdater : Component, ISupportInitialize
	{
		public delegate bool CheckForUpdateEventHandler(object sender, EventArgs e);
		public delegate void UpdateDetectedEventHandler(object sender, EventArgs e);
		public delegate void UpdateCompleteEventHandler(object sender, UpdateCompleteEventArgs e);

		public event CheckForUpdateEventHandler OnCheckForUpdate;
		public event UpdateDetectedEventHandler OnUpdateDetected;
		public event UpdateCompleteEventHandler OnUpdateComplete;

		private readonly ServerPoller poller = new ServerPoller();
		private readonly Timer timer = new Timer();
		private readonly Assembly program;

		/// <summary>The program is the assembly that creates the updater.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AppUpdater(IContainer container)
		{
			container.Add(this);
			this.program = Assembly.GetCallingAssembly();
			this.timer.Tick += new EventHandler(this.Poll);
		}

		public ServerPoller Poller
		{
			get { return this.poller; }
		}

		public string UpdateUrl { get; set; }

		public void BeginInit()
		{
		}

		/// <summary>Starts polling: the first check a second after the message loop starts.</summary>
		public void EndInit()
		{
			this.timer.Interval = 1000;
			this.timer.Start();
		}

		private void Poll(object sender, EventArgs e)
		{
			this.timer.Interval = this.poller.PollInterval * 1000;
			bool found = false;
			try
			{
				found = this.OnCheckForUpdate != null && this.OnCheckForUpdate(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Update check failed: " + ex.Message);
			}
			if (!found)
				return;
			if (this.poller.DownloadOnDetection)
				this.DownloadUpdate();
			else if (this.OnUpdateDetected != null)
				this.OnUpdateDetected(this, EventArgs.Empty);
		}

		public void DownloadUpdate()
		{
			bool succeeded = true;
			try
			{
				string file = Path.GetFileName(this.program.Location);
				string url = this.UpdateUrl.TrimEnd('/');
				string folder = Path.Combine(Path.GetDirectoryName(this.program.Location), url.Substring(url.LastIndexOf('/') + 1));
				Directory.CreateDirectory(folder);
				using (WebClient client = new WebClient())
					client.DownloadFile(url + "/" + file, Path.Combine(folder, file));
			}
			catch (Exception ex)
			{
				Console.WriteLine("Update download failed: " + ex.Message);
				succeeded = false;
			}
			if (this.OnUpdateComplete != null)
				this.OnUpdateComplete(this, new UpdateCompleteEventArgs(succeeded));
		}

		/// <summary>The version of the running program, the assembly that asks.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Version GetLatestInstalledVersion()
		{
			return Assembly.GetCallingAssembly().GetName().Version;
		}
	}
}
