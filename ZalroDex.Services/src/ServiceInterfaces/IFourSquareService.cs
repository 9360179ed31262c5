/*
 * Contract for Foursquare: an authorization URI, a callback turning an authorization code into a
 * token, and checkins fetched per venue with that token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalroDex.Common.Models.SocialNetworking;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface IFourSquareService
    {
        Task<IEnumerable<FoursquareCheckin>> GetVenueDetails(string venueId, string authorizationToken);

        Uri GetAuthorizationUri();
        void GetAuthorizationToken(string code, Action<string> callback);
    }
}
