// The persistors are internal; the chart library's example and the tests use them directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ChartExample")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace DravoTec.Designer
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;

	/// <summary>
	/// Flags of a persistor: KeepOldValues leaves a value alone when the source lacks it, User marks
	/// a user's settings, FullName loads assemblies by full name, Java marks a stream written by the
	/// Java edition.
	/// </summary>
	[Flags]
	public enum PersFlags
	{
		None = 0,
		KeepOldValues = 1,
		User = 2,
		FullName = 4,
		Java = 8
	}

	/// <summary>
	/// Flags of one serialized object.
	/// </summary>
	[Flags]
	public enum ObjFlags
	{
		None = 0,
		External = 1,
		Reuse = 2,
		Collection = 4,
		NoType = 8,
		NoName = 16,
		Array = 32,
		PrefixName = 64,
		ItemType = 128,
		Reference = 256
	}

	/// <summary>
	/// Reads or writes named values; the same calls save (on a writer) and load (on a reader).
	/// </summary>
	public interface IPersistBase : IDisposable
	{
		bool Serialize(string name, ref bool value, bool defaultValue);
		bool Serialize(string name, ref int value, int defaultValue);
		bool Serialize(string name, ref short value, short defaultValue);
		bool Serialize(string name, ref double value, double defaultValue);
		bool Serialize(string name, ref float value, float defaultValue);
		bool Serialize(string name, ref string value);
		bool Serialize(string name, ref Color value);
		bool Serialize(string name, ref Point value);
		bool Serialize(string name, ref Font value);
		bool Serialize(string name, ref Image value);
		Enum Serialize(string name, Enum value, Enum defaultValue);
		object Serialize(string name, object value, string typeName, ObjFlags flags);
		PersFlags Flags { get; set; }
		int FileContents { get; set; }
		int FileVersion { get; set; }
		CultureInfo Culture { get; set; }
		EventHandler CreateObjectDelegate { get; set; }
		bool Start(object target, string name, PersFlags flags);
		bool CanSerialize(string name);
		bool OpenElement(string name);
		void CloseElement();
	}

	/// <summary>
	/// An object that saves (saving true) or loads itself through a persistor.
	/// </summary>
	public interface IPersistable
	{
		void Serialize(bool saving, IPersistBase persist);
	}

	/// <summary>
	/// A list whose items are stored by index arrays rather than by position.
	/// </summary>
	public interface IListPersist
	{
		int GetIndexes(out string[] names);
		object ItemFromIndex(int[] index);
		void EnumeratedItemToIndex(object item, out int[] index, out object value);
		void SetItem(int[] index, object item);
		void Clear();
	}

	/// <summary>
	/// The objects a stream has already read or written, by their id.
	/// </summary>
	internal sealed class ObjectRegistry
	{
		readonly Dictionary<long, object> objects = new Dictionary<long, object>();

		public void AddObject(object value, long id)
		{
			objects[id] = value;
		}

		public object GetObject(long id)
		{
			object value;
			return objects.TryGetValue(id, out value) ? value : null;
		}
	}

	/// <summary>
	/// Parses the text forms the XML persistor writes, and the Win32 window calls of the wizard.
	/// </summary>
	internal static class DateConverter
	{
		internal static bool ParseBool(string text, out bool value)
		{
			if (bool.TryParse(text, out value))
				return true;
			int number;
			bool parsed = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
			value = parsed && number != 0;
			return parsed;
		}

		/// <summary>
		/// A colour name, or "#" and eight hex digits of ARGB.
		/// </summary>
		internal static Color ParseColor(string text)
		{
			text = text.Trim();
			if (text.StartsWith("#"))
				return Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
			return Color.FromName(text);
		}

		/// <summary>
		/// The form Point.ToString gives: {X=1,Y=2}.
		/// </summary>
		internal static Point ParsePoint(string text)
		{
			string[] parts = text.Trim('{', '}', ' ').Split(',');
			return new Point(int.Parse(parts[0].Split('=')[1], CultureInfo.InvariantCulture), int.Parse(parts[1].Split('=')[1], CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// An OLE Automation date.
		/// </summary>
		internal static DateTime a(double oleDate)
		{
			return DateTime.FromOADate(oleDate);
		}

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern IntPtr GetActiveWindow();

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern bool GetWindowRect(IntPtr window, ref NativeRect rect);
	}
}
