/*
 * Client for the incremental SOAP guide calls. Each method sends a lineup, a time window and the
 * last update time through SoapHttpClientProtocol.Invoke, and returns the reply as a raw
 * XmlElement. lineupID precedes the times here, unlike the full-download client, so arguments must
 * keep this order. Requests block and raise Invoke's exceptions on a fault.
 */
namespace DalmeRen.net.ralnovia.wsdl.PVSWebServices_diff {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="PVSWebServices_DiffSoap", Namespace="http://www.ralnovia.net")]
    public class PVSWebServices_Diff : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public PVSWebServices_Diff() {
            this.Url = "https://beta.ralnovia.net/wsdl/PVSWebServices_Diff.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/PVSProgRecs_Get_Diff", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement PVSProgRecs_Get_Diff(string appID, string cdKey, int lineupID, string startTime, string endTime, string lastUpdateTime) {
            // Values are matched to parameters by position. The times are plain strings, so their
            // format is set by the caller.
            object[] results = this.Invoke("PVSProgRecs_Get_Diff", new object[] {
                        appID,
                        cdKey,
                        lineupID,
                        startTime,
                        endTime,
                        lastUpdateTime});
            // The first result element holds the changed program records.
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/PVSSchedRecs_Get_Diff", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement PVSSchedRecs_Get_Diff(string appID, string cdKey, int lineupID, string startTime, string endTime, string lastUpdateTime) {
            // Same request as the program call above, with the same argument order, but it names
            // the schedule operation.
            object[] results = this.Invoke("PVSSchedRecs_Get_Diff", new object[] {
                        appID,
                        cdKey,
                        lineupID,
                        startTime,
                        endTime,
                        lastUpdateTime});
            return ((System.Xml.XmlElement)(results[0]));
        }
    }
}
