using System;

namespace ASPNETVersionSwitcher.Classes
{
	/// <summary>
	/// One installed ASP.NET version: Label is what the version list shows, Path the version's
	/// folder, written as script maps write it.
	/// </summary>
	public class FrameworkVersion
	{
		private readonly string _label;
		private readonly string _path;

		public FrameworkVersion(string label, string path)
		{
			this._label = label;
			this._path = path;
		}

		public string Label
		{
			get {return this._label;}
		}
		public string Path
		{
			get {return this._path;}
		}
	}
}
