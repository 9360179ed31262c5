/*
 * Holds four private credential strings (consumer key, consumer secret, token and token secret) in
 * a class exported under no service interface.
 */
using System;
namespace ZalroDex.Services.Services
{
    public class YelpService
    {
        public void GenCreds()
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        private string consumerKey = "YOUR_YELP_CONSUMER_KEY";
        private string consumerSecret = "YOUR_YELP_CONSUMER_SECRET";
        private string token = "YOUR_YELP_TOKEN";
        private string tokenSecret = "YOUR_YELP_TOKEN_SECRET";
    }
}
