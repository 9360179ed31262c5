/*
 * Reports whether the local machine registry holds a non-null "pv" value under
 * SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients and the braced GUID key, opening each level
 * read-only.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Operation.Utilities
{
  public static class EvergreenDetection
  {
    public static bool IsInstalled()
    {
      var isInstalled = false;

      var regLocation = new List<string> { "WOW6432Node", "Microsoft", "EdgeUpdate", "Clients", "{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}" };

      // A missing level makes OpenSubKey return null, so the next call throws. The catch below
      // turns that, and any access error, into false.
      try
      {
        var reg = Registry.LocalMachine.OpenSubKey("SOFTWARE", false);
        reg = reg.OpenSubKey("WOW6432Node", false);
        reg = reg.OpenSubKey("Microsoft", false);
        reg = reg.OpenSubKey("EdgeUpdate", false);
        reg = reg.OpenSubKey("Clients", false);
        reg = reg.OpenSubKey("{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", false);

        var regValues = reg.GetValueNames();
        if (regValues.Any(v => v == "pv"))
        {
          var major = reg.GetValue("pv");
          if (major != null)
            isInstalled = true;
        }
      }
      catch (Exception) {}

      return isInstalled;
    }
  }
}
