using System.Xml;
using System.Xml.Serialization;
using System.Web.Services.Protocols;

namespace DalmeRen.net.ralnovia.wsdl.IxteRex {
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ralnovia.net")]
    public enum CountryCodes {
    /// <remarks/>
    US,
    /// <remarks/>
    Canada,
    /// <remarks/>
    Europe,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ralnovia.net")]
    public enum ServiceTypes {

        /// <remarks/>
        Antenna,

        /// <remarks/>
        Cable,

        /// <remarks/>
        Satellite,

        /// <remarks/>
        Empty,
    }
}

namespace DalmeRen.net.ralnovia.trial.IxteRex {

    /// <remarks/>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ralnovia.net")]
    public enum CountryCodes {

        /// <remarks/>
        US,

        /// <remarks/>
        Canada,

        /// <remarks/>
        Europe,
    }

    /// <remarks/>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ralnovia.net")]
    public enum ServiceTypes {

        /// <remarks/>
        Antenna,

        /// <remarks/>
        Cable,

        /// <remarks/>
        Satellite,

        /// <remarks/>
        Empty,
    }
}
