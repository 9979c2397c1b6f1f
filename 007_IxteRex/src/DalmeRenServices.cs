/*
 * Bridges COM callers to remote listings and account web services, choosing between a paid and a
 * trial set of service proxies. The constructor runs UpdateModeState once, which reads the
 * web-call flag, product key, server mode, base URLs and timeout and builds all eight proxies;
 * every later call depends on that state. Each service method checks the web-call flag, maps any
 * country or source strings onto the proxy's enum types, and calls the matching paid or trial
 * proxy with the application id and usually the product key. The reply's outer XML comes back
 * through an out parameter, while CheckClockSynchronization compares server and local time and
 * logs a warning on large drift.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Xml;
using PVSConfigServiceLib;
using net = DalmeRen.net;

namespace RalnoVia.BeyondTV
{
    /// <summary>
    /// Defines the interface that DalmeRen implements.
    /// </summary>
    [Guid("E1F435E1-9D0E-430c-9A98-A000853F3ACF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISSWebServices
    {
        /// <summary>
        /// Each method returns its result only through the out string, which holds the reply's XML
        /// text; the _Diff variants take the lineup id first and add lastUpdateTime.
        /// </summary>
        void PVSProgRecs_Get(string startTime, string endTime, int lineupId, out string responseXml);
        void PVSSchedRecs_Get(string startTime, string endTime, int lineupId, out string responseXml);
        void PVSProgRecs_Get_Diff(int lineupId, string startTime, string endTime, string lastUpdateTime, out string responseXml);
        void PVSSchedRecs_Get_Diff(int lineupId, string startTime, string endTime, string lastUpdateTime, out string responseXml);
        void GetExistingLineupSettings(out string responseXml);
        void GetExistingLineup(out string responseXml);
        void GetVerifiedRemoteNames(out string responseXml);
        void GetRemoteInfo(int remoteId, out string responseXml);
        void InsertUnverifiedRemote(string remoteXml, out string responseXml);
        /// <summary>
        /// Only countryCode is turned into an enum by the implementation; source, headendid, device
        /// and servicetier travel on as plain strings.
        /// </summary>
        void GetLineup(string countryCode, string zipCode, string source, string headendid, string device, string servicetier, out string responseXml);
        void GetProviders(string countryCode, string zipCode, string source, out string responseXml);
        void GetServiceTiers(string countryCode, string headendid, string device, out string responseXml);
        /// <summary>
        /// tier is an int here, while GetLineup takes the service tier as a string.
        /// </summary>
        void CreateNewAccount(string countryCode, string zipCode, string source, string provider, string headendid, string device, int tier, string email, string psswd, out string responseXml);
        void AddNewLineup(string countryCode, string zipCode, string source, string provider, string headendid, string device, int tier, string email, out string responseXml);
        void DeleteLineup(string email, int lineupId, out string responseXml);
        void VerifyAccount(string email, out string responseXml);
        void VerifyUniqueUser(string email, out string responseXml);
        void UploadDxDiag(string data, out string responseXml);
        /// <summary>
        /// Has no result; drift is reported through the configuration logger, not to the caller.
        /// </summary>
        void CheckClockSynchronization();
    }

    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach these
    /// methods only through ISSWebServices.
    /// </summary>
    [Guid("8A386F04-BF44-42a7-83FB-AEFEF66BEA1D")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DalmeRenServices : ISSWebServices
    {
        /// <summary>
        /// Paid-server proxies, rebuilt in UpdateModeState and used only when _paidServer is true.
        /// </summary>
        net.ralnovia.wsdl.PVSWebServices_diff.PVSWebServices_Diff _paidPVSWebServices_Diff;
        net.ralnovia.wsdl.PVSWebServices.PVSWebServices _paidPVSWebServices;
        net.ralnovia.wsdl.IxteRex.IxteRexServices _paidIxteRex;
        net.ralnovia.wsdl.UserInfo.UserInfo _paidUserInfo;
        /// <summary>
        /// Trial-server proxies, built alongside the paid ones and used whenever _paidServer is
        /// false.
        /// </summary>
        net.ralnovia.trial.PVSWebServices_diff.PVSWebServices_Diff _trialPVSWebServices_Diff;
        net.ralnovia.trial.PVSWebServices.PVSWebServices _trialPVSWebServices;
        net.ralnovia.trial.IxteRex.IxteRexServices _trialIxteRex;
        net.ralnovia.trial.UserInfo.UserInfo _trialUserInfo;

        /// <summary>
        /// Sent as the first argument of every remote call, including those that take no product
        /// key.
        /// </summary>
        string _applicationId;
        /// <summary>
        /// Product key read from the feature manager; passed to every call except
        /// GetVerifiedRemoteNames, GetRemoteInfo and InsertUnverifiedRemote.
        /// </summary>
        string _cdKey;
        /// <summary>
        /// True only when the WebServerMode feature reads exactly "Paid"; decides which proxy set
        /// each call uses.
        /// </summary>
        bool _paidServer = false;
        /// <summary>
        /// Mirrors the AllowWebCalls feature; when false every service method throws
        /// NotSupportedException and the clock check returns early.
        /// </summary>
        bool _allowed = false;

        #region Construction

        /// <summary>
        /// Constructs a DalmeRenServices instance suitable for BeyondTV and inits all the brand
        /// specific structures.
        /// </summary>
        public DalmeRenServices()
        {
            // Assigned in code rather than read from configuration.
            _applicationId = "00000000-0000-0000-0000-000000000000";

            // setup for main or trial server
            UpdateModeState();
        }

        #endregion


        #region ISSWebServices implementation.

        /// <summary>
        /// Range query for program records on one lineup; paid and trial both call the _3_5
        /// operation with identical arguments.
        /// </summary>
        public void PVSProgRecs_Get(string startTime, string endTime, int lineupId, out string responseXml)
        {
            // The flag is tested before a proxy is touched, so with web calls disabled no request
            // is sent.
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidPVSWebServices.PVSProgRecs_Get_3_5(_applicationId, _cdKey, startTime, endTime, lineupId);
            else
                response = _trialPVSWebServices.PVSProgRecs_Get_3_5(_applicationId, _cdKey, startTime, endTime, lineupId);

            // OuterXml includes the returned element itself, not only its children, so callers
            // receive a complete XML fragment.
            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Same pattern as PVSProgRecs_Get but against the _Diff proxies, which also take
        /// lastUpdateTime; the argument order is passed through unchanged.
        /// </summary>
        public void PVSProgRecs_Get_Diff(int lineupId, string startTime, string endTime, string lastUpdateTime, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidPVSWebServices_Diff.PVSProgRecs_Get_Diff(_applicationId, _cdKey, lineupId, startTime, endTime, lastUpdateTime);
            else
                response = _trialPVSWebServices_Diff.PVSProgRecs_Get_Diff(_applicationId, _cdKey, lineupId, startTime, endTime, lastUpdateTime);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Schedule records over the same time range, using the _3_5 operation on the non-diff
        /// proxies.
        /// </summary>
        public void PVSSchedRecs_Get(string startTime, string endTime, int lineupId, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidPVSWebServices.PVSSchedRecs_Get_3_5(_applicationId, _cdKey, startTime, endTime, lineupId);
            else
                response = _trialPVSWebServices.PVSSchedRecs_Get_3_5(_applicationId, _cdKey, startTime, endTime, lineupId);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Changed schedule records since lastUpdateTime, via the _Diff proxies.
        /// </summary>
        public void PVSSchedRecs_Get_Diff(int lineupId, string startTime, string endTime, string lastUpdateTime, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidPVSWebServices_Diff.PVSSchedRecs_Get_Diff(_applicationId, _cdKey, lineupId, startTime, endTime, lastUpdateTime);
            else
                response = _trialPVSWebServices_Diff.PVSSchedRecs_Get_Diff(_applicationId, _cdKey, lineupId, startTime, endTime, lastUpdateTime);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Needs no input beyond the stored application id and product key.
        /// </summary>
        public void GetExistingLineupSettings(out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.GetExistingLineupSettings(_applicationId, _cdKey);
            else
                response = _trialIxteRex.GetExistingLineupSettings(_applicationId, _cdKey);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// A paid and a trial enum value are both produced because the two proxy namespaces declare
        /// separate CountryCodes types with the same members.
        /// </summary>
        public void GetLineup(string countryCode, string zipCode, string source, string headendid, string device, string servicetier, out string responseXml)
        {
            net.ralnovia.wsdl.IxteRex.CountryCodes paidCC;
            net.ralnovia.trial.IxteRex.CountryCodes trialCC;

            // Comparison is exact and case-sensitive: "Canada" maps to Canada and "UK" to Europe,
            // while "uk", "France" or null all fall through to US.
            if (countryCode == "Canada")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Canada;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Canada;
            }
            else if (countryCode == "UK")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Europe;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Europe;
            }
            else
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.US;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.US;
            }

            // The mapping above runs even when calls are disabled; the exception is still raised
            // before any request.
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            // The country enum goes second and the product key third in this operation, unlike the
            // listing calls where the key directly follows the application id.
            if (_paidServer)
                response = _paidIxteRex.GetLineup(_applicationId, paidCC, _cdKey, zipCode, source, headendid, device, servicetier);
            else
                response = _trialIxteRex.GetLineup(_applicationId, trialCC, _cdKey, zipCode, source, headendid, device, servicetier);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Uses the same country mapping as GetLineup; source is sent as the raw string, not mapped
        /// to ServiceTypes.
        /// </summary>
        public void GetProviders(string countryCode, string zipCode, string source, out string responseXml)
        {
            net.ralnovia.wsdl.IxteRex.CountryCodes paidCC;
            net.ralnovia.trial.IxteRex.CountryCodes trialCC;

            if (countryCode == "Canada")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Canada;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Canada;
            }
            else if (countryCode == "UK")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Europe;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Europe;
            }
            else
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.US;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.US;
            }

            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.GetProviders(_applicationId, paidCC, _cdKey, zipCode, source);
            else
                response = _trialIxteRex.GetProviders(_applicationId, trialCC, _cdKey, zipCode, source);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Tiers are looked up by headend and device; no zip code is sent.
        /// </summary>
        public void GetServiceTiers(string countryCode, string headendid, string device, out string responseXml)
        {
            net.ralnovia.wsdl.IxteRex.CountryCodes paidCC;
            net.ralnovia.trial.IxteRex.CountryCodes trialCC;

            if (countryCode == "Canada")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Canada;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Canada;
            }
            else if (countryCode == "UK")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Europe;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Europe;
            }
            else
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.US;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.US;
            }

            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.GetServiceTiers(_applicationId, paidCC, _cdKey, headendid, device);
            else
                response = _trialIxteRex.GetServiceTiers(_applicationId, trialCC, _cdKey, headendid, device);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Maps both the country and the one-letter source code, then passes them in the proxy's
        /// own order, which differs from this method's parameter order.
        /// </summary>
        public void CreateNewAccount(string countryCode, string zipCode, string source, string provider, string headendid, string device, int tier, string email, string psswd, out string responseXml)
        {
            net.ralnovia.wsdl.IxteRex.CountryCodes paidCC;
            net.ralnovia.trial.IxteRex.CountryCodes trialCC;

            if (countryCode == "Canada")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Canada;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Canada;
            }
            else if (countryCode == "UK")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Europe;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Europe;
            }
            else
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.US;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.US;
            }

            net.ralnovia.wsdl.IxteRex.ServiceTypes paidST;
            net.ralnovia.trial.IxteRex.ServiceTypes trialST;

            // Only "a" and "s" are recognised; any other value, including "c" or null, selects
            // Cable, and ServiceTypes.Empty is never chosen.
            if (source == "a")
            {
                paidST = net.ralnovia.wsdl.IxteRex.ServiceTypes.Antenna;
                trialST = net.ralnovia.trial.IxteRex.ServiceTypes.Antenna;
            }
            else if (source == "s")
            {
                paidST = net.ralnovia.wsdl.IxteRex.ServiceTypes.Satellite;
                trialST = net.ralnovia.trial.IxteRex.ServiceTypes.Satellite;
            }
            else
            {
                paidST = net.ralnovia.wsdl.IxteRex.ServiceTypes.Cable;
                trialST = net.ralnovia.trial.IxteRex.ServiceTypes.Cable;
            }

            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            // The constant 21 is passed unchanged to both servers; zip code, service type, device,
            // headend, provider, tier, country, email and password follow in that order.
            if (_paidServer)
                response = _paidIxteRex.CreateNewAccount(_applicationId, _cdKey, 21, zipCode, paidST, device, headendid, provider, tier, paidCC, email, psswd);
            else
                response = _trialIxteRex.CreateNewAccount(_applicationId, _cdKey, 21, zipCode, trialST, device, headendid, provider, tier, trialCC, email, psswd);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Same mappings as CreateNewAccount, but with no password and no constant argument; the
        /// email follows the product key in the _2 operation.
        /// </summary>
        public void AddNewLineup(string countryCode, string zipCode, string source, string provider, string headendid, string device, int tier, string email, out string responseXml)
        {
            net.ralnovia.wsdl.IxteRex.CountryCodes paidCC;
            net.ralnovia.trial.IxteRex.CountryCodes trialCC;

            if (countryCode == "Canada")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Canada;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Canada;
            }
            else if (countryCode == "UK")
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.Europe;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.Europe;
            }
            else
            {
                paidCC = net.ralnovia.wsdl.IxteRex.CountryCodes.US;
                trialCC = net.ralnovia.trial.IxteRex.CountryCodes.US;
            }

            net.ralnovia.wsdl.IxteRex.ServiceTypes paidST;
            net.ralnovia.trial.IxteRex.ServiceTypes trialST;

            if (source == "a")
            {
                paidST = net.ralnovia.wsdl.IxteRex.ServiceTypes.Antenna;
                trialST = net.ralnovia.trial.IxteRex.ServiceTypes.Antenna;
            }
            else if (source == "s")
            {
                paidST = net.ralnovia.wsdl.IxteRex.ServiceTypes.Satellite;
                trialST = net.ralnovia.trial.IxteRex.ServiceTypes.Satellite;
            }
            else
            {
                paidST = net.ralnovia.wsdl.IxteRex.ServiceTypes.Cable;
                trialST = net.ralnovia.trial.IxteRex.ServiceTypes.Cable;
            }

            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.AddNewLineup_2(_applicationId, _cdKey, email, zipCode, paidST, device, headendid, provider, tier, paidCC);
            else
                response = _trialIxteRex.AddNewLineup_2(_applicationId, _cdKey, email, zipCode, trialST, device, headendid, provider, tier, trialCC);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// The lineup to remove is identified by the account email together with its id.
        /// </summary>
        public void DeleteLineup(string email, int lineupId, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.DeleteLineup_2(_applicationId, _cdKey, email, lineupId);
            else
                response = _trialIxteRex.DeleteLineup_2(_applicationId, _cdKey, email, lineupId);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Checks the account for the given email through the _2 operation.
        /// </summary>
        public void VerifyAccount(string email, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.VerifyAccount_2(_applicationId, _cdKey, email);
            else
                response = _trialIxteRex.VerifyAccount_2(_applicationId, _cdKey, email);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Sends the email to VerifyUniqueUser on the selected server.
        /// </summary>
        public void VerifyUniqueUser(string email, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.VerifyUniqueUser(_applicationId, _cdKey, email);
            else
                response = _trialIxteRex.VerifyUniqueUser(_applicationId, _cdKey, email);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Fetches the lineup held for the stored product key.
        /// </summary>
        public void GetExistingLineup(out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.GetExistingLineup(_applicationId, _cdKey);
            else
                response = _trialIxteRex.GetExistingLineup(_applicationId, _cdKey);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Sends only the application id; no product key is needed.
        /// </summary>
        public void GetVerifiedRemoteNames(out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.GetVerifiedRemoteNames(_applicationId);
            else
                response = _trialIxteRex.GetVerifiedRemoteNames(_applicationId);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Looks up one remote by id, again without the product key.
        /// </summary>
        public void GetRemoteInfo(int remoteId, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidIxteRex.GetRemoteInfo(_applicationId, remoteId);
            else
                response = _trialIxteRex.GetRemoteInfo(_applicationId, remoteId);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// The proxy returns a string directly, so it is assigned to responseXml without an
        /// XmlElement or OuterXml step.
        /// </summary>
        public void InsertUnverifiedRemote(string remoteXml, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            if (_paidServer)
                responseXml = _paidIxteRex.InsertUnverifiedRemote(_applicationId, remoteXml);
            else
                responseXml = _trialIxteRex.InsertUnverifiedRemote(_applicationId, remoteXml);
        }

        /// <summary>
        /// Forwards data to UserSetupInfo on the UserInfo proxy along with the application id and
        /// product key.
        /// </summary>
        public void UploadDxDiag(string data, out string responseXml)
        {
            if (!_allowed)
                throw new NotSupportedException();

            XmlElement response;
            if (_paidServer)
                response = _paidUserInfo.UserSetupInfo(_applicationId, _cdKey, data);
            else
                response = _trialUserInfo.UserSetupInfo(_applicationId, _cdKey, data);

            responseXml = response.OuterXml;
        }

        /// <summary>
        /// Compares server UTC ticks with local UTC ticks and logs once if they differ by 15
        /// minutes or more; it never throws, returning early when calls are disabled, the request
        /// fails or the server answers 0.
        /// </summary>
        public void CheckClockSynchronization()
        {
            if (!_allowed)
                return;  // web calls are off: nothing to check against

            long serverTime;
            try
            {
                // Any exception from the request, such as a timeout, is swallowed by the catch
                // below.
                if (_paidServer)
                    serverTime = _paidPVSWebServices.GetServerTimeUTC(_applicationId, _cdKey);
                else
                    serverTime = _trialPVSWebServices.GetServerTimeUTC(_applicationId, _cdKey);
            }
            catch
            {
                return;  // fail silently
            }
            if (serverTime == 0)  // assume we couldn't get time syncronization service
                return;

            // Both values are DateTime ticks in UTC, so they subtract directly; Math.Abs makes a
            // fast and a slow local clock count the same.
            long localTime = DateTime.UtcNow.Ticks;
            long timeDiff = Math.Abs(serverTime - localTime);
            TimeSpan k15minutes = new TimeSpan(0,15,0);

            // Worked example: 15 minutes is 15 × 60 × 10,000,000 = 9,000,000,000 ticks; a server
            // 20 minutes ahead gives 12,000,000,000, not below the limit, so the warning is
            // logged, and a difference of exactly 15 minutes also logs.
            if (timeDiff < k15minutes.Ticks)  // acceptable drift is 15 minutes
                return; // clock is within +/- 15 minutes

            // show a warning
            DateTime dailyListingsServerTime = new DateTime(serverTime);
            // Both DateTimes have Kind Unspecified, which ToLocalTime treats as UTC, so the
            // message shows both times in the user's local zone.
            DateTime dailyListingsLocalTime = new DateTime(localTime);
            string message = string.Format("Your system clock may be set incorrectly. The RalnoVia.Net servers reported the time as {0}, but your system clock is {1}.", dailyListingsServerTime.ToLocalTime(), dailyListingsLocalTime.ToLocalTime());

            // The message goes to LogError rather than being thrown, so the caller sees no
            // failure.
            PVSConfigSingletonClass configClass = new PVSConfigSingletonClass();
            configClass.LogError(4, 1, message);
        }

        #endregion

        /// <summary>
        /// Called only from the constructor, so feature or property changes take effect only in a
        /// new instance.
        /// </summary>
        private void UpdateModeState()
        {
            IPVSFeatureManager featureManager = new PVSConfigSingletonClass();
            IPVSConfig iConfig = (IPVSConfig)featureManager;

            int value = 0;
            // GetFeatureAsBOOL fills an int; Convert.ToBoolean turns any nonzero value into true
            // and 0 into false.
            featureManager.GetFeatureAsBOOL("AllowWebCalls", ref value);
            _allowed = Convert.ToBoolean(value);

            string str = null;
            // str is reused below; _cdKey keeps the key because the assignment copies the string
            // reference before GetFeature overwrites str.
            featureManager.GetProductKey(ref str);
            _cdKey = str;

            featureManager.GetFeature("WebServerMode", ref str);
            // Exact, case-sensitive match; any other mode, "paid" or null selects the trial
            // proxies.
            _paidServer = (str == "Paid" );

            string baseUrl = null;
            iConfig.GetProperty("BaseURL", ref baseUrl);
            string trialBaseUrl = null;
            iConfig.GetProperty("TrialBaseURL", ref trialBaseUrl);

            // re-init the service points
            _paidPVSWebServices_Diff = new net.ralnovia.wsdl.PVSWebServices_diff.PVSWebServices_Diff();
            _paidPVSWebServices = new net.ralnovia.wsdl.PVSWebServices.PVSWebServices();
            _paidIxteRex = new net.ralnovia.wsdl.IxteRex.IxteRexServices();
            _paidUserInfo = new net.ralnovia.wsdl.UserInfo.UserInfo();
            _trialPVSWebServices_Diff = new net.ralnovia.trial.PVSWebServices_diff.PVSWebServices_Diff();
            _trialPVSWebServices = new net.ralnovia.trial.PVSWebServices.PVSWebServices();
            _trialIxteRex = new net.ralnovia.trial.IxteRex.IxteRexServices();
            _trialUserInfo = new net.ralnovia.trial.UserInfo.UserInfo();

            // The base URL is joined by plain concatenation, so it must end with the path
            // separator: a base of "X/" gives "X/PVSWebServices.asmx"; when it is empty the
            // proxies keep whatever Url their constructors set.
            if (baseUrl != "")
            {
                _paidPVSWebServices_Diff.Url = baseUrl;
                _paidPVSWebServices_Diff.Url += "PVSWebServices_Diff.asmx";

                _paidPVSWebServices.Url = baseUrl;
                _paidPVSWebServices.Url += "PVSWebServices.asmx";

                _paidIxteRex.Url = baseUrl;
                _paidIxteRex.Url += "IxteRex.asmx";

                _paidUserInfo.Url = baseUrl;
                _paidUserInfo.Url += "UserInfo.asmx";
            }

            // Trial proxies get their addresses from TrialBaseURL, independently of the paid base.
            if (trialBaseUrl != "")
            {
                _trialPVSWebServices_Diff.Url = trialBaseUrl;
                _trialPVSWebServices_Diff.Url += "PVSWebServices_Diff.asmx";

                _trialPVSWebServices.Url = trialBaseUrl;
                _trialPVSWebServices.Url += "PVSWebServices.asmx";

                _trialIxteRex.Url = trialBaseUrl;
                _trialIxteRex.Url += "IxteRex.asmx";

                _trialUserInfo.Url = trialBaseUrl;
                _trialUserInfo.Url += "UserInfo.asmx";
            }

            string timeout = null;
            iConfig.GetProperty("WebServiceTimeout", ref timeout);

            // Null or empty falls back to 100000; a non-numeric value makes Convert.ToInt32 throw
            // FormatException, which escapes the constructor.
            if(timeout==null || timeout=="")
                timeout="100000";

            int timeoutValue = Convert.ToInt32(timeout);

            // All eight proxies, paid and trial alike, get the same timeout.
            _paidPVSWebServices_Diff.Timeout = timeoutValue;
            _paidPVSWebServices.Timeout = timeoutValue;
            _paidIxteRex.Timeout = timeoutValue;
            _paidUserInfo.Timeout = timeoutValue;
            _trialPVSWebServices_Diff.Timeout = timeoutValue;
            _trialPVSWebServices.Timeout = timeoutValue;
            _trialIxteRex.Timeout = timeoutValue;
            _trialUserInfo.Timeout = timeoutValue;
        }
    }
}
