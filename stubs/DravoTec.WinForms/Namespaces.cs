// Stand-in for the DravoTec chart core: the chart's Document and Info namespaces, which the
// annotations' designer code names in using lines but takes nothing from.
namespace DravoTec.WinForms.Document
{
	internal static class NamespaceMarker
	{
	}
}

namespace DravoTec.WinForms.Info
{
	internal static class NamespaceMarker
	{
	}
}
