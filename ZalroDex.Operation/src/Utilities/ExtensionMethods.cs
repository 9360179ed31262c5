using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using System;
using System.Linq;

namespace ZalroDex.Operation.Utilities
{
  public static class ExtensionMethods
  {
    /// <summary>
    /// Returns true when the user has no role at the current location and cannot manage locations.  This
    /// relies on the StoreLocation to have already been set in the CurrentLocalState.
    /// </summary>
    public static bool WorksAtCurrentLocation(this User user)
    {
      // Throws if StoreLocation has not been set yet.
      var currentLocalState = CurrentLocalState.GetCurrentLocalState();

      // A user with no roles and no location rights gives true, since All on an empty list is
      // true.
      return user.UserRoles.All(ur => ur.LocationId != currentLocalState.StoreLocation.LocationId) && !user.CanManageLocations;
    }

    // Return the time span in either minutes, hours or days depending on which is the biggest measurement.  Used to convert the difference between two datetimes
    public static string ToTextDescription(this TimeSpan timeSpan)
    {
      string txt;

      // Uses the component, not the total. 90 minutes gives "1 Hour", 36 hours gives "1 Day", and
      // 30 seconds or any negative span gives "0 Minutes" or less.
      if (timeSpan < new TimeSpan(0, 1, 0, 0))
        txt = timeSpan.Minutes + " Minutes";
      else if (timeSpan < new TimeSpan(1, 0, 0, 0))
        txt = timeSpan.Hours + " Hour" + (timeSpan.Hours > 1 ? "s" : "");
      else
        txt = timeSpan.Days + " Day" + (timeSpan.Days > 1 ? "s" : "");

      return txt;
    }

    /// <summary>
    /// Look for any character that is not in the list (regular expression use something else is better.)  However
    /// this is understandable.
    /// </summary>
    /// <param name="inString">String with any characters</param>
    /// <returns>String of valid characters</returns>
    public static string RemoveNonNumericCharacters(this string inString)
    {
      var returnString = string.Empty;

      // Throws on null. Keeps digits, '.' and ',', so "$1,234.50" gives "1,234.50".
      for (var i = 0; i < inString.Length; i++)
      {
        var oneChar = inString.Substring(i, 1);
        if ("0123456789.,".Contains(oneChar))
          returnString = returnString + oneChar;
      }
      return returnString;
    }
  }
}
