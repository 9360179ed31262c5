// A stand-in for the outside library Facebook (not served by any registry), holding only the
// members the project calls: the error raised when the server answers with an OAuth error.
using System;

namespace Facebook
{
    /// <summary>
    /// Thrown when the Graph server answers {"error": {"type": "OAuthException", "message": ...}}.
    /// </summary>
    public class FacebookOAuthException : Exception
    {
        public FacebookOAuthException(string message)
            : base(message)
        {
        }
    }
}
