/*
 * Reads back an object graph written in a binary layout, turning each IPersistBase Serialize call
 * into a read that ignores the name and default arguments. Start must run first: it checks the
 * signature and records the target assembly and namespace plus the source names later used to map
 * type records. Objects, fonts, types and assemblies carry 64-bit ids, and the registry maps ids
 * already read to their instances so a repeated id yields the same object. ReadObject branches on
 * a kind byte to colors, points, arrays, list items or IPersistable bodies, while ReadValue reads
 * primitives by TypeCode and recurses into ReadObject or Serialize for objects. Defining TRACE
 * keeps the Trace.WriteLine calls for unresolved types compiled in.
 */
#define TRACE

using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace DravoTec.Designer
{
	/// <summary>
	/// Reads persisted objects from a binary stream.
	/// </summary>
	internal sealed class BinaryPersister : PersistBase2, IPersistBase
	{
		/// <summary>
		/// Every read advances this reader, so calls must come in exactly the order the data was
		/// written.
		/// </summary>
		private BinaryReader reader;
		/// <summary>
		/// Holds objects, fonts, types and assemblies by stream id; id 0 is never looked up, so it
		/// never resolves to a registered entry.
		/// </summary>
		private ObjectRegistry registry;

		/// <summary>
		/// An assembly name read from a type record that equals this, or is empty, resolves to
		/// targetAssembly instead of being loaded.
		/// </summary>
		private string sourceAssemblyName;
		/// <summary>
		/// Used as the prefix for bare type names, and substituted for sourceNamespace in
		/// namespaces of types found in the target assembly.
		/// </summary>
		private string targetNamespace;

		private string sourceNamespace;
		private Assembly targetAssembly;
		/// <summary>
		/// Set by Start when the low byte of the version is 1; it sends assembly-qualified type
		/// lookups through SelectType.
		/// </summary>
		private bool isJava;

		public BinaryPersister(Stream stream)
		{
			reader = new BinaryReader(stream);
			registry = new ObjectRegistry();
		}

		/// <summary>
		/// Each overload reads exactly the binary form of its value and returns true; the name and
		/// defaultValue arguments are not used.
		/// </summary>
		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			value = reader.ReadBoolean();
			return true;
		}
		bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			value = reader.ReadInt32();
			return true;
		}
		bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			value = reader.ReadInt16();
			return true;
		}
		bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			value = reader.ReadDouble();
			return true;
		}
		bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
			value = reader.ReadSingle();
			return true;
		}
		/// <summary>
		/// A marker byte separates null (0) from a length-prefixed string, so null and an empty
		/// string read back differently.
		/// </summary>
		public bool Serialize(string name, ref string value)
		{
			if (reader.ReadByte() != 0)
			{
				value = reader.ReadString();
			}
			else
			{
				value = null;
			}
			return true;
		}
		bool IPersistBase.Serialize(string name, ref Color value)
		{
			// Goes through ReadObject with id 0, so colors are never registered; the stream must
			// hold kind 1 and value kind 1 for ReadColor to run.
			value = (Color) ReadObject(value, "A", ObjFlags.None, 0L);
			return true;
		}
		bool IPersistBase.Serialize(string name, ref Point value)
		{
			value.X = reader.ReadInt32();
			value.Y = reader.ReadInt32();
			return true;
		}
		bool IPersistBase.Serialize(string name, ref Image value)
		{
			// Layout is an Int32 byte count followed by the encoded image; a count of 0 leaves
			// value null after any earlier image has been disposed.
			int length = reader.ReadInt32();
			if (value != null)
			{
				value.Dispose();
				value = null;
			}
			if (length != 0)
			{
				byte[] data = new byte[length];
				reader.Read(data, 0, length);
				MemoryStream stream = new MemoryStream(data);
				// GDI+ needs an image's source stream to stay open for the image's lifetime, so
				// the MemoryStream is not disposed here.
				value = System.Drawing.Image.FromStream(stream);
			}
			return true;
		}
		/// <summary>
		/// Fonts are shared by id: a registered id returns the cached font and false, meaning no
		/// font data follows. A new font reads a family count, the names, a size and a FontStyle,
		/// uses only the first family name, and is registered under its id. Id 0 leaves value null
		/// and returns false.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Font value)
		{
			bool isNew;
			long id;
			object existing = ReadReference(out isNew, out id);
			if (!isNew)
			{
				value = (Font) existing;
				return false;
			}
			int count = 0;
			float size = 8f;
			FontStyle style = FontStyle.Regular;
			((IPersistBase)this).Serialize(name, ref count, 1);
			string[] familyNames = new string[count];
			for (int index = 0; index < count; index++)
			{
				string familyName = null;
				Serialize(name, ref familyName);
				familyNames[index] = familyName;
			}
			((IPersistBase)this).Serialize(name, ref size, 8f);
			style = (FontStyle) ReadEnum(name, style, FontStyle.Regular);
			value = new Font(familyNames[0], size, style, GraphicsUnit.Point);
			registry.AddObject(value, id);
			return true;
		}
		public Enum ReadEnum(string name, Enum value, Enum defaultValue)
		{
			ulong number;
			// The value supplies only the enum type: an int-backed enum such as FontStyle reads 4
			// bytes, any other underlying type reads 8.
			if (Enum.GetUnderlyingType(value.GetType()) == typeof(int))
			{
				number = reader.ReadUInt32();
			}
			else
			{
				number = reader.ReadUInt64();
			}
			return (Enum) Enum.ToObject(value.GetType(), number);
		}
		Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
		{
			return ReadEnum(name, value, defaultValue);
		}
		/// <summary>
		/// Reads the reference header first: id 0 gives null and a known id gives the shared
		/// instance, neither reading more. An unknown id reads the body and registers it under that
		/// id. A non-null typeName adds NoType.
		/// </summary>
		public object Serialize(string name, object value, string typeName, ObjFlags objFlags)
		{
			bool isNew;
			long id;
			object existing = ReadReference(out isNew, out id);
			if (!isNew) { return existing; }
			if (typeName != null) { objFlags |= ObjFlags.NoType; }
			return ReadObject(value, typeName, objFlags, id);
		}
		/// <summary>
		/// Header layout: the signature's characters, a UInt16 version, an Int32 that is skipped,
		/// then source assembly name and namespace. On mismatch it returns false with none of the
		/// fields set.
		/// </summary>
		public bool Start(object owner, string signature, PersFlags persFlags)
		{
			int length = signature.Length;
			char[] chars = reader.ReadChars(length);
			for (int index = 0; index < length; index++)
			{
				if (chars[index] != signature[index])
				{
					return false;
				}
			}
			targetAssembly = owner.GetType().Assembly;
			targetNamespace = owner.GetType().Namespace;
			ushort version = reader.ReadUInt16();
			reader.ReadInt32();
			// Only the low byte counts: a version of 0x0201 has low byte 1 and turns on Java mode
			// and PersFlags.Java.
			if ((version & 0xFF) != 1) { isJava = false; } else { flags |= PersFlags.Java; isJava = true; }
			sourceAssemblyName = reader.ReadString();
			sourceNamespace = reader.ReadString();
			return true;
		}
		public void Dispose()
		{
		}
		public bool CanSerialize(string name)
		{
			return false;
		}
		/// <summary>
		/// Three outcomes: id 0 gives null with isNew false; an unknown id gives null with isNew
		/// true, and the caller must read the body and register it under id; a known id gives the
		/// stored instance.
		/// </summary>
		private object ReadReference(out bool isNew, out long id)
		{
			id = reader.ReadInt64();
			if (id == 0L)
			{
				isNew = false;
				return null;
			}
			object existing = registry.GetObject(id);
			if (existing == null)
			{
				isNew = true;
				return null;
			}
			isNew = false;
			return existing;
		}
		/// <summary>
		/// A type record starts with an Int64 id (0 returns null with nothing more read) and a bool
		/// saying whether an assembly part follows; that bool is consumed even when the id is
		/// already known.
		/// </summary>
		private Type ReadType(object value, string typeName, out bool isNew, out long id)
		{
			isNew = true;
			id = reader.ReadInt64();
			if (id == 0L)
			{
				return null;
			}
			Type type = (Type) registry.GetObject(id);
			bool hasAssembly = reader.ReadBoolean();
			if (type != null)
			{
				isNew = false;
				return type;
			}
			if (!hasAssembly)
			{
				// With no assembly part the type comes from the existing value, or is looked up as
				// targetNamespace + "." + typeName in the target assembly.
				if (value == null)
				{
					type = targetAssembly.GetType(targetNamespace + "." + typeName);
					if (type == null)
					{
						Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Serializing: Type is null {0}.{1}", targetNamespace, typeName));
					}
				}
				else
				{
					type = value.GetType();
				}
			}
			else
			{
				// Assemblies share the registry by id, and their name string is read only the
				// first time an assembly id appears.
				long assemblyId = reader.ReadInt64();
				Assembly assembly = (Assembly) registry.GetObject(assemblyId);
				if (assembly == null)
				{
					string assemblyName = reader.ReadString();
					if (assemblyName.Length == 0 || assemblyName == sourceAssemblyName)
					{
						assembly = targetAssembly;
					}
					else
					{
						assembly = TypeSerializationHelper.LoadAssembly(assemblyName, (flags & PersFlags.FullName) != 0);
					}
					registry.AddObject(assembly, assemblyId);
				}
				string namespaceName = reader.ReadString();
				string shortName = reader.ReadString();
				if ((object) assembly != (object) targetAssembly)
				{
					namespaceName = TypeSerializationHelper.Identity(namespaceName);
				}
				else
				{
					// For example, with sourceNamespace "Src" and targetNamespace "Dst",
					// "Src.Shapes." becomes "Dst.Shapes.", and with shortName "Circle" the full
					// name is "Dst.Shapes.Circle".
					namespaceName = namespaceName.Replace(sourceNamespace, targetNamespace);
				}
				if (isJava)
				{
					type = TypeSerializationHelper.SelectType(type, value, assembly, shortName, namespaceName);
				}
				else
				{
					string fullName = namespaceName + shortName;
					type = assembly.GetType(fullName);
					// When the direct lookup fails and there is no existing value, every type of
					// the assembly is scanned for a matching FullName; otherwise the existing
					// value's type is used.
					if (type == null)
					{
						if (value == null)
						{
							Type[] types = assembly.GetTypes();
							for (int index = 0; index < types.Length; index++)
							{
								if (types[index].FullName == fullName)
								{
									type = types[index];
									break;
								}
							}
						}
						else
						{
							type = value.GetType();
						}
					}
				}
				if (type == null)
				{
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Serializing: Type is null {0}{1}", namespaceName, shortName));
				}
			}
			// Only resolved types are registered under the id.
			if (type != null)
			{
				registry.AddObject(type, id);
			}
			isNew = true;
			return type;
		}
		private Type ReadType()
		{
			bool isNew;
			long id;
			return ReadType(null, null, out isNew, out id);
		}
		/// <summary>
		/// Layout: an Int16 TypeCode for the items, then items each preceded by a nonzero byte,
		/// ended by a 0 byte. IListPersist targets get an index array per item; other targets are
		/// appended with TryAdd or, under KeepOldValues, matched by position through an Item[int]
		/// indexer.
		/// </summary>
		private void ReadListItems(object target, ObjFlags objFlags)
		{
			bool keepOldValues = (flags & PersFlags.KeepOldValues) != 0;
			PropertyInfo itemProperty = null;
			TypeCode typeCode = (TypeCode) reader.ReadInt16();
			ObjFlags itemFlags = (objFlags & ObjFlags.External) != 0 ? ObjFlags.External : ObjFlags.None;
			IListPersist list = target as IListPersist;
			if (list == null)
			{
				if (keepOldValues)
				{
					if (target != null)
					{
						itemProperty = target.GetType().GetProperty("Item", new Type[] { typeof(int) });
					}
				}
				else
				{
					TypeSerializationHelper.TryClear(target);
				}
			}
			else
			{
				int[] firstIndex;
				object firstItem;
				// Passing null asks for the first item's index; the list is cleared (without
				// KeepOldValues) before a null first index makes it be handled as a plain
				// collection.
				list.EnumeratedItemToIndex(null, out firstIndex, out firstItem);
				if (!keepOldValues)
				{
					list.Clear();
				}
				if (firstIndex == null)
				{
					list = null;
				}
			}

			int position = 0;
			while (reader.ReadByte() != 0)
			{
				object oldValue = null;
				int[] itemIndex = null;
				bool readItem = true;
				// Any exception while reading the index or the old value is swallowed, leaving
				// oldValue null so the item is read fresh.
				try
				{
					if (list != null)
					{
						itemIndex = (int[]) Serialize(null, null, null, ObjFlags.Array);
						if (itemIndex != null)
						{
							if (keepOldValues)
							{
								oldValue = list.ItemFromIndex(itemIndex);
							}
						}
						else
						{
							// A null index means this entry carries no item value, so nothing is
							// read or stored for it.
							readItem = false;
						}
					}
					else if (keepOldValues && itemProperty != null)
					{
						oldValue = itemProperty.GetValue(target, new object[] { position });
					}
				}
				catch
				{
				}
				if (readItem)
				{
					object item = ReadValue(oldValue, null, typeCode, false, itemFlags);
					// Under KeepOldValues an existing old value is updated in place by ReadValue
					// and is not stored again.
					if (!keepOldValues || oldValue == null)
					{
						if (list == null)
						{
							TypeSerializationHelper.TryAdd(target, item);
						}
						else
						{
							list.SetItem(itemIndex, item);
						}
					}
				}
				position++;
			}
		}
		/// <summary>
		/// Layout: a bool for element type info (Int16 TypeCode, plus a type record when it is
		/// Object), a skipped Int32, an Int32 length, then elements. Int32 and Double arrays read
		/// raw values; others read each element with its own type code.
		/// </summary>
		private object ReadArray(Array existing, ObjFlags objFlags)
		{
			ObjFlags itemFlags = (objFlags & ObjFlags.External) != 0 ? ObjFlags.External : ObjFlags.None;
			Type elementType;
			TypeCode elementCode;
			if (reader.ReadBoolean())
			{
				elementCode = (TypeCode) reader.ReadInt16();
				if (elementCode != TypeCode.Object)
				{
					elementType = GetSystemType(elementCode);
				}
				else
				{
					elementType = ReadType();
					elementCode = Type.GetTypeCode(elementType);
				}
			}
			else
			{
				elementType = null;
				elementCode = TypeCode.Object;
			}
			reader.ReadInt32();
			int length = reader.ReadInt32();
			Array array = existing;
			// The existing array is kept only with the Reuse flag and an equal length; otherwise a
			// new array of the read length is made.
			if ((objFlags & ObjFlags.Reuse) == 0 || length != existing.Length)
			{
				array = Array.CreateInstance(elementType, length);
			}
			if (elementCode == TypeCode.Int32)
			{
				int[] ints = (int[]) array;
				for (int index = 0; index < length; index++)
				{
					ints[index] = reader.ReadInt32();
				}
			}
			else if (elementCode == TypeCode.Double)
			{
				double[] doubles = (double[]) array;
				for (int index = 0; index < length; index++)
				{
					doubles[index] = reader.ReadDouble();
				}
			}
			else
			{
				for (int index = 0; index < length; index++)
				{
					object oldValue = null;
					if ((flags & PersFlags.KeepOldValues) != 0 && existing != null && index < existing.Length)
					{
						oldValue = existing.GetValue(index);
					}
					array.SetValue(ReadValue(oldValue, null, TypeCode.Empty, true, itemFlags), index);
				}
			}
			return array;
		}

		private Color ReadColor()
		{
			// Code -2 is Color.Empty, -1 is followed by alpha, red, green and blue bytes, and any
			// other value is a KnownColor number; alpha 0 gives Color.Transparent whatever the
			// other bytes are.
			short code = reader.ReadInt16();
			switch (code)
			{
				case -2:
					return Color.Empty;
				case -1:
					byte alpha = reader.ReadByte();
					byte red = reader.ReadByte();
					byte green = reader.ReadByte();
					byte blue = reader.ReadByte();
					if (alpha == 0)
					{
						return Color.Transparent;
					}
					return Color.FromArgb(alpha, red, green, blue);
				default:
					return Color.FromKnownColor((KnownColor)(int)code);
			}
		}

		private Point ReadPoint()
		{
			int X,Y;
			X = reader.ReadInt32();
			Y = reader.ReadInt32();
			return new Point(X,Y);
		}

		/// <summary>
		/// The kind byte selects: 5 returns the existing object, 1 an inline value (1 color, 4
		/// point, other null), 4 an array; otherwise a type record and an object body follow. For
		/// kind 2 the list items come first and a second kind byte then picks the body.
		/// </summary>
		private object ReadObject(object existing, string typeName, ObjFlags objFlags, long id)
		{
			object original = existing;
			// Unless KeepOldValues or Reuse is set, the existing object is dropped so a new one is
			// built; original stays as the fallback when creation yields null.
			if ((flags & PersFlags.KeepOldValues) == 0 && (objFlags & ObjFlags.Reuse) == 0)
			{
				existing = null;
			}
			byte kind = reader.ReadByte();
			if (kind == 5)
			{
				return existing;
			}
			if (kind == 1)
			{
				byte valueKind = reader.ReadByte();
				if (valueKind == 1)
				{
					return ReadColor();
				}
				if (valueKind == 4)
				{
					return ReadPoint();
				}
				return null;
			}
			if (kind == 4)
			{
				return ReadArray(existing as Array, objFlags);
			}

			bool isNew;
			long typeId;
			Type type = ReadType(existing, typeName, out isNew, out typeId);
			if (type == null && existing == null)
			{
				return null;
			}
			bool external = (objFlags & ObjFlags.External) != 0;
			object result;
			// The existing object is kept when its type matches exactly or Reuse is set.
			if (existing != null && ((object) type == (object) existing.GetType() || (objFlags & ObjFlags.Reuse) != 0))
			{
				result = existing;
			}
			else
			{
				EventHandler handler = external ? createObjectHandler : null;
				result = TypeSerializationHelper.CanFill(type) ? TypeSerializationHelper.CreateObject(type, handler, targetAssembly) : null;
				if (result == null)
				{
					result = original;
				}
			}
			// Registering before the body is read lets nested references to this id resolve to the
			// object being filled.
			if (id != 0L)
			{
				registry.AddObject(result, id);
			}
			if (kind == 2)
			{
				ReadListItems(result, objFlags);
				kind = reader.ReadByte();
			}
			IPersistable persistable;
			switch (kind)
			{
				// Body 0 lets the object read its own members, 1 has no body, and 2 reads a
				// 0-terminated run of objects added with TryAdd.
				case 0:
					persistable = result as IPersistable;
					if (persistable != null)
					{
						persistable.Serialize(false, this);
					}
					break;
				case 1:
					break;
				case 2:
					int index = 0;
					while (reader.ReadByte() != 0)
					{
						object item = Serialize(index.ToString(culture), null, null, ObjFlags.None);
						TypeSerializationHelper.TryAdd(result, item);
						index++;
						index++;
					}
					return result;
			}
			// Kinds 0 and 1 reach this callback after their body; kind 2 has already returned.
			IDeserializationCallback callback = result as IDeserializationCallback;
			if (callback != null)
			{
				callback.OnDeserialization(null);
			}
			return result;
		}
		/// <summary>
		/// With readTypeCode set, an Int16 TypeCode precedes the value. Object values carry a
		/// marker byte: 0 an enum (type record, then its underlying value with its own type code),
		/// 1 an inline object, 3 an array, 4 a point, any other a full reference via Serialize.
		/// </summary>
		private object ReadValue(object existing, string name, System.TypeCode typeCode, bool readTypeCode, ObjFlags objFlags)
		{
			if (readTypeCode)
			{
				typeCode = (TypeCode) reader.ReadInt16();
			}
			if (typeCode == TypeCode.Object)
			{
				switch (reader.ReadByte())
				{
					case 0:
					{
						bool isNew;
						long id;
						Type enumType = ReadType(existing, null, out isNew, out id);
						return Enum.ToObject(enumType, ReadValue(null, name, TypeCode.Empty, true, objFlags));
					}
					case 1:
						return ReadObject(existing, null, ObjFlags.None, 0L);
					case 3:
						return ReadArray((Array) null, ObjFlags.None);
					case 4:
						return ReadPoint();
					default:
						return Serialize(name, existing, null, objFlags);
				}
			}
			switch (typeCode)
			{
				case TypeCode.Boolean:
					return reader.ReadBoolean();
				case TypeCode.Char:
					return reader.ReadChar();
				case TypeCode.SByte:
					return reader.ReadSByte();
				case TypeCode.Byte:
					return reader.ReadByte();
				case TypeCode.Int16:
					return reader.ReadInt16();
				case TypeCode.UInt16:
					return reader.ReadUInt16();
				case TypeCode.Int32:
					return reader.ReadInt32();
				case TypeCode.UInt32:
					return reader.ReadUInt32();
				case TypeCode.Int64:
					return reader.ReadInt64();
				case TypeCode.UInt64:
					return reader.ReadUInt64();
				case TypeCode.Single:
					return reader.ReadSingle();
				case TypeCode.Double:
					return reader.ReadDouble();
				case TypeCode.Decimal:
					return reader.ReadDecimal();
				case TypeCode.DateTime:
					// DateTime values are stored as a Double passed to DateConverter.a.
					return DateConverter.a(reader.ReadDouble());
				case TypeCode.String:
					return reader.ReadString();
				default:
					// Empty, DBNull and any unknown code return null without reading.
					return null;
			}
		}
	}
}
