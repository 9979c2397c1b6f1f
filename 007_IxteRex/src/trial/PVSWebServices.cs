/*
 * Client for a remote SOAP guide service. Each method packs its arguments, in parameter order,
 * into one wrapped document-literal request sent through SoapHttpClientProtocol.Invoke, and casts
 * the first result to its return type. Calls block until the reply arrives, and a SOAP fault or
 * transport error comes out of Invoke as an exception. The constructor only sets the endpoint; Url
 * stays a public property, so a caller can change it before any call.
 */
namespace DalmeRen.net.ralnovia.trial.PVSWebServices {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="PVSWebServicesSoap", Namespace="http://www.tvservice.example")]
    public class PVSWebServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public PVSWebServices() {
            this.Url = "https://trialbeta.tvservice.example/wsdl/PVSWebServices.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tvservice.example/PVSProgRecs_Get_3_5", RequestNamespace="http://www.tvservice.example", ResponseNamespace="http://www.tvservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement PVSProgRecs_Get_3_5(string appID, string cdKey, string startTime, string endTime, int lineupID) {
            // Invoke matches these values to the method's parameters by position, so the array
            // must keep the signature's order.
            object[] results = this.Invoke("PVSProgRecs_Get_3_5", new object[] {
                        appID,
                        cdKey,
                        startTime,
                        endTime,
                        lineupID});
            // Program records come back as a raw XmlElement, which the caller parses.
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tvservice.example/PVSSchedRecs_Get_3_5", RequestNamespace="http://www.tvservice.example", ResponseNamespace="http://www.tvservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement PVSSchedRecs_Get_3_5(string appID, string cdKey, string startTime, string endTime, int lineupID) {
            // Same request shape as the program call above, with the same argument order, but it
            // names the schedule operation.
            object[] results = this.Invoke("PVSSchedRecs_Get_3_5", new object[] {
                        appID,
                        cdKey,
                        startTime,
                        endTime,
                        lineupID});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tvservice.example/GetServerTimeUTC", RequestNamespace="http://www.tvservice.example", ResponseNamespace="http://www.tvservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long GetServerTimeUTC(string appID, string cdKey) {
            // Only the application ID and key are sent; the reply is a single value.
            object[] results = this.Invoke("GetServerTimeUTC", new object[] {
                        appID,
                        cdKey});
            // The reply's one value is unboxed directly, so its SOAP type must map to long or the
            // cast throws.
            return ((long)(results[0]));
        }
    }
}
