// Stand-in for the Reflector.UserInterface command bar library, which no registry serves: the
// members that ASPNETVersionSwitcher calls, drawn with MenuStrip and ToolStrip.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Reflector.UserInterface
{
	public enum CommandBarStyle { Menu, ToolBar }

	/// <summary>Docks at the top of the form and stacks its bars in the order they are added.</summary>
	public class CommandBarManager : Control
	{
		private readonly CommandBarCollection commandBars;

		public CommandBarManager()
		{
			this.Dock = DockStyle.Top;
			this.commandBars = new CommandBarCollection(this);
		}

		public CommandBarCollection CommandBars
		{
			get { return this.commandBars; }
		}
	}

	public class CommandBarCollection
	{
		private readonly CommandBarManager manager;

		internal CommandBarCollection(CommandBarManager manager)
		{
			this.manager = manager;
		}

		public void Add(CommandBar bar)
		{
			bar.Strip.Dock = DockStyle.Top;
			this.manager.Controls.Add(bar.Strip);
			// docked last, so it lies below the bars added before it
			bar.Strip.BringToFront();
			this.manager.Height += bar.Strip.Height;
		}
	}

	public class CommandBar
	{
		internal readonly ToolStrip Strip;
		private readonly CommandBarItemCollection items;

		public CommandBar(CommandBarStyle style)
		{
			this.Strip = style == CommandBarStyle.Menu ? new MenuStrip() : new ToolStrip();
			this.items = new CommandBarItemCollection(this.Strip.Items, style == CommandBarStyle.ToolBar);
		}

		public CommandBarItemCollection Items
		{
			get { return this.items; }
		}
	}

	public class CommandBarMenu
	{
		internal readonly ToolStripMenuItem MenuItem;
		private readonly CommandBarItemCollection items;

		internal CommandBarMenu(string text)
		{
			this.MenuItem = new ToolStripMenuItem(text);
			this.items = new CommandBarItemCollection(this.MenuItem.DropDownItems, false);
		}

		public CommandBarItemCollection Items
		{
			get { return this.items; }
		}
	}

	public class CommandBarItemCollection
	{
		private readonly ToolStripItemCollection target;
		private readonly bool toolBar;

		internal CommandBarItemCollection(ToolStripItemCollection target, bool toolBar)
		{
			this.target = target;
			this.toolBar = toolBar;
		}

		public CommandBarMenu AddMenu(string text)
		{
			CommandBarMenu menu = new CommandBarMenu(text);
			this.target.Add(menu.MenuItem);
			return menu;
		}

		public void Add(CommandBarButton button)
		{
			this.target.Add(button.CreateItem(this.toolBar));
		}

		public void AddSeparator()
		{
			this.target.Add(new ToolStripSeparator());
		}
	}

	/// <summary>
	/// One command that may stand in a menu and on a toolbar at once; its shortcut belongs to the
	/// menu item, so a key press calls the handler once.
	/// </summary>
	public class CommandBarButton
	{
		private readonly Image image;
		private readonly string text;
		private readonly EventHandler click;
		private readonly Keys shortcut;
		private readonly ArrayList items = new ArrayList();
		private bool isChecked;

		public CommandBarButton(Image image, string text, EventHandler click, Keys shortcut)
		{
			this.image = image;
			this.text = text;
			this.click = click;
			this.shortcut = shortcut;
		}

		public CommandBarButton(string text, EventHandler click) : this(null, text, click, Keys.None)
		{
		}

		public bool IsChecked
		{
			get { return this.isChecked; }
			set
			{
				this.isChecked = value;
				foreach (ToolStripItem item in this.items)
				{
					if (item is ToolStripButton)
						((ToolStripButton)item).Checked = value;
					else
						((ToolStripMenuItem)item).Checked = value;
				}
			}
		}

		internal ToolStripItem CreateItem(bool toolBar)
		{
			ToolStripItem item;
			if (toolBar)
			{
				ToolStripButton button = new ToolStripButton(null, this.image, this.click);
				button.DisplayStyle = ToolStripItemDisplayStyle.Image;
				button.ToolTipText = this.text.Replace("&", string.Empty);
				button.Checked = this.isChecked;
				item = button;
			}
			else
			{
				ToolStripMenuItem menuItem = new ToolStripMenuItem(this.text, this.image, this.click);
				// Mono's constructor that takes the shortcut drops it
				menuItem.ShortcutKeys = this.shortcut;
				menuItem.Checked = this.isChecked;
				item = menuItem;
			}
			this.items.Add(item);
			return item;
		}
	}
}
