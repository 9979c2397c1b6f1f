// The stand-in service program: what the BeyondTV Windows service is to its clients here. It serves
// the .NET Remoting singletons the pages reach (library 8131, expiration 8132, guide update 8134)
// and writes its pid to the data folder, where BTVServiceManager finds it.
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Threading;

namespace RalnoVia.BeyondTV
{
    public static class BTVServiceProgram
    {
        static void Serve(int port, Type type, string uri)
        {
            Hashtable props = new Hashtable();
            props["port"] = port;
            props["name"] = "http" + port;
            ChannelServices.RegisterChannel(new HttpChannel(props, null, null), false);
            RemotingConfiguration.RegisterWellKnownServiceType(type, uri, WellKnownObjectMode.Singleton);
        }

        public static void Main(string[] args)
        {
            Serve(8131, typeof(Library.LibraryManagerSingleton), "LibraryManagerRemote.soap");
            Serve(8132, typeof(Library.ExpirationManagerSingleton), "ExpirationManagerSingleton.soap");
            Serve(8134, typeof(BTVGuideUpdateManagerSingleton), "BTVGuideUpdateManagerRemote.soap");
            Store.Write("service.pid", Process.GetCurrentProcess().Id.ToString());
            Store.Write("service.ready", "");
            Console.WriteLine("BeyondTV stand-in service running, data in " + Store.Dir);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
