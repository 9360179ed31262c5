/*
 * Contract for a dashboard client: three admin-mode flags, a connectivity flag, and callback-based
 * login for company and producer users plus password change. Generic get, post and delete calls
 * are addressed by a method string. Gets come in callback, synchronous-callback and Task forms,
 * each given a Type describing the expected result. The Sync post and delete variants report
 * success as a bool. CurrentException is a read-only exception property for callers to inspect.
 */
using System;
using System.Threading.Tasks;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface IDashboardService
    {
        bool IsAdminMode { get; set; }
        bool IsProducerAdminMode { get; set; }
        bool IsSystemAdminMode { get; set; }

        bool HasConnectivity { get;}

        void AuthenticateUser(string companyId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, string operatingSystem, Action<object> callback);
        void AuthenticateProducerUser(string producerId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, Action<object> callback);
        void ChangePassword(string companyId, string userName, string oldPassword, string newPassword, Action<object> callback);

        void CallDashboardGetMethod(string methodString, Type T, Action<object> callback, string queryString = "");
        void CallDashboardGetMethodSync(string methodString, Type T, Action<object> callback);
        Task<object> DashboardGetMethodAsync(string methodString, Type T);
        void CallDashboardPostMethod(string methodString, object objectToSend);
        bool CallDashboardPostMethodSync(string methodString, object objectToSend);
        void CallDashboardDeleteMethod(string methodString);
        bool CallDashboardDeleteMethodSync(string methodString, object objectToSend);

        Exception CurrentException { get;  }
    }
}
