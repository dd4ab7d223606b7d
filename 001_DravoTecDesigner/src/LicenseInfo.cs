namespace DravoTec.Designer
{
	/// <summary>
	/// License data read from the machine configuration.
	/// </summary>
	public class LicenseInfo
	{
		/// <summary>
		/// ELDEVEXDesignerHostEmpty.ReadLicense fills only UserName and Company.
		/// </summary>
		public string UserName;
		public string Company;
		public string Message;
		public string Serial;
	}
}
