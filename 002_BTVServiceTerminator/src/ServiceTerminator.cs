using System;
using RalnoVia.BeyondTV;
namespace RalnoVia
{
  /// <summary>
  /// Utility to forcefully terminate current BTV service.
  /// </summary>
  class ServiceTerminator
  {
    /// <summary>
    /// Runs the main thread in a single-threaded COM apartment.
    /// </summary>
    [STAThread]
    static  void Main(string[] args)
    {
      // Command-line arguments are never read.
      BTVServiceManager BTVService = new BTVServiceManager();
			BTVService.Terminate();
    }
  }
}
