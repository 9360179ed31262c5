using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WPF.MVVMFramework.Services.Contracts;
using ZalroDex.Services.ServiceInterfaces;

// The linked level-accuracy analysis names MoreLinq for DistinctBy; on this framework the same
// method comes from System.Linq.
namespace MoreLinq
{
}

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Only the selector's dates part is linked here: this gives it the mediator its other part's
    /// constructor takes.
    /// </summary>
    public partial class RegionReportSelectorViewModel
    {
        public RegionReportSelectorViewModel(IMediator mediator)
        {
            _mediator = mediator;
        }
    }
}

namespace ZalroDex.Tests.OperationReports
{
    /// <summary>
    /// Answers each GET with what the test's Answer gives for its path and records the paths.
    /// </summary>
    internal class ReportDashboard : IDashboardService
    {
        public Func<string, object> Answer;
        public readonly List<string> Paths = new List<string>();

        public bool IsAdminMode { get; set; }
        public bool IsProducerAdminMode { get; set; }
        public bool IsSystemAdminMode { get; set; }
        public bool HasConnectivity => true;
        public Exception CurrentException => null;

        public void CallDashboardGetMethod(string methodString, Type T, Action<object> callback, string queryString = "")
        {
            Paths.Add(methodString);
            callback(Answer(methodString));
        }

        public void AuthenticateUser(string companyId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, string operatingSystem, Action<object> callback) => throw new NotSupportedException();
        public void AuthenticateProducerUser(string producerId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, Action<object> callback) => throw new NotSupportedException();
        public void ChangePassword(string companyId, string userName, string oldPassword, string newPassword, Action<object> callback) => throw new NotSupportedException();
        public void CallDashboardGetMethodSync(string methodString, Type T, Action<object> callback) => throw new NotSupportedException();
        public Task<object> DashboardGetMethodAsync(string methodString, Type T) => throw new NotSupportedException();
        public void CallDashboardPostMethod(string methodString, object objectToSend) => throw new NotSupportedException();
        public bool CallDashboardPostMethodSync(string methodString, object objectToSend) => throw new NotSupportedException();
        public void CallDashboardDeleteMethod(string methodString) => throw new NotSupportedException();
        public bool CallDashboardDeleteMethodSync(string methodString, object objectToSend) => throw new NotSupportedException();
    }
}
