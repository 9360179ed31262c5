/*
 * Contract for Untappd: an authorization URI, venue checkins fetched asynchronously from an
 * offset, and an Untappd id produced from an access token, a Foursquare id and coordinates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalroDex.Common.Models.SocialNetworking;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface IUntappdService
    {
        Uri GetAuthorizationUri();
        Task<IEnumerable<UntappdCheckin>> GetVenueCheckins(string accessToken, string venueId, int offset = 0);
        string GenerateUntappdId(string accessToken, string foursquarev2Id, double latitude, double longitude);
    }
}
