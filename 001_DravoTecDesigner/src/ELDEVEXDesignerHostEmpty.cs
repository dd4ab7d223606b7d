/*
 * Stands in for the designer host service when no real host is present, returning neutral results.
 * The base path comes from ProductInfo, the project path is empty and the wizard location is
 * unchanged. No data table or type converter is supplied. ReadLicense fills the company and user
 * names from the machine configuration. WizardHost recognizes this type and does not pass it to
 * the wizard.
 */
namespace DravoTec.Designer
{
	using System;
	using System.Drawing;
	using System.Data;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Used as service for designer host.
	/// </summary>
	public class ELDEVEXDesignerHostEmpty: ISFXDesignerHostService
	{
		string ISFXDesignerHostService.BasePath
		{
			get
			{
				return ProductInfo.GetSubdirectory(null);
			}
		}

		/// <summary>
		/// Returning null makes AttachExecute keep the wizard's own data source.
		/// </summary>
		DataTable ISFXDesignerHostService.BuildDesignHostDataTable(object builder)
		{
			return null;
		}

		TypeConverter ISFXDesignerHostService.GetDataSourceTypeConverter(out bool supportsDesignTimeData, out bool requiresDesignTimeData)
		{
			supportsDesignTimeData = requiresDesignTimeData = false;
			return null;
		}

		LicenseInfo ISFXDesignerHostService.ReadLicense()
		{
			LicenseInfo license = new LicenseInfo();
			IPersistBase persist = ProductInfo.ReadMachineConfiguration(null);
			string str = null;
			persist.Serialize("CompanyName", ref str);
			license.Company = str;
			persist.Serialize("UserName", ref str);
			license.UserName = str;
			persist.Dispose();
			return license;
		}

		string ISFXDesignerHostService.AssemblyFolder
		{
			get
			{
				return null;
			}
		}

		DesignerHostStyles ISFXDesignerHostService.Style
		{
			get
			{
				return DesignerHostStyles.None;
			}
		}

		/// <summary>
		/// The point is returned unchanged, so CreateParentWnd places the wizard at the owner
		/// window's position.
		/// </summary>
		Point ISFXDesignerHostService.ModifyWizardLocation(Point point)
		{
			return point;
		}		

		void ISFXDesignerHostService.OnCreatedPreviewControl(Control preview)
		{
		}

		string ISFXDesignerHostService.ProjectPath
		{
			get
			{
				return String.Empty;
			}
		}
	}
}
