/*
 * Contract for Google Calendar: an authorization URI, code-to-refresh-token exchange, calendar id
 * lookup, then posting an event using both.
 */
using System;
using ZalroDex.Common.Models;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface IGoogleCalendarService
    {
        Uri GetAuthorizationUri();
        string GetRefreshToken(string authorizationCode);
        string GetCalendarId(string refreshToken);
        void PostEvent(string refreshToken, string calendarId, Event barEvent);
    }
}
