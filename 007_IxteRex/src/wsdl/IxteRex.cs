/*
 * Calls a remote SOAP web service over HTTPS for account setup and checks, channel lineups,
 * providers, service tiers and remote-control records, and hands back the replies mostly as raw
 * XML for the caller to read. Each operation comes as three members: a blocking call, a Begin
 * method that starts the same request and returns at once, and an End method that collects its
 * reply. All three pass the operation name and an ordered argument array to the base class, which
 * builds the SOAP body from the operation's attribute and posts it to Url. The only state the
 * calls share is the base-class settings of one instance, such as Url.
 */
namespace DalmeRen.net.ralnovia.wsdl.IxteRex {
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these methods, ComVisible(false) hides the
    /// class from COM, and the binding attribute names the binding and namespace that every
    /// operation below belongs to.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="IxteRexServicesSoap", Namespace="http://www.ralnovia.net")]
    public class IxteRexServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The constructor only sets the endpoint; credentials, timeouts and proxy stay at the
        /// base-class defaults unless the caller sets them before calling.
        /// </summary>
        public IxteRexServices() {
            // Every call reads Url when it is made, so a caller can point the same instance at
            // another endpoint by setting Url after construction and before the call.
            this.Url = "https://beta.ralnovia.net/wsdl/IxteRex.asmx";
        }

        /// <summary>
        /// The first argument is sent as the SOAPAction header. Literal use with Wrapped style puts
        /// one element named after the operation into the body, holding one child element per
        /// parameter, named after the parameter, so renaming a parameter here changes what goes
        /// over the wire.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/AddNewLineup", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement AddNewLineup(string appID, string cdKey, string username, string password, string zipCode, ServiceTypes serviceType, string device, string headendID, string providerString, int serviceTier, CountryCodes country) {
            // Invoke finds this method's SOAP settings by the name string, so the string must
            // match the method name exactly, and the array must list the arguments in parameter
            // order. The call blocks until the reply arrives; a SOAP fault from the server comes
            // back as a SoapException and a transport failure as a WebException.
            object[] results = this.Invoke("AddNewLineup", new object[] {
                        appID,
                        cdKey,
                        username,
                        password,
                        zipCode,
                        serviceType,
                        device,
                        headendID,
                        providerString,
                        serviceTier,
                        country});
            // The reply's return value is the first array entry. A reply with no content gives
            // null, which the cast passes through, while a value of another type makes the cast
            // throw InvalidCastException.
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Sends the same request as AddNewLineup without blocking. The callback runs when the
        /// reply has arrived, and asyncState comes back unchanged as the AsyncState of the returned
        /// IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginAddNewLineup(string appID, string cdKey, string username, string password, string zipCode, ServiceTypes serviceType, string device, string headendID, string providerString, int serviceTier, CountryCodes country, System.AsyncCallback callback, object asyncState) {
            // The name and the argument order must match the blocking method, because BeginInvoke
            // looks up the same SOAP settings by this name.
            return this.BeginInvoke("AddNewLineup", new object[] {
                        appID,
                        cdKey,
                        username,
                        password,
                        zipCode,
                        serviceType,
                        device,
                        headendID,
                        providerString,
                        serviceTier,
                        country}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes only the IAsyncResult returned by BeginAddNewLineup. It blocks if the reply has
        /// not arrived yet, and any fault or transport error from the request is thrown here, not
        /// in the Begin call.
        /// </summary>
        public System.Xml.XmlElement EndAddNewLineup(System.IAsyncResult asyncResult) {
            // The result is unwrapped the same way as in the blocking call, with the return value
            // in the first entry.
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// A separate operation with its own SOAPAction. It takes the same arguments as
        /// AddNewLineup minus password, so username is the only account value sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/AddNewLineup_2", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement AddNewLineup_2(string appID, string cdKey, string username, string zipCode, ServiceTypes serviceType, string device, string headendID, string providerString, int serviceTier, CountryCodes country) {
            // The array drops password, so each later argument moves up one place; it must still
            // follow this method's parameter order.
            object[] results = this.Invoke("AddNewLineup_2", new object[] {
                        appID,
                        cdKey,
                        username,
                        zipCode,
                        serviceType,
                        device,
                        headendID,
                        providerString,
                        serviceTier,
                        country});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The Begin form of AddNewLineup_2; pair it only with EndAddNewLineup_2.
        /// </summary>
        public System.IAsyncResult BeginAddNewLineup_2(string appID, string cdKey, string username, string zipCode, ServiceTypes serviceType, string device, string headendID, string providerString, int serviceTier, CountryCodes country, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddNewLineup_2", new object[] {
                        appID,
                        cdKey,
                        username,
                        zipCode,
                        serviceType,
                        device,
                        headendID,
                        providerString,
                        serviceTier,
                        country}, callback, asyncState);
        }
        
        /// <summary>
        /// Errors from the request started by BeginAddNewLineup_2 surface here.
        /// </summary>
        public System.Xml.XmlElement EndAddNewLineup_2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Takes twelve arguments, with trialDays as an int and eMail and password last; the server
        /// matches wrapped elements by name, but the array below must still follow this order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/CreateNewAccount", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement CreateNewAccount(string appID, string cdKey, int trialDays, string zipCode, ServiceTypes serviceType, string device, string headendID, string providerString, int serviceTier, CountryCodes country, string eMail, string password) {
            // Twelve arguments in parameter order: for example trialDays goes third, right after
            // cdKey, and password goes last.
            object[] results = this.Invoke("CreateNewAccount", new object[] {
                        appID,
                        cdKey,
                        trialDays,
                        zipCode,
                        serviceType,
                        device,
                        headendID,
                        providerString,
                        serviceTier,
                        country,
                        eMail,
                        password});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The Begin form of CreateNewAccount, taking the same twelve values plus callback and
        /// state.
        /// </summary>
        public System.IAsyncResult BeginCreateNewAccount(string appID, string cdKey, int trialDays, string zipCode, ServiceTypes serviceType, string device, string headendID, string providerString, int serviceTier, CountryCodes country, string eMail, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateNewAccount", new object[] {
                        appID,
                        cdKey,
                        trialDays,
                        zipCode,
                        serviceType,
                        device,
                        headendID,
                        providerString,
                        serviceTier,
                        country,
                        eMail,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// Finishes a CreateNewAccount started by BeginCreateNewAccount, throwing any error from
        /// that request.
        /// </summary>
        public System.Xml.XmlElement EndCreateNewAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Names the lineup to remove by the int lineupID and sends it together with the account
        /// values username and password.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/DeleteLineup", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement DeleteLineup(string appID, string cdKey, string username, string password, int lineupID) {
            // Order is appID, cdKey, username, password, then lineupID, as in the parameter list.
            object[] results = this.Invoke("DeleteLineup", new object[] {
                        appID,
                        cdKey,
                        username,
                        password,
                        lineupID});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginDeleteLineup(string appID, string cdKey, string username, string password, int lineupID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteLineup", new object[] {
                        appID,
                        cdKey,
                        username,
                        password,
                        lineupID}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndDeleteLineup(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The same as DeleteLineup without password; a different SOAPAction, so the server treats
        /// it as its own operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/DeleteLineup_2", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement DeleteLineup_2(string appID, string cdKey, string username, int lineupID) {
            // Four arguments; lineupID moves to the fourth place because password is absent.
            object[] results = this.Invoke("DeleteLineup_2", new object[] {
                        appID,
                        cdKey,
                        username,
                        lineupID});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginDeleteLineup_2(string appID, string cdKey, string username, int lineupID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteLineup_2", new object[] {
                        appID,
                        cdKey,
                        username,
                        lineupID}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndDeleteLineup_2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Sends only appID and cdKey, so the lineup asked for is picked on the server from those
        /// two values alone.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/GetExistingLineup", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement GetExistingLineup(string appID, string cdKey) {
            // Two-entry array, appID first.
            object[] results = this.Invoke("GetExistingLineup", new object[] {
                        appID,
                        cdKey});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginGetExistingLineup(string appID, string cdKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetExistingLineup", new object[] {
                        appID,
                        cdKey}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndGetExistingLineup(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Takes the same two values as GetExistingLineup but is a separate operation with its own
        /// SOAPAction and reply.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/GetExistingLineupSettings", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement GetExistingLineupSettings(string appID, string cdKey) {
            object[] results = this.Invoke("GetExistingLineupSettings", new object[] {
                        appID,
                        cdKey});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginGetExistingLineupSettings(string appID, string cdKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetExistingLineupSettings", new object[] {
                        appID,
                        cdKey}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndGetExistingLineupSettings(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Unlike AddNewLineup, the country comes second here and the tier is passed as a string;
        /// the lowercase parameter names such as zipcode and headendid become the element names on
        /// the wire.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/GetLineup", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement GetLineup(string appID, CountryCodes countryCode, string cdKey, string zipcode, string source, string headendid, string device, string servicetier) {
            // Eight arguments, with countryCode in the second place.
            object[] results = this.Invoke("GetLineup", new object[] {
                        appID,
                        countryCode,
                        cdKey,
                        zipcode,
                        source,
                        headendid,
                        device,
                        servicetier});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The Begin form of GetLineup; its first eight parameters mirror the blocking method in
        /// the same order.
        /// </summary>
        public System.IAsyncResult BeginGetLineup(string appID, CountryCodes countryCode, string cdKey, string zipcode, string source, string headendid, string device, string servicetier, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLineup", new object[] {
                        appID,
                        countryCode,
                        cdKey,
                        zipcode,
                        source,
                        headendid,
                        device,
                        servicetier}, callback, asyncState);
        }
        
        /// <summary>
        /// Finishes a GetLineup started by BeginGetLineup and returns its XML.
        /// </summary>
        public System.Xml.XmlElement EndGetLineup(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The return type here is XmlNode, not XmlElement, so callers get a general node and must
        /// not assume element members.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/GetLineupLastUpdated", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetLineupLastUpdated(string appID, string cdKey) {
            object[] results = this.Invoke("GetLineupLastUpdated", new object[] {
                        appID,
                        cdKey});
            // The cast is to XmlNode to match the declared return type; null still passes through.
            return ((System.Xml.XmlNode)(results[0]));
        }
        
        public System.IAsyncResult BeginGetLineupLastUpdated(string appID, string cdKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLineupLastUpdated", new object[] {
                        appID,
                        cdKey}, callback, asyncState);
        }
        
        /// <summary>
        /// The End method also returns XmlNode, matching the blocking form.
        /// </summary>
        public System.Xml.XmlNode EndGetLineupLastUpdated(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlNode)(results[0]));
        }
        
        /// <summary>
        /// Takes the first five values that GetLineup takes, in the same order, without headend,
        /// device or tier.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/GetProviders", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement GetProviders(string appID, CountryCodes countryCode, string cdKey, string zipcode, string source) {
            object[] results = this.Invoke("GetProviders", new object[] {
                        appID,
                        countryCode,
                        cdKey,
                        zipcode,
                        source});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The Begin form of GetProviders.
        /// </summary>
        public System.IAsyncResult BeginGetProviders(string appID, CountryCodes countryCode, string cdKey, string zipcode, string source, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetProviders", new object[] {
                        appID,
                        countryCode,
                        cdKey,
                        zipcode,
                        source}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndGetProviders(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Sends appID and an int remoteID only, with no cdKey or account values.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/GetRemoteInfo", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement GetRemoteInfo(string appID, int remoteID) {
            // Two entries, appID then remoteID as an int.
            object[] results = this.Invoke("GetRemoteInfo", new object[] {
                        appID,
                        remoteID});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginGetRemoteInfo(string appID, int remoteID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetRemoteInfo", new object[] {
                        appID,
                        remoteID}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndGetRemoteInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// Country comes second, after appID; the headend and device values go last.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/GetServiceTiers", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement GetServiceTiers(string appID, CountryCodes countryCode, string cdKey, string headendID, string device) {
            object[] results = this.Invoke("GetServiceTiers", new object[] {
                        appID,
                        countryCode,
                        cdKey,
                        headendID,
                        device});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginGetServiceTiers(string appID, CountryCodes countryCode, string cdKey, string headendID, string device, System.AsyncCallback callback, object asyncState) {
            // The five arguments must keep the parameter order, with device last.
            return this.BeginInvoke("GetServiceTiers", new object[] {
                        appID,
                        countryCode,
                        cdKey,
                        headendID,
                        device}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndGetServiceTiers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The only operation here that sends appID alone.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/GetVerifiedRemoteNames", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement GetVerifiedRemoteNames(string appID) {
            object[] results = this.Invoke("GetVerifiedRemoteNames", new object[] {
                        appID});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginGetVerifiedRemoteNames(string appID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetVerifiedRemoteNames", new object[] {
                        appID}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndGetVerifiedRemoteNames(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// remoteXml is a plain string, so the serializer escapes its markup and sends it as text,
        /// not as a nested element; the reply is read as a string instead of XML.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/InsertUnverifiedRemote", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InsertUnverifiedRemote(string appID, string remoteXml) {
            object[] results = this.Invoke("InsertUnverifiedRemote", new object[] {
                        appID,
                        remoteXml});
            // Casts to string; an empty reply gives null.
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginInsertUnverifiedRemote(string appID, string remoteXml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("InsertUnverifiedRemote", new object[] {
                        appID,
                        remoteXml}, callback, asyncState);
        }
        
        /// <summary>
        /// The End method also returns the reply as a string.
        /// </summary>
        public string EndInsertUnverifiedRemote(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Sends the four values appID, cdKey, username and password, and returns the server's
        /// reply as XML.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/VerifyAccount", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement VerifyAccount(string appID, string cdKey, string username, string password) {
            object[] results = this.Invoke("VerifyAccount", new object[] {
                        appID,
                        cdKey,
                        username,
                        password});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginVerifyAccount(string appID, string cdKey, string username, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyAccount", new object[] {
                        appID,
                        cdKey,
                        username,
                        password}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndVerifyAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The same as VerifyAccount without password; its own SOAPAction.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/VerifyAccount_2", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement VerifyAccount_2(string appID, string cdKey, string username) {
            // Three entries: appID, cdKey, username.
            object[] results = this.Invoke("VerifyAccount_2", new object[] {
                        appID,
                        cdKey,
                        username});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginVerifyAccount_2(string appID, string cdKey, string username, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyAccount_2", new object[] {
                        appID,
                        cdKey,
                        username}, callback, asyncState);
        }
        
        public System.Xml.XmlElement EndVerifyAccount_2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <summary>
        /// The parameter is spelled cdkey here, so the element sent is named cdkey, not cdKey as in
        /// the other operations; renaming it would change the wire name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ralnovia.net/VerifyUniqueUser", RequestNamespace="http://www.ralnovia.net", ResponseNamespace="http://www.ralnovia.net", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement VerifyUniqueUser(string appID, string cdkey, string username) {
            // The array follows the parameter order appID, cdkey, username.
            object[] results = this.Invoke("VerifyUniqueUser", new object[] {
                        appID,
                        cdkey,
                        username});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        public System.IAsyncResult BeginVerifyUniqueUser(string appID, string cdkey, string username, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyUniqueUser", new object[] {
                        appID,
                        cdkey,
                        username}, callback, asyncState);
        }
        
        /// <summary>
        /// Finishes a VerifyUniqueUser started by BeginVerifyUniqueUser.
        /// </summary>
        public System.Xml.XmlElement EndVerifyUniqueUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlElement)(results[0]));
        }
    }
}
