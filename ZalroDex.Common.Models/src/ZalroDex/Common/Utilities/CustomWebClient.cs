using System;
using System.Net;

namespace ZalroDex.Common.Utilities
{
    /// <summary>
    /// A WebClient that unpacks gzip and deflate responses, so callers that ask for gzip read
    /// plain text.
    /// </summary>
    public class CustomWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request is HttpWebRequest httpRequest)
            {
                httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }

            return request;
        }
    }
}
