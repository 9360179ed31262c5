/*
 * Contract for reading one sensor's temperature for a user through a callback.
 */
using System;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface ICelsiusService
    {
        void GetTemperature(string userId, string sensorId, Action<string, double> callback);
    }
}
