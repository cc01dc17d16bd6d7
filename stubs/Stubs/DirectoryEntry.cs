// Stand-in for IIS's ADSI provider (IIS://localhost/...), which Mono's System.DirectoryServices
// lacks: the members that ASPNETVersionSwitcher calls, reading the metabase as IIS 6 keeps it,
// %windir%\system32\inetsrv\MetaBase.xml. One element per key: its name is the key's class, its
// Location the key's path, its other attributes the properties, a multi-valued one a line a value.
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace System.DirectoryServices
{
	/// <summary>Reads and finds keys in the metabase file; aspnet_regiis's stand-in shares it.</summary>
	public static class IISMetaBase
	{
		public static string FileName
		{
			get { return Path.Combine(Environment.GetEnvironmentVariable("windir"), "system32/inetsrv/MetaBase.xml"); }
		}

		public static XmlDocument Load()
		{
			XmlDocument document = new XmlDocument();
			document.Load(FileName);
			return document;
		}

		public static XmlElement Find(XmlDocument document, string location)
		{
			foreach (XmlElement key in document.SelectNodes("//*[@Location]"))
				if (string.Equals(key.GetAttribute("Location"), location, StringComparison.OrdinalIgnoreCase))
					return key;
			return null;
		}

		/// <summary>A property of the key; AppRoot and ScriptMaps come from the nearest key above that sets them.</summary>
		public static string Read(XmlElement key, string name)
		{
			string location = key.GetAttribute("Location");
			while (true)
			{
				XmlElement found = Find(key.OwnerDocument, location);
				if (found != null && found.HasAttribute(name))
					return found.GetAttribute(name);
				if ((name != "AppRoot" && name != "ScriptMaps") || location.LastIndexOf('/') <= 0)
					return null;
				location = location.Substring(0, location.LastIndexOf('/'));
			}
		}
	}

	public class DirectoryEntry : IDisposable
	{
		private const string Server = "IIS://localhost/";
		private readonly XmlElement key;

		/// <summary>Opens the key /LM/&lt;path&gt; from the metabase as it is now.</summary>
		public DirectoryEntry(string path) : this(Find(path))
		{
		}

		private DirectoryEntry(XmlElement key)
		{
			this.key = key;
		}

		private static XmlElement Find(string path)
		{
			if (!path.StartsWith(Server, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Not an IIS path: " + path);
			string location = "/LM/" + path.Substring(Server.Length);
			XmlElement key = IISMetaBase.Find(IISMetaBase.Load(), location);
			if (key == null)
				throw new ArgumentException("No metabase key " + location);
			return key;
		}

		private string Location
		{
			get { return this.key.GetAttribute("Location"); }
		}

		public string Name
		{
			get { return this.Location.Substring(this.Location.LastIndexOf('/') + 1); }
		}

		public string Path
		{
			get { return Server + this.Location.Substring("/LM/".Length); }
		}

		public string SchemaClassName
		{
			get { return this.key.LocalName; }
		}

		/// <summary>The keys one level below, in file order.</summary>
		public ICollection Children
		{
			get
			{
				ArrayList children = new ArrayList();
				string prefix = this.Location + "/";
				foreach (XmlElement child in this.key.OwnerDocument.SelectNodes("//*[@Location]"))
				{
					string location = child.GetAttribute("Location");
					if (location.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && location.IndexOf('/', prefix.Length) < 0)
						children.Add(new DirectoryEntry(child));
				}
				return children;
			}
		}

		public PropertyCollection Properties
		{
			get { return new PropertyCollection(this.key); }
		}

		public void Dispose()
		{
		}
	}

	public class PropertyCollection
	{
		private readonly XmlElement key;

		internal PropertyCollection(XmlElement key)
		{
			this.key = key;
		}

		public PropertyValueCollection this[string name]
		{
			get { return new PropertyValueCollection(IISMetaBase.Read(this.key, name)); }
		}

		public bool Contains(string name)
		{
			return IISMetaBase.Read(this.key, name) != null;
		}
	}

	public class PropertyValueCollection
	{
		private readonly object value;

		/// <summary>Several lines give object[], one line the plain value, unset null.</summary>
		internal PropertyValueCollection(string text)
		{
			if (text == null)
				return;
			ArrayList values = new ArrayList();
			foreach (string line in Environment.ExpandEnvironmentVariables(text).Split('\n'))
				if (line.Trim().Length > 0)
					values.Add(line.Trim());
			this.value = values.Count == 1 ? values[0] : values.ToArray();
		}

		public object Value
		{
			get { return this.value; }
		}
	}
}
