/*
 * Counts running processes whose name matches this process's, ignoring case. The current process
 * is included, so a lone instance gives 1.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace ZalroDex.Utility
{
  public static class MultiInstance
  {
    public static int GetInstanceCount()
    {
      var currentProcess = Process.GetCurrentProcess();
      var instances = Process.GetProcesses().Count(process => process.ProcessName.Equals(currentProcess.ProcessName, StringComparison.InvariantCultureIgnoreCase));

      return instances;
    }
  }
}
