using System;
using System.Runtime.InteropServices;

namespace ZalroDex.Operation.Utilities
{
  public static class InternetConnectionTest
  {

    [DllImport("wininet.dll", CharSet = CharSet.Auto)]
    private extern static bool InternetGetConnectedState(ref InternetConnectionState_e lpdwFlags, int dwReserved);

    // If this returns false we are probably offline.  This code are to be used to update the card on local machine.  We ware already checking to see
    // if we can reach Stripe so doing this check makes it less likely that we will not be able to reach Stripe since it's done often
    public static bool IsConnected()
    {
      // The flags are filled by the call but never read; only the returned bool is used.
      var state = new InternetConnectionState_e();
      var result = InternetGetConnectedState(ref state, 0);
      return result;
    }

    /// <summary>
    /// Values are the WinINet connection flag bits; the enum is passed by ref as the DWORD out
    /// parameter.
    /// </summary>
    [Flags]
    enum InternetConnectionState_e
    {
      INTERNET_CONNECTION_MODEM = 0x1,
      INTERNET_CONNECTION_LAN = 0x2,
      INTERNET_CONNECTION_PROXY = 0x4,
      INTERNET_RAS_INSTALLED = 0x10,
      INTERNET_CONNECTION_OFFLINE = 0x20,
      INTERNET_CONNECTION_CONFIGURED = 0x40
    }
  }
}
