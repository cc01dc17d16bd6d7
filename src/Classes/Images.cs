using System;
using System.Drawing;

namespace ASPNETVersionSwitcher.Classes
{
	/// <summary>
	/// Images of the menu and toolbar buttons and the switch button. The art is missing: each is a
	/// blank 16x16 placeholder.
	/// </summary>
	public class Images
	{
		public static readonly Image Refresh = new Bitmap(16, 16);
		public static readonly Image Icons = new Bitmap(16, 16);
		public static readonly Image Tools = new Bitmap(16, 16);
		public static readonly Image Edit = new Bitmap(16, 16);
		public static readonly Image Home = new Bitmap(16, 16);
		public static readonly Image Help = new Bitmap(16, 16);
	}
}
