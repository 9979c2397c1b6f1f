/*
 * Typed SOAP client for a single operation, built like the lineup client, but its endpoint is
 * fixed in code rather than read from configuration.
 */
namespace DalmeRen.net.ralnovia.trial.UserInfo {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserInfoSoap", Namespace="http://www.tvservice.example")]
    public class UserInfo : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// No settings lookup happens here; to reach another server, assign Url after constructing
        /// the instance.
        /// </summary>
        public UserInfo() {
            this.Url = "https://trial.tvservice.example/wsdl/UserInfo.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tvservice.example/UserSetupInfo", RequestNamespace="http://www.tvservice.example", ResponseNamespace="http://www.tvservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement UserSetupInfo(string appID, string cdKey, string DXDiag_b64) {
            object[] results = this.Invoke("UserSetupInfo", new object[] {
                        appID,
                        cdKey,
                        DXDiag_b64});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of UserSetupInfo; pair it with EndUserSetupInfo to get the reply.
        /// </summary>
        public System.IAsyncResult BeginUserSetupInfo(string appID, string cdKey, string DXDiag_b64, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UserSetupInfo", new object[] {
                        appID,
                        cdKey,
                        DXDiag_b64}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits if needed, raises any call failure here, and returns the response element or null.
        /// </summary>
        public System.Xml.XmlElement EndUserSetupInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
    }
}
