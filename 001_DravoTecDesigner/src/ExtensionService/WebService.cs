/*
 * Calls a SOAP web service for the extension descriptions it reports for a given time, either
 * synchronously or through the Begin/End asynchronous pair, and carries each result as an
 * ExtensionInfo record whose public fields the XML serializer fills from the response.
 */
namespace DravoTec.Designer.ExtensionService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WebServiceSoap", Namespace="http://tempuri.org/")]
    [System.ComponentModel.ToolboxItem(false)]
    public class WebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public WebService() {
            // The default endpoint is a local address; callers can assign Url before calling to
            // reach another server.
            this.Url = "http://localhost/webapplication3/webservice.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetExtensionInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExtensionInfo[] GetExtensionInfo(System.DateTime lastCheck) {
            // Invoke finds the method's SOAP settings from the attribute above and sends lastCheck
            // as the single wrapped parameter; the response's one return value arrives in
            // results[0].
            object[] results = this.Invoke("GetExtensionInfo", new object[] {
                        lastCheck});
            return ((ExtensionInfo[])(results[0]));
        }
        
        public System.IAsyncResult BeginGetExtensionInfo(System.DateTime lastCheck, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetExtensionInfo", new object[] {
                        lastCheck}, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult that BeginGetExtensionInfo returned; the result is cast
        /// the same way as in the synchronous call.
        /// </summary>
        public ExtensionInfo[] EndGetExtensionInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ExtensionInfo[])(results[0]));
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public class ExtensionInfo {
        
        public string name;
        
        public string description;
        
        public string assemblyName;
        
        public string className;
        
        public string moreUrl;
        
        public string uuCodedIcon;
        
        public bool newControl;
        
        public bool combinable;
    }
}
