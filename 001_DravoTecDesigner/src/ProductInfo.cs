namespace DravoTec.Designer
{
	using System;

	/// <summary>
	/// Product information.
	/// </summary>
	/// <remarks>
	/// Most components that are part of separate installation packages
	/// may require the information to access files installed by the package.
	/// </remarks>
	public sealed class ProductInfo
	{
		/// <summary>
		/// Product version.
		/// </summary>
		public const string Version = "7.0";

		/// <summary>
		/// Virtual folder, e.g. on virtual sites.
		/// </summary>
		public const string VirtualFolder = "dravotec70";

		/// <summary>
		/// Product name.
		/// </summary>
		public const string Name = "DravoTec for .NET";

		/// <summary>
		/// When null, ResolvePath falls back to the "bin" folder below the registry install path.
		/// </summary>
		internal static string InstallPath;

		private ProductInfo()
		{
		}

		/// <summary>
		/// Gets the location on the machine registry where the product is installed.
		/// </summary>
		/// <remarks>
		/// Use machine wide scope only to read this value.
		/// </remarks>
		public static string RegistryPath
		{
			get
			{
				// The key depends on Name and Version, so changing either constant moves where
				// settings are read.
				return string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Software\\SysaVo, Inc.\\{0}\\{1}", Name, Version);
			}
		}

		/// <summary>
		/// Returns the pathname of a subdirectory of the installation directory.
		/// </summary>
		/// <param name="folder">Pathname subdirectory to look for</param>
		/// <returns>The pathname of a subdirectory of the installation directory.</returns>
		/// <remarks>
		/// The installation directory is read from the "PathName" value of the
		/// machine configuration. If it isn't found, an empty string is used instead.
		/// </remarks>
		public static string GetSubdirectory(string folder)
		{
			IPersistBase pers;
			string pathName = null;
			// When the key cannot be opened, the returned NullPersistence keeps pathName as null,
			// which becomes empty below.
			pers = ReadMachineConfiguration(null);
			pers.Serialize("PathName", ref pathName);
			pers.Dispose();
			if (pathName == null)
			{
				pathName = String.Empty;
			}
			if (folder != null)
			{
				// With an empty install path, Combine returns folder alone, making the result
				// relative to the working directory.
				pathName = System.IO.Path.Combine(pathName, folder);
			}
			return pathName;
		}

		/// <summary>
		/// Gets machine-wide configuration storage for <see cref="Version"/>
		/// of the product.
		/// </summary>
		/// <param name="value">Sub value to add to the end of RegistryPath</param>
		/// <returns>Configuration storage for default version</returns>
		public static IPersistBase ReadMachineConfiguration(string value)
		{
			String regpath = ProductInfo.RegistryPath;
			if (value != null)
			{
				// value must not be empty; value[0] throws on an empty string. A separator is
				// added only when one is missing.
				if (value[0] != '\\')
					regpath += '\\';
				regpath += value;
			}
			IPersistBase pers =
				new RegistryPersistor(Microsoft.Win32.Registry.LocalMachine, regpath);
			// The result of a successful Start is used as is; on failure the persistor is replaced
			// with one that keeps callers' values.
			if (pers.Start(null, null, PersFlags.User))
			{
				;
			}
			else
			{
				pers.Dispose();
				pers = new NullPersistence(PersFlags.KeepOldValues);
			}
			return pers;
		}


		internal static string ResolvePath(string fileName)
		{
			string directory = InstallPath;
			if (directory == null)
			{
				directory = ProductInfo.GetSubdirectory("bin");
			}
			return System.IO.Path.Combine(directory, fileName);
		}

		internal static string ResolveFileUrl(string fileName, bool fileUrl)
		{
			string filePath = ResolvePath(fileName);
			if (fileUrl)
			{
				return "file:///" + filePath.Replace("\\", "/");
			}
			return filePath;
		}
	} // ProductInfo
}
