// Client proxies of SharePoint's SOAP web services (_vti_bin/SiteData.asmx, Lists.asmx, Webs.asmx and
// Versions.asmx), as the web-service proxy generator makes them, with only the operations and fields
// that GatherSiteData and SPList use.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_SiteData
{
    [WebServiceBinding(Name = "SiteDataSoap", Namespace = SiteData.SoapNamespace)]
    public class SiteData : SoapHttpClientProtocol
    {
        /// <summary>
        /// All four proxies use this namespace. Lists, Webs and Versions reach it through the
        /// SoapNs alias, and each operation's SOAPAction is this namespace followed by the
        /// operation name.
        /// </summary>
        public const string SoapNamespace = "http://schemas.microsoft.com/sharepoint/soap/";

        /// <summary>
        /// With document/literal wrapped style, the request and the response are each one element
        /// named after the operation, in the service namespace, with one child per parameter.
        /// </summary>
        [SoapDocumentMethod(SoapNamespace + "GetWeb", RequestNamespace = SoapNamespace, ResponseNamespace = SoapNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GetWebResult")]
        public uint GetWeb(out _sWebMetadata sWebMetadata, [XmlArrayItem(IsNullable = false)] out _sWebWithTime[] vWebs,
            [XmlArrayItem(IsNullable = false)] out _sListWithTime[] vLists, [XmlArrayItem(IsNullable = false)] out _sFPUrl[] vFPUrls,
            out string strRoles, [XmlArrayItem(IsNullable = false)] out string[] vRolesUsers, [XmlArrayItem(IsNullable = false)] out string[] vRolesGroups)
        {
            // GetWeb takes no input, so the request is empty. Invoke returns the GetWebResult
            // value first and then the seven out values in the order they are declared, which is
            // why results[0] is read last and results[1] to results[7] map one to one onto the out
            // parameters.
            object[] results = Invoke("GetWeb", new object[0]);
            sWebMetadata = (_sWebMetadata)results[1];
            vWebs = (_sWebWithTime[])results[2];
            vLists = (_sListWithTime[])results[3];
            vFPUrls = (_sFPUrl[])results[4];
            strRoles = (string)results[5];
            vRolesUsers = (string[])results[6];
            vRolesGroups = (string[])results[7];
            // The language requires every out parameter to be assigned before the method returns,
            // so the return value is unboxed only after all of them.
            return (uint)results[0];
        }

        [SoapDocumentMethod(SoapNamespace + "GetContent", RequestNamespace = SoapNamespace, ResponseNamespace = SoapNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GetContentResult")]
        public string GetContent(ObjectType objectType, string objectId, string folderUrl, string itemId, bool retrieveChildItems, bool securityOnly, ref string lastItemIdOnPage)
        {
            // lastItemIdOnPage is sent in the request and then replaced by the value the service
            // returns in results[1]. A caller can therefore pass the same variable back on a later
            // call.
            object[] results = Invoke("GetContent", new object[] { objectType, objectId, folderUrl, itemId, retrieveChildItems, securityOnly, lastItemIdOnPage });
            lastItemIdOnPage = (string)results[1];
            return (string)results[0];
        }
    }

    /// <summary>
    /// The serializer writes this enum's values as their member names in the service namespace.
    /// With a single member, Site is the only objectType this proxy can send.
    /// </summary>
    [XmlType(Namespace = SiteData.SoapNamespace)]
    public enum ObjectType
    {
        Site
    }

    /// <summary>
    /// Only the fields that callers read are declared, because XmlSerializer skips response
    /// elements that have no matching field or property.
    /// </summary>
    [XmlType(Namespace = SiteData.SoapNamespace)]
    public class _sWebMetadata
    {
        public string Title;
        public string WebID;
    }

    [XmlType(Namespace = SiteData.SoapNamespace)]
    public class _sWebWithTime
    {
        public string Url;
    }

    /// <summary>
    /// This class is empty on purpose: each item of vLists still becomes one object, so the array
    /// keeps the service's item count but carries no item data.
    /// </summary>
    [XmlType(Namespace = SiteData.SoapNamespace)]
    public class _sListWithTime
    {
    }

    [XmlType(Namespace = SiteData.SoapNamespace)]
    public class _sFPUrl
    {
    }
}

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_Lists
{
    using SoapNs = SPWebServices_SiteData.SiteData;

    [WebServiceBinding(Name = "ListsSoap", Namespace = SoapNs.SoapNamespace)]
    public class Lists : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(SoapNs.SoapNamespace + "GetListCollection", RequestNamespace = SoapNs.SoapNamespace, ResponseNamespace = SoapNs.SoapNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetListCollection()
        {
            // The first result is the whole response element, returned as an XmlNode for the
            // caller to walk, for example with XmlHelpers.
            return (XmlNode)Invoke("GetListCollection", new object[0])[0];
        }

        [SoapDocumentMethod(SoapNs.SoapNamespace + "GetListItems", RequestNamespace = SoapNs.SoapNamespace, ResponseNamespace = SoapNs.SoapNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetListItems(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimit, XmlNode queryOptions, string webID)
        {
            // Wrapped style names each request child after its parameter, so the order of this
            // array must follow the method's parameter order.
            return (XmlNode)Invoke("GetListItems", new object[] { listName, viewName, query, viewFields, rowLimit, queryOptions, webID })[0];
        }
    }
}

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_Webs
{
    using SoapNs = SPWebServices_SiteData.SiteData;

    [WebServiceBinding(Name = "WebsSoap", Namespace = SoapNs.SoapNamespace)]
    public class Webs : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(SoapNs.SoapNamespace + "GetListTemplates", RequestNamespace = SoapNs.SoapNamespace, ResponseNamespace = SoapNs.SoapNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetListTemplates()
        {
            // Like GetListCollection, this hands back the raw XML, with nothing parsed here.
            return (XmlNode)Invoke("GetListTemplates", new object[0])[0];
        }
    }
}

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_Versions
{
    using SoapNs = SPWebServices_SiteData.SiteData;

    [WebServiceBinding(Name = "VersionsSoap", Namespace = SoapNs.SoapNamespace)]
    public class Versions : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(SoapNs.SoapNamespace + "GetVersions", RequestNamespace = SoapNs.SoapNamespace, ResponseNamespace = SoapNs.SoapNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetVersions(string fileName)
        {
            // fileName is the only argument and is sent as the request's single child element. The
            // version list comes back unparsed as an XmlNode.
            return (XmlNode)Invoke("GetVersions", new object[] { fileName })[0];
        }
    }
}
