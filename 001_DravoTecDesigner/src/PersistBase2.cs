namespace DravoTec.Designer
{
	using System;

	/// <summary>
	/// Base class holding the common serializer settings.
	/// </summary>
	class PersistBase2
	{
		/// <summary>
		/// Shared constants for derived serializers; several distinct names carry the same value,
		/// for example KindZero and KindAltZero are both 0.
		/// </summary>
		protected const long					DefaultLongValue	= 0L;
		protected const byte					KindOne			= 1;
		protected const byte					KindZero		= 0;
		protected const byte					KindAltZero		= 0;
		protected const byte					KindAltOne		= 1;
		protected const byte					KindTwo			= 2;
		protected const byte					KindThree		= 3;
		protected const byte					StateZero		= 0;
		protected const byte					StateOne		= 1;
		protected const byte					StateTwo		= 2;
		protected const byte					StateThree		= 3;
		protected const byte					StateFour		= 4;
		protected const byte					StateFive		= 5;
		protected const byte					ModeZero		= 0;
		protected const byte					ModeOne			= 1;
		protected const byte					ModeFour		= 4;


		protected PersFlags						flags;
		protected int							fileContents;
		protected int							fileVersion;
		protected System.Globalization.CultureInfo				culture;
		
		protected EventHandler					createObjectHandler;

		public PersistBase2()
		{
			// Invariant culture by default; the Culture setter below ignores assignments, so it
			// never changes.
			culture = System.Globalization.CultureInfo.InvariantCulture;
		}

		#region base APIs 

		public PersFlags Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}

		public int FileContents
		{
			get
			{
				return fileContents;
			}
			set
			{
				fileContents = value;
			}
		}

		public int FileVersion
		{
			get
			{
				return fileVersion;
			}
			set
			{
				fileVersion = value;
			}
		}

		public System.Globalization.CultureInfo Culture
		{
			get
			{
				return culture;
			}
			set
			{
			}
		}

		public EventHandler CreateObjectDelegate
		{
			get
			{
				return createObjectHandler;
			}
			set
			{
				createObjectHandler = value;
			}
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
		public bool OpenElement( string name ) 
		{
			// Always reports success and keeps no element state, so CloseElement has nothing to
			// undo.
			return true;
		}

		public void CloseElement() 
		{
		}
		#endregion

		/// <summary>
		/// Maps a TypeCode to its type for numeric, bool, char and DateTime codes; any other code,
		/// including String and the unsigned integers, returns null.
		/// </summary>
		protected static Type GetSystemType( TypeCode tc ) 
		{
			switch( tc )
			{
				case TypeCode.Boolean:
				{
					return typeof(bool);
				}
				case TypeCode.Byte:
				{
					return typeof(byte);
				}
				case TypeCode.Char:
				{
					return typeof(char);
				}
				case TypeCode.DateTime:
				{
					return typeof(System.DateTime);
				}
				case TypeCode.Decimal:
				{
					return typeof(decimal);
				}
				case TypeCode.Double:
				{
					return typeof(double);
				}
				case TypeCode.Int16:
				{
					return typeof(short);
				}
				case TypeCode.Int32:
				{
					return typeof(int);
				}
				case TypeCode.Int64:
				{
					return typeof(long);
				}
				case TypeCode.SByte:
				{
					return typeof(sbyte);
				}
				case TypeCode.Single:
				{
					return typeof(float);
				}
			}
			return null;
		}

	}
}
