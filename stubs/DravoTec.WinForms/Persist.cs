// Stand-in for the DravoTec chart core: the persistence contract of the chart and its extensions,
// and the chart's binary persistor. The binary layout is the one DravoTec.Designer's BinaryPersister
// reads: header, then values in call order, objects behind reference ids, types by assembly,
// namespace and name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace DravoTec.WinForms.Internal
{
	/// <summary>Flags of a persistor (Design: a designer's save) and of one serialized object.</summary>
	[Flags]
	public enum ObjFlags { None = 0, Persist = 0x100, CanCreate = 0x200, DeleteMissing = 0x400, Design = 0x800 }

	/// <summary>What a file holds; Temporary adds what the user made at run time, such as annotations.</summary>
	[Flags]
	public enum FileContents { Settings = 0, Temporary = 1 }

	public interface IPersistBase : IDisposable
	{
		int FileVersion { get; set; }
		int FileContents { get; set; }
		ObjFlags Flags { get; set; }
		EventHandler CreateObjectDelegate { get; set; }
		bool Start(object owner, string signature);
		bool Serialize(string name, ref bool value, bool defaultValue);
		bool Serialize(string name, ref int value, int defaultValue);
		bool Serialize(string name, ref short value, short defaultValue);
		bool Serialize(string name, ref float value, float defaultValue);
		bool Serialize(string name, ref string value);
		bool Serialize(string name, ref Color value);
		bool Serialize(string name, ref Font value);
		bool Serialize(string name, ref Image value);
		Enum Serialize(string name, Enum value, Enum defaultValue);
		object Serialize(string name, object value, string typeName, ObjFlags flags);
	}

	/// <summary>An object that reads (saving false) or writes (saving true) itself through a persistor.</summary>
	public interface IPersistable
	{
		void Serialize(bool saving, IPersistBase persist);
	}

	/// <summary>Writes (given a writable stream and saving) or reads the chart's binary format.</summary>
	public sealed class BinaryPersist : IPersistBase
	{
		const byte KindPersistable = 0, KindValue = 1, KindList = 2, KindArray = 4, SubEnum = 0, SubObject = 2, SubPoint = 4;
		readonly BinaryWriter writer;
		readonly BinaryReader reader;
		readonly Dictionary<object, long> ids = new Dictionary<object, long>(new SameObject());
		readonly Dictionary<long, object> objects = new Dictionary<long, object>();
		long nextId = 1;
		Assembly ownerAssembly;
		string ownerNamespace, sourceNamespace;

		public BinaryPersist(Stream stream, bool saving)
		{
			if (saving)
				writer = new BinaryWriter(stream);
			else
				reader = new BinaryReader(stream);
		}

		public int FileVersion { get; set; }
		public int FileContents { get; set; }
		public ObjFlags Flags { get; set; }
		public EventHandler CreateObjectDelegate { get; set; }

		/// <summary>Writes or checks the signature; false when the stream holds another one.</summary>
		public bool Start(object owner, string signature)
		{
			ownerAssembly = owner.GetType().Assembly;
			ownerNamespace = owner.GetType().Namespace;
			if (writer != null)
			{
				writer.Write(signature.ToCharArray());
				writer.Write((ushort)0);
				writer.Write(FileContents);
				writer.Write(ownerAssembly.GetName().Name);
				writer.Write(ownerNamespace);
				return true;
			}
			if (new string(reader.ReadChars(signature.Length)) != signature)
				return false;
			reader.ReadUInt16();
			FileContents = reader.ReadInt32();
			reader.ReadString();
			sourceNamespace = reader.ReadString();
			return true;
		}

		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			if (writer != null) writer.Write(value); else value = reader.ReadBoolean();
			return true;
		}

		public bool Serialize(string name, ref int value, int defaultValue)
		{
			if (writer != null) writer.Write(value); else value = reader.ReadInt32();
			return true;
		}

		public bool Serialize(string name, ref short value, short defaultValue)
		{
			if (writer != null) writer.Write(value); else value = reader.ReadInt16();
			return true;
		}

		public bool Serialize(string name, ref float value, float defaultValue)
		{
			if (writer != null) writer.Write(value); else value = reader.ReadSingle();
			return true;
		}

		public bool Serialize(string name, ref string value)
		{
			if (writer != null)
			{
				writer.Write((byte)(value != null ? 1 : 0));
				if (value != null)
					writer.Write(value);
			}
			else
				value = reader.ReadByte() != 0 ? reader.ReadString() : null;
			return true;
		}

		public bool Serialize(string name, ref Color value)
		{
			if (writer != null)
			{
				writer.Write(KindValue);
				writer.Write((byte)1);
				WriteColor(value);
			}
			else if (reader.ReadByte() == KindValue && reader.ReadByte() == 1)
				value = ReadColor();
			return true;
		}

		public bool Serialize(string name, ref Image value)
		{
			if (writer != null)
			{
				if (value == null)
				{
					writer.Write(0);
					return true;
				}
				MemoryStream stream = new MemoryStream();
				value.Save(stream, ImageFormat.Png);
				writer.Write((int)stream.Length);
				writer.Write(stream.ToArray());
				return true;
			}
			int length = reader.ReadInt32();
			value = length == 0 ? null : Image.FromStream(new MemoryStream(reader.ReadBytes(length)));
			return true;
		}

		/// <summary>A font is written once; later writes of the same font refer to the first.</summary>
		public bool Serialize(string name, ref Font value)
		{
			if (writer != null)
			{
				if (WriteReference(value))
				{
					writer.Write(1);
					string family = value.FontFamily.Name;
					Serialize(name, ref family);
					writer.Write(value.SizeInPoints);
					writer.Write((uint)value.Style);
				}
				return true;
			}
			long id = reader.ReadInt64();
			if (id == 0)
			{
				value = null;
				return false;
			}
			object known;
			if (objects.TryGetValue(id, out known))
			{
				value = (Font)known;
				return false;
			}
			string[] families = new string[reader.ReadInt32()];
			for (int i = 0; i < families.Length; i++)
				Serialize(name, ref families[i]);
			float size = reader.ReadSingle();
			FontStyle style = (FontStyle)reader.ReadUInt32();
			value = new Font(families[0], size, style, GraphicsUnit.Point);
			objects[id] = value;
			return true;
		}

		public Enum Serialize(string name, Enum value, Enum defaultValue)
		{
			bool isInt = Enum.GetUnderlyingType(value.GetType()) == typeof(int);
			if (writer != null)
			{
				if (isInt) writer.Write((uint)Convert.ToInt32(value)); else writer.Write(Convert.ToUInt64(value));
				return value;
			}
			ulong number = isInt ? reader.ReadUInt32() : reader.ReadUInt64();
			return (Enum)Enum.ToObject(value.GetType(), number);
		}

		/// <summary>
		/// An object is written once behind an id; a later write of it writes the id only. On reading,
		/// an object of the stream's type that is passed in is filled in place, else a new one is made.
		/// </summary>
		public object Serialize(string name, object value, string typeName, ObjFlags flags)
		{
			if (writer != null)
			{
				if (WriteReference(value))
					WriteObject(value);
				return value;
			}
			long id = reader.ReadInt64();
			if (id == 0)
				return null;
			object known;
			if (objects.TryGetValue(id, out known))
				return known;
			return ReadObject(value, id);
		}

		public void Dispose()
		{
			if (writer != null)
				writer.Flush();
		}

		bool WriteReference(object value)
		{
			if (value == null)
			{
				writer.Write(0L);
				return false;
			}
			long id;
			if (ids.TryGetValue(value, out id))
			{
				writer.Write(id);
				return false;
			}
			ids[value] = id = nextId++;
			writer.Write(id);
			return true;
		}

		void WriteObject(object value)
		{
			if (value is Color)
			{
				writer.Write(KindValue);
				writer.Write((byte)1);
				WriteColor((Color)value);
				return;
			}
			if (value is Point)
			{
				writer.Write(KindValue);
				writer.Write(SubPoint);
				WritePoint((Point)value);
				return;
			}
			Array array = value as Array;
			if (array != null)
			{
				writer.Write(KindArray);
				WriteArray(array);
				return;
			}
			// Any other object is its type, then its list items if it is a list, then what it
			// writes itself if it is persistable.
			IList list = value as IList;
			IPersistable persistable = value as IPersistable;
			writer.Write(list != null ? KindList : KindPersistable);
			WriteType(value.GetType());
			if (list != null)
			{
				writer.Write((short)TypeCode.Object);
				foreach (object item in list)
				{
					writer.Write((byte)1);
					WriteValue(item, false);
				}
				writer.Write((byte)0);
				writer.Write(persistable != null ? KindPersistable : KindValue);
			}
			if (persistable != null)
				persistable.Serialize(true, this);
		}

		void WriteType(Type type)
		{
			if (WriteReference(type))
			{
				writer.Write(true);
				if (WriteReference(type.Assembly))
					writer.Write(type.Assembly == ownerAssembly ? "" : type.Assembly.FullName);
				string ns = type.Namespace + ".";
				writer.Write(ns);
				writer.Write(type.FullName.Substring(ns.Length));
			}
			else
				writer.Write(true);
		}

		void WriteArray(Array array)
		{
			Type elementType = array.GetType().GetElementType();
			TypeCode code = Type.GetTypeCode(elementType);
			if (elementType.IsEnum)
				code = TypeCode.Object;
			writer.Write(true);
			writer.Write((short)code);
			if (code == TypeCode.Object)
				WriteType(elementType);
			writer.Write(array.Rank);
			writer.Write(array.Length);
			foreach (object item in array)
			{
				if (code == TypeCode.Int32)
					writer.Write((int)item);
				else if (code == TypeCode.Double)
					writer.Write((double)item);
				else
					WriteValue(item, true);
			}
		}

		void WriteValue(object value, bool withTypeCode)
		{
			TypeCode code = value == null ? TypeCode.Empty : Type.GetTypeCode(value.GetType());
			if (value is Enum || code == TypeCode.Object)
				code = TypeCode.Object;
			if (withTypeCode)
				writer.Write((short)code);
			switch (code)
			{
				case TypeCode.Empty: break;
				case TypeCode.Object:
					if (value is Enum)
					{
						writer.Write(SubEnum);
						WriteType(value.GetType());
						WriteValue(Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())), true);
					}
					else if (value is Point)
					{
						writer.Write(SubPoint);
						WritePoint((Point)value);
					}
					else
					{
						writer.Write(SubObject);
						Serialize(null, value, null, ObjFlags.None);
					}
					break;
				case TypeCode.DateTime: writer.Write(((DateTime)value).ToOADate()); break;
				case TypeCode.String: writer.Write((string)value); break;
				case TypeCode.Boolean: writer.Write((bool)value); break;
				case TypeCode.Char: writer.Write((char)value); break;
				case TypeCode.SByte: writer.Write((sbyte)value); break;
				case TypeCode.Byte: writer.Write((byte)value); break;
				case TypeCode.Int16: writer.Write((short)value); break;
				case TypeCode.UInt16: writer.Write((ushort)value); break;
				case TypeCode.Int32: writer.Write((int)value); break;
				case TypeCode.UInt32: writer.Write((uint)value); break;
				case TypeCode.Int64: writer.Write((long)value); break;
				case TypeCode.UInt64: writer.Write((ulong)value); break;
				case TypeCode.Single: writer.Write((float)value); break;
				case TypeCode.Double: writer.Write((double)value); break;
				case TypeCode.Decimal: writer.Write((decimal)value); break;
			}
		}

		void WriteColor(Color color)
		{
			if (color.IsEmpty)
				writer.Write((short)-2);
			else if (color.IsKnownColor)
				writer.Write((short)color.ToKnownColor());
			else
			{
				writer.Write((short)-1);
				writer.Write(color.A);
				writer.Write(color.R);
				writer.Write(color.G);
				writer.Write(color.B);
			}
		}

		void WritePoint(Point point)
		{
			writer.Write(point.X);
			writer.Write(point.Y);
		}

		object ReadObject(object existing, long id)
		{
			byte kind = reader.ReadByte();
			if (kind == KindValue)
				return reader.ReadByte() == 1 ? (object)ReadColor() : ReadPoint();
			if (kind == KindArray)
				return Remember(id, ReadArray());
			Type type = ReadType();
			object result = existing != null && existing.GetType() == type ? existing : Create(type, existing);
			Remember(id, result);
			if (kind == KindList)
			{
				IList list = (IList)result;
				reader.ReadInt16();
				list.Clear();
				while (reader.ReadByte() != 0)
					list.Add(ReadValue(TypeCode.Object, false));
				kind = reader.ReadByte();
			}
			if (kind == KindPersistable && result is IPersistable)
				((IPersistable)result).Serialize(false, this);
			return result;
		}

		object Remember(long id, object value)
		{
			if (id != 0)
				objects[id] = value;
			return value;
		}

		static object Create(Type type, object existing)
		{
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (constructor == null && existing != null)
				return existing;
			if (constructor == null)
				throw new SerializationException("Cannot create " + type.FullName);
			return constructor.Invoke(null);
		}

		Type ReadType()
		{
			long id = reader.ReadInt64();
			reader.ReadBoolean();
			object known;
			if (objects.TryGetValue(id, out known))
				return (Type)known;
			long assemblyId = reader.ReadInt64();
			Assembly assembly;
			if (objects.TryGetValue(assemblyId, out known))
				assembly = (Assembly)known;
			else
			{
				string assemblyName = reader.ReadString();
				assembly = assemblyName.Length == 0 ? ownerAssembly : Assembly.Load(assemblyName);
				objects[assemblyId] = assembly;
			}
			string ns = reader.ReadString();
			if (assembly == ownerAssembly)
				ns = ns.Replace(sourceNamespace, ownerNamespace);
			Type type = assembly.GetType(ns + reader.ReadString(), true);
			objects[id] = type;
			return type;
		}

		Array ReadArray()
		{
			reader.ReadBoolean();
			TypeCode code = (TypeCode)reader.ReadInt16();
			Type elementType = code == TypeCode.Object ? ReadType() : Type.GetType("System." + code);
			reader.ReadInt32();
			Array array = Array.CreateInstance(elementType, reader.ReadInt32());
			for (int i = 0; i < array.Length; i++)
			{
				if (code == TypeCode.Int32)
					array.SetValue(reader.ReadInt32(), i);
				else if (code == TypeCode.Double)
					array.SetValue(reader.ReadDouble(), i);
				else
					array.SetValue(ReadValue(TypeCode.Empty, true), i);
			}
			return array;
		}

		object ReadValue(TypeCode code, bool withTypeCode)
		{
			if (withTypeCode)
				code = (TypeCode)reader.ReadInt16();
			switch (code)
			{
				case TypeCode.Object:
					switch (reader.ReadByte())
					{
						case SubEnum:
							Type enumType = ReadType();
							return Enum.ToObject(enumType, ReadValue(TypeCode.Empty, true));
						case SubPoint:
							return ReadPoint();
						default:
							return Serialize(null, null, null, ObjFlags.None);
					}
				case TypeCode.DateTime: return DateTime.FromOADate(reader.ReadDouble());
				case TypeCode.String: return reader.ReadString();
				case TypeCode.Boolean: return reader.ReadBoolean();
				case TypeCode.Char: return reader.ReadChar();
				case TypeCode.SByte: return reader.ReadSByte();
				case TypeCode.Byte: return reader.ReadByte();
				case TypeCode.Int16: return reader.ReadInt16();
				case TypeCode.UInt16: return reader.ReadUInt16();
				case TypeCode.Int32: return reader.ReadInt32();
				case TypeCode.UInt32: return reader.ReadUInt32();
				case TypeCode.Int64: return reader.ReadInt64();
				case TypeCode.UInt64: return reader.ReadUInt64();
				case TypeCode.Single: return reader.ReadSingle();
				case TypeCode.Double: return reader.ReadDouble();
				case TypeCode.Decimal: return reader.ReadDecimal();
				default: return null;
			}
		}

		Color ReadColor()
		{
			short code = reader.ReadInt16();
			if (code == -2)
				return Color.Empty;
			if (code != -1)
				return Color.FromKnownColor((KnownColor)code);
			byte a = reader.ReadByte(), r = reader.ReadByte(), g = reader.ReadByte(), b = reader.ReadByte();
			return Color.FromArgb(a, r, g, b);
		}

		Point ReadPoint()
		{
			int x = reader.ReadInt32();
			return new Point(x, reader.ReadInt32());
		}

		sealed class SameObject : IEqualityComparer<object>
		{
			bool IEqualityComparer<object>.Equals(object x, object y) { return ReferenceEquals(x, y); }
			int IEqualityComparer<object>.GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
		}
	}
}
