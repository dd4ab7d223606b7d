namespace DravoTec.Designer
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;

	using DravoTec.Designer.Internal;

	/// <summary>
	/// Helpers for resolving and creating types during serialization.
	/// </summary>
	static class TypeSerializationHelper
	{
		/// <summary>
		/// Filled on first call to GetKeyBytes and then reused; the same array instance is returned
		/// every time, so callers that change its bytes change it for all later callers.
		/// </summary>
		private static byte[] myPublicKeyToken = null;

		/// <summary>
		/// Gets the byte array of the public key token.
		/// </summary>
		/// <returns>
		/// The byte array of the public key token.
		/// </returns>
		public static byte[] GetKeyBytes()
		{
			if (myPublicKeyToken == null)
			{
				string hexString = "a1878e2052c08dce";
				// Two hex digits make one byte, so the 16-character string yields an 8-byte array.
				byte[] byteArray = new byte[hexString.Length / 2];
				for (int i = 0; i < byteArray.Length; i++)
				{
					// Invariant culture keeps the parse independent of the current thread culture.
					byteArray[i] = byte.Parse(
						hexString.Substring(i * 2, 2),
						NumberStyles.HexNumber,
						CultureInfo.InvariantCulture
						);
				}
				myPublicKeyToken = byteArray;
			}
			return myPublicKeyToken;
		}

		/// <summary>
		/// Gets the type according to the input parameters.
		/// </summary>
		/// <param name="assembly">
		/// The parent assembly, containing the returned type.
		/// </param>
		/// <param name="typeName">
		/// Full name of the returning type.
		/// </param>
		/// <returns>
		/// The type with the required name.
		/// </returns>
		public static Type ResolveType(Assembly assembly, string typeName)
		{
			// Types defined in the assembly are found directly; only the array fallback below
			// handles the rest.
			Type type = assembly.GetType(typeName);
			if (type != null)
				return type;
			// The fallback covers only one-dimensional arrays of System types named like
			// "System.Int32[]".
			if (!typeName.EndsWith("[]"))
				return null;
			if (!typeName.StartsWith("System."))
				return null;
			// Removes the 7-character "System." prefix and the 2-character "[]" suffix, so
			// "System.Double[]" becomes "Double".
			typeName = typeName.Substring(7, typeName.Length - 7-2);
			if (typeName != null)
				switch (typeName)
				{
					// Only int and double arrays are recognized; any other System array name
					// yields null.
					case "Int32":
						return typeof(int[]);
					case "Double":
						return typeof(double[]);
				}
			return null;
		}

		/// <summary>
		/// Whether a persistor can fill an object of <paramref name="type"/> that a stored file
		/// names: a persistable object, a collection or an array. The readers create no other type.
		/// </summary>
		internal static bool CanFill(Type type)
		{
			return typeof(IPersistable).IsAssignableFrom(type) || typeof(IEnumerable).IsAssignableFrom(type);
		}

		/// <summary>
		/// Creates a new object of the particular type.
		/// </summary>
		/// <param name="type">
		/// The type of the object to create.
		/// </param>
		/// <param name="createObjectDelegate">
		/// Specifies a delegate invoked to create an object.
		/// </param>
		/// <param name="mainAssembly">
		/// The main assembly passed to <paramref name="createObjectDelegate"/>.
		/// </param>
		/// <returns>
		/// The object of the <paramref name="type">type</paramref>.
		/// </returns>
		public static object CreateObject(Type type, EventHandler createObjectDelegate, Assembly mainAssembly)
		{
			// A delegate gets the first chance to create the object; a null Object in the event
			// args falls back to reflection.
			if (createObjectDelegate != null)
			{
				CreateSerializedObjectEventArgs e = new CreateSerializedObjectEventArgs(type, mainAssembly);
				createObjectDelegate(null, e);
				if (e.Object != null)
					return e.Object;
			}
			// Only a public parameterless instance constructor is used; types without one reach
			// the array handling below.
			ConstructorInfo ctr = type.GetConstructor(
				BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
			if (ctr != null)
				return ctr.Invoke(BindingFlags.Default, null, new object[] { }, null);
			// Arrays have no parameterless constructor, so array types are created here as empty
			// arrays of the element type.
			string typeName = type.FullName;
			if (!typeName.EndsWith("[]"))
				return null;
			typeName = typeName.Substring(0, typeName.Length - 2);
			if (typeName.StartsWith("System."))
				switch (typeName)
				{
					case "System.Int32":
						return new int[0];
					case "System.Double":
						return new double[0];
				}
			// The element type is looked up in the array type's own assembly; when it is not
			// found, null is returned.
			Type eltype = type.Assembly.GetType(typeName);
			if (eltype == null)
				return null;
			return Array.CreateInstance(eltype, 0);
		}

		/// <summary>
		/// Loads an assembly.
		/// </summary>
		/// <param name="assemblyName">
		/// The fullname of the assembly.
		/// </param>
		/// <param name="throwException">
		/// This parameter is ignored.
		/// </param>
		/// <returns>
		/// The loaded <see cref="Assembly"/>
		/// </returns>
		public static Assembly LoadAssembly(string assemblyName, bool throwException)
		{
			return Assembly.Load(assemblyName);
		}

		/// <summary>
		/// The name of the platform the designer is used with.
		/// </summary>
		internal static string GetPlatformName()
		{
			return "WinForms";
		}

		/// <summary>
		/// Gets the full name of <paramref name="assembly"/>.
		/// </summary>
		/// <param name="assembly">
		/// The assembly to get the name for.
		/// </param>
		/// <param name="isRuntime">
		/// This parameter is ignored.
		/// </param>
		/// <returns>
		/// The full name of <paramref name="assembly"/>.
		/// </returns>
		public static string GetAssemblyName(Assembly assembly, bool isRuntime)
		{
			return assembly.FullName;
		}

		/// <summary>
		/// Returns <paramref name="type"/> unchanged.
		/// </summary>
		/// <param name="type">
		/// The type name.
		/// </param>
		/// <returns>
		/// The same <paramref name="type"/>.
		/// </returns>
		public static string Identity(string type)
		{
			return type;
		}

		/// <summary>
		/// Returns <paramref name="type"/> unchanged.
		/// </summary>
		/// <param name="type">
		/// The type to return.
		/// </param>
		/// <param name="obj">
		/// This parameter is ignored.
		/// </param>
		/// <param name="assembly">
		/// This parameter is ignored.
		/// </param>
		/// <param name="newName">
		/// This parameter is ignored.
		/// </param>
		/// <param name="oldName">
		/// This parameter is ignored.
		/// </param>
		/// <returns>
		/// The same <paramref name="type"/>.
		/// </returns>
		public static Type SelectType(
			Type type, object obj, Assembly assembly, string newName, string oldName
			)
		{
			return type;
		}

		/// <summary>
		/// Throws an exception saying the load fails.
		/// </summary>
		/// <param name="type">
		/// The type that could not be loaded.
		/// </param>
		public static void ThrowTypeLoadError(Type type)
		{
			throw new System.TypeLoadException(type.ToString());
		}

		/// <summary>
		/// Calls <see cref="IList.Clear"/> method of the <paramref name="obj"/> 
		/// if it is possible to call the method.
		/// </summary>
		/// <param name="obj">The object to call the method on.</param>
		/// <returns>
		/// True if the method is called successfully.
		/// </returns>
		internal static bool TryClear(object obj)
		{
			// IList is tried first; the reflective lookup handles collections that expose a Clear
			// method without implementing IList.
			IList list = obj as IList;
			if (list != null)
			{
				list.Clear();
				return true;
			}

			// GetMethod by name alone throws AmbiguousMatchException when several public Clear
			// overloads exist.
			MethodInfo method = obj.GetType().GetMethod("Clear");
			if (method == null)
			{
				return false;
			}			
			// The method is invoked with no arguments, so a Clear that takes parameters makes
			// Invoke throw.
			method.Invoke(obj, BindingFlags.Default, null, new object[0], null);
			return true;
		}

		/// <summary>
		/// Calls <see cref="IList.Add"/> method of the <paramref name="obj"/> 
		/// if it is possible to call the method.
		/// </summary>
		/// <param name="obj">The object to call the method on.</param>
		/// <param name="value">The value to add.</param>
		/// <returns>
		/// True if the method is called successfully.
		/// </returns>
		internal static bool TryAdd(object obj, object value)
		{
			IList list = obj as IList;
			if (list != null)
			{
				list.Add(value);
				return true;
			}

			// The method is invoked with one argument, so an Add with any other parameter count
			// makes Invoke throw.
			MethodInfo method = obj.GetType().GetMethod("Add");
			if (method == null)
			{
				return false;
			}
			method.Invoke(obj, BindingFlags.Default, null, new object[] { value }, null);
			return true;
		}

		/// <summary>
		/// True for primitives, string, Point and Color; any other type, including enums and
		/// decimal, gives false.
		/// </summary>
		internal static bool IsSimpleType(
			Type type
			)
		{
			if (type.IsPrimitive)
				return true;
			if (type == typeof(string))
				return true;
			if (type == typeof(Point))
				return true;
			return type == typeof(Color);
		}
	}

	/// <summary>
	/// Provides an implementation of IPersistBase interface which does not serialize values at all.
	/// </summary>
	sealed class NullPersistence: IPersistBase
	{
		PersFlags		flags;
		int				fileContents;
		int				fileVersion;
		CultureInfo		culture;
		ObjectRegistry	registry;

		internal NullPersistence(PersFlags flags)
		{
			// The culture is fixed to invariant; the Culture setter below ignores new values.
			this.culture = CultureInfo.InvariantCulture;
			this.flags = flags;
			this.registry = new ObjectRegistry();
		}

		#region methods

		/// <overloads>Serializes the <see cref="Boolean"/> type of <paramref name="value"/>.</overloads>
		/// <summary>
		/// Serializes the <see cref="Boolean"/> type of <paramref name="value"/>.
		/// </summary>
		/// <param name="name">
		/// Name of the element which will contain serialized
		/// value of <paramref name="value"/> or an empty string
		/// if the element will be automatically created by the serializer.<para/>
		/// This parameter is ignored if an element has been already
		/// created by <see cref="OpenElement"/>.
		/// </param>
		/// <param name="value">
		/// A <see cref="Boolean"/> object to serialize.<para/>
		/// If used for deserialization, the value may be set by the callee to specify the default value.
		/// </param>
		/// <param name="defaultValue">
		/// Default value of <paramref name="value"/>. If the value is equal to <paramref name="defaultValue"/>
		/// and <see cref="PersFlags.WriteDefaults"/> flag is not set, the element may not be created.
		/// </param>
		/// <returns>
		/// A bool value indicating whether the serialization succeeded.
		/// </returns>
		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			// The incoming value is always replaced by the default, whatever the flags.
			value = defaultValue;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			value = defaultValue;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			value = defaultValue;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			value = defaultValue;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
			value = defaultValue;
			return true;
		}

		/// <summary>
		/// Serializes a string value.
		/// </summary>
		/// <param name="name">
		/// Name of the element which will contain serialized
		/// value of <paramref name="value"/> or an empty string
		/// if the element will be automatically created by the serializer.<para/>
		/// This parameter is ignored if an element has been already
		/// created by <see cref="OpenElement"/>.
		/// </param>
		/// <param name="value">A string object to be serialized.</param>
		/// <returns>
		/// A <see cref="Boolean"/> value indicating whether the serialization succeeded.
		/// </returns>
		public bool Serialize(string name, ref string value)
		{
			// With KeepOldValues set the caller's string is left unchanged; otherwise it is
			// cleared to null.
			if ((flags & PersFlags.KeepOldValues) == 0)
			{
				value = null;
			}
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Color value)
		{
			value = Color.Empty;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Point value)
		{
			value = Point.Empty;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Font value)
		{
			value = null;
			return true;
		}

		/// <summary>
		/// The image is never touched, unlike the other reference types, which are reset.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref System.Drawing.Image value)
		{
			return true;
		}

		/// <summary>
		/// Serializes an <see href="System.Enum"/> value.
		/// </summary>
		/// <param name="name">
		/// Name of the element which will contain serialized
		/// value of <paramref name="value"/> or an empty string
		/// if the element will be automatically created by the serializer.<para/>
		/// This parameter is ignored if an element has been already
		/// created by <see cref="OpenElement"/>.
		/// </param>
		/// <param name="value">An <see href="System.Enum"/> value to be serialized.</param>
		/// <param name="defaultValue">Default <see href="System.Enum"/> value.</param>
		/// <returns>
		/// An <see href="System.Enum"/> object that represents the deserialized value.
		/// </returns>
		public Enum SerializeEnum(string name, Enum value, Enum defaultValue)
		{
			return defaultValue;
		}

		Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
		{
			return this.SerializeEnum(name, value, defaultValue);
		}

		/// <summary>
		/// Serializes an <see href="System.Object"/> object.
		/// </summary>
		/// <param name="name">
		/// Name of the element which will contain serialized
		/// value of <paramref name="value"/> or an empty string
		/// if the element will be automatically created by the serializer.<para/>
		/// This parameter is ignored if an element has been already
		/// created by <see cref="OpenElement"/>.
		/// </param>
		/// <param name="value">An <see href="System.Object"/> value to be serialized.</param>
		/// <param name="typeName">String containing the type name of <paramref name="value"/>.
		/// <para/>If the type information is stored in a property of <paramref name="value"/>,
		/// this parameter may be ignored.
		/// </param>
		/// <param name="flags">A combination of <see cref="ObjFlags"/> flags.</param>
		/// <returns>
		/// An <see href="System.Object"/> object that represents the deserialized object.
		/// </returns>
		public object Serialize(string name, object value, string typeName, ObjFlags flags)
		{
			// Objects are tracked by hash code, so two distinct objects with equal hash codes are
			// treated as the same one and the first is returned.
			if (value == null)
			{
				return null;
			}
			object known = registry.GetObject((long)value.GetHashCode());
			if (known != null)
			{
				return known;
			}
			// Collection items are visited before the collection itself is registered, so an item
			// that refers back to the collection is not yet recognized as known.
			if ((flags & ObjFlags.Collection) != 0)
			{
				IEnumerable items = value as IEnumerable;
				if (items != null)
				{
					foreach (object item in items)
					{
						Serialize(name, item, null, ObjFlags.None);
					}
				}
			}
			// Registered before IPersistable.Serialize runs, so an object that reaches itself
			// again during its own Serialize call returns early.
			registry.AddObject(value, (long)value.GetHashCode());
			IPersistable persistable = value as IPersistable;
			if (persistable != null)
			{
				// False passes the load direction to the object, which then reads defaults through
				// this persistor.
				persistable.Serialize(false, this);
			}
			return value;
		}
		#endregion

		#region other

		PersFlags IPersistBase.Flags
		{
			get { return flags; }
			set { flags = value; }
		}

		int IPersistBase.FileContents
		{
			get { return fileContents; }
			set { fileContents = value; }
		}

		int IPersistBase.FileVersion
		{
			get { return fileVersion; }
			set { fileVersion = value; }
		}

		CultureInfo IPersistBase.Culture
		{
			get { return culture; }
			// Setting the culture has no effect; it stays invariant.
			set {}
		}

		/// <summary>
		/// Initializes serialization or deserialization on a storage medium.
		/// </summary>
		/// <param name="storage">
		/// Serialization storage medium. The container of the object calls this method as he calls
		/// <see cref="IPersistable.Serialize"/> of its elements to pass itself to this method.
		/// So if you use this method in the <see cref="IPersistable.Serialize"/> and you should
		/// not need this parameter.
		/// </param>
		/// <param name="path">
		/// Path to the element where the serialization should take place. If it's <see
		/// langword="null"/> or empty, serialize to the root element. The path is separated by
		/// <see cref="OpenElement"/> method, e.g. "Depth3D.BarColor".
		/// </param>
		/// <param name="flags"><inheritdoc/>
		/// <para/>
		/// The serialization cannot occur without the <see cref="PersFlags.Save"/> or <see
		/// cref="PersFlags.Load"/> flag.
		/// </param>
		/// <returns>
		/// A bool value indicating whether the initialization succeeded.
		/// </returns>
		public bool Start(object storage, string path, PersFlags flags)
		{
			return true;
		}

		/// <summary>
		/// Disposes of all resources used by the serializer and finish
		/// serialization.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Returns true if the element <paramref name="path"/> can be serialized by the serializer.
		/// </summary>
		/// <param name="path">The path of the element to examine</param>
		/// <returns>True if the element may be serialized.</returns>
		public bool CanSerialize(string path)
		{
			return true;
		}

		EventHandler IPersistBase.CreateObjectDelegate
		{
			// Always null, so CreateObject called with this delegate falls back to reflection.
			get { return null; }
			set {}
		}

		/// <summary>
		/// Creates a child element off the current element of the serializer.
		/// </summary>
		/// <param name="name">Name of the element.</param>
		/// <returns>
		/// A <see cref="Boolean"/> object indicating whether the method succeeded.
		/// If one of the parent elements does not exist,
		/// for write operation returns <see langref="false"/>;
		/// for read operation returns <see langref="true"/>.<para/>
		/// You don't need to call <see cref="CloseElement"/> when this method fails.
		/// </returns>
		public bool OpenElement(string name)
		{
			return true;
		}

		/// <summary>
		/// Closes an element opened by <see cref="OpenElement"/>.
		/// </summary>
		public void CloseElement()
		{
		}
		#endregion
	}
}
