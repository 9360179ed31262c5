/*
 * Contract exposing a Spotify authorization URI with the client id and secret.
 */
using System;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface ISpotifyService
    {
        Uri GetAuthorizationUri();
        string ClientId { get; }
        string ClientSecret { get; }
    }
}
