/*
 * Contract over LinqToTwitter: Authorize takes a PIN supplier and returns a credential store.
 * Sending a tweet and searching both take a token and secret pair.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LinqToTwitter;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface ITwitterService
    {
        ICredentialStore Authorize(Func<string> getPinFunction);
        Task SendTweet(string token, string secret, string message, string companyName, string companyTwitterName);
        Task<List<Status>> SearchTwitter(string token, string secret, string query);
    }
}
