using System;

namespace ZalroDex.Services.Services
{
    /// <summary>
    /// Points the addresses a service uses at another server, e.g. a test's listener on 127.0.0.1.
    /// </summary>
    internal static class ServerAddresses
    {
        /// <summary>
        /// The url with its scheme, host and port replaced by serverAddress (e.g.
        /// "http://127.0.0.1:5000/"); a null or empty serverAddress leaves the url as it is.
        /// </summary>
        internal static string Apply(string serverAddress, string url)
        {
            if (string.IsNullOrEmpty(serverAddress))
            {
                return url;
            }
            var path = url.IndexOf('/', url.IndexOf("//", StringComparison.Ordinal) + 2);
            return serverAddress.TrimEnd('/') + (path < 0 ? "/" : url.Substring(path));
        }
    }
}
