using System.Security.Cryptography;
using System.Text;

namespace ZalroDex.Operation.Utilities
{
  public static class PasswordManagement
  {
    // Take string and return SHA256 Hash of UTF8 version of that string
    public static string GetShaHash(string input)
    {
      SHA256 shaM = new SHA256Managed();
      // Gives 64 lowercase hex characters, with "x2" keeping leading zeros.
      byte[] hash = shaM.ComputeHash(Encoding.UTF8.GetBytes(input));

      var sb = new StringBuilder();
      for (int i = 0; i < hash.Length; i++)
      {
        sb.Append(hash[i].ToString("x2"));
      }
      return sb.ToString();
    }

    // Accepted chars are 2-9 and A-Z without I and O since they can resemble 1 and 0
    public static string GenerateMobileAccessCode()
    {
      var result = string.Empty;

      using (var r = RandomNumberGenerator.Create())
      {
        // Six random bytes give six characters, one byte each.
        var randomBytes = new byte[6];
        r.GetBytes(randomBytes);

        for (var char1 = 0; char1 < 6; char1++)
        {
          // The % 32 must match the 32-character alphabet. Since 256 is a multiple of 32, each
          // character is equally likely, giving 32^6 (1,073,741,824) codes.
          var oneChar = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ".Substring(randomBytes[char1] % 32, 1);
          result = result + oneChar;
        }
      }

      return result;
    }
  }
}
