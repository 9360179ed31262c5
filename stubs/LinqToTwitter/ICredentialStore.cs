// A stand-in for the outside library LinqToTwitter (not served by any registry), holding only the
// members the project calls: the keys and tokens a request is made with.
namespace LinqToTwitter
{
    /// <summary>
    /// The application's consumer keys and the user's OAuth token and secret.
    /// </summary>
    public interface ICredentialStore
    {
        string ConsumerKey { get; set; }

        string ConsumerSecret { get; set; }

        string OAuthToken { get; set; }

        string OAuthTokenSecret { get; set; }
    }

    /// <summary>
    /// Credentials held in memory only.
    /// </summary>
    public class InMemoryCredentialStore : ICredentialStore
    {
        public string ConsumerKey { get; set; }

        public string ConsumerSecret { get; set; }

        public string OAuthToken { get; set; }

        public string OAuthTokenSecret { get; set; }
    }
}
