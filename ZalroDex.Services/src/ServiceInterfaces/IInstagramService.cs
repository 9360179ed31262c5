/*
 * Contract for Instagram: an authentication URL, asynchronous venue photo retrieval, and mapping a
 * Facebook id to an Instagram id with an access token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalroDex.Common.Models.SocialNetworking;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface IInstagramService
    {
        Uri GetAuthenticationUrl();

        Task<IEnumerable<InstagramPost>> GetVenuePhotos(string venueId, string accessToken);
        Task<string> GetInstagramId(string facebookId, string accessToken);
    }
}
