/*
 * Computes the great-circle distance in miles between two coordinates given in degrees, using the
 * haversine formula on a sphere of radius 3958.75.
 */
using System;

namespace ZalroDex.Operation.Utilities
{
  public static class MapFunctions
  {
    
    public static double Distance(double latitude1, double longitude1, double latitude2, double longitude2)
    {
      var earthRadius = 3958.75;
      var lat1 = ToRadians(latitude1);
      var lat2 = ToRadians(latitude2);
      var latDiff = ToRadians(latitude2 - latitude1);
      var lonDiff = ToRadians(longitude2 - longitude1);
      var calcVal = Math.Sin(latDiff/2)*Math.Sin(latDiff/2) + Math.Cos(lat1)*Math.Cos(lat2)*Math.Sin(lonDiff/2)*Math.Sin(lonDiff/2);

      // c is the central angle in radians. Two points one degree of latitude apart give c of about
      // 0.01745, or about 69.1 miles.
      var c = 2*Math.Atan2(Math.Sqrt(calcVal), Math.Sqrt(1 - calcVal));
      var dist = earthRadius*c;

      return dist;
    }

    public static double ToRadians(this double degree)
    {
      return degree*Math.PI/180.0;
    }
  }
}
