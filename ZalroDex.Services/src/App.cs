using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Services
{
    /// <summary>
    /// The export kind that DashboardService, CalagatorService and CelsiusService name as
    /// App.CurrentViewMode: a shared service like their Layout siblings, one per program.
    /// </summary>
    internal static class App
    {
        public const ServiceType CurrentViewMode = ServiceType.Layout;
    }
}
