// Stand-in for the BeyondTV guide update service (served by BTVServiceProgram on port 8134).
using System;

namespace RalnoVia.BeyondTV
{
    public class BTVGuideUpdateManagerSingleton : MarshalByRefObject
    {
        public void SetProperty(string name, string value) { }
        public void StartUpdate() { }
        public void CancelUpdate() { }
    }
}
