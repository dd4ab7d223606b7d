/*
 * Lists the choices for row heading modes; only the values are declared.
 */
using System.Xml.XPath;
using DravoTec.WinForms;

namespace DravoTec.WinForms.DataProviders
{
    public enum RowHeadingSettings {
	    Auto,
	    DatesAsLabels,
	    XValues,
	    CompressedXValues
    }

}
