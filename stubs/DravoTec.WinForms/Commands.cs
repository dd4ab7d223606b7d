// Stand-in for the DravoTec chart core: its command system (commands, their collection, menus) and
// the toolbar object. There is no toolbar UI here; a command menu is a plain context menu.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public enum CommandStyles { None = 0, CheckBox = 1 }
	public enum CommandEventNotify { Execute = 0, Measure = 1 }
	public enum BarEvent { None = 0, Update = 2 }

	public class CommandsEventArgs : EventArgs
	{
		public int nID;
		public int nID2;
		public CommandEventNotify nNotify;
		public Size size;

		public CommandsEventArgs(int id, int id2, CommandEventNotify notify)
		{
			nID = id;
			nID2 = id2;
			nNotify = notify;
		}
	}

	public class DrawItemCmdEventArgs : EventArgs
	{
		public int Index { get; set; }
		public int SubIndex { get; set; }
		public Graphics Graphics { get; set; }
		public Rectangle Bounds { get; set; }
		public DrawItemState State { get; set; }
	}

	public class MeasureItemCmdEventArgs : EventArgs
	{
		public int Index { get; set; }
		public int ItemWidth { get; set; }
	}

	public delegate void CommandEventHandler(object sender, CommandsEventArgs e);
	public delegate void DrawItemCmdEventHandler(object sender, DrawItemCmdEventArgs e);
	public delegate void MeasureItemCmdEventHandler(object sender, MeasureItemCmdEventArgs e);

	/// <summary>The IDs of a command's sub-items (a drop-down or sub-menu), and the selected one.</summary>
	public class SubCommandCollection
	{
		readonly List<int> ids = new List<int>();
		public int SelectedIndex { get; set; }
		public int Count { get { return ids.Count; } }
		public int this[int index] { get { return ids[index]; } }
		public void Add(int id) { ids.Add(id); }
		public int IndexOf(int id) { return ids.IndexOf(id); }
		public void RemoveAt(int index) { ids.RemoveAt(index); }
	}

	public class Command
	{
		readonly SubCommandCollection subCommands = new SubCommandCollection();

		public Command(int id)
		{
			ID = id;
			Enabled = true;
			ImageIndex = -1;
		}

		public int ID { get; private set; }
		public string Text { get; set; }
		public CommandStyles Style { get; set; }
		public int ImageIndex { get; set; }
		public bool Checked { get; set; }
		public bool Enabled { get; set; }
		public SubCommandCollection SubCommands { get { return subCommands; } }
	}

	public interface ICommandCollection
	{
		int ReserveCommands(int count);
		event CommandEventHandler CommandEvent;
		event DrawItemCmdEventHandler DrawItem;
		event MeasureItemCmdEventHandler MeasureItem;
		bool IgnoreDirty { get; set; }
		bool Interactive { get; set; }
		bool DelayedInit(bool force);
		void Init(ResourceSet resources, int imageSize, int first, int last, int reserved, ILinkHost host);
		void OnCommandChange(object sender, int id, int id2, int notify, int index);
		void ShowCommandMenu(object sender, int menuId, object window, Point point, object context, int flags, object extra);
	}

	/// <summary>
	/// Commands by ID. Init makes one command per ID of its range, with the text stored under the ID
	/// in hex ("6501") in the resources; a menu lists the IDs stored under "Menu" + its number.
	/// </summary>
	public class CommandCollection : ICommandCollection, IDisposable, IEnumerable
	{
		const int FirstReserved = 0x7000;
		readonly SortedDictionary<int, Command> commands = new SortedDictionary<int, Command>();
		ResourceSet resources;
		int nextReserved = FirstReserved;
		CommandEventHandler commandEvent;
		DrawItemCmdEventHandler drawItem;
		MeasureItemCmdEventHandler measureItem;

		public int Count { get { return commands.Count; } }

		public Command Add(Command command)
		{
			commands[command.ID] = command;
			return command;
		}

		public Command this[int id]
		{
			get
			{
				Command command;
				if (!commands.TryGetValue(id, out command))
					throw new ArgumentOutOfRangeException("id", id, "No such command");
				return command;
			}
		}

		public bool Contains(int id) { return commands.ContainsKey(id); }

		/// <summary>Runs a command: its handlers get an Execute notification with the sub-item index.</summary>
		public void Execute(int id, int subIndex)
		{
			if (commandEvent != null)
				commandEvent(this, new CommandsEventArgs(id, subIndex, CommandEventNotify.Execute));
		}

		public IEnumerator GetEnumerator() { return commands.Values.GetEnumerator(); }

		public void Dispose()
		{
			if (resources != null)
				resources.Dispose();
			resources = null;
			commands.Clear();
		}

		int ICommandCollection.ReserveCommands(int count)
		{
			int first = nextReserved;
			nextReserved += count;
			return first;
		}

		event CommandEventHandler ICommandCollection.CommandEvent { add { commandEvent += value; } remove { commandEvent -= value; } }
		event DrawItemCmdEventHandler ICommandCollection.DrawItem { add { drawItem += value; } remove { drawItem -= value; } }
		event MeasureItemCmdEventHandler ICommandCollection.MeasureItem { add { measureItem += value; } remove { measureItem -= value; } }

		public bool IgnoreDirty { get; set; }
		public bool Interactive { get; set; }

		bool ICommandCollection.DelayedInit(bool force) { return false; }

		void ICommandCollection.Init(ResourceSet resources, int imageSize, int first, int last, int reserved, ILinkHost host)
		{
			this.resources = resources;
			for (int id = first; id <= last; id++)
				if (!commands.ContainsKey(id))
					Add(new Command(id)).Text = resources.GetString(id.ToString("X4", CultureInfo.InvariantCulture));
		}

		void ICommandCollection.OnCommandChange(object sender, int id, int id2, int notify, int index)
		{
		}

		void ICommandCollection.ShowCommandMenu(object sender, int menuId, object window, Point point, object context, int flags, object extra)
		{
			string list = resources == null ? null : resources.GetString("Menu" + menuId.ToString(CultureInfo.InvariantCulture));
			if (list == null)
				return;
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (string item in list.Split(','))
			{
				if (item == "-")
				{
					menu.Items.Add(new ToolStripSeparator());
					continue;
				}
				Command command = this[int.Parse(item, NumberStyles.HexNumber, CultureInfo.InvariantCulture)];
				ToolStripMenuItem menuItem = new ToolStripMenuItem(command.Text);
				menuItem.Enabled = command.Enabled;
				menuItem.Checked = command.Checked;
				int id = command.ID;
				menuItem.Click += delegate { Execute(id, 0); };
				menu.Items.Add(menuItem);
			}
			menu.Show((Control)window, point);
		}
	}

	public interface IToolBar
	{
		bool HasItems { get; }
		CommandCollection Commands { get; set; }
		void Init(int[] commandIds);
	}

	public interface IDockableBar
	{
		void BarEvent(BarEvent barEvent, object data);
	}

	/// <summary>A toolbar: the command IDs it shows (-1 is a separator), where it docks, and whether it shows.</summary>
	public class ToolBar : IToolBar, IDockableBar
	{
		int[] items = new int[0];
		bool visible;

		public event EventHandler VisibleChanged;

		public DockArea Dock { get; set; }
		public CommandCollection Commands { get; set; }
		public int[] Items { get { return items; } }

		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible == value)
					return;
				visible = value;
				if (VisibleChanged != null)
					VisibleChanged(this, EventArgs.Empty);
			}
		}

		bool IToolBar.HasItems { get { return items.Length > 0; } }

		void IToolBar.Init(int[] commandIds) { items = (int[])commandIds.Clone(); }

		void IDockableBar.BarEvent(BarEvent barEvent, object data) { }
	}
}
