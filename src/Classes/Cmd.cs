using System;
using System.Diagnostics;
using System.Text;

namespace ASPNETVersionSwitcher.Classes
{
	/// <summary>
	/// Runs a command-line program without a shell and collects what it writes.
	/// </summary>
	public class Cmd
	{
		/// <summary>
		/// Returns what the program wrote to standard output and standard error. A program still
		/// running after timeout seconds is ended. showWindow gives it a console window of its own.
		/// </summary>
		public static string Run(string fileName, string arguments, int timeout, bool showWindow)
		{
			ProcessStartInfo psi = new ProcessStartInfo(fileName, arguments);
			psi.UseShellExecute = false;
			psi.CreateNoWindow = !showWindow;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;

			StringBuilder output = new StringBuilder();
			DataReceivedEventHandler append = delegate(object sender, DataReceivedEventArgs e)
			{
				if (e.Data != null)
					lock (output)
						output.Append(e.Data + Environment.NewLine);
			};
			Process process = Process.Start(psi);
			process.OutputDataReceived += append;
			process.ErrorDataReceived += append;
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();

			if (process.WaitForExit(timeout * 1000))
				// waits for the last lines to be read
				process.WaitForExit();
			else
			{
				process.Kill();
				lock (output)
					output.Append("Ended after " + timeout + " seconds without finishing." + Environment.NewLine);
			}
			lock (output)
				return output.ToString();
		}
	}
}
