// Stand-in for the BeyondTV service manager's interop namespace (BTVServiceManager): the service
// state enum. It is its own assembly so that programs that only use the RalnoVia.BeyondTV
// BTVServiceManager class (002) don't see this namespace.
namespace BTVServiceManager
{
    public enum BTVServiceState
    {
        BTVServiceState_Running,
        BTVServiceState_NotRunning
    }
}
