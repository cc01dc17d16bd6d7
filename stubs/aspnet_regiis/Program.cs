// Stand-in for ASP.NET's aspnet_regiis.exe, of which each installed version keeps a copy in
// %windir%\Microsoft.NET\Framework\<version folder>. "-s W3SVC/..." points the ASP.NET script maps
// of the key, and of every key below that sets its own, at this copy's version in
// %windir%\system32\inetsrv\MetaBase.xml; "-sn W3SVC/..." does it on the key alone.
using System;
using System.Collections;
using System.DirectoryServices;
using System.IO;
using System.Reflection;
using System.Xml;

class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 2 || (args[0] != "-s" && args[0] != "-sn"))
		{
			Console.WriteLine("Error: usage is aspnet_regiis.exe -s|-sn W3SVC/<path>");
			return 1;
		}
		// under MONO_IOMAP a start through a backslash path leaves them in Location
		string folder = Path.GetFileName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.Replace('\\', '/')));
		string dll = @"%windir%\Microsoft.NET\Framework\" + folder + @"\aspnet_isapi.dll";
		XmlDocument document = IISMetaBase.Load();
		string location = "/LM/" + args[1];
		XmlElement key = IISMetaBase.Find(document, location);
		if (key == null)
		{
			Console.WriteLine("Error: the metabase has no key " + location);
			return 1;
		}
		Register(key, IISMetaBase.Read(key, "ScriptMaps"), dll);
		if (args[0] == "-s")
			foreach (XmlElement below in document.SelectNodes("//*[@ScriptMaps]"))
				if (below.GetAttribute("Location").StartsWith(location + "/", StringComparison.OrdinalIgnoreCase))
					Register(below, below.GetAttribute("ScriptMaps"), dll);
		document.Save(IISMetaBase.FileName);
		return 0;
	}

	/// <summary>Sets the key's ScriptMaps to the given ones with every ASP.NET mapping on dll.</summary>
	static void Register(XmlElement key, string scriptMaps, string dll)
	{
		ArrayList maps = new ArrayList();
		bool hasAspx = false;
		foreach (string line in (scriptMaps ?? string.Empty).Split('\n'))
		{
			string[] fields = line.Trim().Split(',');
			if (fields.Length < 2)
				continue;
			if (fields[1].EndsWith("aspnet_isapi.dll", StringComparison.OrdinalIgnoreCase))
				fields[1] = dll;
			hasAspx |= fields[0].ToLower() == ".aspx";
			maps.Add(string.Join(",", fields));
		}
		if (!hasAspx)
			maps.Add(".aspx," + dll + ",1,GET,HEAD,POST,DEBUG");
		key.SetAttribute("ScriptMaps", string.Join("\n", (string[])maps.ToArray(typeof(string))));
		Console.WriteLine("Registered " + key.GetAttribute("Location") + " with " + dll);
	}
}
