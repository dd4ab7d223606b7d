using System;

namespace DravoTec.Designer.Internal
{
	/// <summary>
	/// Provides the information about the object to be created through
	/// the <see cref="CreateObjectDelegate"/>
	/// </summary>
	public class CreateSerializedObjectEventArgs: EventArgs
	{
		private Type type;
		private System.Reflection.Assembly mainAssembly;
		private object obj;

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateSerializedObjectEventArgs"/> class.
		/// </summary>
		/// <param name="type">
		/// The type of object to create.
		/// </param>
		/// <param name="mainAssembly">
		/// The main assembly.
		/// </param>
		public CreateSerializedObjectEventArgs(Type type, System.Reflection.Assembly mainAssembly)
		{
			// Object starts out null until a handler assigns it.
			this.type = type;
			this.mainAssembly = mainAssembly;
		}

		/// <summary>
		/// Gets the type of obejct to create.
		/// </summary>
		/// <value>
		/// The type of object to create.
		/// </value>
		public System.Type Type
		{
			get
			{
				return type;
			}
		}

		/// <summary>
		/// Gets the main assembly of the serialized objects.
		/// </summary>
		/// <value>
		/// The main assembly.
		/// </value>
		public System.Reflection.Assembly MainAssembly
		{
			get
			{
				return mainAssembly;
			}
		}

		/// <summary>
		/// Gets or sets the object created by <see cref="CreateObjectDelegate"/>.
		/// </summary>
		/// <value>
		/// The object the method returned.
		/// </value>
		public object Object
		{
			get
			{
				return obj;
			}
			set
			{
				obj = value;
			}
		}
	}
}
