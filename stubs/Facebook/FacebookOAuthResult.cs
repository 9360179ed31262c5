// A stand-in for the outside library Facebook (not served by any registry), holding only the
// members the project calls: the outcome of an OAuth callback address.
namespace Facebook
{
    /// <summary>
    /// What an OAuth callback address said: an access token, or an error.
    /// </summary>
    public class FacebookOAuthResult
    {
        /// <summary>
        /// True when the callback carried an access token.
        /// </summary>
        public bool IsSuccess
        {
            get { return !string.IsNullOrEmpty(AccessToken); }
        }

        /// <summary>
        /// The access_token value of the callback, or null.
        /// </summary>
        public string AccessToken { get; set; }
    }
}
