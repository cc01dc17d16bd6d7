using System;
using System.Collections;
using System.IO;

namespace ASPNETVersionSwitcher.Classes
{
	/// <summary>
	/// The installed ASP.NET versions: each folder of %windir%\Microsoft.NET\Framework that holds
	/// the registration utility, in folder-name order.
	/// </summary>
	public class FrameworkVersions : CollectionBase
	{
		public FrameworkVersions()
		{
			string root = Environment.GetEnvironmentVariable("windir") + @"\Microsoft.NET\Framework";
			if (!Directory.Exists(root))
				return;

			string[] folders = Directory.GetDirectories(root);
			Array.Sort(folders);
			foreach (string folder in folders)
			{
				// rebuilt from the name, as GetDirectories may join it with another separator
				string name = Path.GetFileName(folder);
				string path = root + @"\" + name;
				if (File.Exists(path + @"\" + ASPNETVersionSwitcher.COMMAND_LINE_UTIL))
					this.InnerList.Add(new FrameworkVersion(name.TrimStart('v'), path));
			}
		}
	}
}
