/*
 * Sends one setup report to a remote SOAP service through a single operation, with blocking and
 * Begin/End forms that both go through the base-class Invoke calls and post to the Url set in the
 * constructor.
 */
namespace DalmeRen.net.ralnovia.wsdl.UserInfo {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserInfoSoap", Namespace="http://www.ralnovia.net")]
    public class UserInfo : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Uses a different host from the other client; as there, setting Url later redirects every
        /// call.
        /// </summary>
        public UserInfo() {
            this.Url = "https://wsdl.ralnovia.net/wsdl/UserInfo.asmx";
        }
        
        /// <summary>
        /// DXDiag_b64 goes out as an ordinary string element; nothing here encodes or checks it, so
        /// the caller must pass the text in its final form.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/UserSetupInfo", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement UserSetupInfo(string appID, string cdKey, string DXDiag_b64) {
            // The name must match the method and the three values must stay in parameter order.
            object[] results = this.Invoke("UserSetupInfo", new object[] {
                        appID,
                        cdKey,
                        DXDiag_b64});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginUserSetupInfo(string appID, string cdKey, string DXDiag_b64, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UserSetupInfo", new object[] {
                        appID,
                        cdKey,
                        DXDiag_b64}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the request started by BeginUserSetupInfo finishes, then throws its error
        /// or returns the XML reply.
        /// </summary>
        public System.Xml.XmlElement EndUserSetupInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
    }
}
